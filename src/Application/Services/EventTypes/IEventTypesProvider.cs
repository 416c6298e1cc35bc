/*
 * Contract for querying event types with a query and a user context, returning one page with a
 * cursor. The cancellation token is optional.
 */
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MapView.Api.Application.Services.EventTypes
{
    public interface IEventTypesProvider
    {
        Task<EventTypeQueryResponse> QueryAsync(EventTypeQuery query, UserContext userContext, CancellationToken cancellationToken = default);
    }
}
