/*
 * Builds an AmsUser from the current request's principal. GetUser reads the principal from the
 * HTTP context. When one is present, it extracts the user id, the granted division ids and the
 * policy names mapped from known claim types, then passes them with the principal to the AmsUser
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Ixdalin.MapView.Api.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Ixdalin.MapView.Api.Application.Services.Sessions
{
    internal class UserService : IUserService
    {
        private readonly ILogger<UserService> _logger;
        private readonly IHttpContextAccessor _contextAccessor;

        /// <summary>
        /// A claim whose type is a key here grants the mapped policy; GetPolicies ignores all other
        /// claim types.
        /// </summary>
        private static readonly Dictionary<string, string> _claimToPolicyDictionary =
            new Dictionary<string, string>
            {
                {
                    "http://boschsecurity.com/claims/viewonlineswipe", MapViewApiPolicies.ViewOnlineSwipe
                }
            };

        public UserService(ILogger<UserService> logger, IHttpContextAccessor contextAccessor)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _contextAccessor = contextAccessor ?? throw new ArgumentNullException(nameof(contextAccessor));
        }

        public AmsUser GetUser()
        {
            var principal = _contextAccessor.HttpContext?.User;

            // With no HttpContext or no User there is no principal, so null is returned and
            // callers must handle it.
            if (principal == null)
            {
                _logger.LogWarning("Failed to resolve user in the current scope.");
                return null;
            }

            var userId = GetUserId(principal);
            var grantedDivisions = GetDivisionIds(principal);
            var policies = GetPolicies(principal);

            return new AmsUser(userId, grantedDivisions, policies, principal);
        }

        private static IEnumerable<string> GetDivisionIds(ClaimsPrincipal principal)
        {
            // Only the text before the first comma is kept, so a value "12,Lobby" yields "12"; a
            // value without a comma is kept whole.
            return principal.Claims.Where(x => x.Type == "http://boschsecurity.com/claims/granteddivision")
                .Select(x => x.Value.Split(',').First())
                .ToList();
        }

        private static IEnumerable<string> GetPolicies(ClaimsPrincipal principal)
        {
            // Duplicates are not removed, so two matching claims yield the same policy twice.
            return principal.Claims.Where(x => _claimToPolicyDictionary.Keys.Contains(x.Type))
                .Select(x => _claimToPolicyDictionary[x.Type])
                .ToList();
        }

        private static string GetUserId(ClaimsPrincipal principal)
        {
            // Returns null when no user-id claim exists, and AmsUser accepts that null.
            return principal.Claims.FirstOrDefault(x => x.Type == "http://boschsecurity.com/claims/userid")?.Value;
        }
    }
}
