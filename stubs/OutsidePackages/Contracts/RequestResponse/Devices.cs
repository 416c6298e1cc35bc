// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.Devices;

public interface IDevicesRequest
{
    string DeviceId { get; }
    string DomainId { get; }
    string DeviceName { get; }
    string DeviceTypeId { get; }
    PagingRequest PagingRequest { get; }
    UserContext UserContext { get; }
    bool? OnlyIntegration { get; }
}

public interface IDevicesResponse
{
    IEnumerable<Device> Devices { get; }
    PagingResponse PagingResponse { get; }
}
