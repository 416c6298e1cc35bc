/*
 * Identifies the area, by domain id and area id, whose commands are queried; validation requires
 * both.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixdalin.MapView.Api.Models
{
  public class AreaCommandQuery
  {
    [Required]
    public string DomainId { get; set; }
    [Required]
    public string AreaId { get; set; }
  }
}
