// Stand-in for the unserved package IdentityServer4.AccessTokenValidation: only the members that src/ uses.
using System;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace IdentityServer4.AccessTokenValidation
{
    public static class IdentityServerAuthenticationExtensions
    {
        private const string Scheme = "Bearer";

        /// <summary>
        /// Streams whose WebSocket requests cannot send an Authorization header: for these the token
        /// may come in the query string as access_token.
        /// </summary>
        private static readonly PathString[] QueryTokenPaths =
        {
            new PathString("/eventstream"), new PathString("/statestream"), new PathString("/mapstream")
        };

        /// <summary>
        /// Validates JWT bearer tokens of the identity server under the scheme "Bearer", handing on
        /// to the JwtBearer handler. Claim types stay as the token has them; the user's name is the
        /// "name" claim.
        /// </summary>
        public static AuthenticationBuilder AddIdentityServerAuthentication(this AuthenticationBuilder builder,
            Action<IdentityServerAuthenticationOptions> configure)
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }

            return builder.AddJwtBearer(Scheme, jwt =>
            {
                var options = new IdentityServerAuthenticationOptions();
                configure?.Invoke(options);

                jwt.Authority = options.Authority;
                jwt.RequireHttpsMetadata = options.RequireHttpsMetadata &&
                    Uri.TryCreate(options.Authority, UriKind.Absolute, out var authority) &&
                    authority.Scheme == Uri.UriSchemeHttps;

                jwt.MapInboundClaims = false;
                jwt.TokenValidationParameters.NameClaimType = "name";
                jwt.TokenValidationParameters.RoleClaimType = "role";
                jwt.TokenValidationParameters.ValidateAudience = !string.IsNullOrEmpty(options.ApiName);
                jwt.Audience = string.IsNullOrEmpty(options.ApiName) ? null : options.ApiName;

                jwt.Events = new JwtBearerEvents
                {
                    OnMessageReceived = context =>
                    {
                        var request = context.HttpContext.Request;
                        // A token in the Authorization header wins; the handler reads it after this event.
                        if (!request.Headers.ContainsKey("Authorization") && IsQueryTokenPath(request.Path))
                        {
                            string token = request.Query["access_token"];
                            if (!string.IsNullOrEmpty(token))
                            {
                                context.Token = token;
                            }
                        }

                        return System.Threading.Tasks.Task.CompletedTask;
                    }
                };
            });
        }

        private static bool IsQueryTokenPath(PathString path)
        {
            foreach (var prefix in QueryTokenPaths)
            {
                if (path.StartsWithSegments(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
