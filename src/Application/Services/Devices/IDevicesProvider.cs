/*
 * Contract for querying devices with a device query and a user context. The cancellation token is
 * optional and defaults to none.
 */
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MapView.Api.Application.Services.Devices
{
    public interface IDevicesProvider
    {
        Task<DeviceQueryResponse> QueryAsync(DeviceQuery query, UserContext userContext, CancellationToken cancellationToken = default);
    }
}
