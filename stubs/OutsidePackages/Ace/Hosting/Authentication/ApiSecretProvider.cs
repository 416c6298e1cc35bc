// Stand-in for the unserved package Ixdalin.Ace.Hosting (namespace .Authentication): only the members that src/ uses.
using System;
using Ixdalin.Ace.Core.Authentication;
using Ixdalin.Ace.Hosting.Configuration;
using Microsoft.Extensions.Hosting;

namespace Ixdalin.Ace.Hosting.Authentication
{
    /// <summary>
    /// The API's secret provider. src/ builds it and passes it on, and reads nothing from it.
    /// The HTTP server settings may be null (the section is optional in development).
    /// </summary>
    public class ApiSecretProvider : IApiSecretProvider
    {
        public ApiSecretProvider(IHostEnvironment environment, HttpServerConfiguration httpServer, ApiOptions apiOptions)
        {
            if (environment == null)
            {
                throw new ArgumentNullException(nameof(environment));
            }

            if (apiOptions == null)
            {
                throw new ArgumentNullException(nameof(apiOptions));
            }
        }
    }
}
