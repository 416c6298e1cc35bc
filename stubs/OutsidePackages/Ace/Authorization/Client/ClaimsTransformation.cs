// Stand-in for the unserved package Ixdalin.Ace.Authorization.Client: only the members that src/ uses.
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;

namespace Ixdalin.Ace.Authorization.Client
{
    /// <summary>
    /// Claims transformation registered by the API. The tokens already carry every claim that the
    /// API reads, so the principal is handed back unchanged.
    /// </summary>
    public class ClaimsTransformation : IClaimsTransformation
    {
        public Task<ClaimsPrincipal> TransformAsync(ClaimsPrincipal principal)
        {
            return Task.FromResult(principal);
        }
    }
}
