/*
 * Relays entity state changes to clients of the state hub. Each fact is copied into the API State
 * model, with source id, type id, value and last update time. The copy is sent as OnStateChanged
 * to each connected client whose granted divisions include the entity's division, compared
 * ignoring case. Sends are awaited one after another.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MassTransit;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using Ixdalin.MapView.Api.Application.Services;
using Ixdalin.MapView.Api.Application.Services.AccessEvents;
using Ixdalin.MapView.Api.Application.Services.Sessions;
using Ixdalin.MapView.Api.Hubs;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Facts.Events;
using Ixdalin.MessageBroker.Contracts.Facts.States;
using Ixdalin.MessageBroker.Contracts.Payloads;

using State = Ixdalin.MapView.Api.Models.State;

namespace Ixdalin.MapView.Api.Consumers
{
    internal class StateConsumer : IConsumer<IEntityStateChangedFact>
    {
        private readonly ILogger<StateConsumer> _logger;
        private readonly IHubContext<StateHub> _hubContext;
        private readonly IClientContextRepository _connectionStore;

        public StateConsumer(ILogger<StateConsumer> logger,
            IHubContext<StateHub> hubContext,
            IClientContextRepository connectionStore)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _hubContext = hubContext ?? throw new ArgumentNullException(nameof(hubContext));
            _connectionStore = connectionStore ?? throw new ArgumentNullException(nameof(connectionStore));
        }

        public async Task Consume(ConsumeContext<IEntityStateChangedFact> context)
        {
            // A null context or message is acknowledged without sending anything.
            if (context?.Message == null)
            {
                return;
            }
            await HandleMessageAsync(context.Message);
        }

        /// <summary>
        /// The State object is built once and the same instance is sent to every matching client.
        /// </summary>
        private async Task HandleMessageAsync(IEntityStateChangedFact fact)
        {
            // Internal map state to its respective Api state model class
            var state = new State
            {
                SourceId = fact.Entity.EntityId,
                TypeId = fact.StateValue.TypeId,
                Value = fact.StateValue.Value,
                LastUpdated = fact.StateValue.LastUpdated
            };

            // Only send out state to clients with the right access privileges.
            var connections = _connectionStore.ClientContexts;
            foreach (var connection in connections)
            {
                // A client without the entity's division among its granted ids is skipped and
                // never learns of the change.
                if (connection.GrantedDivisionIds.Contains(fact.Entity.EntityDivisionId,
                    StringComparer.InvariantCultureIgnoreCase))
                {
                    // There is no try/catch here, so an exception from one send stops the loop and
                    // fails the consume.
                    await _hubContext.Clients.Client(connection.ConnectionId)
                        .SendAsync("OnStateChanged", state);
                }
            }
        }
    }
}
