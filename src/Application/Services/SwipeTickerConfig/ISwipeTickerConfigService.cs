/*
 * Contract for one configuration per user id: read it, replace it with a new model, or delete it.
 */
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;

namespace Ixdalin.MapView.Api.Application.Services.SwipeTickerConfig
{
    public interface ISwipeTickerConfigService
    {
        Task<ConfigModel> QueryAsync(string userId);

        Task UpdateAsync(string userId, ConfigModel config);

        Task DeleteAsync(string userId);
    }
}
