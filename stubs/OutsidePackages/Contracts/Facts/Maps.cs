// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.Facts.Maps;

public interface ISceneAddedFact
{
    SceneInfo Entity { get; }
    IDictionary<string, string> Context { get; }
}

public interface ISceneUpdatedFact
{
    SceneInfo Entity { get; }
    IDictionary<string, string> Context { get; }
}

public interface ISceneDeletedFact
{
    SceneInfo Entity { get; }
    IDictionary<string, string> Context { get; }
}

public interface ISceneNodeAddedFact
{
    SceneNodeInfo Entity { get; }
    IDictionary<string, string> Context { get; }
}

public interface ISceneNodeUpdatedFact
{
    SceneNodeInfo Entity { get; }
    IDictionary<string, string> Context { get; }
}

public interface ISceneNodeDeletedFact
{
    SceneNodeInfo Entity { get; }
    IDictionary<string, string> Context { get; }
}

public interface ISceneImageAddedFact
{
    SceneImageInfo Entity { get; }
    IDictionary<string, string> Context { get; }
}

public interface ISceneImageUpdatedFact
{
    SceneImageInfo Entity { get; }
    IDictionary<string, string> Context { get; }
}

public interface ISceneImageDeletedFact
{
    SceneImageInfo Entity { get; }
    IDictionary<string, string> Context { get; }
}
