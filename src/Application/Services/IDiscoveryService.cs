/*
 * Contract that builds the API's discovery document synchronously.
 */
using Ixdalin.MapView.Api.Models;


namespace Ixdalin.MapView.Api.Application.Services
{
    public interface IDiscoveryService
    {
        DiscoveryDocument GetDiscoveryDocument();
    }
}
