/*
 * Contract for threat levels: fetch one by id, or query a page of them, each for a user context.
 * ThreatLevel is aliased to the Models type.
 */
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using ThreatLevel = Ixdalin.MapView.Api.Models.ThreatLevel;


namespace Ixdalin.MapView.Api.Application.Services.ThreatLevels
{
    public interface IThreatLevelsProvider
    {
        Task<ThreatLevel> GetAsync(string id, UserContext userContext);

        Task<ThreatLevelQueryResponse> GetThreatLevelsAsync(ThreatLevelQuery query, UserContext userContext);
    }
}
