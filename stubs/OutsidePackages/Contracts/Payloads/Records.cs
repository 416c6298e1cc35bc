// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System;
using System.Collections.Generic;

namespace Ixdalin.MessageBroker.Contracts.Payloads;

public class AmsEvent
{
    public Guid EventGuid { get; set; }
    public string DomainId { get; set; }
    public string EventTypeId { get; set; }
    public string Text { get; set; }
    public DateTimeOffset CreationTime { get; set; }
    public string DeviceId { get; set; }
    public string DeviceName { get; set; }
    public string DeviceDivisionId { get; set; }
    public string PersonId { get; set; }
    public string PersonFirstName { get; set; }
    public string PersonLastName { get; set; }
    public string PersonDivisionId { get; set; }
    public string CredentialNo { get; set; }
    public string CredentialDivisionId { get; set; }
    public Dictionary<string, string> Properties { get; set; }
}

public class StateEntityValue
{
    public StateEntity Entity { get; set; }
    public StateValue StateValue { get; set; }
}

public class StateEntity
{
    public string EntityId { get; set; }
    public string EntityDivisionId { get; set; }
    public string EntityType { get; set; }
}

public class StateValue
{
    public string TypeId { get; set; }
    public string Value { get; set; }
    public DateTimeOffset LastUpdated { get; set; }
}

public class CredentialHolderImage
{
    public string CredentialHolderId { get; set; }
    public string ContentType { get; set; }
    public byte[] ImageData { get; set; }
}

public class ContextualCommand
{
    public string CommandTypeId { get; set; }
    public string ReasonText { get; set; }

    // The name of a reason: Allowed, NotValidForDeviceType, NotValidForConfiguration,
    // NotValidForDeviceState or NoPermission (AutoMapper parses it into Models.ReasonType).
    public string ReasonType { get; set; }
    public bool CanExecute { get; set; }
    public DateTimeOffset EvaluatedOn { get; set; }
}
