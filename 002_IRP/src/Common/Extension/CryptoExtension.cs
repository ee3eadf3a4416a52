using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace IRP.Common.Extension
{
    /// <summary>
    /// IRP sharp Cryptographic extension method class.
    /// <para>This have extension methods to perform a set of crypto functions.</para>
    /// </summary>
    internal static class CryptoExtension
    {
        /// <summary>
        /// Generate a cryptographically secured random string.
        /// </summary>
        /// <param name="size">Size of the bytes to be used for ramdom genaration</param>
        /// <returns>a cryptographically secured random string</returns>
        internal static string GenerateSecureRandom(int size = 24)
        {
            // The Base64 text is longer than size; the default 24 bytes give exactly 32 characters
            // with no padding.
            byte[] randomBytes = new byte[size];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                rng.GetBytes(randomBytes);

            return Convert.ToBase64String(randomBytes);
        }

        /// <summary>
        /// Encrypt
        /// <para>Extension method to perform RSA or Elliptic Curve key based encryption.</para>
        /// </summary>
        /// <param name="cert">X509Certificate2 as public key for encryption</param>
        /// <param name="content">content to be encrypted</param>
        /// <returns>base 64 string of the encrypted content</returns>
        internal static string Encrypt(this X509Certificate2 cert, string content)
        {
            string response;
            // ASCII encoding turns every non-ASCII character into '?', so only ASCII content
            // survives encryption intact.
            byte[] contentBytes = Encoding.ASCII.GetBytes(content);
            using (RSA rsaPublicKey = cert.GetRSAPublicKey())
            using (ECDsa ecdsaPublicKey = cert.GetECDsaPublicKey())
            {
                // An RSA key in the certificate wins; the elliptic-curve branch runs only when no
                // RSA key is present.
                if (rsaPublicKey != null)
                {
                    using (cert.PublicKey.Key)
                    {
                        // PKCS#1 v1.5 padding limits the plaintext to the key size in bytes minus
                        // 11, for example 245 bytes for a 2048-bit key.
                        response = rsaPublicKey.Encrypt(contentBytes, RSAEncryptionPadding.Pkcs1).ToB64();
                    }
                }
                else
                {
                    // The certificate's ECDSA public point is reused as an ECDH public key on the
                    // same curve.
                    ECDiffieHellmanPublicKey pubKey = ECDiffieHellman.Create(ecdsaPublicKey.ExportParameters(false)).PublicKey;
                    // A fresh ephemeral key pair on the certificate's curve is made for each call,
                    // so every output carries its own public point.
                    using (ECDiffieHellman secretKey = ECDiffieHellman.Create(pubKey.ExportParameters().Curve))
                    {

                        ECParameters ecPrivParm = secretKey.ExportParameters(false);
                        int x_len = ecPrivParm.Q.X.Length;
                        // Uncompressed point layout: one 0x04 byte, then X, then Y, each x_len
                        // bytes; for P-256 that is 1 + 32 + 32 = 65 bytes.
                        byte[] ourPublicKeyCompressed = new byte[x_len * 2 + 1];
                        ourPublicKeyCompressed[0] = 0x04;
                        Buffer.BlockCopy(ecPrivParm.Q.X, 0, ourPublicKeyCompressed, 1, x_len);
                        Buffer.BlockCopy(ecPrivParm.Q.Y, 0, ourPublicKeyCompressed, 1 + x_len, x_len);

                        // The two counters give the encryption key and the MAC key different
                        // SHA-256 derivations from the same shared secret.
                        byte[] prefix = new byte[] { 0x00, 0x00, 0x00, 0x01 };
                        byte[] suffix = new byte[] { 0x00, 0x00, 0x00, 0x02 };
                        byte[] encryKey = secretKey.DeriveKeyFromHash(pubKey, HashAlgorithmName.SHA256, null, prefix);
                        byte[] hmacKey = secretKey.DeriveKeyFromHash(pubKey, HashAlgorithmName.SHA256, null, suffix);

                        byte[] cipherText;
                        using (Aes aes = Aes.Create())
                        using (ICryptoTransform encryptor = aes.CreateEncryptor(encryKey, new byte[16]))
                        {
                            if (!encryptor.CanTransformMultipleBlocks)
                            {
                                throw new InvalidOperationException();
                            }
                            cipherText = encryptor.TransformFinalBlock(contentBytes, 0, contentBytes.Length);
                        }

                        // Compute the MAC over the cipher text
                        byte[] hmac;
                        using (HMACSHA256 sha256 = new HMACSHA256(hmacKey))
                        {
                            hmac = sha256.ComputeHash(cipherText);
                        }
                        // Output layout is ephemeral point, then cipher text, then a 32-byte
                        // HMAC-SHA256 tag; a reader must split it in that order.
                        response = ourPublicKeyCompressed.Concat(cipherText).Concat(hmac).ToArray().ToB64();
                    }
                }
            }
            return response;
        }
    }
}
