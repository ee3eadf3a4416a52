/*
 * Wraps a key that lives in Windows CryptoAPI or CNG behind the library's generic crypto key
 * interface. Symmetric keys are kept as a value and IV and are turned into a native key handle on
 * demand by building a plaintext key blob. RSA and DSA keys are converted to provider key blobs
 * and imported into a key container that this object creates and later deletes. EC and GOST
 * material is held as properties set through SetKeyProp. Keys bound to a certificate context reach
 * their provider through the certificate's key-provider info, optionally reusing a cached,
 * reference-counted context. Every native handle is owned per the F* flags and is released in
 * Reset, which the constructor, Dispose and the finalizer all reach.
 */
using System;
using System.Runtime.InteropServices;

using SBCryptoProv;
using SBECCommon;
using SBASN1Tree;
using SBTypes;

namespace SBCryptoProvWin32
{
    internal partial class TElWin32CryptoKey : TElCustomCryptoKey
    {
        /// <summary>
        /// Key-spec values passed to CryptGetUserKey. LoadPrivateKeyFromContext tries the spec the
        /// certificate context reports and falls back to the other one, and GetIsSecret tries both
        /// in turn.
        /// </summary>
        private const uint AT_KEYEXCHANGE = 1;
        private const uint AT_SIGNATURE = 2;
        /// <summary>
        /// Blob type codes for CryptExportKey. LoadPublicKeyFromKey exports with the first and
        /// LoadPrivateKeyFromKey with the second; each result is then reparsed by ParseMSKeyBlob.
        /// </summary>
        private const uint PUBLICKEYBLOB = 6;
        private const uint PRIVATEKEYBLOB = 7;
        /// <summary>
        /// Declared as bytes because AcquireKeyObject writes them straight into the first two
        /// header bytes of the plaintext key blob it builds.
        /// </summary>
        private const byte PLAINTEXTKEYBLOB = 8;
        private const byte CUR_BLOB_VERSION = 2;
        /// <summary>
        /// Key parameter id used in the protected-export path to retarget the derived wrapping key
        /// to EXPORT_KEY_ALG_ID before the private key is exported under it.
        /// </summary>
        private const uint KP_ALGID = 7;
        /// <summary>
        /// Certificate property id read by the Acquire*Context methods to get the container name,
        /// provider name, type, flags and key spec for the certificate's private key.
        /// </summary>
        private const uint CERT_KEY_PROV_INFO_PROP_ID = 2;
        /// <summary>
        /// Provider type compared in SubstituteRSAProviderIfNeeded; only providers of this type
        /// take part in the base-to-enhanced swap for long RSA keys.
        /// </summary>
        private const int PROV_RSA_FULL = 1;
        /// <summary>
        /// AcquireCertificateContextAES and AcquireKeyContextAES always open contexts of this type,
        /// whatever type the certificate property reports.
        /// </summary>
        private const uint PROV_RSA_AES = 24;
        /// <summary>
        /// Import flags that ImportRSAPrivateKey ORs into the CryptImportKey flags when its
        /// Exportable and Prot arguments are set.
        /// </summary>
        private const uint CRYPT_EXPORTABLE = 1;
        private const uint CRYPT_USER_PROTECTED = 2;
        /// <summary>
        /// CreatePrivateKeyContainer always passes the new-keyset flag, and
        /// DestroyPrivateKeyContainer passes the delete flag. Either one may be combined with the
        /// machine-keyset flag when the provider options ask for the local machine account.
        /// </summary>
        private const uint CRYPT_NEWKEYSET = 8;
        private const uint CRYPT_DELETEKEYSET = 16;
        private const uint CRYPT_MACHINE_KEYSET = 32;
        /// <summary>
        /// Added only for in-memory containers; CreatePrivateKeyContainer then also blanks the
        /// container name, because this mode opens no named keyset.
        /// </summary>
        private const uint CRYPT_VERIFYCONTEXT = 0xF0000000;
        /// <summary>
        /// Provider parameter ids that SetProvPIN uses to hand the key-exchange and signature PINs
        /// to a provider context.
        /// </summary>
        private const uint PP_KEYEXCHANGE_PIN = 32;
        private const uint PP_SIGNATURE_PIN = 33;
        /// <summary>
        /// Native cipher mode values written through KP_MODE; SBBModeToWin32Mode maps the library's
        /// MODE_* numbers onto these.
        /// </summary>
        private const uint CRYPT_MODE_CBC = 1;
        private const uint CRYPT_MODE_ECB = 2;
        private const uint CRYPT_MODE_CFB = 4;
        /// <summary>
        /// Provider names matched against TElWin32ProviderInfo.FProviderName in
        /// SubstituteRSAProviderIfNeeded; a provider with the first name is replaced by one with
        /// the second name for long RSA keys.
        /// </summary>
        private const string MS_DEF_PROV = "Microsoft Base Cryptographic Provider v1.0";
        private const string MS_ENH_PROV = "Microsoft Enhanced Cryptographic Provider v1.0";
        /// <summary>
        /// Used only when FAlgorithm is ALG_PROTECTED_EXPORT: the first selects the hash for
        /// CryptCreateHash, the second is the algorithm id written onto the derived export key.
        /// </summary>
        private const uint EXPORT_HASH_ALG_ID = 32798;
        private const uint EXPORT_KEY_ALG_ID = 26143;
        /// <summary>
        /// Magic dwords that SaveCNGPublicKeyBlob writes little-endian at offset 0 of its blob,
        /// chosen by the curve in FECDomainParameters.Curve.
        /// </summary>
        private const uint MAGIC_ECDSA_PUBLIC_P256 = 0x31534345;
        private const uint MAGIC_ECDSA_PUBLIC_P384 = 0x33534345;
        private const uint MAGIC_ECDSA_PUBLIC_P521 = 0x35534345;

        /// <summary>
        /// Library algorithm ids compared with FAlgorithm. ALG_UNKNOWN is the value Reset leaves
        /// behind, so Generate saves and restores the algorithm around its own Reset call.
        /// </summary>
        private const int ALG_UNKNOWN = 32767;
        private const int ALG_ASYMMETRIC_RSA = 29697;
        private const int ALG_ASYMMETRIC_DSA = 29698;
        private const int ALG_PROTECTED_EXPORT = 29700;
        private const int ALG_ASYMMETRIC_GOST_2001 = 29706;
        /// <summary>
        /// ASN.1 tag number checked in RefreshPublicKeyValues: a DSA public blob is accepted only
        /// as one INTEGER whose content becomes FDSAY.
        /// </summary>
        private const int ASN1_INTEGER = 2;
        /// <summary>
        /// Curve ids compared with FECDomainParameters.Curve. Clone copies explicit domain
        /// parameters only for the custom curve without an OID, and SaveCNGPublicKeyBlob supports
        /// only the three NIST curves.
        /// </summary>
        private const int EC_CURVE_CUSTOM = 25088;
        private const int EC_CURVE_NIST_P256 = 25101;
        private const int EC_CURVE_NIST_P384 = 25102;
        private const int EC_CURVE_NIST_P521 = 25103;
        /// <summary>
        /// Field and field-type ids that SetKeyProp stores when it receives the matching OIDs, and
        /// that Clone checks to decide whether to copy the prime P or the binary-field M, K1, K2
        /// and K3 values.
        /// </summary>
        private const int EC_FIELD_CUSTOM = 24832;
        private const int EC_FIELD_TYPE_FP = 24577;
        private const int EC_FIELD_TYPE_F2M = 24578;

        /// <summary>
        /// Library mode numbers handled by SBBModeToWin32Mode. AcquireKeyObject treats MODE_ECB and
        /// MODE_BLOCK as modes that take no IV.
        /// </summary>
        private const int MODE_DEFAULT = 0;
        private const int MODE_BLOCK = 1;
        private const int MODE_CBC = 2;
        private const int MODE_CFB8 = 3;
        private const int MODE_ECB = 5;

        /// <summary>
        /// Certificate context pointer set through SB_KEYPROP_WIN32_CERTCONTEXT. This object owns
        /// it: Reset frees it with CertFreeCertificateContext, and Clone gives the copy its own
        /// duplicate.
        /// </summary>
        protected internal nint FCertContext;

        /// <summary>
        /// Private key material. It holds either the raw buffer given to ImportSecret or the parsed
        /// output of a CryptoAPI export. While non-empty, GetIsExportable returns true without
        /// asking Windows.
        /// </summary>
        protected internal byte[] FPrivateKeyBlob;
        /// <summary>
        /// Public key material given to ImportPublic or exported by LoadPublicKeyFromKey;
        /// RefreshPublicKeyValues decodes it into the RSA or DSA fields.
        /// </summary>
        protected internal byte[] FPublicKeyBlob;
        /// <summary>
        /// Passed as the raw-format flag to SBRSA DecodePublicKey when RefreshPublicKeyValues
        /// decodes FPublicKeyBlob.
        /// </summary>
        protected internal bool FRawPublicKey;

        /// <summary>
        /// RSA modulus and public exponent, kept after every RSA import and compared field by field
        /// in Equals.
        /// </summary>
        protected internal byte[] FRSAM;
        protected internal byte[] FRSAE;

        /// <summary>
        /// DSA domain parameters and public value. UpdateDSAPublicKey imports a key only once all
        /// four are non-empty.
        /// </summary>
        protected internal byte[] FDSAP;
        protected internal byte[] FDSAQ;
        protected internal byte[] FDSAG;
        protected internal byte[] FDSAY;

        /// <summary>
        /// Library algorithm id. It selects the import, export, generate and compare paths, and
        /// Reset sets it to ALG_UNKNOWN.
        /// </summary>
        protected internal int FAlgorithm;

        /// <summary>
        /// CryptoAPI key handle. Each path that replaces it destroys the old handle first, and
        /// Reset destroys it before releasing the provider it belongs to.
        /// </summary>
        protected internal nint FHandle;
        /// <summary>
        /// Current provider context. It is released only when FReleaseProv is true. When
        /// FCNGKeyHandle is also set it is a CNG storage provider, freed through the handle manager
        /// instead of CryptReleaseContext.
        /// </summary>
        protected internal nint FProv;

        /// <summary>
        /// CNG key handle, set through SB_KEYPROP_WIN32_CNG_KEY_HANDLE. Its presence makes IsCNGKey
        /// true and changes how GetIsSecret and GetIsPublic answer.
        /// </summary>
        protected internal nint FCNGKeyHandle;

        /// <summary>
        /// Cached certificate contexts, used only when IsContextCachingEnabled is true. Each holds
        /// its own reference, which Reset and DestroyPrivateKeyContainer drop. Callers get an extra
        /// reference per use, so their own releases leave the cache intact.
        /// </summary>
        protected internal nint FCachedProv;
        protected internal nint FCachedAESProv;
        /// <summary>
        /// Key spec recorded when FCachedProv was filled, so a cache hit can return it without
        /// reading the certificate property again.
        /// </summary>
        protected internal uint FCachedKeySpec;
        protected internal nint FCachedCNGKeyHandle;

        /// <summary>
        /// Symmetric key value, filled by SetValue, ImportSecret or Generate. AcquireKeyObject
        /// turns it into FHandle.
        /// </summary>
        protected internal byte[] FValue;
        /// <summary>
        /// IV for symmetric modes; SetIV also pushes it into a live FHandle, and AcquireKeyObject
        /// applies it when the mode uses one.
        /// </summary>
        protected internal byte[] FIV;
        /// <summary>
        /// Label bytes and salt size held as key properties. Reset sets the salt size to 20, and
        /// Clone copies both.
        /// </summary>
        protected internal byte[] FStrLabel;
        protected internal int FSaltSize;

        // operation context
        protected internal bool FReleaseProv;
        /// <summary>
        /// Type, name and container name of the container made by CreatePrivateKeyContainer.
        /// DestroyPrivateKeyContainer needs all three to reopen that container for deletion.
        /// </summary>
        protected internal int FProvType;
        protected internal string FProvName;
        protected internal string FContName;
        /// <summary>
        /// Provider and container names set through SetKeyProp. When non-empty they override the
        /// names from the certificate property or the chosen provider info.
        /// </summary>
        protected internal string FUserProvName;
        protected internal string FUserContName;

        /// <summary>
        /// PIN bytes set through SetKeyProp. SetProvPINs applies each non-empty one to every
        /// provider context this object acquires.
        /// </summary>
        protected internal byte[] FKeyExchangePIN;
        protected internal byte[] FSignaturePIN;

        /// <summary>
        /// Tells GetIsSecret whether a key held in this object's own container has a private part.
        /// Only ImportSecret sets this flag. Public imports and UpdateDSAPublicKey clear it.
        /// </summary>
        protected internal bool FImportedPrivateKey;

        protected internal bool FGeneratedPrivateKey;

        /// <summary>
        /// True when the current container was created here, so Reset and each re-import delete it
        /// through DestroyPrivateKeyContainer. Clone sets it false on copies so only the original
        /// deletes the container.
        /// </summary>
        protected internal bool FReleaseContainer;

        /// <summary>
        /// Set by Persistentiate. While true, DestroyPrivateKeyContainer forgets the container's
        /// names without deleting the keyset.
        /// </summary>
        protected internal bool FDoPersistentiate;

        /// <summary>
        /// Key spec written by context acquisition and read right after by
        /// ObtainCertificateContext. The Pub variant records its own spec separately so it does not
        /// overwrite the private-key spec.
        /// </summary>
        protected internal uint FLastKeySpec;
        protected internal uint FLastPubKeySpec;

        /// <summary>
        /// Guards SecurityCriticalDispose so that Dispose and the finalizer release handles only
        /// once.
        /// </summary>
        protected internal bool FSecCriticalDisposed;

        /// <summary>
        /// Curve description and EC key parts. FECPublicKey and FECSecretKey are recomputed by
        /// SetKeyProp whenever Q, QX, QY or D changes.
        /// </summary>
        protected internal TElECDomainParameters FECDomainParameters;
        protected internal bool FECPublicKey;
        protected internal bool FECSecretKey;
        protected internal byte[] FECQX;
        protected internal byte[] FECQY;
        protected internal byte[] FECQ;
        protected internal byte[] FECD;
        /// <summary>
        /// Point encoding flags, either set directly or derived from the first byte of an
        /// SB_KEYPROP_EC_Q value.
        /// </summary>
        protected internal bool FECCompressPoints;
        protected internal bool FECHybridPoints;
        protected internal bool FECStrictKeyValidation;

        /// <summary>
        /// Hash algorithm resolved from an OID given through SB_KEYPROP_HASH_ALGORITHM.
        /// </summary>
        protected internal int FHashAlgorithm;

        /// <summary>
        /// GOST parameter-set OIDs stored from SetKeyProp and cleared in Reset. The main set is
        /// also written into FECDomainParameters.CurveOID.
        /// </summary>
        protected internal byte[] FGOSTParamSet;

        protected internal byte[] FGOSTDigestParamSet;

        protected internal byte[] FGOSTEncryptionParamSet;

        /// <summary>
        /// Returns false at once when no certificate context is attached. With CheckPresenseOnly
        /// set, it only asks whether the private key could be exported; otherwise it fills
        /// FPrivateKeyBlob.
        /// </summary>
        protected internal bool LoadPrivateKeyFromWin32(bool CheckPresenseOnly = false)
        {
            bool Result;
            nint CertStore = 0;
            nint Context;

            Result = false;
            // Only the returned context is used below; the store handle comes from the same
            // CERT_CONTEXT read.
            Context = GetContextAndStore(ref CertStore);
            if (Context == 0)
                return Result;

            Result = LoadPrivateKeyFromContext(Context, CheckPresenseOnly);
            return Result;
        }

        /// <summary>
        /// Returns FCertContext and, when it is non-zero, copies the native CERT_CONTEXT into a
        /// managed structure to read its store handle. With no context, CertStore keeps the
        /// caller's value.
        /// </summary>
        protected internal nint GetContextAndStore(ref nint CertStore)
        {
            nint Result;
            SBWinCrypt.CERT_CONTEXT Context;

            Result = FCertContext;

            if (Result != 0)
            {
                Context = new SBWinCrypt.CERT_CONTEXT();
                // PtrToStructure copies the native fields into the managed object, so hCertStore
                // can be read without further interop calls.
                Marshal.PtrToStructure(Result, Context);
                CertStore = Context.hCertStore;
            }
            return Result;
        }

