/*
 * Serves GET api/AreaTypes/AreaTypes (the controller name fills "[controller]" in the route, and
 * the action adds its own "AreaTypes") to users who pass the map viewer policy. It reads the
 * caller's user context from the current HTTP context, passes it with the query's optional domain
 * id to the area types provider, and wraps whatever the provider returns in an
 * AreaTypeQueryResponse.
 */
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Ace.Authorization.Client.Extensions;
using Ixdalin.MapView.Api.Application.Services.AreaTypes;
using Ixdalin.MapView.Api.Authorization;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Integration.Attributes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Ixdalin.MapView.Api.Controllers
{
    /// <summary>
    /// Area types of one domain, or of every domain granted to the user when none is given.
    /// </summary>
    [ApiVersion("1.0")]
    [Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
    [Route("api/[controller]")]
    [ApiController]
    [MessageBrokerExceptionFilter]
    public class AreaTypesController : ControllerBase
    {
        private readonly IAreaTypesProvider _provider;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public AreaTypesController(IAreaTypesProvider provider, IHttpContextAccessor httpContextAccessor)
        {
            // Each dependency is checked here, so a missing registration fails when the controller
            // is built rather than on the first request.
            _provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
            _httpContextAccessor = httpContextAccessor ?? throw new System.ArgumentNullException(nameof(httpContextAccessor));
        }

        /// <summary>
        /// It retrieves area types
        /// </summary>
        /// <param name="query">area type query</param>
        /// <returns>Returns found area types</returns>
        [HttpGet("AreaTypes")]
        [Produces("application/json", Type = typeof(AreaTypeQueryResponse))]
        [SwaggerOperation(Tags = new[] { "AreaTypes" }, OperationId = "AreaTypes_Query")]
        public async Task<IActionResult> Query([FromQuery] AreaTypeQuery query)
        {
            UserContext userContext = _httpContextAccessor.GetUserContext();
            // The null-conditional turns a missing query object into a null domain id, so the
            // provider receives null both when no query was bound and when DomainId was left out.
            var areaTypes = await _provider.GetAreaTypesAsync(query?.DomainId, userContext);
            // ToList enumerates the provider's sequence here, so the response carries a filled
            // list rather than a deferred query.
            return Ok(new AreaTypeQueryResponse { Results = areaTypes.ToList() });
        }
    }
}
