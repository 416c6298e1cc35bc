/*
 * Serves command type queries over GET. The query comes from the query string, and a null query is
 * rejected with 400. Otherwise the query, the caller's user context and the request's cancellation
 * token go to the paged command type provider, and its response is returned unchanged with 200.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.Ace.Authorization.Client.Extensions;
using Ixdalin.MapView.Api.Application.Services.CommandTypes;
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
  /// API for Command types
  /// 
  /// Determines which commands are available for a given device. This contains the command descriptions.
  /// 
  /// Returns the command type ID (required for command execution).
  /// </summary>
  [ApiVersion("1.0")]
  [Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
  [Route("api/[controller]")]
  [MessageBrokerExceptionFilter]
  [ApiController]
  public class CommandTypesController : ControllerBase
  {
    private readonly ILogger<CommandTypesController> _logger;
    /// <summary>
    /// The same provider interface is used by the command execution controller to resolve a single
    /// command type by id.
    /// </summary>
    private readonly IPagedCommandTypesProvider _provider;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public CommandTypesController(ILogger<CommandTypesController> logger, IPagedCommandTypesProvider provider,
        IHttpContextAccessor httpContextAccessor)
    {
      // Every dependency is required, so a missing registration fails when the controller is
      // constructed rather than inside an action.
      _logger = logger ?? throw new ArgumentNullException(nameof(logger));
      _provider = provider ?? throw new ArgumentNullException(nameof(provider));
      _httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
    }

    /// <summary>
    /// Queries command types.
    /// </summary>
    [HttpGet]
    [Produces("application/json", Type = typeof(CommandTypeQueryResponse))]
    [SwaggerOperation(OperationId = "CommandTypes_Query", Tags = new[] { "CommandTypes" })]
    public async Task<IActionResult> Query([FromQuery] CommandTypeQuery query, CancellationToken cancellationToken = default)
    {
      _logger.LogInformation("CommandTypesController: GET api/commandTypes");

      // A null query returns a bare 400 before the user context is read or the provider is called.
      if (query == null)
      {
        return BadRequest();
      }

      var userContext = _httpContextAccessor.GetUserContext();
      // Forwarding the request token lets the provider see a client abort.
      var response = await _provider.QueryAsync(query, userContext, cancellationToken);
      return Ok(response);
    }
  }
}
