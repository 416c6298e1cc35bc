/*
 * Serves state types read-only: a query endpoint that returns whatever the provider's query
 * response holds, and a lookup by string id. Both actions read the caller from the HTTP context
 * and pass it to the injected provider, which performs the lookup.
 */
using System;
using System.Threading.Tasks;
using Ixdalin.Ace.Authorization.Client.Extensions;
using Ixdalin.MapView.Api.Application.Services.StateTypes;
using Ixdalin.MapView.Api.Authorization;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Integration.Attributes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;
using StateType = Ixdalin.MapView.Api.Models.StateType;

namespace Ixdalin.MapView.Api.Controllers
{
	[ApiVersion("1.0")]
	[Route("api/[controller]")]
	[Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
	[ApiController]
	[MessageBrokerExceptionFilter]
	public class StateTypesController : ControllerBase
	{
		private readonly ILogger<StateTypesController> _logger;
		private readonly IHttpContextAccessor _httpContextAccessor;
		private readonly IStateTypeProvider _provider;

		public StateTypesController(ILogger<StateTypesController> logger, IHttpContextAccessor httpContextAccessor,
			IStateTypeProvider provider)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
			_httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
			_provider = provider ?? throw new ArgumentNullException(nameof(provider));
		}

		[HttpGet]
		[Produces("application/json", Type = typeof(StateTypeQueryResponse))]
		[SwaggerOperation(Tags = new[] { "StateTypes" }, OperationId = "StateTypes_Query")]
		public async Task<IActionResult> Query([FromQuery] StateTypeQuery query)
		{
			_logger.LogInformation("StateTypesController: GET api/statetypes");

			UserContext user = _httpContextAccessor.GetUserContext();

			// Query results are passed through unchanged with 200. There is no not-found case
			// here, so an empty result set still gives 200.
			StateTypeQueryResponse results = await _provider.GetStateTypesAsync(query, user);

			return Ok(results);
		}

		/// <summary>
		/// Returns a StateType
		/// </summary>
		/// <param name="id">The StateType Id</param>
		/// <returns>A StateType object</returns>
		[HttpGet("{id}")]
		[Produces("application/json", Type = typeof(StateType))]
		[SwaggerOperation(Tags = new[] { "StateTypes" }, OperationId = "StateTypes_Get")]
		[ProducesResponseType(404)]
		public async Task<IActionResult> Get(string id)
		{
			_logger.LogInformation("StateTypesController: GET api/statetypes/id");

			// A null or empty id returns a bare 400 without reading the user context or calling
			// the provider.
			if (string.IsNullOrEmpty(id))
			{
				return BadRequest();
			}

			UserContext user = _httpContextAccessor.GetUserContext();

			StateType stateType = await _provider.GetAsync(id, user);

			// The provider signals a missing state type with null, which becomes 404. Any non-null
			// result is returned with 200.
			if (stateType == null)
			{
				return NotFound();
			}

			return Ok(stateType);
		}
	}
}
