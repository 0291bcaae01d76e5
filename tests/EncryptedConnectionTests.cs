/*
 * Checks that ProxySettings builds the WebProxy each Mode calls for, and that a file encrypted
 * with CreateEncryption reads back into the same settings.
 */
using System;
using System.IO;
using System.Net;
using elrirelEncryptedConnection;
using Xunit;

namespace tests
{
    public class EncryptedConnectionTests
    {
        [Fact]
        public void WebProxyFollowsTheMode()
        {
            var settings = new ProxySettings { ProxyAddress = "http://proxy.example:8080", ProxyLogin = "user", ProxyPassword = "pass" };

            // Mode was never set, so it is NoProxy, the enum's zero value.
            Assert.Null(settings.WebProxy);

            settings.Mode = ProxyModes.AnonymousCredentials;
            Assert.Equal(new Uri("http://proxy.example:8080"), settings.WebProxy.Address);
            // AnonymousCredentials sets the address only.
            Assert.Null(settings.WebProxy.Credentials);

            settings.Mode = ProxyModes.WindowsAuthentication;
            // The proxy gets the very same credentials instance, not a copy.
            Assert.Same(CredentialCache.DefaultCredentials, settings.WebProxy.Credentials);

            settings.Mode = ProxyModes.CustomCredentials;
            var credential = (NetworkCredential)settings.WebProxy.Credentials;
            Assert.Equal("user", credential.UserName);
            Assert.Equal("pass", credential.Password);

            settings.ProxyAddress = "http://[bad";
            // The bad address is only parsed when WebProxy is read, so assigning it does not
            // throw.
            Assert.Throws<UriFormatException>(() => settings.WebProxy);
        }

        [Fact]
        public void GetConfigurationManagerReadsAnEncryptedConnectionFile()
        {
            var path = Path.GetTempFileName();
            // Element names follow the property names, and the enum is written by name, as
            // XmlSerializer expects.
            File.WriteAllText(path, EncryptedXmlConfigurationManager.CreateEncryption().Encrypt(
                "<EncryptedXmlConfigurationManager><ProxySettings>" +
                "<Mode>CustomCredentials</Mode><ProxyAddress>http://proxy.example:8080</ProxyAddress>" +
                "<ProxyLogin>user</ProxyLogin><ProxyPassword>pass</ProxyPassword>" +
                "</ProxySettings></EncryptedXmlConfigurationManager>"));

            var settings = EncryptedXmlConfigurationManager.GetConfigurationManager(path).ProxySettings;
            // Deleted before the asserts so that a failing assert leaves no temp file.
            File.Delete(path);

            Assert.Equal(ProxyModes.CustomCredentials, settings.Mode);
            Assert.Equal("http://proxy.example:8080", settings.ProxyAddress);
            Assert.Equal("user", settings.ProxyLogin);
            Assert.Equal("pass", settings.ProxyPassword);
        }
    }
}
