// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.SceneNodes;

public interface ISceneNodesRequest
{
    int? Id { get; }
    int? SceneId { get; }
    UserContext UserContext { get; }
}

public interface IAddSceneNodeRequest
{
    int SceneId { get; }
    string ModuleNodeId { get; }
    string ModuleId { get; }
    string Name { get; }
    string Description { get; }
    string JsonProperties { get; }
    UserContext UserContext { get; }
    IDictionary<string, string> Context { get; }
}

public interface IUpdateSceneNodeRequest
{
    int Id { get; }
    int SceneId { get; }
    string ModuleNodeId { get; }
    string ModuleId { get; }
    string Name { get; }
    string Description { get; }
    string JsonProperties { get; }
    byte[] ConcurrencyToken { get; }
    UserContext UserContext { get; }
    IDictionary<string, string> Context { get; }
}

public interface IDeleteSceneNodeRequest
{
    int Id { get; }
    byte[] ConcurrencyToken { get; }
    UserContext UserContext { get; }
    IDictionary<string, string> Context { get; }
}

public interface ISceneNodesResponse
{
    IEnumerable<SceneNodeInfo> SceneNodes { get; }
}

public interface ISceneNodeModifiedResponse
{
    SceneNodeInfo Entity { get; }
}
