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
using System.ComponentModel.DataAnnotations;
using SceneNodeInfo = Ixdalin.MapView.Api.Models.SceneNodeInfo;

namespace Ixdalin.MapView.Api.Controllers
{
    [ApiVersion("1.0")]
    [Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
    [Route("api/[controller]")]
    [ApiController]
    [MessageBrokerExceptionFilter]
    public class SceneNodesController : ControllerBase
    {
        /// <summary>
        /// The field is the non-generic ILogger, but the constructor only accepts the typed logger,
        /// so the category is still SceneNodesController.
        /// </summary>
        private readonly ILogger _logger;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ISceneNodeService _sceneNodeService;

        public SceneNodesController(ILogger<SceneNodesController> logger,
            IHttpContextAccessor httpContextAccessor,
            ISceneNodeService sceneNodeService) // constructor injection
        {
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
            _httpContextAccessor = httpContextAccessor ?? throw new System.ArgumentNullException(nameof(httpContextAccessor));
            _sceneNodeService = sceneNodeService ?? throw new System.ArgumentNullException(nameof(sceneNodeService));
        }

        /// <summary>
        /// This method queries for a <see cref="SceneNodeInfo"/>s collection by a <see cref="SceneNodeQuery"/> passed.
        /// </summary>
        /// <param name="query">The <see cref="SceneNodeQuery"/> used to retrieve the <see cref="SceneNodeInfo"/>s</param>
        /// <returns>Returns 200 (OK) and <see cref="SceneNodeInfo"/> that match query</returns>
        [HttpGet]
        [Produces("application/json", Type = typeof(SceneNodeQueryResponse))]
        [SwaggerOperation(Tags = new[] { "SceneNodes" }, OperationId = "SceneNodes_Query")]
        public async Task<IActionResult> Query([FromQuery] SceneNodeQuery query)
        {
            _logger.LogInformation("SceneNodesController: GET api/sceneNodes");
            UserContext userContext = _httpContextAccessor.GetUserContext();
            SceneNodeQueryResponse collection = await _sceneNodeService.QueryAsync(query, userContext).ConfigureAwait(false);
            return Ok(collection);
        }

        /// <summary>
        /// This method gets a <see cref="SceneNodeInfo"/> based on the id passed
        /// </summary>
        /// <param name="id">The id of the <see cref="SceneNodeInfo"/> to be retrieved.</param>
        /// <returns>Returns 200 (OK) and the <see cref="SceneNodeInfo"/> or 404 (NotFound) if not found</returns>
        [HttpGet("{id}")]
        [Produces("application/json", Type = typeof(SceneNodeInfo))]
        [SwaggerOperation(Tags = new[] { "SceneNodes" }, OperationId = "SceneNodes_Get")]
        public async Task<IActionResult> Get(int id)
        {
            _logger.LogInformation("SceneNodesController: GET api/sceneNodes/{id}");
            UserContext userContext = _httpContextAccessor.GetUserContext();
            // A failed lookup and a missing node are separate cases. The first uses the service's
            // status, the second gives 404 with the id.
            OperationResult<SceneNodeInfo> operationResult = await _sceneNodeService.GetByIdAsync(id, userContext).ConfigureAwait(false);

            if (!operationResult.IsSuccess)
            {
                return operationResult.ErrorCode.HasValue
                    ? StatusCode(operationResult.ErrorCode.Value, operationResult.ErrorMessage)
                    : BadRequest(operationResult.ErrorMessage);
            }

            return operationResult.Entity == null ? NotFound(id) : Ok(operationResult.Entity);
        }

        /// <summary>
        /// This method creates the <see cref="SceneNodeInfo"/> sent through parameter. If the entity is duplicated returns 201 (created)
        /// and the entity as it was before.
        /// </summary>
        /// <param name="sceneNodeInfo">The <see cref="SceneNodeInfo"/> that will be created.</param>
        /// <param name="clientId">Header containing the identifier of the client calling.</param>
        /// <returns>Returns 201 (Created), 404 (NotFound) or 422 (Unprocessable entity) in case the validation fails</returns>
        [HttpPost]
        [Consumes("application/json")]
        [Produces("application/json", Type = typeof(SceneNodeInfo))]
        [SwaggerOperation(Tags = new[] { "SceneNodes" }, OperationId = "SceneNodes_Create")]
        [SwaggerResponse(201, Type = typeof(SceneNodeInfo))]
        public async Task<IActionResult> Create([FromBody][Required] SceneNodeInfo sceneNodeInfo,
            [FromHeader(Name = Constants.ClientIdentifierKey)][Required] string clientId)
        {
            _logger.LogInformation("SceneNodesController: POST api/sceneNodes");
            // The header is marked Required, but an empty value can still bind, so it is rejected
            // explicitly with 400.
            if (string.IsNullOrEmpty(clientId))
            {
                return BadRequest("Client identifier is missing");
            }

            UserContext userContext = _httpContextAccessor.GetUserContext();
            // Per the summary, a duplicate node still succeeds and returns the entity as it was
            // before, so the 201 below also covers duplicates.
            OperationResult<SceneNodeInfo> operationResult = await _sceneNodeService.CreateAsync(sceneNodeInfo, clientId, userContext).ConfigureAwait(false);

            if (!operationResult.IsSuccess)
            {
                return operationResult.ErrorCode.HasValue
                    ? StatusCode(operationResult.ErrorCode.Value, operationResult.ErrorMessage)
                    : BadRequest(operationResult.ErrorMessage);
            }

            // The Location header uses the entity's Id as returned by the service, not anything in
            // the request body.
            return CreatedAtAction("Get", new { id = operationResult.Entity.Id }, operationResult.Entity);
        }

        /// <summary>
        /// Updates an existing <see cref="SceneNodeInfo"/> entity.
        /// </summary>
        /// <param name="id">The Id of the Entity to be updated</param>
        /// <param name="sceneNodeInfo">The <see cref="SceneNodeInfo"/> that will be updated.</param>
        /// <param name="clientId">Header containing the identifier of the client calling.</param>
        /// <returns>If the <see cref="SceneNodeInfo"/> is valid returns 200 (OK) otherwise returns 400 (BadRequest)</returns>
        [HttpPut("{id}")]
        [Consumes("application/json")]
        [SwaggerOperation(Tags = new[] { "SceneNodes" }, OperationId = "SceneNodes_Update")]
        [ProducesResponseType(typeof(SceneNodeInfo), 200)]
        public async Task<IActionResult> Update(int id,
            [FromBody][Required] SceneNodeInfo sceneNodeInfo,
            [FromHeader(Name = Constants.ClientIdentifierKey)][Required] string clientId)
        {
            _logger.LogInformation("SceneNodesController: PUT api/sceneNodes/{id}");

            // The route id must equal the body's Id. This stops a body for one node from
            // overwriting another node through the URL.
            if (id != sceneNodeInfo.Id)
            {
                return BadRequest(id);
            }

            // The client identifier check runs after the id match, so a mismatched id gets 400
            // even when the header is also missing.
            if (string.IsNullOrEmpty(clientId))
            {
                return BadRequest("Client identifier is missing");
            }

            UserContext userContext = _httpContextAccessor.GetUserContext();
            OperationResult<SceneNodeInfo> operationResult = await _sceneNodeService.UpdateAsync(sceneNodeInfo, clientId, userContext).ConfigureAwait(false);

            if (!operationResult.IsSuccess)
            {
                // The service's status code is used when it sets one, otherwise the failure
                // becomes 400.
                return operationResult.ErrorCode.HasValue
                    ? StatusCode(operationResult.ErrorCode.Value, operationResult.ErrorMessage)
                    : BadRequest(operationResult.ErrorMessage);
            }

            return Ok(operationResult.Entity);
        }

        /// <summary>
        /// This method deletes the <see cref="SceneNodeInfo"/> based on the Id property passed.
        /// It is not needed to pass a whole <see cref="SceneNodeInfo"/> to delete the entity.
        /// </summary>
        /// <param name="id">The id of the <see cref="SceneNodeInfo"/> that will be deleted.</param>
        /// <param name="clientId">Header containing the identifier of the client calling.</param>
        /// <returns>Returns 204 (NoContent), 404 (NotFound) or 422 (Unprocessable entity) in case the validation fails</returns>
        [HttpDelete("{id}")]
        [Consumes("application/json")]
        [SwaggerOperation(Tags = new[] { "SceneNodes" }, OperationId = "SceneNodes_Delete")]
        [ProducesResponseType(204)]
        public async Task<IActionResult> Delete(int id,
            [FromHeader(Name = Constants.ClientIdentifierKey)][Required] string clientId)
        {
            _logger.LogInformation("SceneNodesController: DELETE api/sceneNodes/{id}");

            // Delete needs only the route id and the client header, with no body, yet the action
            // still declares a JSON Consumes.
            if (string.IsNullOrEmpty(clientId))
            {
                return BadRequest("Client identifier is missing");
            }

            UserContext userContext = _httpContextAccessor.GetUserContext();
            // This await has no ConfigureAwait(false), unlike the other service calls in this
            // controller.
            OperationResult<SceneNodeInfo> operationResult = await _sceneNodeService.DeleteAsync(id, clientId, userContext);
            if (!operationResult.IsSuccess)
            {
                return operationResult.ErrorCode.HasValue
                    ? StatusCode(operationResult.ErrorCode.Value, operationResult.ErrorMessage)
                    : BadRequest(operationResult.ErrorMessage);
            }

            // On success the deleted entity is not returned, only 204.
            return NoContent();
        }
    }
}
