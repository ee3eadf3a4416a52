/*
 * Builds an XML Encryption EncryptedData structure from a DOM node, a node list or raw bytes, and
 * renders it into a DOM document. Each public Encrypt overload turns its input into bytes and
 * passes them to InternalEncrypt. Node input is serialized to UTF-8, and byte input is passed as
 * it is. InternalEncrypt encrypts the payload with the key held in KeyData (symmetric or derived),
 * records algorithm URIs chosen from the configured method and key length, and puts either the key
 * itself or an EncryptedKey into KeyInfo. The EncryptedKey is produced by RSA key transport or by
 * symmetric key wrap under a key-encryption key. Configuration properties are read during Encrypt,
 * and Save or SaveToDocument read the EncryptedData built by the last Encrypt, throwing if there
 * is none.
 */
using System;
using System.Collections.Generic;

using SBUtils;

using SBUtils;


using SBStrUtils;


using SBConstants;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;

using SBPKCS8;

using SBX509;
using SBASN1Tree;
using SBASN1;

using SBXMLEnc;
using SBXMLDefs;
using SBXMLSec;
using SBXMLUtils;
using SBXMLCore;
using SBUtils;

namespace SBXMLEnc
{
    [SBTypes.PopulateAsyncMethods(true)]
    public partial class TElXMLEncryptor : TElXMLEncProcessor
    {
        /// <summary>
        /// When true and the content key is encrypted, the key-encryption key data is also written
        /// into the EncryptedKey's KeyInfo; the constructor sets it to true.
        /// </summary>
        protected bool FIncludeKeyEncryptionKey;

        /// <summary>
        /// Handler passed to the formatter in Save and SaveToDocument; a handler here or in
        /// FOnFormatText switches rendering from the plain SaveToXML path to the formatter path.
        /// </summary>
        protected SBXMLSec.TSBXMLFormatElementEvent FOnFormatElement;

        protected SBXMLSec.TSBXMLFormatTextEvent FOnFormatText;

        /// <summary>
        /// Values of EncryptedDataType; any value other than these two is treated as external
        /// binary data, which only the byte-array Encrypt overload accepts.
        /// </summary>
        private const short xedtElement = 0;
        private const short xedtContent = 1;

        /// <summary>
        /// Values of EncryptionMethod, mapped to algorithm URIs in InternalEncrypt; for AES,
        /// AES-GCM and Camellia the key length picks the URI variant, and GCM also takes its own
        /// path in EncryptData.
        /// </summary>
        private const short xemTripleDES_CBC = 0;
        private const short xemAES_CBC = 1;
        private const short xemCamellia_CBC = 2;
        private const short xemDES_CBC = 3;
        private const short xemRC4 = 4;
        private const short xemSEED_CBC = 5;
        private const short xemAES_GCM = 6;

        /// <summary>
        /// Values of KeyEncryptionType, read only when EncryptKey is true; any other value is
        /// rejected as unsupported.
        /// </summary>
        private const short etAsymmetric = 0;
        private const short etSymmetric = 1;

        /// <summary>
        /// Values of KeyTransportMethod for the asymmetric case; KeyTransportEncrypt uses PKCS#1
        /// v1.5 padding for the first and OAEP for anything else, but InternalEncrypt rejects
        /// values other than these two before that.
        /// </summary>
        private const short xktRSAV15 = 0;
        private const short xktOAEPMGF1P = 1;

        /// <summary>
        /// Values of KeyWrapMethod for the symmetric case; each one must match the byte length of
        /// the key-encryption key, as checked in KeyWrapEncrypt.
        /// </summary>
        private const short xkmTripleDES = 0;
        private const short xkmAES128 = 1;
        private const short xkmAES192 = 2;
        private const short xkmAES256 = 3;
        private const short xkmCamellia128 = 4;
        private const short xkmCamellia192 = 5;
        private const short xkmCamellia256 = 6;
        private const short xkmSEED128 = 7;

        /// <summary>
        /// Hash identifiers compared against the RSA key material's HashAlgorithm to pick the OAEP
        /// DigestMethod URI; any identifier not listed here aborts encryption.
        /// </summary>
        private const int SB_ALGORITHM_DGST_SHA1 = 28929;
        private const int SB_ALGORITHM_DGST_MD5 = 28930;
        private const int SB_ALGORITHM_DGST_SHA256 = 28932;
        private const int SB_ALGORITHM_DGST_SHA384 = 28933;
        private const int SB_ALGORITHM_DGST_SHA512 = 28934;
        private const int SB_ALGORITHM_DGST_SHA224 = 28935;
        private const int SB_ALGORITHM_DGST_SHA3_224 = 28943;
        private const int SB_ALGORITHM_DGST_SHA3_384 = 28944;
        private const int SB_ALGORITHM_DGST_SHA3_512 = 28945;
        private const int SB_ALGORITHM_DGST_SHA3_256 = 28946;

