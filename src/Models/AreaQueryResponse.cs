/*
 * One page of areas; Results starts as an empty list rather than null.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
  public class AreaQueryResponse : PagedResponse
  {
    public IReadOnlyList<Area> Results { get; set; } = new List<Area>();
  }
}
