using System;
using System.Threading.Tasks;
using AutoMapper;
using Ixdalin.Ace.Authorization.Client.Extensions;
using Ixdalin.MapView.Api.Authorization;
using Ixdalin.MapView.Api.Configuration;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.ContextualCommands;
using Ixdalin.MessageBroker.Integration.Attributes;
using MassTransit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;

namespace Ixdalin.MapView.Api.Controllers
{
  /// <summary>
  /// Contextual command queries made known to subsystems via contextual command providers on the message
  /// broker. In the context of the MapView, some command requests originate at the MapView,
  /// e.g. if an alarm has been actuated at a device, an indicator is set on the MapView to show
  /// that an alarm exists and the operator should go to the command executor and find out, which commands
  /// are available for that device. Here, the MapView sends a query to the network with device
  /// specific information (e.g. a list of active alarms, device ID and type) and gets a list of
  /// commands that may be issued for this device.
  /// </summary>
  [ApiVersion("1.0")]
  [Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
  [Route("api/[controller]")]
  [MessageBrokerExceptionFilter]
  [ApiController]
  public class ContextualCommandsController : ControllerBase
  {
    private readonly ILogger<ContextualCommandsController> _logger;
    private readonly IRequestClient<IContextualDeviceCommandsRequest> _deviceCmdRequestClient;
    private readonly IRequestClient<IContextualAreaCommandsRequest> _areaCmdRequestClient;

    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IMapper _mapper;

    public ContextualCommandsController(ILogger<ContextualCommandsController> logger,
        IRequestClient<IContextualDeviceCommandsRequest> deviceCmdRequestClient,
        IRequestClient<IContextualAreaCommandsRequest> areaCmdRequestClient,
        IMapper mapper,
        IHttpContextAccessor httpContextAccessor)
    {
      _logger = logger ?? throw new ArgumentNullException(nameof(logger));
      _deviceCmdRequestClient = deviceCmdRequestClient ?? throw new ArgumentNullException(nameof(deviceCmdRequestClient));
      _areaCmdRequestClient = areaCmdRequestClient ?? throw new ArgumentNullException(nameof(areaCmdRequestClient));
      _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
      _httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
    }

    /// <summary>
    /// Queries device command information.
    /// </summary>
    [HttpGet]
    [Route("DeviceCommands")]
    [Produces("application/json", Type = typeof(DeviceCommandQueryReponse))]
    [SwaggerOperation(OperationId = "DeviceCommands_QueryContext", Tags = new[] { "DeviceCommands" })]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<IActionResult> QueryDeviceCommandContext([FromQuery] DeviceCommandQuery query)
    {
      // The query values are logged before they are validated, so empty ids also appear in the
      // log.
      _logger.LogDebug("Received query for contextual commands for device: {0}, domain: {1}", query.DeviceId, query.DomainId);

      var userContext = _httpContextAccessor.GetUserContext();

      // The request constructor throws ArgumentNullException when DeviceId or DomainId is null or
      // empty, or when the user context is null. Such a query therefore fails here, before
      // anything is sent on the broker.
      var request = new ContextualDeviceCommandsRequest(query.DeviceId, query.DomainId, userContext);
      // GetResponse waits for a reply from a contextual command provider. With MassTransit, a
      // timeout or a faulted consumer surfaces as an exception rather than a null response.
      var response = await _deviceCmdRequestClient.GetResponse<IContextualCommandsResponse>(request);
      // Only a missing response or message is answered with 400. An empty command list in the
      // message is still mapped and returned with 200.
      if (response?.Message == null)
      {
        return BadRequest();
      }

      var result = _mapper.Map<IContextualCommandsResponse, DeviceCommandQueryReponse>(response.Message);
      return Ok(result);
    }

    /// <summary>
    /// Queries area command information.
    /// </summary>
    [HttpGet]
    [Route("AreaCommands")]
    [Produces("application/json", Type = typeof(AreaCommandQueryReponse))]
    [SwaggerOperation(OperationId = "AreaCommands_QueryContext", Tags = new[] { "AreaCommands" })]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<IActionResult> QueryAreaCommandContext([FromQuery] AreaCommandQuery query)
    {
      // The query values are logged before they are validated, so empty ids also appear in the
      // log.
      _logger.LogDebug("Received query for contextual commands for area: {0}, domain: {1}", query.AreaId, query.DomainId);

      var userContext = _httpContextAccessor.GetUserContext();

      // The constructor applies the same empty checks to AreaId and DomainId, so an incomplete
      // query fails before it reaches the broker.
      var request = new ContextualAreaCommandsRequest(query.AreaId, query.DomainId, userContext);
      var response = await _areaCmdRequestClient.GetResponse<IContextualCommandsResponse>(request);
      if (response?.Message == null)
      {
        return BadRequest();
      }

      var result = _mapper.Map<IContextualCommandsResponse, AreaCommandQueryReponse>(response.Message);
      return Ok(result);
    }

    /// <summary>
    /// Message implementation of the device request contract. Its values are fixed at construction,
    /// and empty strings are rejected the same as null. Strings made only of whitespace are
    /// accepted.
    /// </summary>
    private class ContextualDeviceCommandsRequest : IContextualDeviceCommandsRequest
    {
      public ContextualDeviceCommandsRequest(string deviceId, string domainId, UserContext userContext)
      {
        if (string.IsNullOrEmpty(deviceId))
        {
          throw new ArgumentNullException(nameof(deviceId));
        }

        if (string.IsNullOrEmpty(domainId))
        {
          throw new ArgumentNullException(nameof(domainId));
        }

        DeviceId = deviceId;
        DomainId = domainId;
        UserContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
      }

      public string DeviceId { get; }

      public string DomainId { get; }

      public UserContext UserContext { get; }
    }

    /// <summary>
    /// Message implementation of the area request contract. It follows the same rules as the device
    /// request: values are set once, empty ids are rejected, and whitespace-only ids pass.
    /// </summary>
    private class ContextualAreaCommandsRequest : IContextualAreaCommandsRequest
    {
      public ContextualAreaCommandsRequest(string areaId, string domainId, UserContext userContext)
      {
        if (string.IsNullOrEmpty(areaId))
        {
          throw new ArgumentNullException(nameof(areaId));
        }

        if (string.IsNullOrEmpty(domainId))
        {
          throw new ArgumentNullException(nameof(domainId));
        }

        AreaId = areaId;
        DomainId = domainId;
        UserContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
      }

      public string AreaId { get; }

      public string DomainId { get; }

      public UserContext UserContext { get; }
    }
  }
}
