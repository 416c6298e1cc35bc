/*
 * Immutable named value a state type can take, linked back to that type by StateTypeId.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixdalin.MapView.Api.Models
{
	public class StateValueType
	{
		public StateValueType(
			string id,
			string stateTypeId,
			string name,
			string description,
			IEnumerable<string> tags,
			IDictionary<string, string> properties)
		{
			// id, stateTypeId and name must be non-empty; each failure throws
			// ArgumentNullException.
			if (string.IsNullOrEmpty(id))
				throw new ArgumentNullException(nameof(id));

			if (string.IsNullOrEmpty(stateTypeId))
				throw new ArgumentNullException(nameof(stateTypeId));

			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException(nameof(name));

			Id = id;
			StateTypeId = stateTypeId;
			Name = name;
			Description = description;
			Tags = tags?.ToList() ?? new List<string>();
			// Tags are copied; the properties dictionary is kept as given, or empty when null.
			Properties = properties ?? new Dictionary<string, string>();
		}

		public string Id { get; }

		/// <summary>
		/// StateTypeId is the only settable member.
		/// </summary>
		public string StateTypeId { get; set; }

		public string Name { get; }

		public string Description { get; }

		public IList<string> Tags { get; }

		public IDictionary<string, string> Properties { get; }
	}
}
