// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.Commands.KeyValues;

public interface IRemoveKeyValueCommand
{
    KeyValueContext KeyValueContext { get; }
    string Key { get; }
}

public interface IUpdateKeyValueCommand
{
    KeyValueContext KeyValueContext { get; }
    string Key { get; }
    string Value { get; }
}
