// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.StateTypes;

public interface IStateTypesRequest
{
    string Id { get; }
    string Name { get; }
    string Category { get; }
    string Tag { get; }
    UserContext UserContext { get; }
    PagingRequest PagingRequest { get; }
}

public interface IStateTypesResponse
{
    IEnumerable<StateType> StateTypes { get; }
    PagingResponse PagingResponse { get; }
}
