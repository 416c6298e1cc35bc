/*
 * Returns a credential holder's photo by id for the current user. The id from the query string,
 * two fixed numeric arguments and the user context go to the photos provider. A null result
 * becomes 404; anything else is returned as 200.
 */
using System;
using System.Threading.Tasks;
using Ixdalin.Ace.Authorization.Client.Extensions;
using Ixdalin.MapView.Api.Application.Services.CredentialHolders;
using Ixdalin.MapView.Api.Authorization;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Integration.Attributes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Ixdalin.MapView.Api.Controllers
{
  /// <summary>
  /// API for Credential holder photos.
  /// </summary>
  [ApiVersion("1.0")]
  [Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
  [Route("api/[controller]")]
  [MessageBrokerExceptionFilter]
  [ApiController]
  public class CredentialHolderPhotosController : ControllerBase
  {
    private readonly ICredentialHolderPhotosProvider _photosProvider;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public CredentialHolderPhotosController(ICredentialHolderPhotosProvider photosProvider,
        IHttpContextAccessor httpContextAccessor)
    {
      _photosProvider = photosProvider ?? throw new ArgumentNullException(nameof(photosProvider));
      _httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
    }

    /// <summary>
    /// Queries credential holder photo.
    /// </summary>
    [HttpGet]
    [Produces("application/json", Type = typeof(CredentialHolderPhoto))]
    [SwaggerOperation(OperationId = "Photos_Get", Tags = new[] { "Photos" })]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<IActionResult> Get(string id)
    {
      // The id is not checked for null or empty here; it reaches the provider exactly as bound.
      var context = _httpContextAccessor.GetUserContext();
      // 64 and 80 are passed unchanged on every call; the action offers the caller no way to
      // choose them.
      var result = await _photosProvider.GetCredentialHolderPhotoAsync(id, 64, 80, context);
      // Only a null result maps to 404; exceptions from the provider are not caught in this
      // action.
      if (result is null)
      {
        return NotFound();
      }

      return Ok(result);
    }
  }
}
