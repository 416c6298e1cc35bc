// Stand-in for the unserved package Ixdalin.Ace.Hosting (namespace .Common): only the members that src/ uses.
using System;
using System.Security.Cryptography.X509Certificates;

namespace Ixdalin.Ace.Hosting.Common
{
    public static class CertificateHelper
    {
        /// <summary>
        /// Loads the certificate of an https endpoint: from the PFX file FilePath (with Password), or
        /// else from the store StoreName/StoreLocation by the subject name Host. Returns null when
        /// nothing is configured or found and <paramref name="strict"/> is false; throws then when
        /// it is true.
        /// </summary>
        public static X509Certificate2 LoadCertificate(EndpointConfiguration configuration, bool strict)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (!string.IsNullOrWhiteSpace(configuration.FilePath))
            {
                return X509CertificateLoader.LoadPkcs12FromFile(configuration.FilePath, configuration.Password);
            }

            if (!string.IsNullOrWhiteSpace(configuration.StoreName))
            {
                var location = string.IsNullOrWhiteSpace(configuration.StoreLocation)
                    ? StoreLocation.CurrentUser
                    : Enum.Parse<StoreLocation>(configuration.StoreLocation, true);
                using var store = new X509Store(configuration.StoreName, location);
                store.Open(OpenFlags.ReadOnly);
                var found = store.Certificates.Find(X509FindType.FindBySubjectName, configuration.Host ?? string.Empty, validOnly: strict);
                if (found.Count > 0)
                {
                    return found[0];
                }
            }

            if (strict)
            {
                throw new InvalidOperationException(
                    $"No certificate found for the https endpoint {configuration.Host}:{configuration.Port}.");
            }

            return null;
        }
    }
}
