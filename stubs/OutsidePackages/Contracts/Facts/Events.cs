// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.Facts.Events;

public interface IEventCreatedFact
{
    AmsEvent Event { get; }
}
