/*
 * One page of event types plus the inherited next-page cursor.
 */
using System.Collections.Generic;

namespace Ixdalin.MapView.Api.Models
{
	public class EventTypeQueryResponse : PagedResponse
	{
		public IReadOnlyList<EventType> Results { get; set; } = new List<EventType>();
	}
}
