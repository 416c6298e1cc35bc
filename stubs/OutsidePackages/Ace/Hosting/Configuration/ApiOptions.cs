// Stand-in for the unserved package Ixdalin.Ace.Hosting (namespace .Configuration): only the members that src/ uses.
using System;

namespace Ixdalin.Ace.Hosting.Configuration
{
    /// <summary>
    /// Options of an API protected by the identity server, bound from the section ApiOptions.
    /// </summary>
    public class ApiOptions
    {
        /// <summary>Address of the identity server.</summary>
        public string AuthorityUrl { get; set; }

        /// <summary>Scope that tokens for this API carry.</summary>
        public string Scope { get; set; }

        /// <summary>Display name of the API.</summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Fills the scope and display name where the settings leave them empty, and ends a given
        /// authority address with a slash so that relative paths can be appended to it. An empty
        /// authority is left empty for <see cref="ValidateOptions"/> to report.
        /// </summary>
        public void SetDefaultOptions(HttpServerConfiguration httpServer, string scope, string displayName)
        {
            if (string.IsNullOrWhiteSpace(Scope))
            {
                Scope = scope;
            }

            if (string.IsNullOrWhiteSpace(DisplayName))
            {
                DisplayName = displayName;
            }

            if (!string.IsNullOrWhiteSpace(AuthorityUrl) && !AuthorityUrl.EndsWith("/", StringComparison.Ordinal))
            {
                AuthorityUrl += "/";
            }
        }

        /// <summary>Throws when the authority address is missing or not an absolute URI.</summary>
        public void ValidateOptions()
        {
            if (string.IsNullOrWhiteSpace(AuthorityUrl))
            {
                throw new InvalidOperationException($"{nameof(ApiOptions)}:{nameof(AuthorityUrl)} is not set.");
            }

            if (!Uri.TryCreate(AuthorityUrl, UriKind.Absolute, out _))
            {
                throw new InvalidOperationException(
                    $"{nameof(ApiOptions)}:{nameof(AuthorityUrl)} '{AuthorityUrl}' is not an absolute URI.");
            }
        }
    }
}
