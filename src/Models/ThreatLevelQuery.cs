/*
 * Filters threat levels by an optional active flag.
 */
namespace Ixdalin.MapView.Api.Models
{
	public class ThreatLevelQuery
	{
		public bool? IsActive { get; set; }
	}
}