        /// <summary>
        /// Opens the certificate's provider, possibly from the cache, and exports whichever user
        /// key it can get. The provider reference is dropped afterwards whatever happens. Returns
        /// false if the context cannot be obtained or neither key spec yields a key.
        /// </summary>
        protected internal bool LoadPrivateKeyFromContext(nint Context, bool CheckPresenseOnly = false)
        {
            bool Result;

            nint Prov;
            nint Key;
            nint CNGKeyHandle;

            uint KeySpec;
            uint Alg;

            Result = false;

            KeySpec = 0;
            Prov = 0;
            CNGKeyHandle = 0;
            Key = 0;

            // Presence checks are passed as false here so the cache may be used; CheckPresenseOnly
            // only changes how the export is done.
            if (ObtainCertificateContext(ref Prov, ref KeySpec, ref CNGKeyHandle, false, IsContextCachingEnabled()))
            {
                // Alg holds the other key spec as a fallback. For example, a certificate reporting
                // AT_SIGNATURE is retried with AT_KEYEXCHANGE if CryptGetUserKey fails.
                if (KeySpec == AT_SIGNATURE)
                    Alg = AT_KEYEXCHANGE;
                else
                    Alg = AT_SIGNATURE;

                try
                {
                    // The spec reported for the certificate is tried first; the fallback is
                    // reached only if this call fails.
                    if (Convert.ToBoolean(SBWinCrypt.__Global.CryptGetUserKey(Prov, KeySpec, ref Key)))
                    {
                        try
                        {
                            Result = LoadPrivateKeyFromKey(Prov, Key, CheckPresenseOnly);
                        }
                        finally
                        {
                            // The user key handle is destroyed even when the export throws,
                            // because it belongs to this call alone.
                            SBWinCrypt.__Global.CryptDestroyKey(Key);
                        }
                    }
                    else
                        if (Convert.ToBoolean(SBWinCrypt.__Global.CryptGetUserKey(Prov, Alg, ref Key)))
                    {
                        try
                        {
                            Result = LoadPrivateKeyFromKey(Prov, Key, CheckPresenseOnly);
                        }
                        finally
                        {
                            SBWinCrypt.__Global.CryptDestroyKey(Key);
                        }
                    }
                }
                finally
                {
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32",
                            "TEdHrp22ZjcjdnDcn", "LoadPrivateKeyFromContext", "Releasing context (9)");

                    // Releasing here balances the reference that ObtainCertificateContext added. A
                    // cached context therefore stays open and keeps its own reference.
                    if (Prov != 0)
                    {
                        if (CNGKeyHandle != 0)
                        {
                            // A CNG key handle equal to the cached one is shared with the cache,
                            // so it is freed only when it was obtained just for this call.
                            if (CNGKeyHandle != FCachedCNGKeyHandle)
                                SBWinCrypt.__Global.NCryptFreeObject(CNGKeyHandle);
                            // CNG storage providers are reference-counted by the handle manager
                            // rather than by CryptReleaseContext.
                            __Global.CNGCryptoProviderHandleManager().FreeCNGStorageProvider(Prov);
                        }
                        else
                            SBWinCrypt.__Global.CryptReleaseContext(Prov, 0);
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Exports Key as a private key blob, first asking for the size and then exporting into an
        /// unmanaged buffer. The blob is parsed by ParseMSKeyBlob and stored in FPrivateKeyBlob.
        /// Without protected export, HKey stays 0 and the blob is exported without a wrapping key.
        /// </summary>
        protected internal bool LoadPrivateKeyFromKey(nint Prov, nint Key, bool CheckPresenseOnly = false)
        {
            bool Result;

            uint PublicKeyLen;

            nint KeyBuffer;
            nint HKey;
            nint HHash;

            byte[] TempBuf = null, ExportKeyBuffer = null;
            byte[] Password = null;
            byte[] R;

            int Bits, Alg;

            uint AlgID;

            GCHandle H;

            int Res;

            HHash = 0;

            Password = null;
            // Starts with an empty password so that the non-protected path carries no secret
            // bytes.
            SBUtils.__Global.SetLength(ref Password, 0);

            Result = true;

            PublicKeyLen = 0;

            HKey = 0;

            // For the protected-export algorithm the private key cannot be exported without a key.
            // A wrapping key is derived from a hash of a fixed string, and the export below is
            // encrypted under it.
            if (FAlgorithm == ALG_PROTECTED_EXPORT)
            {
                SBWinCrypt.__Global.CryptCreateHash(Prov, EXPORT_HASH_ALG_ID, 0, 0, ref HHash);

                // The fixed ASCII string is hashed as is, with no terminator, using the array
                // length as the data size.
                Password = SBUtils.__Global.BytesOfString("password");

                // The array is pinned so its address stays valid while the native hash call reads
                // from it.
                H = GCHandle.Alloc(Password, GCHandleType.Pinned);
                try
                {
                SBWinCrypt.__Global.CryptHashData(HHash, Marshal.UnsafeAddrOfPinnedArrayElement(Password, 0), (uint)(Password?.Length ?? 0), 0);
                }
                finally
                {
                     H.Free();
                }
                // The export key is derived from the password hash as an exportable GOST 28147
                // key (26142); its algorithm is then switched to the export algorithm.
                SBWinCrypt.__Global.CryptDeriveKey(Prov, 26142, HHash, 1, ref HKey);

                // The algorithm id is written little-endian into four bytes for CryptSetKeyParam.
                // For example, 26143 is 0x661F, giving the bytes 1F 66 00 00.
                AlgID = EXPORT_KEY_ALG_ID;
                SBUtils.__Global.SetLength(ref TempBuf, 4);
                TempBuf[0] = (byte)(AlgID & 0xff);
                TempBuf[1] = (byte)((AlgID >> 8) & 0xff);
                TempBuf[2] = (byte)((AlgID >> 16) & 0xff);
                TempBuf[3] = (byte)(AlgID >> 24);
                H = GCHandle.Alloc(TempBuf, GCHandleType.Pinned);
                try
                {
                SBWinCrypt.__Global.CryptSetKeyParam(HKey, KP_ALGID, Marshal.UnsafeAddrOfPinnedArrayElement(TempBuf, 0), 0);
                }
                finally
                {
                     H.Free();
                }
            }

            // First call with a null buffer only reports the blob size in PublicKeyLen. Failure
            // here means the key cannot be exported, so the method returns false.
            if (SBWinCrypt.__Global.CryptExportKey(Key, HKey, PRIVATEKEYBLOB, 0, IntPtr.Zero, ref PublicKeyLen) == 0)
            {
                Result = false;
                return Result;
            }

            // A presence check stops here. Any non-zero reported size counts as exportable, and no
            // key bytes are read.
            if (CheckPresenseOnly)
            {
                Result = PublicKeyLen != 0;
                return Result;
            }

            SBUtils.__Global.SetLength(ref ExportKeyBuffer, (int)PublicKeyLen);
            // An unmanaged buffer of the reported size receives the export; it is freed in the
            // finally block below.
            KeyBuffer = Marshal.AllocCoTaskMem((int)PublicKeyLen);
            try
            {

                // Second call performs the real export and may lower PublicKeyLen to the bytes
                // actually written.
                if (SBWinCrypt.__Global.CryptExportKey(Key, HKey, PRIVATEKEYBLOB, 0, KeyBuffer, ref PublicKeyLen) != 0)
                {
                    Bits = 0;
                    // The managed copy is resized to the final length so no stale bytes from the
                    // size estimate remain.
                    SBUtils.__Global.SetLength(ref ExportKeyBuffer, (int)PublicKeyLen);
                    Marshal.Copy(KeyBuffer, ExportKeyBuffer, 0, (int)PublicKeyLen);
                    R = null;
                    // The first parse has no output array and only reports the needed output size
                    // through Bits. The second parse, after R is sized, fills it.
                    SBMSKeyBlob.__Global.ParseMSKeyBlob(ExportKeyBuffer, ref R, ref Bits, out Alg);
                    SBUtils.__Global.SetLength(ref R, Bits);
                    try
                    {
                        Res = SBMSKeyBlob.__Global.ParseMSKeyBlob(ExportKeyBuffer, ref R, ref Bits, out Alg);
                        // A zero result means the parse succeeded; the parsed key is cloned so
                        // that FPrivateKeyBlob does not share R.
                        if (Res == 0)
                            FPrivateKeyBlob = SBUtils.__Global.CloneArray(R);
                        else
                            Result = false;
                    }
                    finally
                    {
                    }
                }
                else
                    Result = false;
            }
            finally
            {
                // The managed copy of the exported blob is shrunk to zero and the unmanaged buffer
                // is freed on every path.
                SBUtils.__Global.SetLength(ref ExportKeyBuffer, 0);
                Marshal.FreeCoTaskMem(KeyBuffer);
            }
            return Result;
        }

        /// <summary>
        /// Same two-call export and two-pass parse as LoadPrivateKeyFromKey, but for PUBLICKEYBLOB
        /// with no wrapping key. The result goes to FPublicKeyBlob, and false is returned if export
        /// or parsing fails.
        /// </summary>
        protected internal bool LoadPublicKeyFromKey(nint Prov, nint Key)
        {
            bool Result;

            uint PublicKeyLen;

            nint KeyBuffer;

            byte[] TempBuf, ExportKeyBuffer = null;

            int Bits, Alg;

            int Res;

            Result = true;

            PublicKeyLen = 0;

            // The size query fails for a handle that has no exportable public part, which ends the
            // method with false.
            if (SBWinCrypt.__Global.CryptExportKey(Key, 0, PUBLICKEYBLOB, 0, IntPtr.Zero, ref PublicKeyLen) == 0)
            {
                Result = false;
                return Result;
            }

            SBUtils.__Global.SetLength(ref ExportKeyBuffer, (int)PublicKeyLen);
            KeyBuffer = Marshal.AllocCoTaskMem((int)PublicKeyLen);
            try
            {

                if (SBWinCrypt.__Global.CryptExportKey(Key, 0, PUBLICKEYBLOB, 0, KeyBuffer, ref PublicKeyLen) != 0)
                {
                    Bits = 0;
                    SBUtils.__Global.SetLength(ref ExportKeyBuffer, (int)PublicKeyLen);
                    Marshal.Copy(KeyBuffer, ExportKeyBuffer, 0, (int)PublicKeyLen);
                    TempBuf = null;
                    // First pass only reports the output length in Bits; TempBuf is sized before
                    // the second pass fills it.
                    SBMSKeyBlob.__Global.ParseMSKeyBlob(ExportKeyBuffer, ref TempBuf, ref Bits, out Alg);
                    SBUtils.__Global.SetLength(ref TempBuf, Bits);
                    try
                    {
                        Res = SBMSKeyBlob.__Global.ParseMSKeyBlob(ExportKeyBuffer, ref TempBuf, ref Bits, out Alg);
                        // Only a zero parse result replaces FPublicKeyBlob; on failure the
                        // previous blob is left untouched.
                        if (Res == 0)
                            FPublicKeyBlob = SBUtils.__Global.CloneArray(TempBuf);
                        else
                            Result = false;
                    }
                    finally
                    {
                    }
                }
                else
                    Result = false;
            }
            finally
            {
                SBUtils.__Global.SetLength(ref ExportKeyBuffer, 0);
                Marshal.FreeCoTaskMem(KeyBuffer);
            }
            return Result;
        }

        /// <summary>
        /// Opens an AES-capable context on the container named by the certificate's key-provider
        /// property, or by FUserContName when that is set. It returns false without a certificate
        /// context or when the property cannot be read.
        /// </summary>
        protected internal bool AcquireCertificateContextAES(ref nint Prov)
        {
            bool Result;

            nint KeyPropBuf;
            SBWinCrypt._CRYPT_KEY_PROV_INFO ProvInfo;
            string ProvName, ContName;
            uint BufLen;
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32",
                            "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextAES", "Start");


            Result = false;

            // Without a certificate context there is no key-provider property to read, so no
            // context is opened.
            if (FCertContext == 0)
                return Result;

            // Standard two-call property read: the first call with a null buffer yields the size,
            // the second fills an unmanaged buffer.
            BufLen = 0;
            SBWinCrypt.__Global.CertGetCertificateContextProperty(FCertContext, CERT_KEY_PROV_INFO_PROP_ID, IntPtr.Zero, ref BufLen);
            KeyPropBuf = Marshal.AllocCoTaskMem((int)BufLen);
            try
            {

                // The property is copied into a managed _CRYPT_KEY_PROV_INFO whose string fields
                // still point into KeyPropBuf, so names are read before the buffer is freed.
                if (SBWinCrypt.__Global.CertGetCertificateContextProperty(FCertContext, CERT_KEY_PROV_INFO_PROP_ID, KeyPropBuf, ref BufLen) != 0)
                {
                    ProvInfo = new SBWinCrypt._CRYPT_KEY_PROV_INFO();
                    Marshal.PtrToStructure(KeyPropBuf, ProvInfo);
                    // A container name set through SB_KEYPROP_WIN32_CONTAINERNAME takes precedence
                    // over the one stored with the certificate.
                    if ((FUserContName?.Length ?? 0) == 0)
                        ContName = Marshal.PtrToStringUni(ProvInfo.pwszContainerName);
                    else
                        ContName = FUserContName;
                    if ((FUserProvName?.Length ?? 0) == 0)
                        ProvName = Marshal.PtrToStringUni(ProvInfo.pwszProvName);
                    else
                        ProvName = FUserProvName;

                    try
                    {
                        // A null provider name makes CryptAcquireContext use the default provider
                        // for PROV_RSA_AES. The certificate's flags are passed through, so for
                        // example a machine-keyset certificate stays in the machine store.
                        Result = SBWinCrypt.__Global.CryptAcquireContext(ref Prov, ContName, null, PROV_RSA_AES, ProvInfo.dwFlags) != 0;
                    }
                    finally
                    {

                    }
                    // The key spec is recorded even when acquisition fails; callers read it only
                    // after a true result.
                    FLastKeySpec = ProvInfo.dwKeySpec;
                    // PINs are applied only to a context that opened, so that later key use does
                    // not prompt.
                    if (Result)
                        SetProvPINs(Prov);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(KeyPropBuf);
            }
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                    if (Result)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextAES", "Result=true");
                    else
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextAES", "Result=false");

            return Result;
        }

        /// <summary>
        /// Opens this object's own container FContName with the AES provider type and no flags. The
        /// key spec is always recorded as AT_SIGNATURE, and PINs are applied on success.
        /// </summary>
        protected internal bool AcquireKeyContextAES(ref nint Prov)
        {
            bool Result;
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32",
                            "TEdHrp22ZjcjdnDcn", "AcquireKeyContextAES", "Start");

            // Unlike the certificate variant, no machine-keyset or other flags are passed, so the
            // container is looked up in the user store.
            Result = SBWinCrypt.__Global.CryptAcquireContext(ref Prov, FContName, null, PROV_RSA_AES, 0) != 0;
            FLastKeySpec = AT_SIGNATURE;
            if (Result)
                SetProvPINs(Prov);
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                    if (Result)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireKeyContextAES", "Result=true");
                    else
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireKeyContextAES", "Result=false");

            return Result;
        }

        /// <summary>
        /// Like AcquireCertificateContextAES, but it uses the provider name and type from the
        /// property (or user overrides) with no flags. It records the spec in FLastPubKeySpec so
        /// the private-key spec in FLastKeySpec is not touched.
        /// </summary>
        protected internal bool AcquireCertificateContextPub(ref nint Prov)
        {
            bool Result;

            nint KeyPropBuf;
            SBWinCrypt._CRYPT_KEY_PROV_INFO ProvInfo;
            string ProvName, ContName;
            uint BufLen;
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32",
                            "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextPub", "Start");


            Result = false;

            if (FCertContext == 0)
                return Result;

            BufLen = 0;
            SBWinCrypt.__Global.CertGetCertificateContextProperty(FCertContext, CERT_KEY_PROV_INFO_PROP_ID, IntPtr.Zero, ref BufLen);
            KeyPropBuf = Marshal.AllocCoTaskMem((int)BufLen);
            try
            {

                if (SBWinCrypt.__Global.CertGetCertificateContextProperty(FCertContext, CERT_KEY_PROV_INFO_PROP_ID, KeyPropBuf, ref BufLen) != 0)
                {
                    ProvInfo = new SBWinCrypt._CRYPT_KEY_PROV_INFO();
                    Marshal.PtrToStructure(KeyPropBuf, ProvInfo);
                    if ((FUserContName?.Length ?? 0) == 0)
                        ContName = Marshal.PtrToStringUni(ProvInfo.pwszContainerName);
                    else
                        ContName = FUserContName;
                    if ((FUserProvName?.Length ?? 0) == 0)
                        ProvName = Marshal.PtrToStringUni(ProvInfo.pwszProvName);
                    else
                        ProvName = FUserProvName;

                    try
                    {
                        // Passing 0 flags drops any machine-keyset flag stored with the
                        // certificate, unlike the AES variant.
                        Result = SBWinCrypt.__Global.CryptAcquireContext(ref Prov, ContName, ProvName, ProvInfo.dwProvType, 0) != 0;
                    }
                    finally
                    {

                    }
                    // Stored separately from FLastKeySpec so that public-key and private-key
                    // lookups on the same object do not overwrite each other's spec.
                    FLastPubKeySpec = ProvInfo.dwKeySpec;
                    if (Result)
                        SetProvPINs(Prov);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(KeyPropBuf);
            }
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                    if (Result)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextPub", "Result=true");
                    else
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextPub", "Result=false");

            return Result;
        }

        /// <summary>
        /// Returns a provider context for the certificate key, either freshly acquired or taken
        /// from the cache. A cached context gets one extra reference per call, so callers always
        /// release what they receive, as LoadPrivateKeyFromContext does.
        /// </summary>
        protected internal bool ObtainCertificateContext(ref nint Prov, ref uint KeySpec, ref nint CNGKeyHandle,
            bool CheckPresenseOnly, bool UseCache)
        {
            bool Result;

            // Cleared first so callers can tell a CryptoAPI result (0) from a CNG one even on a
            // cache hit.
            CNGKeyHandle = 0;
            // Presence checks and disabled caching always acquire anew and never touch the cache
            // fields.
            if (CheckPresenseOnly || (!UseCache))
            {
                Result = AcquireCertificateContext(ref Prov, ref CNGKeyHandle, CheckPresenseOnly);
                if (Result)
                    KeySpec = FLastKeySpec;
            }
            else
            {
                // Cache hit: the same native handle is handed out again together with the stored
                // key spec.
                if (FCachedProv != 0)
                {
                    Prov = FCachedProv;
                    KeySpec = FCachedKeySpec;

                    // The extra reference is taken so that the caller's later release leaves the
                    // cache's own reference in place.
                    if (!CachedIsCNGKey())
                        SBWinCrypt.__Global.CryptContextAddRef(Prov, 0, 0);
                    else
                    {
                        // The cached CNG key handle is shared, not duplicated. Callers therefore
                        // compare against FCachedCNGKeyHandle before freeing it.
                        CNGKeyHandle = FCachedCNGKeyHandle;
                        __Global.CNGCryptoProviderHandleManager().CNGStorageProviderAddRef(Prov);
                    }
                    Result = true;
                }
                else
                {
                    // Cache miss: acquire once, then keep the handle both for the caller and for
                    // the cache.
                    Result = AcquireCertificateContext(ref Prov, ref CNGKeyHandle, CheckPresenseOnly);
                    if (Result && (Prov != 0))
                    {
                        KeySpec = FLastKeySpec;
                        // Both cache fields are set before CachedIsCNGKey is called, because that
                        // check reads them.
                        FCachedProv = Prov;
                        FCachedCNGKeyHandle = CNGKeyHandle;

                        // This reference belongs to the cache; the one from acquisition belongs to
                        // the caller. After one call the handle therefore carries two references.
                        if (!CachedIsCNGKey())
                            SBWinCrypt.__Global.CryptContextAddRef(Prov, 0, 0);
                        else
                            __Global.CNGCryptoProviderHandleManager().CNGStorageProviderAddRef(Prov);

                        // Taken from FLastKeySpec, which AcquireCertificateContext has just
                        // written for this context.
                        FCachedKeySpec = FLastKeySpec;
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Decodes FPublicKeyBlob into FRSAM and FRSAE, or into FDSAY, depending on the algorithm.
        /// On any decode failure it clears those fields. Nothing happens when the blob is empty or
        /// the algorithm is neither RSA nor DSA.
        /// </summary>
        protected internal void RefreshPublicKeyValues()
        {
            int IntLen, ExplicitLen;
            byte[] TempBuf = null;
            byte[] IntBuf = null;

            TElASN1ConstrainedTag Seq;

            if ((FPublicKeyBlob?.Length ?? 0) > 0)
            {
                // Reads the Algorithm property rather than the field.
                if (Algorithm == ALG_ASYMMETRIC_RSA)
                {
                    IntLen = 0;
                    ExplicitLen = 0;
                    // First pass only learns the modulus and exponent lengths; IntBuf is passed
                    // for both outputs because nothing is written yet.
                    SBRSA.__Global.DecodePublicKey(FPublicKeyBlob, ref IntBuf, ref IntLen, ref IntBuf, ref ExplicitLen, ref TempBuf, FRawPublicKey);
                    // A zero or negative length means the blob did not decode, so stale RSA values
                    // are cleared instead of kept.
                    if ((IntLen <= 0) || (ExplicitLen <= 0))
                    {
                        SBUtils.__Global.SetLength(ref FRSAM, 0);
                        SBUtils.__Global.SetLength(ref FRSAE, 0);
                        return;
                    }
                    SBUtils.__Global.SetLength(ref FRSAM, IntLen);
                    SBUtils.__Global.SetLength(ref FRSAE, ExplicitLen);
                    // Second pass fills the sized arrays. The lengths are then applied again in
                    // case the decoder reports fewer bytes than the first pass.
                    if (SBRSA.__Global.DecodePublicKey(FPublicKeyBlob, ref FRSAM, ref IntLen, ref FRSAE, ref ExplicitLen, ref TempBuf, FRawPublicKey))
                    {
                        SBUtils.__Global.SetLength(ref FRSAM, IntLen);
                        SBUtils.__Global.SetLength(ref FRSAE, ExplicitLen);
                        TrimParams();
                    }
                    else
                    {
                        SBUtils.__Global.SetLength(ref FRSAM, 0);
                        SBUtils.__Global.SetLength(ref FRSAE, 0);
                    }
                }
                else if (Algorithm == ALG_ASYMMETRIC_DSA)
                {
                    // The DSA public blob is expected to be one ASN.1 element; the tag object is
                    // freed in the finally block even when loading throws.
                    Seq = TElASN1ConstrainedTag.CreateInstance();
                    try
                    {
                        var Loaded = false;
                        // Accepts only a single top-level INTEGER; any other shape leaves Loaded
                        // false and empties FDSAY.
                        if ((Seq.LoadFromBuffer(FPublicKeyBlob, 0, FPublicKeyBlob?.Length ?? 0)) &&
                            (Seq.Count == 1) && (Seq.GetField(0).CheckType(ASN1_INTEGER, false)))
                        {
                            // The INTEGER content bytes become the DSA public value. P, Q and G
                            // are not taken from this blob.
                            FDSAY = ((TElASN1SimpleTag)Seq.GetField(0)).Content;
                            Loaded = true;
                        }


                        if (!Loaded)
                            SBUtils.__Global.SetLength(ref FDSAY, 0);
                    }
                    finally
                    {
                        // FreeAndNil takes an object reference, so the tag is passed through a
                        // local and the typed variable is reassigned afterwards.
                        object SeqObj = Seq;
                        SBUtils.__Global.FreeAndNil(ref SeqObj);
                        Seq = (TElASN1ConstrainedTag)SeqObj;
                    }
                }
            }
        }

        /// <summary>
        /// Normalises every RSA and DSA field through TrimParam. It runs after an RSA decode so the
        /// stored values match what SetKeyProp stores for the DSA fields, which are trimmed the
        /// same way.
        /// </summary>
        protected internal void TrimParams()
        {
            FRSAM = __Global.TrimParam(FRSAM);
            FRSAE = __Global.TrimParam(FRSAE);
            FDSAP = __Global.TrimParam(FDSAP);
            FDSAQ = __Global.TrimParam(FDSAQ);
            FDSAG = __Global.TrimParam(FDSAG);
            FDSAY = __Global.TrimParam(FDSAY);
        }

        /// <summary>
        /// Builds a native key handle from FValue for symmetric algorithms, replacing any previous
        /// FHandle, and sets its IV and cipher mode. Asymmetric algorithms are ignored. Prov stays
        /// owned by the caller because FReleaseProv is cleared.
        /// </summary>
        protected internal void AcquireKeyObject(TElWin32AlgorithmInfo AlgInfo, int Mode, nint Prov)
        {
            byte[] BlobBuf = null;
            nint HKey;
            int BlobLen;
            uint KeyAlg;
            GCHandle LocHandle;
            int Result;
            byte[] ModeBuf = null;
            // Only symmetric algorithms take this path; for other algorithms the method returns
            // without touching FHandle.
            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(AlgInfo.FAlgorithm))
            {
                // The old handle is destroyed and the field zeroed before the import, so a failed
                // import never leaves a destroyed handle in FHandle.
                if (FHandle != 0)
                    SBWinCrypt.__Global.CryptDestroyKey(FHandle);

                FHandle = 0;

                // A plaintext key blob is a 12-byte header followed by the key bytes. For example,
                // a 16-byte AES key gives a 28-byte blob.
                BlobLen = FValue?.Length ?? 0;
                SBUtils.__Global.SetLength(ref BlobBuf, 12 + BlobLen);
                BlobBuf[0] = PLAINTEXTKEYBLOB;
                BlobBuf[1] = CUR_BLOB_VERSION;
                BlobBuf[2] = 0;
                BlobBuf[3] = 0;
                // Bytes 4 to 7 hold the native algorithm id from AlgInfo, least significant byte
                // first.
                BlobBuf[4] = (byte)(AlgInfo.FWin32Algorithm & 0xff);
                BlobBuf[5] = (byte)((AlgInfo.FWin32Algorithm >> 8) & 0xff);
                BlobBuf[6] = (byte)((AlgInfo.FWin32Algorithm >> 16) & 0xff);
                BlobBuf[7] = (byte)((AlgInfo.FWin32Algorithm >> 24) & 0xff);
                // Bytes 8 to 11 hold the key length little-endian; for 16 key bytes they are 10 00
                // 00 00.
                BlobBuf[8] = (byte)(BlobLen & 0xff);
                BlobBuf[9] = (byte)((BlobLen >> 8) & 0xff);
                BlobBuf[10] = (byte)((BlobLen >> 16) & 0xff);
                BlobBuf[11] = (byte)((BlobLen >> 24) & 0xff);
                SBUtils.__Global.SBMove(FValue, 0, BlobBuf, 12, BlobLen);
                HKey = 0;
                // The blob is pinned because CryptImportKey reads it through a raw address.
                LocHandle = GCHandle.Alloc(BlobBuf, GCHandleType.Pinned);
                try
                {
                // Import failure throws with the Win32 error code from GetLastWin32Error, which
                // has to be read right after the failing call.
                if (SBWinCrypt.__Global.CryptImportKey(Prov, Marshal.UnsafeAddrOfPinnedArrayElement(BlobBuf, 0), (uint)(BlobBuf?.Length ?? 0), 0, 0, ref HKey) == 0)
                {
                    Result = Marshal.GetLastWin32Error();
                    throw new EElWin32CryptoProviderError(88265, Result, "Win32 error: {0}", Result);
                }
                }
                finally
                {
                     LocHandle.Free();
                }

                // The IV and the mapped mode are applied only for modes that use an IV and only
                // when an IV is present. For example, MODE_CBC without an IV takes the else branch
                // and is set to ECB.
                if ((Mode != MODE_ECB) && (Mode != MODE_BLOCK) && ((FIV?.Length ?? 0) > 0))
                {
                    LocHandle = GCHandle.Alloc(FIV, GCHandleType.Pinned);
                    try
                    {
                         // KP_IV comes from __Global; the IV is written from the pinned FIV array
                         // without a length argument.
                         SBWinCrypt.__Global.CryptSetKeyParam(HKey, __Global.KP_IV, Marshal.UnsafeAddrOfPinnedArrayElement(FIV, 0), 0);
                    }
                    finally
                    {
                        LocHandle.Free();
                    }

                    // For MODE_CFB8 the mapping gives CRYPT_MODE_CFB; the value is written as a
                    // little-endian dword for KP_MODE.
                    KeyAlg = SBBModeToWin32Mode(Mode);
                    SBUtils.__Global.SetLength(ref ModeBuf, 4);
                    ModeBuf[0] = (byte)(KeyAlg & 0xff);
                    ModeBuf[1] = (byte)((KeyAlg >> 8) & 0xff);
                    ModeBuf[2] = (byte)((KeyAlg >> 16) & 0xff);
                    ModeBuf[3] = (byte)((KeyAlg >> 24) & 0xff);
                    LocHandle = GCHandle.Alloc(ModeBuf, GCHandleType.Pinned);
                    try
                    {
                    SBWinCrypt.__Global.CryptSetKeyParam(HKey, __Global.KP_MODE, Marshal.UnsafeAddrOfPinnedArrayElement(ModeBuf, 0), 0);
                    }
                    finally
                    {
                        LocHandle.Free();
                    }
                }
                else
                {
                    // Block and ECB modes, and any mode without an IV, are always forced to native
                    // ECB.
                    KeyAlg = CRYPT_MODE_ECB;
                    SBUtils.__Global.SetLength(ref ModeBuf, 4);
                    ModeBuf[0] = (byte)(KeyAlg & 0xff);
                    ModeBuf[1] = (byte)((KeyAlg >> 8) & 0xff);
                    ModeBuf[2] = (byte)((KeyAlg >> 16) & 0xff);
                    ModeBuf[3] = (byte)((KeyAlg >> 24) & 0xff);
                    LocHandle = GCHandle.Alloc(ModeBuf, GCHandleType.Pinned);
                    try
                    {
                    SBWinCrypt.__Global.CryptSetKeyParam(HKey, __Global.KP_MODE, Marshal.UnsafeAddrOfPinnedArrayElement(ModeBuf, 0), 0);
                    }
                    finally
                    {
                        LocHandle.Free();
                    }
                }
                // The new handle becomes current. FReleaseProv false means Reset will destroy the
                // key but not release Prov.
                FHandle = HKey;
                FProv = Prov;
                FReleaseProv = false;
            }
        }

        /// <summary>
        /// Releases any owned context and opens a new keyset, named randomly when no name is given.
        /// It records what is needed to delete that keyset later and marks the container as owned
        /// and not persistent. Throws if the context cannot be acquired.
        /// </summary>
        protected internal void CreatePrivateKeyContainer(int ProvType, string ProvName, string ContainerName = "", bool InMemoryContainer = false)
        {
            byte[] ContBuf = null;
            string AcquireProvName;

            uint G;
            // Only an owned context is released; FProv is overwritten by the acquire call below.
            if ((FProv != 0) && (FReleaseProv))
            {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32",
                            "TEdHrp22ZjcjdnDcn", "CreatePrivateKeyContainer", "Releasing context (10)");

                SBWinCrypt.__Global.CryptReleaseContext(FProv, 0);
            }

            // A null or empty name gets "SBB" followed by 16 random bytes as text, so repeated
            // imports do not collide.
            if ((ContainerName == null) || (ContainerName.Length == 0))
            {
                SBUtils.__Global.SetLength(ref ContBuf, 16);
                SBRandom.__Global.SBRndGenerate(ContBuf, 0, ContBuf?.Length ?? 0);
                FContName = "SBB" + SBUtils.__Global.BinaryToString(ContBuf);
            }
            else
                FContName = ContainerName;
            // The new-keyset flag makes the acquisition fail rather than reuse a container that
            // already exists.
            G = CRYPT_NEWKEYSET;
            if (InMemoryContainer)
            {
                // In-memory containers use a verify context, which takes no container name, so
                // FContName is blanked. DestroyPrivateKeyContainer then skips deletion because the
                // name is empty.
                G |= CRYPT_VERIFYCONTEXT;
                FContName = "";
            }
            // Reads the provider options. The cast assumes FCryptoProvider carries
            // TElWin32CryptoProviderOptions.
            if ((FCryptoProvider.Options as TElWin32CryptoProviderOptions).FUseLocalMachineAccount)
                G |= CRYPT_MACHINE_KEYSET;
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32",
                            "TEdHrp22ZjcjdnDcn", "CreatePrivateKeyContainer",
                            "Acquiring context (4), provider=" + ProvName +
                            ", container=" + FContName);

            // An empty provider name is passed as null, which makes CryptAcquireContext pick the
            // default provider for ProvType.
            if ((ProvName == null) || (ProvName.Length == 0))
                AcquireProvName = null;
            else
                AcquireProvName = ProvName;

                // Failure throws with the requested type and name; FContName already holds the new
                // name at that point.
                if (SBWinCrypt.__Global.CryptAcquireContext(ref FProv, FContName, AcquireProvName, (uint)ProvType, G) == 0)
                throw new EElWin32CryptoProviderError(88266, "Failed to acquire provider context. Provider type: {0}, name: {1}.", ProvType, ProvName);

            // PINs must be set on the fresh context before keys are imported or used through it.
            SetProvPINs(FProv);

            FProvType = ProvType;
            FProvName = ProvName;

            // Ownership flags: the container will be deleted on Reset or on the next import unless
            // Persistentiate is called later.
            FReleaseContainer = true;
            FDoPersistentiate = false;
        }

        /// <summary>
        /// Releases the owned provider and any cached CryptoAPI contexts, then deletes the keyset
        /// named by FContName unless the key was persisted. In both cases it clears the names and
        /// ownership, so a second call does nothing to the keyset.
        /// </summary>
        protected internal void DestroyPrivateKeyContainer()
        {
            nint HProv;
            uint G;

            HProv = 0;

            // The key's own context is released first so that the keyset is no longer open here
            // when it is deleted.
            if ((FProv != 0) && (FReleaseProv))
            {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32",
                            "TEdHrp22ZjcjdnDcn", "DestroyPrivateKeyContainer", "Releasing context (11)");

                SBWinCrypt.__Global.CryptReleaseContext(FProv, 0);
                FProv = 0;
            }

            // Cached contexts refer to the same container, so they are dropped too and the key
            // spec cache is cleared with them.
            if (FCachedProv != 0)
            {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32",
                            "TEdHrp22ZjcjdnDcn", "DestroyPrivateKeyContainer", "Releasing context (12)");

                SBWinCrypt.__Global.CryptReleaseContext(FCachedProv, 0);
                FCachedProv = 0;
            }

            if (FCachedAESProv != 0)
            {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32",
                            "TEdHrp22ZjcjdnDcn", "DestroyPrivateKeyContainer", "Releasing context (13)");

                SBWinCrypt.__Global.CryptReleaseContext(FCachedAESProv, 0);
                FCachedAESProv = 0;
            }

            FCachedKeySpec = 0;

            // The machine-keyset flag must match the one used at creation, or deletion would look
            // in the wrong store.
            if ((FCryptoProvider.Options as TElWin32CryptoProviderOptions).UseLocalMachineAccount)
                G = CRYPT_MACHINE_KEYSET;
            else
                G = 0;

            // No name means nothing was created, or it was an in-memory container; there is then
            // nothing to delete.
            if ((FContName?.Length ?? 0) != 0)
            {
                // CRYPT_DELETEKEYSET removes the keyset itself; HProv receives no usable handle,
                // so nothing is released afterwards.
                if (!FDoPersistentiate)
                    SBWinCrypt.__Global.CryptAcquireContext(ref HProv, FContName, FProvName, (uint)FProvType, CRYPT_DELETEKEYSET | G);

                // The names are forgotten even for persisted keys, so this object will not touch
                // that container again.
                FContName = "";
                FProvName = "";
                FReleaseContainer = false;
            }
        }

