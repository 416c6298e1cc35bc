/*
 * Contract for saving a version document and reading back all stored documents as a read-only
 * list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;

namespace Ixdalin.MapView.Api.Application.Services.Versions
{
    public interface IVersionStore
    {
        Task UpdateVersionAsync(VersionDocument version);
        Task<IReadOnlyList<VersionDocument>> GetAllAsync();
    }
}
