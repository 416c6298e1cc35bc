using System;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Application.Services.Sessions;
using Ixdalin.MapView.Api.Authorization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace Ixdalin.MapView.Api.Hubs
{
    /// <summary>
    /// Keeps a client context for every connection of an authenticated map viewer user: created
    /// on connect from the current user, removed on disconnect. The consumers push to the
    /// connections that this repository holds.
    /// </summary>
    [Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
    public abstract class ClientContextHub : Hub
    {
        protected ClientContextHub(IClientContextRepository clientRepository, IUserService userService)
        {
            ClientRepository = clientRepository ?? throw new ArgumentNullException(nameof(clientRepository));
            UserService = userService ?? throw new ArgumentNullException(nameof(userService));
        }

        protected IClientContextRepository ClientRepository { get; }

        protected IUserService UserService { get; }

        public override async Task OnConnectedAsync()
        {
            var user = UserService.GetUser();
            ClientRepository.CreateContext(Context.ConnectionId, user.UserId, user.GrantedDivisions, user.Policies);
            await base.OnConnectedAsync();
        }

        public override async Task OnDisconnectedAsync(Exception exception)
        {
            ClientRepository.RemoveContext(Context.ConnectionId);
            await base.OnDisconnectedAsync(exception);
        }
    }
}
