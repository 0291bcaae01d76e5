/*
 * Values are stored in the XML by name; NoProxy is the default.
 */
namespace elrirelEncryptedConnection
{
    public enum ProxyModes
    {
        NoProxy,
        AnonymousCredentials,
        WindowsAuthentication,
        CustomCredentials
    }
}
