namespace Ixdalin.MapView.Api.Models
{
	/// <summary>
	/// Paged state type search; a null value leaves that field unfiltered.
	/// </summary>
	public class StateTypeQuery : PagedQuery
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Category { get; set; }
		public string Tag { get; set; }
	}
}
