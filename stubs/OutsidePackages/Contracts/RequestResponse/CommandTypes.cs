// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.CommandTypes;

public interface ICommandTypesRequest
{
    string Id { get; }
    string DomainId { get; }
    string Name { get; }
    string Category { get; }
    string Tag { get; }
    UserContext UserContext { get; }
    PagingRequest PagingRequest { get; }
}

public interface ICommandTypesResponse
{
    IEnumerable<CommandType> CommandTypes { get; }
    PagingResponse PagingResponse { get; }
}
