/*
 * Scene image descriptions, empty rather than null by default.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
	public class SceneImageQueryResponse
	{
		public IReadOnlyList<SceneImageInfo> SceneImages { get; set; } = new List<SceneImageInfo>();
	}
}
