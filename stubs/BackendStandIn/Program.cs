// Stand-in for the access management system's identity server and its backend services, in one
// program: the identity server's discovery document, keys and token endpoint over HTTP
// (IdentityServer.cs); the backend services on a MassTransit 7 RabbitMQ bus (the *Consumer.cs
// files); and two HTTP posts that publish an access event or a state change on the bus, so that
// the map view API's live streams can be driven.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.MessageBroker.Contracts.Facts.Events;
using Ixdalin.MessageBroker.Contracts.Facts.States;
using Ixdalin.MessageBroker.Contracts.Payloads;
using MassTransit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace BackendStandIn
{
    public static class Program
    {
        public const string DefaultUrl = "http://localhost:5090";

        public static Task Main(string[] args) => Build(args).RunAsync();

        /// <summary>
        /// Builds the stand-in without starting it. Settings (appsettings.json beside the program,
        /// environment, command line): Urls (default http://localhost:5090);
        /// MessageBrokerSettings:Host, Port, VirtualHost, Username, Password (default
        /// localhost:5672, "/", guest/guest); BackendStandIn:ReceiveQueue (default
        /// "backend-stand-in"), BackendStandIn:DataFile and UsersFile (default data.json and
        /// users.json beside the program), BackendStandIn:Issuer (default: the base URL that each
        /// request comes in on), BackendStandIn:TokenLifetimeSeconds (default 3600).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory,
            });
            var config = builder.Configuration;
            if (string.IsNullOrEmpty(config[WebHostDefaults.ServerUrlsKey]))
            {
                builder.WebHost.UseUrls(DefaultUrl);
            }

            var root = builder.Environment.ContentRootPath;
            var data = DataStore.Load(Path.Combine(root, config["BackendStandIn:DataFile"] ?? "data.json"));
            var identity = new IdentityServer(
                Path.Combine(root, config["BackendStandIn:UsersFile"] ?? "users.json"),
                config["BackendStandIn:Issuer"],
                config.GetValue("BackendStandIn:TokenLifetimeSeconds", 3600));

            var bus = CreateBus(config, data);
            builder.Services.AddSingleton(data);
            builder.Services.AddSingleton(identity);
            builder.Services.AddSingleton(bus);
            builder.Services.AddSingleton<IBus>(bus);
            builder.Services.AddHostedService<BusService>();

            var app = builder.Build();
            identity.Map(app);
            app.MapPost("/events", (AmsEvent amsEvent) => PostEventAsync(amsEvent, data, bus));
            app.MapPost("/states", (StateEntityValue state) => PostStateAsync(state, data, bus));
            return app;
        }

        private static IBusControl CreateBus(IConfiguration config, DataStore data)
        {
            var broker = config.GetSection("MessageBrokerSettings");
            var host = broker["Host"] ?? "localhost";
            var port = broker.GetValue<ushort>("Port", 5672);
            var virtualHost = broker["VirtualHost"] ?? "/";
            var username = broker["Username"] ?? "guest";
            var password = broker["Password"] ?? "guest";
            var queue = config["BackendStandIn:ReceiveQueue"] ?? "backend-stand-in";

            var catalog = new CatalogConsumer(data);
            var commands = new CommandConsumer(data);
            var maps = new MapConsumer(data.Scenes);
            var settings = new SettingsConsumer();

            return Bus.Factory.CreateUsingRabbitMq(cfg =>
            {
                cfg.Host(host, port, virtualHost, h =>
                {
                    h.Username(username);
                    h.Password(password);
                });

                // One queue for every consumer: the API publishes its requests (its request clients
                // have no destination address), and the queue is bound to each request's exchange.
                // The queue goes with the stand-in, so no request waits in it for a later run.
                cfg.ReceiveEndpoint(queue, e =>
                {
                    e.Durable = false;
                    e.AutoDelete = true;
                    e.Instance(catalog);
                    e.Instance(commands);
                    e.Instance(maps);
                    e.Instance(settings);
                });
            });
        }

        /// <summary>
        /// Publishes an access event as IEventCreatedFact and keeps it for later event queries.
        /// Missing fields are filled in: a new EventGuid, the current CreationTime, the device's
        /// domain (else "ACE"), name and division from data.json, and a Text.
        /// </summary>
        private static async Task<IResult> PostEventAsync(AmsEvent amsEvent, DataStore data, IBus bus)
        {
            if (amsEvent == null || string.IsNullOrEmpty(amsEvent.EventTypeId) || string.IsNullOrEmpty(amsEvent.DeviceId))
            {
                return Results.BadRequest(new { error = "an event needs eventTypeId and deviceId" });
            }

            var device = data.Devices.FirstOrDefault(d => d.Id == amsEvent.DeviceId);
            amsEvent.EventGuid = amsEvent.EventGuid == Guid.Empty ? Guid.NewGuid() : amsEvent.EventGuid;
            amsEvent.CreationTime = amsEvent.CreationTime == default ? DateTimeOffset.UtcNow : amsEvent.CreationTime;
            amsEvent.DomainId ??= device?.DomainId ?? "ACE";
            amsEvent.DeviceName ??= device?.Name;
            amsEvent.DeviceDivisionId ??= DivisionOf(device);
            amsEvent.Properties ??= new Dictionary<string, string>();
            amsEvent.Text ??= $"{data.EventTypes.FirstOrDefault(t => t.Id == amsEvent.EventTypeId)?.Name ?? amsEvent.EventTypeId} at {amsEvent.DeviceName ?? amsEvent.DeviceId}";

            data.AddEvent(amsEvent);
            await bus.Publish<IEventCreatedFact>(new { Event = amsEvent });
            return Results.Accepted(null, amsEvent);
        }

        /// <summary>
        /// Publishes a state change as IEntityStateChangedFact and keeps it for later state
        /// queries. Missing fields are filled in: the current LastUpdated, and the entity's division
        /// from its device in data.json.
        /// </summary>
        private static async Task<IResult> PostStateAsync(StateEntityValue state, DataStore data, IBus bus)
        {
            if (string.IsNullOrEmpty(state?.Entity?.EntityId) || string.IsNullOrEmpty(state.StateValue?.TypeId))
            {
                return Results.BadRequest(new { error = "a state needs entity.entityId and stateValue.typeId" });
            }

            var device = data.Devices.FirstOrDefault(d => d.Id == state.Entity.EntityId);
            state.Entity.EntityDivisionId ??= DivisionOf(device);
            state.Entity.EntityType ??= device != null ? "Device" : null;
            state.StateValue.LastUpdated = state.StateValue.LastUpdated == default ? DateTimeOffset.UtcNow : state.StateValue.LastUpdated;

            data.SetState(state);
            await bus.Publish<IEntityStateChangedFact>(new { state.Entity, state.StateValue });
            return Results.Accepted(null, state);
        }

        private static string DivisionOf(Device device) =>
            device?.Properties != null && device.Properties.TryGetValue("DivisionId", out var division) ? division : null;

        /// <summary>Starts the bus with the program and stops it at the end.</summary>
        private class BusService : IHostedService
        {
            private readonly IBusControl _bus;

            public BusService(IBusControl bus)
            {
                _bus = bus;
            }

            public Task StartAsync(CancellationToken cancellationToken) => _bus.StartAsync(cancellationToken);

            public Task StopAsync(CancellationToken cancellationToken) => _bus.StopAsync(cancellationToken);
        }
    }
}
