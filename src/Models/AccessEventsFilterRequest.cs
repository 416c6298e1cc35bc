/*
 * Carries a named filter over access events: a list of device ids and whether the filter is
 * active.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
  public class AccessEventsFilterRequest
  {
    public string Name { get; set; }

    public IList<string> DeviceIds { get; set; }

    public bool IsActive { get; set; }
  }
}
