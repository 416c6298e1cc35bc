
/*
 * Asks for the area types of one domain, given by its domain id.
 */
namespace Ixdalin.MapView.Api.Models
{
  public class AreaTypeQuery
  {
    public string DomainId { get; set; }
  }
}
