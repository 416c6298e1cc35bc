// Stand-in for the unserved package Ixdalin.Ace.Hosting (namespace .Configuration): only the members that src/ uses.
namespace Ixdalin.Ace.Hosting.Configuration
{
    /// <summary>
    /// Hosting settings, bound from the section HostingOptions.
    /// </summary>
    public class HostingOptions
    {
        /// <summary>Name of the culture the process runs in (e.g. "en-US"); empty for the invariant culture.</summary>
        public string Culture { get; set; }
    }
}
