// Stand-in for the unserved package Ixdalin.Ace.Hosting (namespace .Configuration): only the members that src/ uses.
using System.Globalization;

namespace Ixdalin.Ace.Hosting.Configuration
{
    /// <summary>
    /// Takes the culture from <see cref="HostingOptions.Culture"/>; the invariant culture when it is
    /// not set.
    /// </summary>
    public class CultureProvider : ICultureProvider
    {
        private readonly HostingOptions _options;

        public CultureProvider(HostingOptions options)
        {
            _options = options;
        }

        public CultureInfo GetCulture()
        {
            var name = _options?.Culture;
            return string.IsNullOrWhiteSpace(name) ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(name);
        }
    }
}
