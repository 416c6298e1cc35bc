using System.Linq;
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
using SceneImageInfo = Ixdalin.MapView.Api.Models.SceneImageInfo;

namespace Ixdalin.MapView.Api.Controllers
{
    [ApiVersion("1.0")]
    [Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
    [Route("api/[controller]")]
    [ApiController]
    [MessageBrokerExceptionFilter]
    public class SceneImagesController : ControllerBase
    {
        /// <summary>
        /// The logger is typed for SceneNodesController, so entries from this controller appear
        /// under that category.
        /// </summary>
        private readonly ILogger<SceneNodesController> _logger;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ISceneImageService _sceneImageService;

        public SceneImagesController(ILogger<SceneNodesController> logger,
            IHttpContextAccessor httpContextAccessor,
            ISceneImageService sceneImageService) // constructor injection
        {
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
            _httpContextAccessor = httpContextAccessor ?? throw new System.ArgumentNullException(nameof(httpContextAccessor));
            _sceneImageService = sceneImageService ?? throw new System.ArgumentNullException(nameof(sceneImageService));
        }

        /// <summary>
        /// This method queries for a <see cref="SceneImageInfo"/>s collection by a <see cref="SceneImageQuery"/> passed.
        /// </summary>
        /// <param name="query">The <see cref="SceneImageQuery"/> used to retrieve the <see cref="SceneImageInfo"/>s</param>
        /// <returns>Returns 200 (OK) and <see cref="SceneImageInfo"/> that match query</returns>
        [HttpGet]
        [Produces("application/json", Type = typeof(SceneImageQueryResponse))]
        [SwaggerOperation(Tags = new[] { "SceneImages" }, OperationId = "SceneImages_Query")]
        public async Task<IActionResult> Query([FromQuery] SceneImageQuery query)
        {
            _logger.LogInformation("SceneImagesController: GET api/sceneImages");
            UserContext userContext = _httpContextAccessor.GetUserContext();
            // ConfigureAwait(false) resumes without the captured context. Nothing after the await
            // depends on it.
            SceneImageQueryResponse collection = await _sceneImageService.QuerySceneImagesAsync(query, userContext).ConfigureAwait(false);
            return Ok(collection);
        }

        /// <summary>
        /// This method gets a <see cref="SceneImageInfo"/> based on the scene id passed
        /// </summary>
        /// <param name="id">The id of the <see cref="SceneImageInfo"/> to be retrieved.</param>
        /// <returns>Returns 200 (OK) and the <see cref="SceneImageInfo"/> or 404 (NotFound) if not found</returns>
        [HttpGet("{id}")]
        [Produces("application/json", Type = typeof(SceneImageInfo))]
        [SwaggerOperation(Tags = new[] { "SceneImages" }, OperationId = "SceneImages_Get")]
        public async Task<IActionResult> Get(int id)
        {
            _logger.LogInformation("SceneImagesController: GET api/sceneImages/{id}");
            // There is no lookup by key, so the scene id is turned into a query and the first
            // match is returned. If several images share a scene, only the first is used.
            SceneImageQuery sceneImageQuery = new SceneImageQuery { SceneId = id };
            UserContext userContext = _httpContextAccessor.GetUserContext();
            SceneImageQueryResponse result = await _sceneImageService.QuerySceneImagesAsync(sceneImageQuery, userContext).ConfigureAwait(false);
            SceneImageInfo sceneImageInfo = result.SceneImages.FirstOrDefault();
            // The 404 body carries the requested id so the caller can see which scene had no link.
            return sceneImageInfo == null ? NotFound(id) : Ok(sceneImageInfo);
        }

        /// <summary>
        /// This method creates the cross reference (<see cref="SceneImageInfo"/>) between the scene and the image passed as parameter
        /// If the cross reference already exists it updates the Modified On property, returning 201 (Created).
        /// </summary>
        /// <param name="sceneImageInfo">The <see cref="SceneImageInfo"/> that will be cross referenced.</param>
        /// <param name="clientId">Header containing the identifier of the client calling.</param>
        /// <returns>Returns 201 (Created), 404 (NotFound) or 422 (Unprocessable entity) in case the validation fails</returns>
        [HttpPost]
        [Consumes("application/json")]
        [Produces("application/json", Type = typeof(SceneImageInfo))]
        [SwaggerOperation(Tags = new[] { "SceneImages" }, OperationId = "SceneImages_Create")]
        [SwaggerResponse(201, Type = typeof(SceneImageInfo))]
        public async Task<IActionResult> Create([FromBody][Required] SceneImageInfo sceneImageInfo,
            [FromHeader(Name = Constants.ClientIdentifierKey)][Required] string clientId)
        {
            _logger.LogInformation("SceneImagesController: POST api/scenes");
            // The header is marked Required, but an empty value can still bind, so it is checked
            // explicitly before the service is called.
            if (string.IsNullOrEmpty(clientId))
            {
                return BadRequest("Client identifier is missing");
            }

            UserContext userContext = _httpContextAccessor.GetUserContext();
            OperationResult<SceneImageInfo> operationResult = await _sceneImageService.CreateAsync(sceneImageInfo, clientId, userContext).ConfigureAwait(false);

            if (!operationResult.IsSuccess)
            {
                // The service may set the exact HTTP status, such as 404 or 422. Without one, the
                // failure is reported as 400.
                return operationResult.ErrorCode.HasValue
                    ? StatusCode(operationResult.ErrorCode.Value, operationResult.ErrorMessage)
                    : BadRequest(operationResult.ErrorMessage);
            }

            // The Location header points to Get by scene id, which is the same key Get uses to
            // look the link up.
            return CreatedAtAction("Get", new { id = operationResult.Entity.SceneId }, operationResult.Entity);
        }

        /// <summary>
        /// Updates an existing <see cref="SceneImageInfo"/> entity.
        /// </summary>
        /// <param name="id">The Id of the Entity to be updated</param>
        /// <param name="sceneImageInfo">The <see cref="SceneImageInfo"/> that will be updated.</param>
        /// <param name="clientId">Header containing the identifier of the client calling.</param>
        /// <returns>If the <see cref="SceneImageInfo"/> is valid returns 200 (OK) otherwise returns 400 (BadRequest)</returns>
        [HttpPut("{id}")]
        [Consumes("application/json")]
        [SwaggerOperation(Tags = new[] { "SceneImages" }, OperationId = "SceneImages_Update")]
        [ProducesResponseType(typeof(SceneImageInfo), 200)]
        public async Task<IActionResult> Update(int id,
            [FromBody][Required] SceneImageInfo sceneImageInfo,
            [FromHeader(Name = Constants.ClientIdentifierKey)][Required] string clientId)
        {
            _logger.LogInformation("SceneImagesController: PUT api/sceneImages/{id}");

            // The route id must match the body's SceneId. This stops one scene's link being
            // written through another scene's URL.
            if (id != sceneImageInfo.SceneId)
            {
                return BadRequest(id);
            }

            // An empty client identifier is rejected here, even though the header is marked
            // Required, and before any service call.
            if (string.IsNullOrEmpty(clientId))
            {
                return BadRequest("Client identifier is missing");
            }

            UserContext userContext = _httpContextAccessor.GetUserContext();
            OperationResult<SceneImageInfo> operationResult = await _sceneImageService.UpdateAsync(sceneImageInfo, clientId, userContext).ConfigureAwait(false);

            if (!operationResult.IsSuccess)
            {
                // Failures are mapped the same way as in Create: the service's status code when it
                // gives one, otherwise 400.
                return operationResult.ErrorCode.HasValue
                    ? StatusCode(operationResult.ErrorCode.Value, operationResult.ErrorMessage)
                    : BadRequest(operationResult.ErrorMessage);
            }

            return Ok(operationResult.Entity);
        }
    }
}
