/*
 * Exercises the running API hosted by the shared ApiFixture: the discovery, version and Swagger
 * endpoints, reached without a token, and the bearer-token check on a protected endpoint. Each
 * test makes its own HttpClient from _fixture.Api; only the last one gets a token, through
 * _fixture.ClientAsync.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace Ixdalin.MapView.Api.Tests
{
    /// <summary>
    /// Tests in this xUnit collection share one ApiFixture instance and do not run in parallel with
    /// each other.
    /// </summary>
    [Collection(ApiCollection.Name)]
    public class StartTests
    {
        private readonly ApiFixture _fixture;

        public StartTests(ApiFixture fixture) => _fixture = fixture;

        [Fact]
        public async Task Discovery_gives_the_configured_urls_without_a_token()
        {
            using var json = JsonDocument.Parse(await _fixture.Api.CreateClient().GetStringAsync("api/Discovery"));

            // The authority URL comes back as ApiFixture.StandInUrl with a trailing slash added.
            Assert.Equal(ApiFixture.StandInUrl + "/", json.RootElement.GetProperty("authorityUrl").GetString());
            Assert.Equal("http://localhost:5070/", json.RootElement.GetProperty("alarmsApiUrl").GetString());
        }

        [Fact]
        public async Task Version_lists_the_api_once_its_version_request_came_back_over_the_bus()
        {
            var client = _fixture.Api.CreateClient();
            // The version entry appears only after a reply has come back over the bus. The page is
            // therefore polled every half second for up to thirty seconds. After the deadline, the
            // last body is still parsed so the assertions below fail on what is missing.
            var deadline = DateTime.UtcNow.AddSeconds(30);
            string body;
            do
            {
                await Task.Delay(500);
                body = await client.GetStringAsync("api/Version");
            } while (!body.Contains("AccessManagementSystemMapViewApi") && DateTime.UtcNow < deadline);

            using var json = JsonDocument.Parse(body);
            // Assert.Single fails if the API's entry is absent or is listed more than once.
            var api = Assert.Single(json.RootElement.GetProperty("results").EnumerateArray(),
                x => x.GetProperty("id").GetString() == "AccessManagementSystemMapViewApi");
            Assert.Equal("Access Management System Map View API", api.GetProperty("name").GetString());
            Assert.False(string.IsNullOrEmpty(api.GetProperty("version").GetString()));
            Assert.False(string.IsNullOrEmpty(api.GetProperty("productVersion").GetString()));
        }

        [Fact]
        public async Task Swagger_document_and_ui_are_served()
        {
            var client = _fixture.Api.CreateClient();
            using var json = JsonDocument.Parse(await client.GetStringAsync("swagger/v1/swagger.json"));

            // The document must be Swagger 2.0 and must include the devices route.
            Assert.Equal("2.0", json.RootElement.GetProperty("swagger").GetString());
            Assert.True(json.RootElement.GetProperty("paths").TryGetProperty("/api/Devices/Devices", out _));
            Assert.Contains("swagger-ui", await client.GetStringAsync("swagger/index.html"));
        }

        [Fact]
        public async Task Protected_endpoint_needs_a_token_from_the_identity_server()
        {
            var anonymous = await _fixture.Api.CreateClient().GetAsync("api/DeviceTypes/DeviceTypes");
            Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);

            var forged = _fixture.Api.CreateClient();
            // A malformed bearer token must be refused, just as a missing one is.
            forged.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", "not.a.token");
            Assert.Equal(HttpStatusCode.Unauthorized, (await forged.GetAsync("api/DeviceTypes/DeviceTypes")).StatusCode);

            // A token issued for admin must be accepted on the same endpoint.
            var client = await _fixture.ClientAsync("admin");
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("api/DeviceTypes/DeviceTypes")).StatusCode);
        }
    }
}
