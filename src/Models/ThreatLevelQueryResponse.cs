/*
 * Threat level results, initialised to an empty list rather than null.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
	public class ThreatLevelQueryResponse
	{
		public IReadOnlyList<ThreatLevel> Results { get; set; } = new List<ThreatLevel>();
	}
}
