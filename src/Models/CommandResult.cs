/*
 * Reports a command outcome as a success flag, an optional Error and a string payload dictionary.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Ixdalin.MapView.Api.Models
{
	public class CommandResult
	{
		[Required]
		public bool Success { get; set; } = default;

		public Error Error { get; set; }

		public IDictionary<string, string> Payload { get; set; }
	}
}
