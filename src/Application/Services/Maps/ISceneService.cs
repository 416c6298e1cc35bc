/*
 * Contract for scenes: query them, fetch one by id, create, update, mark one as home, or delete
 * one. Writes take a client id. Delete also takes the scene's concurrency token as raw bytes.
 * Apart from the query, results come wrapped in an operation result.
 */
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using SceneInfo = Ixdalin.MapView.Api.Models.SceneInfo;

namespace Ixdalin.MapView.Api.Application.Services.Maps
{
    public interface ISceneService
    {
        Task<SceneQueryResponse> QueryScenesAsync(SceneQuery query, UserContext userContext);

        Task<OperationResult<SceneInfo>> GetByIdAsync(int id, UserContext userContext);

        Task<OperationResult<SceneInfo>> CreateSceneAsync(SceneInfo sceneInfo, string clientId, UserContext userContext);

        Task<OperationResult<SceneInfo>> UpdateSceneAsync(SceneInfo sceneInfo, string clientId, UserContext userContext);

        Task<OperationResult<SceneInfo>> SetHomeSceneAsync(int id, string clientId, UserContext userContext);

        Task<OperationResult<SceneInfo>> DeleteSceneAsync(int id, byte[] concurrencyToken, string clientId, UserContext userContext);
    }
}
