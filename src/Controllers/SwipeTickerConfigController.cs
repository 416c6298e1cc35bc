/*
 * Lets the signed-in user read, replace and remove their own swipe ticker configuration, keyed by
 * user name. Unlike the sibling controllers, it reads the user context once in the constructor and
 * keeps it in a field. Every action passes that stored user name to the injected service.
 */
using System;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Application.Services.SwipeTickerConfig;
using Ixdalin.MapView.Api.Authorization;
using Ixdalin.MapView.Api.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.Ace.Authorization.Client.Extensions;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;
using Ixdalin.MessageBroker.Integration.Attributes;

namespace Ixdalin.MapView.Api.Controllers
{
	[ApiVersion("1.0")]
	[Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
	[Route("api/[controller]")]
	[ApiController]
	[MessageBrokerExceptionFilter]
	public class SwipeTickerConfigController : ControllerBase
	{
		private readonly ISwipeTickerConfigService _service;
		/// <summary>
		/// Snapshot taken when the controller instance is created. Actions read the user name from
		/// this field, not from the HTTP context at call time.
		/// </summary>
		private readonly UserContext _userContext;

		public SwipeTickerConfigController(
			ISwipeTickerConfigService service,
			IHttpContextAccessor httpContextAccessor)
		{
			// The accessor is not stored; it is only needed to read the user context below, so it
			// is checked before that call.
			if (httpContextAccessor == null)
			{
				throw new ArgumentNullException(nameof(httpContextAccessor));
			}

			_service = service ?? throw new ArgumentNullException(nameof(service));
			_userContext = httpContextAccessor.GetUserContext();
		}

		/// <summary>
		/// Update the swipe ticker configuration for the current logged in user
		/// </summary>
		/// <returns>The updated SwipeTickerConfiguration</returns>
		[HttpPost("update")]
		[Consumes("application/json")]
		[SwaggerOperation(Tags = new[] { "Configs" }, OperationId = "Configs_Update")]
		public async Task<IActionResult> Update([FromBody][Required] ConfigModel config)
		{
			// Whatever the service does, the action answers 200 with no body. No user name check
			// is made here, unlike in QueryByUser.
			await _service.UpdateAsync(_userContext.UserName, config);
			return Ok();
		}

		/// <summary>
		/// Delete the swipe ticker configuration for the current logged in user
		/// </summary>
		/// <returns>No content</returns>

		[HttpPost("delete")]
		[Consumes("application/json")]
		[SwaggerOperation(Tags = new[] { "Configs" }, OperationId = "Configs_Delete")]
		public async Task<ActionResult> Delete()
		{
			await _service.DeleteAsync(_userContext.UserName);
			return Ok();
		}

		/// <summary>
		/// Gets the swipe ticker configuration for the current logged in user
		/// </summary>
		/// <returns>The SwipeTickerConfiguration corresponding to the userName</returns>

		[HttpGet]
		[Produces("application/json", Type = typeof(ConfigModel))]
		[SwaggerOperation(Tags = new[] { "Configs" }, OperationId = "Configs_QueryByUser")]
		[ProducesResponseType(404)]
		public async Task<IActionResult> QueryByUser()
		{
			string userName = _userContext.UserName;
			// A null or empty user name gives 400 before the service is queried. A null
			// configuration from the service gives 404 with the user name as the body; otherwise
			// the action returns 200 with the configuration.
			if (string.IsNullOrEmpty(userName))
			{
				return BadRequest(userName);
			}

			ConfigModel result = await _service.QueryAsync(userName);

			return result == null ? NotFound(userName) : Ok(result);
		}
	}
}
