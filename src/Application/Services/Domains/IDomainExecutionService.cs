/*
 * Contract for stepping through active domains: set them up, read the current one, advance to the
 * next, and list the domains after a given one.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Application.Services.Domains
{
    internal interface IDomainExecutionService
    {
        void SetupActiveDomains(IReadOnlyCollection<string> activeDomainIds);
        string CurrentDomain { get; }
        void IncrementDomain();
        IReadOnlyCollection<string> GetAllNextActiveDomains(string currentDomainId);
    }
}
