/*
 * Turns each AMS event from an event-created fact into an AccessEvent and pushes it over the
 * access events hub. A client gets the event only if its stored context has the online swipe
 * policy and a filter listing the event's device. The masker must also return a non-null copy for
 * the client's granted divisions. Sends run concurrently, and a failed send is only logged. A
 * transformation error is logged and rethrown, so the consume itself fails.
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
using Ixdalin.MapView.Api.Authorization;
using Ixdalin.MapView.Api.Configuration;
using Ixdalin.MapView.Api.Hubs;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Facts.Events;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MapView.Api.Consumers
{
    internal class AmsEventConsumer : IConsumer<IEventCreatedFact>
    {
        private readonly ILogger<AmsEventConsumer> _logger;
        private readonly IHubContext<AccessEventsHub> _hubContext;
        private readonly IClientContextRepository _clientRepository;
        private readonly IAccessEventsTransformer _eventsTransformer;
        private readonly IEventMasker _eventMasker;

        public AmsEventConsumer(ILogger<AmsEventConsumer> logger,
            IHubContext<AccessEventsHub> hubContext,
            IClientContextRepository clientRepository,
            IAccessEventsTransformer eventsTransformer,
            IEventMasker eventMasker)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _hubContext = hubContext ?? throw new ArgumentNullException(nameof(hubContext));
            _clientRepository = clientRepository ?? throw new ArgumentNullException(nameof(clientRepository));
            _eventsTransformer = eventsTransformer ?? throw new ArgumentNullException(nameof(eventsTransformer));
            _eventMasker = eventMasker ?? throw new ArgumentNullException(nameof(eventMasker));
        }

        public async Task Consume(ConsumeContext<IEventCreatedFact> context)
        {
            // A null context or message is acknowledged without doing anything.
            if (context?.Message == null)
            {
                return;
            }

            var accessEvent = await TransformEventAsync(context.Message.Event);
            // The transformer may return null, and then no client is notified.
            if (accessEvent != null)
            {
                await HandleAsync(accessEvent);
            }
        }

        /// <summary>
        /// Each client that fails a check yields null, which the Where drops. Select is lazy, so
        /// GetContext and the checks run while Task.WhenAll enumerates the sequence, not before.
        /// </summary>
        private Task HandleAsync(AccessEvent accessEvent)
        {
            var tasks = _clientRepository.Clients
                .Select(connectionId =>
                {
                    var context = _clientRepository.GetContext(connectionId);
                    if (context == null)
                    {
                        _logger.LogWarning("Unknown client: {connectionId}", connectionId);
                        return null;
                    }

                    if (!context.Policies.Contains(MapViewApiPolicies.ViewOnlineSwipe))
                    {
                        return null;
                    }

                    // The filter comes from the client's stored properties; a client without one
                    // under this key receives no events.
                    if (!context.Properties.TryGetValue(MapViewApiConstants.AccessEventsPropertyKey, out var value))
                    {
                        return null;
                    }

                    // Any stored value that is not an AccessEventsFilterRequest is treated like a
                    // missing filter.
                    if (!(value is AccessEventsFilterRequest filter))
                    {
                        return null;
                    }

                    // Filter event based on current client's selected UiDeviceIds
                    if (!filter.DeviceIds.Contains(accessEvent.DeviceId))
                    {
                        return null;
                    }

                    // Masking is per client because each client has its own granted divisions; a
                    // null result means the client may not see the event.
                    var maskedEvent = _eventMasker.MaskContent(accessEvent, context.GrantedDivisionIds);
                    // Just return if this client is not allowed to see this event
                    return maskedEvent == null ? null : NotifyClientAsync(connectionId, maskedEvent);
                })
                .Where(x => x != null);
            return Task.WhenAll(tasks);
        }

        /// <summary>
        /// Exceptions are caught here so one broken connection does not fault Task.WhenAll and
        /// cancel delivery to the other clients.
        /// </summary>
        private async Task NotifyClientAsync(string connectionId, AccessEvent maskedAccessEvent)
        {
            try
            {
                await _hubContext.Clients.Client(connectionId).SendAsync("OnEvent", maskedAccessEvent);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to notify client: {connectionId}", connectionId);
            }
        }

        private async Task<AccessEvent> TransformEventAsync(AmsEvent amsEvent)
        {
            try
            {
                return await _eventsTransformer.TransformAsync(amsEvent);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while transforming AMS event: {eventGuid} - '{text}'", amsEvent.EventGuid, amsEvent.Text);
                // Rethrowing makes Consume fail, leaving handling of the failed message to
                // MassTransit.
                throw;
            }
        }
    }
}
