/*
 * Holds what a paging cursor carries: the inner cursor of one domain and that domain, which must
 * not be empty.
 */
using System;

namespace Ixdalin.MapView.Api.Application.Services.Domains
{
    internal class DomainCursor
    {
        public DomainCursor(string cursor, string domain)
        {
            if (string.IsNullOrEmpty(domain))
            {
                throw new ArgumentException(nameof(domain));
            }

            this.Cursor = cursor;
            this.Domain = domain;
        }

        public string Cursor { get; }

        public string Domain { get; }
    }
}
