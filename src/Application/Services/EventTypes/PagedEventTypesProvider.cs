/*
 * Pages event types across several domains as one list, building on a provider that pages a single
 * domain. QueryAsync finds the granted domains and sets up the adapter's domain walk. When a
 * cursor is given, it decodes that cursor to resume from the stored domain and inner cursor. It
 * then queries domains in order, topping up the page from each one until the limit is met or a
 * domain has more pages. The caller's query object is changed in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Application.Services.Domains;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Microsoft.Extensions.Logging;
using EventType = Ixdalin.MapView.Api.Models.EventType;

namespace Ixdalin.MapView.Api.Application.Services.EventTypes
{
    internal class PagedEventTypesProvider : IPagedEventTypesProvider
    {
        private readonly ILogger<PagedEventTypesProvider> _logger;
        private readonly IEventTypesProvider _eventTypesProvider;
        private readonly IDomainsServiceAdapter _domainsServiceAdapter;

        public PagedEventTypesProvider(ILogger<PagedEventTypesProvider> logger, IEventTypesProvider eventTypesProvider, IDomainsServiceAdapter domainsServiceAdapter)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _eventTypesProvider = eventTypesProvider ?? throw new ArgumentNullException(nameof(eventTypesProvider));
            _domainsServiceAdapter = domainsServiceAdapter ?? throw new ArgumentNullException(nameof(domainsServiceAdapter));
        }

        public async Task<EventTypeQueryResponse> QueryAsync(EventTypeQuery query, UserContext userContext, CancellationToken cancellationToken = default)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            var activeDomains = await _domainsServiceAdapter.GetDomainsAsync(query.DomainId, userContext);

            // Returning here before setup matters, because SetupActiveDomains rejects an empty
            // list.
            if (activeDomains.Count == 0)
            {
                return new EventTypeQueryResponse();
            }

            _domainsServiceAdapter.SetupActiveDomains(activeDomains);

            var requestedLimit = query.Limit;

            if (!string.IsNullOrEmpty(query.Cursor))
            {
                var decodedCursor = _domainsServiceAdapter.Decode(query.Cursor);

                // The inner cursor applies only to the first domain queried; the loop clears it
                // when moving on.
                query.Cursor = decodedCursor.Cursor;
                // A domain no longer granted gives an empty list, so the loop is skipped and the
                // response is empty with no next cursor.
                activeDomains = _domainsServiceAdapter.GetAllNextActiveDomains(decodedCursor.Domain).ToList();
            }

            var eventTypes = new List<EventType>();
            string nextCursor = null;

            foreach (var domainId in activeDomains)
            {
                _logger.LogDebug("Querying event types for domain {0}", domainId);

                query.DomainId = domainId;

                var queryResponse = await _eventTypesProvider.QueryAsync(query, userContext);

                eventTypes.AddRange(queryResponse.Results);
                // Moving forward before the checks lets CurrentDomain below name the domain after
                // this one.
                _domainsServiceAdapter.IncrementDomain();

                // An exact match ends the page, and so does a cursor of this domain after a page that
                // filtering made short; with a limit of 10, 6 from the first domain and no cursor
                // leave a limit of 4 for the next.
                if (eventTypes.Count == requestedLimit || queryResponse.NextCursor != null)
                {
                    if (queryResponse.NextCursor == null)
                    {
                        // Null when this was the last domain: with ACE, IP and a limit of 10
                        // filled by 6 then 4, no next cursor is returned.
                        if (_domainsServiceAdapter.CurrentDomain == null)
                        {
                            break;
                        }

                        // The page ended exactly at a domain boundary, so the next page starts the
                        // following domain with no inner cursor.
                        nextCursor = _domainsServiceAdapter.Encode(null, _domainsServiceAdapter.CurrentDomain);
                        break;
                    }

                    nextCursor = _domainsServiceAdapter.Encode(queryResponse.NextCursor, domainId);
                    break;
                }

                query.Limit = requestedLimit - eventTypes.Count;
                query.Cursor = null;
            }

            return new EventTypeQueryResponse
            {
                Results = eventTypes,
                NextCursor = nextCursor
            };
        }
    }
}
