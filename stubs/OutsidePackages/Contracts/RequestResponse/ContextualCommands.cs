// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.ContextualCommands;

public interface IContextualDeviceCommandsRequest
{
    string DeviceId { get; }
    string DomainId { get; }
    UserContext UserContext { get; }
}

public interface IContextualAreaCommandsRequest
{
    string AreaId { get; }
    string DomainId { get; }
    UserContext UserContext { get; }
}

public interface IContextualCommandsResponse
{
    IEnumerable<ContextualCommand> ContextualCommands { get; }
}
