using Ixdalin.MapView.Api.Application.Services.Sessions;

namespace Ixdalin.MapView.Api.Hubs
{
    /// <summary>
    /// Stream of state changes (/statestream), pushed by the state consumer as "OnStateChanged".
    /// </summary>
    public class StateHub : ClientContextHub
    {
        public StateHub(IClientContextRepository clientRepository, IUserService userService)
            : base(clientRepository, userService)
        {
        }
    }
}
