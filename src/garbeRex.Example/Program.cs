/*
 * For each text after the passphrase, prints both AES classes' cipher texts with their round trips
 * and a hash with its check, then joins all texts into one ParameterizedToken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace garbeRex.Example
{
    public class Program
    {
        // Usage: garbeRex.Example PASSPHRASE TEXT...
        public static void Main(string[] args)
        {
            // At least one argument is required; with none, args[0] throws.
            var passphrase = args[0];
            var texts = args.Skip(1).ToArray();
            // Uses a fixed IV and salt, while the revised class is given neither.
            var aes = new AesEncryptionClass
            {
                Encoding = Encoding.UTF8,
                EncryptionPassphrase = passphrase,
                InitVector = "0123456789abcdef",
                SaltValue = "garbeRexSalt",
                KeySize = 256,
                BlockSize = 128
            };

            foreach (var text in texts)
            {
                Console.WriteLine("Text:                  " + text);
                var cipherText = aes.Encrypt(text);
                Console.WriteLine("AesEncryptionClass:    " + cipherText + " -> " + aes.Decrypt(cipherText));
                // A fresh instance can decrypt this, since the revised cipher text carries its own
                // salt and IV.
                var revisedCipherText = CreateRevised(passphrase).Encrypt(text);
                Console.WriteLine("AesEncryptionRevised:  " + revisedCipherText + " -> " + CreateRevised(passphrase).Decrypt(revisedCipherText));
                var hash = HashWrapper.Hash(text);
                Console.WriteLine("HashWrapper:           " + hash + " -> Verify: " + HashWrapper.Verify(text, hash));
            }

            var token = new ParameterizedToken
            {
                Parameters = new Dictionary<string, string>(),
                EncodingType = Encoding.UTF8
            };
            // With only a passphrase, the token has no parameters.
            for (var i = 0; i < texts.Length; i++)
            {
                // Keys number the texts from 1, so the arguments "pw x y" give the parameters 1=x
                // and 2=y.
                token.Parameters.Add((i + 1).ToString(), texts[i]);
            }
            Console.WriteLine("ParameterizedToken:    " + token);
        }

        private static AesEncryptionRevised CreateRevised(string passphrase)
        {
            return new AesEncryptionRevised
            {
                Encoding = Encoding.UTF8,
                EncryptionPassphrase = passphrase,
                KeySize = 256,
                BlockSize = 128,
                CipherMode = CipherMode.CBC
            };
        }
    }
}
