/*
 * Lists the symmetric crypto choices: output encoding, padding, cipher mode and key derivation
 * algorithm.
 */
using SBASN1;
using SBASN1Tree;
using SBCipherUtils;
using SBConstants;
using SBPEM;
using SBUtils;
using SBEAX;
using SBCustomCrypto;
using SBPBKDF2;
using SBCTR;
using SBGCM;
using SBKeyStorage;
using SBKeyDerivation;
using System.Security.Cryptography.X509Certificates;

namespace SBSymmetricCrypto
{
    public enum TSBSymmetricCryptoEncoding { skeBinary, skeBase64 }

	public enum TSBSymmetricCipherPadding { cpNone, cpPKCS5, cpANSIX923 }

    /// <summary>
    /// cmChaCha20Poly1305 is an alias with the same value as cmAEADChaCha20Poly1305, so the two
    /// names compare equal.
    /// </summary>
    public enum TSBSymmetricCryptoMode { cmDefault, cmECB, cmCBC, cmCTR, cmCFB8, cmGCM, cmCCM, cmAEADChaCha20Poly1305, cmCWC, cmChaCha20Poly1305 = cmAEADChaCha20Poly1305 }

    public enum TSBKeyDerivationAlgorithm { kdaPKCS5v2, kdaBCrypt, kdaSCrypt, kdaArgon2d, kdaArgon2i, kdaArgon2id }
}
