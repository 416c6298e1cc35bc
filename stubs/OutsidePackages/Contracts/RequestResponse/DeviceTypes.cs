// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.DeviceTypes;

public interface IDeviceTypesRequest
{
    string DomainId { get; }
    string DeviceTypeId { get; }
    string DeviceFamily { get; }
    string Tag { get; }
    UserContext UserContext { get; }
    PagingRequest PagingRequest { get; }
}

public interface IDeviceTypesResponse
{
    IEnumerable<DeviceType> DeviceTypes { get; }
}
