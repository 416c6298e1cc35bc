/*
 * Base for paged results, carrying the cursor for the next page.
 */
namespace Ixdalin.MapView.Api.Models
{
	public class PagedResponse
	{
		public string NextCursor { get; set; }
	}
}
