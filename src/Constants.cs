/*
 * Holds the key name of a command type's required permission property and the client identifier
 * key.
 */
namespace Ixdalin.MapView.Api
{
    internal static class Constants
    {
        public const string RequiredPermissionName = "CommandTypePropertiesKeys.RequiredPermissionName";
        public const string ClientIdentifierKey = "ClientIdentifier";
    }
}
