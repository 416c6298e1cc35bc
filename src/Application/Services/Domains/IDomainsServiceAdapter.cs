/*
 * Combines the domain listing, cursor and execution contracts into one, and adds a lookup of
 * domains from a domain id for a user context.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MapView.Api.Application.Services.Domains
{
    internal interface IDomainsServiceAdapter : IDomainsService, IDomainCursorService, IDomainExecutionService
    {
        Task<IReadOnlyCollection<string>> GetDomainsAsync(string domainId, UserContext userContext);
    }
}
