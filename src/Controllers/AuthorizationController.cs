/*
 * Exposes GET api/Authorization/Claims and GET api/Authorization/Divisions to users who pass the
 * map viewer policy. Each action awaits a single argument-free call on the authorization provider
 * and wraps the returned sequence, made into a list, in its own response type. Neither action
 * takes a query or reads a user context itself.
 */
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Application.Services.Policies;
using Ixdalin.MapView.Api.Authorization;
using Ixdalin.MapView.Api.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Ixdalin.MapView.Api.Controllers
{
    /// <summary>
    /// The claims and the granted divisions of the calling user.
    /// </summary>
    [ApiVersion("1.0")]
    [Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
    [Route("api/[controller]")]
    [ApiController]
    public class AuthorizationController : ControllerBase
    {
        private readonly IAuthorizationProvider _provider;

        public AuthorizationController(IAuthorizationProvider provider)
        {
            _provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
        }

        [HttpGet("Claims")]
        [Produces("application/json", Type = typeof(AuthorizationQueryResponse))]
        [SwaggerOperation(Tags = new[] { "Authorization" }, OperationId = "Authorization_Claims")]
        public async Task<IActionResult> GetClaims()
        {
            // The provider is given nothing to say whose claims to return.
            var claims = await _provider.GetAllUserClaims();
            return Ok(new AuthorizationQueryResponse { Results = claims.ToList() });
        }

        [HttpGet("Divisions")]
        [Produces("application/json", Type = typeof(DivisionQueryResponse))]
        [SwaggerOperation(Tags = new[] { "Authorization" }, OperationId = "Authorization_Divisions")]
        public async Task<IActionResult> GetDivisions()
        {
            // ToList enumerates the provider's divisions once, before serialization.
            var divisions = await _provider.GetAllUserDivisions();
            return Ok(new DivisionQueryResponse { Results = divisions.ToList() });
        }
    }
}
