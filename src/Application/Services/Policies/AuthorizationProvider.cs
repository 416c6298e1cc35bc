/*
 * Answers claim and division queries for the current request from the caller identity that
 * IHttpContextAccessor exposes. Claims are copied into CustomClaim models. Granted divisions come
 * from the GetUserContext extension and become Division models. Both methods work synchronously
 * and wrap the result in a completed task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Ace.Authorization.Client.Extensions;
using Ixdalin.MapView.Api.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Ixdalin.MapView.Api.Application.Services.Policies
{
    /// <inheritdoc />
    internal class AuthorizationProvider : IAuthorizationProvider
    {
        private readonly ILogger<AuthorizationProvider> _logger;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public AuthorizationProvider(ILogger<AuthorizationProvider> logger, IHttpContextAccessor httpContextAccessor)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
        }

        public Task<IEnumerable<CustomClaim>> GetAllUserClaims()
        {
            _logger.LogDebug("Received request for claims");

            var context = _httpContextAccessor.HttpContext;

            // ToList copies the claims at call time, so enumerating the result later does not
            // touch the request's principal again.
            var userClaims = context.User.Claims.Select(x => new CustomClaim
            {
                Type = x.Type,
                Value = x.Value
            }).ToList();

            return Task.FromResult(userClaims.AsEnumerable());
        }

        public Task<IEnumerable<Division>> GetAllUserDivisions()
        {
            _logger.LogDebug("Received request for divisions");

            var userContext = _httpContextAccessor.GetUserContext();

            // Each entry's Key becomes DivisionId and its Value becomes Name.
            var divisions = userContext.GrantedDivisions.Select(x => new Division
            {
                DivisionId = x.Key,
                Name = x.Value
            }).ToList();

            return Task.FromResult(divisions.AsEnumerable());
        }
    }
}
