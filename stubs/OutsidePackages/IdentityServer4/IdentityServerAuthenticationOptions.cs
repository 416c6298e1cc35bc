// Stand-in for the unserved package IdentityServer4.AccessTokenValidation: only the members that src/ uses.
namespace IdentityServer4.AccessTokenValidation
{
    /// <summary>How bearer tokens from the identity server are validated.</summary>
    public class IdentityServerAuthenticationOptions
    {
        /// <summary>Address of the identity server; its discovery document gives issuer and signing keys.</summary>
        public string Authority { get; set; }

        /// <summary>Whether the discovery document must come over https; it is only asked for an https authority.</summary>
        public bool RequireHttpsMetadata { get; set; } = true;

        /// <summary>Audience that tokens must name; no audience check when empty.</summary>
        public string ApiName { get; set; }
    }
}
