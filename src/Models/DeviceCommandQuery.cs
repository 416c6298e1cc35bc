/*
 * Identifies one device by domain and device id; both are marked required.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixdalin.MapView.Api.Models
{
	public class DeviceCommandQuery
	{
		[Required]
		public string DomainId { get; set; }

		[Required]
		public string DeviceId { get; set; }
	}
}
