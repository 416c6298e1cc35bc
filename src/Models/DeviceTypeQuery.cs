/*
 * Optional filters for device types by domain, id, family or tag.
 */
namespace Ixdalin.MapView.Api.Models
{
	public class DeviceTypeQuery
	{
		public string DomainId { get; set; }

		public string DeviceTypeId { get; set; }

		public string DeviceFamily { get; set; }

		public string Tag { get; set; }
	}
}
