/*
 * Exposes scene endpoints over HTTP: query, fetch by id, create, update, mark as home and delete,
 * all under the map viewer policy. Each action reads the calling user from the current HTTP
 * context through the GetUserContext extension. It passes that user, with the request data, to the
 * injected scene service, which does the work. Writing actions also require a client identifier
 * header and hand it on to the service. Every action except Query turns a failed OperationResult
 * into an HTTP response the same way: the result's ErrorCode when present, otherwise 400.
 */
using System;
using System.Threading.Tasks;
using Ixdalin.Ace.Authorization.Client.Extensions;
using Ixdalin.MapView.Api.Application.Services.Maps;
using Ixdalin.MapView.Api.Authorization;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Integration.Attributes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;
using SceneInfo = Ixdalin.MapView.Api.Models.SceneInfo;

namespace Ixdalin.MapView.Api.Controllers
{
	/// <summary>
	/// Routes resolve to api/scenes from the controller name. [ApiController] makes ASP.NET Core
	/// answer 400 on its own when model binding or validation fails, such as a missing required
	/// body, before any action body runs.
	/// </summary>
	[ApiVersion("1.0")]
	[Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
	[Route("api/[controller]")]
	[ApiController]
	[MessageBrokerExceptionFilter]
	public class ScenesController : ControllerBase
	{
		private readonly ILogger _logger;
		private readonly IHttpContextAccessor _httpContextAccessor;
		private readonly ISceneService _sceneService;

		public ScenesController(
			ILogger<ScenesController> logger,
			IHttpContextAccessor httpContextAccessor,
			ISceneService sceneService)
		{
			// Null dependencies fail construction at once, instead of surfacing later as a
			// NullReferenceException inside an action.
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
			_httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
			_sceneService = sceneService ?? throw new ArgumentNullException(nameof(sceneService));
		}

		[HttpGet]
		[Produces("application/json", Type = typeof(SceneQueryResponse))]
		[SwaggerOperation(Tags = new[] { "Scenes" }, OperationId = "Scenes_Query")]
		public async Task<IActionResult> Query([FromQuery] SceneQuery query)
		{
			_logger.LogInformation("ScenesController: GET api/scenes");

			// The user context is read per request, so each service call carries the caller whose
			// request is being served.
			UserContext user = _httpContextAccessor.GetUserContext();

			// The query response is returned unchanged with 200. No failure mapping happens here,
			// so any exception from the service is left to the pipeline and the class's exception
			// filter.
			SceneQueryResponse response = await _sceneService.QueryScenesAsync(query, user);

			return Ok(response);
		}

		/// <summary>
		/// Returns a Scene
		/// </summary>
		/// <param name="id">The Scene Id</param>
		/// <returns>A SceneInfo object</returns>
		[HttpGet("{id}")]
		[Produces("application/json", Type = typeof(SceneInfo))]
		[SwaggerOperation(Tags = new[] { "Scenes" }, OperationId = "Scenes_Get")]
		public async Task<IActionResult> Get(int id)
		{
			_logger.LogInformation("ScenesController: GET api/scenes/{id}");

			UserContext user = _httpContextAccessor.GetUserContext();

			OperationResult<SceneInfo> response = await _sceneService.GetByIdAsync(id, user);

			if (!response.IsSuccess)
			{
				// Maps the service failure to a status. For example, a result with ErrorCode 404
				// becomes a 404 whose body is ErrorMessage, and a result with no ErrorCode falls
				// back to 400. The same mapping is repeated in Create, Update, SetHomeScene and
				// Delete, so a change to it must be made in each.
				return response.ErrorCode.HasValue
					? StatusCode(response.ErrorCode.Value, response.ErrorMessage)
					: BadRequest(response.ErrorMessage);
			}

			// Only the entity is serialized, not the OperationResult wrapper.
			return Ok(response.Entity);
		}

		[HttpPost]
		[Consumes("application/json")]
		[Produces("application/json", Type = typeof(SceneInfo))]
		[SwaggerOperation(Tags = new[] { "Scenes" }, OperationId = "Scenes_Create")]
		[SwaggerResponse(201, Type = typeof(SceneInfo))]
		public async Task<IActionResult> Create([FromBody][System.ComponentModel.DataAnnotations.Required]SceneInfo sceneInfo, [FromHeader(Name = Constants.ClientIdentifierKey)][System.ComponentModel.DataAnnotations.Required]string clientId)
		{
			_logger.LogInformation("ScenesController: POST api/scenes");

			// Rejects an absent or empty client identifier header before the user is resolved or
			// the service is called.
			if (string.IsNullOrEmpty(clientId))
			{
				return BadRequest("Client identifier is missing");
			}

			UserContext user = _httpContextAccessor.GetUserContext();

			OperationResult<SceneInfo> response = await _sceneService.CreateSceneAsync(sceneInfo, clientId, user);

			if (!response.IsSuccess)
			{
				return response.ErrorCode.HasValue
					? StatusCode(response.ErrorCode.Value, response.ErrorMessage)
					: BadRequest(response.ErrorMessage);
			}

			// Answers 201 with a Location header built from the Get action's route and the new
			// entity's Id. For example, it points to api/scenes/42 when the service returns Id 42,
			// so the returned entity must carry its Id.
			return CreatedAtAction(nameof(Get), new { id = response.Entity.Id }, response.Entity);
		}

		/// <summary>
		/// Updates a scene
		/// </summary>
		/// <param name="id">The Scene Id</param>
		/// <param name="sceneInfo">The Scene object</param>
		/// <returns>The updated SceneInfo object</returns>
		[HttpPut("{id}")]
		[Consumes("application/json")]
		[Produces("application/json", Type = typeof(SceneInfo))]
		[SwaggerOperation(Tags = new[] { "Scenes" }, OperationId = "Scenes_Update")]
		[ProducesResponseType(typeof(SceneInfo), StatusCodes.Status200OK)]
		public async Task<IActionResult> Update(int id, [FromBody][System.ComponentModel.DataAnnotations.Required]SceneInfo sceneInfo, [FromHeader(Name = Constants.ClientIdentifierKey)][System.ComponentModel.DataAnnotations.Required]string clientId)
		{
			_logger.LogInformation("ScenesController: PUT api/scenes/{id}");

			if (string.IsNullOrEmpty(clientId))
			{
				return BadRequest("Client identifier is missing");
			}

			// The route id and the body's Id must agree. PUT api/scenes/5 with a body Id of 6 is
			// rejected with a 400 whose body is the route id 5, and the service is never called.
			if (id != sceneInfo.Id)
			{
				return BadRequest(id);
			}

			UserContext user = _httpContextAccessor.GetUserContext();

			// The whole sceneInfo is passed on; the route id is used only for the check above.
			OperationResult<SceneInfo> response = await _sceneService.UpdateSceneAsync(sceneInfo, clientId, user);

			if (!response.IsSuccess)
			{
				return response.ErrorCode.HasValue
					? StatusCode(response.ErrorCode.Value, response.ErrorMessage)
					: BadRequest(response.ErrorMessage);
			}

			return Ok(response.Entity);
		}

		/// <summary>
		/// Set a scene as home scene
		/// </summary>
		/// <param name="id">The Scene Id</param>
		/// <returns>No content</returns>
		[HttpPut("{id}/sethome")]
		[Consumes("application/json")]
		[SwaggerOperation(Tags = new[] { "Scenes" }, OperationId = "Scenes_SetHomeScene")]
		[ProducesResponseType(StatusCodes.Status204NoContent)]
		public async Task<IActionResult> SetHomeScene(int id, [FromHeader(Name = Constants.ClientIdentifierKey)][System.ComponentModel.DataAnnotations.Required]string clientId)
		{
			_logger.LogInformation("ScenesController: PUT api/scenes/{id}/sethome");

			if (string.IsNullOrEmpty(clientId))
			{
				return BadRequest("Client identifier is missing");
			}

			UserContext user = _httpContextAccessor.GetUserContext();

			// The service returns the scene, but the action drops it and answers 204 on success.
			OperationResult<SceneInfo> result = await _sceneService.SetHomeSceneAsync(id, clientId, user);

			if (!result.IsSuccess)
			{
				return result.ErrorCode.HasValue
					? StatusCode(result.ErrorCode.Value, result.ErrorMessage)
					: BadRequest(result.ErrorMessage);
			}

			return NoContent();
		}

		/// <summary>
		/// Deletes a scene
		/// </summary>
		/// <param name="id">The Scene Id</param>
		/// <param name="concurrencyToken">The Scene's concurrency token</param>
		/// <returns>No content</returns>
		[HttpDelete("{id}")]
		[Consumes("application/json")]
		[SwaggerOperation(Tags = new[] { "Scenes" }, OperationId = "Scenes_Delete")]
		[ProducesResponseType(StatusCodes.Status204NoContent)]
		public async Task<IActionResult> Delete(int id, [FromBody] byte[] concurrencyToken, [FromHeader(Name = Constants.ClientIdentifierKey)][System.ComponentModel.DataAnnotations.Required]string clientId)
		{
			_logger.LogInformation("ScenesController: DELETE api/scenes/{id}");

			if (string.IsNullOrEmpty(clientId))
			{
				return BadRequest("Client identifier is missing");
			}

			UserContext user = _httpContextAccessor.GetUserContext();

			// The concurrency token is bound from the JSON body, where standard JSON serializers
			// read a byte array from a base64 string. It is passed to the service unchanged,
			// alongside the id.
			OperationResult<SceneInfo> response = await _sceneService.DeleteSceneAsync(id, concurrencyToken, clientId, user);

			if (!response.IsSuccess)
			{
				return response.ErrorCode.HasValue
					? StatusCode(response.ErrorCode.Value, response.ErrorMessage)
					: BadRequest(response.ErrorMessage);
			}

			return NoContent();
		}
	}
}
