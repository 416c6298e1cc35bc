/*
 * Cursor-based paging request; Limit is 100 unless set otherwise.
 */
namespace Ixdalin.MapView.Api.Models
{
	public class PagedQuery
	{
		public string Cursor { get; set; }

		public int Limit { get; set; } = 100;
	}
}
