/*
 * Fetches one page of command types for a single domain through a bus request/response and maps
 * the payload types into the API's model types. QueryAsync validates its inputs and asks the
 * domains service whether the domain is active. It then builds a CommandTypeRequest from the
 * query's filters, user context, cursor and limit, and awaits an ICommandTypesResponse. Only
 * entries of the requested domain are kept, and the paging response's NextCursor is handed back
 * unchanged. Failures from the request onward are logged with the domain id and rethrown.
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
using Ixdalin.MessageBroker.Contracts.RequestResponse.CommandTypes;
using MassTransit;
using Microsoft.Extensions.Logging;
using CommandType = Ixdalin.MapView.Api.Models.CommandType;

namespace Ixdalin.MapView.Api.Application.Services.CommandTypes
{
    internal class CommandTypesProvider : ICommandTypesProvider
    {
        private readonly ILogger<CommandTypesProvider> _logger;
        private readonly IRequestClient<ICommandTypesRequest> _requestClient;
        private readonly IDomainsService _domainsService;
        private readonly IMapper _mapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandTypesProvider"/> class.
        /// </summary>
        public CommandTypesProvider(ILogger<CommandTypesProvider> logger,
            IRequestClient<ICommandTypesRequest> requestClient,
            IDomainsService domainsService,
            IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _requestClient = requestClient ?? throw new ArgumentNullException(nameof(requestClient));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _domainsService = domainsService ?? throw new ArgumentNullException(nameof(domainsService));
        }


        /// <inheritdoc />
        public async Task<CommandTypeQueryResponse> QueryAsync(CommandTypeQuery query, UserContext userContext, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }
            if (string.IsNullOrEmpty(query.DomainId))
            {
                throw new ArgumentNullException(nameof(query.DomainId));
            }

            // An inactive domain is rejected before any bus request is made; this check sits
            // outside the try, so its exception is not logged here.
            var isActive = await _domainsService.IsActiveAsync(query.DomainId, userContext);

            if (!isActive)
            {
                throw new InvalidOperationException($"The requested domain {query.DomainId} is not active");
            }

            try
            {
                // Cursor and Limit are forwarded exactly as the query holds them;
                // PagedCommandTypesProvider rewrites both on the shared query object between
                // domains (Cursor to null, Limit to the remaining count).
                var pagingRequest = new PagingRequest(query.Cursor, query.Limit);

                // Create the query containing all provided query parameters and paging request data
                var commandQuery = new CommandTypeRequest(query.Id, query.DomainId, query.Name, query.Category, query.Tag, userContext, pagingRequest);

                // Request the commands.
                var response = await _requestClient.GetResponse<ICommandTypesResponse>(commandQuery, cancellationToken);

                // Entries belonging to other domains are dropped, so Results can hold fewer items
                // than Limit even when NextCursor is set; the paged provider therefore stops on a
                // non-null NextCursor, not only on count. A null at any step of the chain yields a
                // null list.
                var commandTypes = response?.Message?.CommandTypes?.Where(x => x.DomainId == query.DomainId).ToList();

                // Pass the command types to our domain models
                return new CommandTypeQueryResponse
                {
                    Results = _mapper.Map<List<Ixdalin.MessageBroker.Contracts.Payloads.CommandType>, List<CommandType>>(commandTypes),
                    NextCursor = response?.Message?.PagingResponse?.NextCursor,
                };
            }
            catch (Exception e)
            {
                // Every exception from building the request, the bus call or the mapping is logged
                // here, and the bare throw keeps its original stack trace.
                _logger.LogWarning(e, "Failed to request command types for domainId: '{0}'", query.DomainId);
                throw;
            }
        }

        /// <summary>
        /// Immutable message sent on the bus; its constructor repeats the DomainId check and
        /// additionally requires a user context.
        /// </summary>
        private class CommandTypeRequest : ICommandTypesRequest
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="CommandTypeRequest"/> class.
            /// </summary>
            public CommandTypeRequest(string id, string domainId, string name, string category, string tag, UserContext userContext, PagingRequest pagingRequest)
            {
                if (string.IsNullOrEmpty(domainId))
                {
                    throw new ArgumentNullException(nameof(domainId));
                }

                this.Id = id;
                this.DomainId = domainId;
                this.Name = name;
                this.Category = category;
                this.Tag = tag;

                this.UserContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
                // PagingRequest is stored as given, without a null check.
                this.PagingRequest = pagingRequest;
            }

            /// <inheritdoc />
            public string Id { get; }

            /// <inheritdoc />
            public string DomainId { get; }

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
