// Stand-in for the unserved package Ixdalin.Ace.Hosting (namespace .Configuration): only the members that src/ uses.
using System.Globalization;

namespace Ixdalin.Ace.Hosting.Configuration
{
    /// <summary>Gives the culture the process runs in.</summary>
    public interface ICultureProvider
    {
        CultureInfo GetCulture();
    }
}
