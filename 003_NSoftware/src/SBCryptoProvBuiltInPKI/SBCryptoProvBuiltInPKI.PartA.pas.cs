/*
 * Implements RSA signing, verification, encryption and decryption for the built-in provider in
 * PKCS#1 v1.5, PSS, OAEP and SSL3 modes. The constructors and SetCryptoType fix the mode, the
 * algorithm OID and which of the two operation families is allowed. Each operation runs Init, then
 * any number of Update calls, then Final: input is fed to a hash function or collected in FSpool,
 * and the Final step passes it to SBRSA along with key data read from FKeyMaterial. Hash, salt,
 * MGF and trailer settings come from the properties when they are set and from key properties
 * otherwise. Results leave through WriteToOutput.
 */
using System;

using System.Linq;





using System.Diagnostics.CodeAnalysis;

using SBUtils;
using SBConstants;
using SBASN1Tree;
using SBRSA;
using SBSHA;
using SBCustomCertStorage;
using SBMD;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvUtils;
using SBCryptoProvBuiltInHash;
using SBStrUtils;

namespace SBCryptoProvBuiltInPKI
{
    public partial class TElBuiltInRSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto
    {
        /// <summary>
        /// Sentinel for "no hash chosen". FHashAlgorithm starts at this value, and
        /// GetUsedHashFunction, the PSS/OAEP paths and VerifyInit then derive the hash from the OID
        /// or the key.
        /// </summary>
        private const int AlgorithmUnknown = 32767;
        /// <summary>
        /// Hash identifiers compared with FHashAlgorithm and with the values returned by
        /// SBConstants lookups such as GetHashAlgorithmByOID and GetHashAlgorithmBySigAlgorithm.
        /// </summary>
        private const int HashSHA1 = 28929;
        private const int HashMD5 = 28930;
        private const int HashMD2 = 28931;
        private const int HashSHA256 = 28932;
        private const int HashSHA384 = 28933;
        private const int HashSHA512 = 28934;
        private const int HashSHA224 = 28935;
        /// <summary>
        /// MGF identifier that VerifyFinal assumes when the key carries no MGF algorithm property.
        /// </summary>
        private const int MGF1Algorithm = 513;
        /// <summary>
        /// Algorithm value that SetKeyMaterial requires on any key it accepts.
        /// </summary>
        private const int RSAKeyAlgorithm = 29697;
        /// <summary>
        /// The only trailer field value that PSS signing and verification accept. Any other value
        /// makes them throw.
        /// </summary>
        private const int TrailerFieldBC = 1;

        /// <summary>
        /// Integer algorithm identifiers handled by the int constructor and DoIsAlgorithmSupported.
        /// The first eight select PKCS#1 mode, AlgRSAPSS selects PSS and AlgRSAOAEP selects OAEP.
        /// </summary>
        private const int AlgRSAEncryption = 0;
        private const int AlgMD2RSA = 1;
        private const int AlgMD5RSA = 2;
        private const int AlgSHA1RSA = 3;
        private const int AlgSHA224RSA = 7;
        private const int AlgSHA256RSA = 8;
        private const int AlgSHA384RSA = 9;
        private const int AlgSHA512RSA = 10;
        private const int AlgRSAPSS = 11;
        private const int AlgRSAOAEP = 12;

        /// <summary>
        /// OID of the selected algorithm. GetUsedHashFunction reads the default hash from it, and
        /// SetCryptoType replaces it with the generic OID of the chosen mode.
        /// </summary>
        private byte[] FOID;
        private bool FSupportsEncryption;
		private bool FSupportsSigning;
		private TSBBuiltInRSAPublicKeyCryptoType FCryptoType;
		private bool FUseAlgorithmPrefix;
		/// <summary>
		/// Collects the raw input for encryption and decryption, and the precomputed hash for
		/// signing or verifying when FInputIsHash is set. Each Init method empties it.
		/// </summary>
		private byte[] FSpool;
		/// <summary>
		/// Created by SignInit or VerifyInit unless the input is already a hash. SignFinal and
		/// VerifyFinal call Finish on it and then free it, so a new Init is needed before it can be
		/// used again.
		/// </summary>
		private SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;
		/// <summary>
		/// In PKCS#1/SSL3 verification, VerifyInit first holds the raw signature here and then
		/// replaces it with the recovered digest. In PSS mode it keeps the raw signature until
		/// VerifyFinal.
		/// </summary>
		private byte[] FSignature;
		/// <summary>
		/// Explicit hash OID that takes precedence in GetUsedHashFunctionOID. An empty array means
		/// the OID is derived from the hash algorithm.
		/// </summary>
		private byte[] FHashFuncOID;
		/// <summary>
		/// Explicit hash algorithm, or AlgorithmUnknown to derive it. VerifyInit can fill it in
		/// from the signature's DigestInfo.
		/// </summary>
		private int FHashAlgorithm;
		private int FMGFAlgorithm;
		/// <summary>
		/// FSaltSize, FMGFAlgorithm and FTrailerField use 0 to mean "take the value from the key
		/// properties".
		/// </summary>
		private int FSaltSize;
		private int FTrailerField;
		/// <summary>
		/// When set, PKCS#1/SSL3 signing checks each new signature with the key before returning
		/// it.
		/// </summary>
		private bool FAutoVerifyCreatedSignatures;

