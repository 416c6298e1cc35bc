/*
 * Contract for querying areas with an area query and a user context. The cancellation token is
 * optional and defaults to none.
 */
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;


namespace Ixdalin.MapView.Api.Application.Services.Areas
{
    public interface IAreasProvider    
    {
        Task<AreaQueryResponse> QueryAsync(AreaServiceQuery query, UserContext userContext, CancellationToken cancellationToken = default);
    }
}
