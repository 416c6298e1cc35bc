/*
 * Forwards scene image added, updated and deleted facts to map hub clients. The three Consume
 * overloads pick a ModificationType for HandleMessageAsync. HandleMessageAsync first loads the
 * owning scene through ISceneService, then sends the image and its context to each client whose
 * granted divisions contain that scene's division, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MassTransit;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using Ixdalin.MapView.Api.Application.Services.Maps;
using Ixdalin.MapView.Api.Application.Services.Sessions;
using Ixdalin.MapView.Api.Hubs;
using Ixdalin.MessageBroker.Contracts.Facts.Maps;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MapView.Api.Consumers
{
    internal class SceneImageChangeConsumer : IConsumer<ISceneImageAddedFact>, IConsumer<ISceneImageUpdatedFact>, IConsumer<ISceneImageDeletedFact>
    {
        private readonly ILogger<SceneImageChangeConsumer> _logger;
        private readonly IHubContext<MapHub> _hubContext;
        private readonly IClientContextRepository _connectionStore;
        private readonly ISceneService _sceneService;

        public SceneImageChangeConsumer(ILogger<SceneImageChangeConsumer> logger,
            IHubContext<MapHub> hubContext,
            IClientContextRepository connectionStore,
            ISceneService sceneService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _hubContext = hubContext ?? throw new ArgumentNullException(nameof(hubContext));
            _connectionStore = connectionStore ?? throw new ArgumentNullException(nameof(connectionStore));
            _sceneService = sceneService ?? throw new ArgumentNullException(nameof(sceneService));
        }

        public async Task Consume(ConsumeContext<ISceneImageAddedFact> context)
        {
            // A null context or message is acknowledged without any scene lookup or send.
            if (context?.Message == null)
            {
                return;
            }

            // The enum value chosen here decides the client method suffix used in
            // HandleMessageAsync.
            await HandleMessageAsync(ModificationType.Added, context.Message.Entity, context.Message.Context)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task Consume(ConsumeContext<ISceneImageUpdatedFact> context)
        {
            if (context?.Message == null)
            {
                return;
            }

            await HandleMessageAsync(ModificationType.Modified, context.Message.Entity, context.Message.Context)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task Consume(ConsumeContext<ISceneImageDeletedFact> context)
        {
            if (context?.Message == null)
            {
                return;
            }

            await HandleMessageAsync(ModificationType.Removed, context.Message.Entity, context.Message.Context)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        private async Task HandleMessageAsync(ModificationType type, SceneImageInfo entity, IDictionary<string, string> context)
        {
            // The image carries no division: it is sent only to the clients granted its scene's
            // division, which is looked up for all users, so no real user context is used.
            var scene = await _sceneService.GetByIdAsync(entity.SceneId, new UserContext("invalid", null, null, null))
                .ConfigureAwait(continueOnCapturedContext: false);
            // The client list is read after the scene lookup completes, so clients that connected
            // during the lookup are included.
            var connections = _connectionStore.ClientContexts;
            foreach (var connection in connections)
            {
                // If the scene is not found, Entity is null and the null division matches a client
                // only if one of its granted ids is itself null.
                if (!connection.GrantedDivisionIds.Contains(scene.Entity?.DivisionId,
                    StringComparer.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                // For example, Removed gives "OnSceneImageInfoRemoved".
                var methodName = "OnSceneImageInfo" + type;
                // Awaited one client at a time; an exception here stops delivery to the clients
                // after it.
                await _hubContext.Clients.Client(connection.ConnectionId)
                    .SendAsync(methodName, entity, context)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Unknown is the zero default and is never passed by the Consume overloads.
        /// </summary>
        private enum ModificationType
        {
            Unknown = 0,
            Added,
            Modified,
            Removed
        }
    }
}
