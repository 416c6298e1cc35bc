/*
 * Serves device queries over GET at api/Devices/Devices, because the action template is appended
 * to the controller route. The query is bound from the query string, and a null query is rejected
 * with 400. Otherwise the query, the caller's user context and the request cancellation token go
 * to the paged devices provider, and its response is returned as 200.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.Ace.Authorization.Client.Extensions;
using Ixdalin.MapView.Api.Application.Services.Devices;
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
  /// API for devices
  /// 
  /// Determines which commands are available for a device
  /// Returns the command type ID (required to query command descriptions in the command controller).
  /// </summary>
  [ApiVersion("1.0")]
  [Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
  [Route("api/[controller]")]
  [MessageBrokerExceptionFilter]
  [ApiController]
  public class DevicesController : ControllerBase
  {
    private readonly ILogger<DevicesController> _logger;
    private readonly IPagedDevicesProvider _provider;
    /// <summary>
    /// Read on each request to obtain the caller's user context, which travels with every provider
    /// query.
    /// </summary>
    private readonly IHttpContextAccessor _httpContextAccessor;

    public DevicesController(ILogger<DevicesController> logger, IPagedDevicesProvider provider,
        IHttpContextAccessor httpContextAccessor)
    {
      // All three dependencies are required, so a missing registration fails at construction
      // rather than during a request.
      _logger = logger ?? throw new ArgumentNullException(nameof(logger));
      _provider = provider ?? throw new ArgumentNullException(nameof(provider));
      _httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
    }

    /// <summary>
    /// Queries device information.
    /// </summary>
    [HttpGet("Devices")]
    [Produces("application/json", Type = typeof(DeviceQueryResponse))]
    [SwaggerOperation(OperationId = "Devices_Query", Tags = new[] { "Devices" })]
    public async Task<IActionResult> GetDevices([FromQuery] DeviceQuery query, CancellationToken cancellationToken = default)
    {
      _logger.LogInformation("DevicesController: GET api/devices");

      // A null query gets a bare 400 and the provider is never called.
      if (query == null)
      {
        return BadRequest();
      }

      var userContext = _httpContextAccessor.GetUserContext();
      // Forwarding the request token lets the provider observe a client abort.
      var response = await _provider.QueryAsync(query, userContext, cancellationToken);
      return Ok(response);
    }
  }
}
