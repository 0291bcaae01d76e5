/*
 * Reads a connection file by decrypting its whole text with CreateEncryption's settings and
 * deserializing the XML into this class; any writer must encrypt with CreateEncryption as well.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using garbeRex;

namespace elrirelEncryptedConnection
{
    // A connection file (*.enicq) is this class's XML, encrypted whole by CreateEncryption().
    public class EncryptedXmlConfigurationManager
    {
        /// <summary>
        /// Changing this makes files written before undecryptable.
        /// </summary>
        private const string EncryptionPassphrase = "elrirelEncryptedConnection";

        /// <summary>
        /// Stays in place when the XML has no ProxySettings element, leaving Mode at NoProxy.
        /// </summary>
        public ProxySettings ProxySettings { get; set; } = new ProxySettings();

        public static AesEncryptionRevised CreateEncryption()
        {
            return new AesEncryptionRevised
            {
                Encoding = Encoding.UTF8,
                EncryptionPassphrase = EncryptionPassphrase,
                KeySize = 256,
                BlockSize = 128,
                CipherMode = CipherMode.CBC
            };
        }

        public static EncryptedXmlConfigurationManager GetConfigurationManager(string path)
        {
            // Nothing here catches exceptions from decryption or deserialization.
            var xml = CreateEncryption().Decrypt(File.ReadAllText(path));
            using (var reader = new StringReader(xml))
            {
                return (EncryptedXmlConfigurationManager)new XmlSerializer(typeof(EncryptedXmlConfigurationManager)).Deserialize(reader);
            }
        }
    }
}
