using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Application.Services.Domains;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Microsoft.Extensions.Logging;
using CommandType = Ixdalin.MapView.Api.Models.CommandType;

namespace Ixdalin.MapView.Api.Application.Services.CommandTypes
{
    /// <summary>
    /// Merges command type pages from several domains into one page. The cursor encodes both the
    /// domain to resume at and that domain's inner cursor.
    /// </summary>
    internal class PagedCommandTypesProvider : IPagedCommandTypesProvider
    {
        private readonly ILogger<PagedCommandTypesProvider> _logger;
        private readonly ICommandTypesProvider _commandTypesProvider;
        private readonly IDomainsServiceAdapter _domainsServiceAdapter;


        public PagedCommandTypesProvider(ILogger<PagedCommandTypesProvider> logger,
            ICommandTypesProvider commandTypeProvider,
            IDomainsServiceAdapter domainsServiceAdapter)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._commandTypesProvider = commandTypeProvider ?? throw new ArgumentNullException(nameof(commandTypeProvider));
            this._domainsServiceAdapter = domainsServiceAdapter ?? throw new ArgumentNullException(nameof(domainsServiceAdapter));
        }

        /// <inheritdoc />
        public async Task<CommandTypeQueryResponse> QueryAsync(CommandTypeQuery query, UserContext userContext, CancellationToken cancellationToken = default)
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

            // If no domain is found the user is not authorized to get the command types.
            if (domains.Count == 0)
            {
                // Empty set.
                return new CommandTypeQueryResponse();
            }

            // Set the domains with monitor active state to the values from the adapter.
            _domainsServiceAdapter.SetupActiveDomains(domains);

            // Keep track of the requested limit which normally is the limit from the query.
            int requestedLimit = query.Limit;

            // On a follow-up page, the cursor is decoded so that only the named domain and the
            // active domains after it are queried.
            if (!string.IsNullOrEmpty(query.Cursor))
            {
                DomainCursor domainCursor = _domainsServiceAdapter.Decode(query.Cursor);

                // This inner cursor applies only to the first domain queried, because the loop
                // resets it after every domain.
                query.Cursor = domainCursor.Cursor;

                // Filter out the active domains starting with the domainKey until the last accessible domain.
                domains = _domainsServiceAdapter.GetAllNextActiveDomains(domainCursor.Domain).ToList();
            }

            // The page is closed when the collected count equals the requested limit exactly, or
            // when a domain still has a cursor after a short page.
            List<CommandType> commandTypes = new List<CommandType>();
            string nextCursor = null;

            // Check domain one by one to get the result with the requested limitation.
            foreach (string domainId in domains)
            {
                _logger.LogDebug("Querying command types for domain {0}", domainId);

                // The caller's query object is mutated per domain, so its domain, limit and cursor
                // do not survive this call.
                query.DomainId = domainId;

                // The single-domain provider throws for an inactive or empty domain id, and that
                // exception ends the whole page.
                CommandTypeQueryResponse commandTypeDomainResult = await this._commandTypesProvider.QueryAsync(query, userContext);

                // Add the command types from domain query response to the result list.
                commandTypes.AddRange(commandTypeDomainResult.Results);

                // After the query is done the domain should be incremented.
                _domainsServiceAdapter.IncrementDomain();

                // Check if the current command type length is equal to the requested One.
                // When true, or when the domain still has a cursor after a page that filtering made
                // short, update the nextCursor and exit the loop.
                if (commandTypes.Count == requestedLimit || commandTypeDomainResult.NextCursor != null)
                {
                    // The limit is reached and this domain has nothing more to return.
                    if (commandTypeDomainResult.NextCursor == null)
                    {
                        // When the current domain contains no cursor but the current domain is null we need to use the domain to encode the cursor but request from the next.
                        // This is the case when we return the last available command of the domain.
                        // By getting the result response without cursor we have to check if the next domain available and set the available state to the response.
                        // If the currentDomain is null the domain is the last available and we have to return no nextCursor so the loop ends.
                        if (_domainsServiceAdapter.CurrentDomain == null)
                        {
                            // No later active domain remains, so the page is returned with a null
                            // cursor to end paging.
                            break;
                        }

                        // Encode the cursor with provided domain and no cursor of the domain.
                        // Next request will be using the provided next domain to get the result.
                        nextCursor = _domainsServiceAdapter.Encode(null, _domainsServiceAdapter.CurrentDomain);
                        // The next page starts at the first command type of the next domain.
                        break;
                    }

                    // When the current domain contains result(s) and a cursor:
                    // Encode the cursor with the current cursor of the domain and the domain.
                    nextCursor = _domainsServiceAdapter.Encode(commandTypeDomainResult.NextCursor, domainId);
                    // This domain has more command types, so the next page continues inside it.
                    break;
                }

                // The requested limit is NOT reached. Update and reset the query limit and cursor for the next domain query.
                query.Limit = requestedLimit - commandTypes.Count;
                // Example: with limit 20, if the first domain returns 15, the next domain is asked
                // for 5 with no cursor.
                query.Cursor = null;
            }

            // A null NextCursor here means every remaining domain was read within this page.
            return new CommandTypeQueryResponse
            {
                Results = commandTypes,
                NextCursor = nextCursor,
            };
        }
    }
}
