/*
 * Connects SignalR clients to the eventstream, statestream and mapstream hubs as different users.
 * It then triggers access events, state changes and scene edits and checks which clients receive
 * them. Listener records every message of its subscribed methods in a queue, and NextAsync polls
 * that queue for a match until a fifteen-second deadline. Triggers go either as POSTs to /events
 * and /states through _fixture.StandInClient, or as REST calls made with an admin token. That a
 * client got nothing is checked by waiting one second after the admin's message arrives and then
 * inspecting the other queues, so those checks rest on timing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace Ixdalin.MapView.Api.Tests
{
    /// <summary>
    /// The live streams through the SignalR .NET client, driven by the stand-in's POSTs and by
    /// the REST API.
    /// </summary>
    [Collection(ApiCollection.Name)]
    public class StreamTests
    {
        /// <summary>
        /// How long NextAsync waits for a matching message before it throws.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);
        private readonly ApiFixture _fixture;

        public StreamTests(ApiFixture fixture) => _fixture = fixture;

        /// <summary>A connected client of one hub, recording what the given methods receive.</summary>
        private sealed class Listener : IAsyncDisposable
        {
            public HubConnection Connection { get; }
            /// <summary>
            /// SignalR callbacks fill this queue while the test reads it, so it is a concurrent
            /// queue. Entries are never removed, so one message can satisfy several NextAsync
            /// calls.
            /// </summary>
            public ConcurrentQueue<(string Method, JsonElement Body)> Received { get; } = new ConcurrentQueue<(string, JsonElement)>();

            public Listener(HubConnection connection, params string[] methods)
            {
                Connection = connection;
                foreach (var method in methods)
                {
                    // The map consumers send the entity and the change's context.
                    if (method.StartsWith("OnScene"))
                        connection.On<JsonElement, JsonElement>(method, (body, _) => Received.Enqueue((method, body)));
                    else
                        connection.On<JsonElement>(method, body => Received.Enqueue((method, body)));
                }
            }

            public async Task<JsonElement> NextAsync(string method, Func<JsonElement, bool> match)
            {
                var deadline = DateTime.UtcNow + Wait;
                while (DateTime.UtcNow < deadline)
                {
                    // Searches everything received so far, so a message that arrived before the
                    // call is found at once.
                    var hit = Received.FirstOrDefault(x => x.Method == method && match(x.Body));
                    // A miss yields the default tuple, whose Method is null, while every recorded
                    // entry has its method name.
                    if (hit.Method != null)
                    {
                        return hit.Body;
                    }
                    await Task.Delay(100);
                }
                // On timeout the test fails and names the method that was awaited.
                throw new TimeoutException(method + " did not arrive");
            }

            public ValueTask DisposeAsync() => Connection.DisposeAsync();
        }

        /// <summary>
        /// Handlers are registered in the Listener constructor before StartAsync, so messages that
        /// arrive as soon as the connection opens already have a handler.
        /// </summary>
        private async Task<Listener> ConnectAsync(string path, string user, params string[] methods)
        {
            var token = await _fixture.TokenAsync(user);
            var connection = new HubConnectionBuilder()
                .WithUrl(new Uri(_fixture.Api.Server.BaseAddress, path), options =>
                {
                    // WebSockets, as a browser connects, through the test server's own client.
                    options.Transports = HttpTransportType.WebSockets;
                    // SignalR allows skipping negotiation only when WebSockets is the sole
                    // transport, which is set above.
                    options.SkipNegotiation = true;
                    options.WebSocketFactory = (context, cancellationToken) =>
                    {
                        var client = _fixture.Api.Server.CreateWebSocketClient();
                        // The token goes in the access_token query string, because a browser
                        // WebSocket cannot send an Authorization header. This assignment replaces
                        // any query string the request already had.
                        client.ConfigureRequest = request => request.QueryString = new Microsoft.AspNetCore.Http.QueryString("?access_token=" + token);
                        return new ValueTask<System.Net.WebSockets.WebSocket>(client.ConnectAsync(context.Uri, cancellationToken));
                    };
                })
                .Build();
            var listener = new Listener(connection, methods);
            await connection.StartAsync();
            return listener;
        }

        /// <summary>
        /// Invokes the hub's SetAccessEventsFilter with an active filter for the given devices and
        /// returns the hub's reply as raw JSON.
        /// </summary>
        private Task<JsonElement> SetFilterAsync(Listener listener, params string[] deviceIds) =>
            listener.Connection.InvokeAsync<JsonElement>("SetAccessEventsFilter",
                new { Name = "tests", DeviceIds = deviceIds, IsActive = true });

        [Fact]
        public async Task Access_event_reaches_the_clients_whose_filter_and_policy_allow_it()
        {
            // Four clients: admin filtered to the door; viewer filtered to it but not granted its
            // division; operator, which is expected to get nothing; and a second admin filtered to
            // another door.
            await using var admin = await ConnectAsync("eventstream", "admin", "OnEvent");
            await using var viewer = await ConnectAsync("eventstream", "viewer", "OnEvent");
            await using var withoutPolicy = await ConnectAsync("eventstream", "operator", "OnEvent");
            await using var otherDevice = await ConnectAsync("eventstream", "admin", "OnEvent");
            // The latest events of the filter come back at once.
            Assert.NotEmpty((await SetFilterAsync(admin, "ace-door-1", "ace-door-3")).EnumerateArray());
            await SetFilterAsync(viewer, "ace-door-3");
            await SetFilterAsync(withoutPolicy, "ace-door-3");
            await SetFilterAsync(otherDevice, "ace-door-2");

            // The response carries the eventGuid that later comes back as the event's id, which
            // tells this event apart from events other tests send.
            var response = await _fixture.StandInClient.PostAsJsonAsync("/events", new
            {
                eventTypeId = "16777985", deviceId = "ace-door-3", personId = "p-102", personFirstName = "Mira",
                personLastName = "Nord", personDivisionId = "1", credentialNo = "200001", credentialDivisionId = "2",
            });
            response.EnsureSuccessStatusCode();
            var eventGuid = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.GetProperty("eventGuid").GetString();
            bool ThisEvent(JsonElement e) => e.GetProperty("id").GetString() == eventGuid;

            var seen = await admin.NextAsync("OnEvent", ThisEvent);
            Assert.Equal("200001", seen.GetProperty("credentialNumber").GetString());
            // The category must arrive as a string, and the device and credential division ids
            // must not be sent to clients.
            Assert.Equal(JsonValueKind.String, seen.GetProperty("category").ValueKind);
            Assert.False(seen.TryGetProperty("deviceDivisionId", out _));
            Assert.False(seen.TryGetProperty("credentialDivisionId", out _));

            // ace-door-3 lies in division 2, which the viewer is not granted.
            await Task.Delay(1000);
            // For the viewer, only this event is checked for absence. The other two clients must
            // have received nothing at all.
            Assert.DoesNotContain(viewer.Received, x => ThisEvent(x.Body));
            Assert.Empty(withoutPolicy.Received);
            Assert.Empty(otherDevice.Received);
        }

        [Fact]
        public async Task Access_event_is_masked_where_divisions_are_not_granted()
        {
            await using var viewer = await ConnectAsync("eventstream", "viewer", "OnEvent");
            // The viewer's filter is on ace-door-1, whose event it does receive. The person and
            // credential divisions are 2, though, so those fields must arrive as sixteen X
            // characters while the device id stays readable.
            await SetFilterAsync(viewer, "ace-door-1");

            var response = await _fixture.StandInClient.PostAsJsonAsync("/events", new
            {
                eventTypeId = "16777985", deviceId = "ace-door-1", personId = "p-102", personFirstName = "Mira",
                personLastName = "Nord", personDivisionId = "2", credentialNo = "200001", credentialDivisionId = "2",
            });
            var eventGuid = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.GetProperty("eventGuid").GetString();

            var seen = await viewer.NextAsync("OnEvent", e => e.GetProperty("id").GetString() == eventGuid);
            Assert.Equal(new string('X', 16), seen.GetProperty("credentialHolderLastName").GetString());
            Assert.Equal(new string('X', 16), seen.GetProperty("credentialNumber").GetString());
            Assert.Equal("ace-door-1", seen.GetProperty("deviceId").GetString());
        }

        [Fact]
        public async Task State_change_reaches_only_the_clients_granted_its_division()
        {
            await using var admin = await ConnectAsync("statestream", "admin", "OnStateChanged");
            await using var viewer = await ConnectAsync("statestream", "viewer", "OnStateChanged");

            (await _fixture.StandInClient.PostAsJsonAsync("/states", new
            {
                entity = new { entityId = "ace-door-3", entityDivisionId = "2" },
                stateValue = new { typeId = "ace-st-door", value = "Open" },
            })).EnsureSuccessStatusCode();

            // Matched by the door, since the POST returns no id for the state change.
            var state = await admin.NextAsync("OnStateChanged", s => s.GetProperty("sourceId").GetString() == "ace-door-3");
            Assert.Equal("Open", state.GetProperty("value").GetString());
            await Task.Delay(1000);
            // The viewer's queue must be completely empty, not just free of this change, for that
            // second.
            Assert.Empty(viewer.Received);
        }

        [Fact]
        public async Task Scene_changes_through_the_api_reach_the_map_stream()
        {
            // Handlers for modified and removed scenes are registered too, though this test awaits
            // only the added messages.
            await using var admin = await ConnectAsync("mapstream", "admin",
                "OnSceneInfoAdded", "OnSceneInfoModified", "OnSceneInfoRemoved", "OnSceneNodeInfoAdded", "OnSceneImageInfoAdded");
            await using var viewer = await ConnectAsync("mapstream", "viewer", "OnSceneImageInfoAdded");
            var client = await _fixture.ClientAsync("admin");

            // A scene in division 2, which the viewer is not granted, so the viewer must not see
            // its images.
            var created = await client.PostAsJsonAsync("api/Scenes", new { Name = "Stream test", DivisionId = "2", IsHome = false });
            created.EnsureSuccessStatusCode();
            var scene = JsonDocument.Parse(await created.Content.ReadAsStringAsync()).RootElement;
            var id = scene.GetProperty("id").GetInt32();
            bool ThisScene(JsonElement s) => s.GetProperty("id").GetInt32() == id;
            // Each step awaits its stream message before the next REST call, so the node and image
            // messages are sought only after the scene's own message has come.
            await admin.NextAsync("OnSceneInfoAdded", ThisScene);

            (await client.PostAsJsonAsync("api/SceneNodes", new { SceneId = id, ModuleNodeId = "ace-door-1", ModuleId = "ACE", Name = "Door" }))
                .EnsureSuccessStatusCode();
            await admin.NextAsync("OnSceneNodeInfoAdded", n => n.GetProperty("sceneId").GetInt32() == id);

            (await client.PostAsJsonAsync("api/SceneImages", new { SceneId = id, ContentType = "image/png", FileName = "plan.png", Image = new byte[] { 1, 2, 3 } }))
                .EnsureSuccessStatusCode();
            await admin.NextAsync("OnSceneImageInfoAdded", i => i.GetProperty("sceneId").GetInt32() == id);

            // The scene lies in division 2, which the viewer is not granted.
            await Task.Delay(1000);
            // The viewer subscribed only to OnSceneImageInfoAdded, so every entry in its queue is
            // an image message that has a sceneId.
            Assert.DoesNotContain(viewer.Received, x => x.Body.GetProperty("sceneId").GetInt32() == id);
        }
    }
}
