/*
 * Immutable pair of authority and alarms API URLs, set only through the constructor.
 */
namespace Ixdalin.MapView.Api.Models
{
	public class DiscoveryDocument
	{
		public DiscoveryDocument(string authorityUrl, string alarmsApiUrl)
		{
			AuthorityUrl = authorityUrl;
			AlarmsApiUrl = alarmsApiUrl;
		}

		public string AuthorityUrl { get; }

		public string AlarmsApiUrl { get; }
	}
}
