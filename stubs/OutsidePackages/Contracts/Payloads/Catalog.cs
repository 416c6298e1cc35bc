// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;

namespace Ixdalin.MessageBroker.Contracts.Payloads;

public class Area
{
    public string Id { get; set; }
    public string DomainId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string ParentAreaId { get; set; }
    public string ParentDeviceId { get; set; }
    public string AreaTypeId { get; set; }
    public List<string> DeviceIds { get; set; }
    public List<string> Capabilities { get; set; }
    public List<string> Tags { get; set; }
    public Dictionary<string, string> Properties { get; set; }
}

public class AreaType
{
    public string Id { get; set; }
    public string DomainId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string AreaFamily { get; set; }
    public List<string> Tags { get; set; }
    public Dictionary<string, string> Properties { get; set; }
    public List<string> Categories { get; set; }
    public List<string> EventTypeIds { get; set; }
    public List<string> StateTypeIds { get; set; }
    public List<string> CommandTypeIds { get; set; }
}

public class Device
{
    public string Id { get; set; }
    public string DomainId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string ParentDeviceId { get; set; }
    public string ParentAreaId { get; set; }
    public string DeviceTypeId { get; set; }
    public List<string> Capabilities { get; set; }
    public List<string> Tags { get; set; }
    public Dictionary<string, string> Properties { get; set; }
}

public class DeviceType
{
    public string Id { get; set; }
    public string DomainId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string DeviceFamily { get; set; }
    public List<string> Tags { get; set; }
    public Dictionary<string, string> Properties { get; set; }
    public List<string> Categories { get; set; }
    public List<string> EventTypeIds { get; set; }
    public List<string> StateTypeIds { get; set; }
    public List<string> CommandTypeIds { get; set; }
}

public class EventType
{
    public string Id { get; set; }
    public string DomainId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public List<string> Tags { get; set; }
    public Dictionary<string, string> Properties { get; set; }
    public List<string> Categories { get; set; }
}

public class CommandType
{
    public string Id { get; set; }
    public string DomainId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public List<string> Tags { get; set; }
    public Dictionary<string, string> Properties { get; set; }
    public List<string> Categories { get; set; }
}

public class StateType
{
    public string Id { get; set; }
    public string DomainId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public List<StateValueType> StateValueTypes { get; set; }
    public List<string> Tags { get; set; }
    public Dictionary<string, string> Properties { get; set; }
    public List<string> Categories { get; set; }
}

public class StateValueType
{
    public string Id { get; set; }
    public string StateTypeId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public List<string> Tags { get; set; }
    public Dictionary<string, string> Properties { get; set; }
}

public class ThreatLevel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public int Level { get; set; }
    public bool IsActive { get; set; }
    public string Color { get; set; }
}
