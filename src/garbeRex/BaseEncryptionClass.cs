/*
 * Defines the shared encrypt and decrypt pipeline. Subclasses supply GetTransform and may override
 * how cipher bytes become text and back. Encryption calls GetTransform and then
 * ConvertEncryptedBytesToString. Decryption calls GetCipherTextBytes before GetTransform(false),
 * so an override of the former can set state the transform needs.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace garbeRex
{
    public abstract class BaseEncryptionClass
    {
        public abstract string Encrypt(string plainText);

        public abstract string Decrypt(string cipherText);

        protected abstract ICryptoTransform GetTransform(bool encryptor = true);

        protected virtual byte[] GetCipherTextBytes(string cipherText)
        {
            return Convert.FromBase64String(cipherText);
        }

        protected virtual string ConvertEncryptedBytesToString(byte[] cipherBytes)
        {
            return Convert.ToBase64String(cipherBytes);
        }

        protected string EncryptBytes(byte[] bytes, int lengthModifier = 0)
        {
            var transform = GetTransform();
            // lengthModifier drops that many trailing bytes, so 10 bytes with a modifier of 2
            // encrypts only the first 8.
            var encryptedBytes = transform.TransformFinalBlock(bytes, 0, bytes.Length - lengthModifier);
            return ConvertEncryptedBytesToString(encryptedBytes);
        }

        protected byte[] DecryptString(string cipherText)
        {
            var cipherTextBytes = GetCipherTextBytes(cipherText);
            var transform = GetTransform(false);
            return transform.TransformFinalBlock(cipherTextBytes, 0, cipherTextBytes.Length);
        }

        public static byte[] CreateKey(
          string passphrase, byte[] salt,
          int iterations = 2, int keySize = 256)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(passphrase, salt, iterations))
            {
                // keySize is in bits, so the default 256 returns 32 bytes.
                return pbkdf2.GetBytes(keySize / 8);
            }
        }


    }
}
