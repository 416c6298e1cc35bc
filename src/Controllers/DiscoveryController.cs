/*
 * Serves GET api/Discovery by asking IDiscoveryService for a DiscoveryDocument and returning it as
 * JSON, or 404 when the service returns null.
 */
using Ixdalin.MapView.Api.Application.Services;
using Ixdalin.MapView.Api.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;

namespace Ixdalin.MapView.Api.Controllers
{
    /// <summary>
    /// No Authorize policy is declared on this controller, and the document is fetched without any
    /// user context.
    /// </summary>
    [ApiVersion("1.0")]
    [Route("api/[controller]")]
    [ApiController]
    public class DiscoveryController : ControllerBase
    {
        private readonly ILogger<DiscoveryController> _logger;
        private readonly IDiscoveryService _discoveryService;

        public DiscoveryController(ILogger<DiscoveryController> logger,
            IDiscoveryService discoveryService) // constructor injection
        {
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
            _discoveryService = discoveryService ?? throw new System.ArgumentNullException(nameof(discoveryService));
        }

        /// <summary>
        /// It retrieves discovery document
        /// </summary>
        [HttpGet]
        [Produces("application/json", Type = typeof(DiscoveryDocument))]
        [SwaggerOperation(Tags = new[] { "Discovery" }, OperationId = "Discovery_Get")]
        [ProducesResponseType(404)]
        public IActionResult Get()
        {
            // This is logged on every call before the service is asked, including calls that end
            // in 404.
            _logger.LogInformation("DiscoveryController: GET api/discovery");

            DiscoveryDocument discoveryDocument = _discoveryService.GetDiscoveryDocument();
            // A null document maps to 404 with no body, and any other value is returned with 200.
            return discoveryDocument == null ? NotFound() : Ok(discoveryDocument);
        }
    }
}
