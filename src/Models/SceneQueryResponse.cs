using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
	/// <summary> Contains list of scene matched by existing query. </summary>
    public class SceneQueryResponse
    {
		/// <summary> List of scenes matching the query. </summary>
		public IReadOnlyList<SceneInfo> Scenes { get; set; } = new List<SceneInfo>();
    }
}
