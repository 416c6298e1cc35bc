/*
 * Contract for listing device types that match a device type query for a user context. The alias
 * makes DeviceType resolve to the Models type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using DeviceType = Ixdalin.MapView.Api.Models.DeviceType;


namespace Ixdalin.MapView.Api.Application.Services.DeviceTypes
{
    public interface IDeviceTypesProvider
    {
        Task<IEnumerable<DeviceType>> GetDeviceTypesAsync(DeviceTypeQuery query, UserContext userContext);
    }
}
