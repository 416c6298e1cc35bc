/*
 * Contract for getting the latest access events that match a filter request, asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;

namespace Ixdalin.MapView.Api.Application.Services.AccessEvents
{
    public interface IAccessEventsProvider
    {
        Task<IEnumerable<AccessEvent>> GetLatestAsync(AccessEventsFilterRequest filter);
    }
}
