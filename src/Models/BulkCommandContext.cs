/*
 * Command context extended with the ids of every device that one command targets.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
  public class BulkCommandContext : CommandContext
  {
    public IEnumerable<string> DeviceIds { get; set; }
  }
}
