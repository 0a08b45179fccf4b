/*
 * Static helpers that produce a random nonce and a SHA-256 digest, both as strings.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Obvodor.Framework
{
    public static class Crypto
    {
        /// <summary>
        /// Fills length bytes from a cryptographic generator and returns Base64, so the string is
        /// longer than length: 32 bytes give 44 characters.
        /// </summary>
        public static string RandomNonce(int length)
        {
            var randomBytes = new byte[length];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomBytes);
            }
            return Convert.ToBase64String(randomBytes);
        }
        /// <summary>
        /// Hashes the UTF-8 bytes and writes each of the 32 digest bytes as two lowercase hex
        /// digits, giving 64 characters.
        /// </summary>
        public static string SHA256Hash(string value)
        {
            var sb = new StringBuilder();

            using (var hash = SHA256.Create())
            {
                Encoding enc = Encoding.UTF8;
                byte[] result = hash.ComputeHash(enc.GetBytes(value));

                foreach (byte b in result)
                    sb.Append(b.ToString("x2"));
            }

            return sb.ToString();
        }
    }
}
