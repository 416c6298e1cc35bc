/*
 * One page of command types, with the next cursor inherited from PagedResponse.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
	public class CommandTypeQueryResponse : PagedResponse
	{
		public IReadOnlyList<CommandType> Results { get; set; } = new List<CommandType>();
	}
}
