/*
 * Contract for packing a cursor and a domain id into one string, and unpacking it into a
 * DomainCursor.
 */
using Ixdalin.MapView.Api.Models;

namespace Ixdalin.MapView.Api.Application.Services.Domains
{
    internal interface IDomainCursorService
    {
        string Encode(string cursor, string domain);
        DomainCursor Decode(string encodedCursor);
    }
}
