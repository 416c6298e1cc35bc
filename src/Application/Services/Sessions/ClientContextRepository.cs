/*
 * In-memory registry of ClientContext objects keyed by connection id, shared by every caller of
 * one instance. CreateContext adds or replaces an entry, GetContext looks one up and RemoveContext
 * drops it.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Ixdalin.MapView.Api.Application.Services.Sessions
{
    internal class ClientContextRepository : IClientContextRepository
    {
        private readonly ConcurrentDictionary<string, ClientContext> _clients;

        public ClientContextRepository()
        {
            _clients = new ConcurrentDictionary<string, ClientContext>();
        }

        /// <summary>
        /// ToList takes a point-in-time copy, so callers can iterate while other threads add or
        /// remove connections.
        /// </summary>
        public IReadOnlyList<string> Clients => _clients.Keys.ToList().AsReadOnly();

        public IReadOnlyList<ClientContext> ClientContexts => _clients.Values.ToList().AsReadOnly();

        public ClientContext GetContext(string connectionId)
        {
            if (_clients.TryGetValue(connectionId, out var context))
            {
                return context;
            }

            // An unknown connection id yields null rather than an exception, so callers must check
            // for it.
            return null;
        }

        public void RemoveContext(string connectionId)
        {
            // Removing an absent id does nothing.
            _clients.TryRemove(connectionId, out _);
        }

        public void CreateContext(string connectionId, string userId, IEnumerable<string> grantedDivisions, IEnumerable<string> policies)
        {
            // The indexer overwrites an existing entry, so a repeated call replaces the context
            // with one whose Properties are empty.
            _clients[connectionId] = new ClientContext(connectionId, userId, grantedDivisions, policies);
        }
    }
}
