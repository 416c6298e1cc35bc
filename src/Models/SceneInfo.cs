using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Ixdalin.MapView.Api.Models
{
	/// <summary> Represents a MapView scene. </summary>
	public class SceneInfo
	{
		/// <summary> The ID of the scene. </summary>
		[Required]
		[Key]
		public int Id { get; set; }

		/// <summary> The ID of the parent scene, this scene is placed under. </summary>
		public int? ParentSceneId { get; set; }

		/// <summary> The name of the scene. </summary>
		[Required]
		public string Name { get; set; }

		/// <summary> The description of the scene. </summary>
		public string Description { get; set; }

		/// <summary> The ID of the division where the scene is placed. </summary>
		public string DivisionId { get; set; }

		/// <summary> Indicates that the scene represents  ‘home folder’ in the tree. </summary>
		[Required]
		public bool IsHome { get; set; }

		/// <summary> MapView scene image. </summary>
		public SceneImageInfo SceneImage { get; set; }

		/// <summary> Indicates that the scene has invisible sub-scenes. </summary>
		[Required]
		public bool HasInvisibleChilds { get; set; }

		/// <summary> Nodes that describe the scene. These nodes show items like doors, readers and cameras on the scene image. </summary>
		public ICollection<SceneNodeInfo> SceneNodes { get; set; }

		/// <summary> Concurrency token. It contains image of key internal attributes of the type. Genuinely generated during the creation of the object. Every following modification has to contain a ConcurrencyToken equal to the last one got. </summary>
		public byte[] ConcurrencyToken { get; set; }
	}
}
