/*
 * Serves threat levels read-only: a query that returns the provider's response, and a lookup by
 * string id. Each action reads the caller from the current HTTP context and passes it, with the
 * request, to the injected provider.
 */
using System.Threading.Tasks;
using Ixdalin.Ace.Authorization.Client.Extensions;
using Ixdalin.MapView.Api.Application.Services.ThreatLevels;
using Ixdalin.MapView.Api.Authorization;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Integration.Attributes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;
using ThreatLevel = Ixdalin.MapView.Api.Models.ThreatLevel;

namespace Ixdalin.MapView.Api.Controllers
{
	[ApiVersion("1.0")]
	[Route("api/[controller]")]
	[Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
	[ApiController]
	[MessageBrokerExceptionFilter]
	public class ThreatLevelsController : ControllerBase
	{
		private readonly ILogger<ThreatLevelsController> _logger;
		private readonly IThreatLevelsProvider _provider;
		private readonly IHttpContextAccessor _httpContextAccessor;

		/// <summary>
		/// The provider arrives under the parameter name threatLevelService, so a null argument
		/// raises ArgumentNullException naming that parameter, not the field.
		/// </summary>
		public ThreatLevelsController(ILogger<ThreatLevelsController> logger, IThreatLevelsProvider threatLevelService, IHttpContextAccessor httpContextAccessor)
		{
			_logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
			_provider = threatLevelService ?? throw new System.ArgumentNullException(nameof(threatLevelService));
			_httpContextAccessor = httpContextAccessor ?? throw new System.ArgumentNullException(nameof(httpContextAccessor));
		}

		[HttpGet]
		[Produces("application/json", Type = typeof(ThreatLevelQueryResponse))]
		[SwaggerOperation(Tags = new[] { "ThreatLevels" }, OperationId = "ThreatLevels_Query")]
		public async Task<IActionResult> Query([FromQuery]ThreatLevelQuery query)
		{
			_logger.LogInformation("ThreatLevelsController: GET api/threatlevels");

			UserContext user = _httpContextAccessor.GetUserContext();

			// Results go back with 200 whatever they contain, including an empty set.
			var results = await _provider.GetThreatLevelsAsync(query, user);

			return Ok(results);
		}

		/// <summary>
		/// Returns a threat level
		/// </summary>
		/// <param name="id">The ThreatLevel Id</param>
		/// <returns>A ThreatLevel object</returns>
		[HttpGet("{id}")]
		[Produces("application/json", Type = typeof(ThreatLevel))]
		[SwaggerOperation(Tags = new[] { "ThreatLevels" }, OperationId = "ThreatLevels_Get")]
		[ProducesResponseType(404)]
		public async Task<IActionResult> Get(string id)
		{
			_logger.LogInformation("ThreatLevelsController: GET api/threatlevels/id");

			UserContext user = _httpContextAccessor.GetUserContext();

			// The id goes to the provider as given. The provider's null answer is the only
			// not-found signal: null becomes 404, and anything else becomes 200 with the threat
			// level.
			ThreatLevel threatLevel = await _provider.GetAsync(id, user);

			if (threatLevel == null)
			{
				return NotFound();
			}

			return Ok(threatLevel);
		}
	}
}
