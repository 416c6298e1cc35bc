namespace Ixdalin.MapView.Api.Models
{
	/// <summary>
	/// Paged command type search; a null value leaves that field unfiltered.
	/// </summary>
	public class CommandTypeQuery : PagedQuery
	{
		public string Id { get; set; }
		public string DomainId { get; set; }
		public string Name { get; set; }
		public string Category { get; set; }
		public string Tag { get; set; }
	}
}
