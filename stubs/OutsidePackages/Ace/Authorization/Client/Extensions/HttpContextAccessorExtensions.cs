// Stand-in for the unserved package Ixdalin.Ace.Authorization.Client (namespace .Extensions): only the members that src/ uses.
using System;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Microsoft.AspNetCore.Http;

namespace Ixdalin.Ace.Authorization.Client.Extensions
{
    public static class HttpContextAccessorExtensions
    {
        private const string NameClaimType = "name";
        private const string GrantedDivisionClaimType = "http://boschsecurity.com/claims/granteddivision";

        /// <summary>
        /// Builds the user context that requests to the backend services carry, from the user of
        /// the current request. Returns null outside a request.
        /// </summary>
        public static UserContext GetUserContext(this IHttpContextAccessor accessor)
        {
            if (accessor == null)
            {
                throw new ArgumentNullException(nameof(accessor));
            }

            var httpContext = accessor.HttpContext;
            if (httpContext == null)
            {
                return null;
            }

            var principal = httpContext.User;
            var claims = principal?.Claims.ToList() ?? new List<System.Security.Claims.Claim>();

            var userName = claims.FirstOrDefault(c => c.Type == NameClaimType)?.Value ?? principal?.Identity?.Name;
            var workstationName = httpContext.Connection.RemoteIpAddress?.ToString() ?? Environment.MachineName;

            var userClaims = claims.Select(c => new UserClaim { Type = c.Type, Value = c.Value }).ToList();

            // A granted division claim reads "id,name"; a value without a comma is an id without a name.
            var grantedDivisions = new Dictionary<string, string>();
            foreach (var claim in claims.Where(c => c.Type == GrantedDivisionClaimType))
            {
                var parts = claim.Value.Split(',', 2);
                var id = parts[0].Trim();
                if (id.Length > 0)
                {
                    grantedDivisions[id] = parts.Length > 1 ? parts[1].Trim() : string.Empty;
                }
            }

            return new UserContext(userName, workstationName, userClaims, grantedDivisions);
        }
    }
}
