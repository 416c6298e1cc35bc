/*
 * Contract for scene nodes: query them, fetch one by numeric id, and create, update or delete one.
 * Every write takes a client id. Every call except the query returns an operation result wrapping
 * node info, and each call runs for a user context.
 */
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using SceneNodeInfo = Ixdalin.MapView.Api.Models.SceneNodeInfo;

namespace Ixdalin.MapView.Api.Application.Services.Maps
{
    public interface ISceneNodeService
    {
        Task<SceneNodeQueryResponse> QueryAsync(SceneNodeQuery query, UserContext userContext);

        Task<OperationResult<SceneNodeInfo>> GetByIdAsync(int id, UserContext userContext);

        Task<OperationResult<SceneNodeInfo>> CreateAsync(SceneNodeInfo sceneNodeInfo, string clientId, UserContext userContext);

        Task<OperationResult<SceneNodeInfo>> UpdateAsync(SceneNodeInfo sceneNodeInfo, string clientId, UserContext userContext);

        Task<OperationResult<SceneNodeInfo>> DeleteAsync(int sceneNodeId, string clientId, UserContext userContext);
    }
}
