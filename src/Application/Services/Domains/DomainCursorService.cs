/*
 * Turns a domain and its inner cursor into an opaque token and back again. It does this by
 * serialising a DomainCursor to JSON and Base64-encoding the UTF-8 bytes.
 */
using System;
using System.Text;
using Newtonsoft.Json;

namespace Ixdalin.MapView.Api.Application.Services.Domains
{
    internal class DomainCursorService : IDomainCursorService
    {
        public string Encode(string cursor, string domain)
        {
            if (string.IsNullOrEmpty(domain))
            {
                throw new ArgumentNullException(nameof(domain));
            }

            var domainCursor = new DomainCursor(cursor, domain);

            var jsonCursor = JsonConvert.SerializeObject(domainCursor);
            var encodedCursor = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonCursor));

            return encodedCursor;
        }

        public DomainCursor Decode(string encodedCursor)
        {
            if (string.IsNullOrEmpty(encodedCursor))
            {
                throw new ArgumentNullException(nameof(encodedCursor));
            }

            // A token that is not valid Base64 throws FormatException here. Json.NET fills
            // DomainCursor through its constructor, so JSON without a domain fails there.
            var decodedCursor = Encoding.UTF8.GetString(Convert.FromBase64String(encodedCursor));
            var domainCursor = JsonConvert.DeserializeObject<DomainCursor>(decodedCursor);

            return domainCursor;
        }
    }
}
