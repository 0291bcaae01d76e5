/*
 * Encrypts and decrypts strings with Rijndael in a configurable cipher mode, making a new random
 * salt and IV for each encryption and carrying them inside the output. Encrypt fills SaltValue and
 * InitVector, and the base class then calls GetTransform and ConvertEncryptedBytesToString, which
 * puts salt then IV in front of the ciphertext before Base64 encoding. Decrypt reverses this:
 * GetCipherTextBytes splits the decoded bytes into salt, IV and ciphertext and overwrites the
 * properties before GetTransform derives the key. Because salt and IV pass between these calls
 * through instance properties, concurrent calls on one instance would overwrite each other's
 * values.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace garbeRex
{
    public class AesEncryptionRevised:BaseEncryptionClass
    {
       

        public Encoding Encoding { get; set; }
        public string EncryptionPassphrase { get; set; }

        public byte[] InitVector { get; set; }

        public byte[] SaltValue { get; set; }

        /// <summary>
        /// Passed to CreateKey as the PBKDF2 iteration count.
        /// </summary>
        public int Iterations { get; set; } = 2;

        public int KeySize { get; set; }
        public int BlockSize { get; set; }

        public PaddingMode PaddingMode { get; set; } = PaddingMode.PKCS7;
        public CipherMode CipherMode { get; set; }

       

        public override string Encrypt(string plainText)
        {
            string result;
            if (plainText.Length > 0)
            {
                // Must run before EncryptBytes, because GetTransform and
                // ConvertEncryptedBytesToString both read the salt and IV set here.
                InitializeSaltAndIv();
                var plainTextBytes = Encoding.GetBytes(plainText);
                result = EncryptBytes(plainTextBytes);
            }
            else
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// The salt comes from GenerateKey, so it is KeySize / 8 bytes long and the IV is BlockSize
        /// / 8 bytes. These are the lengths GetCipherTextBytes expects when it splits the data.
        /// </summary>
        private void InitializeSaltAndIv()
        {
            var rijndaelManaged = new RijndaelManaged
            {
                KeySize = KeySize,
                BlockSize = BlockSize
            };
            rijndaelManaged.GenerateIV();
            rijndaelManaged.GenerateKey();
            InitVector = rijndaelManaged.IV;
            SaltValue = rijndaelManaged.Key;
        }

        protected override string ConvertEncryptedBytesToString(byte[] cipherBytes)
        {
            // Layout is salt, then IV, then ciphertext. With KeySize 256 and BlockSize 128 that is
            // 32 salt bytes, 16 IV bytes, then the cipher bytes.
            var cipherBytesWithSaltAndIv = new byte[SaltValue.Length + InitVector.Length + cipherBytes.Length];
            Array.Copy(SaltValue, 0, cipherBytesWithSaltAndIv, 0, SaltValue.Length);
            Array.Copy(InitVector, 0, cipherBytesWithSaltAndIv, SaltValue.Length, InitVector.Length);
            Array.Copy(cipherBytes, 0, cipherBytesWithSaltAndIv, SaltValue.Length + InitVector.Length, cipherBytes.Length);
            return base.ConvertEncryptedBytesToString(cipherBytesWithSaltAndIv);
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

        protected override byte[] GetCipherTextBytes(string cipherText)
        {
            var cipherTextBytesWithSaltAndIv = base.GetCipherTextBytes(cipherText);

            // The lengths come from the current KeySize and BlockSize, so decryption needs the
            // same sizes that were used to encrypt.
            SaltValue = new byte[KeySize / 8];
            InitVector = new byte[BlockSize / 8];

            // If the decoded input is shorter than the salt and IV together, this length is
            // negative and creating the array throws.
            var cipherTextBytes = new byte[cipherTextBytesWithSaltAndIv.Length - SaltValue.Length - InitVector.Length];

            Array.Copy(cipherTextBytesWithSaltAndIv, 0, SaltValue, 0, SaltValue.Length);
            Array.Copy(cipherTextBytesWithSaltAndIv, SaltValue.Length, InitVector, 0, InitVector.Length);
            Array.Copy(cipherTextBytesWithSaltAndIv, SaltValue.Length + InitVector.Length, cipherTextBytes, 0, cipherTextBytes.Length);

            return cipherTextBytes;
        }

        protected override ICryptoTransform GetTransform(bool encryptor = true)
        {
            var rijndaelManaged = new RijndaelManaged()
            {
                Mode = CipherMode,
                KeySize = KeySize,
                BlockSize = BlockSize,
                Padding = PaddingMode
            };
            // The key depends on SaltValue, so during decryption it uses the salt that
            // GetCipherTextBytes has just read from the input.
            var key = CreateKey(EncryptionPassphrase, SaltValue, Iterations, KeySize);
            return encryptor == false ?
                    rijndaelManaged.CreateDecryptor(key, InitVector) :
                    rijndaelManaged.CreateEncryptor(key, InitVector);
        }

        
    }
}
