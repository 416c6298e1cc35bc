// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.Areas;

public interface IAreasRequest
{
    string AreaId { get; }
    string DomainId { get; }
    string AreaTypeId { get; }
    PagingRequest PagingRequest { get; }
    UserContext UserContext { get; }
}

public interface IAreasResponse
{
    IEnumerable<Area> Areas { get; }
    PagingResponse PagingResponse { get; }
}
