/*
 * Collects device types across the caller's granted domains by sending one request per domain
 * through a MassTransit request client and merging the mapped replies. GetDeviceTypesAsync first
 * narrows the domain set through the domains service. It then starts all the per-domain queries
 * before awaiting any of them. Each query builds its own DeviceTypeRequest, keeps only the reply
 * entries of its own domain and maps them to API models with AutoMapper. A failure in any domain
 * is logged and rethrown, so the whole call fails rather than returning partial results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Ixdalin.MapView.Api.Application.Services.Domains;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse;
using Ixdalin.MessageBroker.Contracts.RequestResponse.DeviceTypes;
using MassTransit;
using Microsoft.Extensions.Logging;
using DeviceType = Ixdalin.MapView.Api.Models.DeviceType;

namespace Ixdalin.MapView.Api.Application.Services.DeviceTypes
{
    internal class DeviceTypesProvider : IDeviceTypesProvider
    {
        private readonly ILogger<DeviceTypesProvider> _logger;
        private readonly IRequestClient<IDeviceTypesRequest> _requestClient;
        private readonly IDomainsService _domainsService;
        private readonly IMapper _mapper;

        public DeviceTypesProvider(ILogger<DeviceTypesProvider> logger, IRequestClient<IDeviceTypesRequest> requestClient, IDomainsService domainsService, IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _requestClient = requestClient ?? throw new ArgumentNullException(nameof(requestClient));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _domainsService = domainsService ?? throw new ArgumentNullException(nameof(domainsService));
        }

        public async Task<IEnumerable<DeviceType>> GetDeviceTypesAsync(DeviceTypeQuery query, UserContext userContext)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // An empty DomainId selects every granted domain. A named domain the user is not
            // granted yields no domains, so an empty list comes back without any request being
            // sent.
            var domains = await GetDomainsAsync(query.DomainId, userContext);

            // ToList starts every query here, so they run concurrently; the same task list is then
            // awaited and read below.
            var tasks = domains.Select(domainId => this.QueryDeviceTypesAsync(domainId, query, userContext)).ToList();

            await Task.WhenAll(tasks);

            // Every task has completed by now, so GetResult does not block, and results stay
            // grouped in the order of the domains above.
            return tasks.SelectMany(x => x.GetAwaiter().GetResult()).ToList();
        }

        private async Task<IEnumerable<DeviceType>> QueryDeviceTypesAsync(string domainId, DeviceTypeQuery query, UserContext userContext)
        {
            var request = new DeviceTypeRequest(query.DeviceTypeId, domainId, query.DeviceFamily, query.Tag, userContext, null);

            try
            {
                var result = await _requestClient.GetResponse<IDeviceTypesResponse>(request);
                // The reply may hold types of other domains, so only those of the requested domain
                // are kept; a null reply, message or list leaves this null.
                var messageBrokerDeviceTypes = result?.Message?.DeviceTypes?.Where(x => x.DomainId == domainId).ToList();

                // A null or empty filtered list falls through to the empty array at the end, so
                // this method never returns null.
                if (messageBrokerDeviceTypes?.Count > 0)
                {
                    _logger.LogDebug("Received {0} device types for domain: {1}", messageBrokerDeviceTypes.Count, messageBrokerDeviceTypes[0].DomainId);

                    return _mapper.Map<List<Models.DeviceType>>(messageBrokerDeviceTypes);
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to request event types for domainId: '{0}'", domainId);
                // Rethrowing faults Task.WhenAll in GetDeviceTypesAsync, which fails the whole
                // query.
                throw;
            }

            return Array.Empty<DeviceType>();
        }

        private async Task<IReadOnlyCollection<string>> GetDomainsAsync(string domainId, UserContext userContext)
        {
            // Unlike the adapter's GetDomainsAsync, this keeps the granted list as returned,
            // without removing duplicates or sorting.
            return string.IsNullOrEmpty(domainId)
                ? await _domainsService.GetActiveDomainsAsync(userContext)
                : await _domainsService.IsActiveAsync(domainId, userContext)
                    ? new[] { domainId }
                    : Array.Empty<string>();
        }

        /// <summary>
        /// The constructor rejects an empty domain id and a null user context, so no request is
        /// built without both; paging is always passed as null by QueryDeviceTypesAsync.
        /// </summary>
        private class DeviceTypeRequest : IDeviceTypesRequest
        {
            public DeviceTypeRequest(string deviceTypeId,
                                    string domainId,
                                    string deviceFamily,
                                    string tag,
                                    UserContext userContext,
                                    PagingRequest pagingRequest)
            {
                if (string.IsNullOrEmpty(domainId))
                {
                    throw new ArgumentNullException(nameof(domainId));
                }

                this.DeviceTypeId = deviceTypeId;
                this.DomainId = domainId;
                this.DeviceFamily = deviceFamily;
                this.Tag = tag;
                this.UserContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
                this.PagingRequest = pagingRequest;
            }

            public string DomainId { get; }

            public string DeviceTypeId { get; }

            public string DeviceFamily { get; }

            public string Tag { get; }

            public UserContext UserContext { get; }

            public PagingRequest PagingRequest { get; }
        }
    }
}
