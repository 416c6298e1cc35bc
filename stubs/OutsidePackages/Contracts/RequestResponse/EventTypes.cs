// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.EventTypes;

public interface IEventTypesRequest
{
    string DomainId { get; }
    string EventTypeId { get; }
    string Name { get; }
    string Category { get; }
    string Tag { get; }
    UserContext UserContext { get; }
    PagingRequest PagingRequest { get; }
}

public interface IEventTypesResponse
{
    IEnumerable<EventType> EventTypes { get; }
    PagingResponse PagingResponse { get; }
}
