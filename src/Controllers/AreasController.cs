/*
 * Serves GET api/Areas/Areas to users who pass the map viewer policy. It logs each call, answers
 * 400 when no query was bound, and otherwise maps the API's AreaQuery to the service's
 * AreaServiceQuery through AutoMapper. It then hands that query, the caller's user context and the
 * request's cancellation token to the paged areas provider and returns the provider's response as
 * it is.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Ixdalin.Ace.Authorization.Client.Extensions;
using Ixdalin.MapView.Api.Application.Services.Areas;
using Ixdalin.MapView.Api.Authorization;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Integration.Attributes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;

namespace Ixdalin.MapView.Api.Controllers
{
  /// <summary>
  /// API for areas, paged across the domains granted to the user.
  /// </summary>
  [ApiVersion("1.0")]
  [Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
  [Route("api/[controller]")]
  [MessageBrokerExceptionFilter]
  [ApiController]
  public class AreasController : ControllerBase
  {
    private readonly ILogger<AreasController> _logger;
    /// <summary>
    /// Resolved as PagedAreasProvider, the type MapViewModule registers under this interface.
    /// </summary>
    private readonly IPagedAreasProvider _provider;
    private readonly IMapper _mapper;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public AreasController(ILogger<AreasController> logger, IPagedAreasProvider provider, IMapper mapper,
        IHttpContextAccessor httpContextAccessor)
    {
      _logger = logger ?? throw new ArgumentNullException(nameof(logger));
      _provider = provider ?? throw new ArgumentNullException(nameof(provider));
      _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
      _httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
    }

    /// <summary>
    /// Queries area information.
    /// </summary>
    [HttpGet("Areas")]
    [Produces("application/json", Type = typeof(AreaQueryResponse))]
    [SwaggerOperation(OperationId = "Areas_Query", Tags = new[] { "Areas" })]
    public async Task<IActionResult> GetAreas([FromQuery] AreaQuery query, CancellationToken cancellationToken = default)
    {
      _logger.LogInformation("AreasController: GET api/areas");

      // The check comes before mapping and the provider call, so a missing query gives an empty
      // 400 and no service work.
      if (query == null)
      {
        return BadRequest();
      }

      var userContext = _httpContextAccessor.GetUserContext();
      // The mapper is built only from MapViewProfile, so that profile must map AreaQuery to
      // AreaServiceQuery, or AutoMapper throws here. ASP.NET Core binds the token to the request's
      // abort signal, so a client that disconnects can cancel the provider call.
      var response = await _provider.QueryAsync(_mapper.Map<AreaServiceQuery>(query), userContext, cancellationToken);
      return Ok(response);
    }
  }
}
