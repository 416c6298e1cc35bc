namespace Ixdalin.MapView.Api.Models
{
	/// <summary>
	/// Version of one component of the system, as its version fact reports it.
	/// </summary>
	public class VersionDocument
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Version { get; set; }
		public string ProductVersion { get; set; }
	}
}
