/*
 * Calls the Areas, AreaTypes and Authorization routes with the tokens of "admin" and "viewer" and
 * checks the answers: cursor paging over areas of two domains, area types filtered by a named
 * domain and by the user's granted domains, and the claims and division that come from the token's
 * user. The helpers parse each body as JSON and read ids out of its "results" array.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace Ixdalin.MapView.Api.Tests
{
    [Collection(ApiCollection.Name)]
    public class AreasAndUserTests
    {
        private readonly ApiFixture _fixture;

        public AreasAndUserTests(ApiFixture fixture) => _fixture = fixture;

        /// <summary>
        /// GetStringAsync throws on a non-success status, so a refused call fails the test here.
        /// </summary>
        private static async Task<JsonElement> GetJsonAsync(HttpClient client, string url) =>
            JsonDocument.Parse(await client.GetStringAsync(url)).RootElement;

        /// <summary>
        /// Projects each result to the string in the given property, "id" by default; a result
        /// lacking that property throws.
        /// </summary>
        private static IEnumerable<string> Results(JsonElement json, string property = "id") =>
            json.GetProperty("results").EnumerateArray().Select(x => x.GetProperty(property).GetString());

        [Fact]
        public async Task Areas_are_paged_across_both_domains_with_the_returned_cursor()
        {
            var client = await _fixture.ClientAsync("admin");
            var ids = new List<string>();
            string cursor = null;
            var pages = 0;
            // Each page asks for at most four areas and passes the previous nextCursor, escaped so
            // it stays one query value; the loop stops on a null cursor or after ten pages, so a
            // cursor that never ends cannot hang the test.
            do
            {
                var json = await GetJsonAsync(client, "api/Areas/Areas?Limit=4" + (cursor == null ? "" : "&Cursor=" + System.Uri.EscapeDataString(cursor)));
                ids.AddRange(Results(json));
                cursor = json.GetProperty("nextCursor").GetString();
            } while (cursor != null && ++pages < 10);

            // Sorted comparison checks that each of the six areas comes back exactly once in
            // whatever order the pages deliver them; with a limit of four that takes at least two
            // pages.
            Assert.Equal(new[] { "ace-area-building", "ace-area-lobby", "ace-area-serverroom", "ace-area-north", "ip-area-site", "ip-area-zone-1" }.OrderBy(x => x),
                ids.OrderBy(x => x));
        }

        [Fact]
        public async Task Area_types_of_one_domain_and_of_all_granted_domains()
        {
            var admin = await _fixture.ClientAsync("admin");
            Assert.Equal(new[] { "ip-at-site", "ip-at-zone" }, Results(await GetJsonAsync(admin, "api/AreaTypes/AreaTypes?DomainId=IP")).OrderBy(x => x));
            // Without DomainId the admin gets the area types of all its domains, four in total.
            Assert.Equal(4, Results(await GetJsonAsync(admin, "api/AreaTypes/AreaTypes")).Count());

            var viewer = await _fixture.ClientAsync("viewer");
            // The viewer sees only types whose ids start with "ace-", and asking for a domain it
            // is not granted gives an empty list, not an error.
            Assert.All(Results(await GetJsonAsync(viewer, "api/AreaTypes/AreaTypes")), id => Assert.StartsWith("ace-", id));
            Assert.Empty(Results(await GetJsonAsync(viewer, "api/AreaTypes/AreaTypes?DomainId=IP")));
        }

        [Fact]
        public async Task Claims_and_divisions_are_the_token_users()
        {
            var viewer = await _fixture.ClientAsync("viewer");

            // Claims are read as type and value pairs so the checks can look for the viewer's user
            // id and its permission flag.
            var claims = (await GetJsonAsync(viewer, "api/Authorization/Claims")).GetProperty("results").EnumerateArray()
                .Select(x => (x.GetProperty("type").GetString(), x.GetProperty("value").GetString())).ToList();
            Assert.Contains(("http://boschsecurity.com/claims/userid", "1003"), claims);
            Assert.Contains(("http://boschsecurity.com/claims/viewonlineswipe", "True"), claims);

            // Assert.Single fails unless the viewer has exactly one division, which must be "1"
            // named "Common".
            var division = Assert.Single((await GetJsonAsync(viewer, "api/Authorization/Divisions")).GetProperty("results").EnumerateArray());
            Assert.Equal("1", division.GetProperty("divisionId").GetString());
            Assert.Equal("Common", division.GetProperty("name").GetString());
        }
    }
}
