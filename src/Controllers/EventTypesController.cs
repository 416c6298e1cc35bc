/*
 * Serves GET api/EventTypes/EventTypes. A bound EventTypeQuery and the caller's UserContext are
 * passed to IPagedEventTypesProvider, whose EventTypeQueryResponse is returned with 200. The
 * request's cancellation token flows through to the provider, and a null query is turned away
 * before any provider call.
 */
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.Ace.Authorization.Client.Extensions;
using Ixdalin.MapView.Api.Application.Services.EventTypes;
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
    /// <summary>
    /// Every action requires the CanUseMapViewer policy, and MessageBrokerExceptionFilter is
    /// attached to the whole controller.
    /// </summary>
    [ApiVersion("1.0")]
    [Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
    [Route("api/[controller]")]
    [ApiController]
    [MessageBrokerExceptionFilter]
    public class EventTypesController : ControllerBase
    {
        private readonly ILogger<EventTypesController> _logger;
        private readonly IPagedEventTypesProvider _provider;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public EventTypesController(ILogger<EventTypesController> logger,
            IPagedEventTypesProvider provider, IHttpContextAccessor httpContextAccessor) // constructor injection
        {
            // Each injected service is checked once here, so a null dependency fails when the
            // controller is built rather than in the middle of a request.
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
            _provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
            _httpContextAccessor = httpContextAccessor ?? throw new System.ArgumentNullException(nameof(httpContextAccessor));
        }

        /// <summary>
        /// It retrieves event types
        /// </summary>
        /// <param name="query">event type query</param>
        /// <returns>Returns found event types</returns>
        [HttpGet("EventTypes")]
        [Produces("application/json", Type = typeof(EventTypeQueryResponse))]
        [SwaggerOperation(Tags = new[] { "EventTypes" }, OperationId = "EventTypes_Query")]
        public async Task<IActionResult> Query([FromQuery] EventTypeQuery query, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("EventTypesController: GET api/devices");
            // A null query returns 400 before the user context is read or the provider is called.
            if (query == null)
            {
                return BadRequest();
            }

            UserContext userContext = _httpContextAccessor.GetUserContext();
            // The cancellation token lets an aborted request stop the provider call.
            EventTypeQueryResponse eventTypeQueryResponse = await _provider.QueryAsync(query, userContext, cancellationToken);
            // The provider's response object is returned as is, and this action adds no wrapping
            // or paging of its own.
            return Ok(eventTypeQueryResponse);
        }
    }
}
