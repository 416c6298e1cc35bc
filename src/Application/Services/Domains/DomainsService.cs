/*
 * Answers domain questions without I/O: a fixed list of all domains, plus the granted domains and
 * grant checks taken from the caller's UserContext, each wrapped in an already completed task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.MessageBroker.Contracts.Extensions;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Microsoft.Extensions.Logging;

namespace Ixdalin.MapView.Api.Application.Services.Domains
{
    internal class DomainsService : IDomainsService
    {
        private readonly ILogger<DomainsService> _logger;

        public DomainsService(ILogger<DomainsService> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }        

        public Task<IReadOnlyCollection<string>> GetAllAsync()
        {
            // The full list is fixed, ignores the user and is not filtered by grants.
            var supportedDomainIds = new[] { "IP", "ACE" };

            _logger.LogDebug("Returning all domains: {0}", string.Join(", ", supportedDomainIds));

            return Task.FromResult((IReadOnlyCollection<string>) supportedDomainIds.ToList());
        }

        public Task<IReadOnlyCollection<string>> GetActiveDomainsAsync(UserContext userContext)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // Grants come only from the user context, so different users can get different lists;
            // the list is passed on as returned.
            var grantedDomainIds = userContext.GetGrantedDomainIds();

            return Task.FromResult((IReadOnlyCollection<string>) grantedDomainIds);
        }

        public Task<bool> IsActiveAsync(string domainId, UserContext userContext)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // The id is checked only against the user's grants, not against the fixed list from
            // GetAllAsync.
            var isActive = userContext.IsDomainGranted(domainId);

            return Task.FromResult(isActive);
        }
    }
}
