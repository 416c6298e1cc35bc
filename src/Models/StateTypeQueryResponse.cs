/*
 * One page of state types with the inherited next-page cursor.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
	public class StateTypeQueryResponse : PagedResponse
	{
		public IReadOnlyList<StateType> StateTypes { get; set; } = new List<StateType>();
	}
}
