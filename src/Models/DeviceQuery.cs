namespace Ixdalin.MapView.Api.Models
{
	/// <summary> Model object for querying the device list. </summary>
	public class DeviceQuery : PagedQuery
	{
		/// <summary>
		/// Optional filters; a null value leaves that field unfiltered.
		/// </summary>
		public string DeviceTypeId { get; set; }

		public string DomainId { get; set; }

		public string Name { get; set; }
	}
}
