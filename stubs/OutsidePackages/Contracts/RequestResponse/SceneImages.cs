// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.SceneImages;

public interface ISceneImagesRequest
{
    int? SceneId { get; }
    UserContext UserContext { get; }
}

public interface IAddSceneImageRequest
{
    int SceneId { get; }
    string ContentType { get; }
    byte[] Image { get; }
    string FileName { get; }
    UserContext UserContext { get; }
    IDictionary<string, string> Context { get; }
}

public interface IUpdateSceneImageRequest
{
    int SceneId { get; }
    string ContentType { get; }
    byte[] Image { get; }
    string FileName { get; }
    byte[] ConcurrencyToken { get; }
    UserContext UserContext { get; }
    IDictionary<string, string> Context { get; }
}

public interface ISceneImagesResponse
{
    IEnumerable<SceneImageInfo> SceneImages { get; }
}

public interface ISceneImageModifiedResponse
{
    SceneImageInfo Entity { get; }
}
