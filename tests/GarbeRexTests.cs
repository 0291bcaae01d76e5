/*
 * Pins the behaviour of the garbeRex types: both AES classes round-trip, the revised one embeds
 * salt and IV and gives a new cipher text per call, hashes verify only their own text, and tokens
 * join as key=value pairs.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using garbeRex;
using Xunit;

namespace tests
{
    public class GarbeRexTests
    {
        /// <summary>
        /// Each call gives a separate instance with the same settings, so decrypting with another
        /// one shows nothing is kept between calls.
        /// </summary>
        private static AesEncryptionRevised CreateRevised()
        {
            return new AesEncryptionRevised
            {
                Encoding = Encoding.UTF8,
                EncryptionPassphrase = "secret",
                KeySize = 256,
                BlockSize = 128,
                CipherMode = CipherMode.CBC
            };
        }

        [Fact]
        public void AesEncryptionClassRoundTripsAndKeepsTheEmptyText()
        {
            var aes = new AesEncryptionClass
            {
                Encoding = Encoding.UTF8,
                EncryptionPassphrase = "secret",
                InitVector = "0123456789abcdef",
                SaltValue = "saltsalt",
                KeySize = 256,
                BlockSize = 128
            };

            // The second text spans several 128-bit blocks and holds a non-ASCII letter.
            foreach (var text in new[] { "hello", "a longer text, über 16 bytes" })
            {
                var cipherText = aes.Encrypt(text);
                Assert.NotEqual(text, cipherText);
                Assert.Equal(text, aes.Decrypt(cipherText));
            }
            // Empty text maps to empty text in both directions.
            Assert.Equal("", aes.Encrypt(""));
            Assert.Equal("", aes.Decrypt(""));

            aes.PaddingMode = PaddingMode.None;
            // These 16 characters are 16 UTF-8 bytes, exactly one 128-bit block, so with no
            // padding nothing is added.
            var unpadded = aes.Encrypt("0123456789abcdef");
            Assert.Equal(24, unpadded.Length); // one block, no padding block
            Assert.Equal("0123456789abcdef", aes.Decrypt(unpadded));
        }

        [Fact]
        public void AesEncryptionRevisedCarriesSaltAndIvInTheCipherText()
        {
            var aes = CreateRevised();
            var cipherText = aes.Encrypt("hello");

            Assert.Equal("hello", CreateRevised().Decrypt(cipherText));
            // Encrypting the same text again gives a different cipher text.
            Assert.NotEqual(cipherText, aes.Encrypt("hello"));
            aes.Decrypt(cipherText);
            // Decrypting on the same instance must not make the next Encrypt repeat the earlier
            // result.
            Assert.NotEqual(cipherText, aes.Encrypt("hello"));

            aes.PaddingMode = PaddingMode.None;
            Assert.Equal(88, aes.Encrypt("0123456789abcdef").Length); // salt, IV and one block
        }

        [Fact]
        public void HashWrapperVerifiesOnlyTheHashedText()
        {
            var hash = HashWrapper.Hash("hello", 4);

            Assert.True(HashWrapper.Verify("hello", hash));
            // Changing the case of one letter is enough to fail verification.
            Assert.False(HashWrapper.Verify("hellO", hash));
        }

        [Fact]
        public void ParameterizedTokenJoinsItsParameters()
        {
            var token = new ParameterizedToken
            {
                Parameters = new Dictionary<string, string> { { "a", "1" }, { "b", "2" } },
                EncodingType = Encoding.Unicode
            };

            Assert.Equal("a=1&b=2", token.ToString());
            Assert.Equal(Encoding.Unicode.GetBytes("a=1&b=2"), token.ToByteArray());
        }
    }
}
