/*
 * Links an event type id to a display symbol and an access category. The transformer finds an
 * event's category by its type id. ToString joins the three values with semicolons.
 */
using Ixdalin.MapView.Api.Models;

namespace Ixdalin.MapView.Api.Application.Services.AccessEvents
{
    public class EventConfiguration
    {
        public EventConfiguration(string id, string symbol, AccessEventCategory category)
        {
            EventTypeId = id;
            Symbol = symbol;
            Category = category;
        }

        public string EventTypeId { get; }
        public string Symbol { get; }
        public AccessEventCategory Category { get; }

        public override string ToString()
        {
            return $"{EventTypeId};{Symbol};{Category}";
        }
    }
}
