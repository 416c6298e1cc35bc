/*
 * Forwards scene node added, updated and deleted facts to map hub clients. Each Consume overload
 * chooses a ModificationType and passes the node and its context dictionary on. HandleMessageAsync
 * sends to every client context in the repository without any division check, unlike the scene and
 * scene image consumers. Client method names are OnSceneNodeInfo followed by the enum member name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MassTransit;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using Ixdalin.MapView.Api.Application.Services.Sessions;
using Ixdalin.MapView.Api.Hubs;
using Ixdalin.MessageBroker.Contracts.Facts.Maps;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MapView.Api.Consumers
{
    internal class SceneNodeChangeConsumer : IConsumer<ISceneNodeAddedFact>, IConsumer<ISceneNodeUpdatedFact>, IConsumer<ISceneNodeDeletedFact>
    {
        private readonly ILogger<SceneNodeChangeConsumer> _logger;
        private readonly IHubContext<MapHub> _hubContext;
        private readonly IClientContextRepository _connectionStore;

        public SceneNodeChangeConsumer(ILogger<SceneNodeChangeConsumer> logger,
            IHubContext<MapHub> hubContext,
            IClientContextRepository connectionStore)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _hubContext = hubContext ?? throw new ArgumentNullException(nameof(hubContext));
            _connectionStore = connectionStore ?? throw new ArgumentNullException(nameof(connectionStore));
        }

        public async Task Consume(ConsumeContext<ISceneNodeAddedFact> context)
        {
            // A null context or message is acknowledged without sending anything.
            if (context?.Message == null)
            {
                return;
            }

            await HandleMessageAsync(ModificationType.Added, context.Message.Entity, context.Message.Context)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task Consume(ConsumeContext<ISceneNodeUpdatedFact> context)
        {
            if (context?.Message == null)
            {
                return;
            }

            await HandleMessageAsync(ModificationType.Modified, context.Message.Entity, context.Message.Context)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task Consume(ConsumeContext<ISceneNodeDeletedFact> context)
        {
            if (context?.Message == null)
            {
                return;
            }

            await HandleMessageAsync(ModificationType.Removed, context.Message.Entity, context.Message.Context)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Sends are awaited in sequence, so a failing send ends the loop and later clients miss
        /// this change.
        /// </summary>
        private async Task HandleMessageAsync(ModificationType type, SceneNodeInfo entity, IDictionary<string, string> context)
        {
            var connections = _connectionStore.ClientContexts;
            foreach (var connection in connections)
            {
                // For example, Added gives "OnSceneNodeInfoAdded"; renaming an enum member changes
                // the method clients must handle.
                var methodName = "OnSceneNodeInfo" + type;
                await _hubContext.Clients.Client(connection.ConnectionId)
                    .SendAsync(methodName, entity, context)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Unknown is the zero default and none of the Consume overloads use it.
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
