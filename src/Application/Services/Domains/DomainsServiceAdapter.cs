/*
 * Gathers the domain lookup, cursor encoding and domain walk services behind one interface, so a
 * paged provider needs a single dependency. Most members pass straight through. The walk members
 * use the wrapped execution service's state, so SetupActiveDomains must come first and every step
 * of a walk must use the same adapter. GetDomainsAsync is the one member with logic of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MapView.Api.Application.Services.Domains
{
    internal class DomainsServiceAdapter : IDomainsServiceAdapter
    {
        private readonly IDomainsService _domainsService;
        private readonly IDomainCursorService _domainCursorService;
        private readonly IDomainExecutionService _domainExecutionService;

        public DomainsServiceAdapter(IDomainsService domainsService, IDomainCursorService domainCursorService, IDomainExecutionService domainExecutionService)
        {
            _domainsService = domainsService ?? throw new ArgumentNullException(nameof(domainsService));
            _domainCursorService = domainCursorService ?? throw new ArgumentNullException(nameof(domainCursorService));
            _domainExecutionService = domainExecutionService ?? throw new ArgumentNullException(nameof(domainExecutionService));
        }

        /// <summary>
        /// Passes through to the cursor service, which throws on an empty or malformed token.
        /// </summary>
        public DomainCursor Decode(string cursor)
        {
            return _domainCursorService.Decode(cursor);
        }

        public string Encode(string cursor, string domain)
        {
            return _domainCursorService.Encode(cursor, domain);
        }

        public Task<IReadOnlyCollection<string>> GetActiveDomainsAsync(UserContext userContext)
        {
            return _domainsService.GetActiveDomainsAsync(userContext);
        }

        public Task<IReadOnlyCollection<string>> GetAllAsync()
        {
            return _domainsService.GetAllAsync();
        }

        public Task<bool> IsActiveAsync(string domainId, UserContext userContext)
        {
            return _domainsService.IsActiveAsync(domainId, userContext);
        }

        /// <summary>
        /// Null once the walk has passed the last domain; throws before SetupActiveDomains.
        /// </summary>
        public string CurrentDomain => _domainExecutionService.CurrentDomain;

        public IReadOnlyCollection<string> GetAllNextActiveDomains(string currentDomainId)
        {
            return _domainExecutionService.GetAllNextActiveDomains(currentDomainId);
        }

        public void IncrementDomain()
        {
            _domainExecutionService.IncrementDomain();
        }

        public void SetupActiveDomains(IReadOnlyCollection<string> activeDomainIds)
        {
            _domainExecutionService.SetupActiveDomains(activeDomainIds);
        }

        public async Task<IReadOnlyCollection<string>> GetDomainsAsync(string domainId, UserContext userContext)
        {
            // An empty id selects all granted domains; a named domain yields itself if granted,
            // otherwise nothing.
            var domains = string.IsNullOrEmpty(domainId) ? await this.GetActiveDomainsAsync(userContext) : await this.IsActiveAsync(domainId, userContext) ? new[] { domainId } : Array.Empty<string>();

            // Duplicates are removed and the result is sorted, matching the order
            // SetupActiveDomains uses; granted IP, ACE, IP gives ACE, IP.
            return domains.ToHashSet().OrderBy(x => x).ToList();
        }
    }
}
