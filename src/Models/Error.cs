/*
 * Immutable error with a required numeric code and an optional message that defaults to null.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixdalin.MapView.Api.Models
{
	public class Error
	{
		public Error(int code, string message = default)
		{
			Code = code;
			Message = message;
		}

		public string Message { get; }

		[Required]
		public int Code { get; }
	}
}
