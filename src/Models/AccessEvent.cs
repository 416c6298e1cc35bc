/*
 * Holds one access event as a data model: the device, event type, credential holder, credential
 * and company it involves. Four division ids carry JsonIgnore, so they are kept out of JSON. Copy
 * duplicates an event by serializing it to JSON and back, then sets those four ids by hand,
 * because the round trip drops them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Ixdalin.MapView.Api.Models
{
  public class AccessEvent
  {
    /// <summary>
    /// Newtonsoft.Json builds the result of Copy's deserialization through this public
    /// parameterless constructor, then fills the properties by their setters.
    /// </summary>
    public AccessEvent() {}

    /// <summary>
    /// Assigns each argument to its property exactly as given; no argument is checked, so null
    /// strings pass through.
    /// </summary>
    public AccessEvent(
      Guid id, AccessEventCategory category, DateTimeOffset creationTime,
      string deviceId, string deviceName, string deviceDivisionId, string deviceGroup,
      string eventTypeName,
      string credentialHolderId, string credentialHolderFirstName, string credentialHolderLastName, string credentialHolderDivisionId,
      string credentialNumber, string credentialDivisionId,
      string companyName, string companyDivisionId, string department)
    {
      Id = id;
      Category = category;
      CreationTime = creationTime;
      DeviceId = deviceId;
      DeviceName = deviceName;
      DeviceDivisionId = deviceDivisionId;
      DeviceGroup = deviceGroup;

      EventTypeName = eventTypeName;

      CredentialHolderId = credentialHolderId;
      CredentialHolderFirstName = credentialHolderFirstName;
      CredentialHolderLastName = credentialHolderLastName;
      CredentialHolderDivisionId = credentialHolderDivisionId;

      CredentialNumber = credentialNumber;
      CredentialDivisionId = credentialDivisionId;

      CompanyName = companyName;
      CompanyDivisionId = companyDivisionId;
      Department = department;
    }

    public Guid Id { get; set; }

    public AccessEventCategory Category { get; set; }

    [Required]
    public DateTimeOffset CreationTime { get; set; }

    public string DeviceId { get; set; }

    public string DeviceName { get; set; }

    /// <summary>
    /// JsonIgnore leaves this out of serialized output and ignores it in JSON input, so clients
    /// never see it; Copy restores it separately.
    /// </summary>
    [JsonIgnore]
    public string DeviceDivisionId { get; set; }

    public string DeviceGroup { get; set; }

    public string EventTypeName { get; set; }

    public string CredentialHolderId { get; set; }

    public string CredentialHolderFirstName { get; set; }

    public string CredentialHolderLastName { get; set; }

    [JsonIgnore]
    public string CredentialHolderDivisionId { get; set; }

    public string CredentialNumber { get; set; }

    [JsonIgnore]
    public string CredentialDivisionId { get; set; }
    
    public string CompanyName { get; set; }
    
    [JsonIgnore]
    public string CompanyDivisionId { get; set; }

    public string Department { get; set; }
    
    #region helper

    /// <summary>
    /// Requires a non-null source, since the deserialized result is dereferenced right after the
    /// round trip.
    /// </summary>
    public static AccessEvent Copy(AccessEvent source)
    {
      var serializedData = JsonConvert.SerializeObject(source);
      var accessEvent = JsonConvert.DeserializeObject<AccessEvent>(serializedData);

      // These four carry JsonIgnore, so deserialization leaves them null; they are copied straight
      // from source.
      accessEvent.DeviceDivisionId = source.DeviceDivisionId;
      accessEvent.CompanyDivisionId = source.CompanyDivisionId;
      accessEvent.CredentialDivisionId = source.CredentialDivisionId;
      accessEvent.CredentialHolderDivisionId = source.CredentialHolderDivisionId;

      return accessEvent;
    }
    
    #endregion
  }
}
