using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
	/// <summary> Model for querying the devices list. </summary>
	public class DeviceQueryResponse : PagedResponse
	{
		/// <summary>
		/// One page of devices; NextCursor points at the following page.
		/// </summary>
		public IReadOnlyList<Device> Results { get; set; } = new List<Device>();
	}
}
