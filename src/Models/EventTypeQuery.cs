namespace Ixdalin.MapView.Api.Models
{
	/// <summary>
	/// Paged event type search; a null value leaves that field unfiltered.
	/// </summary>
	public class EventTypeQuery : PagedQuery
	{
		public string EventTypeId { get; set; }
		public string DomainId { get; set; }
		public string Name { get; set; }
		public string Category { get; set; }
		public string Tag { get; set; }
	}
}
