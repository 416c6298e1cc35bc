/*
 * Immutable description of a domain's state type and the value types it can take. Unlike the other
 * type models, its constructor also enforces the id and domainId length limits that the
 * annotations declare.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Ixdalin.MapView.Api.Models
{
	public class StateType
	{
		public StateType(
			string id,
			string domainId, 
			string name,
			string description,
			IEnumerable<StateValueType> stateValueTypes,
			IEnumerable<string> tags,
			IDictionary<string, string> properties,
			IEnumerable<string> categories)
		{
			if (string.IsNullOrEmpty(id))
				throw new ArgumentNullException(nameof(id));

			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException(nameof(name));

			if (string.IsNullOrEmpty(domainId))
				throw new ArgumentNullException(nameof(domainId));

			// Length checks run after the null checks, so an empty id fails there first; a
			// 33-character id throws ArgumentException.
			if (id.Length > 32)
                throw new ArgumentException("The identifier is limited to 32 characters only.", nameof(id));

            if (domainId.Length > 8)
                throw new ArgumentException("The domain identifier is limited to 8 characters only.", nameof(domainId));

			Id = id;
			Name = name;
			Description = description;
			DomainId = domainId;
			// Lists are copied with ToList and null ones become empty; Properties keeps the
			// caller's dictionary.
			Tags = tags?.ToList() ?? new List<string>();
			Properties = properties ?? new Dictionary<string, string>();
			Categories = categories?.ToList() ?? new List<string>();
			StateValueTypes = stateValueTypes?.ToList() ?? new List<StateValueType>();
		}

		/// <summary>
		/// Id is settable; the 32-character check applies only at construction.
		/// </summary>
		[Required]
		[MaxLength(32)]
		public string Id { get; set; }

		[Required]
		[MaxLength(8)]
		public string DomainId { get; }

		[Required]
		public string Name { get; }

		public string Description { get; }

		public IList<string> Categories { get; }

		public IList<string> Tags { get; }

		public IDictionary<string, string> Properties { get; }

		public IList<StateValueType> StateValueTypes { get; }
	}
}
