/*
 * Contract for reading all of the current user's claims and divisions, asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;

namespace Ixdalin.MapView.Api.Application.Services.Policies
{
    public interface IAuthorizationProvider
    {
        Task<IEnumerable<CustomClaim>> GetAllUserClaims();
        Task<IEnumerable<Division>> GetAllUserDivisions();
    }
}
