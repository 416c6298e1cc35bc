/*
 * Holds scene nodes, initialised to an empty list rather than null.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
	public class SceneNodeQueryResponse
	{
		public IReadOnlyList<SceneNodeInfo> SceneNodes { get; set; } = new List<SceneNodeInfo>();
	}
}