        /// <summary>
        /// Encrypts Data with the key in FKeyData and fills a new EncryptedData with the cipher
        /// value, the data type or MIME type, the encryption method URI, and a KeyInfo that carries
        /// either the key itself or an EncryptedKey. The key must be a symmetric or derived key
        /// object. When EncryptKey is set, FKCKeyData must also be present, and the content key is
        /// then transported or wrapped according to KeyEncryptionType.
        /// </summary>
        protected void InternalEncrypt(byte[] Data)
        {
            string Algorithm = default(string);
            TElXMLEncryptor Self = this;
            byte[] KTBlob = null;
            int KeySize = default(int);
            // Releases the result of any earlier call so this call starts without an
            // EncryptedData; every write below goes through the EncryptedData accessor rather than
            // the field.
            object tmp = FEncryptedData;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FEncryptedData = (TElXMLEncryptedData)tmp;

            // build BModel entries
            if (FKeyData == null)
                throw new EElXMLEncryptionError(725770, "No key data available.");

            // Only these two key-data classes carry a symmetric key object for the cipher; both
            // expose it through Key, so the branches below differ only in the cast.
            if (!(((FKeyData) is TElXMLKeyInfoSymmetricData) || ((FKeyData) is TElXMLKeyInfoDerivedKeyData)))
                throw new EElXMLEncryptionError(725777, "Invalid key data.");
            // The ciphertext is stored before the method switch further down runs, and that switch
            // is where an unknown EncryptionMethod value throws.
            if ((FKeyData) is TElXMLKeyInfoSymmetricData)
                Self.EncryptedData.CipherData.CipherValue = Self.EncryptData(Data,
                    ((FKeyData) as TElXMLKeyInfoSymmetricData).Key, FEncryptionMethod);
            else
                Self.EncryptedData.CipherData.CipherValue = Self.EncryptData(Data,
                    ((FKeyData) as TElXMLKeyInfoDerivedKeyData).Key, FEncryptionMethod);

            // set data type if needed (encrypt node)
            if (Self.EncryptedDataType == xedtElement)
                Self.EncryptedData.DataType = "http://www.w3.org/2001/04/xmlenc#Element";
            else if (Self.EncryptedDataType == xedtContent)
                Self.EncryptedData.DataType = "http://www.w3.org/2001/04/xmlenc#Content";
            else
                //external
                if (((FMIMEType != null ? FMIMEType.Length : 0)) > 0)
                    Self.EncryptedData.MimeType = FMIMEType;

            // The finally block releases the key-transport buffer and the algorithm string whether
            // or not a step below throws.
            try
            {
                // set encryption method
                switch (FEncryptionMethod)
                {
                    case xemTripleDES_CBC:
                        Algorithm = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
                        break;
                    // Key length in bytes selects the URI: 16 gives aes128 and 24 gives aes192.
                    // Every other length, including 32 and a null key counted as 0, gives aes256.
                    case xemAES_CBC:
                        if ((FKeyData) is TElXMLKeyInfoSymmetricData)
                            KeySize = (((FKeyData) as TElXMLKeyInfoSymmetricData).Key.Key != null ? ((FKeyData) as
                                TElXMLKeyInfoSymmetricData).Key.Key.Length : 0);
                        else
                            KeySize = (((FKeyData) as TElXMLKeyInfoDerivedKeyData).Key.Key != null ? ((FKeyData) as
                                TElXMLKeyInfoDerivedKeyData).Key.Key.Length : 0);
                        if (KeySize == 16)
                            Algorithm = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
                        else
                            if (KeySize == 24)
                                Algorithm = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
                            else
                                Algorithm = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
                        break;
                    // GCM uses the 2009 xmlenc11 namespace instead of the 2001 one, with the same
                    // 16, 24 or other length rule as CBC.
                    case xemAES_GCM:
                        if ((FKeyData) is TElXMLKeyInfoSymmetricData)
                            KeySize = (((FKeyData) as TElXMLKeyInfoSymmetricData).Key.Key != null ? ((FKeyData) as
                                TElXMLKeyInfoSymmetricData).Key.Key.Length : 0);
                        else
                            KeySize = (((FKeyData) as TElXMLKeyInfoDerivedKeyData).Key.Key != null ? ((FKeyData) as
                                TElXMLKeyInfoDerivedKeyData).Key.Key.Length : 0);
                        if (KeySize == 16)
                            Algorithm = "http://www.w3.org/2009/xmlenc11#aes128-gcm";
                        else
                            if (KeySize == 24)
                                Algorithm = "http://www.w3.org/2009/xmlenc11#aes192-gcm";
                            else
                                Algorithm = "http://www.w3.org/2009/xmlenc11#aes256-gcm";
                        break;
                    // Camellia URIs come from the xmldsig-more namespace and are chosen by key
                    // length in the same way, so a 32-byte key gives camellia256-cbc.
                    case xemCamellia_CBC:
                        if ((FKeyData) is TElXMLKeyInfoSymmetricData)
                            KeySize = (((FKeyData) as TElXMLKeyInfoSymmetricData).Key.Key != null ? ((FKeyData) as
                                TElXMLKeyInfoSymmetricData).Key.Key.Length : 0);
                        else
                            KeySize = (((FKeyData) as TElXMLKeyInfoDerivedKeyData).Key.Key != null ? ((FKeyData) as
                                TElXMLKeyInfoDerivedKeyData).Key.Key.Length : 0);
                        if (KeySize == 16)
                            Algorithm = "http://www.w3.org/2001/04/xmldsig-more#camellia128-cbc";
                        else
                            if (KeySize == 24)
                                Algorithm = "http://www.w3.org/2001/04/xmldsig-more#camellia192-cbc";
                            else
                                Algorithm = "http://www.w3.org/2001/04/xmldsig-more#camellia256-cbc";
                        break;
                    case xemDES_CBC:
                        Algorithm = "http://www.w3.org/2001/04/xmlenc#des-cbc";
                        break;
                    // RC4 is the only method here that also writes an explicit KeySize, taken from
                    // the byte length of the symmetric key.
                    case xemRC4:
                        Algorithm = "http://www.w3.org/2001/04/xmldsig-more#arcfour";
                        Self.EncryptedData.EncryptionMethod.KeySize = (((FKeyData) as
                            TElXMLKeyInfoSymmetricData).Key.Key != null ? ((FKeyData) as
                            TElXMLKeyInfoSymmetricData).Key.Key.Length : 0);
                        break;
                    // SEED is always written with the 128-bit URI, whatever the key length.
                    case xemSEED_CBC:
                        Algorithm = "http://www.w3.org/2007/05/xmldsig-more#seed128-cbc";
                        break;
                    default:
                        throw new EElXMLEncryptionError(726029, "Unsupported algorithm");
                }
                // Algorithm is reused below for the key-encryption and digest URIs, so the data
                // method URI has to be stored here first.
                Self.EncryptedData.EncryptionMethod.Algorithm = Algorithm;

                // build KI entries
                if (!Self.EncryptKey)
                {
                    // KeyInfo with key data
                    Self.EncryptedData.KeyInfo.SetKeyData(FKeyData);

                    // append key name if necessary
                    Self.EncryptedData.KeyInfo.KeyName = FKeyName;
                }
                else
                {
                    // check KCKeyData for availability
                    if (FKCKeyData == null)
                        throw new EElXMLEncryptionError(726026, "No Key Encryption Key (KEK) data available.");

                    // KeyInfo with encrypted key
                    if (Self.KeyEncryptionType == etAsymmetric)
                    {
                        // Expected to leave FRSAKeyMaterial set for RSA key transport; if it is
                        // still null afterwards, the KEK is rejected.
                        Self.UpdateRSAKeyMaterial(false);
                        if (FRSAKeyMaterial == null)
                            throw new EElXMLEncryptionError(726027, "Invalid Key Encryption Key (KEK) data.");

                        // append EncryptedKey element into the standard KI
                        if (Self.KeyTransportMethod == xktRSAV15)
                            Algorithm = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
                        else
                            if (Self.KeyTransportMethod == xktOAEPMGF1P)
                                Algorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
                            else
                                throw new EElXMLEncryptionError(726034, "Unsupported Key Encryption Key (KEK) algorithm");
                        // The raw content key bytes are encrypted to the RSA key, read through the
                        // symmetric key-data cast.
                        KTBlob = Self.KeyTransportEncrypt(((FKeyData) as TElXMLKeyInfoSymmetricData).Key.Key,
                            FRSAKeyMaterial, Self.KeyTransportMethod);
                    }
                    else if (Self.KeyEncryptionType == etSymmetric)
                    {

                        // Symmetric wrapping needs raw KEK bytes, and only the symmetric key-data
                        // class supplies them here.
                        if (!((FKCKeyData) is TElXMLKeyInfoSymmetricData))
                            throw new EElXMLEncryptionError(726027, "Invalid Key Encryption Key (KEK) data.");

                        // Maps the wrap method to its URI only; KeyWrapEncrypt later checks that
                        // the KEK length fits the chosen method.
                        switch (Self.KeyWrapMethod)
                        {
                            case xkmTripleDES:
                                Algorithm = "http://www.w3.org/2001/04/xmlenc#kw-tripledes";
                                break;
                            case xkmAES128:
                                Algorithm = "http://www.w3.org/2001/04/xmlenc#kw-aes128";
                                break;
                            case xkmAES192:
                                Algorithm = "http://www.w3.org/2001/04/xmlenc#kw-aes192";
                                break;
                            case xkmAES256:
                                Algorithm = "http://www.w3.org/2001/04/xmlenc#kw-aes256";
                                break;
                            case xkmCamellia128:
                                Algorithm = "http://www.w3.org/2001/04/xmldsig-more#kw-camellia128";
                                break;
                            case xkmCamellia192:
                                Algorithm = "http://www.w3.org/2001/04/xmldsig-more#kw-camellia192";
                                break;
                            case xkmCamellia256:
                                Algorithm = "http://www.w3.org/2001/04/xmldsig-more#kw-camellia256";
                                break;
                            case xkmSEED128:
                                Algorithm = "http://www.w3.org/2007/05/xmldsig-more#kw-seed128";
                                break;
                            default:
                                throw new EElXMLEncryptionError(726033, "Unsupported Key Encryption Key (KEK) algorithm");
                        }
                        // Wraps the content key bytes with the KEK bytes; for example, a 16-byte
                        // AES content key can be wrapped under a 32-byte KEK with xkmAES256.
                        KTBlob = Self.KeyWrapEncrypt(((FKeyData) as TElXMLKeyInfoSymmetricData).Key.Key,
                            ((FKCKeyData) as TElXMLKeyInfoSymmetricData).Key.Key, Self.KeyWrapMethod);
                    }

                    // KE Algorithm
                    else
                        //ketAgreement -- unsupported
                        throw new EElXMLEncryptionError(726032, "Unsupported Key Encryption Key (KEK) algorithm");

                    // A single assignment serves both the transport and the wrap branch, because
                    // the agreement case has already thrown.
                    Self.EncryptedData.EncryptedKey.EncryptionMethod.Algorithm = Algorithm;

                    // set type of RSA padding
                    if (Self.KeyEncryptionType == etAsymmetric && Self.KeyTransportMethod
                        == xktOAEPMGF1P && FRSAKeyMaterial != null)
                    {
                        // Only OAEP carries a digest, so the hash set on the RSA key material is
                        // turned into a DigestMethod URI; these URIs come from several namespaces,
                        // so each must be copied exactly.
                        switch (FRSAKeyMaterial.HashAlgorithm)
                        {
                            case SB_ALGORITHM_DGST_SHA1:
                                Algorithm = "http://www.w3.org/2000/09/xmldsig#sha1";
                                break;
                            case SB_ALGORITHM_DGST_MD5:
                                Algorithm = "http://www.w3.org/2001/04/xmldsig-more#md5";
                                break;
                            case SB_ALGORITHM_DGST_SHA224:
                                Algorithm = "http://www.w3.org/2001/04/xmldsig-more#sha224";
                                break;
                            case SB_ALGORITHM_DGST_SHA256:
                                Algorithm = "http://www.w3.org/2001/04/xmlenc#sha256";
                                break;
                            case SB_ALGORITHM_DGST_SHA384:
                                Algorithm = "http://www.w3.org/2001/04/xmldsig-more#sha384";
                                break;
                            case SB_ALGORITHM_DGST_SHA512:
                                Algorithm = "http://www.w3.org/2001/04/xmlenc#sha512";
                                break;
                            case SB_ALGORITHM_DGST_SHA3_224:
                                Algorithm = "http://www.w3.org/2007/05/xmldsig-more#sha3-224";
                                break;
                            case SB_ALGORITHM_DGST_SHA3_256:
                                Algorithm = "http://www.w3.org/2007/05/xmldsig-more#sha3-256";
                                break;
                            case SB_ALGORITHM_DGST_SHA3_384:
                                Algorithm = "http://www.w3.org/2007/05/xmldsig-more#sha3-384";
                                break;
                            case SB_ALGORITHM_DGST_SHA3_512:
                                Algorithm = "http://www.w3.org/2007/05/xmldsig-more#sha3-512";
                                break;
                            default:
                                throw new EElXMLEncryptionError(725763, "Unsupported hash algorithm");
                        }
                        Self.EncryptedData.EncryptedKey.EncryptionMethod.DigestMethod = Algorithm;
                        // OAEPparams is filled from the bytes of the RSA key material's label
                        // string and is recorded next to the digest.
                        Self.EncryptedData.EncryptedKey.EncryptionMethod.OAEPparams = SBUtils.__Global.BytesOfString(FRSAKeyMaterial.StrLabel);
                    }

                    // append encrypted key data
                    Self.EncryptedData.EncryptedKey.CipherData.CipherValue = KTBlob;

                    // append KEK if necessary
                    // if set to TRUE encrypted key data is will include key encryption key data
                    if (FIncludeKeyEncryptionKey)
                        Self.EncryptedData.EncryptedKey.KeyInfo.SetKeyData(FKCKeyData);

                    // append KEK name to standard KeyInfo
                    Self.EncryptedData.EncryptedKey.KeyInfo.KeyName = FKeyName;
                }
            }
            finally
            {
                // Releases the local buffer reference and the algorithm string when the method
                // ends, whether it returns normally or by exception.
                SBUtils.__Global.ReleaseArray(ref KTBlob);
                SBUtils.__Global.ReleaseString(ref Algorithm);
            }
        }