        /// <summary>
        /// Rebuilds the native DSA public key each time a DSA parameter is set. It does nothing
        /// until P, Q, G and Y are all non-empty. Then it drops the old handle, context and owned
        /// container and imports a DSS public key blob into a new container.
        /// </summary>
        protected internal void UpdateDSAPublicKey()
        {
            byte[] BlobBuf = null;
            nint Key;
            TElWin32ProviderInfo ProviderInfo;
            bool Found;
                int I, BlobLen;
                uint Result;
                GCHandle LocHandle;
                int Win32Result;
                string ProviderName;

            Key = 0;
            try
            {
            // Any empty part, for example before Y has been set, leaves all native state as it
            // was.
            if (((FDSAP?.Length ?? 0) > 0) && ((FDSAQ?.Length ?? 0) > 0) && ((FDSAG?.Length ?? 0) > 0) &&
                ((FDSAY?.Length ?? 0) > 0))
            {
                if (FHandle != 0)
                {
                    SBWinCrypt.__Global.CryptDestroyKey(FHandle);
                    FHandle = 0;
                }

                // Only an owned context is released, but FProv is cleared either way because a new
                // container replaces it.
                if ((FProv != 0) && (FReleaseProv))
                {
                    SBWinCrypt.__Global.CryptReleaseContext(FProv, 0);
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32",
                            "TEdHrp22ZjcjdnDcn", "UpdateDSAPublicKey", "Releasing context (8)");

                }

                FProv = 0;

                // The previous owned container is deleted before a new one is created, so one
                // object never holds two.
                if (FReleaseContainer && ((FContName?.Length ?? 0) > 0))
                    DestroyPrivateKeyContainer();

                Found = false;
                ProviderInfo = null;
                // Takes the first provider in the list that supports DSA. In FIPS mode, providers
                // not flagged as FIPS-compliant are skipped.
                for (I = 0; I < (FCryptoProvider as TElWin32CryptoProvider).FProviderInfos.Count; I++)
                {
                    ProviderInfo = (FCryptoProvider as TElWin32CryptoProvider).FProviderInfos[I] as TElWin32ProviderInfo;
                    if (((FCryptoProvider.Options as TElWin32CryptoProviderOptions).FFIPSMode) &&
                        (!ProviderInfo.FFIPSCompliant))
                        continue;
                    if (ProviderInfo.IsAlgorithmSupported(ALG_ASYMMETRIC_DSA, 0, 0, (FCryptoProvider.Options as TElWin32CryptoProviderOptions).FFIPSMode))
                    {
                        Found = true;
                        break;
                    }
                }

                // No matching provider means the key cannot be held natively, so an error is
                // raised before any container is created.
                if (!Found)
                    throw new EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", ALG_ASYMMETRIC_DSA);

                // Two-pass blob writing: the first call with an empty buffer reports BlobLen, the
                // second writes into a buffer of that size.
                BlobLen = 0;
                SBUtils.__Global.SetLength(ref BlobBuf, 0);
                SBMSKeyBlob.__Global.WriteMSDSSPublicKeyBlob(FDSAP, FDSAQ, FDSAG, FDSAY,
                    ref BlobBuf, 0, ref BlobLen);

                // A false result from the second pass means the parameters could not be encoded,
                // for example a size the blob format rejects.
                SBUtils.__Global.SetLength(ref BlobBuf, BlobLen);
                if (!SBMSKeyBlob.__Global.WriteMSDSSPublicKeyBlob(FDSAP, FDSAQ, FDSAG, FDSAY,
                    ref BlobBuf, 0, ref BlobLen))
                    throw new EElWin32CryptoProviderError(88085, "Invalid key format");

                SBUtils.__Global.SetLength(ref BlobBuf, BlobLen);
                // A provider name set through SetKeyProp overrides the one from the provider list,
                // but the type still comes from the list.
                if ((FUserProvName?.Length ?? 0) > 0)
                    ProviderName = FUserProvName;
                else
                    ProviderName = ProviderInfo.FProviderName;
                // The container is made in memory when the options ask for public keys to be kept
                // in memory containers; otherwise it is a named, randomly called keyset.
                CreatePrivateKeyContainer(ProviderInfo.FProviderType, ProviderName, FUserContName, (FCryptoProvider.Options as TElWin32CryptoProviderOptions).FStorePublicKeysInMemoryContainers);
                LocHandle = GCHandle.Alloc(BlobBuf, GCHandleType.Pinned);
                try
                {
                Result = SBWinCrypt.__Global.CryptImportKey(FProv, Marshal.UnsafeAddrOfPinnedArrayElement(BlobBuf, 0), (uint)(BlobBuf?.Length ?? 0), 0, 0, ref Key);
                }
                finally
                {
                     LocHandle.Free();
                }
                // The error code is read right after CryptImportKey, before any other call can
                // overwrite it.
                if (Result == 0)
                {
                    Win32Result = Marshal.GetLastWin32Error();
                    throw new EElWin32CryptoProviderError(88265, Win32Result, "Win32 error: {0}", Win32Result);
                }

                // The imported key has no private part, so both private flags are cleared and
                // GetIsSecret reports false for it.
                FHandle = Key;
                FReleaseProv = true;
                FImportedPrivateKey = false;
                FGeneratedPrivateKey = false;
            }

            }
            finally
            {
                // The blob buffer is released even when provider selection or import throws.
                SBUtils.__Global.ReleaseArray(ref BlobBuf);
            }
        }

