
/*
 * Paged query for areas, narrowed by domain id and area type id.
 */
namespace Ixdalin.MapView.Api.Models
{
  public class AreaQuery : PagedQuery
  {
    public string DomainId { get; set; }

    public string AreaTypeId { get; set; }
  }
}
