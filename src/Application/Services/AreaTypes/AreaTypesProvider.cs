/*
 * Lists area types for either one domain or every active domain in the user context. Domain ids
 * are resolved through the domains service, then one broker request per domain is sent
 * concurrently and the mapped results are flattened into a single list. Each response is filtered
 * to area types whose DomainId matches the requested domain before AutoMapper converts them to API
 * models. A failure for any domain is logged and rethrown, so the whole call fails instead of
 * returning partial results.
 */
namespace Ixdalin.MapView.Api.Application.Services.AreaTypes
{
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using AutoMapper;
    using Ixdalin.MapView.Api.Application.Services.Domains;
    using Ixdalin.MapView.Api.Models;
    using Ixdalin.MessageBroker.Contracts.Payloads;
    using Ixdalin.MessageBroker.Contracts.RequestResponse;
    using Ixdalin.MessageBroker.Contracts.RequestResponse.AreaTypes;
    using MassTransit;
    using AreaType = Ixdalin.MessageBroker.Contracts.Payloads.AreaType;

    internal class AreaTypesProvider : IAreaTypesProvider
    {
        private readonly ILogger<AreaTypesProvider> _logger;
        private readonly IRequestClient<IAreaTypesRequest> _requestClient;
        private readonly IDomainsService _domainsService;
        private readonly IMapper _mapper;

        public AreaTypesProvider(
            ILogger<AreaTypesProvider> logger,
            IDomainsService domainsService,
            IRequestClient<IAreaTypesRequest> requestClient,
            IMapper mapper)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._requestClient = requestClient ?? throw new ArgumentNullException(nameof(requestClient));
            this._mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            this._domainsService = domainsService ?? throw new ArgumentNullException(nameof(domainsService));
        }

        /// <summary>
        /// An explicit domainId that is not active resolves to no domains, so the result is an
        /// empty list, not an error.
        /// </summary>
        public async Task<IEnumerable<Models.AreaType>> GetAreaTypesAsync(string domainId, UserContext userContext)
        {
            var domains = await this.GetDomainsAsync(domainId, userContext);
            // ToList starts every per-domain query at once, and WhenAll then waits for all of
            // them.
            var tasks = domains.Select(this.QueryAreaTypesAsync).ToList();
            await Task.WhenAll(tasks);
            return tasks.SelectMany(x => x.GetAwaiter().GetResult()).ToList();
        }

        private async Task<IEnumerable<Models.AreaType>> QueryAreaTypesAsync(string domainId)
        {
            var query = new AreaTypeRequest(domainId);

            try
            {
                var response = await this._requestClient.GetResponse<IAreaTypesResponse>(query);

                // A null anywhere along the response chain leaves areaTypes null, which the count
                // check below treats as zero.
                var areaTypes = response?.Message?.AreaTypes?
                    .Where(x => x.DomainId == domainId)
                    .ToList();

                // For example, if domain A was requested and the reply holds 3 types for A and 2
                // for B, only the 3 are mapped.
                if ((areaTypes?.Count ?? 0) > 0)
                {
                    this._logger.LogDebug(
                        "Received {0} area types for domain: {1}",
                        areaTypes!.Count,
                        areaTypes[0].DomainId);

                    return this._mapper.Map<List<AreaType>, List<Models.AreaType>>(areaTypes!).ToList();
                }
            }
            catch (Exception ex)
            {
                this._logger.LogWarning(
                    ex,
                    "Failed to request event types for domainId: '{0}'",
                    domainId);

                // The bare throw keeps the original stack trace, and the await on Task.WhenAll in
                // GetAreaTypesAsync then surfaces this exception.
                throw;
            }

            // Reached when the reply was empty or held no types for this domain.
            return Array.Empty<Models.AreaType>();
        }

        private async Task<IReadOnlyCollection<string>> GetDomainsAsync(string? domainId, UserContext userContext)
        {
            // A null or empty domainId means all active domains for the user.
            if (string.IsNullOrEmpty(domainId))
            {
                return await this._domainsService.GetActiveDomainsAsync(userContext);
            }
            else
            {
                var isValid = await this._domainsService.IsActiveAsync(domainId, userContext);
                // An active domain becomes a one-element list and an inactive one an empty list,
                // so no query is sent for it.
                return isValid ? new[] { domainId! } : Array.Empty<string>();
            }
        }

        private class AreaTypeRequest : IAreaTypesRequest
        {
            /// <summary>
            /// Null and empty ids are both rejected, and both with ArgumentNullException.
            /// </summary>
            public AreaTypeRequest(string domainId)
            {
                if (string.IsNullOrEmpty(domainId))
                {
                    throw new ArgumentNullException(nameof(domainId));
                }

                this.DomainId = domainId;
            }

            public string DomainId { get; }
        }
    }
}
