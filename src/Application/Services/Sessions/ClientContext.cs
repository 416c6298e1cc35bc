/*
 * Per-connection state: the connection and user ids, the user's granted divisions and policies,
 * and a thread-safe property bag for values attached to that connection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Ixdalin.MapView.Api.Application.Services.Sessions
{
    public class ClientContext
    {
        public ClientContext(string connectionId, string userId, IEnumerable<string> grantedDivisions, IEnumerable<string> policies)
        {
            ConnectionId = connectionId ?? throw new ArgumentNullException(nameof(connectionId));
            UserId = userId ?? throw new ArgumentNullException(nameof(userId));
            // Divisions are copied into an array, while the policies reference is stored exactly
            // as given.
            GrantedDivisionIds = grantedDivisions?.ToArray() ?? throw new ArgumentNullException(nameof(grantedDivisions));
            Policies = policies ?? throw new ArgumentNullException(nameof(policies));
            // ConcurrentDictionary lets several threads read and write the same connection's
            // properties without extra locking.
            Properties = new ConcurrentDictionary<string, object>();
        }

        public string ConnectionId { get; }

        public string UserId { get; }

        public IEnumerable<string> Policies { get; }

        public string[] GrantedDivisionIds { get; }

        public ConcurrentDictionary<string, object> Properties { get; }
    }
}