        /// <summary>
        /// Chooses the hash in three steps. An explicit FHashAlgorithm wins. Otherwise, outside PSS
        /// mode the signature OID decides: for example, FOID equal to SB_OID_SHA256_RSAENCRYPTION
        /// gives HashSHA256. In PSS mode the key's hash property decides. Any OID not covered here
        /// returns AlgorithmUnknown; this includes OAEP, whose mode is not PSS and so never reaches
        /// the key-property branch.
        /// </summary>
        private int GetUsedHashFunction()
        {
            int result;
            if (FHashAlgorithm != AlgorithmUnknown)
                result = FHashAlgorithm;
            else if (CryptoType != TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
            {
                // The bare rsaEncryption OID names no digest, so SHA-1 is the default for it.
                if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_RSAENCRYPTION))
                    result = HashSHA1;
                else
                {
                    if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION))
                        result = HashMD2;
                    else
                    {
                        if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION))
                            result = HashMD5;
                        else
                        {
                            if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION) || SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2) || SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_SHA1_RSA))
                                result = HashSHA1;
                            else
                            {
                                if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION))
                                    result = HashSHA224;
                                else
                                {
                                    if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION))
                                        result = HashSHA256;
                                    else
                                    {
                                        if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION))
                                            result = HashSHA384;
                                        else
                                        {
                                            if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION))
                                                result = HashSHA512;
                                            else
                                                result = AlgorithmUnknown;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_RSAPSS) || SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_RSAOAEP))
            {
                // Only PSS mode reaches this branch. The hash comes from the key's hash-algorithm
                // property, and SHA-1 is used when no key material is set yet.
                if (FKeyMaterial != null)
                    result = SBConstants.__Global.GetHashAlgorithmByOID(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, SBUtils.__Global.EmptyArray()));
                else
                    result = HashSHA1;
            }
            else
                result = AlgorithmUnknown;
            return result;
        }

        private byte[] GetUsedHashFunctionOID()
        {
            // Prefers the explicit HashFuncOID. When it is null or empty, the OID is looked up
            // from the hash chosen by GetUsedHashFunction.
            byte[] x = FHashFuncOID;
            byte[] result;
            // The explicit OID is cloned, so a caller that changes the returned array does not
            // change FHashFuncOID.
            if (((Array)(x) != null ? ((Array)(x)).Length : 0) > 0)
                result = SBUtils.__Global.CloneArray(FHashFuncOID);
            else
                result = SBConstants.__Global.GetOIDByHashAlgorithm(GetUsedHashFunction());
            return result;
        }

        private void SetHashFuncOID(byte[] V)
        {
            // Stores a copy, so the caller's array can change later without affecting this object.
            FHashFuncOID = SBUtils.__Global.CloneArray(V);
        }

        /// <summary>
        /// Wraps a digest in a DER DigestInfo: SEQUENCE { SEQUENCE { OID, NULL }, OCTET STRING
        /// digest }, built from the inside out. Every length is written as one short-form byte, so
        /// each part has to stay below 128 bytes. Example with a 9-byte OID and a 32-byte hash: 06
        /// 09 plus the OID plus 05 00 gives 13 bytes, wrapping in 30 0D gives 15, appending 04 20
        /// and the hash gives 49, and the outer 30 31 gives 51 bytes.
        /// </summary>
        private byte[] AddAlgorithmPrefix(byte[] Hash)
        {
            byte[] HashAlgOID = GetUsedHashFunctionOID();
            byte[] result;
            // 0x06 is the OID tag, followed by the OID's length.
            result = SBUtils.__Global.BytesOfString("\u0006" + new string((char)(short)(((Array)(HashAlgOID) != null ? ((Array)(HashAlgOID)).Length : 0)), 1));
            result = SBUtils.__Global.SBConcatArrays(result, HashAlgOID);
            // Appends the DER NULL (05 00) that serves as the algorithm parameters.
            result = SBUtils.__Global.SBConcatArrays(result, SBUtils.__Global.BytesOfString("\u0005\0"));
            // The '0' character is byte 0x30, the SEQUENCE tag, so this wraps the OID and NULL
            // into the AlgorithmIdentifier.
            result = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.BytesOfString("0" + new string((char)(short)(((Array)(result) != null ? ((Array)(result)).Length : 0)), 1)), result);
            // Appends the digest as an OCTET STRING, tag 0x04.
            result = SBUtils.__Global.SBConcatArrays(result, SBUtils.__Global.SBConcatArrays(SBUtils.__Global.BytesOfString("\u0004" + new string((char)(short)(((Array)(Hash) != null ? ((Array)(Hash)).Length : 0)), 1)), Hash));
            // Outer SEQUENCE around the AlgorithmIdentifier and the digest.
            result = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.BytesOfString("0" + new string((char)(short)(((Array)(result) != null ? ((Array)(result)).Length : 0)), 1)), result);
            return result;
        }

        /// <summary>
        /// Reverses AddAlgorithmPrefix. It parses Value as a DigestInfo and returns the digest.
        /// HashAlg receives the algorithm OID bytes, and HashPar receives the encoded parameters,
        /// or an empty array when there are none. Any structure other than one SEQUENCE holding a
        /// SEQUENCE and an OCTET STRING, with an OID first in the inner SEQUENCE, throws "Bad
        /// signature formatting".
        /// </summary>
        private byte[] RemoveAlgorithmPrefix(byte[] Value, ref byte[] HashAlg, ref byte[] HashPar)
        {
            bool Supported;
            byte[] Digest = { };

            SBASN1Tree.TElASN1ConstrainedTag Tmp = null;
            Tmp = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                Supported = false;
                // If the buffer does not parse as ASN.1, Supported stays false and the error is
                // raised after the tree has been freed.
                if (Tmp.LoadFromBuffer(Value, 0, ((Array)(Value) != null ? ((Array)(Value)).Length : 0)))
                {
                    if ((Tmp.Count == 1) && (Tmp.GetField(0).CheckType(0x30, true)))
                    {
                        SBASN1Tree.TElASN1ConstrainedTag ATag;
                        int i = 0;
                        TElASN1CustomTag ASN1Tag = Tmp.GetField(0);
                        if (ASN1Tag == null)
                            throw new EElCryptoKeyError(88070, "Invalid secret key");
                        ATag = (SBASN1Tree.TElASN1ConstrainedTag)ASN1Tag;
                        if ((ATag.Count == 2) && (ATag.GetField(0).CheckType(0x30, true)) && (ATag.GetField(1).CheckType(4, false)))
                        {
                            Digest = ((SBASN1Tree.TElASN1SimpleTag)ATag.GetField(1)).Content;
                            ASN1Tag = ATag.GetField(0);
                            if (ASN1Tag == null)
                                throw new EElCryptoKeyError(88070, "Invalid secret key");
                            ATag = (SBASN1Tree.TElASN1ConstrainedTag)ASN1Tag;
                            // The AlgorithmIdentifier may hold just the OID, or the OID plus one
                            // parameter element such as NULL.
                            if ((ATag.Count <= 2) && (ATag.GetField(0).CheckType(6, false)))
                            {
                                HashAlg = ((SBASN1Tree.TElASN1SimpleTag)ATag.GetField(0)).Content;
                                if (ATag.Count == 2)
                                {
                                    // The first SaveToBuffer call reports the encoded size in i,
                                    // SetLength sizes HashPar to it, and the second call writes
                                    // the bytes.
                                    ATag.GetField(1).SaveToBuffer(ref HashPar, ref i);
                                    SBUtils.__Global.SetLength(ref HashPar, i);
                                    ATag.GetField(1).SaveToBuffer(ref HashPar, ref i);
                                    SBUtils.__Global.SetLength(ref HashPar, i);
                                }
                                else
                                    SBUtils.__Global.SetLength(ref HashPar, 0);
                                Supported = true;
                            }
                        }
                    }
                }
            }
            finally
            {
                object TmpObject = Tmp;
                SBUtils.__Global.FreeAndNil(ref TmpObject);
                Tmp = (SBASN1Tree.TElASN1ConstrainedTag)TmpObject;
            }
            // The check comes after the finally block, so the temporary tree is freed whether or
            // not the format was accepted.
            if (!Supported)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Bad signature formatting");
            return Digest;
        }

        /// <summary>
        /// Returns the key's timing-protection data only when all of these hold: the key belongs to
        /// the built-in provider, it is a TElBuiltInRSACryptoKey, the provider options enable
        /// UseTimingAttackProtection, and the data is initialised. Otherwise it returns null. KM
        /// must not be null. Only private-key SBRSA calls receive this value; VerifyInit passes
        /// null.
        /// </summary>
        private SBRSA.TElRSAAntiTimingParams GetAntiTimingParams(SBCryptoProv.TElCustomCryptoKey KM)
        {
            SBRSA.TElRSAAntiTimingParams result;
            if (KM.CryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider && KM is TElBuiltInRSACryptoKey && ((KM.CryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).UseTimingAttackProtection && ((KM as TElBuiltInRSACryptoKey).FAntiTimingParams.Initialized))
                result = (KM as TElBuiltInRSACryptoKey).FAntiTimingParams;
            else
                result = null;
            return result;
        }

        /// <summary>
        /// Decides whether ciphertexts and signatures are left-padded with zeros to the modulus
        /// length. The options of the key's own provider take precedence, then the options of this
        /// object's provider. Padding is enabled when neither is a built-in provider.
        /// </summary>
        private bool IsAlignmentNeeded(SBCryptoProv.TElCustomCryptoKey KM)
        {
            bool result;
            if (((KM != null) && (KM.CryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider)))
                result = ((KM.CryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).AlignEncryptedDataToKeyLength;
            else
            {
                if (FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider)
                    result = ((FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).AlignEncryptedDataToKeyLength;
                else
                    result = true;
            }
            return result;
        }

        protected internal override bool GetSupportsEncryption()
        {
            return FSupportsEncryption;
        }

        protected internal override bool GetSupportsSigning()
        {
            return FSupportsSigning;
        }

        protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
        {
            // Only keys with RSAKeyAlgorithm are accepted. Material must not be null, because its
            // Algorithm is read first.
            if (Material.Algorithm != RSAKeyAlgorithm)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
            FKeyMaterial = Material;
        }

        protected internal void SetCryptoType(TSBBuiltInRSAPublicKeyCryptoType Value)
        {
            // Both flags are set to true before the switch, so each mode disables only the
            // operation it does not support.
            FCryptoType = Value;
            FSupportsEncryption = true;
            FSupportsSigning = true;
            // FOID is replaced with the mode's generic OID. A signature-specific OID chosen at
            // construction, such as SHA-256 with RSA, is lost, and GetUsedHashFunction then falls
            // back to SHA-1 unless HashAlgorithm is set. SSL3 goes through the default branch.
            switch (Value)
            {
                case TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS:
                    FSupportsEncryption = false;
                    FOID = (byte[])(SBConstants.__Global.SB_OID_RSAPSS);
                    break;
                case TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP:
                    FSupportsSigning = false;
                    FOID = (byte[])(SBConstants.__Global.SB_OID_RSAOAEP);
                    break;
                default:
                    FOID = (byte[])(SBConstants.__Global.SB_OID_RSAENCRYPTION);
                    break;
            }
        }

        protected internal static bool IsAlgorithmSupported(int Alg)
        {
            return DoIsAlgorithmSupported(TElBuiltInRSAPublicKeyCrypto.MetaClass.Instance, Alg);
        }

        protected internal static bool IsAlgorithmSupported(byte[] OID)
        {
            return DoIsAlgorithmSupported(TElBuiltInRSAPublicKeyCrypto.MetaClass.Instance, OID);
        }

        protected internal static string GetName()
        {
            return DoGetName(TElBuiltInRSAPublicKeyCrypto.MetaClass.Instance);
        }

        protected internal static string GetDescription()
        {
            return DoGetDescription(TElBuiltInRSAPublicKeyCrypto.MetaClass.Instance);
        }

        /// <summary>
        /// Provides means of overriding CustomCryptoProvider. 
        /// </summary>
        /// <param name="Buffer">Output data.</param>
        /// <param name="Index">Start index.</param>
        /// <param name="Size">Data size.</param>
        protected internal override void WriteToOutput(byte[] Buffer, int Index, int Size)
        {
            base.WriteToOutput(Buffer, Index, Size);
        }

        protected internal override void Reset()
        {
            // Returns everything except FHashAlgorithm and FOID to PKCS#1 defaults. The
            // constructors set those two fields themselves after calling Reset.
            base.Reset();
            FSupportsEncryption = true;
            FSupportsSigning = true;
            FInputIsHash = false;
            // Signatures are wrapped in a DigestInfo by default. Verification expects one whenever
            // this flag is set.
            FUseAlgorithmPrefix = true;
            FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
            FSaltSize = 0;
            FHashFuncOID = SBUtils.__Global.EmptyArray();
            FMGFAlgorithm = 0;
            FTrailerField = 0;
            FAutoVerifyCreatedSignatures = true;
        }

        /// <summary>
        /// Always true, so in SignFinal the algorithm prefix is controlled only by
        /// UseAlgorithmPrefix.
        /// </summary>
        protected internal bool AlgorithmPrefixNeeded()
        {
            return true;
        }

        /// <summary>
        /// Chooses the mode from the OID. The PKCS#1 signature and encryption OIDs allow both
        /// operations, PSS allows only signing and OAEP only encryption. Any other OID throws
        /// "Unsupported algorithm". FOID keeps the caller's array, not a copy.
        /// </summary>
        public TElBuiltInRSAPublicKeyCrypto(byte[] OID)
            : base()
        {
            Reset();
            // Set after Reset so the hash is derived from the OID or the key unless the
            // HashAlgorithm property is set later.
            FHashAlgorithm = AlgorithmUnknown;

            FOID = OID;
            if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAENCRYPTION) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSA) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION))
            {
                FSupportsSigning = true;
                FSupportsEncryption = true;
                FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
            }
            else
            if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAPSS))
            {
                FSupportsSigning = true;
                FSupportsEncryption = false;
                FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
            }
            else
            if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAOAEP))
            {
                FSupportsSigning = false;
                FSupportsEncryption = true;
                FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
            }
            else
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
        }

        /// <summary>
        /// Maps an integer algorithm id to its OID and mode. For example, AlgSHA256RSA finds no
        /// public-key OID and takes its OID from GetOIDBySigAlgorithm. Any id not handled here
        /// leaves FOID empty and reaches the throw below.
        /// </summary>
        public TElBuiltInRSAPublicKeyCrypto(int Alg)
            : base()
        {
            Reset();
            FHashAlgorithm = AlgorithmUnknown;
            FOID = SBUtils.__Global.EmptyArray();

            if (Alg == AlgRSAEncryption || Alg == AlgMD2RSA || Alg == AlgMD5RSA ||
                Alg == AlgSHA1RSA || Alg == AlgSHA224RSA || Alg == AlgSHA256RSA ||
                Alg == AlgSHA384RSA || Alg == AlgSHA512RSA)
            {
                FSupportsSigning = true;
                FSupportsEncryption = true;
                // The public-key lookup comes first and suits AlgRSAEncryption. The
                // signature-algorithm lookup is the fallback for the hashed variants.
                FOID = SBConstants.__Global.GetOIDByPKAlgorithm(Alg);
                if ((FOID != null ? FOID.Length : 0) == 0)
                    FOID = SBConstants.__Global.GetOIDBySigAlgorithm(Alg);
                FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
            }
            else
                if (Alg == AlgRSAPSS)
                {
                    FSupportsSigning = true;
                    FSupportsEncryption = false;
                    FOID = (byte[])(SBConstants.__Global.SB_OID_RSAPSS);
                    FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
                }
                else
                    if (Alg == AlgRSAOAEP)
                    {
                        FSupportsSigning = false;
                        FSupportsEncryption = true;
                        FOID = (byte[])(SBConstants.__Global.SB_OID_RSAOAEP);
                        FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
                    }
            // FOID still being empty means no branch matched, or the OID lookups returned nothing.
            if (SBUtils.__Global.CompareContent(FOID, SBUtils.__Global.EmptyArray()))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Alg);
        }

        /// <summary>
        /// Plain rsaEncryption in PKCS#1 mode. Both operations are allowed, and the hash defaults
        /// to SHA-1.
        /// </summary>
        public TElBuiltInRSAPublicKeyCrypto()
            : this((byte[])(SBConstants.__Global.SB_OID_RSAENCRYPTION))
        {
            FHashFuncOID = SBUtils.__Global.EmptyArray();
            FSaltSize = 0;
        }

        public override void SignInit(bool Detached)
        {
            if (!FSupportsSigning)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");

            // Signing needs a private key. FKeyMaterial has to be set before this call, or the
            // property read fails.
            if (!FKeyMaterial.IsSecret)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");

            SBUtils.__Global.SetLength(ref FSpool, 0);
            // When the caller will supply a ready-made hash, no hash function is created, and
            // SignUpdate collects the bytes in FSpool instead.
            if (!FInputIsHash)
                FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction((int)(GetUsedHashFunction()), FHardwareCryptoUsePolicy, null, null);
        }

        public override void SignUpdate(byte[] Buffer, int Index, int Size)
        {
            if (!FSupportsSigning)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            int Offset = FSpool != null ? FSpool.Length : 0;
            // When the input is a hash, it is collected and used as-is by SignFinal. Otherwise it
            // is streamed into the hash function created by SignInit.
            if (FInputIsHash)
            {
                SBUtils.__Global.SetLength(ref FSpool, Offset + Size);
                SBUtils.__Global.SBMove(Buffer, Index, FSpool, Offset, Size);
            }
            else
                FHashFunction.Update(Buffer, Index, Size);
        }

        /// <summary>
        /// Finishes the hash, exports the private key, and signs in PSS or PKCS#1/SSL3 form. The
        /// signature is stored through WriteToOutput, and FFinished marks the work as done. For
        /// byte-buffer output, a call with a null Buffer only reports the needed Size. A later call
        /// with a large enough buffer copies the stored result without signing again. A buffer that
        /// is too small throws.
        /// </summary>
        public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            byte[] Hash = { };
            int KeySize;
            byte[] KeyBlob = { };
            byte[] Output = { };
            byte[] StrToSign = { };

            // Default buffer for the salt-size key property, passed when the key does not define
            // that property.
            byte[] RSA_OID = { 0, 0, 0, 20 };

            int TmpSize;
            byte[] KeyFormat = { };
            try
            {
                if (!FSupportsSigning)
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");

                // Skips the signing work after the first successful call, so only the copy to the
                // caller's buffer below is repeated.
                if (!FFinished)
                {
                    if (FInputIsHash)
                    {
                        SBUtils.__Global.SetLength(ref Hash, (FSpool != null ? FSpool.Length : 0));
                        SBUtils.__Global.SBMove(FSpool, 0, Hash, 0, (FSpool != null ? FSpool.Length : 0));
                    }
                    else
                    {
                        // The hash function is freed right after Finish, so a second signature
                        // needs a new SignInit.
                        Hash = FHashFunction.Finish();
                        object HashFunction = FHashFunction;
                        SBUtils.__Global.FreeAndNil(ref HashFunction);
                        FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)HashFunction;
                    }
                    // The first ExportSecret call with a zero size reports the blob length in
                    // KeySize, and the second fills the buffer sized from it. A KeySize of 0
                    // afterwards means there is no private key, which the branches below report as
                    // "Secret key not found".
                    KeySize = 0;
                    FKeyMaterial.ExportSecret(ref KeyBlob, 0, ref KeySize, null);
                    SBUtils.__Global.SetLength(ref KeyBlob, KeySize);
                    FKeyMaterial.ExportSecret(ref KeyBlob, 0, ref KeySize, null);
                    switch (FCryptoType)
                    {
                        case TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS:
                            {
                                // PSS accepts a key marked with either the PKCS#1 or the PSS key
                                // format.
                                KeyFormat = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
                                if ((!SBUtils.__Global.CompareContent(KeyFormat, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1)) && (!SBUtils.__Global.CompareContent(KeyFormat, __Global.SB_KEYPROP_RSA_KEYFORMAT_PSS))
                                    )
                                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");
                                TmpSize = 0;
                                if (KeySize > 0)
                                {
                                    int h;
                                    int j;
                                    int i;
                                    int m;
                                    // Each PSS parameter comes from its property when set,
                                    // otherwise from the key. Here the trailer field and MGF come
                                    // directly from key properties, without the defaults that
                                    // VerifyFinal applies when they are absent.
                                    if (FHashAlgorithm != AlgorithmUnknown)
                                        h = FHashAlgorithm;
                                    else
                                        h = SBConstants.__Global.GetHashAlgorithmByOID(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, SBUtils.__Global.EmptyArray()));
                                    if (FSaltSize == 0)
                                        j = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE, RSA_OID), 0);
                                    else
                                        j = FSaltSize;
                                    if (FTrailerField == 0)
                                        i = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD, null), 0);
                                    else
                                        i = FTrailerField;
                                    if (FMGFAlgorithm == 0)
                                        m = SBConstants.__Global.GetAlgorithmByOID(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, SBUtils.__Global.EmptyArray()), false);
                                    else
                                        m = FMGFAlgorithm;
                                    // Only the BC trailer field is accepted, and the MGF has to be
                                    // consistent with the hash as judged by IsConsistentMGF.
                                    // Otherwise the error reports the values as "trailer/MGF".
                                    if (i != TrailerFieldBC || !(__Global.IsConsistentMGF(m, h)))
                                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88083, "Unsupported property value ({0})", SBStrUtils.__Global.IntToStr(i) + "/" + SBStrUtils.__Global.IntToStr(m));
                                    // The first call only reports the signature size in TmpSize.
                                    // Output is then sized from it, and the second call produces
                                    // the signature and has its result checked.
                                    SBRSA.__Global.SignPSS(Hash, 0, ((Array)(Hash) != null ? ((Array)(Hash)).Length : 0), (int)(h), j, KeyBlob, 0, KeySize, ref Output, 0, ref TmpSize, GetAntiTimingParams(FKeyMaterial));
                                    SBUtils.__Global.SetLength(ref Output, TmpSize);
                                    if (!SBRSA.__Global.SignPSS(Hash, 0, ((Array)(Hash) != null ? ((Array)(Hash)).Length : 0), h, j, KeyBlob, 0, KeySize, ref Output, 0, ref TmpSize, GetAntiTimingParams(FKeyMaterial)))
                                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");
                                }
                                else
                                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Secret key not found");
                                WriteToOutput(Output, 0, TmpSize);
                                break;
                            }
                        default:
                            {
                                KeyFormat = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
                                if (!SBUtils.__Global.CompareContent(KeyFormat, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
                                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");
                                // SSL3 signs the raw hash. For PKCS#1, the DigestInfo prefix is
                                // added unless UseAlgorithmPrefix has been turned off.
                                if (CryptoType != TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3)
                                {
                                    if (FUseAlgorithmPrefix && AlgorithmPrefixNeeded())
                                        Hash = AddAlgorithmPrefix(Hash);
                                }
                                TmpSize = 0;
                                if (KeySize > 0)
                                {
                                    // Same size-then-fill pattern as in the PSS branch: the first
                                    // call reports TmpSize, and the second call signs into Output.
                                    SBRSA.__Global.Sign(Hash, KeyBlob, ref Output, ref TmpSize, GetAntiTimingParams(FKeyMaterial));
                                    SBUtils.__Global.SetLength(ref Output, TmpSize);
                                    if (!SBRSA.__Global.Sign(Hash, KeyBlob, ref Output, ref TmpSize, GetAntiTimingParams(FKeyMaterial)))
                                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");
                                    // The new signature is checked against the same prefixed hash
                                    // and key blob before it is released. A mismatch makes the
                                    // whole operation fail.
                                    if (FAutoVerifyCreatedSignatures)
                                    {
                                        if (!SBRSA.__Global.ValidateSignature(Hash, KeyBlob, SBUtils.__Global.CloneArray(Output, 0, TmpSize)))
                                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");
                                    }
                                }
                                else
                                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Secret key not found");
                                // When alignment applies, a signature shorter than the modulus
                                // gets leading zeros. For example, a 255-byte result with a
                                // 256-byte modulus gets one zero byte in front, giving 256 bytes.
                                if (IsAlignmentNeeded(FKeyMaterial))
                                {
                                    StrToSign = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, SBUtils.__Global.EmptyArray());
                                    if (TmpSize < (int)(((Array)(StrToSign) != null ? ((Array)(StrToSign)).Length : 0)))
                                    {
                                        Output = SBUtils.__Global.PrefixByteArray(SBUtils.__Global.CloneArray(Output, 0, TmpSize), (int)(((Array)(StrToSign) != null ? ((Array)(StrToSign)).Length : 0)) - TmpSize, 0);
                                        TmpSize = (int)(((Array)(Output) != null ? ((Array)(Output)).Length : 0));
                                    }
                                    WriteToOutput(Output, 0, TmpSize);
                                }
                                else
                                    WriteToOutput(Output, 0, TmpSize);
                                break;
                            }
                    }
                    // Set only after output has been written. An exception above leaves it false,
                    // so a later call would try to sign again.
                    FFinished = true;
                }
                // For stream output the signature has already gone to the stream through
                // WriteToOutput, and nothing is copied here.
                if (!FOutputIsStream)
                {
                    if (Buffer == null)
                        Size = (int)(FOutput != null ? FOutput.Length : 0);
                    else
                        if (Size >= (int)(FOutput != null ? FOutput.Length : 0))
                        {
                            Size = (int)(FOutput != null ? FOutput.Length : 0);
                            SBUtils.__Global.SBMove(FOutput, 0, Buffer, StartIndex, Size);
                        }
                        else
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                }
            }
            finally
            {
                // The exported private key blob is among the temporary arrays released here on
                // both success and failure.
                SBUtils.__Global.ReleaseArray(ref Hash);
                SBUtils.__Global.ReleaseArray(ref Output);
                SBUtils.__Global.ReleaseArray(ref KeyFormat);
                SBUtils.__Global.ReleaseArray(ref KeyBlob);
            }
        }

        public override void EncryptInit()
        {
            if (!FSupportsEncryption)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");

            // Encryption uses only the public key, so unlike DecryptInit there is no key check
            // here.
            SBUtils.__Global.SetLength(ref FSpool, 0);
        }

        public override void EncryptUpdate(byte[] Buffer, int Index, int Size)
        {
            if (!FSupportsEncryption)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            // Each chunk is appended after the bytes already collected. The whole message is
            // encrypted at once in EncryptFinal.
            int Offset = FSpool != null ? FSpool.Length : 0;
            SBUtils.__Global.SetLength(ref FSpool, Offset + Size);
            SBUtils.__Global.SBMove(Buffer, Index, FSpool, Offset, Size);
        }

        /// <summary>
        /// Encrypts everything collected in FSpool with the public modulus and exponent read from
        /// key properties, using OAEP or PKCS#1 v1.5, and sends the ciphertext to WriteToOutput.
        /// Each SBRSA call is made twice: the first reports the size, and the second fills Output
        /// and has its result checked.
        /// </summary>
        public override void EncryptFinal()
        {
            int Size;
            byte[] Output = null;
            byte[] OAEPLabel = null;
            byte[] KeyFormat = { };
            byte[] RSA_M = { };
            byte[] RSA_E = { };

            if (!FSupportsEncryption)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");

            try
            {
                int j;
                SBUtils.__Global.SetLength(ref OAEPLabel, 0);
                if (FCryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
                {
                    KeyFormat = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
                    if ((!SBUtils.__Global.CompareContent(KeyFormat, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1)) && (!SBUtils.__Global.CompareContent(KeyFormat, __Global.SB_KEYPROP_RSA_KEYFORMAT_OAEP))
                        )
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");
                    Size = 0;
                    // The OAEP label comes from the key. If the key has none, an empty label is
                    // used.
                    OAEPLabel = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_STRLABEL, SBUtils.__Global.EmptyArray());
                    // Without an explicit HashAlgorithm, the OAEP hash is taken from the hash
                    // named by the key's MGF algorithm property.
                    if (FHashAlgorithm != AlgorithmUnknown)
                        j = FHashAlgorithm;
                    else
                        j = SBConstants.__Global.HashAlgorithmByMGF1(SBConstants.__Global.GetAlgorithmByOID(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, SBUtils.__Global.EmptyArray()), false));
                    RSA_M = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, SBUtils.__Global.EmptyArray());
                    RSA_E = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, SBUtils.__Global.EmptyArray());
                    SBRSA.__Global.EncryptOAEP(FSpool, 0, (FSpool != null ? FSpool.Length : 0), RSA_M, 0, (int)((RSA_M != null ? RSA_M.Length : 0)), RSA_E, 0, (int)((RSA_E != null ? RSA_E.Length : 0)), OAEPLabel, 0, (int)((OAEPLabel != null ? OAEPLabel.Length : 0)), (int)(j), Output, 0, ref Size);
                    SBUtils.__Global.SetLength(ref Output, Size);
                    if (!SBRSA.__Global.EncryptOAEP(FSpool, 0, (FSpool != null ? FSpool.Length : 0), RSA_M, 0, (int)((RSA_M != null ? RSA_M.Length : 0)), RSA_E, 0, (int)((RSA_E != null ? RSA_E.Length : 0)), OAEPLabel, 0, (int)((OAEPLabel != null ? OAEPLabel.Length : 0)), (int)(j), Output, 0, ref Size))
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Encryption failed");
                    WriteToOutput(Output, 0, Size);
                }
                else
                {
                    KeyFormat = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
                    if (!SBUtils.__Global.CompareContent(KeyFormat, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");
                    RSA_M = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, SBUtils.__Global.EmptyArray());
                    RSA_E = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, SBUtils.__Global.EmptyArray());
                    Size = 0;
                    SBRSA.__Global.Encrypt(FSpool, RSA_M, RSA_E, ref Output, ref Size);
                    SBUtils.__Global.SetLength(ref Output, Size);
                    if (!SBRSA.__Global.Encrypt(FSpool, RSA_M, RSA_E, ref Output, ref Size))
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Encryption failed");
                    // In PKCS#1 mode a ciphertext shorter than the modulus is left-padded with
                    // zeros to the modulus length when alignment applies. The OAEP branch writes
                    // its result without this step.
                    if (IsAlignmentNeeded(FKeyMaterial))
                    {
                        if (Size < ((RSA_M != null ? RSA_M.Length : 0)))
                        {
                            Output = SBUtils.__Global.PrefixByteArray(SBUtils.__Global.CloneArray(Output, 0, Size), (RSA_M != null ? RSA_M.Length : 0) - Size, 0);
                            Size = (int)(Output != null ? Output.Length : 0);
                        }
                        WriteToOutput(Output, 0, Size);
                    }
                    else
                        WriteToOutput(Output, 0, Size);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Output);
                SBUtils.__Global.ReleaseArray(ref OAEPLabel);
                SBUtils.__Global.ReleaseArray(ref KeyFormat);
                SBUtils.__Global.ReleaseArray(ref RSA_M);
                SBUtils.__Global.ReleaseArray(ref RSA_E);
            }
        }

        public override void DecryptInit()
        {
            if (!FSupportsEncryption)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");

            // Decryption needs a private key. FKeyMaterial must already be set.
            if (!FKeyMaterial.IsSecret)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");

            SBUtils.__Global.SetLength(ref FSpool, 0);
        }

        public override void DecryptUpdate(byte[] Buffer, int Index, int Size)
        {
            if (!FSupportsEncryption)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            // Ciphertext chunks are appended to FSpool and decrypted together in DecryptFinal.
            int Offset = FSpool != null ? FSpool.Length : 0;
            SBUtils.__Global.SetLength(ref FSpool, Offset + Size);
            SBUtils.__Global.SBMove(Buffer, Index, FSpool, Offset, Size);
        }

        /// <summary>
        /// Decrypts the collected ciphertext with the exported private key, in OAEP or PKCS#1 v1.5
        /// form, and writes the plaintext. An empty plaintext writes nothing. A missing private key
        /// or a failed SBRSA call throws.
        /// </summary>
        public override void DecryptFinal()
        {
            int Size;
            byte[] Output = null;
            byte[] EData = null;
            int L = 0;
            byte[] KeyBlob = { };
            byte[] OAEPLabel = null;
            byte[] KeyFormat = { };

            if (!FSupportsEncryption)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            try
            {
                // The ciphertext is copied out of FSpool into EData, and L holds its length,
                // before the key is exported.
                SBUtils.__Global.SetLength(ref EData, (FSpool != null ? FSpool.Length : 0));
                SBUtils.__Global.SBMove(FSpool, 0, EData, 0, (FSpool != null ? FSpool.Length : 0));
                L = FSpool != null ? FSpool.Length : 0;
                int KeySize;
                int j;
                KeySize = 0;
                // Size query, then fill, as in SignFinal. KeySize stays 0 when the key has no
                // exportable secret.
                FKeyMaterial.ExportSecret(ref KeyBlob, 0, ref KeySize, null);
                SBUtils.__Global.SetLength(ref KeyBlob, KeySize);
                FKeyMaterial.ExportSecret(ref KeyBlob, 0, ref KeySize, null);
                if (FCryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
                {
                    KeyFormat = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
                    if ((!SBUtils.__Global.CompareContent(KeyFormat, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1)) && (!SBUtils.__Global.CompareContent(KeyFormat, __Global.SB_KEYPROP_RSA_KEYFORMAT_OAEP))
                        )
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");
                    Size = 0;
                    // No default is given for the label here. The length passed to DecryptOAEP is
                    // 0 when the key has no label.
                    OAEPLabel = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_STRLABEL, null);

                    if (KeySize > 0)
                    {
                        // Same hash choice as EncryptFinal, so both sides agree as long as they
                        // read the same key properties.
                        if (FHashAlgorithm != AlgorithmUnknown)
                            j = FHashAlgorithm;
                        else
                            j = SBConstants.__Global.HashAlgorithmByMGF1(SBConstants.__Global.GetAlgorithmByOID(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, SBUtils.__Global.EmptyArray()), false));
                        SBRSA.__Global.DecryptOAEP(EData, 0, L, KeyBlob, 0, KeySize, OAEPLabel, 0, (int)((OAEPLabel != null ? OAEPLabel.Length : 0)), (int)(j), ref Output, 0, ref Size, GetAntiTimingParams(FKeyMaterial));
                        SBUtils.__Global.SetLength(ref Output, Size);
                        if (!SBRSA.__Global.DecryptOAEP(EData, 0, L, KeyBlob, 0, KeySize, OAEPLabel, 0, (int)((OAEPLabel != null ? OAEPLabel.Length : 0)), (int)(j), ref Output, 0, ref Size, GetAntiTimingParams(FKeyMaterial)))
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Decryption failed");
                    }
                    else
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Secret key not found");
                    // Zero-length plaintext is valid, and in that case WriteToOutput is not
                    // called.
                    if (Size > 0)
                        WriteToOutput(Output, 0, Size);
                }
                else
                {
                    KeyFormat = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
                    if (!SBUtils.__Global.CompareContent(KeyFormat, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");
                    Size = 0;
                    if (KeySize > 0)
                    {
                        SBRSA.__Global.Decrypt(EData, KeyBlob, ref Output, ref Size, GetAntiTimingParams(FKeyMaterial));
                        SBUtils.__Global.SetLength(ref Output, Size);
                        if (!SBRSA.__Global.Decrypt(EData, KeyBlob, ref Output, ref Size, GetAntiTimingParams(FKeyMaterial)))
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Decryption failed");
                    }
                    else
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Secret key not found");
                    if (Size > 0)
                        WriteToOutput(Output, 0, Size);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Output);
                SBUtils.__Global.ReleaseArray(ref EData);
                SBUtils.__Global.ReleaseArray(ref OAEPLabel);
                SBUtils.__Global.ReleaseArray(ref KeyFormat);
                SBUtils.__Global.ReleaseArray(ref KeyBlob);
            }
        }

        /// <summary>
        /// Copies the signature, checks that the key format fits the mode, and prepares hashing. In
        /// PKCS#1/SSL3 mode the RSA public-key operation happens here: the signature is opened with
        /// the modulus and exponent, and FSignature is replaced by the recovered digest for
        /// VerifyFinal to compare. In PSS mode the raw signature is kept and all checking waits for
        /// VerifyFinal. A signature that cannot be opened throws
        /// EElCryptoProviderInvalidSignatureError at this point.
        /// </summary>
        public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
        {
            int Size;
            byte[] Hash = null;
            byte[] OID = null;
            byte[] HashPar = null;
            byte[] Sig = null;
            byte[] SigFmt = { };
            byte[] RSA_M = { };
            byte[] RSA_E = { };

            if (!FSupportsSigning)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");

            // Verification needs only a public key. FKeyMaterial must already be set.
            if (!FKeyMaterial.IsPublic)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");

            try
            {
                SBUtils.__Global.SetLength(ref Sig, SigSize);
                SBUtils.__Global.SBMove(Signature, Index, Sig, 0, SigSize);
                SBUtils.__Global.SetLength(ref FSpool, 0);
                SigFmt = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
                if (FCryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1 || FCryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3)
                {
                    if (!SBUtils.__Global.CompareContent(SigFmt, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");
                    SBUtils.__Global.SetLength(ref FSignature, SigSize);
                    SBUtils.__Global.SBMove(Sig, 0, FSignature, 0, SigSize);
                    Size = 0;
                    RSA_M = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, SBUtils.__Global.EmptyArray());
                    RSA_E = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, SBUtils.__Global.EmptyArray());
                    // Size query, then a checked second call. No timing-protection data is passed
                    // because only public values are used.
                    SBRSA.__Global.Decrypt(FSignature, RSA_M, RSA_E, ref Hash, ref Size, null);
                    SBUtils.__Global.SetLength(ref Hash, Size);
                    if (SBRSA.__Global.Decrypt(FSignature, RSA_M, RSA_E, ref Hash, ref Size, null))
                    {
                        SBUtils.__Global.SetLength(ref Hash, Size);
                        if (FCryptoType != TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3)
                        {
                            if (FUseAlgorithmPrefix)
                            {
                                // The DigestInfo OID decides the hash. A hash OID maps directly; a
                                // signature-algorithm OID is first mapped to its signature
                                // algorithm and then to the hash. An unset HashAlgorithm takes
                                // this value, which stays in the object after verification. A
                                // different preset value throws "Hash algorithm mismatch".
                                Hash = RemoveAlgorithmPrefix(Hash, ref OID, ref HashPar);
                                int HashAlg = SBConstants.__Global.GetHashAlgorithmByOID(OID);
                                if (HashAlg == AlgorithmUnknown)
                                {
                                    HashAlg = SBConstants.__Global.GetSigAlgorithmByOID(OID);
                                    if (HashAlg != AlgorithmUnknown)
                                        HashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(HashAlg);
                                }
                                if (FHashAlgorithm == AlgorithmUnknown)
                                    FHashAlgorithm = HashAlg;
                                else
                                    if (FHashAlgorithm != HashAlg)
                                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(string.Format("Hash algorithm mismatch ({0})", HashAlg));
                            }
                            else
                                OID = GetUsedHashFunctionOID();
                        }
                        // From here on FSignature holds the digest, not the signature, and
                        // VerifyFinal compares it directly with the computed hash.
                        SBUtils.__Global.SetLength(ref FSignature, (int)((Hash != null ? Hash.Length : 0)));
                        SBUtils.__Global.SBMove(Hash, 0, FSignature, 0, (int)((Hash != null ? Hash.Length : 0)));
                    }
                    else
                    {
                        SBUtils.__Global.SetLength(ref FSignature, 0);
                        throw new SBCryptoProv.EElCryptoProviderInvalidSignatureError("Invalid signature");
                    }
                }
                else
                    if (FCryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
                    {
                        if (!SBUtils.__Global.CompareContent(SigFmt, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1) && !SBUtils.__Global.CompareContent(SigFmt, __Global.SB_KEYPROP_RSA_KEYFORMAT_PSS))
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");
                        // PSS keeps the whole signature, because VerifyPSS needs it together with
                        // the hash.
                        SBUtils.__Global.SetLength(ref FSignature, SigSize);
                        SBUtils.__Global.SBMove(Sig, 0, FSignature, 0, SigSize);
                        OID = GetUsedHashFunctionOID();
                    }
                    else
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Encryption type");
                // The hash function is built from the OID chosen above, so in PKCS#1 mode the hash
                // that the signature names is the one computed over the data.
                if (!FInputIsHash)
                    FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(OID, FHardwareCryptoUsePolicy, null, null);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Hash);
                SBUtils.__Global.ReleaseArray(ref OID);
                SBUtils.__Global.ReleaseArray(ref HashPar);
                SBUtils.__Global.ReleaseArray(ref Sig);
                SBUtils.__Global.ReleaseArray(ref SigFmt);
                SBUtils.__Global.ReleaseArray(ref RSA_M);
                SBUtils.__Global.ReleaseArray(ref RSA_E);
            }
        }

        public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
        {
            // Same split as SignUpdate: a ready-made hash is collected, and anything else is
            // streamed into the hash function. Unlike SignUpdate, this method does not check
            // FSupportsSigning.
            int Offset = FSpool != null ? FSpool.Length : 0;
            if (FInputIsHash)
            {
                SBUtils.__Global.SetLength(ref FSpool, Offset + Size);
                SBUtils.__Global.SBMove(Buffer, Index, FSpool, Offset, Size);
            }
            else
                FHashFunction.Update(Buffer, Index, Size);
        }

        /// <summary>
        /// Returns 0 when the signature matches and 1 when it does not. Wrong key formats and
        /// unusable PSS parameters throw instead. PKCS#1/SSL3 compares the computed hash with the
        /// digest recovered in VerifyInit; PSS runs the full check with VerifyPSS.
        /// </summary>
        public override int VerifyFinal()
        {
            int result;
            byte[] Hash = null;
            byte[] KeyFormat = { };
            byte[] MGF = { };
            byte[] RSA_M = { };
            byte[] RSA_E = { };

            byte[] RSA_OID = { 0, 0, 0, 20 };

            if (!FSupportsSigning)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            try
            {
                // The hash function is freed after Finish, so each verification needs its own
                // VerifyInit.
                if (!FInputIsHash)
                {
                    Hash = FHashFunction.Finish();
                    object HashFunction = FHashFunction;
                    SBUtils.__Global.FreeAndNil(ref HashFunction);
                    FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)HashFunction;
                }
                else
                {
                    SBUtils.__Global.SetLength(ref Hash, (FSpool != null ? FSpool.Length : 0));
                    SBUtils.__Global.SBMove(FSpool, 0, Hash, 0, (FSpool != null ? FSpool.Length : 0));
                }
                KeyFormat = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
                if (FCryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1 || FCryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3)
                {
                    if (!SBUtils.__Global.CompareContent(KeyFormat, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");
                    // An empty FSignature, a length difference or any differing byte counts as a
                    // mismatch. For example, a 20-byte computed hash against a 32-byte recovered
                    // digest returns 1.
                    if ((FSignature != null ? FSignature.Length : 0) > 0 && ((Hash != null ? Hash.Length : 0) == (FSignature != null ? FSignature.Length : 0)) && (SBUtils.__Global.CompareMem(Hash, 0, FSignature, 0, (int)((Hash != null ? Hash.Length : 0)))))
                        result = 0;
                    else
                        result = 1;
                }
                else
                    if (FCryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
                    {
                        if (!SBUtils.__Global.CompareContent(KeyFormat, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1) && !SBUtils.__Global.CompareContent(KeyFormat, __Global.SB_KEYPROP_RSA_KEYFORMAT_PSS))
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");
                        int HashAlg;
                        if (FHashAlgorithm == AlgorithmUnknown)
                            HashAlg = SBConstants.__Global.GetHashAlgorithmByOID(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, SBUtils.__Global.EmptyArray()));
                        else
                            HashAlg = FHashAlgorithm;
                        int SaltSize;
                        int MGFAlgorithm;
                        int TrailerField;
                        // Each PSS parameter comes from its property when set, otherwise from the
                        // key. When the key has no value, MGF1Algorithm and TrailerFieldBC are the
                        // defaults, and the salt size falls back to the RSA_OID buffer.
                        if (FSaltSize == 0)
                            SaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE, RSA_OID), 0);
                        else
                            SaltSize = FSaltSize;
                        if (FMGFAlgorithm == 0)
                        {
                            MGF = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, SBUtils.__Global.EmptyArray());
                            if (((MGF != null ? MGF.Length : 0)) > 0)
                                MGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(MGF, false);
                            else
                                MGFAlgorithm = MGF1Algorithm;
                        }
                        else
                            MGFAlgorithm = FMGFAlgorithm;
                        if (FTrailerField == 0)
                        {
                            // The MGF variable is reused to hold the raw trailer-field property
                            // bytes.
                            MGF = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD, null);
                            if (((MGF != null ? MGF.Length : 0)) > 0)
                                TrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(MGF, 0);
                            else
                                TrailerField = TrailerFieldBC;
                        }
                        else
                            TrailerField = FTrailerField;
                        // Same acceptance rule as in PSS signing: the BC trailer only, and an MGF
                        // consistent with the hash.
                        if (TrailerField != TrailerFieldBC || !(__Global.IsConsistentMGF(MGFAlgorithm, HashAlg)))
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88083, "Unsupported property value ({0})", SBStrUtils.__Global.IntToStr(TrailerField) + "/" + SBStrUtils.__Global.IntToStr(MGFAlgorithm));
                        RSA_M = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, SBUtils.__Global.EmptyArray());
                        RSA_E = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, SBUtils.__Global.EmptyArray());
                        if (SBRSA.__Global.VerifyPSS(Hash, 0, ((Array)(Hash) != null ? ((Array)(Hash)).Length : 0), HashAlg, SaltSize, RSA_M, 0, (int)(((Array)(RSA_M) != null ? ((Array)(RSA_M)).Length : 0)), RSA_E, 0, (int)(((Array)(RSA_E) != null ? ((Array)(RSA_E)).Length : 0)), FSignature, 0, (int)((FSignature != null ? FSignature.Length : 0))))
                            result = 0;
                        else
                            result = 1;
                    }
                    else
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", "");
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Hash);
                SBUtils.__Global.ReleaseArray(ref KeyFormat);
                SBUtils.__Global.ReleaseArray(ref RSA_M);
                SBUtils.__Global.ReleaseArray(ref RSA_E);
                SBUtils.__Global.ReleaseArray(ref MGF);
            }
            return result;
        }

        /// <summary>
        /// Returns the modulus length in bytes as the output size for every operation that gets
        /// past the checks. For example, a 256-byte modulus gives 256. The FKeyMaterial modulus
        /// property must be set for this to be meaningful.
        /// </summary>
        public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
        {
            int Size;
            byte[] M = { };

            // Sign and verify sizes are not estimated for PKCS#1 and PSS modes; the call throws
            // instead.
            if (((Operation == TSBBuiltInPublicKeyOperation.pkoVerify || Operation == TSBBuiltInPublicKeyOperation.pkoSign) && ((CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1 || CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS))))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Only detached signing supported");
            Size = (int)(InSize);
            M = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, SBUtils.__Global.EmptyArray());
            // Encrypt and decrypt input longer than the modulus is rejected.
            if (((Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt || Operation == TSBBuiltInPublicKeyOperation.pkoDecrypt)) && Size > (int)((M != null ? M.Length : 0)))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Input too long");
            // 11 bytes is the minimum PKCS#1 v1.5 padding overhead. With a 256-byte modulus, at
            // most 245 bytes of hash input are accepted. Because of the check above, only SSL3 or
            // OAEP mode can reach this test.
            if ((Operation == TSBBuiltInPublicKeyOperation.pkoSign) && (InputIsHash) && (Size > (int)((M != null ? M.Length : 0)) - 11))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Input too long");
            long result;
            result = (int)((M != null ? M.Length : 0));
            SBUtils.__Global.ReleaseArray(ref M);
            return result;
        }

        /// <summary>
        /// The setter goes through SetCryptoType, which also replaces FOID and resets which
        /// operations are allowed.
        /// </summary>
        public TSBBuiltInRSAPublicKeyCryptoType CryptoType
        {
            get
            {
                return FCryptoType;
            }

            set
            {
                SetCryptoType(value);
            }
        }

        /// <summary>
        /// When false, PKCS#1 signing signs the bare hash, and verification takes the recovered
        /// bytes as the digest.
        /// </summary>
        public bool UseAlgorithmPrefix
        {
            get
            {
                return FUseAlgorithmPrefix;
            }

            set
            {
                FUseAlgorithmPrefix = value;
            }
        }

        /// <summary>
        /// The getter returns the stored array itself. The setter stores a copy.
        /// </summary>
        public byte[] HashFuncOID
        {
            get
            {
                return FHashFuncOID;
            }

            set
            {
                SetHashFuncOID(value);
            }
        }

        /// <summary>
        /// AlgorithmUnknown lets the hash be derived from the OID or the key. Verifying a PKCS#1
        /// signature with a prefix can set this value.
        /// </summary>
        public int HashAlgorithm
        {
            get
            {
                return FHashAlgorithm;
            }

            set
            {
                FHashAlgorithm = value;
            }
        }

        /// <summary>
        /// The PSS salt size. 0 means the key's salt-size property is used.
        /// </summary>
        public int SaltSize
        {
            get
            {
                return FSaltSize;
            }

            set
            {
                FSaltSize = value;
            }
        }

        /// <summary>
        /// The PSS MGF algorithm. 0 means the key's MGF property is used.
        /// </summary>
        public int MGFAlgorithm
        {
            get
            {
                return FMGFAlgorithm;
            }

            set
            {
                FMGFAlgorithm = value;
            }
        }

        /// <summary>
        /// The PSS trailer field. 0 means the key property is used. Any other resolved value than
        /// TrailerFieldBC is rejected.
        /// </summary>
        public int TrailerField
        {
            get
            {
                return FTrailerField;
            }

            set
            {
                FTrailerField = value;
            }
        }

        /// <summary>
        /// Applies only to PKCS#1/SSL3 signatures. PSS signatures are not checked again after they
        /// are created.
        /// </summary>
        public bool AutoVerifyCreatedSignatures
        {
            get
            {
                return FAutoVerifyCreatedSignatures;
            }

            set
            {
                FAutoVerifyCreatedSignatures = value;
            }
        }
    }
}
