/*
 * Fetches one page of devices for a single domain through a MassTransit request client and maps it
 * to the API's response shape. QueryAsync requires a domain the user is granted. It wraps the
 * caller's cursor and limit in a PagingRequest, sends a DevicesRequest and returns the mapped
 * devices with the reply's next cursor, so paging within the domain is left to the responder.
 * Broker failures are logged and rethrown.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Ixdalin.MapView.Api.Application.Services.Domains;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Devices;
using MassTransit;
using Microsoft.Extensions.Logging;

namespace Ixdalin.MapView.Api.Application.Services.Devices
{
    internal class DevicesProvider : IDevicesProvider
    {
        private readonly ILogger<DevicesProvider> _logger;
        private readonly IRequestClient<IDevicesRequest> _requestClient;
        private readonly IDomainsService _domainsService;
        private readonly IMapper _mapper;

        public DevicesProvider(ILogger<DevicesProvider> logger, IDomainsService domainsService, IRequestClient<IDevicesRequest> requestClient, IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _requestClient = requestClient ?? throw new ArgumentNullException(nameof(requestClient));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _domainsService = domainsService ?? throw new ArgumentNullException(nameof(domainsService));
        }

        public async Task<DeviceQueryResponse> QueryAsync(DeviceQuery query, UserContext userContext, CancellationToken cancellationToken = default)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // There is no fan-out over domains here, unlike the device types provider, so a domain
            // must be given.
            if (string.IsNullOrEmpty(query.DomainId))
            {
                throw new ArgumentNullException(nameof(query.DomainId));
            }

            // The cancellation token is not passed to this check; only the broker request below
            // receives it.
            var isActiveDomain = await _domainsService.IsActiveAsync(query.DomainId, userContext);

            // These checks sit outside the try block, so an inactive domain throws
            // InvalidOperationException without the warning log below.
            if (!isActiveDomain)
            {
                throw new InvalidOperationException("The requested domain " + query.DomainId + " is not active");
            }

            try
            {
                // Cursor and limit are passed through unchanged.
                var pagingRequest = new PagingRequest(query.Cursor, query.Limit);
                // No device id and no integration filter are sent; only name and device type id
                // narrow the query.
                var request = new DevicesRequest(null, query.DomainId, query.Name, query.DeviceTypeId, pagingRequest, userContext);
                var result = await _requestClient.GetResponse<IDevicesResponse>(request, cancellationToken);
                // Entries of any other domain in the reply are dropped; a null reply, message or
                // device list leaves this null.
                var messageBrokerDevices = result?.Message?.Devices?.Where(x => x.DomainId == query.DomainId).ToList();

                // NextCursor comes straight from the reply's paging response and is null when any
                // part of that path is missing.
                return new DeviceQueryResponse
                {
                    Results = _mapper.Map<System.Collections.Generic.List<Ixdalin.MessageBroker.Contracts.Payloads.Device>, System.Collections.Generic.List<Ixdalin.MapView.Api.Models.Device>>(messageBrokerDevices),
                    NextCursor = result?.Message?.PagingResponse?.NextCursor
                };
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to request devices for domainId: '{0}'", query.DomainId);
                // Logged with the domain id and rethrown, so callers still see the original
                // exception.
                throw;
            }
        }

        /// <summary>
        /// Request message for the broker: the domain id must be non-empty and the user context
        /// non-null, while the other filters may be null.
        /// </summary>
        private class DevicesRequest : IDevicesRequest
        {
            public DevicesRequest(string deviceId,
                                    string domainId,
                                    string deviceName,
                                    string deviceTypeId,
                                    PagingRequest pagingRequest,
                                    UserContext userContext,
                                    bool? onlyIntegration = null)
            {
                if (string.IsNullOrEmpty(domainId))
                {
                    throw new ArgumentNullException(nameof(domainId));
                }

                this.DeviceId = deviceId;
                this.DomainId = domainId;
                this.DeviceName = deviceName;
                this.DeviceTypeId = deviceTypeId;
                this.PagingRequest = pagingRequest;
                this.UserContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
                this.OnlyIntegration = onlyIntegration;
            }

            public string DeviceId { get; }

            public string DomainId { get; }

            public string DeviceName { get; }

            public string DeviceTypeId { get; }

            public PagingRequest PagingRequest { get; }

            public UserContext UserContext { get; }

            public bool? OnlyIntegration { get; }
        }
    }
}