        /// <summary>
        /// Caching applies only when the owning provider is a TElWin32CryptoProvider whose options
        /// enable key-context caching; any other provider gives false.
        /// </summary>
        protected internal bool IsContextCachingEnabled()
        {
            bool Result;

            if (FCryptoProvider is TElWin32CryptoProvider)
                Result = ((FCryptoProvider as TElWin32CryptoProvider).Options as TElWin32CryptoProviderOptions).FCacheKeyContexts;
            else
                Result = false;

            return Result;
        }

        /// <summary>
        /// Returns Info, or the enhanced full-RSA provider from the provider list when the key is
        /// longer than 1024 bits, Info is the base full-RSA provider, and the options allow the
        /// enhanced provider. If no enhanced provider is listed, Info is kept.
        /// </summary>
        protected internal TElWin32ProviderInfo SubstituteRSAProviderIfNeeded(TElWin32ProviderInfo Info, int KeyBits)
        {
            TElWin32ProviderInfo Result;
            bool ToSubstitute;
            int i;
            TElWin32ProviderInfo Temp;

            Result = Info;

            // All three conditions are needed. For example, a 2048-bit key with UseEnhancedCSP and
            // AutoSelectEnhancedCSP on is swapped, while a 1024-bit key never is.
            if ((KeyBits > 1024) && (((FCryptoProvider.Options as TElWin32CryptoProviderOptions).FForceEnhancedCSPForLongKeys) ||
                ((FCryptoProvider.Options as TElWin32CryptoProviderOptions).FAutoSelectEnhancedCSP)) && ((FCryptoProvider.Options as TElWin32CryptoProviderOptions).FUseEnhancedCSP))
            {
                // Only the base provider of the full-RSA type is replaced; any other provider
                // choice is left alone.
                if ((Info.FProviderType == PROV_RSA_FULL) && (Info.FProviderName == MS_DEF_PROV))
                {
                    ToSubstitute = false;
                    if ((FCryptoProvider.Options as TElWin32CryptoProviderOptions).FAutoSelectEnhancedCSP)
                    {
                        ToSubstitute = true;
                    }
                    else
                    {
                        if ((FCryptoProvider.Options as TElWin32CryptoProviderOptions).FForceEnhancedCSPForLongKeys)
                            ToSubstitute = true;
                    }

                    if (ToSubstitute)
                    {
                        // The first listed provider with the enhanced name and full-RSA type wins.
                        for (i = 0; i < (FCryptoProvider as TElWin32CryptoProvider).FProviderInfos.Count; i++)
                        {
                            Temp = (FCryptoProvider as TElWin32CryptoProvider).FProviderInfos[i] as TElWin32ProviderInfo;
                            if ((Temp.FProviderType == PROV_RSA_FULL) && (Temp.FProviderName == MS_ENH_PROV))
                            {
                                Result = Temp;
                                break;
                            }
                        }
                    }
                }
            }

            // The caller uses the returned info both for the provider type and, unless overridden,
            // the provider name of the new container.
            return Result;
        }




        /// <summary>
        /// Releases all native state through Reset, then frees the EC domain parameters. It runs at
        /// most once per object.
        /// </summary>
        protected internal void SecurityCriticalDispose()
        {

            // Guard against repeated calls from Dispose and the finalizer.
            if (!FSecCriticalDisposed)
            {
                try
                {
                    // Reset releases certificate, key, provider, CNG and cached handles and
                    // deletes an owned container. It must run before the domain parameters are
                    // freed, because Reset also calls FECDomainParameters.Reset.
                    this.Reset();
                    { object o = FECDomainParameters; SBUtils.__Global.FreeAndNil(ref o); FECDomainParameters = (TElECDomainParameters)o; };
                }
                finally
                {
                    // Set in finally, so even a throwing Reset is not retried by the finalizer.
                    FSecCriticalDisposed = true;
                }
            }
        }

        /// <summary>
        /// Applies each non-empty stored PIN to Prov; an empty or null PIN is never sent.
        /// </summary>
        protected internal void SetProvPINs(nint Prov)
        {
            if ((FKeyExchangePIN?.Length ?? 0) > 0)
            {
                SetProvPIN(Prov, PP_KEYEXCHANGE_PIN, FKeyExchangePIN);
            }

            if ((FSignaturePIN?.Length ?? 0) > 0)
            {
                SetProvPIN(Prov, PP_SIGNATURE_PIN, FSignaturePIN);
            }
        }

        /// <summary>
        /// True only when both a provider and a CNG key handle are set. In that case FProv is a CNG
        /// storage provider, and Reset and Clone free or reference it through the handle manager.
        /// </summary>
        protected internal bool IsCNGKey()
        {
            bool Result = (FProv != 0) && (FCNGKeyHandle != 0);

            return Result;
        }

        /// <summary>
        /// Same test for the cached pair; ObtainCertificateContext, Reset and Clone use it to
        /// choose CNG or CryptoAPI reference handling.
        /// </summary>
        protected internal bool CachedIsCNGKey()
        {
            bool Result = (FCachedProv != 0) && (FCachedCNGKeyHandle != 0);

            return Result;
        }

        #region Properties Readers

        /// <summary>
        /// Non-EC keys always report true. EC keys report true once a public point is set or a CNG
        /// key handle is attached.
        /// </summary>
        protected internal override bool GetIsPublic()
        {
            bool Result;

            if (__Global.IsECAlgorithm(FAlgorithm))
            {
                Result = FECPublicKey || (FCNGKeyHandle != 0);
            }
            else
                Result = true;

            return Result;
        }

        /// <summary>
        /// Answers whether a private part is reachable. With a certificate it probes the provider
        /// for a user key. With an owned container it uses the import and generate flags. With a
        /// bare CNG handle it reads the key's usage property. Anything else gives false.
        /// </summary>
        protected internal override bool GetIsSecret() {
            bool Result;
            bool Temp;
            nint Prov, Key, CNGKeyHandle;
            uint BufLen;
            byte[] KeyUsageBuf = null;
            int Status;
            uint KeyUsageProperty;
            GCHandle LocHandle;
            nint Win32Handle;

            Key = 0;

            BufLen = 0;

            KeyUsageBuf = null;

            // A certificate context wins over every other source of key material.
            if (FCertContext != 0) {
                Prov = 0;
                CNGKeyHandle = 0;
                // Presence mode is passed to the acquisition; success with a zero provider is
                // still counted as secret below.
                if (AcquireCertificateContext(ref Prov, ref CNGKeyHandle, true)) {
                    if (Prov != 0) {
                        // CryptoAPI path; the context acquired for this probe is always released
                        // in the finally block.
                        if (CNGKeyHandle == 0) {
                            try {
                                // The signature spec is tried first and the exchange spec only if
                                // that fails; whichever key handle is obtained is destroyed right
                                // away.
                                Temp = Convert.ToBoolean(SBWinCrypt.__Global.CryptGetUserKey(Prov, AT_SIGNATURE, ref Key) != 0)
                                    || Convert.ToBoolean(SBWinCrypt.__Global.CryptGetUserKey(Prov, AT_KEYEXCHANGE, ref Key) != 0);
                                Result = Temp;
                                if (Result)
                                    SBWinCrypt.__Global.CryptDestroyKey(Key);
                            } finally {
                                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "GetIsSecret", "Releasing context (1)");

                                SBWinCrypt.__Global.CryptReleaseContext(Prov, 0);
                            }
                        } else {
                            // A CNG key obtained for the certificate is taken as private without
                            // further checks; both handles are freed at once.
                            Result = true;
                            SBWinCrypt.__Global.NCryptFreeObject(CNGKeyHandle);
                            __Global.CNGCryptoProviderHandleManager().FreeCNGStorageProvider(Prov);
                        }
                    } else {
                        Result = true;
                    }
                } else {
                    Result = false;
                }
            } else if ((FHandle != 0) && ((FContName?.Length ?? 0) > 0)) {
                    // A key in this object's own container has a private part only when it came
                    // from a private import or generation, not from a public import.
                    Result = FImportedPrivateKey || FGeneratedPrivateKey;
            } else {
                // With only a CNG handle, the answer comes from its key-usage property.
                if (FCNGKeyHandle != 0) {
                    Result = false;

                    KeyUsageProperty = 0;
                    // A 4-byte pinned buffer receives the property; BufLen gets the number of
                    // bytes written.
                    SBUtils.__Global.SetLength(ref KeyUsageBuf, 4);
                    LocHandle = GCHandle.Alloc(KeyUsageBuf, GCHandleType.Pinned);
                    try
                    {
                        Win32Handle = Marshal.UnsafeAddrOfPinnedArrayElement(KeyUsageBuf, 0);
                        Status = (int)SBWinCrypt.__Global.NCryptGetProperty(FCNGKeyHandle, "Key Usage", Win32Handle, 4, ref BufLen, 0);
                    }
                    finally
                    {
                        LocHandle.Free();
                    }
                    // The dword is read little-endian even if the call failed, but it is used only
                    // when Status is zero.
                    KeyUsageProperty = SBUtils.__Global.GetDWordLEFromByteArray(KeyUsageBuf, 0);
                    if (Status == 0)
                    {
                        // Either of the two lowest usage bits counts as secret; for example, a
                        // usage value of 3 gives true.
                        if (((KeyUsageProperty & 2) == 2) || ((KeyUsageProperty & 1) == 1))
                            Result = true;
                    }
                } else {
                    Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// True when a private blob is already held. Otherwise it asks Windows whether the
        /// certificate key could be exported, which is false when no certificate context is
        /// attached.
        /// </summary>
        protected internal override bool GetIsExportable()
        {
            bool Result;
            int TmpLen;

            TmpLen = 0;

            if (FPrivateKeyBlob != null)
                TmpLen = FPrivateKeyBlob.Length;

            if (TmpLen > 0)
                Result = true;
            else
            {
                // Presence mode checks only the export size and leaves FPrivateKeyBlob empty.
                Result = LoadPrivateKeyFromWin32(true);
            }
            return Result;
        }

        protected internal override bool GetIsPersistent() {
            bool Result = true;
            return Result;
        }

        protected internal override bool GetIsValid()
        {
            bool Result = true;
            return Result;
        }

        protected internal override int GetAlgorithm()
        {
            int Result;

            Result = FAlgorithm;
            return Result;
        }

        /// <summary>
        /// Keys of this class expose no container object.
        /// </summary>
        protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
        {
            TElCustomCryptoKeyContainer Result = null;

            return Result;
        }

        /// <summary>
        /// Mode is fixed per AcquireKeyObject call rather than stored on the key, so it can be
        /// neither read nor set.
        /// </summary>
        protected internal override int GetMode()
        {
			throw new EElWin32CryptoProviderError(88066, "Feature not available");
        }

        protected internal override void SetMode(int Value)
        {
			throw new EElWin32CryptoProviderError(88066, "Feature not available");
        }

        protected internal override byte[] GetIV()
        {
            byte[] Result;

            Result = FIV;
            return Result;
        }

        /// <summary>
        /// Stores a copy of the IV and, when a native key exists, writes it into that key at once.
        /// </summary>
        protected internal override void SetIV(byte[] Value)
        {
            if (FHandle != 0)
            {
                // Values shorter than 8 bytes, including null, are only stored and not pushed to
                // the native key.
                if (((Value?.Length ?? 0) >= 8))
                {
                    GCHandle LocalHandle = GCHandle.Alloc(Value, GCHandleType.Pinned);
                    try
                    {
                      SBWinCrypt.__Global.CryptSetKeyParam(FHandle, __Global.KP_IV, Marshal.UnsafeAddrOfPinnedArrayElement(Value, 0), 0);
                    }
                    finally
                    {
                        LocalHandle.Free();
                    }
                }
            }

            // A null value is stored as whatever CloneArray returns for null; FIV is always
            // replaced.
            FIV = SBUtils.__Global.CloneArray(Value);
        }

        protected internal override byte[] GetValue() {

            byte[] Result;

            Result = FValue;
            return Result;
        }

        /// <summary>
        /// Only the managed copy changes. An existing FHandle keeps the old value until
        /// AcquireKeyObject builds a new one.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            FValue = SBUtils.__Global.CloneArray(Value);
        }
#endregion

        /// <summary>
        /// Hands a PIN to a provider context as a zero-terminated byte string by copying it into a
        /// buffer one byte longer.
        /// </summary>
        protected internal void SetProvPIN(nint Prov, uint PinParamConst, byte[] Value)
        {
            byte[] Temp = null;

            // For example, a 4-byte PIN becomes a 5-byte buffer whose last byte is 0; a null PIN
            // becomes a single zero byte.
            SBUtils.__Global.SetLength(ref Temp, (Value?.Length ?? 0) + 1);
            SBUtils.__Global.SBMove(Value, 0, Temp, 0, Value?.Length ?? 0);
            Temp[(Temp?.Length ?? 0) - 1] = 0;
            GCHandle LocalHandle = GCHandle.Alloc(Temp, GCHandleType.Pinned);
            try
            {
            SBWinCrypt.__Global.CryptSetProvParam(Prov, PinParamConst, Marshal.UnsafeAddrOfPinnedArrayElement(Temp, 0), 0);
            }
            finally
            {
                LocalHandle.Free();
            }
        }

        #region  Dispose

        /// <summary>
        /// Managed disposal releases native state unless the AppDomain is unloading; base.Dispose
        /// runs in every case.
        /// </summary>
        protected override void Dispose(bool Disposing)
        {
            if (Disposing)
            {
                try
                {
                    // Native cleanup is skipped while the AppDomain unloads.
                    if (!AppDomainIsUnloading)
                    {
                        if (!FSecCriticalDisposed)
                            SecurityCriticalDispose();
                    }
                }
                finally
                {
                    base.Dispose(Disposing);
                }
            }
        }
#endregion

        /// <summary>
        /// No textual handle is exposed for these keys; null is returned.
        /// </summary>
        protected internal override string GetKeyHandle()
        {
			string Result = default;

			return Result;
        }

        /// <summary>
        /// Sets every handle to zero and FReleaseProv to true, so contexts acquired later are owned
        /// by default. It then resets the remaining state.
        /// </summary>
        public TElWin32CryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider) {
            FCertContext = 0;
            FHandle = 0;
            FProv = 0;
            FReleaseProv = true;
            FReleaseContainer = false;
            FCachedProv = 0;
            FCachedAESProv = 0;
            FCachedKeySpec = 0;
            FCachedCNGKeyHandle = 0;
            FCNGKeyHandle = 0;
            FSecCriticalDisposed = false;

            // Must exist before Reset, because Reset calls FECDomainParameters.Reset.
            FECDomainParameters = new TElECDomainParameters();
            this.Reset();
        }

