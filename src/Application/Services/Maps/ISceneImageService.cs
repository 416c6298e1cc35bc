/*
 * Contract for scene images: query them for a user context, or create or update one. Writes also
 * take a client id and return an operation result that wraps the image info.
 */
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using SceneImageInfo = Ixdalin.MapView.Api.Models.SceneImageInfo;

namespace Ixdalin.MapView.Api.Application.Services.Maps
{
    public interface ISceneImageService
    {
        Task<SceneImageQueryResponse> QuerySceneImagesAsync(SceneImageQuery query, UserContext userContext);

        Task<OperationResult<SceneImageInfo>> CreateAsync(SceneImageInfo sceneImageInfo, string clientId, UserContext userContext);

        Task<OperationResult<SceneImageInfo>> UpdateAsync(SceneImageInfo sceneImageInfo, string clientId, UserContext userContext);
    }
}
