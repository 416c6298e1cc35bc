// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.States;

public interface IStatesRequest
{
    IList<string> EntityIds { get; }
    IList<string> StateTypeIds { get; }
    PagingRequest PagingRequest { get; }
    UserContext UserContext { get; }
    bool IntegrationOnly { get; }
}

public interface IStatesResponse
{
    IEnumerable<StateEntityValue> States { get; }
    PagingResponse PagingResponse { get; }
}
