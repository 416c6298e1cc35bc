/*
 * Pairs a credential holder identifier with that holder's raw image bytes.
 */
namespace Ixdalin.MapView.Api.Models
{
	public class CredentialHolderPhoto
	{
		public string CredentialHolderId { get; set; }

		public byte[] Image { get; set; }
	}
}
