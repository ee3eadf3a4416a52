/*
 * Performs the asymmetric and hashing steps of message processing. It wraps a content key for a
 * recipient certificate with RSA PKCS#1, RSA-OAEP or GOST2001 and unwraps it again, verifies DSA,
 * ECDSA, GOST2001 and RSA-PSS signatures over a precomputed digest, and computes HMACs and
 * digests. FillRecipient fills a recipient record and calls EncryptKey, which dispatches on the
 * certificate's algorithm. DecryptKey instead dispatches on the recipient's key encryption OID, or
 * hands the work to a remote-decrypt event. The digest routines pick one data source (a byte
 * range, an ASN.1 data source, or the content parts of signed or authenticated data) and feed
 * every hash function from it through a shared DigestContext, while progress flows through
 * DoProgress and a cancel raises a user-cancelled error. Most methods create fresh crypto and
 * key-material objects per call, free them in finally blocks, and report failure as false unless
 * DefaultExceptionHandler asks for a rethrow.
 */
using System;
using SBASN1Tree;
using SBHashFunction;
using SBUtils;
using SBPublicKeyCrypto;
using SBLists;
using SBSymmetricCrypto;
using SBConstants;
using SBRSA;
using SBPKCS7;
using SBX509;
using SBCustomCrypto;
using SBAlgorithmIdentifier;
using SBCryptoProv;
using SBBaseClasses;
using SBDumper;
using SBTypes;

namespace SBMessages
{
    /// <title>SBMessages: Unit Information</title>
    /// <summary>
    /// The SBMessages unit features the TElMessageProcessor component, which is used for CMS 
    /// (Cryptographic Message Syntax) operations.
    /// </summary>
    [PopulateAsyncMethods(true)]
    public class TElMessageProcessor : TSBControlBase
    {
        /// <summary>
        /// Error code carried by the exception that RaiseCancelledByUserError throws when a
        /// progress handler asks to stop.
        /// </summary>
        private const int SB_MSGERROR_USER_CANCELLED = 8213;
        /// <summary>
        /// Sentinel meaning no explicit OAEP hash was chosen: EncryptRSAOAEP then does not set a
        /// hash, DecryptRSAOAEP replaces it with the recipient identifier's hash or SHA-1, and
        /// FillRecipient picks one from the certificate or uses SHA-256.
        /// </summary>
        private const int SB_ALGORITHM_CNT_RSAOAEPDEFAULT = 32767;
        /// <summary>
        /// Hash ids used as OAEP fallbacks: SHA-1 when unwrapping a key, SHA-256 when building a
        /// new recipient.
        /// </summary>
        private const int SB_ALGORITHM_DGST_SHA1 = 28929;
        private const int SB_ALGORITHM_DGST_SHA256 = 28932;
        /// <summary>
        /// MGF identifier written into the parameters of new RSA-OAEP recipients.
        /// </summary>
        private const int SB_ALGORITHM_ID_MGF1 = 513;
        /// <summary>
        /// Certificate algorithm ids compared against CertAlgorithmId and GetPKAlgorithmByOID
        /// results to choose between the RSA, RSA-OAEP and GOST2001 paths.
        /// </summary>
        private const int SB_CERT_ALGORITHM_ID_RSAENCRYPTION = 0;
        private const int SB_CERT_ALGORITHM_ID_RSAOAEPENCRYPTION = 12;
        private const int SB_CERT_ALGORITHM_ID_GOST2001 = 24;
        /// <summary>
        /// Exact byte length of a GOST2001 public key as saved by SavePublic; EncryptGOST2001 and
        /// DecryptGOST2001 reject any other size.
        /// </summary>
        private const int SB_GOST_KEY_FIXED_SIZE = 64;
        /// <summary>
        /// Universal ASN.1 tag bytes for BIT STRING, OCTET STRING, OBJECT IDENTIFIER and
        /// constructed SEQUENCE; 0xA0 below is the constructed context-specific [0] tag.
        /// </summary>
        private const int SB_ASN1_BIT_STRING = 0x03;
        private const int SB_ASN1_OCTETSTRING = 0x04;
        private const int SB_ASN1_OBJECT = 0x06;
        private const int SB_ASN1_SEQUENCE = 0x30;
        private const int SB_ASN1_A0 = 0xA0;

        /// <summary>
        /// When true, DecryptKey does no local decryption and asks FOnRemoteDecrypt to supply the
        /// content key.
        /// </summary>
        protected internal bool FRemoteDecryption;
        protected internal TSBMessageDecryptorRemoteDecryptEvent FOnRemoteDecrypt;
        /// <summary>
        /// Progress handler invoked by DoProgress; its ref argument acts as a cancel flag.
        /// </summary>
        protected internal TSBProgressEvent FOnProgress;
        /// <summary>
        /// Last error message, with its code and supplementary code, stored by CalculateDigest when
        /// it swallows an exception and exposed through ErrorInfo.
        /// </summary>
        protected internal string FErrorInfo;
        protected internal int FErrorInfoCode;
        protected internal int FErrorInfoSupplCode;
        /// <summary>
        /// Provider manager passed to every crypto, key-material and hash object created here; a
        /// null manager is passed on as is.
        /// </summary>
        protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
        /// <summary>
        /// When true, AlignEncrypted left-pads RSA results to the modulus length.
        /// </summary>
        protected internal bool FAlignEncryptedKey;
        /// <summary>
        /// Hash override for RSA-OAEP; the constructor sets it to the sentinel that means no
        /// override.
        /// </summary>
        protected internal int FOAEPHashAlgorithm;
        /// <summary>
        /// GOST parameter set; FillRecipient fills it from the first GOST2001 certificate it meets
        /// while the field is empty.
        /// </summary>
        protected internal byte[] FGOSTParamSet;
        /// <summary>
        /// Sends certificates with the plain RSA algorithm id down the OAEP path, in both
        /// EncryptKey and FillRecipient.
        /// </summary>
        protected bool FUseOAEP;
        protected internal void SetGOSTParamSet(byte[] V)
        {
            FGOSTParamSet = SBUtils.__Global.CloneArray(V);
        }

        /// <summary>
        /// Returns true to continue and false to stop. The handler receives a flag that starts as
        /// false and sets it to true to cancel, so with no handler attached the result is always
        /// true. With several handlers combined on OnProgress, each sees the flag left by the one
        /// before it, so the last handler to write decides.
        /// </summary>
        protected internal bool DoProgress(long Total, long Current)
        {
            bool retValue;

            retValue = false;
            if (FOnProgress != null)
            {
                FOnProgress(this, Total, Current, ref retValue);
            }
            retValue = !retValue;
            return retValue;
        }

        /// <summary>
        /// Every cancellation path in this class calls this. Its distinct exception type lets
        /// CalculateDigest rethrow it unchanged instead of turning it into an empty result.
        /// </summary>
        protected internal void RaiseCancelledByUserError()
        {
            throw new EElMessageUserCancelledError(SB_MSGERROR_USER_CANCELLED, "Cancelled by user");
        }

        /// <summary>
        /// Returns EK left-padded with zero bytes to the length of the certificate's RSA public
        /// modulus when alignment is on and EK is shorter; otherwise returns CloneArray(EK).
        /// Example: a 256-byte modulus and a 255-byte EK give a 256-byte result, with a zero at
        /// index 0 and EK in bytes 1 to 255. When alignment is on, the certificate's key material
        /// is read as RSA.
        /// </summary>
        protected byte[] AlignEncrypted(byte[] EK, TElX509Certificate Certificate)
        {
            byte[] retValue = default;
            int ekLength = EK != null ? EK.Length : 0;
            bool align = false;
            if (FAlignEncryptedKey)
            {
                var modulus = (Certificate.KeyMaterial as TElRSAKeyMaterial).PublicModulus;
                // Padding is applied only when EK is strictly shorter than the modulus; a result
                // of equal or greater length is passed through unpadded.
                align = ekLength < (modulus != null ? modulus.Length : 0);
            }
            if (align)
            {
                var modulus = (Certificate.KeyMaterial as TElRSAKeyMaterial).PublicModulus;
                int n = modulus != null ? modulus.Length : 0;
                SBUtils.__Global.SetLength(ref retValue, n);
                SBUtils.__Global.FillChar(retValue, retValue != null ? retValue.Length : 0, (byte)0, 0);
                // Copying to offset n minus ekLength right-aligns EK, so the big-endian integer
                // value stays the same while the new leading bytes remain zero.
                SBUtils.__Global.SBMove(EK, 0, retValue, n - ekLength, ekLength);
            }
            else
            {
                retValue = SBUtils.__Global.CloneArray(EK);
            }
            return retValue;
        }

