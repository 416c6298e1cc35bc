/*
 * Contract for turning a broker AMS event into an access event, and for listing the event
 * configurations that decide each event's category.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MapView.Api.Application.Services.AccessEvents
{
    public interface IAccessEventsTransformer
    {
        Task<AccessEvent> TransformAsync(AmsEvent amsEvent);
        IEnumerable<EventConfiguration> GetEventConfigurations();
    }
}
