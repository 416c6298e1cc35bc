/*
 * Accepts a state query in the JSON body of a POST to api/states/query and returns the provider's
 * results with 200. The caller's user context is read from the current request and passed along
 * with the query, so the provider receives both together.
 */
using System.Threading.Tasks;
using Ixdalin.Ace.Authorization.Client.Extensions;
using Ixdalin.MapView.Api.Application.Services.States;
using Ixdalin.MapView.Api.Authorization;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Integration.Attributes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;

namespace Ixdalin.MapView.Api.Controllers
{
	[ApiVersion("1.0")]
	[Route("api/[controller]")]
	[Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
	[ApiController]
	[MessageBrokerExceptionFilter]
	public class StatesController : ControllerBase
	{
		private readonly ILogger<StatesController> _logger;
		private readonly IStatesProvider _provider;
		private readonly IHttpContextAccessor _httpContextAccessor;

		public StatesController(ILogger<StatesController> logger, IStatesProvider provider, IHttpContextAccessor httpContextAccessor)
		{
			_logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
			_provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
			_httpContextAccessor = httpContextAccessor ?? throw new System.ArgumentNullException(nameof(httpContextAccessor));
		}

		/// <summary>
		/// The query is bound from the JSON body, so this lookup is reached with a POST to the
		/// query sub-path rather than a GET.
		/// </summary>
		[HttpPost("query")]
		[Produces("application/json", Type = typeof(StateQueryResponse))]
		[SwaggerOperation(Tags = new[] { "States" }, OperationId = "States_Query")]
		public async Task<IActionResult> Query([FromBody]StateQuery query)
		{
			_logger.LogInformation("StatesController: GET");

			UserContext user = _httpContextAccessor.GetUserContext();

			var results = await _provider.GetStatesAsync(query, user);

			return Ok(results);
		}
	}
}