        /// <summary>
        /// Wraps Key with RSA in PKCS#1 mode under the certificate's public key. A fresh
        /// TElRSAKeyMaterial receives the certificate's key through Assign, and both objects are
        /// freed on every exit. An exception gives false unless DefaultExceptionHandler asks for a
        /// rethrow.
        /// </summary>
        protected bool EncryptRSA(byte[] Key, TElX509Certificate Certificate, ref byte[] EncryptedKey)
        {
            TElRSAPublicKeyCrypto CryptoRSAAsym = default;
            TElRSAKeyMaterial RSAPrivateKeyMaterial = default;
            int outsize;

            bool retValue = false;
            try
            {
                CryptoRSAAsym = new TElRSAPublicKeyCrypto(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                try
                {
                    RSAPrivateKeyMaterial = new TElRSAKeyMaterial(FCryptoProviderManager);
                    try
                    {
                        RSAPrivateKeyMaterial.Assign(Certificate.KeyMaterial);
                        CryptoRSAAsym.KeyMaterial = RSAPrivateKeyMaterial;
                        CryptoRSAAsym.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
                        // Two-pass sizing: the first Encrypt runs with a zero output size so that
                        // outsize reports the needed length, the buffer is sized to that length,
                        // the second Encrypt writes the result, and the last SetLength trims to
                        // the length actually written.
                        outsize = 0;
                        CryptoRSAAsym.Encrypt(Key, 0, Key != null ? Key.Length : 0, ref EncryptedKey, 0, ref outsize);
                        SBUtils.__Global.SetLength(ref EncryptedKey, outsize);
                        CryptoRSAAsym.Encrypt(Key, 0, Key != null ? Key.Length : 0, ref EncryptedKey, 0, ref outsize);
                        SBUtils.__Global.SetLength(ref EncryptedKey, outsize);
                    }
                    finally
                    {
                        {
                            var obj = (object)RSAPrivateKeyMaterial;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            RSAPrivateKeyMaterial = (TElRSAKeyMaterial)obj;
                        }
                    }
                }
                finally
                {
                    {
                        var obj = (object)CryptoRSAAsym;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        CryptoRSAAsym = (TElRSAPublicKeyCrypto)obj;
                    }
                }
                // Reached only when no exception escaped the nested try blocks, so true means
                // EncryptedKey holds the wrapped key.
                retValue = true;
            }
            catch (Exception E)
            {
                // DefaultExceptionHandler decides whether to rethrow or swallow; when it swallows,
                // retValue stays false.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Same flow as EncryptRSA but in OAEP mode. HashAlg is set on both the key material and
        /// the crypto object unless it is the sentinel, in which case this method sets no hash.
        /// FillRecipient passes the same hash it writes into the recipient's OAEP parameters.
        /// </summary>
        protected bool EncryptRSAOAEP(byte[] Key, TElX509Certificate Certificate, int HashAlg, ref byte[] EncryptedKey)
        {
            TElRSAPublicKeyCrypto CryptoRSAAsym = default;
            TElRSAKeyMaterial RSAPrivateKeyMaterial = null;
            int outsize;

            bool retValue = false;
            try
            {
                CryptoRSAAsym = new TElRSAPublicKeyCrypto(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                try
                {
                    RSAPrivateKeyMaterial = new TElRSAKeyMaterial(FCryptoProviderManager);
                    try
                    {
                        RSAPrivateKeyMaterial.Assign(Certificate.KeyMaterial);
                        CryptoRSAAsym.KeyMaterial = RSAPrivateKeyMaterial;
                        CryptoRSAAsym.CryptoType = TSBRSAPublicKeyCryptoType.rsapktOAEP;
                        if (HashAlg != SB_ALGORITHM_CNT_RSAOAEPDEFAULT)
                        {
                            RSAPrivateKeyMaterial.HashAlgorithm = HashAlg;
                            CryptoRSAAsym.HashAlgorithm = HashAlg;
                        }
                        // Same two-pass sizing as EncryptRSA: query the length with a zero size,
                        // allocate, encrypt again, then trim.
                        outsize = 0;
                        CryptoRSAAsym.Encrypt(Key, 0, Key != null ? Key.Length : 0, ref EncryptedKey, 0, ref outsize);
                        SBUtils.__Global.SetLength(ref EncryptedKey, outsize);
                        CryptoRSAAsym.Encrypt(Key, 0, Key != null ? Key.Length : 0, ref EncryptedKey, 0, ref outsize);
                        SBUtils.__Global.SetLength(ref EncryptedKey, outsize);
                    }
                    finally
                    {
                        {
                            var obj = (object)RSAPrivateKeyMaterial;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            RSAPrivateKeyMaterial = (TElRSAKeyMaterial)obj;
                        }
                    }
                }
                finally
                {
                    {
                        var obj = (object)CryptoRSAAsym;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        CryptoRSAAsym = (TElRSAPublicKeyCrypto)obj;
                    }
                }
                retValue = true;
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Wraps Key for a GOST2001 recipient. It generates a fresh key pair on the recipient's
        /// parameter sets, hands the recipient certificate's public key to the crypto object
        /// through EphemeralKey, and encrypts, then reads CEKMAC and UKM from the crypto object.
        /// The wrapped key, MAC, encryption parameter set, generated public key and UKM are written
        /// as the DER structure that DecryptGOST2001 parses. Returns false if encryption yields
        /// nothing or the generated public key is not 64 bytes.
        /// </summary>
        protected bool EncryptGOST2001(byte[] Key, TElX509Certificate Certificate, ref byte[] EncryptedKey)
        {
            var retValue = false;
            byte[] EphemeralKeyMs = null;
            byte[] UKM;
            byte[] CEK = null;
            byte[] PublicKeyBuf = null;
            TElGOST2001KeyMaterial KeyMaterial;
            TElGOST2001PublicKeyCrypto Crypto;
            byte[] EncryptionParamSetTag = null;
            int tempSize;
            TElASN1ConstrainedTag Root;
            TElASN1ConstrainedTag Seq;
            TElASN1ConstrainedTag Inner;
            TElASN1SimpleTag t;

            UKM = SBUtils.__Global.EmptyArray();
            try
            {
                KeyMaterial = new TElGOST2001KeyMaterial();
                Crypto = new TElGOST2001PublicKeyCrypto();
                try
                {
                    // The generated key pair takes its parameter, digest and encryption parameter
                    // sets from the recipient certificate's GOST2001 key material.
                    KeyMaterial.ParamSet = (Certificate.KeyMaterial as TElGOST2001KeyMaterial).ParamSet;
                    KeyMaterial.DigestParamSet = (Certificate.KeyMaterial as TElGOST2001KeyMaterial).DigestParamSet;
                    KeyMaterial.EncryptionParamSet = (Certificate.KeyMaterial as TElGOST2001KeyMaterial).EncryptionParamSet;
                    KeyMaterial.Generate();
                    Crypto.KeyMaterial = KeyMaterial;
                    // The buffer is sized to 64 bytes before SavePublic writes the certificate's
                    // public key into it.
                    tempSize = SB_GOST_KEY_FIXED_SIZE;
                    SBUtils.__Global.SetLength(ref PublicKeyBuf, tempSize);
                    (Certificate.KeyMaterial as TElGOST2001KeyMaterial).SavePublic(ref PublicKeyBuf, 0, ref tempSize);
                    Crypto.EphemeralKey = PublicKeyBuf;
                    // Two-pass sizing as in the RSA methods. A zero length after the second pass
                    // returns false; the finally blocks still free the objects and release the
                    // arrays.
                    tempSize = 0;
                    Crypto.Encrypt(Key, 0, Key != null ? Key.Length : 0, ref CEK, 0, ref tempSize);
                    SBUtils.__Global.SetLength(ref CEK, tempSize);
                    Crypto.Encrypt(Key, 0, Key != null ? Key.Length : 0, ref CEK, 0, ref tempSize);
                    SBUtils.__Global.SetLength(ref CEK, tempSize);
                    if (tempSize == 0)
                    {
                        return retValue;
                    }
                    // These are read only after Encrypt has run, and both go into the output
                    // structure.
                    EphemeralKeyMs = Crypto.CEKMAC;
                    UKM = Crypto.UKM;
                    // The buffer is reused for the generated key's public part, which becomes the
                    // ephemeral public key in the output; any length other than 64 ends the method
                    // with false.
                    tempSize = SB_GOST_KEY_FIXED_SIZE;
                    SBUtils.__Global.SetLength(ref PublicKeyBuf, tempSize);
                    KeyMaterial.SavePublic(ref PublicKeyBuf, 0, ref tempSize);
                    if (tempSize != SB_GOST_KEY_FIXED_SIZE)
                    {
                        return retValue;
                    }
                }
                finally
                {
                    {
                        var obj = (object)KeyMaterial;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        KeyMaterial = (TElGOST2001KeyMaterial)obj;
                    }
                    {
                        var obj = (object)Crypto;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        Crypto = (TElGOST2001PublicKeyCrypto)obj;
                    }
                }
                // Builds SEQUENCE { SEQUENCE { OCTET STRING wrapped key, OCTET STRING MAC }, [0] {
                // OBJECT IDENTIFIER encryption parameter set, [0] { algorithm identifier SEQUENCE,
                // BIT STRING ephemeral public key }, OCTET STRING UKM } }. DecryptGOST2001 checks
                // exactly this nesting, order and these tags, so any change here must be mirrored
                // there.
                Root = TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    Root.TagId = SB_ASN1_SEQUENCE;
                    Seq = Root.GetField(Root.AddField(true)) as TElASN1ConstrainedTag;
                    Seq.TagId = SB_ASN1_SEQUENCE;
                    t = Seq.GetField(Seq.AddField(false)) as TElASN1SimpleTag;
                    t.TagId = SB_ASN1_OCTETSTRING;
                    t.Content = CEK;
                    t = Seq.GetField(Seq.AddField(false)) as TElASN1SimpleTag;
                    t.TagId = SB_ASN1_OCTETSTRING;
                    t.Content = EphemeralKeyMs;
                    Seq = Root.GetField(Root.AddField(true)) as TElASN1ConstrainedTag;
                    Seq.TagId = SB_ASN1_A0;
                    t = Seq.GetField(Seq.AddField(false)) as TElASN1SimpleTag;
                    t.TagId = SB_ASN1_OBJECT;
                    // The OID comes from the certificate's key material, not from FGOSTParamSet.
                    t.Content = (Certificate.KeyMaterial as TElGOST2001KeyMaterial).EncryptionParamSet;
                    Inner = Seq.GetField(Seq.AddField(true)) as TElASN1ConstrainedTag;
                    Inner.TagId = SB_ASN1_A0;
                    // An empty constrained field is added first so that SaveToTag can write the
                    // certificate's public key algorithm identifier into index 0.
                    Inner.AddField(true);
                    Certificate.PublicKeyAlgorithmIdentifier.SaveToTag(Inner.GetField(0) as TElASN1ConstrainedTag);
                    t = Inner.GetField(Inner.AddField(false)) as TElASN1SimpleTag;
                    t.TagId = SB_ASN1_BIT_STRING;
                    // The BIT STRING content is a zero unused-bits byte, then a DER OCTET STRING
                    // header (tag 0x04 and a one-byte length), then the key. With the 64-byte key
                    // this gives 67 bytes: 00 04 40 followed by the key. A single short-form
                    // length byte only covers lengths up to 127, which the 64-byte check above
                    // keeps.
                    SBUtils.__Global.SetLength(ref EncryptionParamSetTag, (PublicKeyBuf != null ? PublicKeyBuf.Length : 0) + 3);
                    SBUtils.__Global.SBMove(PublicKeyBuf, 0, EncryptionParamSetTag, 3, PublicKeyBuf != null ? PublicKeyBuf.Length : 0);
                    EncryptionParamSetTag[0] = 0;
                    EncryptionParamSetTag[1] = (byte)4;
                    EncryptionParamSetTag[2] = (byte)(PublicKeyBuf != null ? PublicKeyBuf.Length : 0);
                    t.Content = EncryptionParamSetTag;
                    t = Seq.GetField(Seq.AddField(false)) as TElASN1SimpleTag;
                    t.TagId = SB_ASN1_OCTETSTRING;
                    t.Content = SBUtils.__Global.CloneArray(UKM);
                    // Two-pass sizing again: the first SaveToBuffer reports the DER length, the
                    // buffer is sized, and the second call writes the encoding.
                    tempSize = 0;
                    Root.SaveToBuffer(ref EncryptedKey, 0, ref tempSize);
                    SBUtils.__Global.SetLength(ref EncryptedKey, tempSize);
                    Root.SaveToBuffer(ref EncryptedKey, 0, ref tempSize);
                    SBUtils.__Global.SetLength(ref EncryptedKey, tempSize);
                    retValue = true;
                }
                finally
                {
                    {
                        var obj = (object)Root;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        Root = (TElASN1ConstrainedTag)obj;
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early false returns inside the inner try.
                SBUtils.__Global.ReleaseArrays(ref CEK, ref UKM, ref EphemeralKeyMs, ref PublicKeyBuf, ref EncryptionParamSetTag);
            }
            return retValue;
        }

        /// <summary>
        /// Signs a precomputed digest with RSA in PKCS#1 mode, using key material copied from
        /// Certificate. HashFuncOID, the hash id derived from the same OID, and UseAlgorithmPrefix
        /// tell the crypto object which hash goes with the digest, while InputIsHash marks Digest
        /// as an existing hash. Unlike the sibling methods, retValue starts as true and becomes
        /// false only when an exception is swallowed.
        /// </summary>
        protected bool SignRSA(TElX509Certificate Certificate, byte[] Digest, byte[] OID,
            ref byte[] EncryptedDigest)
        {
            int outsize;
            TElRSAPublicKeyCrypto CryptoRsaAsym = default;
            TElRSAKeyMaterial RsaPrivateKeyMaterial = default;

            var retValue = true;
            try
            {
                CryptoRsaAsym = new TElRSAPublicKeyCrypto(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                try
                {
                    RsaPrivateKeyMaterial = new TElRSAKeyMaterial(FCryptoProviderManager);
                    try
                    {
                        RsaPrivateKeyMaterial.Assign(Certificate.KeyMaterial);
                        CryptoRsaAsym.KeyMaterial = RsaPrivateKeyMaterial;
                        CryptoRsaAsym.UseAlgorithmPrefix = true;
                        CryptoRsaAsym.HashFuncOID = OID;
                        CryptoRsaAsym.HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(OID, false);
                        CryptoRsaAsym.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
                        CryptoRsaAsym.InputIsHash = true;
                        // Two-pass sizing of the signature buffer, as in EncryptRSA.
                        outsize = 0;
                        CryptoRsaAsym.SignDetached(Digest, 0, Digest != null ? Digest.Length : 0, ref EncryptedDigest, 0, ref outsize);
                        SBUtils.__Global.SetLength(ref EncryptedDigest, outsize);
                        CryptoRsaAsym.SignDetached(Digest, 0, Digest != null ? Digest.Length : 0, ref EncryptedDigest, 0, ref outsize);
                        SBUtils.__Global.SetLength(ref EncryptedDigest, outsize);
                    }
                    finally
                    {
                        {
                            var obj = (object)RsaPrivateKeyMaterial;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            RsaPrivateKeyMaterial = (TElRSAKeyMaterial)obj;
                        }
                    }
                }
                finally
                {
                    {
                        var obj = (object)CryptoRsaAsym;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        CryptoRsaAsym = (TElRSAPublicKeyCrypto)obj;
                    }
                }
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }
                retValue = false;
            }
            return retValue;
        }

        /// <summary>
        /// Unwraps a recipient's encrypted content key with RSA, using the certificate's key
        /// material copied into a fresh object. Unlike DecryptRSAOAEP, no crypto type is set here.
        /// The recipient's encrypted key goes through CloneArray before decryption, and a swallowed
        /// exception gives false.
        /// </summary>
        protected bool DecryptRSA(TElX509Certificate Certificate, TElPKCS7Recipient Recipient,
            ref byte[] Key)
        {
            byte[] Decrypted;
            int outsize;
            TElRSAPublicKeyCrypto CryptoRsaAsym = null;
            TElRSAKeyMaterial RsaPrivateKeyMaterial = null;

            var retValue = false;
            try
            {
                CryptoRsaAsym = new TElRSAPublicKeyCrypto(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                try
                {
                    RsaPrivateKeyMaterial = new TElRSAKeyMaterial(FCryptoProviderManager);
                    try
                    {
                        RsaPrivateKeyMaterial.Assign(Certificate.KeyMaterial);
                        CryptoRsaAsym.KeyMaterial = RsaPrivateKeyMaterial;
                        Decrypted = SBUtils.__Global.CloneArray(Recipient.EncryptedKey);
                        // Two-pass sizing: Key is resized in place through ref to the length the
                        // first Decrypt reports, then filled and trimmed.
                        outsize = 0;
                        CryptoRsaAsym.Decrypt(Decrypted, 0, Decrypted != null ? Decrypted.Length : 0, ref Key, 0, ref outsize);
                        SBUtils.__Global.SetLength(ref Key, outsize);
                        CryptoRsaAsym.Decrypt(Decrypted, 0, Decrypted != null ? Decrypted.Length : 0, ref Key, 0, ref outsize);
                        SBUtils.__Global.SetLength(ref Key, outsize);
                        retValue = true;
                    }
                    finally
                    {
                        {
                            var obj = (object)RsaPrivateKeyMaterial;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            RsaPrivateKeyMaterial = (TElRSAKeyMaterial)obj;
                        }
                    }
                }
                finally
                {
                    {
                        var obj = (object)CryptoRsaAsym;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        CryptoRsaAsym = (TElRSAPublicKeyCrypto)obj;
                    }
                }
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Unwraps an RSA-OAEP encrypted key. When the recipient carries an OAEP algorithm
        /// identifier, its MGF hash, hash and label configure both the key material and the crypto
        /// object, and OAEPHashAlgorithm overrides the identifier's hash when it is not the
        /// sentinel. Without such an identifier, only the OAEP mode is set.
        /// </summary>
        protected bool DecryptRSAOAEP(TElX509Certificate Certificate, TElPKCS7Recipient Recipient, ref byte[] Key)
        {
            byte[] Decrypted;
            int outsize;
            TElRSAPublicKeyCrypto CryptoRsaAsym = null;
            TElRSAKeyMaterial RsaPrivateKeyMaterial = null;
            TElRSAOAEPAlgorithmIdentifier alg;
            
            bool retValue;
            try
            {
                CryptoRsaAsym = new TElRSAPublicKeyCrypto(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                try
                {
                    RsaPrivateKeyMaterial = new TElRSAKeyMaterial(FCryptoProviderManager);
                    try
                    {
                        RsaPrivateKeyMaterial.Assign(Certificate.KeyMaterial);
                        if (Recipient.KeyEncryptionAlgorithmIdentifier is TElRSAOAEPAlgorithmIdentifier)
                        {
                            alg = Recipient.KeyEncryptionAlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier;
                            RsaPrivateKeyMaterial.MGFAlgorithm = SBConstants.__Global.MGF1AlgorithmByHash(alg.MGFHashAlgorithm);
                            // Examples: with OAEPHashAlgorithm at the sentinel and an identifier
                            // whose hash is also the sentinel, the check below gives
                            // SB_ALGORITHM_DGST_SHA1. With the sentinel and an identifier naming
                            // SHA-256, SHA-256 is used. Any explicit OAEPHashAlgorithm wins over
                            // the identifier.
                            if (OAEPHashAlgorithm == SB_ALGORITHM_CNT_RSAOAEPDEFAULT)
                            {
                                RsaPrivateKeyMaterial.HashAlgorithm = alg.HashAlgorithm;
                            }
                            else
                            {
                                RsaPrivateKeyMaterial.HashAlgorithm = OAEPHashAlgorithm;
                            }
                            if (RsaPrivateKeyMaterial.HashAlgorithm == SB_ALGORITHM_CNT_RSAOAEPDEFAULT)
                            {
                                RsaPrivateKeyMaterial.HashAlgorithm = SB_ALGORITHM_DGST_SHA1;
                            }
                            // Copied from the key material after the fallbacks, so the crypto
                            // object gets the resolved hash rather than the raw identifier value.
                            CryptoRsaAsym.MGFAlgorithm = RsaPrivateKeyMaterial.MGFAlgorithm;
                            CryptoRsaAsym.HashAlgorithm = RsaPrivateKeyMaterial.HashAlgorithm;
                            // The OAEP label must equal the one used when the key was wrapped, so
                            // it is read from the recipient's identifier.
                            CryptoRsaAsym.StrLabel = (Recipient.KeyEncryptionAlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier).StrLabel;
                        }
                        CryptoRsaAsym.KeyMaterial = RsaPrivateKeyMaterial;
                        CryptoRsaAsym.CryptoType = TSBRSAPublicKeyCryptoType.rsapktOAEP;
                        Decrypted = SBUtils.__Global.CloneArray(Recipient.EncryptedKey);
                        outsize = 0;
                        CryptoRsaAsym.Decrypt(Decrypted, 0, Decrypted != null ? Decrypted.Length : 0, ref Key, 0, ref outsize);
                        SBUtils.__Global.SetLength(ref Key, outsize);
                        CryptoRsaAsym.Decrypt(Decrypted, 0, Decrypted != null ? Decrypted.Length : 0, ref Key, 0, ref outsize);
                        SBUtils.__Global.SetLength(ref Key, outsize);
                        retValue = true;
                    }
                    finally
                    {
                        {
                            var obj = (object)RsaPrivateKeyMaterial;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            RsaPrivateKeyMaterial = (TElRSAKeyMaterial)obj;
                        }
                    }
                }
                finally
                {
                    {
                        var obj = (object)CryptoRsaAsym;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        CryptoRsaAsym = (TElRSAPublicKeyCrypto)obj;
                    }
                }
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }
                retValue = false;
            }
            return retValue;
        }

        /// <summary>
        /// Recovers the digest from an RSA signature using the certificate's public modulus and
        /// exponent. GetRSAParams is first called with empty buffers to learn both lengths, then
        /// again to fill them. If the RSA output parses as ASN.1, it must be a SEQUENCE of two
        /// fields whose second is a primitive OCTET STRING, and that content is returned. Output
        /// that does not parse is returned whole. There is no catch, so exceptions reach the
        /// caller.
        /// </summary>
        protected bool DecryptRSAForSigner(TElX509Certificate Certificate, TElPKCS7Signer Signer, ref byte[] Digest)
        {
            byte[] ExponentBuffer = null;
            byte[] ModulusBuffer = null;
            var tempSize1 = 0;
            var tempSize2 = 0;
            byte[] outBuffer = null;
            var tempSize = 0;
            TElASN1ConstrainedTag Seq;

            var retValue = false;
            try
            {
                SBUtils.__Global.SetLength(ref ExponentBuffer, tempSize1);
                SBUtils.__Global.SetLength(ref ModulusBuffer, tempSize2);
                Certificate.GetRSAParams(ref ModulusBuffer, ref tempSize2, ref ExponentBuffer, ref tempSize1);
                // Either reported length being zero or less ends with false before any buffer is
                // filled.
                if (tempSize1 <= 0 || tempSize2 <= 0)
                {
                    return retValue;
                }
                SBUtils.__Global.SetLength(ref ExponentBuffer, tempSize1);
                SBUtils.__Global.SetLength(ref ModulusBuffer, tempSize2);
                if (!Certificate.GetRSAParams(ref ModulusBuffer, ref tempSize2, ref ExponentBuffer, ref tempSize1))
                {
                    return retValue;
                }
                // The output buffer starts at the modulus length, since an RSA result is never
                // longer than the modulus; it is trimmed to what Decrypt wrote.
                tempSize = tempSize2;
                SBUtils.__Global.SetLength(ref outBuffer, tempSize);
                if (!SBRSA.__Global.Decrypt(Signer.EncryptedDigest, ModulusBuffer, ExponentBuffer, ref outBuffer, ref tempSize, null))
                {
                    return retValue;
                }
                SBUtils.__Global.SetLength(ref outBuffer, tempSize);
                Seq = TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    // The parsed top-level element is read as field 0 of Seq; it must be
                    // constrained, tagged SEQUENCE and have exactly two fields, matching a
                    // DigestInfo of algorithm identifier and digest.
                    if (Seq.LoadFromBuffer(outBuffer))
                    {
                        if (Seq.Count <= 0 || !Seq.GetField(0).IsConstrained)
                        {
                            return retValue;
                        }
                        var inner = Seq.GetField(0) as TElASN1ConstrainedTag;
                        if (inner.TagId != SB_ASN1_SEQUENCE || inner.Count != 2)
                        {
                            return retValue;
                        }
                        if (inner.GetField(1).IsConstrained || inner.GetField(1).TagId != SB_ASN1_OCTETSTRING)
                        {
                            return retValue;
                        }
                        var digestTag = inner.GetField(1) as TElASN1SimpleTag;
                        Digest = digestTag.Content;
                    }
                    else
                    {
                        // Output that is not valid ASN.1 is taken to be the bare digest.
                        Digest = outBuffer;
                    }
                }
                finally
                {
                    {
                        var obj = (object)Seq;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        Seq = (TElASN1ConstrainedTag)obj;
                    }
                }
                retValue = true;
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref ExponentBuffer, ref ModulusBuffer);
            }
            return retValue;
        }

        /// <summary>
        /// Unwraps a GOST2001 content key from the structure EncryptGOST2001 writes. Each level is
        /// checked for field count and tags, and any mismatch returns false. The algorithm
        /// identifier stored with the sender's ephemeral key must match the recipient's key
        /// encryption identifier in its public key, encryption and digest parameter sets. The
        /// ephemeral key, UKM and MAC then go to a GOST crypto object holding the certificate's key
        /// material, and success requires a non-empty result.
        /// </summary>
        protected bool DecryptGOST2001(TElX509Certificate Certificate, TElPKCS7Recipient Recipient, ref byte[] Key)
        {
            var retValue = false;
            byte[] Decrypted;
            int tempSize = 0;
            TElAlgorithmIdentifier alg;
            TElASN1ConstrainedTag Wrapper = default(TElASN1ConstrainedTag);
            TElASN1ConstrainedTag t;
            TElGOST2001PublicKeyCrypto Cipher;
            TElGOST3410AlgorithmIdentifier KPA;
            TElGOST3410AlgorithmIdentifier GAI;
            byte[] SenderUKM;
            byte[] EncryptedCEK;
            byte[] CEKMAC;
            byte[] EphemeralKeyMs;
            
            Decrypted = SBUtils.__Global.CloneArray(Recipient.EncryptedKey);
            Wrapper = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // A negative result skips all parsing and returns false without throwing.
                if (Wrapper.LoadFromBufferSingle(Decrypted, 0, Decrypted != null ? Decrypted.Length : 0) >= 0)
                {
                    if (Wrapper.Count != 1 || !Wrapper.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
                    {
                        return retValue;
                    }
                    t = Wrapper.GetField(0) as TElASN1ConstrainedTag;
                    if (t.Count != 2 || !t.GetField(0).CheckType(SB_ASN1_SEQUENCE, true) || !t.GetField(1).CheckType(SB_ASN1_A0, true))
                    {
                        return retValue;
                    }
                    t = t.GetField(0) as TElASN1ConstrainedTag;
                    // The inner SEQUENCE may have two or three fields; only the first two, the
                    // wrapped key and its MAC, are read, so a third field is accepted and ignored.
                    if (t.Count < 2 || t.Count > 3)
                    {
                        return retValue;
                    }
                    if (!t.GetField(0).CheckType(SB_ASN1_OCTETSTRING, false))
                    {
                        return retValue;
                    }
                    EncryptedCEK = (t.GetField(0) as TElASN1SimpleTag).Content;
                    if (!t.GetField(1).CheckType(SB_ASN1_OCTETSTRING, false))
                    {
                        return retValue;
                    }
                    CEKMAC = (t.GetField(1) as TElASN1SimpleTag).Content;
                    // Navigation restarts from Wrapper because t was reused for the inner
                    // SEQUENCE. This step reaches the [0] element that holds the OID, the nested
                    // [0] and the UKM.
                    t = (Wrapper.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag;
                    if (t.Count != 3)
                    {
                        return retValue;
                    }
                    if (!t.GetField(0).CheckType(SB_ASN1_OBJECT, false))
                    {
                        return retValue;
                    }
                    if (!t.GetField(2).CheckType(SB_ASN1_OCTETSTRING, false))
                    {
                        return retValue;
                    }
                    SenderUKM = (t.GetField(2) as TElASN1SimpleTag).Content;
                    if (!t.GetField(1).CheckType(SB_ASN1_A0, true))
                    {
                        return retValue;
                    }
                    t = ((Wrapper.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag;
                    if (t.Count != 2 || !t.GetField(0).CheckType(SB_ASN1_SEQUENCE, true) || !t.GetField(1).CheckType(SB_ASN1_BIT_STRING, false))
                    {
                        return retValue;
                    }
                    alg = TElAlgorithmIdentifier.CreateFromTag(t.GetField(0) as TElASN1ConstrainedTag);
                    if (alg == null)
                    {
                        return retValue;
                    }
                    try
                    {
                        if (!(alg is TElGOST3410AlgorithmIdentifier))
                        {
                            return retValue;
                        }
                        KPA = alg as TElGOST3410AlgorithmIdentifier;
                        GAI = Recipient.KeyEncryptionAlgorithmIdentifier as TElGOST3410AlgorithmIdentifier;
                        // All three parameter sets must be byte-equal, so a key agreed on
                        // different parameters is rejected before any decryption.
                        if (!SBUtils.__Global.CompareContent(KPA.PublicKeyParamSet, GAI.PublicKeyParamSet) ||
                            !SBUtils.__Global.CompareContent(KPA.EncryptionParamSet, GAI.EncryptionParamSet) ||
                            !SBUtils.__Global.CompareContent(KPA.DigestParamSet, GAI.DigestParamSet))
                        {
                            return retValue;
                        }
                    }
                    finally
                    {
                        {
                            var obj = (object)alg;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            alg = (TElAlgorithmIdentifier)obj;
                        }
                    }
                    // The BIT STRING content passes through TrimZeros and then
                    // ASN1ReadSimpleValue, and the result must be exactly 64 bytes. In the layout
                    // EncryptGOST2001 writes, that content is a zero byte followed by an encoded
                    // OCTET STRING holding the key.
                    EphemeralKeyMs = SBUtils.__Global.TrimZeros((t.GetField(1) as TElASN1SimpleTag).Content);
                    EphemeralKeyMs = SBASN1Tree.__Global.ASN1ReadSimpleValue(EphemeralKeyMs, ref tempSize);
                    if ((EphemeralKeyMs != null ? EphemeralKeyMs.Length : 0) != SB_GOST_KEY_FIXED_SIZE)
                    {
                        return retValue;
                    }
                    Cipher = new TElGOST2001PublicKeyCrypto();
                    try
                    {
                        // The recipient certificate's key material is used directly, while the
                        // ephemeral key, UKM and MAC all come from the sender's structure.
                        Cipher.KeyMaterial = Certificate.KeyMaterial;
                        Cipher.EphemeralKey = EphemeralKeyMs;
                        Cipher.UKM = SenderUKM;
                        Cipher.CEKMAC = CEKMAC;
                        // tempSize is reset because ASN1ReadSimpleValue wrote into it; the two
                        // Decrypt passes then size and fill Key.
                        tempSize = 0;
                        Cipher.Decrypt(EncryptedCEK, 0, EncryptedCEK != null ? EncryptedCEK.Length : 0, ref Key, 0, ref tempSize);
                        SBUtils.__Global.SetLength(ref Key, tempSize);
                        Cipher.Decrypt(EncryptedCEK, 0, EncryptedCEK != null ? EncryptedCEK.Length : 0, ref Key, 0, ref tempSize);
                        SBUtils.__Global.SetLength(ref Key, tempSize);
                        retValue = tempSize > 0;
                    }
                    finally
                    {
                        {
                            var obj = (object)Cipher;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            Cipher = (TElGOST2001PublicKeyCrypto)obj;
                        }
                    }
                }
            }
            finally
            {
                {
                    var obj = (object)Wrapper;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    Wrapper = (TElASN1ConstrainedTag)obj;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Verifies a DSA signature over a precomputed digest with the certificate's key material
        /// copied into a fresh object. InputIsHash marks Digest as already hashed. A VerifyDetached
        /// result of zero counts as valid; any other result, or a swallowed exception, gives false.
        /// </summary>
        protected bool VerifyDSA(TElX509Certificate Certificate, TElPKCS7Signer Signer, byte[] Digest)
        {
            TElDSAPublicKeyCrypto CryptoDsaAsym = null;
            TElDSAKeyMaterial private_key = null;

            var retValue = false;
            try
            {
                CryptoDsaAsym = new TElDSAPublicKeyCrypto(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                try
                {
                    private_key = new TElDSAKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                    try
                    {
                        private_key.Assign(Certificate.KeyMaterial);
                        CryptoDsaAsym.InputIsHash = true;
                        CryptoDsaAsym.KeyMaterial = private_key;
                        retValue = CryptoDsaAsym.VerifyDetached(Digest, 0, Digest != null ? Digest.Length : 0, Signer.EncryptedDigest, 0, Signer.EncryptedDigest != null ? Signer.EncryptedDigest.Length : 0) == 0;
                    }
                    finally
                    {
                        {
                            var obj = (object)private_key;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            private_key = (TElDSAKeyMaterial)obj;
                        }
                    }
                }
                finally
                {
                    {
                        var obj = (object)CryptoDsaAsym;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        CryptoDsaAsym = (TElDSAPublicKeyCrypto)obj;
                    }
                }
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }
            }
            return retValue;
        }

        /// <summary>
        /// ECDSA counterpart of VerifyDSA. The crypto object is created for the signer's digest
        /// encryption algorithm, and its hash is set from the signer's digest algorithm OID; zero
        /// from VerifyDetached means valid.
        /// </summary>
        protected bool VerifyECDSA(TElX509Certificate Certificate, TElPKCS7Signer Signer, byte[] Digest)
        {
            TElECDSAPublicKeyCrypto CryptoECDSAAsym = null;
            TElECKeyMaterial ECPrivateKeyMaterial = default;

            var retValue = false;
            try
            {
                CryptoECDSAAsym = new TElECDSAPublicKeyCrypto(Signer.DigestEncryptionAlgorithm, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                try
                {
                    ECPrivateKeyMaterial = new TElECKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                    try
                    {
                        ECPrivateKeyMaterial.Assign(Certificate.KeyMaterial);
                        CryptoECDSAAsym.InputIsHash = true;
                        CryptoECDSAAsym.KeyMaterial = ECPrivateKeyMaterial;
                        CryptoECDSAAsym.HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Signer.DigestAlgorithm, false);
                        retValue = CryptoECDSAAsym.VerifyDetached(Digest, 0, Digest != null ? Digest.Length : 0, Signer.EncryptedDigest, 0, Signer.EncryptedDigest != null ? Signer.EncryptedDigest.Length : 0) == 0;
                    }
                    finally
                    {
                        {
                            var obj = (object)ECPrivateKeyMaterial;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            ECPrivateKeyMaterial = (TElECKeyMaterial)obj;
                        }
                    }
                }
                finally
                {
                    {
                        var obj = (object)CryptoECDSAAsym;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        CryptoECDSAAsym = (TElECDSAPublicKeyCrypto)obj;
                    }
                }
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }
            }
            return retValue;
        }

        /// <summary>
        /// GOST2001 counterpart of VerifyECDSA, configured the same way from the signer's digest
        /// encryption and digest algorithms.
        /// </summary>
        protected bool VerifyGOST2001(TElX509Certificate Certificate, TElPKCS7Signer Signer, byte[] Digest)
        {
            TElGOST2001PublicKeyCrypto CryptoGOSTAsym = null;
            TElGOST2001KeyMaterial GOSTPrivateKeyMaterial = null;

            var retValue = false;
            try
            {
                CryptoGOSTAsym = new TElGOST2001PublicKeyCrypto(Signer.DigestEncryptionAlgorithm, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                try
                {
                    GOSTPrivateKeyMaterial = new TElGOST2001KeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                    try
                    {
                        GOSTPrivateKeyMaterial.Assign(Certificate.KeyMaterial);
                        CryptoGOSTAsym.InputIsHash = true;
                        CryptoGOSTAsym.KeyMaterial = GOSTPrivateKeyMaterial;
                        CryptoGOSTAsym.HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Signer.DigestAlgorithm, false);
                        retValue = CryptoGOSTAsym.VerifyDetached(Digest, 0, Digest != null ? Digest.Length : 0, Signer.EncryptedDigest, 0, Signer.EncryptedDigest != null ? Signer.EncryptedDigest.Length : 0) == 0;
                    }
                    finally
                    {
                        {
                            var obj = (object)GOSTPrivateKeyMaterial;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            GOSTPrivateKeyMaterial = (TElGOST2001KeyMaterial)obj;
                        }
                    }
                }
                finally
                {
                    {
                        var obj = (object)CryptoGOSTAsym;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        CryptoGOSTAsym = (TElGOST2001PublicKeyCrypto)obj;
                    }
                }
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Verifies an RSA-PSS signature over a precomputed digest, with the hash and salt size
        /// supplied by the caller rather than read from the signer. The certificate's key material
        /// is assigned to the crypto object as is, without the fresh key-material object and Assign
        /// call that the other RSA methods use. Only the crypto object is freed afterwards.
        /// </summary>
        protected bool VerifyRSAPSS(TElX509Certificate Certificate, TElPKCS7Signer Signer,
            byte[] Digest, int HashAlgorithm, int SaltSize)
        {
            bool retValue;
            TElRSAPublicKeyCrypto CryptoRSAAsym = null;

            retValue = false;
            try
            {
                CryptoRSAAsym = new TElRSAPublicKeyCrypto(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                try
                {
                    CryptoRSAAsym.KeyMaterial = Certificate.KeyMaterial;
                    CryptoRSAAsym.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
                    CryptoRSAAsym.HashAlgorithm = HashAlgorithm;
                    CryptoRSAAsym.SaltSize = SaltSize;
                    CryptoRSAAsym.InputIsHash = true;
                    retValue = CryptoRSAAsym.VerifyDetached(Digest, 0, Digest != null ? Digest.Length : 0, Signer.EncryptedDigest, 0, Signer.EncryptedDigest != null ? Signer.EncryptedDigest.Length : 0) == 0;
                }
                finally
                {
                    {
                        var obj = (object)CryptoRSAAsym;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        CryptoRSAAsym = (TElRSAPublicKeyCrypto)obj;
                    }
                }
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Chooses the key wrapping routine from the certificate's algorithm. An RSA-OAEP
        /// certificate, or a plain RSA certificate when FUseOAEP is set, uses OAEP; other plain RSA
        /// certificates use PKCS#1, GOST2001 certificates use GOST, and anything else gives false.
        /// HashAlg only matters on the OAEP path.
        /// </summary>
        protected bool EncryptKey(byte[] Key, TElX509Certificate Certificate, int HashAlg, ref byte[] EncryptedKey)
        {
            bool retValue;

            if ((SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) == SB_CERT_ALGORITHM_ID_RSAENCRYPTION && FUseOAEP) ||
                (SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) == SB_CERT_ALGORITHM_ID_RSAOAEPENCRYPTION))
            {
                retValue = EncryptRSAOAEP(Key, Certificate, HashAlg, ref EncryptedKey);
            }
            else if (SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) == SB_CERT_ALGORITHM_ID_RSAENCRYPTION)
            {
                retValue = EncryptRSA(Key, Certificate, ref EncryptedKey);
            }
            else if (SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) == SB_CERT_ALGORITHM_ID_GOST2001)
            {
                retValue = EncryptGOST2001(Key, Certificate, ref EncryptedKey);
            }
            else
            {
                retValue = false;
            }
            return retValue;
        }

        /// <summary>
        /// Unwraps a recipient's content key. In remote mode the FOnRemoteDecrypt handler fills
        /// Key, and success only means Key is non-empty afterwards. Otherwise the routine is chosen
        /// from the recipient's key encryption OID rather than the certificate's algorithm, unlike
        /// EncryptKey, and unknown algorithms give false.
        /// </summary>
        protected bool DecryptKey(TElX509Certificate Certificate, TElPKCS7Recipient Recipient, ref byte[] Key)
        {
            int PKAlg;
            bool retValue;

            if (FRemoteDecryption)
            {
                retValue = false;
                if (FOnRemoteDecrypt != null)
                {
                    FOnRemoteDecrypt(this, Recipient, Certificate, ref Key);
                }
                retValue = Key != null && Key.Length > 0;
            }
            else
            {
                PKAlg = SBConstants.__Global.GetPKAlgorithmByOID(Recipient.KeyEncryptionAlgorithm);
                if (PKAlg == SB_CERT_ALGORITHM_ID_RSAENCRYPTION)
                {
                    retValue = DecryptRSA(Certificate, Recipient, ref Key);
                }
                else if (PKAlg == SB_CERT_ALGORITHM_ID_RSAOAEPENCRYPTION)
                {
                    retValue = DecryptRSAOAEP(Certificate, Recipient, ref Key);
                }
                else if (PKAlg == SB_CERT_ALGORITHM_ID_GOST2001)
                {
                    retValue = DecryptGOST2001(Certificate, Recipient, ref Key);
                }
                else
                {
                    retValue = false;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Unwraps the recipient's key into a symmetric key-material object, using a public-key
        /// crypto object that the factory creates from the recipient's key encryption OID. That
        /// object's DecryptKey receives the encrypted key together with the content encryption
        /// algorithm and its parameters. A result that is not TElSymmetricKeyMaterial raises an
        /// error, and the catch turns it into Key = null and false unless DefaultExceptionHandler
        /// asks for a rethrow.
        /// </summary>
        protected bool ImportEncryptedSymmetricKey(TElX509Certificate Certificate, TElPKCS7Recipient Recipient,
            TElPKCS7EncryptedContent EncryptedContent, ref TElSymmetricKeyMaterial Key)
        {
            TElPublicKeyCrypto CipherObj = null;
            TElPublicKeyCryptoFactory CipherFactory = default;
            byte[] EncryptedKey;
            TElKeyMaterial KeyObj;

            bool retValue = false;
            try
            {
                CipherFactory = new TElPublicKeyCryptoFactory(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                try
                {
                    CipherObj = CipherFactory.CreateInstance(Recipient.KeyEncryptionAlgorithm);
                }
                finally
                {
                    {
                        var obj = (object)CipherFactory;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        CipherFactory = (TElPublicKeyCryptoFactory)obj;
                    }
                }
                try
                {
                    CipherObj.KeyMaterial = Certificate.KeyMaterial;
                    EncryptedKey = SBUtils.__Global.CloneArray(Recipient.EncryptedKey);
                    KeyObj = CipherObj.DecryptKey(EncryptedKey, 0, EncryptedKey != null ? EncryptedKey.Length : 0, EncryptedContent.ContentEncryptionAlgorithm, EncryptedContent.ContentEncryptionAlgorithmParams);
                    if (!(KeyObj is TElSymmetricKeyMaterial))
                    {
                        // The check comes before assignment, so Key never receives a non-symmetric
                        // key object.
                        throw new ESecureBlackboxError("");
                    }
                    Key = KeyObj as TElSymmetricKeyMaterial;
                    retValue = true;
                }
                finally
                {
                    {
                        var obj = (object)CipherObj;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        CipherObj = (TElPublicKeyCrypto)obj;
                    }
                }
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }
                // On a swallowed failure, Key is set to null, so callers see both false and no
                // key.
                Key = null;
            }
            return retValue;
        }

        /// <summary>
        /// Prepares a recipient entry for Certificate and wraps Key for it. The recipient is
        /// identified by the certificate's issuer name and original serial number, with version 0.
        /// The key encryption algorithm, its parameters and the encrypted key are then set for
        /// RSA-OAEP, plain RSA or GOST2001. It returns false for an unsupported algorithm or a
        /// failed wrap, and by then the issuer fields have already been written.
        /// </summary>
        protected bool FillRecipient(TElPKCS7Recipient Recipient, TElX509Certificate Certificate, byte[] Key)
        {
            bool retValue;
            int MDAlg;
            byte[] EncryptedKey = null;
            byte[] OriginalSN;
            TElRSAOAEPAlgorithmIdentifier alg;

            retValue = false;
            Recipient.Version = 0;
            OriginalSN = SBX509.__Global.GetOriginalSerialNumber(Certificate);
            Recipient.Issuer.SerialNumber = OriginalSN;
            // The issuer name is copied attribute by attribute, keeping each OID, value, tag and
            // group, so the recipient's issuer has the same structure as the certificate's.
            Recipient.Issuer.Issuer.Count = Certificate.IssuerRDN.Count;
            {
                var stop = Certificate.IssuerRDN.Count - 1;
                for (var i = 0; i <= stop; i++)
                {
                    Recipient.Issuer.Issuer.set_OIDs(i, SBUtils.__Global.CloneArray(Certificate.IssuerRDN.get_OIDs(i)));
                    Recipient.Issuer.Issuer[i] = SBUtils.__Global.CloneArray(Certificate.IssuerRDN[i]);
                    Recipient.Issuer.Issuer.set_Tags(i, Certificate.IssuerRDN.get_Tags(i));
                    Recipient.Issuer.Issuer.set_Groups(i, Certificate.IssuerRDN.get_Groups(i));
                }
            }
            // Same OAEP condition as EncryptKey, so the parameters written here describe the path
            // EncryptKey will take.
            if ((SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) == SB_CERT_ALGORITHM_ID_RSAENCRYPTION && FUseOAEP) ||
                (SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) == SB_CERT_ALGORITHM_ID_RSAOAEPENCRYPTION))
            {
                alg = new TElRSAOAEPAlgorithmIdentifier();
                try
                {
                    // Examples: a plain RSA certificate with FUseOAEP set and OAEPHashAlgorithm at
                    // the sentinel gets SB_ALGORITHM_DGST_SHA256. An RSA-OAEP certificate with the
                    // sentinel uses the hash behind its key's MGF algorithm. Any explicit
                    // OAEPHashAlgorithm is used for both kinds of certificate.
                    if (SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) == SB_CERT_ALGORITHM_ID_RSAOAEPENCRYPTION &&
                        OAEPHashAlgorithm == SB_ALGORITHM_CNT_RSAOAEPDEFAULT)
                    {
                        MDAlg = SBConstants.__Global.HashAlgorithmByMGF1((Certificate.KeyMaterial as TElRSAKeyMaterial).MGFAlgorithm);
                    }
                    else if (OAEPHashAlgorithm == SB_ALGORITHM_CNT_RSAOAEPDEFAULT)
                    {
                        MDAlg = SB_ALGORITHM_DGST_SHA256;
                    }
                    else
                    {
                        MDAlg = OAEPHashAlgorithm;
                    }
                    // The identifier starts as a copy of the certificate's public key algorithm
                    // identifier, then MGF1 and the chosen hash are set for both the mask and the
                    // message hash before WriteParameters encodes them.
                    alg.Assign(Certificate.PublicKeyAlgorithmIdentifier);
                    alg.MGF = SB_ALGORITHM_ID_MGF1;
                    alg.MGFHashAlgorithm = MDAlg;
                    alg.HashAlgorithm = MDAlg;
                    alg.WriteDefaults = true;
                    Recipient.KeyEncryptionAlgorithm = (byte[])SBConstants.__Global.SB_OID_RSAOAEP;
                    Recipient.KeyEncryptionAlgorithmParams = alg.WriteParameters();
                }
                finally
                {
                    {
                        var obj = (object)alg;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        alg = (TElRSAOAEPAlgorithmIdentifier)obj;
                    }
                }
                // MDAlg is passed on so the key is wrapped with the same hash written into the
                // parameters. alg is already freed, but only its encoded parameters were kept.
                if (!EncryptKey(Key, Certificate, MDAlg, ref EncryptedKey))
                {
                    return retValue;
                }
                // RSA results go through AlignEncrypted; the GOST result below does not.
                Recipient.EncryptedKey = AlignEncrypted(EncryptedKey, Certificate);
            }
            else if (SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) == SB_CERT_ALGORITHM_ID_RSAENCRYPTION)
            {
                // Plain RSA records the OID that GetOIDByPKAlgorithm gives for the RSA id, with
                // empty parameters. It passes the sentinel hash, which EncryptKey does not forward
                // to EncryptRSA.
                Recipient.KeyEncryptionAlgorithm = SBConstants.__Global.GetOIDByPKAlgorithm(SB_CERT_ALGORITHM_ID_RSAENCRYPTION);
                Recipient.KeyEncryptionAlgorithmParams = SBUtils.__Global.EmptyArray();
                if (!EncryptKey(Key, Certificate, SB_ALGORITHM_CNT_RSAOAEPDEFAULT, ref EncryptedKey))
                {
                    return retValue;
                }
                Recipient.EncryptedKey = AlignEncrypted(EncryptedKey, Certificate);
            }
            else if (SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) == SB_CERT_ALGORITHM_ID_GOST2001)
            {
                // A new GOST identifier, copied from the certificate's, becomes the recipient's
                // key encryption identifier, and its OID and encoded parameters are also stored in
                // the separate recipient fields.
                Recipient.KeyEncryptionAlgorithmIdentifier = new TElGOST3410AlgorithmIdentifier();
                Recipient.KeyEncryptionAlgorithmIdentifier.Assign(Certificate.PublicKeyAlgorithmIdentifier);
                Recipient.KeyEncryptionAlgorithm = Recipient.KeyEncryptionAlgorithmIdentifier.AlgorithmOID;
                Recipient.KeyEncryptionAlgorithmParams = Recipient.KeyEncryptionAlgorithmIdentifier.WriteParameters();
                // FGOSTParamSet is filled only while it is empty, so on a reused instance the
                // first GOST2001 certificate's encryption parameter set stays in place for later
                // recipients.
                if ((FGOSTParamSet != null ? FGOSTParamSet.Length : 0) == 0)
                {
                    FGOSTParamSet = (Certificate.PublicKeyAlgorithmIdentifier as TElGOST3410AlgorithmIdentifier).EncryptionParamSet;
                }
                if (!EncryptKey(Key, Certificate, SB_ALGORITHM_CNT_RSAOAEPDEFAULT, ref EncryptedKey))
                {
                    return retValue;
                }
                Recipient.EncryptedKey = EncryptedKey;
            }
            else
            {
                return retValue;
            }
            retValue = true;
            return retValue;
        }

        /// <summary>
        /// Computes an HMAC with algorithm MacAlg, keyed by Key. Input comes from the first
        /// available source: Buffer (Size bytes from StartIndex) when not null, else DataSource in
        /// 64 KiB chunks, else the content parts of PKCS7Data when it is TElPKCS7AuthenticatedData.
        /// With no source, Mac is left unchanged and false is returned. When enabled, progress
        /// reports zero first and a running total after each chunk; a cancel throws, and the
        /// finally still frees the hash and key material.
        /// </summary>
        protected bool CalculateMAC(byte[] Buffer, int StartIndex, int Size, byte[] Key, ref byte[] Mac,
            int MacAlg, object PKCS7Data = null, TElASN1DataSource DataSource = null, bool FireOnProgress = false)
        {
            TElHMACKeyMaterial KeyMaterial;
            TElHashFunction Hash;
            byte[] buf = null;
            long offset;
            int readcnt;
            TElPKCS7AuthenticatedData data;
            int i;
            long totalSize;
            long currSize;
            
            var retValue = false;
            KeyMaterial = new TElHMACKeyMaterial();
            KeyMaterial.Key = Key;
            try
            {
                // If the hash cannot be created, the key material is freed and false returned,
                // unless DefaultExceptionHandler asks for a rethrow.
                Hash = new TElHashFunction(MacAlg, KeyMaterial, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }
                retValue = false;
                {
                    var obj = (object)KeyMaterial;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    KeyMaterial = (TElHMACKeyMaterial)obj;
                }
                return retValue;
            }
            try
            {
                retValue = false;
                // A non-null Buffer is used even when Size is zero, unlike CalculateDigests, which
                // tests Size > 0.
                if (Buffer != null)
                {
                    if (FireOnProgress && !DoProgress(Size, 0))
                    {
                        RaiseCancelledByUserError();
                    }
                    Hash.Update(Buffer, StartIndex, Size);
                    Mac = SBUtils.__Global.CloneArray(Hash.Finish());
                    if (FireOnProgress && !DoProgress(Size, Size))
                    {
                        RaiseCancelledByUserError();
                    }
                    retValue = true;
                }
                else if (DataSource != null)
                {
                    if (FireOnProgress && !DoProgress(DataSource.Size, 0))
                    {
                        RaiseCancelledByUserError();
                    }
                    SBUtils.__Global.SetLength(ref buf, 0x10000);
                    offset = 0;
                    // offset advances by each read count until it reaches DataSource.Size; the
                    // last chunk may be shorter than the buffer, so only readcnt bytes are hashed.
                    while (offset < DataSource.Size)
                    {
                        readcnt = DataSource.Read(buf, 0, buf != null ? buf.Length : 0, offset);
                        offset += readcnt;
                        Hash.Update(buf, 0, readcnt);
                        if (FireOnProgress && !DoProgress(DataSource.Size, offset))
                        {
                            RaiseCancelledByUserError();
                        }
                    }
                    SBUtils.__Global.ReleaseArray(ref buf);
                    Mac = SBUtils.__Global.CloneArray(Hash.Finish());
                    retValue = true;
                }
                else if (PKCS7Data is TElPKCS7AuthenticatedData)
                {
                    data = PKCS7Data as TElPKCS7AuthenticatedData;
                    // The total over all parts is computed first so progress can report a fixed
                    // total; currSize runs across all parts, while offset restarts at zero for
                    // each part.
                    totalSize = 0;
                    currSize = 0;
                    {
                        var stop = data.ContentPartCount - 1;
                        for (i = 0; i <= stop; i++)
                        {
                            totalSize += data.get_ContentParts(i).Size;
                        }
                    }
                    if (FireOnProgress && !DoProgress(totalSize, 0))
                    {
                        RaiseCancelledByUserError();
                    }
                    SBUtils.__Global.SetLength(ref buf, 0x10000);
                    {
                        var stop = data.ContentPartCount - 1;
                        for (i = 0; i <= stop; i++)
                        {
                            offset = 0;
                            while (offset < data.get_ContentParts(i).Size)
                            {
                                readcnt = data.get_ContentParts(i).Read(buf, 0, buf != null ? buf.Length : 0, offset);
                                offset += readcnt;
                                currSize += readcnt;
                                Hash.Update(buf, 0, readcnt);
                                if (FireOnProgress && !DoProgress(totalSize, currSize))
                                {
                                    RaiseCancelledByUserError();
                                }
                            }
                        }
                    }
                    SBUtils.__Global.ReleaseArray(ref buf);
                    Mac = SBUtils.__Global.CloneArray(Hash.Finish());
                    retValue = true;
                }
            }
            finally
            {
                {
                    var obj = (object)Hash;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    Hash = (TElHashFunction)obj;
                }
                {
                    var obj = (object)KeyMaterial;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    KeyMaterial = (TElHMACKeyMaterial)obj;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Feeds the same input to every hash function in HashFunctions and collects their results
        /// in Digests. Source priority: the Buffer range when Size &gt; 0, then DataSource, then
        /// signed-data content parts, then authenticated-data content parts. With no source, Finish
        /// is still called on each hash, so each digest covers only what that hash received before
        /// this call. Digests is cleared before the results are added, so any earlier entries are
        /// lost.
        /// </summary>
        protected void CalculateDigests(byte[] Buffer, int StartIndex, int Size, ArrayList HashFunctions,
            TElByteArrayList Digests, object PKCS7Data = null, TElASN1DataSource DataSource = null,
            bool FireOnProgress = false, bool UseMsCtlMode = false)
        {
            int i;
            var context = default(DigestContext);

            // The context carries the options and the owner into the static hashing routines,
            // which take it by ref.
            context.HashFunctions = HashFunctions;
            context.FireOnProgress = FireOnProgress;
            context.Owner = this;
            context.DataSource = DataSource;
            context.PKCS7Data = PKCS7Data;
            context.UseMsCtlMode = UseMsCtlMode;
            if (Size > 0)
            {
                if (context.FireOnProgress && !DoProgress(Size, 0))
                {
                    RaiseCancelledByUserError();
                }
                UpdateHashes(ref context, Buffer, StartIndex, Size);
                if (context.FireOnProgress && !DoProgress(Size, Size))
                {
                    RaiseCancelledByUserError();
                }
            }
            else if (context.DataSource != null)
            {
                HashDataSource(ref context);
            }
            else if (context.PKCS7Data is TElPKCS7SignedData)
            {
                HashSignedData(ref context);
            }
            else if (context.PKCS7Data is TElPKCS7AuthenticatedData)
            {
                HashAuthenticatedData(ref context);
            }
            Digests.Clear();
            {
                var stop = context.HashFunctions.Count - 1;
                for (i = 0; i <= stop; i++)
                {
                    // Results are added in list order, so index i of Digests matches
                    // HashFunctions[i].
                    Digests.Add((context.HashFunctions[i] as TElHashFunction).Finish());
                }
            }
        }

        /// <summary>
        /// Single-hash wrapper over CalculateDigests: it creates one hash for Alg, runs the shared
        /// routine and returns CloneArray of its only digest. A user cancel is rethrown as is. A
        /// library error is written to the dumper when one is active, its message and codes are
        /// stored, and an empty array is returned. Any other exception is rethrown if
        /// DefaultExceptionHandler asks; otherwise only its message is stored and an empty array
        /// returned.
        /// </summary>
        protected byte[] CalculateDigest(byte[] Buffer, int StartIndex, int Size, int Alg, object PKCS7Data = null,
            TElASN1DataSource DataSource = null, bool FireOnProgress = false, bool UseMsCtlMode = false)
        {
            ArrayList HashContexts;
            TElHashFunction Hash;
            TElByteArrayList BA;

            byte[] retValue = null;
            try
            {
                HashContexts = new ArrayList();
                BA = new TElByteArrayList();
                try
                {
                    Hash = new TElHashFunction(Alg, (TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                    try
                    {
                        HashContexts.Add(Hash);
                        CalculateDigests(Buffer, StartIndex, Size, HashContexts, BA, PKCS7Data, DataSource, FireOnProgress, UseMsCtlMode);
                        // BA holds one entry per hash function, so on normal return it has exactly
                        // one.
                        if (BA.Count > 0)
                        {
                            retValue = SBUtils.__Global.CloneArray(BA[0]);
                        }
                    }
                    finally
                    {
                        {
                            var obj = (object)Hash;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            Hash = (TElHashFunction)obj;
                        }
                    }
                }
                finally
                {
                    {
                        var obj = (object)HashContexts;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        HashContexts = (ArrayList)obj;
                    }
                    {
                        var obj = (object)BA;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        BA = (TElByteArrayList)obj;
                    }
                }
            }
            catch (EElMessageUserCancelledError)
            {
                throw;
            }
            catch (ESecureBlackboxError E)
            {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone)
                {
                    SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base",
                        "SBMessages", "TElMessageProcessor", "CalculateDigest", E);
                }
                FErrorInfo = E.Message;
                FErrorInfoCode = E.ErrorCode;
                FErrorInfoSupplCode = E.SupplErrorCode;

                retValue = SBUtils.__Global.EmptyArray();
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }
                FErrorInfo = E.Message;
                retValue = SBUtils.__Global.EmptyArray();
            }
            return retValue;
        }

        /// <summary>
        /// Adapter with the same shape as the progress event, so progress from other objects can be
        /// routed into DoProgress; Cancel is the inverse of DoProgress's result.
        /// </summary>
        protected void HandleProgress(object Sender, long Total, long Current, ref bool Cancel)
        {
            Cancel = !DoProgress(Total, Current);
        }

        protected void SetCryptoProviderManager(TElCustomCryptoProviderManager Value)
        {
            // Objects are created per call with the current manager, so a change affects only
            // calls made afterwards.
            FCryptoProviderManager = Value;
        }

        /// <summary>
        /// Message of the last error that CalculateDigest swallowed; nothing in this class clears
        /// it after a later success.
        /// </summary>
        public string ErrorInfo
        {
            get
            {
                return FErrorInfo;
            }
        }

        /// <summary>
        /// Starts with no OAEP hash override and with local decryption; AlignEncryptedKey and
        /// FUseOAEP keep their default value of false.
        /// </summary>
        public TElMessageProcessor(Component AOwner)
        {
            FOAEPHashAlgorithm = SB_ALGORITHM_CNT_RSAOAEPDEFAULT;
            FRemoteDecryption = false;
        }

        public TElMessageProcessor() : this(null)
        {
            FRemoteDecryption = false;
        }

        #region Properties
        /// <summary>
        /// Specifies the TElCustomCryptoProviderManager component used to access public key algorithms.
        /// </summary>
        public TElCustomCryptoProviderManager CryptoProviderManager
        {
            get
            {
                return FCryptoProviderManager;
            }
            set
            {
                SetCryptoProviderManager(value);
            }
        }

        /// <summary>
        /// When true, FillRecipient left-pads RSA-wrapped keys with zeros to the modulus length.
        /// </summary>
        public bool AlignEncryptedKey
        {
            get
            {
                return FAlignEncryptedKey;
            }
            set
            {
                FAlignEncryptedKey = value;
            }
        }
        #endregion

        /// <summary>
        /// Hash override for RSA-OAEP wrapping and unwrapping; the sentinel value means the hash is
        /// chosen from the certificate or the recipient's parameters.
        /// </summary>
        public int OAEPHashAlgorithm
        {
            get
            {
                return FOAEPHashAlgorithm;
            }
            set
            {
                FOAEPHashAlgorithm = value;
            }
        }

        #region Events
        /// <summary>
        /// Occurs when some time-consuming operation progresses. 
        /// </summary>
        public event TSBProgressEvent OnProgress
        {
            add
            {
                // Handlers are combined into one multicast delegate, so DoProgress calls all of
                // them in order with the same ref cancel flag.
                FOnProgress = (TSBProgressEvent)Delegate.Combine(FOnProgress, value);
            }
            remove
            {
                FOnProgress = (TSBProgressEvent)Delegate.Remove(FOnProgress, value);
            }
        }
        #endregion

        /// <summary>
        /// State for one CalculateDigests run, passed by ref to the static routines; Owner gives
        /// them access to DoProgress and RaiseCancelledByUserError.
        /// </summary>
        private struct DigestContext
        {
            public ArrayList HashFunctions;
            public bool FireOnProgress;
            public TElMessageProcessor Owner;
            public TElASN1DataSource DataSource;
            public object PKCS7Data;
            public bool UseMsCtlMode;
        }
        #region Global Routines

        /// <summary>
        /// Passes one chunk to every hash function, so a single read of the data produces all the
        /// digests.
        /// </summary>
        private static void UpdateHashes(ref DigestContext a, byte[] Chunk, int ChunkStartIndex, int ChunkSize)
        {
            int i;

            {
                var stop = a.HashFunctions.Count - 1;
                for (i = 0; i <= stop; i++)
                {
                    (a.HashFunctions[i] as TElHashFunction).Update(Chunk, ChunkStartIndex, ChunkSize);
                }
            }
        }

        /// <summary>
        /// Reads DataSource from offset 0 up to its Size in 32 KiB chunks, hashing each chunk into
        /// every hash function and reporting progress after each chunk when enabled.
        /// </summary>
        private static void HashDataSource(ref DigestContext a)
        {
            long full_offset;
            long readcount;
            byte[] buf = null;
            
            SBUtils.__Global.SetLength(ref buf, 0x8000);
            try
            {
                if (a.FireOnProgress && !a.Owner.DoProgress(a.DataSource.Size, 0))
                {
                    a.Owner.RaiseCancelledByUserError();
                }
                full_offset = 0;
                while (full_offset < a.DataSource.Size)
                {
                    readcount = a.DataSource.Read(buf, 0, buf != null ? buf.Length : 0, full_offset);
                    full_offset += readcount;
                    UpdateHashes(ref a, buf, 0, (int)readcount);
                    if (a.FireOnProgress && !a.Owner.DoProgress(a.DataSource.Size, full_offset))
                    {
                        a.Owner.RaiseCancelledByUserError();
                    }
                }
            }
            finally
            {
                // The buffer is released even when a cancel exception leaves the loop.
                SBUtils.__Global.ReleaseArray(ref buf);
            }
        }

        /// <summary>
        /// Hashes the content parts of signed data in order, in 32 KiB chunks, with progress
        /// measured against the summed part sizes. In MS CTL mode, the DER header of a SEQUENCE at
        /// the very start of the first chunk is skipped, so only its contents are hashed.
        /// </summary>
        private static void HashSignedData(ref DigestContext a)
        {
            TElPKCS7SignedData data;
            long readcount;
            long total;
            int i;
            bool is_first_chunk;
            long total_size;
            long current;
            int offset_fixup;
            byte[] buf = null;
            
            SBUtils.__Global.SetLength(ref buf, 0x8000);
            try
            {
                data = a.PKCS7Data as TElPKCS7SignedData;
                total_size = 0;
                current = 0;
                {
                    var stop = data.ContentPartCount - 1;
                    for (i = 0; i <= stop; i++)
                    {
                        total_size += data.get_ContentParts(i).Size;
                    }
                }
                if (a.FireOnProgress && !a.Owner.DoProgress(total_size, 0))
                {
                    a.Owner.RaiseCancelledByUserError();
                }
                is_first_chunk = true;
                {
                    var stop = data.ContentPartCount - 1;
                    for (i = 0; i <= stop; i++)
                    {
                        total = 0;
                        while (total < data.get_ContentParts(i).Size)
                        {
                            readcount = data.get_ContentParts(i).Read(buf, 0, buf != null ? buf.Length : 0, total);
                            total += readcount;
                            current += readcount;
                            // Example: a first chunk starting 30 82 has a long-form length in its
                            // next two bytes, so offset_fixup = 0x82 - 0x7E = 4 and hashing starts
                            // after the tag, the 0x82 byte and the two length bytes. Bytes 0x81 to
                            // 0x85 give fixups of 3 to 7. A short-form length or any other first
                            // byte leaves the header in place, and readcount > 8 keeps the skipped
                            // bytes inside the chunk.
                            if (a.UseMsCtlMode && is_first_chunk && readcount > 8 && buf[0] == 0x30)
                            {
                                if (buf[1] >= 0x81 && buf[1] <= 0x85)
                                {
                                    offset_fixup = buf[1] - 0x7e;
                                }
                                else
                                {
                                    offset_fixup = 0;
                                }
                            }
                            else
                            {
                                offset_fixup = 0;
                            }
                            // Cleared after the first chunk that is read, so later chunks and
                            // later parts are never trimmed.
                            is_first_chunk = false;
                            UpdateHashes(ref a, buf, offset_fixup, (int)(readcount - offset_fixup));
                            if (a.FireOnProgress && !a.Owner.DoProgress(total_size, current))
                            {
                                a.Owner.RaiseCancelledByUserError();
                            }
                        }
                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref buf);
            }
        }

        /// <summary>
        /// Same traversal as HashSignedData without the MS CTL header handling: all content parts
        /// are hashed whole, in order, with progress measured against their summed sizes.
        /// </summary>
        private static void HashAuthenticatedData(ref DigestContext a)
        {
            TElPKCS7AuthenticatedData data;
            long readcount;
            long total;
            int i;
            long total_size;
            long current;
            byte[] buf = null;
            
            SBUtils.__Global.SetLength(ref buf, 0x8000);
            try
            {
                data = a.PKCS7Data as TElPKCS7AuthenticatedData;
                total_size = 0;
                current = 0;
                {
                    var stop = data.ContentPartCount - 1;
                    for (i = 0; i <= stop; i++)
                    {
                        total_size += data.get_ContentParts(i).Size;
                    }
                }
                if (a.FireOnProgress && !a.Owner.DoProgress(total_size, 0))
                {
                    a.Owner.RaiseCancelledByUserError();
                }
                {
                    var stop = data.ContentPartCount - 1;
                    for (i = 0; i <= stop; i++)
                    {
                        total = 0;
                        while (total < data.get_ContentParts(i).Size)
                        {
                            readcount = data.get_ContentParts(i).Read(buf, 0, buf != null ? buf.Length : 0, total);
                            total += readcount;
                            current += readcount;
                            UpdateHashes(ref a, buf, 0, (int)readcount);
                            if (a.FireOnProgress && !a.Owner.DoProgress(total_size, current))
                            {
                                a.Owner.RaiseCancelledByUserError();
                            }
                        }
                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref buf);
            }
        }
        #endregion
    }

}
