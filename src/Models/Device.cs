/*
 * Mutable device record with its domain, type, optional parent device and area, capabilities, tags
 * and properties.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Ixdalin.MapView.Api.Models
{
	public class Device
	{
		public string Id { get; set; }

		/// <summary>
		/// Domain identifiers are capped at eight characters by annotation only.
		/// </summary>
		[MaxLength(8)]
		public string DomainId { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public string ParentDeviceId { get; set; }

		public string ParentAreaId { get; set; }

		public string DeviceTypeId { get; set; }

		public IEnumerable<string> Capabilities { get; set; }

		public IEnumerable<string> Tags { get; set; }

		public IDictionary<string, string> Properties { get; set; }
	}
}
