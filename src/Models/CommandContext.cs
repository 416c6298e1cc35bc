/*
 * Holds a string-to-string parameter dictionary for a command request.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
	public class CommandContext
	{
		public IDictionary<string, string> Parameters { get; set; }
	}
}
