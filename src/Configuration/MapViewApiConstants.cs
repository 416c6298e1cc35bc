namespace Ixdalin.MapView.Api.Configuration
{
    internal static class MapViewApiConstants
    {
        /// <summary>
        /// Route name and URL prefix for OData endpoints.
        /// </summary>
        public const string ODataRouteName = "ODataRoutes";
        public const string ODataRoutePrefix = "odata";
        // This constant needs to be the same as the scopes specified in the client configuration from the states
        // api. It ensures that a JWT token, that once sent to Identity Server, will eventually be returned with
        // a bearer token for us to use when setting up SignalR clients.
        public const string ScopeStatesApi = "StatesApi";
        /// <summary>
        /// Property key that holds the access events filter.
        /// </summary>
        public const string AccessEventsPropertyKey = "AccessEventsFilter";
    }
}
