// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.ThreatLevels;

public interface IThreatLevelsRequest
{
    string Id { get; }
    bool? IsActive { get; }
    UserContext UserContext { get; }
}

public interface IThreatLevelsResponse
{
    IEnumerable<ThreatLevel> ThreatLevels { get; }
}
