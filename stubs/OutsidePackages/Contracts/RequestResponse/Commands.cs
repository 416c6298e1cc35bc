// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System;
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.Commands;

public interface ICommandExecutionRequest
{
    string DomainId { get; }
    string DeviceId { get; }
    string CommandTypeId { get; }
    DateTimeOffset IssuedAt { get; }
    DateTimeOffset ExpireAfter { get; }
    IDictionary<string, string> Parameters { get; }
    UserContext UserContext { get; }
}

public interface IBulkCommandExecutionRequest
{
    string DomainId { get; }
    IEnumerable<string> DeviceIds { get; }
    string CommandTypeId { get; }
    DateTimeOffset IssuedAt { get; }
    DateTimeOffset ExpireAfter { get; }
    IDictionary<string, string> Parameters { get; }
    UserContext UserContext { get; }
}

public interface ICommandExecutionResponse
{
    string DeviceId { get; }
    bool Success { get; }
    int ErrorCode { get; }
    string ErrorMessage { get; }
    IDictionary<string, string> Payload { get; }
}

public interface IBulkCommandExecutionResponse
{
    IEnumerable<ICommandExecutionResponse> Responses { get; }
}
