// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.Scenes;

public interface IScenesRequest
{
    int? Id { get; }
    string Name { get; }
    bool? IsHome { get; }
    bool? IncludesScenes { get; }
    bool? IncludesSceneNodes { get; }
    bool? IncludesSceneImages { get; }
    UserContext UserContext { get; }
}

public interface IAddSceneRequest
{
    string Name { get; }
    string Description { get; }
    int? ParentSceneId { get; }
    bool IsHome { get; }
    string DivisionId { get; }
    UserContext UserContext { get; }
    IDictionary<string, string> Context { get; }
}

public interface IUpdateSceneRequest
{
    int Id { get; }
    string Name { get; }
    string Description { get; }
    bool IsHome { get; }
    byte[] ConcurrencyToken { get; }
    int? ParentSceneId { get; }
    string DivisionId { get; }
    UserContext UserContext { get; }
    IDictionary<string, string> Context { get; }
}

public interface IDeleteSceneRequest
{
    int Id { get; }
    byte[] ConcurrencyToken { get; }
    UserContext UserContext { get; }
    IDictionary<string, string> Context { get; }
}

public interface IScenesResponse
{
    IEnumerable<SceneInfo> Scenes { get; }
}

public interface ISceneModifiedResponse
{
    SceneInfo Entity { get; }
}
