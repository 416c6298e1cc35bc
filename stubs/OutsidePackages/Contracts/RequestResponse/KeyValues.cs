// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.KeyValues;

public interface IKeyValueRequest
{
    KeyValueContext KeyValueContext { get; }
    string Key { get; }
}

public interface IKeyValueResponse
{
    string Key { get; }
    string Value { get; }
}
