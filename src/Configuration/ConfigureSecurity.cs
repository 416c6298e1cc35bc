/*
 * Sets up bearer-token authentication against the given IdentityServer authority and the
 * authorization policies the map view API uses. The default policy is replaced with one that needs
 * an authenticated user under the "Bearer" scheme. The two named policies each require one claim
 * with the value produced by true.ToString(). A claims transformation is registered as transient
 * and runs when a request is authenticated.
 */
using System.Linq;
using Ixdalin.Ace.Core.Authentication;
using Ixdalin.Ace.Authorization.Client;
using Ixdalin.MapView.Api.Authorization;
using IdentityServer4.AccessTokenValidation;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Ixdalin.MapView.Api.Configuration
{
    internal static class ConfigureSecurity
    {
        public static IServiceCollection AddSecurityForMapView(this IServiceCollection services,
            string authority, IApiSecretProvider apiSecretProvider)
        {
            services.AddAuthentication("Bearer")
                .AddIdentityServerAuthentication(options =>
                {
                    options.Authority = authority;
                });

            services.AddAuthorization(options =>
            {
                // Read before the default policy is replaced, so the named policies get the
                // schemes of the previous default policy rather than the "Bearer" one built next.
                var defaultAuthenticationSchemes = options.DefaultPolicy.AuthenticationSchemes.ToArray();
                options.DefaultPolicy = new AuthorizationPolicyBuilder("Bearer")
                    .RequireAuthenticatedUser()
                    .Build();

                options.AddPolicy(MapViewApiPolicies.ViewOnlineSwipe, policy =>
                {
                    // true.ToString() yields "True", so the claim must carry exactly that value
                    // for the policy to pass.
                    policy.RequireClaim("http://boschsecurity.com/claims/viewonlineswipe", true.ToString());
                    policy.AddAuthenticationSchemes(defaultAuthenticationSchemes);
                });

                options.AddPolicy(MapViewApiPolicies.CanUseMapViewer, policy =>
                {
                    policy.RequireClaim("http://boschsecurity.com/claims/canviewmaps", true.ToString());
                    policy.AddAuthenticationSchemes(defaultAuthenticationSchemes);
                });
            });

            // Transient means a new ClaimsTransformation is created each time one is resolved.
            services.AddTransient<IClaimsTransformation, ClaimsTransformation>();

            return services;
        }
    }
}
