using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
	/// <summary>
	/// Configuration listing the device identifiers to use.
	/// </summary>
	public class ConfigModel
	{
		/// <summary> Device identifiers where sub MK2s are connected to. </summary>
		public IEnumerable<string> DeviceIds { get; set; }
	}
}
