using System.Collections.Generic;
using System.Threading.Tasks;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MapView.Api.Application.Services.Domains
{
    internal interface IDomainsService
    {
        /// <summary>
        /// Returns all domains that are currently active in the AMS system.
        /// </summary>
        /// <returns>All active domains or an empty collection when there are no active domains.</returns>
        Task<IReadOnlyCollection<string>> GetAllAsync();

        /// <summary>
        /// Returns all active domains which have been assigned to the given user.
        /// </summary>
        /// <param name="userContext">The user context</param>
        /// <returns>Active domains the user has been assigned to or an empty collection if the user hasn't been assigned to an active domain</returns>
        Task<IReadOnlyCollection<string>> GetActiveDomainsAsync(UserContext userContext);

        /// <summary>
        /// Gets true when the domain is active in PBDIS otherwise false
        /// </summary>
        /// <param name="domainId">Unique identifier of domain to check</param>
        /// <param name="userContext">User context of invoker</param>
        /// <returns>True when domain with <paramref name="domainId"/> is in active state otherwise false</returns>
        Task<bool> IsActiveAsync(string domainId, UserContext userContext);
    }
}
