// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;

namespace Ixdalin.MessageBroker.Contracts.Payloads;

public class SceneInfo
{
    public int Id { get; set; }
    public int? ParentSceneId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string DivisionId { get; set; }
    public bool IsHome { get; set; }
    public SceneImageInfo SceneImage { get; set; }
    public bool HasInvisibleChilds { get; set; }
    public List<SceneNodeInfo> SceneNodes { get; set; }
    public byte[] ConcurrencyToken { get; set; }
}

public class SceneNodeInfo
{
    public int Id { get; set; }
    public int SceneId { get; set; }
    public string ModuleNodeId { get; set; }
    public string ModuleId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string JsonProperties { get; set; }
    public byte[] ConcurrencyToken { get; set; }
}

public class SceneImageInfo
{
    public int Id { get; set; }
    public int SceneId { get; set; }
    public string ContentType { get; set; }
    public byte[] Image { get; set; }
    public string FileName { get; set; }
    public byte[] ConcurrencyToken { get; set; }
}
