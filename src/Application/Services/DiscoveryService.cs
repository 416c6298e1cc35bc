/*
 * Builds a discovery document from two configured addresses, the authority URL and the alarms API
 * URL, taken from the options object that the constructor requires to be non-null.
 */
using System;
using Ixdalin.MapView.Api.Configuration;
using Ixdalin.MapView.Api.Models;

namespace Ixdalin.MapView.Api.Application.Services
{
    internal class DiscoveryService : IDiscoveryService
    {
        private readonly MapViewApiOptions _options;

        public DiscoveryService(MapViewApiOptions options)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }

        public DiscoveryDocument GetDiscoveryDocument()
        {
            return new DiscoveryDocument(_options.AuthorityUrl, _options.AlarmsApiUrl);
        }
    }
}
