/*
 * Encrypts and decrypts strings with Rijndael in CBC mode. The key is derived by PBKDF2 from a
 * passphrase and an ASCII salt, and the initialization vector is an ASCII string, all set as
 * properties. Encrypt and Decrypt convert between text and bytes with Encoding and leave the
 * cipher work to the base class. The base class calls GetTransform for a new encryptor or
 * decryptor on each call. Encoding, the passphrase, InitVector, SaltValue, KeySize and BlockSize
 * have no defaults and must be set before use.
 */
using System.Text;
using System.Security.Cryptography;

namespace garbeRex
{
    public class AesEncryptionClass: BaseEncryptionClass
    {
        public Encoding Encoding { get; set; }
        public string EncryptionPassphrase { get; set; }

        public string InitVector { get; set; }

        public string SaltValue { get; set; }

        public int KeySize { get; set; }
        public int BlockSize { get; set; }

        public PaddingMode PaddingMode { get; set; } = PaddingMode.PKCS7;

        public override string Encrypt(string plainText)
        {
            string result;
            // Empty input returns an empty string without building a transform, and a null string
            // throws on Length.
            if (plainText.Length > 0)
            {
                var plainTextBytes = Encoding.GetBytes(plainText);
                result = EncryptBytes(plainTextBytes);
            }

            else
            {
                result = "";
            }

            return result;
        }

        public override string Decrypt(string cipherText)
        {
            string result;
            if (cipherText.Length > 0)
            {
                var decryptedBytes = DecryptString(cipherText);
                result = Encoding.GetString(decryptedBytes, 0, decryptedBytes.Length);
            }
            else
            {
                result = "";
            }

            return result;
        }

        protected override ICryptoTransform GetTransform(bool encryptor = true)
        {
            var rijndaelManaged = new RijndaelManaged()
                                      {
                                          Mode = CipherMode.CBC,
                                          KeySize = KeySize,
                                          BlockSize = BlockSize,
                                          Padding = PaddingMode
                                      };

            // The IV byte count must equal BlockSize / 8, so a 128-bit block needs a 16-character
            // ASCII vector.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(InitVector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(SaltValue);
            var derivedPassword = new Rfc2898DeriveBytes(EncryptionPassphrase, saltValueBytes, 2);
            // KeySize is in bits, so 256 asks PBKDF2 for 32 key bytes.
            var key = derivedPassword.GetBytes(KeySize / 8);
            return encryptor == false ?
                    rijndaelManaged.CreateDecryptor(key, initVectorBytes) :
                    rijndaelManaged.CreateEncryptor(key, initVectorBytes);
        }
    }
}
