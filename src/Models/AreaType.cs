/*
 * Describes an area type within a domain: its name, family, categories, tags and properties, plus
 * the event, state and command type ids it supports. The constructor requires id, name, domainId
 * and areaFamily. It copies each sequence into a new list and uses an empty list in place of null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Ixdalin.MapView.Api.Models
{

  public class AreaType
  {
    public AreaType(string id, string domainId, string name, string description, string areaFamily,
                    IEnumerable<string> tags, IDictionary<string, string> properties, 
                    IEnumerable<string> categories,
                    IEnumerable<string> eventTypeIds, IEnumerable<string> stateTypeIds, IEnumerable<string> commandTypeIds)
    {
      // Empty strings are rejected too, each with an ArgumentNullException that names the
      // parameter.
      if (string.IsNullOrEmpty(id))
        throw new System.ArgumentNullException(nameof(id));
      if (string.IsNullOrEmpty(name))
        throw new System.ArgumentNullException(nameof(name));
      if (string.IsNullOrEmpty(domainId))
        throw new System.ArgumentNullException(nameof(domainId));
       if (string.IsNullOrEmpty(areaFamily))
        throw new System.ArgumentNullException(nameof(areaFamily));

      Id = id;
      Name = name;
      Description = description;
      DomainId = domainId;
      AreaFamily = areaFamily;

      // ToList makes a new list, so later changes to the caller's sequence do not reach this
      // object; Properties, by contrast, keeps the caller's dictionary.
      Tags = tags?.ToList() ?? new List<string>();
      Properties = properties ?? new Dictionary<string, string>();

      EventTypeIds = eventTypeIds?.ToList() ?? new List<string>();
      StateTypeIds = stateTypeIds?.ToList() ?? new List<string>();
      CommandTypeIds = commandTypeIds?.ToList() ?? new List<string>();
      Categories = categories?.ToList() ?? new List<string>();
    }

    /// <summary>
    /// Id alone has a setter; the other scalar values are fixed at construction.
    /// </summary>
    [MaxLength(32)]
    public string Id { get; set; }
    [MaxLength(8)]
    public string DomainId { get; }

    public string Name { get; }

    public string Description { get; }
    
    public string AreaFamily { get; }

    public IList<string> EventTypeIds { get; }

    public IList<string> StateTypeIds { get; }

    public IList<string> CommandTypeIds { get; }

    public IList<string> Categories { get; }
    
    public IList<string> Tags { get; }
    
    public IDictionary<string, string> Properties { get; }
  }
}
