/*
 * Lists the custom claims an authorization query returns; Results starts as an empty list.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
  public class AuthorizationQueryResponse
  {
    public IReadOnlyList<CustomClaim> Results { get; set; } = new List<CustomClaim>();
  }
}