        /// <summary>
        /// Encrypts Buf with the cipher that GetSymmetricCrypto returns for AMethod and the key
        /// length, calling the cipher twice. The first call has an empty output and zero size, so
        /// it reports the needed size in ObSz; the second writes into a buffer of that size.
        /// Block-cipher output is prefixed with KeyMaterial.IV and GCM output with a fresh random
        /// nonce, so the result can be stored as CipherValue as it is.
        /// </summary>
        protected byte[] EncryptData(byte[] Buf, SBSymmetricCrypto.TElSymmetricKeyMaterial KeyMaterial, short AMethod)
        {
            SBSymmetricCrypto.TElSymmetricCrypto SC = null;
            byte[] tmp_nonce = null;
            int ObSz = 0;
            byte[] Result = default(byte[]);
            SBUtils.__Global.SetLength(ref Result, 0);
            SBUtils.__Global.SetLength(ref tmp_nonce, 0);

            // create symmetric algorithm object
            SC = (TElSymmetricCrypto)(GetSymmetricCrypto(AMethod, (KeyMaterial.Key != null ? KeyMaterial.Key.Length : 0)));
            // The cipher object belongs to this method and is freed in the finally block even if
            // encryption throws.
            try
            {
                SC.KeyMaterial = KeyMaterial;
                if (AMethod != xemAES_GCM)
                {
                    // get orientating size
                    ObSz = 0;
                    // With an empty output buffer and ObSz at 0, this call only reports the needed
                    // output size in ObSz.
                    SC.Encrypt(Buf, 0, Buf != null ? Buf.Length : 0, ref Result, 0, ref ObSz);

                    // set size of the encryption output
                    if (SC.IsStreamCipher)
                    {
                        // Stream-cipher output gets no IV prefix; the buffer is sized from the
                        // query, and the final SetLength trims it to what the second call wrote.
                        SBUtils.__Global.SetLength(ref Result, ObSz);
                        SC.Encrypt(Buf, 0, Buf != null ? Buf.Length : 0, ref Result, 0, ref ObSz);
                        SBUtils.__Global.SetLength(ref Result, ObSz);
                    }
                    else
                    {
                        // encrypt with the MODIFIED CBC algorithm
                        // it behaves in a way like if before encryption we prefixed data with the xml:base64 element
                        SBUtils.__Global.SetLength(ref Result, ObSz + SC.BlockSize);
                        // encrypt data
                        SC.Encrypt(Buf, 0, Buf != null ? Buf.Length : 0, ref Result, SC.BlockSize, ref ObSz);
                        // copy KeyMaterial.IV at the beginning of encrypted output
                        SBUtils.__Global.SBMove(KeyMaterial.IV, 0, Result, 0, SC.BlockSize);
                        // One block at the front is reserved for the IV, and the ciphertext is
                        // written after it. For example, with a 16-byte block and a written size
                        // of 32, the result is 48 bytes: IV in bytes 0 to 15 and ciphertext in
                        // bytes 16 to 47.
                        SBUtils.__Global.SetLength(ref Result, ObSz + SC.BlockSize);
                    }
                }
                else
                {
                    // GCM uses a 12-byte nonce generated on each call instead of KeyMaterial.IV;
                    // it is set on the cipher before both AEAD calls, so both calls use the same
                    // nonce.
                    SBUtils.__Global.SetLength(ref tmp_nonce, 12);
                    SBRandom.__Global.SBRndGenerate(ref tmp_nonce, (tmp_nonce != null ? tmp_nonce.Length : 0));
                    SC.Nonce = tmp_nonce;
                    // get orientating size
                    ObSz = 0;
                    // Associated data is passed with length 0, so only Buf is processed; this
                    // first call is the size query.
                    SC.EncryptAEAD(Buf, 0, 0, Buf, 0, Buf != null ? Buf.Length : 0, ref Result, 0, ref ObSz);

                    // set size of the encryption output
                    SBUtils.__Global.SetLength(ref Result, ObSz + (tmp_nonce != null ? tmp_nonce.Length : 0));
                    // The output is written at offset 12, leaving room for the nonce that is
                    // copied in front next; for example, a written size of 40 gives a 52-byte
                    // result.
                    SC.EncryptAEAD(Buf, 0, 0, Buf, 0, Buf != null ? Buf.Length : 0, ref Result, (tmp_nonce != null ? tmp_nonce.Length : 0),
                        ref ObSz);

                    // copy the nonce at the beginning of encrypted output
                    SBUtils.__Global.SBMove(tmp_nonce, 0, Result, 0, (tmp_nonce != null ? tmp_nonce.Length : 0));
                    // Trims the result to the nonce length plus the size that the second call
                    // actually wrote.
                    SBUtils.__Global.SetLength(ref Result, ObSz + (tmp_nonce != null ? tmp_nonce.Length : 0));
                }
            }
            finally
            {
                // Frees the cipher and releases the nonce array, whichever path ran and even after
                // an exception.
                object tmp = SC;
                SBUtils.__Global.FreeAndNil(ref tmp);
                SC = (TElSymmetricCrypto)tmp;
                SBUtils.__Global.ReleaseArray(ref tmp_nonce);
            }
            return Result;
        }

