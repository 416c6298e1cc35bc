/*
 * Mutable pair of a division identifier and its display name.
 */
namespace Ixdalin.MapView.Api.Models
{
	public class Division
	{
		public string DivisionId { get; set; }

		public string Name { get; set; }
	}
}
