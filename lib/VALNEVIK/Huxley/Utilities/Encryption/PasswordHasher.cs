/*
 * Makes random salts and PBKDF2 hashes, both as Base64 strings; to check a password, call Hash
 * again with its stored salt and compare the two strings.
 */
using System;
using System.Security.Cryptography;

namespace VALNEVIK.Huxley.Utilities.Encryption
{
    /// <summary>Salted PBKDF2 hashes of passwords, so no password is stored as typed.</summary>
    public static class PasswordHasher
    {
        public static string NewSalt()
        {
            // 16 bytes encode as 24 Base64 characters.
            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            return Convert.ToBase64String(salt);
        }

        public static string Hash(string password, string salt)
        {
            // Uses 10,000 rounds and 32 output bytes; a null password counts as empty, and a salt
            // that is not Base64 throws FormatException.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password ?? string.Empty, Convert.FromBase64String(salt), 10000))
            {
                return Convert.ToBase64String(pbkdf2.GetBytes(32));
            }
        }
    }
}