        /// <summary>
        /// Wraps the content key under KeyEncryptionKey. Triple DES has its own routine, while the
        /// AES, Camellia and SEED methods all go through AESKeyWrapEncrypt with a numeric method
        /// identifier. That identifier is chosen only when the KEK length matches the method: 16
        /// bytes for the 128-bit variants and SEED, 24 for the 192-bit ones, 32 for the 256-bit
        /// ones. For example, xkmAES192 with a 24-byte KEK passes and with a 16-byte KEK throws; a
        /// null KEK counts as length 0 and never matches.
        /// </summary>
        protected byte[] KeyWrapEncrypt(byte[] WrappedKey, byte[] KeyEncryptionKey, short AMethod)
        {
            int Method;
            byte[] Result;

            // The Triple DES path checks no KEK length here and returns the routine's result
            // directly.
            if (AMethod == xkmTripleDES)
            {
                Result = this.TripleDESKeyWrapEncrypt(WrappedKey, KeyEncryptionKey);
                return Result;
            }
            // These seven methods share one path; the length-and-method pairs inside pick the
            // identifier, and any mismatch throws the key-wrap error.
            if (AMethod == xkmAES128 || AMethod == xkmAES192 || AMethod == xkmAES256
| AMethod == xkmCamellia128 || AMethod == xkmCamellia192 || AMethod == xkmCamellia256 ||
AMethod == xkmSEED128)
            {
                // check valid method for AES
                if ((KeyEncryptionKey != null ? KeyEncryptionKey.Length : 0) == 16 && AMethod == xkmAES128)
                    Method = 28677;
                else if ((KeyEncryptionKey != null ? KeyEncryptionKey.Length : 0) == 24 && AMethod == xkmAES192)
                    Method = 28678;
                else if ((KeyEncryptionKey != null ? KeyEncryptionKey.Length : 0) == 32 && AMethod == xkmAES256)
                    Method = 28679;
                else if ((KeyEncryptionKey != null ? KeyEncryptionKey.Length : 0) == 16 && AMethod == xkmCamellia128)
                    Method = 28697;
                else if ((KeyEncryptionKey != null ? KeyEncryptionKey.Length : 0) == 24 && AMethod == xkmCamellia192)
                    Method = 28698;
                else if ((KeyEncryptionKey != null ? KeyEncryptionKey.Length : 0) == 32 && AMethod == xkmCamellia256)
                    Method = 28699;
                else if ((KeyEncryptionKey != null ? KeyEncryptionKey.Length : 0) == 16 && AMethod == xkmSEED128)
                    Method = 28704;
                else
                    throw new EElXMLEncryptionError(726028, "The Key Wrap method is incorrect for the current Key Encryption Key (KEK)."
                       );

                // Camellia and SEED also pass through this routine; the numeric identifier chosen
                // above is the only thing that tells the ciphers apart.
                Result = this.AESKeyWrapEncrypt(Method, WrappedKey, KeyEncryptionKey);
                return Result;
            }
            // Reached only for AMethod values that match no branch above.
            throw new EElXMLEncryptionError(726033, "The Key Wrap method is incorrect.");
        }

