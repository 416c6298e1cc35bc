namespace Ixdalin.MapView.Api.Models
{
	/// <summary> The background image of a scene. </summary>
	public class SceneImageInfo
	{
		public int SceneId { get; set; }
		public string ContentType { get; set; }
		public byte[] Image { get; set; }
		public string FileName { get; set; }
		public byte[] ConcurrencyToken { get; set; }
	}
}
