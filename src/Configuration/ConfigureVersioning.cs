/*
 * Registers API versioning. An API explorer groups endpoints by version, and the version of a
 * request is read from its media type or its query string.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.AspNetCore.Mvc.Versioning;
using Microsoft.Extensions.DependencyInjection;

namespace Ixdalin.MapView.Api.Configuration
{
    internal static class ConfigureVersioning
    {
        // available versioning strategies: header versioning, queryString versioning,

        private static void AddHeaderBasedVersioning(ApiVersioningOptions options)
        {
            // Adds headers to responses that list the supported and deprecated API versions.
            options.ReportApiVersions = true;
            // Combining the readers lets either the media type parameter or the query string
            // supply the version.
            options.ApiVersionReader = ApiVersionReader.Combine(new List<IApiVersionReader>
            {
                new MediaTypeApiVersionReader(),
                new QueryStringApiVersionReader()
            });

            // A request with no version is not rejected. The selector below then picks the lowest
            // version the controller implements.
            options.AssumeDefaultVersionWhenUnspecified = true;
            options.ApiVersionSelector = new LowestImplementedApiVersionSelector(options);
        }

        public static void AddVersioningForMapView(this IServiceCollection services)
        {
            // Sets the group name format to a literal v followed by the version text.
            services.AddVersionedApiExplorer(options =>
            {
                // Group the APIs by versions and not groups
                options.GroupNameFormat = "'v'VVV";
            });

            // Applies the reader and default-version settings above to every versioned controller.
            services.AddApiVersioning(AddHeaderBasedVersioning);
        }
    }
}
