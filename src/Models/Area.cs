/*
 * Describes an area within a domain: its identity, parent area or device, type, device ids,
 * capabilities, tags and properties. The constructor rejects missing required values and replaces
 * null collections with empty ones, so readers need no null checks on them after construction.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Ixdalin.MapView.Api.Models
{
  public class Area
  {
    public Area(string id, string domainId, string name, string description, string parentAreaId,
      string parentDeviceId, string areaTypeId,
      IEnumerable<string> deviceIds,
      IEnumerable<string> capabilities, IEnumerable<string> tags, IDictionary<string, string> properties)
    {
      // Id, name, domainId and areaTypeId must be non-empty; an empty string throws
      // ArgumentNullException just as null does.
      if (string.IsNullOrEmpty(id))
        throw new System.ArgumentNullException(nameof(id));
      if (string.IsNullOrEmpty(name))
        throw new System.ArgumentNullException(nameof(name));
      if (string.IsNullOrEmpty(domainId))
        throw new System.ArgumentNullException(nameof(domainId));
      if (string.IsNullOrEmpty(areaTypeId))
        throw new System.ArgumentNullException(nameof(areaTypeId));

      Id = id;
      DomainId = domainId;
      Name = name;
      Description = description;
      AreaTypeId = areaTypeId;
      ParentAreaId = parentAreaId;
      ParentDeviceId = parentDeviceId;

      // Collections are stored by reference, not copied, so later changes made by the caller show
      // through here.
      DeviceIds = deviceIds ?? new List<string>();
      Tags = tags ?? new List<string>();
      Capabilities = capabilities ?? new List<string>();
      Properties = properties ?? new Dictionary<string, string>();
    }

    public string Id { get; }
    [MaxLength(8)]
    public string DomainId { get; }

    public string Name { get; }

    public string Description { get; }

    public string ParentAreaId { get; }

    public string ParentDeviceId { get; }

    public string AreaTypeId { get; }

    /// <summary>
    /// Only DeviceIds has a setter, so it can be replaced after construction, and the replacement
    /// may be null.
    /// </summary>
    public IEnumerable<string> DeviceIds { get; set; }

    public IEnumerable<string> Capabilities { get; }

    public IEnumerable<string> Tags { get; }

    public IDictionary<string, string> Properties { get; }
  }
}
