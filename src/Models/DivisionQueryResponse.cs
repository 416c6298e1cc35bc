/*
 * Division results, initialised to an empty list rather than null.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
	public class DivisionQueryResponse
	{
		public IReadOnlyList<Division> Results { get; set; } = new List<Division>();
	}
}
