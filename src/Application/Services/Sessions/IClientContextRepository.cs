/*
 * Contract for a store of client contexts keyed by connection id. Each context holds a user id,
 * granted divisions and policies. Clients and contexts can be listed as read-only lists.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Application.Services.Sessions
{
    public interface IClientContextRepository
    {
        IReadOnlyList<string> Clients { get; }
        IReadOnlyList<ClientContext> ClientContexts { get; }

        ClientContext GetContext(string connectionId);
        void CreateContext(string connectionId, string userId, IEnumerable<string> grantedDivisions, IEnumerable<string> policies);
        void RemoveContext(string connectionId);
    }
}
