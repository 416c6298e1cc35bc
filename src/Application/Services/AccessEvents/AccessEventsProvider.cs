/*
 * Fetches the latest access events for a set of devices by sending one request over the message
 * broker and passing each returned event through the transformer. The event type ids to ask for
 * come from the transformer's configurations. They are read once in the constructor and projected
 * again on each call. Results are transformed concurrently, and any event the transformer turns
 * into null is dropped from the output.
 */
namespace Ixdalin.MapView.Api.Application.Services.AccessEvents
{
    using Ixdalin.MapView.Api.Models;
    using Ixdalin.Ace.Authorization.Client.Extensions;
    using Ixdalin.MessageBroker.Contracts.Payloads;
    using Ixdalin.MessageBroker.Contracts.RequestResponse;
    using Ixdalin.MessageBroker.Contracts.RequestResponse.Events;
    using MassTransit;
    using Microsoft.AspNetCore.Http;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    internal class AccessEventsProvider : IAccessEventsProvider
    {
        private readonly ILogger<AccessEventsProvider> _logger;
        private readonly IAccessEventsTransformer _eventTransformer;
        private readonly IRequestClient<IEventsRequest> _client;
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Holds a deferred LINQ projection, not a list, so the Select in the constructor runs
        /// again each time GetLatestAsync calls ToList on it.
        /// </summary>
        private readonly IEnumerable<string> _validEventTypeIds;

        public AccessEventsProvider(
            ILogger<AccessEventsProvider> logger, 
            IAccessEventsTransformer eventTransformer, 
            IRequestClient<IEventsRequest> client, 
            IHttpContextAccessor httpContextAccessor)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._eventTransformer = eventTransformer ?? throw new ArgumentNullException(nameof(eventTransformer));
            this._client = client ?? throw new ArgumentNullException(nameof(client));
            this._httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
            this._validEventTypeIds = this._eventTransformer.GetEventConfigurations().Select(x => x.EventTypeId);
        }

        public async Task<IEnumerable<AccessEvent>> GetLatestAsync(AccessEventsFilterRequest filter)
        {
            // A null filter or an empty device list returns no events and sends no broker request.
            if (filter == null || filter?.DeviceIds.Count == 0)
            {
                return Enumerable.Empty<AccessEvent>();
            }

            // Only DeviceIds, EventTypeIds, paging and the caller's user context are set. A null
            // cursor with a size of 50 asks for a first page, and this method never requests later
            // pages.
            var eventsQuery = new EventsQuery
            {
                DeviceIds = filter.DeviceIds.ToList(),
                EventTypeIds = this._validEventTypeIds.ToList(),
                PagingRequest = new PagingRequest(null, 50),
                UserContext = this._httpContextAccessor.GetUserContext(),
            };
            // There is no try/catch here, so any failure from the request client propagates to the
            // caller.
            var response = await this._client.GetResponse<IEventsResponse>(eventsQuery);

            var amsEvents = response!.Message.Events.ToList();
            // ToList starts one transform task per event straight away, so they all run
            // concurrently. Without it, every enumeration of the Select would call TransformAsync
            // again.
            var tasks = amsEvents.Select(this._eventTransformer.TransformAsync).ToList();
            await Task.WhenAll(tasks);
            // After WhenAll every task has completed, so GetResult returns without blocking. The
            // output keeps the broker's event order minus null results. If any transform throws,
            // the await above rethrows and nothing is returned.
            return tasks.Select(x => x.GetAwaiter().GetResult()).Where(x => x != null);
        }

        /// <summary>
        /// Request payload for the broker. Properties this provider never sets keep their defaults,
        /// null or false.
        /// </summary>
        private class EventsQuery : IEventsRequest
        {
            public List<string> DeviceIds { get; set; }

            public List<string> EventTypeIds { get; set; }
            
            public IReadOnlyList<Guid> EventGuids { get; set; }

            public PagingRequest? PagingRequest { get; set; }

            public UserContext? UserContext { get; set; }

            public string? DivisionId { get; set; }

            public string? Firstname { get; set; }

            public string? Lastname { get; set; }

            public string? PersonNo { get; set; }

            public string? CardNo { get; set; }

            public string? UserName { get; set; }

            public string? DeviceName { get; set; }

            public string? AreaName { get; set; }

            public bool TimeSlotMode { get; set; }

            public DateTimeOffset? FromDateTime { get; set; }

            public DateTimeOffset? UntilDateTime { get; set; }
        }
    }
}
