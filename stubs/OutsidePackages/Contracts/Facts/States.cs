// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.Facts.States;

public interface IEntityStateChangedFact
{
    StateEntity Entity { get; }
    StateValue StateValue { get; }
}
