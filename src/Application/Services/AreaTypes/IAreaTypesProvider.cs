/*
 * Contract for loading the area types of one domain for a user context. The alias makes AreaType
 * resolve to the Models type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using AreaType = Ixdalin.MapView.Api.Models.AreaType;


namespace Ixdalin.MapView.Api.Application.Services.AreaTypes
{
    public interface IAreaTypesProvider
    {
        Task<IEnumerable<AreaType>> GetAreaTypesAsync(string domainId, UserContext userContext);
    }
}
