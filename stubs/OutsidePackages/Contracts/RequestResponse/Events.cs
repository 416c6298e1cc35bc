// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System;
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.Events;

public interface IEventsRequest
{
    List<string> DeviceIds { get; }
    List<string> EventTypeIds { get; }
    IReadOnlyList<Guid> EventGuids { get; }
    PagingRequest PagingRequest { get; }
    UserContext UserContext { get; }
    string DivisionId { get; }
    string Firstname { get; }
    string Lastname { get; }
    string PersonNo { get; }
    string CardNo { get; }
    string UserName { get; }
    string DeviceName { get; }
    string AreaName { get; }
    bool TimeSlotMode { get; }
    DateTimeOffset? FromDateTime { get; }
    DateTimeOffset? UntilDateTime { get; }
}

public interface IEventsResponse
{
    IEnumerable<AmsEvent> Events { get; }
}
