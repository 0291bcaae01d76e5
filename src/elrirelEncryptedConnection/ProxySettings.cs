/*
 * Holds the proxy choice read from a connection file and builds a new WebProxy on each read of the
 * WebProxy property, adding credentials according to Mode.
 */
using System.Net;

namespace elrirelEncryptedConnection
{
    public class ProxySettings
    {
        public ProxyModes Mode { get; set; }

        public string ProxyAddress { get; set; }

        public string ProxyLogin { get; set; }

        public string ProxyPassword { get; set; }

        // The proxy to send requests through; null for NoProxy. A malformed address throws, as WebProxy does.
        public WebProxy WebProxy
        {
            get
            {
                switch (Mode)
                {
                    case ProxyModes.NoProxy:
                        return null;
                    case ProxyModes.WindowsAuthentication:
                        // DefaultCredentials are the credentials of the user the process runs as.
                        return new WebProxy(ProxyAddress) { Credentials = CredentialCache.DefaultCredentials };
                    case ProxyModes.CustomCredentials:
                        return new WebProxy(ProxyAddress) { Credentials = new NetworkCredential(ProxyLogin, ProxyPassword) };
                    // AnonymousCredentials lands here, giving a proxy with no credentials.
                    default:
                        return new WebProxy(ProxyAddress);
                }
            }
        }
    }
}
