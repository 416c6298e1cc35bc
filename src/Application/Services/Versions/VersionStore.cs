/*
 * Keeps version documents in memory, keyed by their Id. A semaphore with one slot serialises every
 * read and write, so the dictionary, which is not thread-safe, is never touched concurrently. The
 * contents live only in this instance and are lost with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Microsoft.Extensions.Logging;

namespace Ixdalin.MapView.Api.Application.Services.Versions
{
    internal class VersionStore : IVersionStore
    {
        private readonly ILogger<VersionStore> _logger;
        private readonly IDictionary<string, VersionDocument> _repository;
        private readonly System.Threading.SemaphoreSlim _lock;

        public VersionStore(ILogger<VersionStore> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _repository = new Dictionary<string, VersionDocument>();
            _lock = new System.Threading.SemaphoreSlim(1, 1);
        }

        public async Task<IReadOnlyList<VersionDocument>> GetAllAsync()
        {
            await _lock.WaitAsync();
            try
            {
                _logger.LogDebug("Provide all version documents [# {0} in repository]", _repository.Count);
                // ToList takes a snapshot, so later updates do not change a list already returned;
                // the documents themselves are shared.
                return _repository.Values.ToList().AsReadOnly();
            }
            finally
            {
                _lock.Release();
            }
        }

        public async Task UpdateVersionAsync(VersionDocument version)
        {
            await _lock.WaitAsync();
            try
            {
                _logger.LogDebug("Updating version document for id: {0}", version.Id);
                // This inserts or replaces: a second update with the same Id overwrites the first,
                // so the last write wins.
                _repository[version.Id] = version;
            }
            finally
            {
                _lock.Release();
            }
        }
    }
}
