/*
 * Drives the API's REST routes with the tokens of "admin", "operator" and "viewer" and checks each
 * answer against data.json and users.json read from the test's base directory. Catalog tests page
 * with the returned cursor and compare against the records of the user's domains; command tests
 * tell allowed from refused calls by the error code in the body. The scene, scene node and scene
 * image tests create their own scenes under fresh GUID names and delete them at the end. Every
 * request goes through ReadAsync, which fails on an unexpected status with the method, URI, status
 * and body in the message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace Ixdalin.MapView.Api.Tests
{
    /// <summary>
    /// The REST jobs, each as its users call it: through the API and the backend
    /// stand-in, with the answers compared with the stand-in's data.json and users.json.
    /// </summary>
    [Collection(ApiCollection.Name)]
    public class DataJobsTests
    {
        private readonly ApiFixture _fixture;

        public DataJobsTests(ApiFixture fixture) => _fixture = fixture;

        // ---- helpers ----

        private static JsonElement LoadFile(string name) =>
            JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, name))).RootElement;

        /// <summary>
        /// Parsed once for the class; if the file is missing, static initialization throws and
        /// every test that reads Data fails.
        /// </summary>
        private static readonly JsonElement Data = LoadFile("data.json");

        /// <summary>The ids of data.json's records of that kind in the user's domains (users.json).</summary>
        private static IEnumerable<string> DataIds(string kind, string user)
        {
            // Single throws unless users.json holds exactly one entry with that userName; the file
            // is read again on every call.
            var domains = LoadFile("users.json").GetProperty("users").EnumerateArray()
                .Single(u => u.GetProperty("userName").GetString() == user)
                .GetProperty("domains").EnumerateArray().Select(d => d.GetString()).ToList();
            // A record counts when its domainId is among the user's domains; the query is lazy and
            // runs when the assertion enumerates it.
            return Data.GetProperty(kind).EnumerateArray()
                .Where(x => domains.Contains(x.GetProperty("domainId").GetString()))
                .Select(x => x.GetProperty("id").GetString());
        }

        private static StringContent Json(object body) =>
            new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");

        private static async Task<JsonElement> ReadAsync(HttpResponseMessage response, HttpStatusCode expected = HttpStatusCode.OK)
        {
            var text = await response.Content.ReadAsStringAsync();
            // The status is asserted before any parsing so a failing call reports its raw body,
            // whatever its format.
            Assert.True(expected == response.StatusCode, $"{response.RequestMessage.Method} {response.RequestMessage.RequestUri}: {(int)response.StatusCode} {text}");
            // A body without a json content type, such as a 204 or a bare 404, yields
            // default(JsonElement); callers that expect such codes only assert the status and read
            // nothing from it.
            var isJson = response.Content.Headers.ContentType?.MediaType?.Contains("json") == true;
            return isJson ? JsonDocument.Parse(text).RootElement : default;
        }

        private static async Task<JsonElement> GetAsync(HttpClient client, string url, HttpStatusCode expected = HttpStatusCode.OK) =>
            await ReadAsync(await client.GetAsync(url), expected);

        private static async Task<JsonElement> SendAsync(HttpClient client, HttpMethod method, string url, object body,
            HttpStatusCode expected = HttpStatusCode.OK) =>
            await ReadAsync(await client.SendAsync(new HttpRequestMessage(method, url) { Content = body == null ? null : Json(body) }), expected);

        private static IEnumerable<string> Ids(JsonElement list, string property = "id") =>
            list.EnumerateArray().Select(x => x.GetProperty(property).GetString());

        private static string Str(JsonElement json, string property) => json.GetProperty(property).GetString();

        private async Task<JsonElement> CreateSceneAsync(HttpClient client, string name) =>
            await SendAsync(client, HttpMethod.Post, "api/Scenes",
                new { name, description = "made by DataJobsTests", divisionId = "2", isHome = false }, HttpStatusCode.Created);

        private static async Task DeleteSceneAsync(HttpClient client, int id)
        {
            // The delete needs the scene's current concurrency token, sent as a JSON string body,
            // so the scene is read first; anything but 204 fails.
            var scene = await GetAsync(client, $"api/Scenes/{id}");
            await SendAsync(client, HttpMethod.Delete, $"api/Scenes/{id}", Str(scene, "concurrencyToken"), HttpStatusCode.NoContent);
        }

        // ---- catalog ----

        [Theory]
        [InlineData("api/Devices/Devices", "devices")]
        [InlineData("api/EventTypes/EventTypes", "eventTypes")]
        [InlineData("api/CommandTypes", "commandTypes")]
        public async Task Paging_with_the_returned_cursor_gives_each_record_of_the_users_domains_once(string route, string kind)
        {
            var client = await _fixture.ClientAsync("admin");
            var pages = new List<List<string>>();
            string cursor = null;
            do
            {
                // Pages of at most five records are fetched until nextCursor is null, capped at
                // twenty pages so a cursor that never ends cannot hang the test.
                var json = await GetAsync(client, $"{route}?Limit=5" + (cursor == null ? "" : "&Cursor=" + Uri.EscapeDataString(cursor)));
                pages.Add(Ids(json.GetProperty("results")).ToList());
                cursor = json.GetProperty("nextCursor").GetString();
            } while (cursor != null && pages.Count < 20);

            // A null cursor here shows the paging ended by itself and not at the cap.
            Assert.Null(cursor);
            // No page may be empty, so the API must not hand out a cursor that leads to an empty
            // page.
            Assert.All(pages, page => Assert.NotEmpty(page));
            // Sorted comparison proves each record of admin's domains appears exactly once across
            // all pages and nothing outside those domains does.
            Assert.Equal(DataIds(kind, "admin").OrderBy(x => x), pages.SelectMany(x => x).OrderBy(x => x));
        }

        [Fact]
        public async Task Device_types_are_those_of_the_users_domains()
        {
            var viewer = await _fixture.ClientAsync("viewer");

            var json = await GetAsync(viewer, "api/DeviceTypes/DeviceTypes");

            // The viewer's device types must equal data.json's device types filtered to the
            // viewer's domains in users.json.
            Assert.Equal(DataIds("deviceTypes", "viewer").OrderBy(x => x), Ids(json.GetProperty("results")).OrderBy(x => x));
        }

        // ---- commands ----

        [Fact]
        public async Task Commands_run_with_the_required_permission_claim_and_are_refused_without_it()
        {
            var admin = await _fixture.ClientAsync("admin");
            var op = await _fixture.ClientAsync("operator");
            // one runs a command on a single device with a Duration parameter in the body; bulk
            // names two devices in the body instead of the route.
            var one = new { parameters = new Dictionary<string, string> { ["Duration"] = "5" } };
            var bulk = new { deviceIds = new[] { "ace-door-1", "ace-door-2" } };

            var ran = await SendAsync(admin, HttpMethod.Post, "api/Commands/ace-door-open/ace-door-1", one);
            Assert.True(ran.GetProperty("success").GetBoolean(), ran.ToString());
            Assert.Equal("ace-door-1", Str(ran.GetProperty("payload"), "DeviceId"));
            // The echoed payload carries the parameter under the key "Parameter.Duration", with
            // the value passed as a string.
            Assert.Equal("5", Str(ran.GetProperty("payload"), "Parameter.Duration"));
            var ranBulk = await SendAsync(admin, HttpMethod.Post, "api/Commands/ace-door-open/bulk", bulk);
            Assert.True(ranBulk.GetProperty("success").GetBoolean(), ranBulk.ToString());

            // The operator lacks canissuedoorcommands; no command type "no-such-command" exists.
            foreach (var (client, url, body, code) in new (HttpClient, string, object, int)[]
            {
                (op, "api/Commands/ace-door-open/ace-door-1", one, 403),
                (op, "api/Commands/ace-door-open/bulk", bulk, 403),
                (admin, "api/Commands/no-such-command/ace-door-1", one, 400),
                (admin, "api/Commands/no-such-command/bulk", bulk, 400),
            })
            {
                // Refusals still answer 200 with success false; the status lives in error.code,
                // 403 for the missing permission and 400 for an unknown command type.
                var refused = await SendAsync(client, HttpMethod.Post, url, body);
                Assert.False(refused.GetProperty("success").GetBoolean(), url);
                Assert.Equal(code, refused.GetProperty("error").GetProperty("code").GetInt32());
            }
        }

        [Fact]
        public async Task Contextual_commands_of_a_device_and_an_area_tell_whether_each_can_run()
        {
            var admin = await _fixture.ClientAsync("admin");
            // The device query needs both DomainId and DeviceId; all three door commands must come
            // back, each runnable for the admin.
            var device = (await GetAsync(admin, "api/ContextualCommands/DeviceCommands?DomainId=ACE&DeviceId=ace-door-1")).GetProperty("results");
            Assert.Equal(new[] { "ace-door-lock", "ace-door-office-mode", "ace-door-open" }, Ids(device, "commandTypeId").OrderBy(x => x));
            Assert.All(device.EnumerateArray(), c => Assert.True(c.GetProperty("canExecute").GetBoolean()));

            var op = await _fixture.ClientAsync("operator");
            // For the operator the lobby's single command is still listed, but flagged not
            // runnable with NoPermission as reasonType rather than left out.
            var area = Assert.Single((await GetAsync(op, "api/ContextualCommands/AreaCommands?DomainId=ACE&AreaId=ace-area-lobby")).GetProperty("results").EnumerateArray());
            Assert.Equal("ace-area-lockdown", Str(area, "commandTypeId"));
            Assert.False(area.GetProperty("canExecute").GetBoolean());
            Assert.Equal("NoPermission", Str(area, "reasonType"));
        }

        [Fact]
        public async Task Credential_holder_photo_is_the_stored_image()
        {
            var client = await _fixture.ClientAsync("viewer");

            // The id goes in the query string; the returned image must be the same string as the
            // imageData stored for p-100, and an unknown id gives 404.
            var photo = await GetAsync(client, "api/CredentialHolderPhotos?id=p-100");

            var stored = Data.GetProperty("credentialHolderImages").EnumerateArray().Single(x => Str(x, "credentialHolderId") == "p-100");
            Assert.Equal("p-100", Str(photo, "credentialHolderId"));
            Assert.Equal(Str(stored, "imageData"), Str(photo, "image"));
            await GetAsync(client, "api/CredentialHolderPhotos?id=p-unknown", HttpStatusCode.NotFound);
        }

        // ---- maps ----

        [Fact]
        public async Task Scene_lifecycle_create_get_query_update_set_home_delete()
        {
            var client = await _fixture.ClientAsync("admin");
            // The GUID keeps the Name query below from matching scenes left by earlier runs.
            var name = "Scene " + Guid.NewGuid().ToString("N");

            var created = await client.PostAsync("api/Scenes", Json(new { name, description = "first", divisionId = "2", isHome = false }));
            var scene = await ReadAsync(created, HttpStatusCode.Created);
            var id = scene.GetProperty("id").GetInt32();
            // The Location header of the 201 must end in the new scene's route, and the next lines
            // follow it to read the scene back.
            Assert.EndsWith($"/api/Scenes/{id}", created.Headers.Location.ToString(), StringComparison.OrdinalIgnoreCase);

            Assert.Equal(name, Str(await GetAsync(client, created.Headers.Location.ToString()), "name"));
            // Filtering by the unique name must return exactly this one scene.
            Assert.Equal(id, Assert.Single((await GetAsync(client, "api/Scenes?Name=" + name)).GetProperty("scenes").EnumerateArray()).GetProperty("id").GetInt32());

            var updated = await SendAsync(client, HttpMethod.Put, $"api/Scenes/{id}", new
            {
                id, name, description = "second", divisionId = "2", isHome = false, concurrencyToken = Str(scene, "concurrencyToken"),
            });
            Assert.Equal("second", Str(updated, "description"));

            // sethome takes no body and answers 204; it also changes the scene's concurrency
            // token, as the deletes below show.
            await SendAsync(client, HttpMethod.Put, $"api/Scenes/{id}/sethome", null, HttpStatusCode.NoContent);
            var home = await GetAsync(client, $"api/Scenes/{id}");
            Assert.True(home.GetProperty("isHome").GetBoolean());
            Assert.Equal("second", Str(home, "description"));

            // The token read before set home is stale now; the current one deletes the scene.
            await SendAsync(client, HttpMethod.Delete, $"api/Scenes/{id}", Str(updated, "concurrencyToken"), HttpStatusCode.Conflict);
            // With the current token the delete succeeds, and a query by Id then answers with an
            // empty list, not 404.
            await SendAsync(client, HttpMethod.Delete, $"api/Scenes/{id}", Str(home, "concurrencyToken"), HttpStatusCode.NoContent);
            Assert.Empty((await GetAsync(client, $"api/Scenes?Id={id}")).GetProperty("scenes").EnumerateArray());
        }

        [Fact]
        public async Task Scene_node_lifecycle_create_get_query_update_delete()
        {
            var client = await _fixture.ClientAsync("admin");
            // A node belongs to a scene, so a scene is created first and deleted at the end.
            var sceneId = (await CreateSceneAsync(client, "Nodes " + Guid.NewGuid().ToString("N"))).GetProperty("id").GetInt32();

            var created = await client.PostAsync("api/SceneNodes", Json(new
            {
                sceneId, moduleNodeId = "ace-door-1", moduleId = "ACE", name = "Main entrance", jsonProperties = "{\"x\":10,\"y\":20}",
            }));
            var node = await ReadAsync(created, HttpStatusCode.Created);
            var id = node.GetProperty("id").GetInt32();
            Assert.EndsWith($"/api/SceneNodes/{id}", created.Headers.Location.ToString(), StringComparison.OrdinalIgnoreCase);

            Assert.Equal("ace-door-1", Str(await GetAsync(client, $"api/SceneNodes/{id}"), "moduleNodeId"));
            // An unknown node id gives 404 rather than an empty body.
            await GetAsync(client, "api/SceneNodes/999999", HttpStatusCode.NotFound);
            Assert.Equal(id, Assert.Single((await GetAsync(client, $"api/SceneNodes?SceneId={sceneId}")).GetProperty("sceneNodes").EnumerateArray()).GetProperty("id").GetInt32());

            var updated = await SendAsync(client, HttpMethod.Put, $"api/SceneNodes/{id}", new
            {
                id, sceneId, moduleNodeId = "ace-door-1", moduleId = "ACE", name = "Lobby door", jsonProperties = "{\"x\":30,\"y\":20}",
                concurrencyToken = Str(node, "concurrencyToken"),
            });
            Assert.Equal("Lobby door", Str(updated, "name"));

            // Node deletes take no token; a second delete of the same id answers 404.
            await SendAsync(client, HttpMethod.Delete, $"api/SceneNodes/{id}", null, HttpStatusCode.NoContent);
            await SendAsync(client, HttpMethod.Delete, $"api/SceneNodes/{id}", null, HttpStatusCode.NotFound);
            Assert.Empty((await GetAsync(client, $"api/SceneNodes?SceneId={sceneId}")).GetProperty("sceneNodes").EnumerateArray());

            // The scene is only deleted when every assertion above passed, since a failure ends
            // the test before this line.
            await DeleteSceneAsync(client, sceneId);
        }

        [Fact]
        public async Task Scene_image_create_get_query_update()
        {
            var client = await _fixture.ClientAsync("admin");
            var sceneId = (await CreateSceneAsync(client, "Image " + Guid.NewGuid().ToString("N"))).GetProperty("id").GetInt32();
            // The first credential holder image in data.json serves as the picture data, so no
            // image needs to be built here.
            var png = Str(Data.GetProperty("credentialHolderImages")[0], "imageData");

            var created = await client.PostAsync("api/SceneImages", Json(new { sceneId, contentType = "image/png", image = png, fileName = "plan.png" }));
            var image = await ReadAsync(created, HttpStatusCode.Created);
            // Scene images are addressed by their scene's id, not an id of their own, so the
            // Location and later gets use sceneId.
            Assert.EndsWith($"/api/SceneImages/{sceneId}", created.Headers.Location.ToString(), StringComparison.OrdinalIgnoreCase);

            var got = await GetAsync(client, $"api/SceneImages/{sceneId}");
            Assert.Equal("plan.png", Str(got, "fileName"));
            Assert.Equal(png, Str(got, "image"));
            Assert.Equal(sceneId, Assert.Single((await GetAsync(client, $"api/SceneImages?SceneId={sceneId}")).GetProperty("sceneImages").EnumerateArray()).GetProperty("sceneId").GetInt32());

            // The update sends the token from the create answer; the new file name must show both
            // in its answer and in a fresh get.
            var updated = await SendAsync(client, HttpMethod.Put, $"api/SceneImages/{sceneId}", new
            {
                sceneId, contentType = "image/png", image = png, fileName = "plan-2.png", concurrencyToken = Str(image, "concurrencyToken"),
            });
            Assert.Equal("plan-2.png", Str(updated, "fileName"));
            Assert.Equal("plan-2.png", Str(await GetAsync(client, $"api/SceneImages/{sceneId}"), "fileName"));

            // Deleting the scene is the only cleanup; the image is not deleted on its own.
            await DeleteSceneAsync(client, sceneId);
        }

        // ---- states and threat levels ----

        [Fact]
        public async Task State_types_and_states_come_from_the_data()
        {
            var client = await _fixture.ClientAsync("admin");

            // This route answers with stateTypes rather than results, and must list every state
            // type in data.json, not just those of a domain.
            var types = (await GetAsync(client, "api/StateTypes")).GetProperty("stateTypes");
            Assert.Equal(Ids(Data.GetProperty("stateTypes")).OrderBy(x => x), Ids(types).OrderBy(x => x));
            var door = await GetAsync(client, "api/StateTypes/ace-st-door");
            Assert.Equal("Door state", Str(door, "name"));
            // The value types are compared without sorting, so their order Open, Closed, Locked
            // must hold.
            Assert.Equal(new[] { "Open", "Closed", "Locked" }, Ids(door.GetProperty("stateValueTypes")));
            await GetAsync(client, "api/StateTypes/no-such-type", HttpStatusCode.NotFound);

            // States are queried by POST with a list of source ids; this one id must yield exactly
            // one state.
            var states = (await SendAsync(client, HttpMethod.Post, "api/States/query", new { sourceIds = new[] { "ace-door-2" } })).GetProperty("states");
            var state = Assert.Single(states.EnumerateArray());
            Assert.Equal(("ace-door-2", "ace-st-door", "Locked"), (Str(state, "sourceId"), Str(state, "typeId"), Str(state, "value")));
        }

        [Fact]
        public async Task Threat_levels_query_and_get()
        {
            var client = await _fixture.ClientAsync("viewer");

            // Without IsActive every threat level comes back; IsActive=true narrows the list to
            // tl-normal alone.
            Assert.Equal(Ids(Data.GetProperty("threatLevels")).OrderBy(x => x), Ids((await GetAsync(client, "api/ThreatLevels")).GetProperty("results")).OrderBy(x => x));
            Assert.Equal(new[] { "tl-normal" }, Ids((await GetAsync(client, "api/ThreatLevels?IsActive=true")).GetProperty("results")));
            var lockdown = await GetAsync(client, "api/ThreatLevels/tl-lockdown");
            // A single threat level carries its name and its numeric level, here Lockdown at 2.
            Assert.Equal(("Lockdown", 2), (Str(lockdown, "name"), lockdown.GetProperty("level").GetInt32()));
            await GetAsync(client, "api/ThreatLevels/tl-unknown", HttpStatusCode.NotFound);
        }

        // ---- swipe ticker ----

        [Fact]
        public async Task Swipe_ticker_config_update_then_get_then_delete_then_404()
        {
            // Update and delete are published to the bus without an answer, so get is polled.
            var client = await _fixture.ClientAsync("operator");
            // PollAsync repeats the get every 100 ms until done returns true or ten seconds pass,
            // then hands back the last response, so a timeout shows up as the next assertion
            // failing rather than as an exception.
            async Task<HttpResponseMessage> PollAsync(Func<HttpResponseMessage, Task<bool>> done)
            {
                HttpResponseMessage response;
                var deadline = DateTime.UtcNow.AddSeconds(10);
                // done is checked before the deadline, so at least one get is always made.
                while (!await done(response = await client.GetAsync("api/SwipeTickerConfig")) && DateTime.UtcNow < deadline)
                {
                    await Task.Delay(100);
                }
                return response;
            }

            var deviceIds = new[] { "ace-reader-1", "ace-reader-3" };
            // Update answers 200 right away; the new config only appears once the published
            // message is handled.
            await SendAsync(client, HttpMethod.Post, "api/SwipeTickerConfig/update", new { DeviceIds = deviceIds });
            var got = await ReadAsync(await PollAsync(async r => r.IsSuccessStatusCode
                && (await r.Content.ReadAsStringAsync()).Contains("ace-reader-3")));
            // The device ids must come back in the order they were sent.
            Assert.Equal(deviceIds, got.GetProperty("deviceIds").EnumerateArray().Select(x => x.GetString()));

            await SendAsync(client, HttpMethod.Post, "api/SwipeTickerConfig/delete", null);
            // After delete the get is polled until 404; ReadAsync then checks that status and
            // returns no JSON.
            await ReadAsync(await PollAsync(r => Task.FromResult(r.StatusCode == HttpStatusCode.NotFound)), HttpStatusCode.NotFound);
        }
    }
}
