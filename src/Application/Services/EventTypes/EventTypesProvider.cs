/*
 * Answers event-type queries for a single domain. It first asks the domains service whether the
 * domain is active, then sends a request over a MassTransit request client and waits for the
 * reply. The query's filters, the caller's user context and a paging request built from cursor and
 * limit all travel in a private immutable request type. Event types from the reply are kept only
 * if they belong to the requested domain, then mapped with AutoMapper into API models and returned
 * with the next cursor. Any failure while requesting or mapping is logged as a warning and
 * rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Ixdalin.MapView.Api.Application.Services.Domains;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse;
using Ixdalin.MessageBroker.Contracts.RequestResponse.EventTypes;
using MassTransit;
using Microsoft.Extensions.Logging;
using EventType = Ixdalin.MapView.Api.Models.EventType;

namespace Ixdalin.MapView.Api.Application.Services.EventTypes
{
    /// <inheritdoc cref="IEventTypesProvider"/>
    internal class EventTypesProvider : IEventTypesProvider
    {
        private readonly ILogger<EventTypesProvider> _logger;
        /// <summary>
        /// Bound to the IEventTypesRequest contract; each QueryAsync call sends one message through
        /// it and awaits an IEventTypesResponse.
        /// </summary>
        private readonly IRequestClient<IEventTypesRequest> _requestClient;
        private readonly IDomainsService _domainsService;
        private readonly IMapper _mapper;

        /// <summary>
        ///     Creates an instance of <see cref="EventTypesProvider"/>
        /// </summary>
        /// <param name="logger">The logger</param>
        /// <param name="requestClient">The request client used to query for event types</param>
        /// <param name="domainsService">The domains service</param>
        /// <param name="mapper">The mapper service</param>
        public EventTypesProvider(ILogger<EventTypesProvider> logger,
                                  IRequestClient<IEventTypesRequest> requestClient,
                                  IDomainsService domainsService,
                                  IMapper mapper)
        {
            // Every dependency is required, so a missing registration fails here at construction
            // rather than on the first query.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _requestClient = requestClient ?? throw new ArgumentNullException(nameof(requestClient));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _domainsService = domainsService ?? throw new ArgumentNullException(nameof(domainsService));
        }

        /// <inheritdoc/>
        public async Task<EventTypeQueryResponse> QueryAsync(EventTypeQuery query, 
                                                             UserContext userContext,
                                                             CancellationToken cancellationToken = default)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // error if the user did not pass a domain id
            if (string.IsNullOrEmpty(query.DomainId))
            {
                // An empty or null domain id is rejected before any remote call, because both the
                // activity check and the result filter below depend on it.
                throw new ArgumentNullException(nameof(query.DomainId));
            }

            // The activity check runs outside the try block, so its failures and the
            // inactive-domain exception propagate without the warning log below.
            var isDomainActive = await _domainsService.IsActiveAsync(query.DomainId, userContext);
            if (!isDomainActive)
            {
                throw new InvalidOperationException($"The requested domain {query.DomainId} is not active");
            }

            try
            {
                // Cursor and limit are passed through as given; this class applies no paging rules
                // of its own.
                var pagingRequest = new PagingRequest(query.Cursor, query.Limit);
                var eventTypeRequest = new EventTypeRequest(query.EventTypeId,
                                                            query.DomainId,
                                                            query.Name,
                                                            query.Category,
                                                            query.Tag,
                                                            userContext,
                                                            pagingRequest);

                // If no reply arrives or the responder faults, GetResponse throws and the catch
                // block logs and rethrows.
                var response = await _requestClient.GetResponse<IEventTypesResponse>(eventTypeRequest, cancellationToken);
                // The null-conditional chain yields null instead of throwing when the reply or its
                // list is missing. Event types from other domains are dropped even if the
                // responder returned them, so a page can hold fewer items than the requested
                // limit.
                var eventTypes = response?
                                    .Message?
                                    .EventTypes?
                                    .Where(x => x.DomainId == query.DomainId)
                                    .ToList();

                // NextCursor is read from the unfiltered reply, so the next page continues from
                // the responder's position regardless of how many items the domain filter removed.
                return new EventTypeQueryResponse
                {
                    Results = _mapper.Map<List<MessageBroker.Contracts.Payloads.EventType>, List<EventType>>(eventTypes),
                    NextCursor = response?.Message?.PagingResponse?.NextCursor
                };
            }
            catch(Exception ex)
            {
                _logger.LogWarning(ex, "Failed to request event types for domainId: '{0}'", query.DomainId);
                // A bare throw keeps the original exception and stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Message body sent to the broker; it repeats the domain id and user context checks so a
        /// request can never be built without them.
        /// </summary>
        private class EventTypeRequest : IEventTypesRequest
        {
            public EventTypeRequest(string eventTypeId,
                                    string domainId,
                                    string name,
                                    string category,
                                    string tag,
                                    UserContext userContext,
                                    PagingRequest pagingRequest)
            {
                if (string.IsNullOrEmpty(domainId))
                {
                    throw new ArgumentNullException(nameof(domainId));
                }

                DomainId = domainId;

                // Only the user context is required here besides the domain id; EventTypeId, Name,
                // Category, Tag and PagingRequest are stored as given, null included.
                UserContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
                EventTypeId = eventTypeId;
                Name = name;
                Category = category;
                Tag = tag;
                PagingRequest = pagingRequest;
            }

            /// <inheritdoc />
            public string DomainId { get; }

            /// <inheritdoc />
            public string EventTypeId { get; }

            /// <inheritdoc />
            public string Name { get; }

            /// <inheritdoc />
            public string Category { get; }

            /// <inheritdoc />
            public string Tag { get; }

            /// <inheritdoc />
            public UserContext UserContext { get; }

            /// <inheritdoc />
            public PagingRequest PagingRequest { get; }

        }
    }
}
