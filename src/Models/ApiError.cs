/*
 * Describes one API failure: its numeric code, a message and, optionally, the exception behind it.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Ixdalin.MapView.Api.Models
{
  public class ApiError
  {
    public string Message { get; set; }
    [Required]
    public int Code { get; set; }
    public Exception Exception { get; set; }
  }
}
