/*
 * Returns version information from the injected version store, wrapped in a VersionQueryResponse
 * whose Results hold whatever GetAllAsync yields. Unlike the other controllers, this class carries
 * no authorization policy or exception filter attribute, and it reads no user context.
 */
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Application.Services.Versions;
using Ixdalin.MapView.Api.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;

namespace Ixdalin.MapView.Api.Controllers
{
	[ApiVersion("1.0")]
	[Route("api/[controller]")]
	[ApiController]
	public class VersionController : ControllerBase
	{
		private readonly ILogger<VersionController> _logger;
		private readonly IVersionStore _versionStore;

		public VersionController(ILogger<VersionController> logger,
			IVersionStore versionStore)
		{
			_logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
			_versionStore = versionStore ?? throw new System.ArgumentNullException(nameof(versionStore));
		}

		[HttpGet]
		[Produces("application/json", Type = typeof(VersionQueryResponse))]
		[SwaggerOperation(Tags = new[] { "Version" }, OperationId = "Version_Get")]
		[ProducesResponseType(404)]
		public async Task<IActionResult> Get()
		{
			_logger.LogInformation($"VersionController: GET api/version");

			var versionInfo = await _versionStore.GetAllAsync();
			// Answers 200 with the wrapped store data; the action itself returns no other status.
			return Ok(new VersionQueryResponse { Results = versionInfo });
		}
	}
}
