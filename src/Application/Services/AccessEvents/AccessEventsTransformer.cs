/*
 * Turns broker events of domain "ACE" into AccessEvent models. On each call it first makes sure
 * the event types of that domain are loaded once, page by page, and cached by id under a one-slot
 * lock. An event is dropped as null when its type id is unknown or when no configuration maps that
 * id to a category other than None. Extra fields come from fixed keys in the event's property bag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Application.Services.Devices;
using Ixdalin.MapView.Api.Application.Services.EventTypes;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse;
using Ixdalin.MessageBroker.Contracts.RequestResponse.EventTypes;
using Microsoft.Extensions.Logging;
using EventType = Ixdalin.MapView.Api.Models.EventType;

namespace Ixdalin.MapView.Api.Application.Services.AccessEvents
{
    internal class AccessEventsTransformer : IAccessEventsTransformer
    {
        private readonly ILogger<AccessEventsTransformer> _logger;
        private readonly IEventTypesProvider _eventTypesProvider;
        /// <summary>
        /// Count 1 lets only one caller run the loading check at a time, so concurrent first calls
        /// do not query the event types twice.
        /// </summary>
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1);

        /// <summary>
        /// Stays null until a load succeeds. A failed load leaves it null, so the next
        /// TransformAsync call tries again.
        /// </summary>
        private Dictionary<string, EventType> _eventIdToEventType;

        public AccessEventsTransformer(
            ILogger<AccessEventsTransformer> logger,
            IEventTypesProvider eventTypesProvider)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _eventTypesProvider = eventTypesProvider ?? throw new ArgumentNullException(nameof(eventTypesProvider));
        }

        public async Task<AccessEvent> TransformAsync(AmsEvent amsEvent)
        {
            // Events from any other domain, and null events, yield null without touching the
            // cache.
            if (amsEvent == null || amsEvent.DomainId != "ACE")
            {
                return null;
            }

            // Every call takes the lock, even after the cache is filled.
            await EnsureInitializedAsync();

            // EnsureInitializedAsync logs failures instead of throwing, so a null cache here means
            // the load failed and the event is dropped.
            if (_eventIdToEventType == null)
            {
                return null;
            }

            if (!_eventIdToEventType.TryGetValue(amsEvent.EventTypeId, out var eventType))
            {
                return null;
            }

            // Looks in the static configuration list; a type that is known but not configured gets
            // None and is dropped below.
            var accessEventCategory = GetEventCategory(amsEvent.EventTypeId);
            if (accessEventCategory == AccessEventCategory.None)
            {
                return null;
            }

            // Keys that are absent leave these variables null, so the matching AccessEvent fields
            // are null.
            amsEvent.Properties.TryGetValue("devicegroups.displaytext", out var deviceGroupName);
            amsEvent.Properties.TryGetValue("companies.companyno", out var companyNo);
            amsEvent.Properties.TryGetValue("companies.clientid", out var clientId);
            amsEvent.Properties.TryGetValue("persons.department", out var department);

            return new AccessEvent(
                amsEvent.EventGuid,
                accessEventCategory,
                amsEvent.CreationTime,
                amsEvent.DeviceId,
                amsEvent.DeviceName,
                amsEvent.DeviceDivisionId,
                deviceGroupName,
                eventType.Name,
                amsEvent.PersonId,
                amsEvent.PersonFirstName,
                amsEvent.PersonLastName,
                amsEvent.PersonDivisionId,
                amsEvent.CredentialNo,
                amsEvent.CredentialDivisionId,
                companyNo,
                clientId,
                department);
        }

        public IEnumerable<EventConfiguration> GetEventConfigurations()
        {
            return AccessEventConstants.Configurations;
        }

        private async Task EnsureInitializedAsync()
        {
            await _lock.WaitAsync();

            try
            {
                if (_eventIdToEventType == null)
                {
                    // Event types are queried under a fixed user context built here, not the
                    // caller's.
                    var userContext = new UserContext("invalid", null, null, null);

                    var eventTypes = new List<EventType>();
                    string cursor = null;

                    // Follows cursors until NextCursor is null. For example, page one returns
                    // cursor "c1" and page two returns null: two requests are made and their
                    // results are joined.
                    do
                    {
                        var request = new EventTypeQuery
                        {
                            DomainId = "ACE",
                            Cursor = cursor
                        };

                        var response = await _eventTypesProvider.QueryAsync(request, userContext);

                        eventTypes.AddRange(response.Results);
                        cursor = response.NextCursor;
                    } while (cursor != null);

                    // The exception is caught below and logged, so an empty result leaves the
                    // cache null and later calls retry.
                    if (eventTypes.Count == 0)
                    {
                        throw new InvalidOperationException("There were no event types found!");
                    }

                    // Duplicate ids make ToDictionary throw; that is caught and logged the same
                    // way, and the cache stays null.
                    _eventIdToEventType = eventTypes.ToDictionary(x => x.Id);
                }
            }
            catch (Exception ex)
            {
                // Logging instead of rethrowing means TransformAsync returns null rather than
                // failing the caller.
                _logger.LogError(ex, "Failed to query event types");
            }
            finally
            {
                // Releasing in finally keeps a failed load from blocking every later caller.
                _lock.Release();
            }
        }

        private AccessEventCategory GetEventCategory(string eventTypeId)
        {
            // The first matching configuration wins, and no match falls back to None through the
            // null-conditional.
            return GetEventConfigurations().FirstOrDefault(x => x.EventTypeId == eventTypeId)?.Category ?? AccessEventCategory.None;
        }

        private class EventTypesRequest : IEventTypesRequest
        {
            public string DomainId { get; } = "ACE";
            public string EventTypeId { get; set; }
            public string Name { get; set; }
            public string Category { get; set; }
            public string Tag { get; set; }
            public UserContext UserContext { get; set; }
            public PagingRequest PagingRequest { get; set; }
        }
    }
}
