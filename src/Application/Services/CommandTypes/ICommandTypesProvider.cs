/*
 * Contract for querying command types with a query and a user context. The cancellation token is
 * optional and defaults to none.
 */
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;


namespace Ixdalin.MapView.Api.Application.Services.CommandTypes
{
    public interface ICommandTypesProvider
    {
        Task<CommandTypeQueryResponse> QueryAsync(CommandTypeQuery query, UserContext userContext, CancellationToken cancellationToken = default);        
    }
}
