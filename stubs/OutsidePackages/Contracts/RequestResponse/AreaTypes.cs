// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.AreaTypes;

public interface IAreaTypesRequest
{
    string DomainId { get; }
}

public interface IAreaTypesResponse
{
    IEnumerable<AreaType> AreaTypes { get; }
}
