/*
 * Queries one page of areas for a single active domain over the message broker and maps them to
 * API models, together with the next paging cursor. Arguments are validated first, then the domain
 * is checked with the domains service, and only then is the request sent. Returned areas are
 * filtered to the requested domain, so a page can hold fewer results than the limit while a cursor
 * is still returned. PagedAreasProvider calls this through IAreasProvider once per domain to build
 * pages that span several domains.
 */
namespace Ixdalin.MapView.Api.Application.Services.Areas
{
    using AutoMapper;
    using Ixdalin.MapView.Api.Application.Services.Domains;
    using Ixdalin.MapView.Api.Models;
    using Ixdalin.MessageBroker.Contracts.Payloads;
    using Ixdalin.MessageBroker.Contracts.RequestResponse;
    using Ixdalin.MessageBroker.Contracts.RequestResponse.Areas;
    using MassTransit;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Area = Ixdalin.MessageBroker.Contracts.Payloads.Area;

    internal class AreasProvider : IAreasProvider
    {
        private readonly ILogger<AreasProvider> _logger;
        private readonly IRequestClient<IAreasRequest> _requestClient;
        private readonly IDomainsService _domainsService;
        private readonly IMapper _mapper;

        public AreasProvider(
            ILogger<AreasProvider> logger,
            IRequestClient<IAreasRequest> requestClient,
            IDomainsService domainsService,
            IMapper mapper)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._requestClient = requestClient ?? throw new ArgumentNullException(nameof(requestClient));
            this._mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            this._domainsService = domainsService ?? throw new ArgumentNullException(nameof(domainsService));
        }

        /// <summary>
        /// Throws ArgumentNullException for a null query, a null user context or an empty DomainId,
        /// and InvalidOperationException for an inactive domain. These checks sit outside the try
        /// block, so they are not logged here.
        /// </summary>
        public async Task<AreaQueryResponse> QueryAsync(
            AreaServiceQuery query,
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

            if (string.IsNullOrEmpty(query.DomainId))
            {
                throw new ArgumentNullException(nameof(query.DomainId));
            }

            var isDomainValid = await this._domainsService.IsActiveAsync(query.DomainId, userContext);
            if (!isDomainValid)
            {
                throw new InvalidOperationException($"The requested domain {query.DomainId} is not active");
            }

            try
            {
                // Cursor and Limit pass through unchanged, and a null cursor requests the first
                // page.
                var pagingRequest = new PagingRequest(query.Cursor, query.Limit);
                var areasRequest = new AreasRequest(query.AreaId, query.DomainId, query.AreaTypeId, pagingRequest, userContext);

                var response = await this._requestClient.GetResponse<IAreasResponse>(areasRequest, cancellationToken);

                // Areas from other domains are dropped. With a limit of 10 and 3 foreign areas in
                // the reply, Results holds 7 while NextCursor may still be set.
                var areas = response?.Message?.Areas?
                    .Where(x => x.DomainId == query.DomainId)
                    .ToList();

                // NextCursor is null when the reply has no paging response or no cursor in it.
                return new AreaQueryResponse
                {
                    Results = this._mapper.Map<List<Area>, List<Models.Area>>(areas),
                    NextCursor = response?.Message?.PagingResponse?.NextCursor,
                };
            }
            catch (Exception ex)
            {
                // Logs with the domain id, then rethrows so the caller sees the original
                // exception, including a cancellation from the token.
                this._logger.LogWarning(ex, "Failed to request devices for domainId: '{0}'", query.DomainId);
                throw;
            }
        }

        /// <summary>
        /// Broker payload. areaId and areaTypeId are optional filters passed through as given.
        /// domainId must be non-empty and userContext non-null, even though the UserContext
        /// property is declared nullable.
        /// </summary>
        private class AreasRequest : IAreasRequest
        {
            public AreasRequest(
                string? areaId,
                string domainId,
                string? areaTypeId,
                PagingRequest pagingRequest,
                UserContext userContext)
            {
                if (string.IsNullOrEmpty(domainId))
                {
                    throw new ArgumentNullException(nameof(domainId));
                }

                this.AreaId = areaId;
                this.DomainId = domainId;
                this.AreaTypeId = areaTypeId;
                this.PagingRequest = pagingRequest;
                this.UserContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
            }

            public string? AreaId { get; }

            public string DomainId { get; }

            public string? AreaTypeId { get; }

            public PagingRequest? PagingRequest { get; }

            public UserContext? UserContext { get; }
        }
    }
}
