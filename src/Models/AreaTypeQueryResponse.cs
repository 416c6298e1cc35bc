/*
 * Lists the area types a query returns; Results starts as an empty list.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
  public class AreaTypeQueryResponse
  {
    public IReadOnlyList<AreaType> Results { get; set; } = new List<AreaType>();
  }
}
