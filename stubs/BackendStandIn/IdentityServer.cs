// Stand-in for the system's identity server: the OpenID discovery document, its signing key (an RSA
// key made at start) and a password token endpoint for the users of users.json. The access tokens
// carry the claims that the map view API reads: user id, name, granted divisions ("id,name"),
// granted domains and the permission claims.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace BackendStandIn
{
    public class StandInDivision
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class StandInUser
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string UserId { get; set; }
        public string DisplayName { get; set; }
        public List<string> Domains { get; set; } = new List<string>();
        public List<StandInDivision> Divisions { get; set; } = new List<StandInDivision>();

        /// <summary>Claim types that the token carries with the value "True".</summary>
        public List<string> Permissions { get; set; } = new List<string>();
    }

    public class IdentityServer
    {
        public const string UserIdClaim = "http://boschsecurity.com/claims/userid";
        public const string GrantedDivisionClaim = "http://boschsecurity.com/claims/granteddivision";
        public const string GrantedDomainClaim = "http://ixdalin.com/claims/granteddomain";
        public const string Audience = "MapViewApi";

        private readonly RsaSecurityKey _key;
        private readonly List<StandInUser> _users;
        private readonly string _issuer;
        private readonly int _lifetimeSeconds;

        /// <param name="usersFile">users.json: { "users": [ StandInUser, ... ] }</param>
        /// <param name="issuer">fixed issuer; null takes the base URL of each request</param>
        public IdentityServer(string usersFile, string issuer, int lifetimeSeconds)
        {
            var json = File.ReadAllText(usersFile);
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            _users = JsonSerializer.Deserialize<UsersFile>(json, options).Users ?? new List<StandInUser>();
            _issuer = string.IsNullOrEmpty(issuer) ? null : issuer.TrimEnd('/');
            _lifetimeSeconds = lifetimeSeconds;
            _key = new RsaSecurityKey(RSA.Create(2048)) { KeyId = Guid.NewGuid().ToString("N") };
        }

        public IReadOnlyList<StandInUser> Users => _users;

        public void Map(WebApplication app)
        {
            app.MapGet("/.well-known/openid-configuration", (HttpContext http) =>
            {
                var issuer = IssuerFor(http.Request);
                return Results.Json(new Dictionary<string, object>
                {
                    ["issuer"] = issuer,
                    ["jwks_uri"] = issuer + "/.well-known/openid-configuration/jwks",
                    ["token_endpoint"] = issuer + "/connect/token",
                    ["grant_types_supported"] = new[] { "password" },
                    ["response_types_supported"] = new[] { "token" },
                    ["subject_types_supported"] = new[] { "public" },
                    ["id_token_signing_alg_values_supported"] = new[] { "RS256" },
                    ["scopes_supported"] = new[] { Audience },
                    ["token_endpoint_auth_methods_supported"] = new[] { "client_secret_post" },
                });
            });

            app.MapGet("/.well-known/openid-configuration/jwks", () =>
            {
                var parameters = _key.Rsa.ExportParameters(false);
                var jwk = new Dictionary<string, string>
                {
                    ["kty"] = "RSA",
                    ["use"] = "sig",
                    ["alg"] = "RS256",
                    ["kid"] = _key.KeyId,
                    ["n"] = Base64UrlEncoder.Encode(parameters.Modulus),
                    ["e"] = Base64UrlEncoder.Encode(parameters.Exponent),
                };
                return Results.Json(new { keys = new[] { jwk } });
            });

            app.MapPost("/connect/token", TokenAsync);
        }

        private async Task<IResult> TokenAsync(HttpRequest request)
        {
            if (!request.HasFormContentType)
            {
                return Error("invalid_request", "a form post is expected");
            }

            var form = await request.ReadFormAsync();
            // Only the password grant is answered; a full OAuth 2.0 token endpoint can also serve
            // other grants, such as refresh_token, which get unsupported_grant_type here.
            if (form["grant_type"] != "password")
            {
                return Error("unsupported_grant_type", "only grant_type=password is served");
            }

            var user = _users.FirstOrDefault(u =>
                string.Equals(u.UserName, form["username"], StringComparison.OrdinalIgnoreCase)
                && u.Password == form["password"]);
            if (user == null)
            {
                return Error("invalid_grant", "unknown user name or wrong password");
            }

            // Any client_id is taken as given, or MapViewApiClient when absent, and no
            // client_secret is read, although client_secret_post is advertised, under which an
            // OAuth 2.0 token endpoint authenticates the client by its secret.
            string clientId = form["client_id"];
            var token = CreateToken(user, IssuerFor(request), string.IsNullOrEmpty(clientId) ? "MapViewApiClient" : clientId);
            return Results.Json(new Dictionary<string, object>
            {
                ["access_token"] = token,
                ["token_type"] = "Bearer",
                ["expires_in"] = _lifetimeSeconds,
                ["scope"] = Audience,
            });
        }

        public string CreateToken(StandInUser user, string issuer, string clientId)
        {
            var claims = new List<Claim>
            {
                new Claim("sub", user.UserId),
                new Claim("name", user.UserName),
                new Claim("client_id", clientId),
                new Claim("scope", Audience),
                new Claim(UserIdClaim, user.UserId),
            };
            claims.AddRange(user.Divisions.Select(d => new Claim(GrantedDivisionClaim, d.Id + "," + d.Name)));
            claims.AddRange(user.Domains.Select(d => new Claim(GrantedDomainClaim, d)));
            claims.AddRange(user.Permissions.Select(p => new Claim(p, "True")));

            var now = DateTime.UtcNow;
            var descriptor = new SecurityTokenDescriptor
            {
                Issuer = issuer,
                Audience = Audience,
                IssuedAt = now,
                NotBefore = now,
                Expires = now.AddSeconds(_lifetimeSeconds),
                // Several claims of one type become one JSON array in the token.
                Subject = new ClaimsIdentity(claims),
                SigningCredentials = new SigningCredentials(_key, SecurityAlgorithms.RsaSha256),
            };
            return new JsonWebTokenHandler().CreateToken(descriptor);
        }

        /// <summary>The configured issuer, or the base URL that the request came in on, without a trailing slash.</summary>
        public string IssuerFor(HttpRequest request)
        {
            return _issuer ?? $"{request.Scheme}://{request.Host}{request.PathBase}".TrimEnd('/');
        }

        private static IResult Error(string error, string description)
        {
            return Results.Json(new { error, error_description = description }, statusCode: StatusCodes.Status400BadRequest);
        }

        private class UsersFile
        {
            public List<StandInUser> Users { get; set; }
        }
    }
}
