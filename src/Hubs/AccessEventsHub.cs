using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Application.Services;
using Ixdalin.MapView.Api.Application.Services.AccessEvents;
using Ixdalin.MapView.Api.Application.Services.Sessions;
using Ixdalin.MapView.Api.Configuration;
using Ixdalin.MapView.Api.Models;

namespace Ixdalin.MapView.Api.Hubs
{
    /// <summary>
    /// Stream of access events (/eventstream). A client sets its filter; the access event consumer
    /// then pushes it the live events of the filter's devices as "OnEvent".
    /// </summary>
    public class AccessEventsHub : ClientContextHub
    {
        private readonly IAccessEventsProvider _accessEventsProvider;
        private readonly IEventMasker _eventMasker;

        public AccessEventsHub(IClientContextRepository clientRepository, IUserService userService,
            IAccessEventsProvider accessEventsProvider, IEventMasker eventMasker)
            : base(clientRepository, userService)
        {
            _accessEventsProvider = accessEventsProvider ?? throw new ArgumentNullException(nameof(accessEventsProvider));
            _eventMasker = eventMasker ?? throw new ArgumentNullException(nameof(eventMasker));
        }

        /// <summary>
        /// Stores the filter for this connection and returns the latest events that match it,
        /// masked for the connection's divisions as live events are.
        /// </summary>
        public async Task<IEnumerable<AccessEvent>> SetAccessEventsFilter(AccessEventsFilterRequest filter)
        {
            var context = ClientRepository.GetContext(Context.ConnectionId);
            context.Properties[MapViewApiConstants.AccessEventsPropertyKey] = filter;

            var events = await _accessEventsProvider.GetLatestAsync(filter);
            return events
                .Select(x => _eventMasker.MaskContent(x, context.GrantedDivisionIds))
                .Where(x => x != null)
                .ToList();
        }
    }
}
