namespace Ixdalin.MapView.Api.Models
{
	/// <summary>
	/// Query by scene. Supports searching scenes by their basic properties. 
	/// Supports including other objects to the response of matched the scenes.
	/// </summary>
	public class SceneQuery
	{
		/// <summary> Search by Id property. </summary>
		public int? Id { get; set; }

		/// <summary> Search by Name property. </summary>
		public string Name { get; set; }

		/// <summary> Search by IsHome property. </summary>
		public bool? IsHome { get; set; }

		/// <summary> Includes scene's subscenes. </summary>
		public bool? IncludesScenes { get; set; }

		/// <summary> Includes SceneNodes belonging to matched scenes. </summary>
		public bool? IncludesSceneNodes { get; set; }

		/// <summary> Includes scene images belonging to matched scenes. </summary>
		public bool? IncludesSceneImages { get; set; }
	}
}
