// Stand-in for the unserved package Ixdalin.Ace.Hosting: only the members that src/ uses.
namespace Ixdalin.Ace.Hosting
{
    /// <summary>
    /// One endpoint of the HTTP server, bound from a child of the section HttpServer:Endpoints.
    /// An https endpoint takes its certificate either from a PFX file (FilePath, Password) or from
    /// a certificate store (StoreName, StoreLocation; the certificate's subject is Host).
    /// </summary>
    public class EndpointConfiguration
    {
        public string Host { get; set; }

        public int? Port { get; set; }

        public string Scheme { get; set; }

        public string StoreName { get; set; }

        public string StoreLocation { get; set; }

        public string FilePath { get; set; }

        public string Password { get; set; }
    }
}
