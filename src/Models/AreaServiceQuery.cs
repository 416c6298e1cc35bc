
/*
 * Paged query for areas, narrowed by area id, domain id and area type id.
 */
namespace Ixdalin.MapView.Api.Models
{
  public class AreaServiceQuery : PagedQuery
  {
    public string AreaId { get; set; }

    public string DomainId { get; set; }

    public string AreaTypeId { get; set; }
  }
}
