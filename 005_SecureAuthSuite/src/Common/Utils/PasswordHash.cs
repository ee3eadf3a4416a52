/*
 * Produces a Base64 string derived with PBKDF2 from freshly generated random bytes and a salt
 * given by the caller.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Secure.Auth.Suite.Common.Utils
{
    public static class PasswordHash
    {
        // Create a Hash
        public static string CreateHash(string salt, int byteSize = 24, int iterations = 1000)
        {
            // Each salt character is encoded as ASCII, and Rfc2898DeriveBytes throws if the salt
            // is shorter than 8 bytes.
            var saltBytes = Encoding.ASCII.GetBytes(salt);

            var randomBytes = new byte[byteSize];
            new RNGCryptoServiceProvider().GetBytes(randomBytes);
            // The Base64 text of the random bytes serves as the PBKDF2 password, so each call
            // returns a different value for the same salt. The default 24 output bytes become 32
            // Base64 characters.
            var randomDataContent = Convert.ToBase64String(randomBytes);

            return Convert.ToBase64String(PBKDF2(randomDataContent, saltBytes, iterations, byteSize));
        }

        private static byte[] PBKDF2(string password, byte[] salt, int iterations, int outputBytes)
        {
            return new Rfc2898DeriveBytes(password, salt)
            {
                IterationCount = iterations
            }.GetBytes(outputBytes);
        }
    }
}
