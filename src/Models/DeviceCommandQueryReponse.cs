/*
 * Lists command statuses; starts as an empty list rather than null.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
	public class DeviceCommandQueryReponse
	{
		public IReadOnlyList<CommandStatus> Results { get; set; } = new List<CommandStatus>();
	}
}
