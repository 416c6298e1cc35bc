/*
 * Contract for querying states with a state query for a user context.
 */
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MapView.Api.Application.Services.States
{
    public interface IStatesProvider
    {
        Task<StateQueryResponse> GetStatesAsync(StateQuery query, UserContext userContext);
    }
}
