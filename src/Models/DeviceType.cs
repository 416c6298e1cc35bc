/*
 * Immutable description of a device type: its domain, its family, and the ids of the event, state
 * and command types it supports. The constructor requires id, name and domainId and turns null
 * collections into empty ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Ixdalin.MapView.Api.Models
{
	public class DeviceType
	{
		/// <summary>
		/// Every parameter must be passed positionally; unlike CommandType, none has a default
		/// value.
		/// </summary>
		public DeviceType(
			string id,
			string domainId, 
			string name,
			string description,
			string deviceFamily,
			IEnumerable<string> tags,
			IDictionary<string, string> properties,
			IEnumerable<string> categories,
			IEnumerable<string> eventTypeIds,
			IEnumerable<string> stateTypeIds,
			IEnumerable<string> commandTypeIds)
		{
			// Checked in the order id, name, domainId; the first null or empty one throws
			// ArgumentNullException.
			if (string.IsNullOrEmpty(id))
				throw new ArgumentNullException(nameof(id));

			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException(nameof(name));

			if (string.IsNullOrEmpty(domainId))
				throw new ArgumentNullException(nameof(domainId));

			Id = id;
			Name = name;
			Description = description;
			DomainId = domainId;
			DeviceFamily = deviceFamily;
			Tags = tags?.ToList() ?? new List<string>();
			// Properties keeps the caller's dictionary reference, while the lists are copies.
			Properties = properties ?? new Dictionary<string, string>();
			EventTypeIds = eventTypeIds?.ToList() ?? new List<string>();
			StateTypeIds = stateTypeIds?.ToList() ?? new List<string>();
			CommandTypeIds = commandTypeIds?.ToList() ?? new List<string>();
			Categories = categories?.ToList() ?? new List<string>();
		}

		/// <summary>
		/// Id alone has a setter, so it can be changed after construction.
		/// </summary>
		[MaxLength(32)]
		public string Id { get; set; }

		[MaxLength(8)]
		public string DomainId { get; }

		public string Name { get; }

		public string Description { get; }

		public string DeviceFamily { get; }

		public IList<string> EventTypeIds { get; }

		public IList<string> StateTypeIds { get; }

		public IList<string> CommandTypeIds { get; }

		public IList<string> Categories { get; }

		public IList<string> Tags { get; }

		public IDictionary<string, string> Properties { get; }
	}
}
