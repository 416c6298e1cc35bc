// Stand-in for the unserved package Ixdalin.Ace.Hosting (namespace .Configuration): only the members that src/ uses.
using System;
using System.Collections.Generic;

namespace Ixdalin.Ace.Hosting.Configuration
{
    /// <summary>
    /// Settings of the HTTP server, bound from the section HttpServer: its endpoints by name.
    /// </summary>
    public class HttpServerConfiguration
    {
        public Dictionary<string, EndpointConfiguration> Endpoints { get; set; } =
            new Dictionary<string, EndpointConfiguration>(StringComparer.OrdinalIgnoreCase);
    }

    public static class HttpServerConfigurationExtensions
    {
        /// <summary>
        /// Checks the HTTP server settings. The configuration may be null when the section is
        /// missing. Only a strict check throws: when there is no endpoint, or when an https endpoint
        /// names no certificate (neither a file nor a store).
        /// </summary>
        public static void ValidateConfiguration(this HttpServerConfiguration configuration, bool strict)
        {
            if (!strict)
            {
                return;
            }

            if (configuration?.Endpoints == null || configuration.Endpoints.Count == 0)
            {
                throw new InvalidOperationException("HttpServer:Endpoints names no endpoint.");
            }

            foreach (var (name, endpoint) in configuration.Endpoints)
            {
                if (endpoint == null)
                {
                    throw new InvalidOperationException($"HttpServer:Endpoints:{name} is empty.");
                }

                var isHttps = string.Equals(endpoint.Scheme, "https", StringComparison.OrdinalIgnoreCase);
                if (isHttps && string.IsNullOrWhiteSpace(endpoint.FilePath) && string.IsNullOrWhiteSpace(endpoint.StoreName))
                {
                    throw new InvalidOperationException(
                        $"HttpServer:Endpoints:{name} uses https but names no certificate (FilePath or StoreName).");
                }
            }
        }
    }
}
