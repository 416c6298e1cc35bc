/*
 * Starts the BackendStandIn web app on StandInUrl, then builds the API host through
 * WebApplicationFactory with ApiOptions:AuthorityUrl pointed at that address, so the API validates
 * tokens issued by the app the tests ask for them. InitializeAsync must finish before TokenAsync
 * or ClientAsync are used, since both rely on Api and the running StandIn. ApiCollection makes
 * xUnit share a single fixture across every test class in the "api" collection. Tokens are fetched
 * once per user name and kept for the fixture's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace Ixdalin.MapView.Api.Tests
{
    /// <summary>
    /// The program as its users run it: the backend and identity stand-in on its own port, and the
    /// API built by Program.CreateHostBuilder with its authority pointed at that stand-in. Both
    /// talk over the local RabbitMQ.
    /// </summary>
    public sealed class ApiFixture : IAsyncLifetime
    {
        public const string StandInUrl = "http://localhost:5190";

        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();

        public WebApplication StandIn { get; private set; }

        internal WebApplicationFactory<Startup> Api { get; private set; }

        public HttpClient StandInClient { get; } = new HttpClient { BaseAddress = new Uri(StandInUrl) };

        public async Task InitializeAsync()
        {
            StandIn = BackendStandIn.Program.Build(new[] { "--urls", StandInUrl });
            // Awaiting the start means the token endpoint already answers before any test asks for
            // a token.
            await StandIn.StartAsync();
            // The in-memory source is added after the API's own configuration sources, so its
            // value overrides the same key read from the API's settings files.
            Api = new WebApplicationFactory<Startup>().WithWebHostBuilder(builder =>
                builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(
                    new Dictionary<string, string> { ["ApiOptions:AuthorityUrl"] = StandInUrl + "/" })));
            // Creating and dropping a client makes the factory build and start the test server
            // now, so a startup failure shows up in fixture setup and not inside the first test.
            Api.CreateClient().Dispose();
        }

        public async Task<string> TokenAsync(string user)
        {
            // On a cache miss the password grant is used with the user name also as the password;
            // a failed call throws before anything is cached.
            if (!_tokens.TryGetValue(user, out var token))
            {
                var response = await StandInClient.PostAsync("/connect/token", new FormUrlEncodedContent(
                    new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = user, ["password"] = user }));
                response.EnsureSuccessStatusCode();
                using var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
                _tokens[user] = token = json.RootElement.GetProperty("access_token").GetString();
            }
            return token;
        }

        /// <summary>A client of the API with the user's bearer token and a client identifier.</summary>
        public async Task<HttpClient> ClientAsync(string user)
        {
            // Each call returns a new HttpClient, so the headers set below stay with this user's
            // client.
            var client = Api.CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await TokenAsync(user));
            client.DefaultRequestHeaders.Add("ClientIdentifier", "tests-" + user);
            return client;
        }

        public async Task DisposeAsync()
        {
            // Api is null-checked because InitializeAsync can throw before it is assigned; the API
            // is disposed before the StandIn stops.
            Api?.Dispose();
            if (StandIn != null)
            {
                await StandIn.StopAsync();
            }
        }
    }

    /// <summary>
    /// Every class marked with this collection name gets the same ApiFixture, and xUnit does not
    /// run those classes in parallel with each other.
    /// </summary>
    [CollectionDefinition(Name)]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
        public const string Name = "api";
    }
}
