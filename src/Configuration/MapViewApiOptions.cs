/*
 * Adds the alarms API address, used by discovery, to the API options.
 */
using Ixdalin.Ace.Hosting.Configuration;

namespace Ixdalin.MapView.Api.Configuration
{
    public class MapViewApiOptions : ApiOptions
    {
        public string AlarmsApiUrl { get; set; }
    }
}
