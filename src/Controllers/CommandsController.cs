/*
 * Executes a command type against one device or against a list of devices. Both actions follow the
 * same order: require a user principal, resolve the command type by id through the command type
 * provider, check the permission named on that command type against the user's claims, then hand
 * off to the command service. Every failure on that path comes back as HTTP 200, not as an error
 * status. The body is a CommandResult whose Success is false and whose Error carries 403 or 400,
 * so clients must inspect the body.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Ace.Authorization.Client.Extensions;
using Ixdalin.MapView.Api.Application.Services.CommandTypes;
using Ixdalin.MapView.Api.Application.Services.Commands;
using Ixdalin.MapView.Api.Authorization;
using Ixdalin.MapView.Api.Configuration;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Integration.Attributes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;
using CommandType = Ixdalin.MapView.Api.Models.CommandType;

namespace Ixdalin.MapView.Api.Controllers
{
  [ApiVersion("1.0")]
  [Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
  [Route("api/[controller]")]
  [MessageBrokerExceptionFilter]
  [ApiController]
  public class CommandsController : ControllerBase
  {
    private readonly ILogger<CommandsController> _logger;
    /// <summary>
    /// Used here only to look up a single command type by id before execution.
    /// </summary>
    private readonly IPagedCommandTypesProvider _provider;
    private readonly ICommandService _commandService;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public CommandsController(ILogger<CommandsController> logger, IPagedCommandTypesProvider provider,
        ICommandService commandService, IHttpContextAccessor httpContextAccessor)
    {
      _logger = logger ?? throw new ArgumentNullException(nameof(logger));
      _provider = provider ?? throw new ArgumentNullException(nameof(provider));
      _commandService = commandService ?? throw new ArgumentNullException(nameof(commandService));
      _httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
    }

    /// <summary>
    /// Executes a command for a specified command type and device.
    /// </summary>
    [HttpPost]
    [Route("{commandTypeId}/{deviceId}")]
    [Produces("application/json", Type = typeof(CommandResult))]
    [Consumes("application/json")]
    [SwaggerOperation(OperationId = "Commands_Execute", Tags = new[] { "Commands" })]
    public async Task<IActionResult> Post(string commandTypeId, string deviceId, [FromBody] CommandContext context)
    {
      _logger.LogInformation("CommandsController: POST api/commands/{commandTypeId}/{deviceId}", commandTypeId, deviceId);

      // Checked first, so no provider or service call is made without a principal.
      if (HttpContext.User == null)
      {
        return Forbidden("Command execution requires user context");
      }

      var userContext = _httpContextAccessor.GetUserContext();

      // The command type must be resolved before the permission check because the required
      // permission is read from its properties.
      var commandType = await GetCommandTypeAsync(commandTypeId, userContext);
      if (commandType == null)
      {
        return UnknownCommand(commandTypeId);
      }

      var hasPermission = HasPermission(commandType, userContext);
      if (!hasPermission)
      {
        return Forbidden("User does not have the rights to execute the command");
      }

      // Reached only when the command type exists and the permission check passes; deviceId is
      // passed to the service as received.
      var result = await _commandService.ExecuteAsync(commandType, deviceId, context, userContext);
      return Ok(result);
    }

    /// <summary>
    /// Executes a bulk command for a specified command type and list of device ids.
    /// </summary>
    [HttpPost]
    [Route("{commandTypeId}/bulk")]
    [Produces("application/json", Type = typeof(CommandResult))]
    [Consumes("application/json")]
    [SwaggerOperation(OperationId = "Commands_ExecuteBulk", Tags = new[] { "Commands" })]
    public async Task<IActionResult> PostBulk(string commandTypeId, [FromBody] BulkCommandContext context)
    {
      // Same sequence as Post; only the final service call differs, taking the targets from the
      // bulk body.
      _logger.LogInformation("CommandsController: POST api/commands/{commandTypeId}/bulk", commandTypeId);

      if (HttpContext.User == null)
      {
        return Forbidden("Command execution requires user context");
      }

      var userContext = _httpContextAccessor.GetUserContext();

      var commandType = await GetCommandTypeAsync(commandTypeId, userContext);
      if (commandType == null)
      {
        return UnknownCommand(commandTypeId);
      }

      var hasPermission = HasPermission(commandType, userContext);

      if (!hasPermission)
      {
        return Forbidden("User does not have the rights to execute the command");
      }

      var result = await _commandService.ExecuteBulkAsync(commandType, context,
          _httpContextAccessor.GetUserContext());

      return Ok(result);
    }

    /// <summary>
    /// Grants by default. It returns false only when the command type's properties name a
    /// permission that maps to a known claim and the user has no claim of that type whose value
    /// parses as true. For example, a property value "Door" requires the door-commands claim with
    /// value "true". An absent property, an empty value or an unrecognised name requires nothing.
    /// </summary>
    private bool HasPermission(CommandType commandType, UserContext userContext)
    {
      var requiredPermission = commandType.Properties.TryGetValue(Constants.RequiredPermissionName, out var permission);
      if (requiredPermission)
      {
        var requiredClaim = GetRequiredClaim(permission);
        if (requiredClaim != null)
        {
          // The && short-circuits, so only claims of the required type are parsed. bool.Parse
          // accepts "true" or "false" in any case and throws FormatException for any other value.
          var hasPermission = userContext.Claims.Any(x => x.Type == requiredClaim && bool.Parse(x.Value));
          if (!hasPermission)
          {
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Denial is reported as HTTP 200 with the status code carried inside CommandResult.Error.
    /// </summary>
    private IActionResult Forbidden(string message = null)
    {
      var result = new CommandResult
      {
        Success = false,
        Error = new Error(403, message),
      };

      return Ok(result);
    }

    /// <summary>
    /// Echoes the requested id in the message and likewise returns HTTP 200, with 400 carried
    /// inside the result.
    /// </summary>
    private IActionResult UnknownCommand(string commandTypeId)
    {
      var result = new CommandResult
      {
        Success = false,
        Error = new Error(400, $"Unknown command type: {commandTypeId}"),
      };

      return Ok(result);
    }

    private static string GetRequiredClaim(string requiredPermission)
    {

      // Enum.TryParse without ignoreCase is case-sensitive, so "door" yields no claim. A numeric
      // string parses even when it names no defined member and then falls to the default branch.
      if (string.IsNullOrEmpty(requiredPermission) || !Enum.TryParse(requiredPermission, out CommandPermission permission))
      {
        return null;
      }

      // Each known permission maps to one claim type; a CommandPermission member without a case
      // here requires no claim.
      switch (permission)
      {
        case CommandPermission.Controller:
          return "http://dalrilin.com/claims/canissuecontrollercommands";
        case CommandPermission.Door:
          return "http://dalrilin.com/claims/canissuedoorcommands";
        case CommandPermission.Reader:
          return "http://dalrilin.com/claims/canissuereadercommands";
        case CommandPermission.SpecialDoor:
          return "http://dalrilin.com/claims/canissuespecialdoorcommands";
        case CommandPermission.System:
          return "http://dalrilin.com/claims/canissuesystemcommands";
        case CommandPermission.DipDop:
          return "http://dalrilin.com/claims/canissuedipdopcommands";
        case CommandPermission.IntrusionControl:
          return "http://dalrilin.com/claims/canissueintrusioncommands";
        default:
          return null;
      }
    }

    private async Task<CommandType> GetCommandTypeAsync(string commandTypeId, UserContext userContext)
    {
      var query = new CommandTypeQuery { Id = commandTypeId, Limit = 1 };
      var response = await _provider.QueryAsync(query, userContext);
      // The id is matched again on the results, so a response holding a different item still
      // yields null. A null response or null Results also yields null, which both callers report
      // as an unknown command.
      return response?.Results?.FirstOrDefault(c => c.Id == commandTypeId);
    }
  }
}
