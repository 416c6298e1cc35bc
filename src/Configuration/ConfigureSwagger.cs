/*
 * Wires Swagger into the host in two steps. The service-collection extension registers the
 * generator with one document per API version, XML comments, an OAuth2 authorization-code scheme
 * and custom filters. The application-builder extension serves those documents as Swagger 2.0
 * JSON, with a UI endpoint for each version. Both steps enumerate the same version descriptions,
 * so document names and UI endpoint paths stay aligned by group name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ixdalin.Ace.Hosting.Swagger;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;
using Swashbuckle.AspNetCore.SwaggerUI;

namespace Ixdalin.MapView.Api.Configuration
{
    internal static class ConfigureSwagger
    {
        public static IServiceCollection AddSwaggerForMapView(this IServiceCollection services, string authority)
        {
            // Register the Swagger generator, defining 1 or more Swagger documents. Read more at: https://github.com/domaindrivendev/Swashbuckle.AspNetCore#configure-the-swagger-middleware
            services.AddSwaggerGen(
                options =>
                {
                    // The options callback runs later than the registration. It builds a provider
                    // from the collection as it stands at that point, so the API versioning
                    // explorer must already be registered, or GetRequiredService throws.
                    var apiVersionProvider =
                        services.BuildServiceProvider().GetRequiredService<IApiVersionDescriptionProvider>();

                    foreach (var description in apiVersionProvider.ApiVersionDescriptions)
                    {
                        options.SwaggerDoc(description.GroupName, CreateInfoForApiVersion(description));
                    }

                    // integrate xml comments
                    var path = AppDomain.CurrentDomain.BaseDirectory;
                    // Only the top level of the base directory is searched, and every .xml file
                    // found there is passed to IncludeXmlComments.
                    string[] filePaths = Directory.GetFiles(path, "*.xml", SearchOption.TopDirectoryOnly);
                    foreach (var filePath in filePaths)
                    {
                        options.IncludeXmlComments(filePath);
                    }

                    // The URLs are built by plain concatenation, so the authority must end with a
                    // slash: an authority of ".../identity/" yields
                    // ".../identity/connect/authorize". A relative result makes the Uri
                    // constructor throw.
                    options.AddSecurityDefinition("oauth2", new OpenApiSecurityScheme
                    {
                        Type = SecuritySchemeType.OAuth2,
                        Flows = new OpenApiOAuthFlows
                        {
                            AuthorizationCode = new OpenApiOAuthFlow
                            {
                                AuthorizationUrl = new Uri(authority + "connect/authorize"),
                                TokenUrl = new Uri(authority + "connect/token"),
                                Scopes = new Dictionary<string, string>
                                {
                                    {ApiConstants.Scope, ApiConstants.ApiDisplayName}
                                }
                            }
                        }
                    });

                    // The requirement refers to the scheme by the id "oauth2", which must match
                    // the name given to AddSecurityDefinition above, and asks for the API scope.
                    options.AddSecurityRequirement(new OpenApiSecurityRequirement
                    {
                        {
                            new OpenApiSecurityScheme
                            {
                                Type = SecuritySchemeType.OAuth2,
                                Reference = new OpenApiReference
                                {
                                    Type = ReferenceType.SecurityScheme,
                                    Id = "oauth2"
                                }
                            },
                            new[] {ApiConstants.Scope}
                        }
                    });

                    // add a custom operation filter which sets default values
                    options.OperationFilter<SwaggerDefaultValues>();
                    options.SchemaFilter<AutoRestSchemaFilter>();
                    options.SchemaFilter<AutoRestReverseAllOfPropertiesFilter>();
                    options.ParameterFilter<AutoRestParameterFilter>();

                    // EnableAnnotations with both flags false turns on annotation attributes while
                    // leaving inheritance and polymorphism annotation support off.
                    options.EnableAnnotations(false, false);
                });

            return services;
        }

        public static IApplicationBuilder UseSwaggerForMapView(this IApplicationBuilder app,
            IApiVersionDescriptionProvider apiVersionProvider)
        {
            // SerializeAsV2 emits Swagger 2.0 JSON rather than OpenAPI 3 JSON at each document
            // path.
            app.UseSwagger(options => { options.SerializeAsV2 = true; });

            app.UseSwaggerUI(options =>
            {
                // build a swagger endpoint for each discovered API version
                foreach (var description in apiVersionProvider.ApiVersionDescriptions)
                {
                    // The path matches the group names used for the documents in
                    // AddSwaggerForMapView; for group "v1" this gives "/swagger/v1/swagger.json"
                    // titled "Ixdalin Map View API V1".
                    options.SwaggerEndpoint($"/swagger/{description.GroupName}/swagger.json",
                        $"Ixdalin Map View API {description.GroupName.ToUpperInvariant()}");
                }

                // These client settings are pre-filled in the UI's authorize dialog for the OAuth2
                // flow defined in AddSwaggerForMapView.
                options.OAuthClientId("MapViewApiSwaggerClient");
                options.OAuthClientSecret("Not required");
                options.OAuthRealm("Swagger");
            });

            return app;
        }


        private static OpenApiInfo CreateInfoForApiVersion(ApiVersionDescription description)
        {
            var info = new OpenApiInfo
            {
                Title = "MapViewClient",
                Version = description.ApiVersion.ToString(),
                Description = "Ixdalin Map View API provides set of services that allow external systems to interact with a Ixdalin Access Control System Map View."
            };

            // A deprecated version keeps its document but gets a note appended to the description.
            if (description.IsDeprecated)
            {
                info.Description += " This API version has been deprecated.";
            }

            return info;
        }
    }
}
