/*
 * Contract for state types: query a page of them, or fetch one by id, each for a user context.
 * StateType is aliased to the Models type.
 */
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using StateType = Ixdalin.MapView.Api.Models.StateType;

namespace Ixdalin.MapView.Api.Application.Services.StateTypes
{
    public interface IStateTypeProvider
    {
        Task<StateTypeQueryResponse> GetStateTypesAsync(StateTypeQuery query, UserContext userContext);

        Task<StateType> GetAsync(string id, UserContext userContext);
    }
}
