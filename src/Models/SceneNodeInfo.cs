namespace Ixdalin.MapView.Api.Models
{
	/// <summary> A node on a scene, such as a door, reader or camera. </summary>
	public class SceneNodeInfo
	{
		public int Id { get; set; }
		public int SceneId { get; set; }
		public string ModuleNodeId { get; set; }
		public string ModuleId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string JsonProperties { get; set; }
		public byte[] ConcurrencyToken { get; set; }
	}
}
