/*
 * Hashes a value with BCrypt at a chosen work factor and checks a candidate against a stored hash.
 */
namespace garbeRex
{
    public class HashWrapper
    {
        /// <summary>
        /// The work factor is a base-2 exponent of rounds, so 10 means 1024.
        /// </summary>
        public static string Hash(string value, int workFactor = 10)
        {
            return BCrypt.Net.BCrypt.HashPassword(value, workFactor);
        }

        public static bool Verify(string candidate, string hashed)
        {
            return BCrypt.Net.BCrypt.Verify(candidate, hashed);
        }
    }
}
