/*
 * Serves GET api/DeviceTypes/DeviceTypes. The query string binds to a DeviceTypeQuery, and the
 * caller's UserContext is read through the injected IHttpContextAccessor. Both go to
 * IDeviceTypesProvider, and its result is wrapped in a DeviceTypeQueryResponse.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Ace.Authorization.Client.Extensions;
using Ixdalin.MapView.Api.Application.Services.DeviceTypes;
using Ixdalin.MapView.Api.Authorization;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Integration.Attributes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using DeviceType = Ixdalin.MapView.Api.Models.DeviceType;

namespace Ixdalin.MapView.Api.Controllers
{
    [ApiVersion("1.0")]
    [Authorize(Policy = MapViewApiPolicies.CanUseMapViewer)]
    [Route("api/[controller]")]
    [ApiController]
    [MessageBrokerExceptionFilter]
    public class DeviceTypesController : ControllerBase
    {
        private readonly IDeviceTypesProvider _provider;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public DeviceTypesController(IDeviceTypesProvider provider,
            IHttpContextAccessor httpContextAccessor) // constructor injection
        {
            // Null dependencies fail at construction, so the action never has to guard them.
            _provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
            _httpContextAccessor = httpContextAccessor ?? throw new System.ArgumentNullException(nameof(httpContextAccessor));
        }

        /// <summary>
        /// It retrieves device types
        /// </summary>
        /// <param name="query">device type query</param>
        /// <returns>Returns found device types</returns>
        [HttpGet("DeviceTypes")]
        [Produces("application/json", Type = typeof(DeviceTypeQueryResponse))]
        [SwaggerOperation(Tags = new[] { "DeviceTypes" }, OperationId = "DeviceTypes_Query")]
        public async Task<IActionResult> Query([FromQuery] DeviceTypeQuery query)
        {
            UserContext userContext = _httpContextAccessor.GetUserContext();
            // The query is forwarded without a null check, together with the caller's context.
            IEnumerable<DeviceType> deviceTypes = await _provider.GetDeviceTypesAsync(query, userContext);
            // ToList enumerates the provider's sequence once here, so any deferred work runs
            // inside the action. A null sequence would throw rather than yield an empty list.
            return Ok(new DeviceTypeQueryResponse { Results = deviceTypes.ToList() });
        }
    }
}
