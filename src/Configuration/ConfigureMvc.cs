/*
 * Registers MVC controllers with 3.0 compatibility and JSON output that is indented and writes
 * enums by name. Client error results are left without ProblemDetails bodies. Also registers
 * IHttpContextAccessor so services can reach the current request.
 */
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace Ixdalin.MapView.Api.Configuration
{
    internal static class ConfigureMvc
    {
        public static IServiceCollection AddMvcForMapView(this IServiceCollection services)
        {
            services.AddControllers()
                .SetCompatibilityVersion(CompatibilityVersion.Version_3_0)
                .ConfigureApiBehaviorOptions(options =>
                {
                    // Disable the automatic ProblemDetails mapping of client error results.
                    options.SuppressMapClientErrors = true;
                })
                .AddJsonOptions(options =>
                {
                    options.JsonSerializerOptions.WriteIndented = true;
                    // Enums are written as their member names instead of numbers, which clients
                    // must expect.
                    options.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
                });

            services.AddHttpContextAccessor();

            return services;
        }
    }
}
