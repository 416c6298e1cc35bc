namespace Ixdalin.MapView.Api.Models
{
	/// <summary> Custom claim </summary>
	public class CustomClaim
	{
		/// <summary> The type of the claim </summary>
		public string Type { get; set; }

		/// <summary> Claim value </summary>
		public string Value { get; set; }
	}
}