        /// <summary>
        /// Finalizer safety net: releases native handles if Dispose was never called, except during
        /// AppDomain unload.
        /// </summary>
        ~TElWin32CryptoKey()
        {
            try
            {
                if (!AppDomainIsUnloading && !FSecCriticalDisposed)
                    SecurityCriticalDispose();
            }
            catch (Exception E)
            {
                // The shared handler decides whether an exception from cleanup is rethrown or
                // swallowed.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the key to its empty state. Native handles are released in dependency order (key
        /// before provider, cached contexts after), an owned container is deleted, and all key
        /// material, names, PINs and flags are cleared. FAlgorithm becomes ALG_UNKNOWN and
        /// FSaltSize becomes 20.
        /// </summary>
        public override void Reset()
        {

            // The certificate context is owned here, whether it was set through SetKeyProp or
            // duplicated by Clone.
            if (FCertContext != 0)
            {
                SBWinCrypt.__Global.CertFreeCertificateContext(FCertContext);
                FCertContext = 0;
            }

			// The key handle is destroyed before its provider context is released.
			if (FHandle != 0)
            {
                SBWinCrypt.__Global.CryptDestroyKey(FHandle);
                FHandle = 0;
            }

            if (FProv != 0)
            {
                // A borrowed context, as set by AcquireKeyObject, is only forgotten, never
                // released.
                if (FReleaseProv)
                {
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32",
                            "TEdHrp22ZjcjdnDcn", "Reset", "Releasing context (3)");
                    // CNG storage providers are released through the handle manager, CryptoAPI
                    // contexts through CryptReleaseContext.
                    if (IsCNGKey())
                        __Global.CNGCryptoProviderHandleManager().FreeCNGStorageProvider(FProv);
                    else
                        SBWinCrypt.__Global.CryptReleaseContext(FProv, 0);
                }
                FProv = 0;
            }

            // The CNG key handle is freed whether or not the provider was owned.
            if (FCNGKeyHandle != 0)
            {
                SBWinCrypt.__Global.NCryptFreeObject(FCNGKeyHandle);
                FCNGKeyHandle = 0;
            }

            // This drops the cache's own reference. References handed to callers were already
            // released by those callers.
            if (FCachedProv != 0)
            {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32",
                            "TEdHrp22ZjcjdnDcn", "Reset", "Releasing context (4)");

                if (CachedIsCNGKey())
                    __Global.CNGCryptoProviderHandleManager().FreeCNGStorageProvider(FCachedProv);
                else
                    SBWinCrypt.__Global.CryptReleaseContext(FCachedProv, 0);
                FCachedProv = 0;
            }

            // The cached CNG key handle is freed after its storage provider reference has been
            // dropped.
            if (FCachedCNGKeyHandle != 0)
            {
                SBWinCrypt.__Global.NCryptFreeObject(FCachedCNGKeyHandle);
                FCachedCNGKeyHandle = 0;
            }

            if (FCachedAESProv != 0)
            {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32",
                            "TEdHrp22ZjcjdnDcn", "Reset", "Releasing context (5)");

                SBWinCrypt.__Global.CryptReleaseContext(FCachedAESProv, 0);
                FCachedAESProv = 0;
            }

            FCachedKeySpec = 0;

            // Deletion runs only after every handle that might keep the keyset open has been
            // released.
            if (FReleaseContainer && ((FContName?.Length ?? 0) > 0))
                DestroyPrivateKeyContainer();

            FContName = "";
            FUserContName = "";
            FUserProvName = "";

            // Key material goes last. FValue and FIV are not cleared here, which Generate relies
            // on only for the algorithm.
            SBUtils.__Global.SetLength(ref FPrivateKeyBlob, 0);
            SBUtils.__Global.SetLength(ref FPublicKeyBlob, 0);
            FRawPublicKey = false;
            // Callers that must keep the algorithm, such as Generate, save it before calling Reset
            // and restore it afterwards.
            FAlgorithm = ALG_UNKNOWN;

            // Repeated from above so the handle fields are zero even if a release call above threw
            // partway.
            FCertContext = 0;
            FHandle = 0;
            FProv = 0;

            FImportedPrivateKey = false;
            FGeneratedPrivateKey = false;

            FDoPersistentiate = false;

            // PINs are cleared so a reused object does not send old PINs to a new context.
            SBUtils.__Global.SetLength(ref FKeyExchangePIN, 0);
            SBUtils.__Global.SetLength(ref FSignaturePIN, 0);

