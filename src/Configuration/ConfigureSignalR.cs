/*
 * Registers SignalR with the Newtonsoft JSON hub protocol. Maps the access events, state and map
 * hubs to their paths from ApiConstants. UseSignalRCoreForMapView calls UseEndpoints, so routing
 * must already be in the pipeline.
 */
using Ixdalin.MapView.Api.Hubs;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Ixdalin.MapView.Api.Configuration
{
    internal static class ConfigureSignalR
    {
        public static IServiceCollection AddSignalRForMapView(this IServiceCollection services)
        {
            // Hub payloads go through Newtonsoft.Json, so the System.Text.Json options set for
            // controllers do not apply to them.
            services.AddSignalR().AddNewtonsoftJsonProtocol();
            return services;
        }

        public static IApplicationBuilder UseSignalRCoreForMapView(this IApplicationBuilder app)
        {
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapHub<AccessEventsHub>(ApiConstants.EventStreamPath);
                endpoints.MapHub<StateHub>(ApiConstants.StateStreamPath);
                endpoints.MapHub<MapHub>(ApiConstants.MapStreamPath);
            });

            return app;
        }
    }
}
