namespace Ixdalin.MapView.Api
{
    internal static class ApiConstants
    {
        public const string Scope = "MapViewApi";
        public const string FullDisplayName = "Access Management System Map View API";
        public const string ApiDisplayName = "Access Management System Map View API";

        /// <summary>
        /// Paths for the event, state and map streams.
        /// </summary>
        public const string EventStreamPath = "/eventstream";
        public const string StateStreamPath = "/statestream";
        public const string MapStreamPath = "/mapstream";
    }
}
