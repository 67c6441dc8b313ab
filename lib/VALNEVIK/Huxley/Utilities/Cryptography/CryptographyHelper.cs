/*
 * Hashes a string's UTF-8 bytes with SHA-256 and writes the 32-byte digest as 64 hex characters,
 * so equal text always gives equal output.
 */
using System.Security.Cryptography;
using System.Text;

namespace VALNEVIK.Huxley.Utilities.Cryptography
{
    public static class CryptographyHelper
    {
        /// <summary>The SHA-256 hash of the text's UTF-8 bytes, as lower-case hexadecimal.</summary>
        public static string GenerateSHA256HashedTextAsHexadecimal(string text)
        {
            using (var sha = SHA256.Create())
            {
                var hex = new StringBuilder();
                foreach (var b in sha.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    // x2 pads each byte to two digits, so byte 10 becomes 0a rather than a.
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
