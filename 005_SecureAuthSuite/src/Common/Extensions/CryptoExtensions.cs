/*
 * Supplies a Base64 random token from the operating system's cryptographic generator and a SHA-256
 * helper for byte arrays.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Secure.Auth.Suite.Common.Extensions
{
    public static class CryptoExtensions
    {

        public static string GenerateSecureRandom(int size = 24)
        {
            // Base64 yields four characters per three bytes, so the default 24 bytes give a
            // 32-character string; a size of zero gives an empty string and a negative size
            // throws.
            var data = new byte[size];
            using (var secureRandom = new RNGCryptoServiceProvider())
            {
                secureRandom.GetBytes(data);
            }
            return System.Convert.ToBase64String(data);
        }

        public static byte[] SHA256Hash(this byte[] data)
        {
            using (var crypt = SHA256.Create())
            {
                return crypt.ComputeHash(data);
            }
        }
    }
}
