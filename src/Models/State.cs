/*
 * Mutable reading of a typed value from a source in a division.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Ixdalin.MapView.Api.Models
{
	public class State
	{
		public string SourceId { get; set; }

		public string SourceDivisionId { get; set; }

		public string TypeId { get; set; }

		public string Value { get; set; }

		/// <summary>
		/// Starts at default(DateTimeOffset) until assigned.
		/// </summary>
		[Required]
		public DateTimeOffset LastUpdated { get; set; } = default;
	}
}
