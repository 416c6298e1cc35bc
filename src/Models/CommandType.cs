/*
 * Immutable description of a domain's command type; the constructor rejects a missing id, domainId
 * or name and turns absent collections into empty ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Ixdalin.MapView.Api.Models
{
	public class CommandType
	{
		public CommandType(
			string id,
			string domainId,
			string name,
			string description = default,
			IEnumerable<string> tags = default,
			IDictionary<string, string> properties = default,
			IEnumerable<string> categories = default)
		{
			// Empty strings are rejected like null, both with ArgumentNullException.
			if (string.IsNullOrEmpty(id))
				throw new ArgumentNullException(nameof(id));

			if (string.IsNullOrEmpty(domainId))
				throw new ArgumentNullException(nameof(domainId));

			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException(nameof(name));

			Id = id;
			DomainId = domainId;
			Name = name;
			Description = description;
			// ToList copies the sequence; null gives an empty list.
			Tags = tags?.ToList() ?? new List<string>();
			// The dictionary itself is kept, not copied, so the caller shares it.
			Properties = properties ?? new Dictionary<string, string>();
			Categories = categories?.ToList() ?? new List<string>();
		}

		[MaxLength(32)]
		public string Id { get; }

		[MaxLength(8)]
		public string DomainId { get; }

		public string Name { get; }

		public string Description { get; }

		public IList<string> Tags { get; }

		public IDictionary<string, string> Properties { get; }

		public IList<string> Categories { get; }
	}
}
