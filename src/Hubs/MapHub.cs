using Ixdalin.MapView.Api.Application.Services.Sessions;

namespace Ixdalin.MapView.Api.Hubs
{
    /// <summary>
    /// Stream of scene, scene node and scene image changes (/mapstream), pushed by the map
    /// consumers.
    /// </summary>
    public class MapHub : ClientContextHub
    {
        public MapHub(IClientContextRepository clientRepository, IUserService userService)
            : base(clientRepository, userService)
        {
        }
    }
}
