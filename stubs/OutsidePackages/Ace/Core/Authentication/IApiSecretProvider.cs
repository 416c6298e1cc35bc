// Stand-in for the unserved package Ixdalin.Ace.Core.Authentication: only the members that src/ uses.
namespace Ixdalin.Ace.Core.Authentication
{
    /// <summary>
    /// Hands out the API's secret. src/ only passes an instance around and calls no member, so
    /// the stand-in declares none.
    /// </summary>
    public interface IApiSecretProvider
    {
    }
}
