/*
 * Contract for masking an access event's content based on the caller's granted division ids.
 */
using Ixdalin.MapView.Api.Models;

namespace Ixdalin.MapView.Api.Application.Services
{
    public interface IEventMasker
    {
        AccessEvent MaskContent(AccessEvent accessEvent, string[] grantedDivisionIds);
    }
}