            FECDomainParameters.Reset();
            FECPublicKey = false;
            FECSecretKey = false;
            SBUtils.__Global.SetLength(ref FECQX, 0);
            SBUtils.__Global.SetLength(ref FECQY, 0);
            SBUtils.__Global.SetLength(ref FECD, 0);
            SBUtils.__Global.SetLength(ref FGOSTParamSet, 0);
            SBUtils.__Global.SetLength(ref FGOSTDigestParamSet, 0);
            SBUtils.__Global.SetLength(ref FGOSTEncryptionParamSet, 0);
            SBUtils.__Global.SetLength(ref FStrLabel, 0);
            // Default salt size after every reset.
            FSaltSize = 20;
        }


        /// <summary>
        /// Symmetric keys get Bits/8 random bytes as a fresh value after a reset. RSA keys are
        /// generated by GenerateRSAKeyPair. Every other algorithm throws.
        /// </summary>
        public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm)) {
                    // Reset sets FAlgorithm to ALG_UNKNOWN, so the old value is saved and
                    // restored.
                    var oldAlg = FAlgorithm;
                Reset();
                FAlgorithm = oldAlg;
            // Bits is shifted right by 3 with no rounding. For example, 256 gives 32 bytes and 129
            // gives 16.
            SBUtils.__Global.SetLength(ref FValue, Bits >> 3);
                SBRandom.__Global.SBRndGenerate(FValue, 0, FValue?.Length ?? 0);
            } else
                if (FAlgorithm == ALG_ASYMMETRIC_RSA) {
                // Params are passed through unchanged to the RSA generation routine.
                GenerateRSAKeyPair(Bits, Params);
            } else
                throw new EElWin32CryptoProviderError(88066, "Feature not available");

        }

        public override void ChangeAlgorithm(int Algorithm)
        {
            throw new EElWin32CryptoProviderError(88066, "Feature not available");
        }


        /// <summary>
        /// Stores the buffer as the public blob and drops any previous key handle, owned context
        /// and owned container. It then imports natively for RSA or parses the point for EC, and
        /// finally refreshes the RSA or DSA fields from the stored blob.
        /// </summary>
        public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null) {
            // Size bytes from StartIndex are copied; Size is trusted to fit within Buffer.
            SBUtils.__Global.SetLength(ref FPublicKeyBlob, Size);
            SBUtils.__Global.SBMove(Buffer, StartIndex, FPublicKeyBlob, 0, FPublicKeyBlob?.Length ?? 0);

            // The old key is destroyed before its context, matching the order used in Reset.
            if (FHandle != 0)
            {
                SBWinCrypt.__Global.CryptDestroyKey(FHandle);
                FHandle = 0;
            }

            if ((FProv != 0) && (FReleaseProv))
            {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32",
                            "TEdHrp22ZjcjdnDcn", "ImportPublic", "Releasing context (6)");

                SBWinCrypt.__Global.CryptReleaseContext(FProv, 0);
            }

            // FProv is cleared even when it was borrowed, because a public import never uses it
            // again.
            FProv = 0;

            // An owned container from an earlier import is deleted so the new import starts a
            // fresh one.
            if (FReleaseContainer && ((FContName?.Length ?? 0) > 0))
                DestroyPrivateKeyContainer();

            // A public import leaves no private part.
            FImportedPrivateKey = false;
            FGeneratedPrivateKey = false;

            // RSA is imported into a new native container. EC public keys are only parsed into the
            // Q fields. For other algorithms the blob is just stored.
            if (FAlgorithm == ALG_ASYMMETRIC_RSA)
                ImportRSAPublicKey(Buffer, StartIndex, Size);
            else if (__Global.IsECAlgorithm(FAlgorithm)) {
                SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, FPublicKeyBlob);
            }

            // Runs for every algorithm; for RSA it decodes the stored blob again, and for DSA it
            // fills FDSAY.
            RefreshPublicKeyValues();
        }

        /// <summary>
        /// Symmetric keys are parsed into algorithm, value and IV. RSA and DSA private keys are
        /// stored raw and imported into a new container. Temporary arrays are released in every
        /// case.
        /// </summary>
        public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null) {

            int CryptoAlgID = 0;

            byte[] KeyValue = null, IV = null;

            try {

            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm)) {

            // InternalImportPublic parses the symmetric key structure from the buffer into an
            // algorithm id, a key value and an IV.
            InternalImportPublic(Buffer, StartIndex, Size, ref CryptoAlgID, ref KeyValue, ref IV);
            // The algorithm found in the buffer replaces the current one, so a key created for one
            // cipher can take on another.
            FAlgorithm = CryptoAlgID;
            SetValue(KeyValue);
            SetIV(IV);

            } else {

            // The raw buffer is kept as FPrivateKeyBlob, so ExportSecret later returns exactly
            // what was imported.
            SBUtils.__Global.SetLength(ref FPrivateKeyBlob, Size);
            SBUtils.__Global.SBMove(Buffer, StartIndex, FPrivateKeyBlob, 0, FPrivateKeyBlob?.Length ?? 0);

            if (FHandle != 0) {
                SBWinCrypt.__Global.CryptDestroyKey(FHandle);
                FHandle = 0;
            }

            if ((FProv != 0) && (FReleaseProv)) {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "ImportSecret", "Releasing context (7)");
                SBWinCrypt.__Global.CryptReleaseContext(FProv, 0);
            }

            FProv = 0;

            if (FReleaseContainer && ((FContName?.Length ?? 0) > 0))
                DestroyPrivateKeyContainer();

            // Only RSA and DSA are imported into a native key; other asymmetric algorithms keep
            // just the raw blob.
            if (FAlgorithm == ALG_ASYMMETRIC_RSA)
                ImportRSAPrivateKey(Buffer, StartIndex, Size, false, false, false);
            else if (FAlgorithm == ALG_ASYMMETRIC_DSA)
                ImportDSAPrivateKey(Buffer, StartIndex, Size);

            // Marks the key as secret for GetIsSecret, even for algorithms that were only stored.
            FImportedPrivateKey = true;
            }

            } finally {
            // Releases the temporary key and IV arrays; they stay null on the asymmetric path.
            SBUtils.__Global.ReleaseArrays(ref KeyValue, ref IV);

            }

        }

        /// <summary>
        /// Symmetric keys are serialised by InternalExportPublic. Other keys return FPublicKeyBlob
        /// with a size-query protocol: Size 0 or a null Buffer asks for the needed size, and a
        /// larger Size copies the blob.
        /// </summary>
        public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null) {

            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
                InternalExportPublic(FAlgorithm, FValue, FIV, ref Buffer, StartIndex, ref Size);
            else {
                // Query call: Size receives the blob length and nothing is copied.
                if ((Size == 0) || (Buffer == null)) {
                    Size = (FPublicKeyBlob == null) ? 0 : FPublicKeyBlob.Length;
                } else if (Size >= ((FPublicKeyBlob == null) ? 0 : FPublicKeyBlob.Length)) {
                    // For example, with a 270-byte blob and Size 300, Size becomes 270 and 270
                    // bytes are copied from StartIndex on; Size 200 would throw instead.
                    Size = (FPublicKeyBlob == null) ? 0 : FPublicKeyBlob.Length;
                    SBUtils.__Global.SBMove(FPublicKeyBlob, 0, Buffer, StartIndex, Size);
                } else
                    throw new EElWin32CryptoProviderError(88080, "Buffer too small");
            }
        }


        /// <summary>
        /// Returns the private blob with the same size protocol as ExportPublic. A non-exportable
        /// key yields Size 0 rather than an error.
        /// </summary>
        public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null) {

            // IsExportable may itself query Windows when no private blob is held yet.
            if (IsExportable)
            {
                // The blob is loaded from the certificate key on first export; for keys without a
                // certificate this leaves it empty.
                if ((FPrivateKeyBlob?.Length ?? 0) == 0)
                {
                    LoadPrivateKeyFromWin32(false);
                }

                // Query call: only the size is returned. It can be 0 when loading failed.
                if ((Size == 0) || (Buffer == null))
                {
                    Size = FPrivateKeyBlob?.Length ?? 0;
                }
                else if (Size >= (FPrivateKeyBlob?.Length ?? 0))
                {
                    // The copy includes the whole private blob; any extra room in Buffer is left
                    // untouched.
                    Size = FPrivateKeyBlob?.Length ?? 0;
                    SBUtils.__Global.SBMove(FPrivateKeyBlob, 0, Buffer, StartIndex, Size);
                }
                else
                {
                    throw new EElWin32CryptoProviderError(88080, "Buffer too small");
                }
            }
            else
            {
                // Reports no data instead of throwing, so callers must check Size.
                Size = 0;
            }
        }

        /// <summary>
        /// Decodes the private key, picks a provider that supports RSA (the enhanced one for long
        /// keys), creates a container unless told to reuse the current one, and imports a private
        /// key blob. Throws on any failure. The modulus and exponent are kept afterwards.
        /// </summary>
        public void ImportRSAPrivateKey(byte[] Buffer, int StartIndex, int Size, bool IntoCurrentContainer = false, bool Prot = false, bool Exportable = false) {

            byte[] Modulus = null, Exp = null, D = null, Exp1 = null, Exp2 = null;
            byte[] Coeff = null, P = null, Q = null;
            byte[] BlobBuf = null;
            int BitCount;
            int M = 0, E = 0, R_len = 0, S_len = 0, U_len = 0, V_len = 0, T_len = 0;
            int I;
            TElWin32ProviderInfo ProviderInfo;
            bool Found;
            int BlobLen;
            nint Key;
            uint Flags, HKey;
            GCHandle LocHandle;
            int Win32Result;

            Key = 0;
            try {

            I = 0;
            // The first decode only reports the length of each component through the paired length
            // arguments; the arrays are sized before the second decode fills them.
            SBRSA.__Global.DecodePrivateKey(
                SBUtils.__Global.CloneArray(Buffer, StartIndex, Size),
                ref Modulus, ref I, ref Exp, ref M, ref D, ref E, ref Exp1,
                ref R_len, ref Exp2, ref S_len, ref Coeff, ref T_len, ref P,
                ref U_len, ref Q, ref V_len);
            // Each component array is sized from its own length variable, so the two-pass decode
            // can fill them.
            SBUtils.__Global.SetLength(ref Modulus, I);
            SBUtils.__Global.SetLength(ref Exp, M);
            SBUtils.__Global.SetLength(ref D, E);
            SBUtils.__Global.SetLength(ref Exp1, R_len);
            SBUtils.__Global.SetLength(ref Exp2, S_len);
            SBUtils.__Global.SetLength(ref Coeff, T_len);
            SBUtils.__Global.SetLength(ref P, U_len);
            SBUtils.__Global.SetLength(ref Q, V_len);

            // Second pass with sized arrays; false means the buffer is not a valid RSA private
            // key.
            if (!SBRSA.__Global.DecodePrivateKey(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size), ref Modulus, ref I,
                ref Exp, ref M, ref D, ref E, ref Exp1,
                ref R_len, ref Exp2, ref S_len, ref Coeff, ref T_len, ref P,
                ref U_len, ref Q, ref V_len))
                throw new EElWin32CryptoProviderError(88085, "Invalid key format");

            // Lengths are applied again after the fill because the decoder may report fewer bytes
            // than in the first pass.
            SBUtils.__Global.SetLength(ref Modulus, I);
            SBUtils.__Global.SetLength(ref Exp, M);
            // The modulus bit count decides provider substitution. For example, a 2048-bit modulus
            // may move a base-provider choice to the enhanced one.
            BitCount = SBUtils.__Global.BufferBitCount(Modulus, 0, Modulus?.Length ?? 0);

            // With IntoCurrentContainer the key goes into FProv as it is, which the caller must
            // already have opened.
            if (!IntoCurrentContainer)
            {
                Found = false;
                ProviderInfo = null;
                // First provider that supports RSA; FIPS mode skips providers not marked as
                // compliant.
                for (I = 0; I < (FCryptoProvider as TElWin32CryptoProvider).FProviderInfos.Count; I++)
                {
                    ProviderInfo = (FCryptoProvider as TElWin32CryptoProvider).FProviderInfos[I] as TElWin32ProviderInfo;
                    if (((FCryptoProvider.Options as TElWin32CryptoProviderOptions).FFIPSMode) &&
                        (!ProviderInfo.FFIPSCompliant))
                        continue;
                    if (ProviderInfo.IsAlgorithmSupported(ALG_ASYMMETRIC_RSA, 0, 0, (FCryptoProvider.Options as TElWin32CryptoProviderOptions).FFIPSMode))
                    {
                        Found = true;
                        break;
                    }
                }

                if (!Found)
                    throw new EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", ALG_ASYMMETRIC_RSA);

                // Provider substitution happens before the container is created, because the
                // container belongs to the chosen provider.
                ProviderInfo = SubstituteRSAProviderIfNeeded(ProviderInfo, BitCount);
                // Private imports always use a named keyset with a random name. User provider and
                // container names are not used here.
                CreatePrivateKeyContainer(ProviderInfo.FProviderType, ProviderInfo.FProviderName, "", false);
            }

            // Two-pass write of a type-1 key blob: the first call reports BlobLen, the second
            // fills a buffer of that size.
            BlobLen = 0;
            SBUtils.__Global.SetLength(ref BlobBuf, 0);
            SBMSKeyBlob.__Global.WriteMSKeyBlob(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size), ref BlobBuf, ref BlobLen, 1);


            SBUtils.__Global.SetLength(ref BlobBuf, BlobLen);
            if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size), ref BlobBuf, ref BlobLen, 1))
                throw new EElWin32CryptoProviderError(88085, "Invalid key format");

            SBUtils.__Global.SetLength(ref BlobBuf, BlobLen);

            // Flags start at 0, so by default the imported key is neither exportable nor
            // user-protected.
            Flags = 0;
            if (Exportable)
                Flags |= CRYPT_EXPORTABLE;

            if (Prot)
                Flags |= CRYPT_USER_PROTECTED;


            LocHandle = GCHandle.Alloc(BlobBuf, GCHandleType.Pinned);
            try
            {
                // CryptImportKey's result is kept in HKey only as a success flag; the key handle
                // itself arrives in Key.
                HKey = SBWinCrypt.__Global.CryptImportKey(FProv, Marshal.UnsafeAddrOfPinnedArrayElement(BlobBuf, 0), (uint)(BlobBuf?.Length ?? 0), 0, Flags, ref Key);
            }
            finally
            {
                 LocHandle.Free();
            }

            // A zero result throws with the Win32 error code read immediately after the call.
            if (HKey == 0) {
                    Win32Result = Marshal.GetLastWin32Error();
                throw new EElWin32CryptoProviderError(88265, Win32Result, "Win32 error: {0}", Win32Result);
            }

            FHandle = Key;
            // Ownership of FProv is taken only when the container was created here; otherwise the
            // existing flag stays.
            if (!IntoCurrentContainer)
                FReleaseProv = true;
            // Only the public parts are kept in managed fields. The private components are
            // released in the finally block.
            FRSAM = SBUtils.__Global.CloneArray(Modulus);
            FRSAE = SBUtils.__Global.CloneArray(Exp);

            } finally {
            // All temporary arrays, including the private components, are released even when an
            // exception was raised.
            SBUtils.__Global.ReleaseArrays(ref BlobBuf, ref Modulus, ref Exp, ref D, ref Exp1, ref Exp2, ref Coeff, ref P, ref Q);
            }
        }


        /// <summary>
        /// Same flow as ImportRSAPrivateKey for DSA: decode with a sizing pass, choose the first
        /// DSA-capable provider, create a new container, import a type-2 key blob, and keep P, Q, G
        /// and Y. There is no enhanced-provider substitution and there are no import flags.
        /// </summary>
        public void ImportDSAPrivateKey(byte[] Buffer, int StartIndex, int Size) {

            byte[] P = null, Q = null, G = null, Y = null, X = null;

            byte[] BlobBuf = null;
            int I, Pl = 0, Ql = 0, Gl = 0, Yl = 0;
            TElWin32ProviderInfo ProviderInfo;
            bool Found;
            int BlobLen;
            nint Key = 0;
            uint HKey;
            GCHandle LocHandle;
            int Result;

            try {
            I = 0;

            // Each component's length is reported through the following ref argument (P through I,
            // Q through Pl, and so on); the arrays are sized from those before the second decode.
            SBDSA.__Global.DecodePrivateKey(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size), P, ref I, ref Q, ref Pl, ref G, ref Ql, ref Y, ref Gl, ref X, ref Yl);
            SBUtils.__Global.SetLength(ref P, I);
            SBUtils.__Global.SetLength(ref Q, Pl);
            SBUtils.__Global.SetLength(ref G, Ql);
            SBUtils.__Global.SetLength(ref Y, Gl);
            SBUtils.__Global.SetLength(ref X, Yl);

            // False means the buffer is not a valid DSA private key; nothing native has been
            // created yet.
            if (!SBDSA.__Global.DecodePrivateKey(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size), P, ref I, ref Q, ref Pl, ref G, ref Ql, ref Y, ref Gl, ref X, ref Yl))
                throw new EElWin32CryptoProviderError(88085, "Invalid key format");

            SBUtils.__Global.SetLength(ref P, I);
            SBUtils.__Global.SetLength(ref Q, Pl);
            SBUtils.__Global.SetLength(ref G, Ql);
            SBUtils.__Global.SetLength(ref Y, Gl);
            SBUtils.__Global.SetLength(ref X, Yl);
            // The loop reuses I, whose decoded length was only needed for sizing P above.
            Found = false;
            ProviderInfo = null;
            for (I = 0; I < (FCryptoProvider as TElWin32CryptoProvider).FProviderInfos.Count; I++)
            {
                ProviderInfo = (FCryptoProvider as TElWin32CryptoProvider).FProviderInfos[I] as TElWin32ProviderInfo;
                if (((FCryptoProvider.Options as TElWin32CryptoProviderOptions).FFIPSMode) &&
                    (!ProviderInfo.FFIPSCompliant))
                    continue;
                if (ProviderInfo.IsAlgorithmSupported(ALG_ASYMMETRIC_DSA, 0, 0, (FCryptoProvider.Options as TElWin32CryptoProviderOptions).FFIPSMode))
                {
                    Found = true;
                    break;
                }
            }

            if (!Found)
                throw new EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", ALG_ASYMMETRIC_DSA);

            // A new randomly named keyset is always created; user provider and container names do
            // not apply here.
            CreatePrivateKeyContainer(ProviderInfo.FProviderType, ProviderInfo.FProviderName, "", false);

            BlobLen = 0;
            SBUtils.__Global.SetLength(ref BlobBuf, 0);
            // Blob type 2 selects the DSS layout in WriteMSKeyBlob, written in two passes as for
            // RSA.
            SBMSKeyBlob.__Global.WriteMSKeyBlob(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size), ref BlobBuf, ref BlobLen, 2);



            SBUtils.__Global.SetLength(ref BlobBuf, BlobLen);
            if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size), ref BlobBuf, ref BlobLen, 2))
                throw new EElWin32CryptoProviderError(88085, "Invalid key format");
            SBUtils.__Global.SetLength(ref BlobBuf, BlobLen);

            LocHandle = GCHandle.Alloc(BlobBuf, GCHandleType.Pinned);
            try
            {
            // Imported with no flags, so the private key cannot be exported again from Windows.
            HKey = SBWinCrypt.__Global.CryptImportKey(FProv, Marshal.UnsafeAddrOfPinnedArrayElement(BlobBuf, 0), (uint)(BlobBuf?.Length ?? 0), 0, 0, ref Key);
            }
            finally
            {
                LocHandle.Free();
            }
            if (HKey == 0)
            {
                Result = Marshal.GetLastWin32Error();
                throw new EElWin32CryptoProviderError(88265, Result, "Win32 error: {0}", Result);
            }

            // The context now holds the key, so it is owned and released by Reset.
            FHandle = Key;
            FReleaseProv = true;
            // The private value X is not kept; only P, Q, G and Y stay for Equals and property
            // reads.
            FDSAP = SBUtils.__Global.CloneArray(P);
            FDSAQ = SBUtils.__Global.CloneArray(Q);
            FDSAG = SBUtils.__Global.CloneArray(G);
            FDSAY = SBUtils.__Global.CloneArray(Y);

        } finally {
            // X is released together with the other temporaries.
            SBUtils.__Global.ReleaseArrays(ref BlobBuf, ref P, ref Q, ref G, ref Y, ref X);
        }

        }


        /// <summary>
        /// Decodes an RSA public key in either of two encodings, normalises it, chooses a provider
        /// (enhanced for long keys), creates a container (in memory if configured) and imports a
        /// public key blob. The modulus and exponent are kept.
        /// </summary>
        public void ImportRSAPublicKey(byte[] Buffer, int StartIndex, int Size) {

            byte[] Modulus = null, Exp = null;

            int M, E;
            TElWin32ProviderInfo ProviderInfo;
            bool Found;
            int I;
            byte[] BlobBuf = null;
            nint Key;
            int Result;
            int Win32Result;

            GCHandle LocHandle;
            byte[] Mod, Pk;
            int BitCount;
            string ProviderName;

            Key = 0;
            Mod = null;
            Pk = null;

            try
            {
                M = 0;
                E = 0;
                // First attempt uses the raw-format flag true; each decode runs twice, first to
                // learn the lengths and then to fill the arrays.
                SBRSA.__Global.DecodePublicKey(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size), ref Modulus, ref M, ref Exp, ref E, ref Mod, true);
                SBUtils.__Global.SetLength(ref Modulus, M);
                SBUtils.__Global.SetLength(ref Exp, E);
                // If the true-flag decode fails, the buffer is tried with the flag false.
                if (!SBRSA.__Global.DecodePublicKey(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size), ref Modulus, ref M, ref Exp, ref E, ref Mod, true))
                {
                    M = 0;
                    E = 0;
                    // Same two-pass decode with the flag false; if it fails too, the format is
                    // rejected.
                    SBRSA.__Global.DecodePublicKey(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size),
                        ref Modulus, ref M, ref Exp, ref E, ref Mod, false);
                    SBUtils.__Global.SetLength(ref Modulus, M);
                    SBUtils.__Global.SetLength(ref Exp, E);
                    if (!SBRSA.__Global.DecodePublicKey(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size), ref Modulus,
                        ref M, ref Exp, ref E, ref Mod, false))
                        throw new EElWin32CryptoProviderError(88085, "Invalid key format");

                    SBUtils.__Global.SetLength(ref Modulus, M);
                    SBUtils.__Global.SetLength(ref Exp, E);
                    Result = 0;
                    // Re-encodes the decoded modulus and exponent with the flag true, so Pk always
                    // has the encoding that WriteMSPublicKeyBlob receives in the other branch. The
                    // first call only sizes Pk.
                    SBRSA.__Global.EncodePublicKey(Modulus, Exp, SBUtils.__Global.EmptyArray(), ref Pk, ref Result, true);
                    SBUtils.__Global.SetLength(ref Pk, Result);
                    SBRSA.__Global.EncodePublicKey(Modulus, Exp, SBUtils.__Global.EmptyArray(), ref Pk, ref Result, true);
                    SBUtils.__Global.SetLength(ref Pk, Result);
                }
                else
                    Pk = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);

                SBUtils.__Global.SetLength(ref Modulus, M);
                SBUtils.__Global.SetLength(ref Exp, E);
                // The bit count of the modulus decides whether the enhanced provider is
                // substituted.
                BitCount = SBUtils.__Global.BufferBitCount(Modulus, 0, Modulus?.Length ?? 0);

                Found = false;
                ProviderInfo = null;
                for (I = 0; I < (FCryptoProvider as TElWin32CryptoProvider).FProviderInfos.Count; I++)
                {
                    ProviderInfo = (FCryptoProvider as TElWin32CryptoProvider).FProviderInfos[I] as TElWin32ProviderInfo;
                    if (((FCryptoProvider.Options as TElWin32CryptoProviderOptions).FFIPSMode) &&
                        (!ProviderInfo.FFIPSCompliant))
                        continue;
                    if (ProviderInfo.IsAlgorithmSupported(ALG_ASYMMETRIC_RSA, 0, 0, (FCryptoProvider.Options as TElWin32CryptoProviderOptions).FFIPSMode))
                    {
                        Found = true;
                        break;
                    }
                }

                if (!Found)
                    throw new EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", ALG_ASYMMETRIC_RSA);

                // Substitution uses the provider info from the list; a user provider name set
                // later still wins for the container.
                ProviderInfo = SubstituteRSAProviderIfNeeded(ProviderInfo, BitCount);
                Result = 0;
                SBUtils.__Global.SetLength(ref BlobBuf, 0);
                // Two-pass write of a type-1 public key blob from Pk.
                SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(Pk, 0, Pk?.Length ?? 0, ref BlobBuf, 0, ref Result, 1);
                SBUtils.__Global.SetLength(ref BlobBuf, Result);
                if (!SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(Pk, 0, Pk?.Length ?? 0, ref BlobBuf, 0, ref Result, 1))
                    throw new EElWin32CryptoProviderError(88085, "Invalid key format");
                SBUtils.__Global.SetLength(ref BlobBuf, Result);

                // A user-supplied provider name overrides the listed one, and a user container
                // name is passed on to CreatePrivateKeyContainer.
                if ((FUserProvName?.Length ?? 0) > 0)
                    ProviderName = FUserProvName;
                else
                    ProviderName = ProviderInfo.FProviderName;
                // Options may make this a verify context with no container name, in which case
                // nothing is deleted later.
                CreatePrivateKeyContainer(ProviderInfo.FProviderType, ProviderName, FUserContName, (FCryptoProvider.Options as TElWin32CryptoProviderOptions).FStorePublicKeysInMemoryContainers);

                LocHandle = GCHandle.Alloc(BlobBuf, GCHandleType.Pinned);
                try
                {
                // The import result is kept as a success flag; a zero value is replaced by the
                // Win32 error code for the exception.
                Win32Result = (int)SBWinCrypt.__Global.CryptImportKey(FProv, Marshal.UnsafeAddrOfPinnedArrayElement(BlobBuf, 0), (uint)(BlobBuf?.Length ?? 0), 0, 0, ref Key);
                } finally
                {
                    LocHandle.Free();
                }
                if (Win32Result == 0)
                {
                    Win32Result = Marshal.GetLastWin32Error();
                    throw new EElWin32CryptoProviderError(88265, Win32Result, "Win32 error: {0}", Win32Result);
                }

                // The imported key owns the context just created.
                FHandle = Key;
                FReleaseProv = true;
                FRSAM = SBUtils.__Global.CloneArray(Modulus);
                FRSAE = SBUtils.__Global.CloneArray(Exp);
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref BlobBuf, ref Modulus, ref Exp);
            }
        }

        /// <summary>
        /// Creates a key of the same algorithm through the provider and copies all managed
        /// material. Native handles are shared with extra references, duplicated or re-created as
        /// needed, so each key can release its own. The copy never owns the container.
        /// </summary>
        public override TElCustomCryptoKey Clone(TElCPParameters Params = null) {

            nint Context;
            TElWin32CryptoKey Temp;
            nint Hkey;

            Hkey = 0;

            // The provider builds the new object. The cast assumes it is a TElWin32CryptoKey.
            var NewKey = CryptoProvider.CreateKey(FAlgorithm, 0, Params);
            Temp = NewKey as TElWin32CryptoKey;
            // Arrays are cloned so that changes to one key never reach the other.
            Temp.FPrivateKeyBlob = SBUtils.__Global.CloneArray(FPrivateKeyBlob);
            Temp.FPublicKeyBlob = SBUtils.__Global.CloneArray(FPublicKeyBlob);
            Temp.FRawPublicKey = FRawPublicKey;

            Temp.FRSAM = SBUtils.__Global.CloneArray(FRSAM);
            Temp.FRSAE = SBUtils.__Global.CloneArray(FRSAE);

            Temp.FDSAP = SBUtils.__Global.CloneArray(FDSAP);
            Temp.FDSAQ = SBUtils.__Global.CloneArray(FDSAQ);
            Temp.FDSAG = SBUtils.__Global.CloneArray(FDSAG);
            Temp.FDSAY = SBUtils.__Global.CloneArray(FDSAY);
            Temp.FGOSTParamSet = SBUtils.__Global.CloneArray(FGOSTParamSet);
            Temp.FGOSTDigestParamSet = SBUtils.__Global.CloneArray(FGOSTDigestParamSet);
            Temp.FGOSTEncryptionParamSet = SBUtils.__Global.CloneArray(FGOSTEncryptionParamSet);

            // EC domain data is copied only for EC algorithms; the copy's own FECDomainParameters
            // object already exists.
            if (__Global.IsECAlgorithm(FAlgorithm))
            {
                // A named curve is carried by its OID alone.
                if ((FECDomainParameters.CurveOID?.Length ?? 0) > 0)
                    (NewKey as TElWin32CryptoKey).FECDomainParameters.CurveOID = SBUtils.__Global.CloneArray(FECDomainParameters.CurveOID);
                // A custom curve without an OID needs its explicit field, coefficients, order,
                // base point, cofactor and seed copied. Prime fields copy P, binary fields copy M
                // and the K terms.
                if ((FECDomainParameters.Curve == EC_CURVE_CUSTOM) &&
                    ((FECDomainParameters.CurveOID?.Length ?? 0) == 0))
                {
                    (NewKey as TElWin32CryptoKey).FECDomainParameters.Field = FECDomainParameters.Field;
                    (NewKey as TElWin32CryptoKey).FECDomainParameters.FieldType = FECDomainParameters.FieldType;
                    if (FECDomainParameters.FieldType == EC_FIELD_TYPE_FP)
                        (NewKey as TElWin32CryptoKey).FECDomainParameters.P = SBUtils.__Global.CloneArray(FECDomainParameters.P);
                    else
                    {
                        (NewKey as TElWin32CryptoKey).FECDomainParameters.M = FECDomainParameters.M;
                        (NewKey as TElWin32CryptoKey).FECDomainParameters.K1 = FECDomainParameters.K1;
                        (NewKey as TElWin32CryptoKey).FECDomainParameters.K2 = FECDomainParameters.K2;
                        (NewKey as TElWin32CryptoKey).FECDomainParameters.K3 = FECDomainParameters.K3;
                    }
                    (NewKey as TElWin32CryptoKey).FECDomainParameters.A = SBUtils.__Global.CloneArray(FECDomainParameters.A);
                    (NewKey as TElWin32CryptoKey).FECDomainParameters.B = SBUtils.__Global.CloneArray(FECDomainParameters.B);
                    (NewKey as TElWin32CryptoKey).FECDomainParameters.N = SBUtils.__Global.CloneArray(FECDomainParameters.N);
                    (NewKey as TElWin32CryptoKey).FECDomainParameters.X = SBUtils.__Global.CloneArray(FECDomainParameters.X);
                    (NewKey as TElWin32CryptoKey).FECDomainParameters.Y = SBUtils.__Global.CloneArray(FECDomainParameters.Y);
                    (NewKey as TElWin32CryptoKey).FECDomainParameters.H = FECDomainParameters.H;
                    (NewKey as TElWin32CryptoKey).FECDomainParameters.Seed = SBUtils.__Global.CloneArray(FECDomainParameters.Seed);
                }
                // EC key parts and point-format flags are copied for every EC key, named or
                // custom.
                Temp.FECPublicKey = FECPublicKey;
                Temp.FECSecretKey = FECSecretKey;
                Temp.FECQX = SBUtils.__Global.CloneArray(FECQX);
                Temp.FECQY = SBUtils.__Global.CloneArray(FECQY);
                Temp.FECQ = SBUtils.__Global.CloneArray(FECQ);
                Temp.FECD = SBUtils.__Global.CloneArray(FECD);

                Temp.FECCompressPoints = FECCompressPoints;
                Temp.FECHybridPoints = FECHybridPoints;
                Temp.FECStrictKeyValidation = FECStrictKeyValidation;
            }

            // The certificate context is duplicated so each key frees its own reference in Reset.
            if (FCertContext != 0) {
                Context = SBWinCrypt.__Global.CertDuplicateCertificateContext(FCertContext);
                // Passed through SetKeyProp, which stores the pointer as the copy's FCertContext.
                NewKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT, SBCryptoProvUtils.__Global.GetBufferFromPointer(Context));
            }
            if (FHandle != 0)
            {
                // CryptDuplicateKey gives the copy an independent key handle with the same state.
                SBWinCrypt.__Global.CryptDuplicateKey(FHandle, 0, 0, ref Hkey);
                Temp.FHandle = Hkey;
            }


            // The provider handle is shared. When the original owns it, a reference is added so
            // each key can release its own.
            if (FProv != 0)
            {
                Temp.FProv = FProv;
                Temp.FReleaseProv = FReleaseProv;
                Temp.FCNGKeyHandle = FCNGKeyHandle;
                // A borrowed provider is shared without a reference, and the copy inherits
                // FReleaseProv false, so neither key releases it.
                if (FReleaseProv)
                {
                    // For CNG the storage provider reference is added through the handle manager
                    // and the key handle is duplicated; a failed duplicate throws.
                    if (IsCNGKey())
                    {
                        __Global.CNGCryptoProviderHandleManager().CNGStorageProviderAddRef(FProv);
                        Temp.FCNGKeyHandle = __Global.DuplicateCNGKeyHandle(FCNGKeyHandle);
                        if (Temp.FCNGKeyHandle == 0)
                            throw new EElWin32CryptoProviderError(88093, "Failed to clone CNG key handle");
                    }
                    else
                    {
                        // CryptoAPI contexts get one extra reference for the copy.
                        SBWinCrypt.__Global.CryptContextAddRef(FProv, 0, 0);
                    }
                }
            }

            // The cached context is shared with its own added reference, so each key's Reset drops
            // one.
            if (FCachedProv != 0) {
                if (CachedIsCNGKey()) {
                    Temp.FCachedProv = FCachedProv;
                    __Global.CNGCryptoProviderHandleManager().CNGStorageProviderAddRef(FCachedProv);
                } else {
                    Temp.FCachedProv = FCachedProv;
                    SBWinCrypt.__Global.CryptContextAddRef(FCachedProv, 0, 0);
                }

                Temp.FCachedKeySpec = FCachedKeySpec;
            }

            // The AES cache is always a CryptoAPI context, so it is reference-counted with
            // CryptContextAddRef.
            if (FCachedAESProv != 0)
            {
                Temp.FCachedAESProv = FCachedAESProv;
                SBWinCrypt.__Global.CryptContextAddRef(FCachedAESProv, 0, 0);
            }

            // The cached CNG key handle is duplicated rather than shared, because Reset frees it
            // with NCryptFreeObject.
            if (FCachedCNGKeyHandle != 0)
            {
                Temp.FCachedCNGKeyHandle = __Global.DuplicateCNGKeyHandle(FCachedCNGKeyHandle);
                if (Temp.FCachedCNGKeyHandle == 0)
                    throw new EElWin32CryptoProviderError(88093, "Failed to clone CNG key handle");
            }

            // Symmetric value and IV are cloned; the copy builds its own native key when
            // AcquireKeyObject is called.
            Temp.FValue = SBUtils.__Global.CloneArray(FValue);
            Temp.FIV = SBUtils.__Global.CloneArray(FIV);

            Temp.FProvType = FProvType;
            Temp.FProvName = FProvName;
            Temp.FContName = FContName;
            Temp.FUserContName = FUserContName;
            Temp.FUserProvName = FUserProvName;
            // Only the original deletes the container, even though the copy knows its name and may
            // still use it through a shared context.
            Temp.FReleaseContainer = false;

            Temp.FImportedPrivateKey = FImportedPrivateKey;
            Temp.FGeneratedPrivateKey = FGeneratedPrivateKey;

            Temp.FDoPersistentiate = FDoPersistentiate;

            // PINs are copied so any context the copy acquires later gets the same PINs.
            Temp.FKeyExchangePIN = SBUtils.__Global.CloneArray(FKeyExchangePIN);
            Temp.FSignaturePIN = SBUtils.__Global.CloneArray(FSignaturePIN);

            Temp.FStrLabel = SBUtils.__Global.CloneArray(FStrLabel);
            Temp.FSaltSize = FSaltSize;

            return NewKey;
        }

        /// <summary>
        /// Returns a full clone, so secret parts and private flags come along with the public ones.
        /// </summary>
        public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null) {
            var Result = Clone(Params);
            return Result;
        }

        /// <summary>
        /// Clearing the public part resets the whole key, including secret parts, handles and
        /// container.
        /// </summary>
        public override void ClearPublic()
        {
            Reset();
        }

        /// <summary>
        /// Destroys only the native key handle and the private blob. The provider context,
        /// container and public values stay.
        /// </summary>
        public override void ClearSecret()
        {
            if (FHandle != 0)
            {
                SBWinCrypt.__Global.CryptDestroyKey(FHandle);
                FHandle = 0;
            }

            // Later exports will reload the private blob from the certificate key when one is
            // attached.
            SBUtils.__Global.SetLength(ref FPrivateKeyBlob, 0);
        }

        /// <summary>
        /// Stores one property selected by comparing PropID with the known SB_KEYPROP ids. Several
        /// properties rebuild native or derived state as a side effect. Unknown ids are ignored
        /// without error.
        /// </summary>
        public override void SetKeyProp(byte[] PropID, byte[] Value)
        {
            int XLen, YLen;
            byte[] Ms = null, Ex = null;

            // The pointer passed in becomes owned by this key and is freed in Reset with
            // CertFreeCertificateContext.
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT))
            {
                // Any previous certificate context is overwritten here without being freed.
                FCertContext = SBCryptoProvUtils.__Global.GetPointerFromBuffer(Value);

            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
            {
                // Missing or empty values give false, the default passed to GetBoolFromBuffer.
                FRawPublicKey = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);

            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CONTAINERNAME))
            {
                // Names are decoded from UTF-8 and used on the next container creation or
                // certificate context acquisition.
                FUserContName = SBStrUtils.__Global.UTF8ToStr(Value);

            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_PROVIDERNAME))
            {
                FUserProvName = SBStrUtils.__Global.UTF8ToStr(Value);

            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_KEYEXCHANGEPIN))
            {
                // A PIN equal to the stored one is skipped, so contexts are not sent the same PIN
                // again.
                if (!SBUtils.__Global.CompareContent(FKeyExchangePIN, Value))
                {
                    FKeyExchangePIN = SBUtils.__Global.CloneArray(Value);
                    // The new PIN is pushed into every open context, including cached ones, so
                    // later operations do not prompt.
                    if (FProv != 0)
                    {
                        SetProvPIN(FProv, PP_KEYEXCHANGE_PIN, Value);
                    }

                    if (FCachedProv != 0)
                    {
                        SetProvPIN(FCachedProv, PP_KEYEXCHANGE_PIN, Value);
                    }

                    if (FCachedAESProv != 0)
                    {
                        SetProvPIN(FCachedAESProv, PP_KEYEXCHANGE_PIN, Value);
                    }
                }

            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_SIGNATUREPIN))
            {
                if (!SBUtils.__Global.CompareContent(FSignaturePIN, Value))
                {
                    FSignaturePIN = SBUtils.__Global.CloneArray(Value);
                    if (FProv != 0)
                    {
                        SetProvPIN(FProv, PP_SIGNATURE_PIN, Value);
                    }

                    if (FCachedProv != 0)
                    {
                        SetProvPIN(FCachedProv, PP_SIGNATURE_PIN, Value);
                    }

                    if (FCachedAESProv != 0)
                    {
                        SetProvPIN(FCachedAESProv, PP_SIGNATURE_PIN, Value);
                    }
                }

            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_KEY_HANDLE))
            {
                // Sets the CNG key handle only. Reset frees it, and GetIsSecret and GetIsPublic
                // change their answers once it is set.
                FCNGKeyHandle = SBCryptoProvUtils.__Global.GetPointerFromBuffer(Value);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_PROV_HANDLE))
            {
                // The provider handle arrives as a big-endian 64-bit value starting at offset 0.
                FProv = (nint)SBUtils.__Global.GetInt64BEFromByteArray(Value, 0);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_P))
            {
                // Each DSA part is trimmed before it is stored. UpdateDSAPublicKey then imports a
                // native key once all four parts are present.
                FDSAP = (__Global.TrimParam(SBUtils.__Global.CloneArray(Value)));
                // Called after every part, so setting P, Q, G and Y in any order builds the key on
                // the last one.
                UpdateDSAPublicKey();
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_Q))
            {
                FDSAQ = (__Global.TrimParam(SBUtils.__Global.CloneArray(Value)));
                UpdateDSAPublicKey();
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_G))
            {
                FDSAG = (__Global.TrimParam(SBUtils.__Global.CloneArray(Value)));
                UpdateDSAPublicKey();
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_Y))
            {
                FDSAY = (__Global.TrimParam(SBUtils.__Global.CloneArray(Value)));
                UpdateDSAPublicKey();
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
                FECDomainParameters.CurveOID = Value;
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
                FECDomainParameters.Curve = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
            {
                // Only the custom-field OID is accepted; any other value throws.
                if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_FLD_CUSTOM))
                    FECDomainParameters.Field = EC_FIELD_CUSTOM;
                else
                    throw new EElWin32CryptoProviderError(88069, "Unknown elliptic curve field");
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
                FECDomainParameters.Field = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
            {
            // Prime and binary field-type OIDs map to the matching ids; anything else throws.
            if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_FLD_TYPE_FP))
                    FECDomainParameters.FieldType = EC_FIELD_TYPE_FP;
            else if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_FLD_TYPE_F2M))
                    FECDomainParameters.FieldType = EC_FIELD_TYPE_F2M;
                else
                    throw new EElWin32CryptoProviderError(88069, "Unknown elliptic curve field");
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
                FECDomainParameters.FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
                FECDomainParameters.P = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_M))
                FECDomainParameters.M = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
                FECDomainParameters.K1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
                FECDomainParameters.K2 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
                FECDomainParameters.K3 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
                FECDomainParameters.A = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
                FECDomainParameters.B = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
                FECDomainParameters.N = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_H))
                FECDomainParameters.H = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
                FECDomainParameters.X = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
                FECDomainParameters.Y = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
                FECDomainParameters.Seed = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
            {
                // Base point: the first BufferToPoint call reports coordinate lengths, the arrays
                // are sized, and the second call fills them.
                XLen = 0;
                YLen = 0;
                // Decoding uses the current domain parameters, so the curve and field should be
                // set before the base point.
                SBECCommon.__Global.BufferToPoint(Value, FECDomainParameters, ref Ms, ref XLen, ref Ex, ref YLen);
                // A zero length from the sizing pass means the point could not be decoded, so an
                // error is raised.
                if (XLen == 0 || YLen == 0) {
                    throw new EElWin32CryptoProviderError(88069, "Unsupported property value ({0})", "EC point");
                }

                // Arrays are sized from the first pass so that the second call has room to write.
                SBUtils.__Global.SetLength(ref Ms, XLen);
                SBUtils.__Global.SetLength(ref Ex, YLen);
                // After the fill, the reported lengths are applied again in case they shrank.
                SBECCommon.__Global.BufferToPoint(Value, FECDomainParameters, ref Ms, ref XLen, ref Ex, ref YLen);
                SBUtils.__Global.SetLength(ref Ms, XLen);
                SBUtils.__Global.SetLength(ref Ex, YLen);
                // The decoded coordinates replace the explicit base point in the domain
                // parameters.
                FECDomainParameters.X = Ms;
                FECDomainParameters.Y = Ex;
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
            {
                // Either coordinate may arrive first; the public flag turns true only once both
                // are non-empty.
                FECQX = SBUtils.__Global.CloneArray(Value);
                FECPublicKey = ((FECQX?.Length ?? 0) > 0) && ((FECQY?.Length ?? 0) > 0);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
            {
                FECQY = SBUtils.__Global.CloneArray(Value);
                FECPublicKey = ((FECQX?.Length ?? 0) > 0) && ((FECQY?.Length ?? 0) > 0);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
            {
                // GOST 2001 points are exactly 64 bytes: two 32-byte halves, each stored in
                // reverse byte order relative to FECQX and FECQY.
                if (FAlgorithm == ALG_ASYMMETRIC_GOST_2001)
                {
                    // Any other length throws.
                    if (((Value?.Length ?? 0) != 8*8))
                        throw new EElWin32CryptoProviderError(88077, "Invalid property value");

                    // The full value is kept as FECQ, and each half gets its own array.
                    SBUtils.__Global.SetLength(ref FECQ, (Value?.Length ?? 0));
                    SBUtils.__Global.SetLength(ref FECQX, (Value?.Length ?? 0) >> 1);
                    SBUtils.__Global.SetLength(ref FECQY, (Value?.Length ?? 0) >> 1);
                    SBUtils.__Global.SBMove(Value, 0, FECQ, 0, Value?.Length ?? 0);
                    // The first half is X and the second half is Y, copied before the byte order
                    // is changed.
                    SBUtils.__Global.SBMove(Value, 0, FECQX, 0, FECQX?.Length ?? 0);
                    SBUtils.__Global.SBMove(Value, (FECQX?.Length ?? 0), FECQY, 0, FECQY?.Length ?? 0);
                    // Reversing turns each half around, so the last byte of the first half becomes
                    // the first byte of FECQX.
                    FECQX = SBUtils.__Global.ChangeByteOrder(FECQX);
                    FECQY = SBUtils.__Global.ChangeByteOrder(FECQY);
                    FECPublicKey = true;
                }
                else
                {
                    // Other EC algorithms decode the encoded point with BufferToPoint in two
                    // passes against the current domain parameters.
                    XLen = 0;
                    YLen = 0;
                    // An empty value is ignored and leaves the stored point as it was.
                    if ((Value?.Length ?? 0) < 1)
                        return;
                    // The first byte is saved before decoding because it tells which point
                    // encoding was used.
                    var FirstByte = Value[0];
                    // The first pass only reports the X and Y lengths; zero means the point is
                    // unsupported for these parameters.
                    SBECCommon.__Global.BufferToPoint(Value, FECDomainParameters, ref FECQX, ref XLen, ref FECQY, ref YLen);
                    if (XLen == 0 || YLen == 0) {
                        throw new EElWin32CryptoProviderError(88069, "Unsupported property value ({0})", "EC point");
                    }

                    // Sized from the first pass, filled by the second, then resized once more to
                    // the reported lengths.
                    SBUtils.__Global.SetLength(ref FECQX, XLen);
                    SBUtils.__Global.SetLength(ref FECQY, YLen);
                    SBECCommon.__Global.BufferToPoint(Value, FECDomainParameters, ref FECQX, ref XLen, ref FECQY, ref YLen);
                    SBUtils.__Global.SetLength(ref FECQX, XLen);
                    SBUtils.__Global.SetLength(ref FECQY, YLen);
                    // The public flag follows the decoded coordinates, not the raw input.
                    FECPublicKey = ((FECQX?.Length ?? 0) > 0) && ((FECQY?.Length ?? 0) > 0);
                    // The encoded point is also kept as is in FECQ.
                    SBUtils.__Global.SetLength(ref FECQ, (Value?.Length ?? 0));
                    SBUtils.__Global.SBMove(Value, 0, FECQ, 0, Value?.Length ?? 0);
                    var FirstBytes = (int)FirstByte;

                    // Point format from the prefix byte: 02 or 03 sets compression and leaves the
                    // hybrid flag unchanged, 06 or 07 sets both, and anything else, such as 04,
                    // clears both.
                    switch (FirstBytes)
                    {
                        case 0x02:
                            FECCompressPoints = true;
                            break;
                        case 0x03:
                            FECCompressPoints = true;
                            break;
                        case 0x06:
                        case 0x07:
                            FECCompressPoints = true;
                            FECHybridPoints = true;
                            break;
                        default:
                            FECCompressPoints = false;
                            FECHybridPoints = false;
                            break;
                    }
                }
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
            {
                // The secret flag follows D. An empty value therefore turns the key back into
                // public-only.
                FECD = SBUtils.__Global.CloneArray(Value);
                FECSecretKey = (FECD?.Length ?? 0) > 0;
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
                FECCompressPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
                FECHybridPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
                FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
            {
                // The GOST parameter set doubles as the curve OID, so the curve is known without a
                // separate EC_CURVE property.
                FGOSTParamSet = SBUtils.__Global.CloneArray(Value);
                // The value is stored by reference here, while FGOSTParamSet holds a clone.
                FECDomainParameters.CurveOID = Value;
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
            {
                    FGOSTDigestParamSet = SBUtils.__Global.CloneArray(Value);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
            {
                    FGOSTEncryptionParamSet = SBUtils.__Global.CloneArray(Value);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_STRLABEL))
                FStrLabel = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
                FSaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
        }

        /// <summary>
        /// No key attributes are stored; null is always returned and Protected is not changed.
        /// </summary>
        public override byte[] GetKeyAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null) {
            byte[] Result = default;

            return Result;
        }

        /// <summary>
        /// Attributes are accepted and ignored.
        /// </summary>
        public override void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool Protected) {
        }

        /// <summary>
        /// Preparation is not supported for these keys; both prepare calls always throw.
        /// </summary>
        public override void PrepareForEncryption(bool MultiUse = false) {
            throw new EElWin32CryptoProviderError(88066, "Unsupported feature");
        }

        public override void PrepareForSigning(bool MultiUse = false) {
            throw new EElWin32CryptoProviderError(88066, "Unsupported feature");
        }

        public override void CancelPreparation()
        {
            // does nothing
        }

        /// <summary>
        /// No asynchronous operations exist here, so this always reports false.
        /// </summary>
        public override bool AsyncOperationFinished() {
            var Result = false;

            return Result;
        }

        /// <summary>
        /// Compares algorithm-specific key material with Source, secret parts included, read
        /// through key properties. Different algorithms give false, and any algorithm other than
        /// RSA, DSA or EC also gives false.
        /// </summary>
        public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly,
            TElCPParameters Params = null)
        {
            bool Result;
            byte[] Tmp, Tmp1;

            Result = false;

            // Keys of different algorithms are never equal, and no exception is raised in that
            // case.
            if (Algorithm != Source.Algorithm)
                return Result;

            Result = true;
            // A secret that cannot be exported on either side cannot be compared, so the method
            // throws before reading any key material.
            if ((Source.IsSecret && (!Source.IsExportable)) || (IsSecret && (!IsExportable)))
                throw new EElWin32CryptoProviderError(88107, "Failed to export secret key");

            if (Algorithm == ALG_ASYMMETRIC_RSA)
            {
                // RSA keys must also agree on the MGF algorithm and key format properties before
                // their numbers are compared.
                Result = Result && (GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null) ==
                    Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null)) && (GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null) ==
                    Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null));

                // Lengths are compared first, so CompareMem never reads past a shorter array; two
                // empty values count as equal.
                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null);
                Result = Result && ((Tmp?.Length ?? 0) == (FRSAM?.Length ?? 0))
                    && SBUtils.__Global.CompareMem(FRSAM, 0, Tmp, 0, FRSAM?.Length ?? 0);

                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, null);
                Result = Result && ((Tmp?.Length ?? 0) == (FRSAE?.Length ?? 0)) &&
                    SBUtils.__Global.CompareMem(FRSAE, 0, Tmp, 0, FRSAE?.Length ?? 0);

                // The private exponent is read through GetKeyProp on both keys, since this class
                // does not keep it in a field.
                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_D, null);
                Tmp1 = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_D, null);
                Result = Result && ((Tmp?.Length ?? 0) == (Tmp1?.Length ?? 0))
                    && SBUtils.__Global.CompareMem(Tmp1, 0, Tmp, 0, Tmp1?.Length ?? 0);
            } else
            if (Algorithm == ALG_ASYMMETRIC_DSA)
            {
                // DSA compares P, Q, G and Y from fields here against properties on Source.
                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
                Result = Result && ((Tmp?.Length ?? 0) == (FDSAP?.Length ?? 0))
                    && SBUtils.__Global.CompareMem(FDSAP, 0, Tmp, 0, FDSAP?.Length ?? 0);

                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
                Result = Result && ((Tmp?.Length ?? 0) == (FDSAQ?.Length ?? 0))
                    && SBUtils.__Global.CompareMem(FDSAQ, 0, Tmp, 0, FDSAQ?.Length ?? 0);

                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
                Result = Result && ((Tmp?.Length ?? 0) == (FDSAG?.Length ?? 0))
                    && SBUtils.__Global.CompareMem(FDSAG, 0, Tmp, 0, FDSAG?.Length ?? 0);

                // Like the RSA private exponent, X is read through GetKeyProp on both sides.
                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);
                Tmp1 = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);
                Result = Result && ((Tmp?.Length ?? 0) == (Tmp1?.Length ?? 0))
                    && SBUtils.__Global.CompareMem(Tmp1, 0, Tmp, 0, Tmp1?.Length ?? 0);

                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);
                Result = Result && ((Tmp?.Length ?? 0) == (FDSAY?.Length ?? 0))
                    && SBUtils.__Global.CompareMem(FDSAY, 0, Tmp, 0, FDSAY?.Length ?? 0);
            }
            else if (__Global.IsECAlgorithm(FAlgorithm))
            {
                // This assignment replaces the earlier true, so the EC result starts from the
                // curve id comparison.
                Result = SBUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null),
                    Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null));

                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
                Result = Result && ((FECDomainParameters.P?.Length ?? 0) ==
                    (Tmp?.Length ?? 0)) && SBUtils.__Global.CompareMem(FECDomainParameters.P, 0, Tmp, 0, FECDomainParameters.P?.Length ?? 0);

                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
                Result = Result && ((FECDomainParameters.A?.Length ?? 0) ==
                    (Tmp?.Length ?? 0)) && SBUtils.__Global.CompareMem(FECDomainParameters.A, 0, Tmp, 0, FECDomainParameters.A?.Length ?? 0);

                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
                Result = Result && ((FECDomainParameters.B?.Length ?? 0) ==
                    (Tmp?.Length ?? 0)) && SBUtils.__Global.CompareMem(FECDomainParameters.B, 0, Tmp, 0, FECDomainParameters.B?.Length ?? 0);

                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
                Result = Result && ((FECDomainParameters.N?.Length ?? 0) ==
                    (Tmp?.Length ?? 0)) && SBUtils.__Global.CompareMem(FECDomainParameters.N, 0, Tmp, 0, FECDomainParameters.N?.Length ?? 0);

                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
                Result = Result && ((FECDomainParameters.X?.Length ?? 0) ==
                    (Tmp?.Length ?? 0)) && SBUtils.__Global.CompareMem(FECDomainParameters.X, 0, Tmp, 0, FECDomainParameters.X?.Length ?? 0);

                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
                Result = Result && ((FECDomainParameters.Y?.Length ?? 0) ==
                    (Tmp?.Length ?? 0)) && SBUtils.__Global.CompareMem(FECDomainParameters.Y, 0, Tmp, 0, FECDomainParameters.Y?.Length ?? 0);

                // Secret and public EC parts are compared after the domain values; a mismatch
                // anywhere makes the result false.
                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);

                Result = Result && ((FECD?.Length ?? 0) == (Tmp?.Length ?? 0)) &&
                    SBUtils.__Global.CompareMem(FECD, 0, Tmp, 0, FECD?.Length ?? 0);

                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);

                Result = Result && ((FECQX?.Length ?? 0) == (Tmp?.Length ?? 0)) &&
                    SBUtils.__Global.CompareMem(FECQX, 0, Tmp, 0, FECQX?.Length ?? 0);

                Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);

                Result = Result && ((FECQY?.Length ?? 0) == (Tmp?.Length ?? 0)) &&
                    SBUtils.__Global.CompareMem(FECQY, 0, Tmp, 0, FECQY?.Length ?? 0);
            } else
                Result = false;

            // For example, two RSA keys with the same modulus and exponent but different private
            // exponents give false.
            return Result;
        }

        /// <summary>
        /// Only the flag is set. The container is kept when Reset or DestroyPrivateKeyContainer
        /// runs later.
        /// </summary>
        public override void Persistentiate(TElCPParameters Params = null) {
            FDoPersistentiate = true;
        }

        public override void Update(TElCPParameters Params = null) {
            // does nothing
        }

        public override void Commit(TElCPParameters Params = null) {
            // does nothing
        }

        /// <summary>
        /// Builds a CNG ECC public key blob from FECQX and FECQY for the three NIST curves. Layout:
        /// magic at offset 0, coordinate length at 4, X at 8, then Y. Both lengths are
        /// little-endian dwords.
        /// </summary>
        public byte[] SaveCNGPublicKeyBlob() {

            // Non-EC keys are rejected before any field is read.
            if (!__Global.IsECAlgorithm(FAlgorithm))
                throw new EElWin32CryptoProviderError(88066, "Feature not available");

            int ActualLen, Len;
            byte[] X = null, Y = null, Q = default;
            uint Magic;


            // Both coordinates are required; an empty one means no public point has been set.
            ActualLen = FECQX?.Length ?? 0;
            Len = FECQY?.Length ?? 0;
            if ((ActualLen == 0) || (Len == 0))
                throw new EElWin32CryptoProviderError(88070, "Invalid key material");
            // The magic comes from the curve id. Custom or other named curves throw.
            if (FECDomainParameters.Curve == EC_CURVE_NIST_P256)
                Magic = MAGIC_ECDSA_PUBLIC_P256;
            else if (FECDomainParameters.Curve == EC_CURVE_NIST_P384)
                Magic = MAGIC_ECDSA_PUBLIC_P384;
            else if (FECDomainParameters.Curve == EC_CURVE_NIST_P521)
                Magic = MAGIC_ECDSA_PUBLIC_P521;
            else
                throw new EElWin32CryptoProviderError(88085, "Unsupported key material");

            // The shorter coordinate is padded at the front with zero bytes to the longer length,
            // so both fill equal slots. For example, a 31-byte X with a 32-byte Y gets one leading
            // zero.
            if (ActualLen < Len) {
                Y = SBUtils.__Global.CloneArray(FECQY);
                X = SBUtils.__Global.PrefixByteArray(FECQX, Len - ActualLen, 0);
                ActualLen = Len;
            } else if (Len < ActualLen) {
                X = SBUtils.__Global.CloneArray(FECQX);
                Y = SBUtils.__Global.PrefixByteArray(FECQY, ActualLen - Len, 0);
            } else {
                X = SBUtils.__Global.CloneArray(FECQX);
                Y = SBUtils.__Global.CloneArray(FECQY);
            }

            // Total size is 8 + 2 × length. For P-256 with 32-byte coordinates that is 72 bytes.
            SBUtils.__Global.SetLength(ref Q, 8 + 2 * ActualLen);
            SBUtils.__Global.SBMove(X, 0, Q, 8, ActualLen);
            SBUtils.__Global.SBMove(Y, 0, Q, 8 + ActualLen, ActualLen);
            // Header fields are written after the coordinates; their positions do not overlap, so
            // the order does not matter.
            SBUtils.__Global.GetByteArrayFromDWordLE(Magic, Q, 0);
            SBUtils.__Global.GetByteArrayFromDWordLE((uint)ActualLen, Q, 4);

            // The caller gets a new array; the key's own coordinate fields are not changed.
            return Q;
        }

        /// <summary>
        /// Returns the shared MetaClass instance that the provider uses to create keys of this
        /// type.
        /// </summary>
        public override TElCustomCryptoKey.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

		/// <summary>
		/// Converts SBB mode of operation to a Win32 compatible cipher mode identifier.
		/// </summary>
		/// <param name="SBBMode">SBB mode of operation.</param>
		private static uint SBBModeToWin32Mode( int SBBMode ) {
			// Zero stands for an unmapped mode; AcquireKeyObject passes it on to KP_MODE without
			// checking.
			uint result;

			switch (SBBMode) {
				// The default mode is treated as CBC, so a key set up without an explicit mode
				// uses CBC.
				case MODE_DEFAULT: case MODE_CBC:
					result = CRYPT_MODE_CBC;
					break;

				// For example, the library's CFB8 (3) maps to the native CFB value (4).
				case MODE_CFB8:
					result = CRYPT_MODE_CFB;
					break;

				case MODE_ECB:
					result = CRYPT_MODE_ECB;
					break;

				default:
					// Any number not listed, including MODE_BLOCK, maps to 0.
					result = 0; // unknown
					break;
			}

			return result;
		}

        /// <summary>
        /// Factory descriptor for TElWin32CryptoKey: it reports the concrete type and creates
        /// instances bound to a given provider.
        /// </summary>
        public class MetaClass : TElCustomCryptoKey.MetaClass
        {
            /// <summary>
            /// The single instance, created once by the static constructor.
            /// </summary>
            public static readonly MetaClass Instance;

            /// <summary>
            /// Protected so that only the static constructor and subclasses create instances.
            /// </summary>
            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElWin32CryptoKey);
            }

            /// <summary>
            /// Each call creates a new key in its reset state, bound to CryptoProvider.
            /// </summary>
            public override object @new(TElCustomCryptoProvider CryptoProvider)
            {
                return new TElWin32CryptoKey(CryptoProvider);
            }

        }
    }
}
