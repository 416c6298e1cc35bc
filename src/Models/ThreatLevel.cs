namespace Ixdalin.MapView.Api.Models
{
	/// <summary> A threat level of the access management system. </summary>
	public class ThreatLevel
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public int Level { get; set; }
		public bool IsActive { get; set; }
		public string Color { get; set; }
	}
}
