/*
 * Authorization policy names. Because of nameof, each value equals its field name, for example
 * "CanUseMapViewer".
 */
namespace Ixdalin.MapView.Api.Authorization
{
    internal static class MapViewApiPolicies
    {
        public const string ViewOnlineSwipe = nameof(ViewOnlineSwipe);
        public const string CanUseMapViewer = nameof(CanUseMapViewer);
    }
}
