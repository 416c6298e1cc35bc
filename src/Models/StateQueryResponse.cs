/*
 * One page of states with the inherited next-page cursor.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
	public class StateQueryResponse : PagedResponse
	{
		public IReadOnlyList<State> States { get; set; } = new List<State>();
	}
}
