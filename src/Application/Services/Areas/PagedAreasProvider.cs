/*
 * Builds one page of areas that can span several domains. It calls the single-domain areas
 * provider for each domain in turn until the requested limit is filled or a domain still has more
 * results. The domains service adapter holds the shared paging state: this code sets up the active
 * domain list, advances it once per queried domain with IncrementDomain, and reads CurrentDomain
 * afterwards. Cursors given back to callers are encoded by the adapter from an inner per-domain
 * cursor plus a domain id, and decoded on the next call to resume. The caller's query object is
 * changed in place, with its DomainId, Cursor and Limit overwritten.
 */
namespace Ixdalin.MapView.Api.Application.Services.Areas
{
    using Ixdalin.MapView.Api.Application.Services.Domains;
    using Ixdalin.MapView.Api.Models;
    using Ixdalin.MessageBroker.Contracts.Payloads;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    internal class PagedAreasProvider : IPagedAreasProvider
    {
        private readonly ILogger<PagedAreasProvider> _logger;
        private readonly IAreasProvider _areasProvider;
        private readonly IDomainsServiceAdapter _domainsServiceAdapter;

        public PagedAreasProvider(ILogger<PagedAreasProvider> logger, IAreasProvider areasProvider, IDomainsServiceAdapter domainsServiceAdapter)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._areasProvider = areasProvider ?? throw new ArgumentNullException(nameof(areasProvider));
            this._domainsServiceAdapter = domainsServiceAdapter ?? throw new ArgumentNullException(nameof(domainsServiceAdapter));
        }

        public async Task<AreaQueryResponse> QueryAsync(AreaServiceQuery query, UserContext userContext, CancellationToken cancellationToken = default)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // An empty domain list gives an empty response with no cursor.
            var domains = await this._domainsServiceAdapter.GetDomainsAsync(query.DomainId, userContext);
            if (domains.Count == 0)
            {
                return new AreaQueryResponse();
            }

            this._domainsServiceAdapter.SetupActiveDomains(domains);

            var requestedLimit = query.Limit;
            // When resuming, the decoded inner cursor is used for the decoded domain, and the
            // domain list is replaced by what the adapter returns for that domain.
            if (!string.IsNullOrEmpty(query.Cursor))
            {
                var decoded = this._domainsServiceAdapter.Decode(query.Cursor);
                query.Cursor = decoded.Cursor;
                domains = this._domainsServiceAdapter.GetAllNextActiveDomains(decoded.Domain).ToList();
            }

            var areas = new List<Ixdalin.MapView.Api.Models.Area>();
            string? nextCursor = null;

            foreach (var domainId in domains)
            {
                this._logger.LogDebug("Querying areas for domain {0}", domainId);

                query.DomainId = domainId;
                var response = await this._areasProvider.QueryAsync(query, userContext);

                areas.AddRange(response.Results);
                // Moves the adapter's position forward once per queried domain. The cursor logic
                // below reads CurrentDomain after this call.
                this._domainsServiceAdapter.IncrementDomain();

                // Stops when the page is exactly full, or when the domain still has a cursor after a
                // page that filtering made short; for example with a limit of 10, 4 areas from the
                // first domain and no cursor leave a limit of 6 for the next.
                if (areas.Count == requestedLimit || response.NextCursor != null)
                {
                    if (response.NextCursor == null)
                    {
                        // The page is full and this domain has no more areas. If the adapter has
                        // no current domain left, nextCursor stays null, which marks the last
                        // page.
                        if (this._domainsServiceAdapter.CurrentDomain == null)
                        {
                            break;
                        }

                        // Otherwise the cursor starts the next call at CurrentDomain with no inner
                        // cursor.
                        nextCursor = this._domainsServiceAdapter.Encode(null, this._domainsServiceAdapter.CurrentDomain);
                        break;
                    }
                    else
                    {
                        // This domain has more areas, so the next call resumes it from its own
                        // inner cursor.
                        nextCursor = this._domainsServiceAdapter.Encode(response.NextCursor, domainId);
                        break;
                    }
                }

                // The inner cursor belongs only to the resumed domain, so later domains start from
                // their first page with the remaining limit.
                query.Limit = requestedLimit - areas.Count;
                query.Cursor = null;
            }

            // If the loop runs through every domain without filling the page, nextCursor is null.
            return new AreaQueryResponse { Results = areas, NextCursor = nextCursor };
        }
    }
}
