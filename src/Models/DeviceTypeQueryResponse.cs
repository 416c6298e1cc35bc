/*
 * Device type results, unpaged and empty rather than null by default.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
	public class DeviceTypeQueryResponse
	{
		public IReadOnlyList<DeviceType> Results { get; set; } = new List<DeviceType>();
	}
}
