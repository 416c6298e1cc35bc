namespace Ixdalin.MapView.Api.Models
{
	/// <summary> Model for querying IDs of scene images. </summary>
	public class SceneImageQuery
	{
		/// <summary> Search by Scene ID. </summary>
		public int? SceneId { get; set; }
	}
}
