/*
 * Configures Kestrel listeners from the HttpServer:Endpoints configuration section. Configuration
 * and host environment are resolved from options.ApplicationServices. Each child section is bound
 * to an EndpointConfiguration. Each endpoint is then turned into a port and one or more IP
 * addresses, with one Listen call per address. HTTPS listeners get a certificate from
 * CertificateHelper inside the listen callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Ixdalin.Ace.Hosting;
using Ixdalin.Ace.Hosting.Common;
using Ixdalin.Ace.Hosting.Configuration;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Ixdalin.MapView.Api.Configuration
{
    internal static class ConfigureHost
    {
        public static void ConfigureKestrel(this KestrelServerOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }
            var configuration = options.ApplicationServices.GetRequiredService<IConfiguration>();
            var environment = options.ApplicationServices.GetRequiredService<IHostEnvironment>();
            var endpointsSection = configuration.GetSection("HttpServer:Endpoints");
            // Keys are the child section names and are discarded in the loop below, so only the
            // bound values matter.
            var endpoints = endpointsSection.GetChildren()
                .ToDictionary(section => section.Key, section =>
                {
                    var endpointConfiguration = new EndpointConfiguration();
                    section.Bind(endpointConfiguration);
                    return endpointConfiguration;
                });
            foreach (var (_, config) in endpoints)
            {
                // A missing port follows the scheme: exactly "https" gives 443, and any other
                // value, including null or "HTTPS", gives 80.
                var port = config.Port ?? (config.Scheme == "https" ? 443 : 80);
                var addresses = new List<IPAddress>();
                // The exact string "localhost" opens two listeners on the same port, one on IPv6
                // loopback and one on IPv4 loopback.
                if (config.Host == "localhost")
                {
                    addresses.Add(IPAddress.IPv6Loopback);
                    addresses.Add(IPAddress.Loopback);
                }
                else
                {
                    if (IPAddress.TryParse(config.Host, out var ip))
                    {
                        addresses.Add(ip);
                    }
                    else
                    {
                        // A null host or any name that is not an IP literal, such as "myhost",
                        // binds to all IPv6 interfaces.
                        addresses.Add(IPAddress.IPv6Any);
                    }
                }

                foreach (var address in addresses)
                {
                    options.Listen(address, port, listenOptions =>
                    {
                        if (config.Scheme == "https")
                        {
                            // This runs once per address, so a "localhost" HTTPS endpoint loads
                            // its certificate twice. The second argument is true whenever the
                            // environment is not Development.
                            var certificate = CertificateHelper.LoadCertificate(config, !environment.IsDevelopment());
                            listenOptions.UseHttps(certificate);
                        }
                    });
                }
            };
        }
    }
}