        protected byte[] KeyTransportEncrypt(byte[] TransportedKey, SBPublicKeyCrypto.TElRSAKeyMaterial RSAKey, short AMethod)
        {
            // Encrypts the content key to RSAKey with binary input and output, using PKCS#1 v1.5
            // padding for xktRSAV15 and OAEP for every other value; no OAEP hash or label is set
            // here. The RSA object uses FCryptoProviderManager with no explicit provider and is
            // freed in the finally block.
            SBPublicKeyCrypto.TElRSAPublicKeyCrypto RSA = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FCryptoProviderManager,
                (SBCryptoProv.TElCustomCryptoProvider)null);
            int ObSz = 0;
            byte[] Result = default(byte[]);
            try
            {
                RSA.KeyMaterial = RSAKey;
                RSA.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
                RSA.OutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;

                // set padding type
                if (AMethod == xktRSAV15)
                    RSA.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
                else
                    RSA.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktOAEP;

                // get output buffer size
                ObSz = 0;
                // Size query: with an empty Result and ObSz at 0, this call reports the needed
                // ciphertext length.
                RSA.Encrypt(TransportedKey, 0, TransportedKey != null ? TransportedKey.Length : 0, ref Result, 0, ref ObSz);
                SBUtils.__Global.SetLength(ref Result, ObSz);

                RSA.Encrypt(TransportedKey, 0, TransportedKey != null ? TransportedKey.Length : 0, ref Result, 0, ref ObSz);
                // The second call encrypts into the sized buffer, and the result is trimmed to the
                // byte count it reports.
                SBUtils.__Global.SetLength(ref Result, ObSz);
            }
            finally
            {
                object tmp = RSA;
                SBUtils.__Global.FreeAndNil(ref tmp);
                RSA = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)tmp;
            }
            return Result;

        }

        /// <summary>
        /// Passes the owner component to the base processor and turns on IncludeKeyEncryptionKey by
        /// default, so KEK data goes into the EncryptedKey unless it is switched off.
        /// </summary>
        public TElXMLEncryptor(SBBaseClasses.Component AOwner)
            : base(AOwner)
        {
            FIncludeKeyEncryptionKey = true;
        }

        /// <summary>
        /// Creates an encryptor with no owner component; the same default for
        /// IncludeKeyEncryptionKey applies.
        /// </summary>
        public TElXMLEncryptor()
            : this(null)
        {
        }

        /// <summary>
        /// Serializes one DOM node according to EncryptedDataType and encrypts it. Element mode
        /// takes the whole element's markup; content mode takes an element's inner markup or, for a
        /// non-element node such as text, the node's own markup. Attributes are refused in content
        /// mode, and external mode is refused because it belongs to the byte-array overload. The
        /// string reaches InternalEncrypt as UTF-8, and the result is then read with Save or
        /// SaveToDocument.
        /// </summary>
        public void Encrypt(SBXMLCore.TElXMLDOMNode Data)
        {
            TElXMLEncryptor Self = this;
            // performs the main XML encryption for the single node
            // input data should come from SetData method.
            // output data will be rendered after calling Save method.
            SBUtils.__Global.CheckLicenseKey(); if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(0x4)) throw new SBBaseClasses.EElLicenseError(
            "Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use."); if (1-SBUtils.__Global.GetTimeLen()!=0) SBXMLSec.__Global.TickCounter();
            // A null node is rejected before any mode check.
            if (Data == null)
                throw new EElXMLEncryptionError(725004, "No XML node available.");

            string Msg = default(string);
            byte[] Buf = default(byte[]);
            try
            {
                // Only a TElXMLDOMElement qualifies here; for example, a text node in element mode
                // throws.
                if (Self.EncryptedDataType == xedtElement)
                {
                    if (!((Data) is TElXMLDOMElement))
                        throw new EElXMLEncryptionError(725006, "No XML element available.");

                    // Encrypt with the subject of whole element
                    Msg = ((Data) as TElXMLDOMElement).OuterXML;
                }
                else if (Self.EncryptedDataType == xedtContent)
                {
                    // An attribute is rejected here in content mode; other nodes pass on.
                    if ((Data) is TElXMLDOMAttr)
                        throw new EElXMLEncryptionError(726040, "Cann't encrypt attribute.");

                    // Encrypt the content of the element
                    if ((Data) is TElXMLDOMElement)
                        Msg = ((Data) as TElXMLDOMElement).InnerXML;
                    else
                        Msg = Data.OuterXML;
                }
                else
                    throw new EElXMLEncryptionError(726020, "xedtExternal mode not allowed for Node encryption");
                // should be done in another overloaded Encrypt

                // encode string in UTF8 encoding
                Buf = SBStrUtils.__Global.StrToUTF8(Msg);
                // Once this returns, the new EncryptedData is what Save and SaveToDocument render.
                Self.InternalEncrypt(Buf);
            }
            finally
            {
                // Releases the UTF-8 buffer and the string whether or not encryption succeeds.
                SBUtils.__Global.ReleaseArray(ref Buf);
                SBUtils.__Global.ReleaseString(ref Msg);
            }
        }

        /// <summary>
        /// Encrypts a node list as content: the OuterXML of every node is joined in list order into
        /// one string, encoded as UTF-8 and passed to InternalEncrypt. Element and external modes
        /// are refused, as is an empty list. For example, a text node followed by an element gives
        /// the text and then the element's markup in a single cipher value.
        /// </summary>
        public void Encrypt(SBXMLCore.TElXMLDOMNodeList Data)
        {
            TElXMLEncryptor Self = this;
            // performs the main XML encryption for the NodeList
            // input data should come from SetData method.
            // output data will be rendered after calling Save method.
            if (Data == null)
                throw new EElXMLEncryptionError(725005, "No XML node list available.");

            string Msg = default(string);
            byte[] Buf = default(byte[]);
            try
            {
                // Element mode needs exactly one element, so it is refused for a list.
                if (Self.EncryptedDataType == xedtElement)
                    throw new EElXMLEncryptionError(726022, "xedtElement mode not allowed for Node list encryption");
                else if (Self.EncryptedDataType == xedtContent)
                {
                    // A list of length zero would produce empty plaintext, so it is rejected.
                    if (Data.Length <= 0)
                        throw new EElXMLEncryptionError(725007, "No XML node available.");

                    Msg = "";
                    // Nodes are read by index from 0 to Length - 1, so their order in the list is
                    // their order in the plaintext.
                    for (int I = 0, _i_max = Data.Length - 1; I <= _i_max; I++)
                        Msg += Data[I].OuterXML;
                }
                else
                    throw new EElXMLEncryptionError(726021, "xedtExternal mode not allowed for Node list encryption");
                // should be done in another overloaded Encrypt

                // encode string in UTF8 encoding
                Buf = SBStrUtils.__Global.StrToUTF8(Msg);
                Self.InternalEncrypt(Buf);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Buf);
                SBUtils.__Global.ReleaseString(ref Msg);
            }
        }

        /// <summary>
        /// Encrypts raw bytes as external data. Any EncryptedDataType other than element or content
        /// is accepted, and InternalEncrypt then sets MimeType instead of a DataType when MimeType
        /// is non-empty. Data is not null-checked here; EncryptData passes a null buffer to the
        /// cipher with length 0.
        /// </summary>
        public void Encrypt(byte[] Data)
        {
            TElXMLEncryptor Self = this;
            if (Self.EncryptedDataType == xedtElement)
                throw new EElXMLEncryptionError(726023, "xedtElement mode not allowed for Binary encryption");
            else if (Self.EncryptedDataType == xedtContent)
                throw new EElXMLEncryptionError(726024, "xedtContent mode not allowed for Binary encryption");

            // input data should come from SetData method.
            // output data will be rendered after calling Save method.
            Self.InternalEncrypt(Data);
        }

        /// <summary>
        /// Renders the EncryptedData from the last Encrypt as an element built for Document and
        /// returns it, throwing if Encrypt has not run. If either formatting event has a handler, a
        /// temporary formatter carrying both handlers builds the element; otherwise EncryptedData
        /// serializes itself.
        /// </summary>
        public SBXMLCore.TElXMLDOMElement Save(SBXMLCore.TElXMLDOMDocument Document)
        {
            if (FEncryptedData == null)
                throw new EElXMLEncryptionError(726025, "EncryptedData not loaded");

            if (FOnFormatText != null || FOnFormatElement != null)
            {
                // user-defined formatting
                SBXMLSec.TElXMLFormatter Formatter = new SBXMLSec.TElXMLFormatter();
                // Both handlers are copied even when only one is set, and an unset one stays null
                // on the formatter.
                Formatter.OnFormatElement = FOnFormatElement;
                Formatter.OnFormatText = FOnFormatText;
                try
                {
                    return SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, null, FEncryptedData, Document);
                }
                finally
                {
                    // The formatter lives only for this call and is freed after the element is
                    // built, including when building throws.
                    object tmp = Formatter;
                    SBUtils.__Global.FreeAndNil(ref tmp);
                    Formatter = (SBXMLSec.TElXMLFormatter)tmp;
                }
            }
            else
                return FEncryptedData.SaveToXML(Document);
        }

        /// <summary>
        /// Renders like Save, but into a new document whose root becomes the EncryptedData element,
        /// and returns that document; it throws if no Encrypt has run.
        /// </summary>
        public SBXMLCore.TElXMLDOMDocument SaveToDocument()
        {
            if (FEncryptedData == null)
                throw new EElXMLEncryptionError(726025, "EncryptedData not loaded");

            SBXMLSec.TElXMLFormatter Formatter;
            // The document is created before the formatter choice, so both paths append to the
            // same new document.
            SBXMLCore.TElXMLDOMDocument ResultDoc = new SBXMLCore.TElXMLDOMDocument();

            if (FOnFormatText != null || FOnFormatElement != null)
            {
                // user-defined formatting
                Formatter = new SBXMLSec.TElXMLFormatter();
                Formatter.OnFormatElement = FOnFormatElement;
                Formatter.OnFormatText = FOnFormatText;
                try
                {
                    // The formatter builds the element for ResultDoc, which then appends it as its
                    // child.
                    ResultDoc.AppendChild(SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, null, FEncryptedData,
                        ResultDoc));
                }
                finally
                {
                    object tmp = Formatter;
                    SBUtils.__Global.FreeAndNil(ref tmp);
                    Formatter = (SBXMLSec.TElXMLFormatter)tmp;
                }
            }
            else
                ResultDoc.AppendChild(FEncryptedData.SaveToXML(ResultDoc));

            // Returns the document that now holds the EncryptedData element produced on whichever
            // path ran.
            return ResultDoc;
        }

        /// <summary>
        /// The key that encrypts the payload; InternalEncrypt accepts only symmetric or derived key
        /// data and throws for anything else, including null.
        /// </summary>
        public SBXMLSec.TElXMLKeyInfoData KeyData
        {
            get
            {
                return FKeyData;
            }
            set
            {
                FKeyData = value;
            }
        }
        /// <summary>
        /// When false, the content key itself goes into KeyInfo; when true, it is encrypted under
        /// FKCKeyData and placed in an EncryptedKey, and FKCKeyData must then be present.
        /// </summary>
        public bool EncryptKey
        {
            get
            {
                return FEncryptKey;
            }
            set
            {
                FEncryptKey = value;
            }
        }
        /// <summary>
        /// Written to the plain KeyInfo when the key is not encrypted, and to the EncryptedKey's
        /// KeyInfo when it is.
        /// </summary>
        public string KeyName
        {
            get
            {
                return FKeyName;
            }
            set
            {
                FKeyName = value;
            }
        }
        /// <summary>
        /// 0 encrypts an element and 1 its content; any other value means external binary data, and
        /// each Encrypt overload accepts only some of these.
        /// </summary>
        public short EncryptedDataType
        {
            get
            {
                return FEncryptedDataType;
            }
            set
            {
                FEncryptedDataType = value;
            }
        }
        /// <summary>
        /// One of the xem constants; for AES, AES-GCM and Camellia the written URI also depends on
        /// the key length.
        /// </summary>
        public short EncryptionMethod
        {
            get
            {
                return FEncryptionMethod;
            }
            set
            {
                FEncryptionMethod = value;
            }
        }
        /// <summary>
        /// 0 selects RSA key transport and 1 symmetric key wrap; any other value throws once
        /// EncryptKey is set.
        /// </summary>
        public short KeyEncryptionType
        {
            get
            {
                return FKeyEncryptionType;
            }
            set
            {
                FKeyEncryptionType = value;
            }
        }
        /// <summary>
        /// Used only with asymmetric key encryption; 0 is RSA v1.5, while 1 is OAEP and also adds
        /// DigestMethod and OAEPparams.
        /// </summary>
        public short KeyTransportMethod
        {
            get
            {
                return FKeyTransportMethod;
            }
            set
            {
                FKeyTransportMethod = value;
            }
        }
        /// <summary>
        /// Used only with symmetric key encryption; the value must match the KEK length, or
        /// KeyWrapEncrypt throws.
        /// </summary>
        public short KeyWrapMethod
        {
            get
            {
                return FKeyWrapMethod;
            }
            set
            {
                FKeyWrapMethod = value;
            }
        }
        /// <summary>
        /// Defaults to true from the constructor and is read only when the content key is
        /// encrypted.
        /// </summary>
        public bool IncludeKeyEncryptionKey
        {
            get
            {
                return FIncludeKeyEncryptionKey;
            }
            set
            {
                FIncludeKeyEncryptionKey = value;
            }
        }
        /// <summary>
        /// Written to EncryptedData only for external binary data, and only when it is non-empty.
        /// </summary>
        public string MimeType
        {
            get
            {
                return FMIMEType;
            }
            set
            {
                FMIMEType = value;
            }
        }
        /// <summary>
        /// Handlers are combined into a multicast delegate; whether any is present when Save runs
        /// selects the formatter path.
        /// </summary>
        public event SBXMLSec.TSBXMLFormatElementEvent OnFormatElement
        {
            add
            {
                FOnFormatElement = (TSBXMLFormatElementEvent)System.Delegate.Combine(FOnFormatElement, value);
            }
            remove
            {
                FOnFormatElement = (TSBXMLFormatElementEvent)System.Delegate.Remove(FOnFormatElement, value);
            }
        }

        /// <summary>
        /// Text handlers are combined the same way, and any one present also selects the formatter
        /// path.
        /// </summary>
        public event SBXMLSec.TSBXMLFormatTextEvent OnFormatText
        {
            add
            {
                FOnFormatText = (TSBXMLFormatTextEvent)System.Delegate.Combine(FOnFormatText, value);
            }
            remove
            {
                FOnFormatText = (TSBXMLFormatTextEvent)System.Delegate.Remove(FOnFormatText, value);
            }
        }
    }
}
