using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Application.Services.Domains;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Microsoft.Extensions.Logging;
using Device = Ixdalin.MapView.Api.Models.Device;

namespace Ixdalin.MapView.Api.Application.Services.Devices
{
    /// <summary>
    /// Merges device pages from several domains into one page. The returned cursor records both the
    /// domain to resume at and that domain's own cursor.
    /// </summary>
    internal class PagedDevicesProvider : IPagedDevicesProvider
    {
        private readonly ILogger<PagedDevicesProvider> _logger;
        private readonly IDevicesProvider _devicesProvider;
        private readonly IDomainsServiceAdapter _domainsServiceAdapter;


        public PagedDevicesProvider(ILogger<PagedDevicesProvider> logger, IDevicesProvider devicesProvider, IDomainsServiceAdapter domainsServiceAdapter)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._devicesProvider = devicesProvider ?? throw new ArgumentNullException(nameof(devicesProvider));
            this._domainsServiceAdapter = domainsServiceAdapter ?? throw new ArgumentNullException(nameof(domainsServiceAdapter));
        }

        /// <inheritdoc />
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

            // Get all accessible domains of the current context and selected domain(s)).
            var domains = await _domainsServiceAdapter.GetDomainsAsync(query.DomainId, userContext);

            // If no domain is found the user is not authorized to get the devices.
            if (domains.Count == 0)
            {
                // Empty set.
                return new DeviceQueryResponse();
            }

            // Set the domains with monitor active state to the values from the adapter.
            _domainsServiceAdapter.SetupActiveDomains(domains);

            // Keep track of the requested limit which normally is the limit from the query.
            int requestedLimit = query.Limit;

            // A cursor from an earlier page names the domain to resume at. Domains before it are
            // dropped, and its inner cursor goes to the first domain queried.
            if (!string.IsNullOrEmpty(query.Cursor))
            {
                DomainCursor domainCursor = _domainsServiceAdapter.Decode(query.Cursor);

                // Only the first domain in the loop sees this inner cursor, because the loop
                // clears it after each domain.
                query.Cursor = domainCursor.Cursor;

                // Filter out the active domains starting with the domainKey until the last accessible domain.
                domains = _domainsServiceAdapter.GetAllNextActiveDomains(domainCursor.Domain).ToList();
            }

            // The page ends when the merged count equals the requested limit exactly, or when a
            // domain still has a cursor after a short page.
            List<Device> devices = new List<Device>();
            string nextCursor = null;

            // Check domain one by one to get the result with the requested limitation.
            foreach (string domainId in domains)
            {
                _logger.LogDebug("Querying devices for domain {0}", domainId);

                // The query object is reused and changed in place for every domain. Afterwards the
                // caller's query holds the last domain, limit and cursor set here.
                query.DomainId = domainId;

                DeviceQueryResponse deviceDomainResult = await this._devicesProvider.QueryAsync(query, userContext);

                // Add the devices from domain query response to the result list.
                devices.AddRange(deviceDomainResult.Results);

                // After the query is done the domain should be incremented.
                _domainsServiceAdapter.IncrementDomain();

                // Check if the current device length is equal to the requested One.
                // When true, or when the domain still has a cursor after a page that filtering made
                // short, update the nextCursor and exit the loop.
                if (devices.Count == requestedLimit || deviceDomainResult.NextCursor != null)
                {
                    // The count just reached the limit, and this domain reported no further items.
                    if (deviceDomainResult.NextCursor == null)
                    {
                        // When the current domain contains no cursor but the current domain is null we need to use the domain to encode the cursor but request from the next.
                        // This is the case when we return the last available device of the domain e.g. the 1st device of Australia.
                        // By getting the device response without cursor we have to check if the next domain available and set the available state to the response.
                        // If the currentDomain is null the domain is the last available and we have to return no nextCursor so the loop ends.
                        if (_domainsServiceAdapter.CurrentDomain == null)
                        {
                            // There is no later active domain, so nextCursor stays null and the
                            // client sees this as the last page.
                            break;
                        }

                        // Encode the cursor with provided domain and no cursor of the domain.
                        // Next request will be using the provided next domain to get the device results.
                        nextCursor = _domainsServiceAdapter.Encode(null, _domainsServiceAdapter.CurrentDomain);
                        // Points at the next domain with no inner cursor, so the next page starts
                        // at that domain's first device.
                        break;
                    }

                    // When the current domain contains result(s) and a cursor:
                    // Encode the cursor with the current cursor of the domain and the domain.
                    nextCursor = _domainsServiceAdapter.Encode(deviceDomainResult.NextCursor, domainId);
                    // This domain still has devices, so the next page resumes inside it at its own
                    // cursor.
                    break;
                }

                // The requested limit is NOT reached. Update and reset the query limit and cursor for the next domain query.
                query.Limit = requestedLimit - devices.Count;
                // Example: with limit 10, if the first domain returns 4, the next domain is asked
                // for 6 from its start.
                query.Cursor = null;
            }

            // If the domains run out before the limit is reached, nextCursor is still null, which
            // marks the last page.
            return new DeviceQueryResponse
            {
                Results = devices,
                NextCursor = nextCursor,
            };
        }
    }
}
