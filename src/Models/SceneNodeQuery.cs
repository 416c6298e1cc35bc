namespace Ixdalin.MapView.Api.Models
{
	/// <summary> Model for querying of scene nodes. </summary>
	public class SceneNodeQuery
	{
		/// <summary> Search by ID property </summary>
		public int? Id { get; set; }

		/// <summary> Search by Scene ID property </summary>
		public int? SceneId { get; set; }
	}
}
