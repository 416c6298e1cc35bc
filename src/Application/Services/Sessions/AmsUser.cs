/*
 * Immutable snapshot of a resolved user, which UserService builds from the claims of the current
 * principal.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace Ixdalin.MapView.Api.Application.Services.Sessions
{
    public class AmsUser
    {
        public AmsUser(string userId, IEnumerable<string> grantedDivisions, IEnumerable<string> policies,
            ClaimsPrincipal principal)
        {
            // ToArray copies both sequences, so later changes to the sources do not reach this
            // object; a null sequence throws here.
            GrantedDivisions = grantedDivisions.ToArray();
            Principal = principal;
            Policies = policies.ToArray();
            UserId = userId;
        }

        public string UserId { get; }

        public string[] GrantedDivisions { get; }

        public string[] Policies { get; }

        public ClaimsPrincipal Principal { get; }
    }
}
