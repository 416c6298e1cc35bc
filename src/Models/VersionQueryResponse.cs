/*
 * Version documents, initialised to an empty list rather than null.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
	public class VersionQueryResponse
	{
		public IReadOnlyList<VersionDocument> Results { get; set; } = new List<VersionDocument>();
	}
}
