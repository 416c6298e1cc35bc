/*
 * Records whether a command type can run now, with a reason and the time it was evaluated.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Ixdalin.MapView.Api.Models
{
	public class CommandStatus
	{
		public string CommandTypeId { get; set; }

		public string ReasonText { get; set; }

		public ReasonType ReasonType { get; set; } = default;

		[Required]
		public bool CanExecute { get; set; } = default;

		/// <summary>
		/// Set to the UTC time of construction unless assigned later.
		/// </summary>
		[Required]
		public DateTimeOffset EvaluatedOn { get; set; } = DateTimeOffset.UtcNow;
	}
}
