/*
 * Wraps the outcome of an API call: Success gives a successful response, and Failed builds a
 * failed one holding an ApiError. ApiResponse<T> adds a payload and its own Failed overloads that
 * return the generic type.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net;
using Microsoft.AspNetCore.WebUtilities;

namespace Ixdalin.MapView.Api.Models
{
  public class ApiResponse
  {
    /// <summary>
    /// A property, not a field, so each read yields a new instance that callers may change without
    /// affecting others.
    /// </summary>
    public static ApiResponse Success => new ApiResponse
    {
      Successful = true
    };

    [Required]
    public bool Successful { get; set; }

    public ApiError Error { get; set; }

    public static ApiResponse Failed(int code, string message = null, Exception exception = null)
    {
      // The message is chosen in order: the given message, then the standard HTTP reason phrase
      // for code, then the exception message, then "Unknown error". For example, 404 with no
      // message gives "Not Found", while 799 has no phrase and falls through.
      var status = !string.IsNullOrEmpty(message) ? message : ReasonPhrases.GetReasonPhrase(code);

      if (string.IsNullOrEmpty(status))
        status = exception?.Message ?? "Unknown error";

      return new ApiResponse
      {
        Successful = false,
        Error = new ApiError { Code = code, Exception = exception, Message = status }
      };
    }

    public static ApiResponse Failed(HttpStatusCode httpStatusCode, string message = null)
    {
      return Failed((int)httpStatusCode, message);
    }
  }

  public class ApiResponse<T> : ApiResponse
  {
    public T Payload { get; set; }

    /// <summary>
    /// Hides the base Failed so callers on ApiResponse&lt;T&gt; get the generic type back; the
    /// message rules match the base method.
    /// </summary>
    public new static ApiResponse<T> Failed(int code, string message = null, Exception exception = null)
    {
      var status = !string.IsNullOrEmpty(message) ? message : ReasonPhrases.GetReasonPhrase(code);

      if (string.IsNullOrEmpty(status))
        status = exception?.Message ?? "Unknown error";

      return new ApiResponse<T>
      {
        Successful = false,
        Error = new ApiError { Code = code, Exception = exception, Message = status }
      };
    }

    public new static ApiResponse<T> Failed(HttpStatusCode httpStatusCode, string message = null)
    {
      return Failed((int)httpStatusCode, message);
    }
  }
}
