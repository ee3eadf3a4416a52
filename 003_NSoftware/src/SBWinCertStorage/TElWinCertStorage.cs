/*
 * Presents Windows certificate stores (system, physical, registry, LDAP, or one in-memory store)
 * as a certificate storage. Open opens each configured store through the platform certificate API
 * and duplicates every certificate context it enumerates into FCtxList, adding a parallel
 * FStoreIndexes entry. It then pads FList with nulls so GetCertificates can build wrapper objects
 * lazily. Edits to the store lists, the storage type or the access type reopen everything through
 * HandleStoresChange. Adding a certificate opens a target store and writes the encoded
 * certificate. It can then attach a private key, either imported into a fresh key container or
 * bound to an existing container found by comparing RSA keys. After that the storage is reopened.
 * The static helpers and the nested MetaClass turn settings into API flag and provider values and
 * enumerate the available stores.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBMSKeyBlob;
using SBX509;
using SBRSA;
using SBAlgorithmIdentifier;
using SBStrUtils;
using SBCryptoProv;
using SBCryptoProvWin32;
using SBWinCrypt;
using SBCustomCertStorage;
using SBTypes;
using SBStringList;
using SBBaseClasses;
using SBLists;
using static SBUtils.__Global;
using static SBMSKeyBlob.__Global;
using static SBRSA.__Global;
using static SBStrUtils.__Global;
using static SBCryptoProvWin32.__Global;
using static SBWinCrypt.__Global;
using static SBBaseClasses.__Global;

namespace SBWinCertStorage
{
    [PopulateAsyncMethods(true)]
    public partial class TElWinCertStorage : TElCustomCertStorage
    {
        /// <summary>
        /// Wrapper cache, one slot per entry of FCtxList at the same index. A null slot means the
        /// wrapper for that context has not been built yet. GetCertificates fills slots on first
        /// access, and ClearInfo frees the built ones.
        /// </summary>
        protected internal SBLists.TSBDisposableObjectList FList;
        /// <summary>
        /// Names of the system stores, registry paths or LDAP names to open, depending on
        /// FStorageType. Its OnChange event reopens the storage.
        /// </summary>
        private TElStringList FStores;
        /// <summary>
        /// Physical store names combined with every system store name when StorageType is stSystem.
        /// Registry and LDAP modes ignore this list when opening.
        /// </summary>
        private TElStringList FPhysicalStores;
        private TSBStorageType FStorageType;
        private TSBStorageAccessType FAccessType;
        private TSBStorageProviderType FProvider;
        private Boolean FReadOnly;
        private Boolean FAllowDuplicates;
        /// <summary>
        /// Certificate context handles owned by this object, each obtained through
        /// CertDuplicateCertificateContext. They are released in ClearInfo, in Open's memory
        /// refresh, and one at a time in Remove.
        /// </summary>
        private ArrayList FCtxList; // IntPtr
        /// <summary>
        /// For each entry of FCtxList, the index of the store it came from. In the plain branch
        /// this is an index into FStores. In physical mode it is an index into the flattened
        /// system×physical list, which is i * PhysicalStores.Count + j. GetCertificates turns it
        /// back into a StorageName.
        /// </summary>
        private ArrayList FStoreIndexes;
        /// <summary>
        /// Open store handles, one slot per store that Open tried, with a zero slot where opening
        /// failed. Memory mode uses exactly one slot, and that single-slot length is how Open and
        /// InternalAdd recognise an existing memory store. The array is also handed pinned to the
        /// selection dialogs.
        /// </summary>
        private IntPtr[] FSystemStoresCtx;
        /// <summary>
        /// When set, InternalAdd retries a system store that CertOpenStore could not open through
        /// CertOpenSystemStore.
        /// </summary>
        private Boolean FTryCurrentUser;
        private TElCustomCryptoProvider FCryptoProvider;
        /// <summary>
        /// Every wrapper built by CertContextToSBB and GetCertificates gets the assigned
        /// CryptoProvider, or Win32CryptoProvider() when none is assigned.
        /// </summary>
        private TElCustomCryptoProvider GetSuitableCryptoProvider()
        {
            if (FCryptoProvider != null)
                return FCryptoProvider;
            else
                return Win32CryptoProvider();
        }
        /// <summary>
        /// Maps an access type to the store-location value used as the flags of CertOpenStore,
        /// CertEnumSystemStore and CertEnumPhysicalStore. All listed values sit in the high 16
        /// bits, so callers can OR in lower bits such as the read-only bit. For example,
        /// atLocalMachine with ReadOnly set gives 0x00020000 | 0x00008000 = 0x00028000. Any access
        /// type not listed yields 0.
        /// </summary>
        private static UInt32 SetupAccessRights(TSBStorageAccessType Access)
        {
            UInt32 ret;
            switch (Access)
            {
                case TSBStorageAccessType.atCurrentService:
                    ret = 0x00040000;
                    break;
                case TSBStorageAccessType.atCurrentUser:
                    ret = 0x00010000;
                    break;
                case TSBStorageAccessType.atCurrentUserGroupPolicy:
                    ret = 0x00070000;
                    break;
                case TSBStorageAccessType.atLocalMachine:
                    ret = 0x00020000;
                    break;
                case TSBStorageAccessType.atLocalMachineEnterprise:
                    ret = 0x00090000;
                    break;
                case TSBStorageAccessType.atLocalMachineGroupPolicy:
                    ret = 0x00080000;
                    break;
                case TSBStorageAccessType.atServices:
                    ret = 0x00050000;
                    break;
                case TSBStorageAccessType.atUsers:
                    ret = 0x00060000;
                    break;
                default:
                    ret = 0;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Returns the provider name handed to CryptAcquireContext. Types not listed (ptDefault
        /// among them) return an empty string. Every caller turns that into null, so the acquire
        /// call receives no provider name and the provider type alone selects the provider.
        /// </summary>
        private static String GetProviderString(TSBStorageProviderType Prov)
        {
            switch (Prov)
            {
                case TSBStorageProviderType.ptBaseDSSDH:
                    return "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider";
                case TSBStorageProviderType.ptBaseDSS:
                    return "Microsoft Base DSS Cryptographic Provider";
                case TSBStorageProviderType.ptBase:
                    return "Microsoft Base Cryptographic Provider v1.0";
                case TSBStorageProviderType.ptRSASchannel:
                    return "Microsoft RSA SChannel Cryptographic Provider";
                case TSBStorageProviderType.ptRSASignature:
                    return "Microsoft RSA Signature Cryptographic Provider";
                case TSBStorageProviderType.ptEnhancedDSSDH:
                    return "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider";
                case TSBStorageProviderType.ptEnhancedRSAAES:
                    return "Microsoft Enhanced RSA and AES Cryptographic Provider";
                case TSBStorageProviderType.ptEnhanced:
                    return "Microsoft Enhanced Cryptographic Provider v1.0";
                case TSBStorageProviderType.ptBaseSmartCard:
                    return "Microsoft Base Smart Card Crypto Provider";
                case TSBStorageProviderType.ptStrong:
                    return "Microsoft Strong Cryptographic Provider";
                case TSBStorageProviderType.ptCryptoProGOST94:
                    return "Crypto-Pro GOST R 34.10-94 Cryptographic Service Provider";
                case TSBStorageProviderType.ptCryptoProGOST2001:
                    return "Crypto-Pro GOST R 34.10-2001 Cryptographic Service Provider";
            }
            return "";
        }
        /// <summary>
        /// Returns the provider type number passed to CryptAcquireContext and stored in key
        /// property records. Named providers map to fixed values. Any other type falls to the
        /// default branch, which decides by Alg: 0 gives 1, 4 gives 3, 23 gives 71, 24 gives 75,
        /// anything else gives 13. For example, ptDefault with Alg 23 yields 71, the same as
        /// ptCryptoProGOST94. ListKeyContainers and DeleteKeyContainer pass Alg 0, so a provider
        /// that falls into the default branch resolves to type 1 there.
        /// </summary>
        private static UInt32 GetProviderType(TSBStorageProviderType Prov, int Alg)
        {
            switch (Prov)
            {
                case TSBStorageProviderType.ptBaseDSSDH:
                    return 13;
                case TSBStorageProviderType.ptBaseDSS:
                    return 3;
                case TSBStorageProviderType.ptRSASchannel:
                    return 12;
                case TSBStorageProviderType.ptRSASignature:
                    return 2;
                case TSBStorageProviderType.ptEnhancedDSSDH:
                    return 13;
                case TSBStorageProviderType.ptEnhancedRSAAES:
                    return 24;
                case TSBStorageProviderType.ptCryptoProGOST94:
                    return 71;
                case TSBStorageProviderType.ptCryptoProGOST2001:
                    return 75;
                default:
                    if (Alg == 0)
                        return 1;
                    if (Alg == 4)
                        return 3;
                    if (Alg == 23)
                        return 71;
                    if (Alg == 24)
                        return 75;
                    return 13;
            }
        }

        /// <summary>
        /// Copies the given names into the existing list instead of replacing it, so the OnChange
        /// subscription made in the constructor stays attached.
        /// </summary>
        private void SetPhysicalStores(TElStringList Value)
        {
            FPhysicalStores.Assign(Value);
        }

        /// <summary>
        /// Same copy-into-existing-list approach as SetPhysicalStores, keeping the
        /// HandleStoresChange subscription on FStores.
        /// </summary>
        private void SetStores(TElStringList Value)
        {
            FStores.Assign(Value);
        }

        /// <summary>
        /// Nothing happens when the value is unchanged. Switching to memory clears first, which
        /// empties FSystemStoresCtx. Otherwise a single handle left from a system store could pass
        /// Open's length-one test and be treated as the memory store. A reopen follows only when
        /// there are stores to open or the type is memory. For example, going from stSystem to
        /// stRegistry with no store names just records the new type.
        /// </summary>
        private void SetStorageType(TSBStorageType Value)
        {
            if (FStorageType != Value)
            {
                FStorageType = Value;
                if (FStorageType == TSBStorageType.stMemory)
                    ClearInfo();
                if (FStores.Count > 0 || FStorageType == TSBStorageType.stMemory)
                    HandleStoresChange(null);
            }
        }

        /// <summary>
        /// Records the new access type and reopens only when store names exist, because the access
        /// rights are applied only when stores are opened. A memory storage with no names is
        /// therefore not reopened.
        /// </summary>
        private void SetAccessType(TSBStorageAccessType Value)
        {
            if (FAccessType != Value)
            {
                FAccessType = Value;
                if (FStores.Count > 0)
                    HandleStoresChange(null);
            }
        }

        /// <summary>
        /// Rebuilds the certificate list from the platform stores. Non-memory types start from
        /// ClearInfo. Memory mode keeps its store handle and re-enumerates it. Under the write lock
        /// one of three branches opens stores, and every certificate context found is duplicated
        /// into FCtxList with its store index. If not a single store handle could be obtained, an
        /// exception is raised after the lock is released.
        /// </summary>
        protected internal void Open()
        {
            IntPtr Ctx, hStore, OpenCtx, pStoreName;
            Int32 i;
            Int32 idx = 0;
            Boolean newStore;
            UInt32 flag;

            if (FStorageType != TSBStorageType.stMemory)
                ClearInfo();

            // With no store names and a non-memory type, the storage stays empty after ClearInfo
            // and no exception is raised.
            if ((FStores.Count == 0) && (FStorageType != TSBStorageType.stMemory))
                return;

            // The location flags come through MetaClass so an overriding MetaClass can change
            // them. The read-only bit is added when ReadOnly is set.
            flag = MetaClass.Instance.SetupAccessRights(FAccessType);
            if (FReadOnly)
                flag |= 0x00008000;
            // Stays true until some store handle is obtained. At the end, true means nothing
            // opened and Open throws.
            newStore = true;
            // The write lock covers clearing and refilling the three index-aligned lists, so
            // GetCertificates (which takes the read lock) never sees them out of step. It is
            // released in finally before the failure exception is thrown.
            FSharedResource.WaitToWrite();
            try
            {
                Ctx = IntPtr.Zero;
                if (FStorageType == TSBStorageType.stMemory)
                {
                    // The memory store is created on the first Open and parked in slot 0. Later
                    // Opens re-enumerate that same store, so certificates added to it by
                    // InternalAdd stay visible.
                    if (FSystemStoresCtx == null || FSystemStoresCtx.Length != 1)
                    {
                        hStore = CertOpenStore("Memory", 0, 0, 0, IntPtr.Zero);
                        if (hStore != IntPtr.Zero)
                        {
                            SetLength(ref FSystemStoresCtx, 1);
                            FSystemStoresCtx[0] = hStore;
                            newStore = false;
                        }
                    }
                    else
                    {
                        // update certificate list without storage reopen
                        hStore = FSystemStoresCtx[0];
                        // Because the memory path skips ClearInfo, the old contexts and wrappers
                        // are freed here before the store is enumerated again.
                        if (hStore != IntPtr.Zero)
                        {
                            newStore = false;
                            for (i = FList.Count - 1; i >= 0; i--)
                            {
                                if (FList[i] != null)
                                    ((TElX509Certificate)FList[i]).Free();
                                if (FCtxList[i] != null)
                                    CertFreeCertificateContext((IntPtr)FCtxList[i]);
                            }
                            FList.Clear();
                            FCtxList.Clear();
                            FStoreIndexes.Clear();
                            // Enumeration hands each previous context back to
                            // CertEnumCertificatesInStore, which frees it. Each context is
                            // therefore duplicated to keep a reference of its own before moving
                            // on.
                            Ctx = CertEnumCertificatesInStore(hStore, IntPtr.Zero);
                            while (Ctx != IntPtr.Zero)
                            {
                                OpenCtx = CertDuplicateCertificateContext(Ctx);
                                FCtxList.Add(OpenCtx);
                                // The memory store is the only store here, so every entry records
                                // store index 0.
                                FStoreIndexes.Add(idx);
                                Ctx = CertEnumCertificatesInStore(hStore, Ctx);
                            }
                        }
                    }
                }
                else if (FPhysicalStores.Count == 0 || FStorageType == TSBStorageType.stRegistry || FStorageType == TSBStorageType.stLDAP)
                {
                    // One slot per name. A store that fails to open leaves zero in its slot, so
                    // slot i still matches FStores[i].
                    SetLength(ref FSystemStoresCtx, FStores.Count); 
                    for (i = 0; i <= FStores.Count - 1; i++)
                    {
                        // System stores are opened by name. If CertOpenStore throws and
                        // DefaultExceptionHandler does not ask for a rethrow, that store is simply
                        // skipped as unopened.
                        if (FStorageType == TSBStorageType.stSystem)
                        {
                            pStoreName = Marshal.StringToCoTaskMemUni(FStores[i]);
                            try
                            {
                                hStore = CertOpenStore("System", 1, 0, flag, pStoreName);
                            }
                            catch (Exception E)
                            {
                                if (DefaultExceptionHandler(E, InternalObjectID))
                                    throw;
                                hStore = IntPtr.Zero;
                            }
                        }
                        else if (FStorageType == TSBStorageType.stRegistry)
                            hStore = OpenRegistryStore(FStores[i], flag);
                        else if (FStorageType == TSBStorageType.stLDAP)
                            hStore = OpenLDAPStore(FStores[i], flag);
                        else
                            hStore = IntPtr.Zero;
                        FSystemStoresCtx[i] = hStore;
                        if (hStore != IntPtr.Zero)
                        {
                            newStore = false;
                            Ctx = CertEnumCertificatesInStore(hStore, IntPtr.Zero);
                            while (Ctx != IntPtr.Zero)
                            {
                                OpenCtx = CertDuplicateCertificateContext(Ctx);
                                FCtxList.Add(OpenCtx);
                                // The store index i equals the FStores position. GetCertificates
                                // uses it to fill StorageName when no physical stores are set.
                                FStoreIndexes.Add(i);
                                Ctx = CertEnumCertificatesInStore(hStore, Ctx);
                            }
                        }
                    }
                }
                else
                {
                    // Physical branch: every system store is combined with every physical store.
                    // With Stores {A, B} and PhysicalStores {P1, P2}, sl becomes A\P1, A\P2, B\P1,
                    // B\P2. A certificate found in B\P1 is recorded with store index 2.
                    SetLength(ref FSystemStoresCtx, FStores.Count * FPhysicalStores.Count);
                    TElStringList sl = new TElStringList();
                    for (i = 0; i <= FStores.Count - 1; i++)
                    {
                        for (Int32 j = 0; j <= FPhysicalStores.Count - 1; j++)
                            sl.Add(FStores[i] + "\\" + FPhysicalStores[j]);
                    }
                    for (i = 0; i <= sl.Count - 1; i++)
                    {
                        // The Unicode copy of the name is freed in the finally block whether or
                        // not the store opens.
                        pStoreName = Marshal.StringToCoTaskMemUni(sl[i]);
                        try
                        {
                            // A zero handle leaves the slot empty and adds no certificates. Open
                            // does not fail as long as any other combination opened.
                            hStore = CertOpenStore("Physical", 1, 0, flag, pStoreName);
                            FSystemStoresCtx[i] = hStore;
                            if (hStore != IntPtr.Zero)
                            {
                                newStore = false;
                                Ctx = CertEnumCertificatesInStore(hStore, IntPtr.Zero);
                                while (Ctx != IntPtr.Zero)
                                {
                                    OpenCtx = CertDuplicateCertificateContext(Ctx);
                                    FCtxList.Add(OpenCtx);
                                    FStoreIndexes.Add(i);
                                    Ctx = CertEnumCertificatesInStore(hStore, Ctx);
                                }
                            }
                        }
                        finally
                        {
                            Marshal.FreeCoTaskMem(pStoreName);
                        }
                    }
                }
                if (Ctx != IntPtr.Zero)
                    CertFreeCertificateContext(Ctx);
                // keep FList as long as the context list
                while (FList.Count < FCtxList.Count)
                    FList.Add(null);
                // Set after every change to the certificate set: here, in ClearInfo, InternalAdd
                // and Remove.
                FRebuildChains = true;
            }
            finally
            {
                FSharedResource.Done();
            }
            // Raised only when every store failed to open. In memory mode an existing memory
            // handle always counts as opened.
            if (newStore)
                throw new EElCertStorageError("Failed to open storage");
        }

        /// <summary>
        /// Opens a certificate store kept under a registry key. Name must contain one of the five
        /// root names listed in Subs. The first one found by StringIndexOf selects the predefined
        /// key at the same position in Predefs. The rest of Name, taken by StringSubstring at
        /// offset 1 + the root's length, is the subkey path. An unknown root or a failed
        /// RegOpenKeyEx returns a zero handle.
        /// </summary>
        protected internal IntPtr OpenRegistryStore(string Name, UInt32 UserRights)
        {
            UInt32 hKey1;
            Int32 i, ikey;
            string SubKey1 = null;
            // Subs and Predefs are parallel arrays: entry i of one names the root whose predefined
            // key handle is entry i of the other.
            string[] Subs = {"HKEY_CLASSES_ROOT", "HKEY_CURRENT_CONFIG", "HKEY_CURRENT_USER", "HKEY_LOCAL_MACHINE",
                             "HKEY_USERS"};
            UInt32[] Predefs = {0x80000000, 0x80000005, 0x80000001, 0x80000002, 
                                0x80000003};

            hKey1 = 0;
            ikey = -1;
            IntPtr result = IntPtr.Zero;
            // Roots are tested in array order and the first match wins, even if the root name
            // occurs somewhere other than the start of Name.
            for (i = 0; i <= 4; i++)
            {
                if (StringIndexOf(Name, Subs[i]) >= 0)
                {
                    ikey = i;
                    SubKey1 = StringSubstring(Name, 1 + Subs[i].Length);
                    break;
                }
            }
            if (ikey == -1)
                return result;
            if (RegOpenKeyEx(Predefs[ikey], SubKey1, 0, 0x00020019, ref hKey1) != 0)
                return result;
            try
            {
                // The store is opened on the open key handle, with the caller's rights plus an
                // extra flag bit. If the call throws and the handler does not rethrow, the result
                // becomes zero and the key is still closed below.
                result = CertOpenStore2(new IntPtr(4), 65537, 0, UserRights | 0x00004000, new IntPtr((int)hKey1));
            }
            catch (Exception E)
            {
                if (DefaultExceptionHandler(E, InternalObjectID))
                    throw;
                result = IntPtr.Zero;
            }
            RegCloseKey(hKey1);
            return result;
        }

        /// <summary>
        /// Opens an LDAP store, with Name passed as a Unicode string. The unmanaged copy of the
        /// name is freed in the finally block, and the store handle (zero on failure) is returned
        /// as-is.
        /// </summary>
        protected internal IntPtr OpenLDAPStore(string Name, UInt32 UserRights)
        {
            IntPtr aname = new IntPtr(0);
            try
            {
                aname = Marshal.StringToCoTaskMemUni(Name);
                return CertOpenStore("Ldap",
                    65537, 0, UserRights | 0x00004000, aname);
            }
            finally
            {
                Marshal.FreeCoTaskMem(aname);
            }
        }

        /// <summary>
        /// Releases everything Open built: each built wrapper, each duplicated context and every
        /// store handle. It then empties the three lists and leaves a zero-length handle array. It
        /// relies on FList being as long as FCtxList, which Open's null padding guarantees.
        /// </summary>
        protected internal void ClearInfo()
        {
            Int32 i;

            FSharedResource.WaitToWrite();
            try
            {
                // Walks both lists backwards with one index. Nulls in FList mark wrappers that
                // were never built.
                for (i = FList.Count - 1; i >= 0; i--)
                {
                    if (FList[i] != null)
                        ((TElX509Certificate)FList[i]).Free();
                    if (FCtxList[i] != null)
                        CertFreeCertificateContext((IntPtr)FCtxList[i]);
                }
                for (i = (FSystemStoresCtx != null ? FSystemStoresCtx.Length : 0) - 1; i >= 0; i--)
                    CertCloseStore(FSystemStoresCtx[i], 0);
                // An empty array rather than null, so Open's memory branch sees Length != 1 and
                // creates a fresh memory store.
                FSystemStoresCtx = new IntPtr[0];
                FList.Clear();
                FCtxList.Clear();
                FStoreIndexes.Clear();
                FRebuildChains = true;
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// Wired to OnChange of both name lists and also called by the setters and by InternalAdd.
        /// The sender is ignored and the storage is always fully reopened.
        /// </summary>
        protected internal void HandleStoresChange(object Sender)
        {
            Open();
        }

        /// <summary>
        /// Loads a private key exported from a key handle into Cert. The first CryptExportKey call
        /// passes a null buffer only to learn the blob length, and the second fills the buffer. A
        /// null Cert, a failed export or a parse error all give false.
        /// </summary>
        protected internal Boolean LoadPrivateKey(TElX509Certificate Cert, int Key)
        {
            UInt32 blobLen;
            IntPtr blob;
            Byte[] pblob = null;
            Byte[] DecodedKey;
            Int32 i, j;
            Boolean result = true;
            if (Cert == null)
            {
                result = false;
                return result;
            }
            blobLen = 0;
            // Get key length
            CryptExportKey(Key, 0, 7, 0, IntPtr.Zero, ref blobLen);
            // Allocate memory for key

            blob = Marshal.AllocCoTaskMem((Int32)blobLen);
            try
            {
                // Export key
                if (CryptExportKey(Key, 0, 7, 0, blob, ref blobLen) != 0)
                {
                    i = 0;
                    SetLength(ref pblob, (Int32)blobLen);
                    Marshal.Copy(blob, pblob, 0, (Int32)blobLen);
                    DecodedKey = null;
                    // ParseMSKeyBlob runs twice. The first call, with a null output buffer,
                    // reports the decoded size in i; the buffer is sized to i; the second call
                    // decodes, returning 0 on success.
                    ParseMSKeyBlob(pblob, ref DecodedKey, ref i, out j);
                    SetLength(ref DecodedKey, i);
                    int lResult = ParseMSKeyBlob(pblob, ref DecodedKey, ref i, out j);
                    if (lResult == 0)
                        Cert.LoadKeyFromBuffer(DecodedKey);
                    else
                        result = false;
                }
                else
                    result = false;
            }
            finally
            {
                Marshal.FreeCoTaskMem(blob);
            }
            return result;
        }

        /// <summary>
        /// Imports the certificate's private key into a newly created key container and records
        /// that container on the certificate context. Steps: read the key from Cert, create a
        /// container named by a fresh GUID, pick the provider from the key algorithm, convert the
        /// key to a platform key blob, and import it with the requested exportable and protected
        /// bits. Finally, write a key-provider record as context property 2. Each failure throws
        /// with the Win32 error number.
        /// </summary>
        protected internal void SetPrivateKeyForCertificate(IntPtr Context, TElX509Certificate Cert, Boolean Exportable = true,
            Boolean Protected = true)
        {
            IntPtr Prov2, pHandle, hDerivedKey, hHashKey, wszProvNamePointer;
            Guid curId;
            GCHandle hnd;
            uint ProvType, flagsOut, ExitCode, KeyAlg;
            GCHandle KeyProvHandle;
            _CRYPT_KEY_PROV_INFO KeyProvInfo;
            Int32 exportType;
            string ProvName, ContName;
            Byte[] Blob = null;
            Byte[] Blob2 = null;
            UInt32 dummy;
            Byte[] RC2Key = null;
            GCHandle RC2KeyHandle;
            Int32 res, KeyLen;

            pHandle = IntPtr.Zero;
            hDerivedKey = IntPtr.Zero;
            hHashKey = IntPtr.Zero;

            SetLength(ref RC2Key, 0);
            KeyLen = 0;
            SetLength(ref Blob, KeyLen);
            
            // The first SaveKeyToBuffer call with an empty buffer reports the needed length in
            // KeyLen. Zero means the certificate holds no usable private key, so the method throws
            // before any container is created.
            Cert.SaveKeyToBuffer(ref Blob, ref KeyLen);
            if (KeyLen == 0)
                throw new EElCertStorageError("Failed to retrieve certificate private key");
            SetLength(ref Blob, KeyLen);
            Cert.SaveKeyToBuffer(ref Blob, ref KeyLen);
            SetLength(ref Blob, KeyLen);

            Prov2 = IntPtr.Zero;
            // Create key container for conversion
            curId = CoCreateGuid();
            // Format "B" gives the GUID in braces, for example
            // {0f8fad5b-d9cb-469f-a165-70867728950e}. Each call therefore creates a container
            // whose name is not already in use.
            ContName = curId.ToString("B");
            if ((Cert.PublicKeyAlgorithmIdentifier is TElRSAAlgorithmIdentifier) ||
                (Cert.PublicKeyAlgorithmIdentifier is TElDSAAlgorithmIdentifier) ||
                (Cert.PublicKeyAlgorithmIdentifier is TElGOST3410AlgorithmIdentifier))
            {
                // GOST keys (CertAlgorithmId 23 or 24) always use the fixed GOST provider name and
                // type, whatever the Provider property says. Other RSA, DSA and GOST keys use the
                // configured Provider.
                if (SBX509.__Global.CertAlgorithmId(Cert.PublicKeyAlgorithm) == 23)
                {
                    ProvName = "Crypto-Pro GOST R 34.10-94 Cryptographic Service Provider";
                    ProvType = 71;
                }
                else if (SBX509.__Global.CertAlgorithmId(Cert.PublicKeyAlgorithm) == 24)
                {
                    ProvName = "Crypto-Pro GOST R 34.10-2001 Cryptographic Service Provider";
                    ProvType = 75;
                }
                else
                {
                    ProvName = MetaClass.Instance.GetProviderString(FProvider);
                    ProvType = MetaClass.Instance.GetProviderType(FProvider, Cert.PublicKeyAlgorithm);
                }
            }
            else
                throw new EElCertStorageError("Failed to retrieve certificate private key");
            // An empty provider name becomes null, leaving the choice to the provider type.
            if ((ProvName == null) || (ProvName.Length == 0))
                ProvName = null;

            // Current-user, current-user group policy and current-service access use flag 0. Every
            // other location uses 32. The same value goes into KeyProvInfo.dwFlags below, so the
            // stored record points at the same key set the container was created in.
            switch (AccessType)
            {
                case TSBStorageAccessType.atCurrentUser:
                case TSBStorageAccessType.atCurrentUserGroupPolicy:
                case TSBStorageAccessType.atCurrentService:
                    flagsOut = 0;
                    break;
                default:
                    flagsOut = 32;
                    break;
            }

            // Bit 8 is combined with the location flag when acquiring the new GUID-named
            // container.
            if (CryptAcquireContext(ref Prov2, ContName, ProvName, ProvType,
                8 | flagsOut) == 0)
            {
                ExitCode = (uint)Marshal.GetLastWin32Error();
                throw new EElCertStorageError("Win32 error " + ExitCode.ToString());
            }

            exportType = 0;
            SetLength(ref Blob2, 0);

            // Same size-probe pattern: the first WriteMSKeyBlobEx call leaves the required size in
            // exportType, the buffer is resized, and the second call writes the blob. A false
            // result there means the key could not be converted.
            WriteMSKeyBlobEx(Blob, ref Blob2, ref exportType, Cert.PublicKeyAlgorithmIdentifier);
            SetLength(ref Blob2, exportType);
            if (!WriteMSKeyBlobEx(Blob, ref Blob2, ref exportType, Cert.PublicKeyAlgorithmIdentifier))
                throw new EElCertStorageError("Invalid private key");

            // Import flags: bit 1 when Exportable, bit 2 when Protected. Both true gives 3, and
            // neither gives 0.
            Int32 flags = 0;
            if (Exportable)
                flags |= 1;
            if (Protected)
                flags |= 2;
            SetLength(ref Blob2, exportType);

            // GOST keys take an extra path before import. A hash is created over a fixed byte
            // string, a key is derived from it, and a 4-byte key parameter is set on that derived
            // key. The hash and the derived key are destroyed on both the success and the failure
            // path.
            if ((SBX509.__Global.CertAlgorithmId(Cert.PublicKeyAlgorithm) == 23) || (SBX509.__Global.CertAlgorithmId(Cert.PublicKeyAlgorithm) == 24))
            {
                CryptCreateHash(Prov2, 32798, 0, 0, ref hHashKey);
                RC2Key = BytesOfString("password");
                hnd = GCHandle.Alloc(RC2Key, GCHandleType.Pinned);
                try
                {
                    CryptHashData(hHashKey, Marshal.UnsafeAddrOfPinnedArrayElement(RC2Key, 0),
                        (UInt32)(RC2Key != null ? RC2Key.Length : 0), 0);
                }
                finally
                {
                    hnd.Free();
                }
                CryptDeriveKey(Prov2, 26142, hHashKey, 1, ref hDerivedKey);

                // The algorithm value is written little-endian: 26142 + 1 = 26143 = 0x661F gives
                // the bytes 1F 66 00 00.
                KeyAlg = 26143;
                SetLength(ref RC2Key, 4);
                RC2Key[0] = (Byte)(KeyAlg & 0xff);
                RC2Key[1] = (Byte)((KeyAlg >> 8) & 0xff);
                RC2Key[2] = (Byte)((KeyAlg >> 16) & 0xff);
                RC2Key[3] = (Byte)(KeyAlg >> 24);
                RC2KeyHandle = GCHandle.Alloc(RC2Key, GCHandleType.Pinned);
                try
                {
                    CryptSetKeyParam(hDerivedKey, 7, Marshal.UnsafeAddrOfPinnedArrayElement(RC2Key, 0), 0);
                }
                finally
                {
                    RC2KeyHandle.Free();
                }
                // The blob is pinned only for the import call and unpinned straight after, before
                // the result is checked.
                KeyProvHandle = GCHandle.Alloc(Blob2, GCHandleType.Pinned);
                res = (Int32)CryptImportKey(Prov2, Marshal.UnsafeAddrOfPinnedArrayElement(Blob2, 0),
                                   (UInt32)(Blob2 != null ? Blob2.Length : 0),
                                   0, (UInt32)flags, ref pHandle);
                KeyProvHandle.Free();
                // On failure the error code is read first, before the cleanup calls can overwrite
                // it. The hash, derived key and container handle are then released before
                // throwing.
                if (res == 0)
                {
                    ExitCode = (uint)Marshal.GetLastWin32Error();
                    CryptDestroyHash(hHashKey);
                    CryptDestroyKey(hDerivedKey);
                    CryptReleaseContext(Prov2, 0);
                    throw new EElCertStorageError("Win32 error " + ExitCode.ToString());
                }
                CryptDestroyHash(hHashKey);
                CryptDestroyKey(hDerivedKey);
            }
            else
            {
                KeyProvHandle = GCHandle.Alloc(Blob2, GCHandleType.Pinned);
                res = (Int32)CryptImportKey(Prov2, Marshal.UnsafeAddrOfPinnedArrayElement(Blob2, 0),
                                   (UInt32)(Blob2 != null ? Blob2.Length : 0),
                                   0, (UInt32)flags, ref pHandle);
                KeyProvHandle.Free();
                if (res == 0)
                {
                    ExitCode = (uint)Marshal.GetLastWin32Error();
                    CryptReleaseContext(Prov2, 0);
                    throw new EElCertStorageError("Win32 error " + ExitCode.ToString());
                }
            }

            // The record names the GUID container, the provider's actual name and type, the
            // location flag and key spec 1. The name is read back from the acquired context with
            // CryptGetProvParam parameter 4: first a size probe, then the read. It is read as ANSI
            // and stored as a Unicode copy.
            KeyProvInfo = new _CRYPT_KEY_PROV_INFO();
            KeyProvInfo.pwszContainerName = Marshal.StringToCoTaskMemUni(ContName);
            dummy = 0;
            CryptGetProvParam(Prov2, 4, IntPtr.Zero, ref dummy, 0);
            wszProvNamePointer = Marshal.AllocCoTaskMem((Int32)dummy);
            CryptGetProvParam(Prov2, 4, wszProvNamePointer, ref dummy, 0);
            ProvName = Marshal.PtrToStringAnsi(wszProvNamePointer);
            KeyProvInfo.pwszProvName = Marshal.StringToCoTaskMemUni(ProvName);
            KeyProvInfo.rgProvParam = IntPtr.Zero;
            KeyProvInfo.dwProvType = ProvType;
            KeyProvInfo.dwFlags = flagsOut;
            KeyProvInfo.cProvParam = 0;
            KeyProvInfo.dwKeySpec = 1;
            // The record is pinned so its address stays fixed while
            // CertSetCertificateContextProperty reads it.
            hnd = GCHandle.Alloc(KeyProvInfo, GCHandleType.Pinned);
            // On failure the pin, key handle and context are released before throwing. On success
            // the same three are released below. The key itself stays in its container.
            if (CertSetCertificateContextProperty(Context, 2, 0,
                            hnd.AddrOfPinnedObject()) == 0)
            {
                ExitCode = (uint)Marshal.GetLastWin32Error();
                hnd.Free();
                CryptDestroyKey(pHandle);
                CryptReleaseContext(Prov2, 0);
                throw new EElCertStorageError("Win32 error " + ExitCode.ToString());
            }
            hnd.Free();
            CryptDestroyKey(pHandle);
            CryptReleaseContext(Prov2, 0);
        }

        /// <summary>
        /// Binds the certificate context to a key container that already exists, as found by
        /// FindMatchingPrivateKey. Nothing is imported: only the key-provider record (property 2)
        /// is written, using the given container, provider type and key spec.
        /// </summary>
        protected internal void SetPrivateKeyForCertificate(IntPtr Context, string ProvName, string ContName,
            UInt32 ProvType, UInt32 KeySpec)
        {
            IntPtr hProv;
            _CRYPT_KEY_PROV_INFO KeyProvInfo;
            GCHandle hnd;
            string lpProvName;
            UInt32 flagsOut;
            Int32 ExitCode;
            hProv = IntPtr.Zero;
            lpProvName = ProvName;
            switch (AccessType)
            {
                case TSBStorageAccessType.atCurrentUser:
                case TSBStorageAccessType.atCurrentUserGroupPolicy:
                case TSBStorageAccessType.atCurrentService:
                    flagsOut = 0;
                    break;
                default:
                    flagsOut = 32;
                    break;
            }
            KeyProvInfo = new _CRYPT_KEY_PROV_INFO();
            KeyProvInfo.pwszContainerName = Marshal.StringToCoTaskMemUni(ContName);
            // Without a provider name, the container is acquired with the default provider for
            // ProvType just to read that provider's name (parameter 4, size probe then read). The
            // context is released right after.
            if ((lpProvName == null) || (lpProvName.Length == 0))
            {
                if (CryptAcquireContext(ref hProv, ContName, null, ProvType, flagsOut) == 0)
                {
                    ExitCode = Marshal.GetLastWin32Error();
                    throw new EElCertStorageError("Win32 error " + ExitCode.ToString());
                }
                // Detect provider name
                UInt32 dummy;
                IntPtr wszProvNamePointer;
                dummy = 0;
                CryptGetProvParam(hProv, 4, IntPtr.Zero, ref dummy, 0);
                wszProvNamePointer = Marshal.AllocCoTaskMem((Int32)dummy);
                CryptGetProvParam(hProv, 4, wszProvNamePointer, ref dummy, 0);
                lpProvName = Marshal.PtrToStringAnsi(wszProvNamePointer);
                CryptReleaseContext(hProv, 0);
            }
            // If no name could be determined, the record carries a zero pointer for the provider
            // name.
            if ((lpProvName != null) && (lpProvName.Length > 0))
                KeyProvInfo.pwszProvName = Marshal.StringToCoTaskMemUni(lpProvName);
            else
                KeyProvInfo.pwszProvName = IntPtr.Zero;
            KeyProvInfo.dwProvType = ProvType;
            KeyProvInfo.dwFlags = flagsOut;
            KeyProvInfo.cProvParam = 0;
            KeyProvInfo.rgProvParam = IntPtr.Zero;
            KeyProvInfo.dwKeySpec = KeySpec;
            hnd = GCHandle.Alloc(KeyProvInfo, GCHandleType.Pinned);
            if (CertSetCertificateContextProperty(Context, 2, 0,
                            hnd.AddrOfPinnedObject()) == 0)
            {
                ExitCode = Marshal.GetLastWin32Error();
                hnd.Free();
                throw new EElCertStorageError("Win32 error " + ExitCode.ToString());
            }
            hnd.Free();
        }

        /// <summary>
        /// Decides whether a key handle holds the same RSA public key as the certificate. If
        /// CryptGetKeyParam parameter 26 reports a nonzero size, the key is rejected without
        /// comparing. Otherwise the public blob is exported (type 6, size probe then export),
        /// parsed, decoded to modulus and exponent, stripped of leading zeros and compared byte for
        /// byte. Any failed step leaves the result false.
        /// </summary>
        protected internal Boolean KeyMatches(IntPtr Key, UInt32 KeySp, Byte[] CertRSAM, Byte[] CertRSAE)
        {
            Byte[] pblob = null;  
            Byte[] DecodedKey = null;
            UInt32 Size;
            Int32 ModulusLength, version, lResult;
            Int32 ExponentLength = 0;
            Byte[] Modulus = null;
            Byte[] PrivateExponent = null, PublicExponent = null;
            GCHandle hnd;
            UInt32 signFlag;
            Boolean res = false;
            Size = 0;
            CryptGetKeyParam(Key, 26, IntPtr.Zero, ref Size, 0);
            if (Size > 0)
                return res;
            Size = 0;
            CryptExportKey(Key, 0, 6, 0, IntPtr.Zero, ref Size);
            SetLength(ref pblob, (Int32)Size);
            hnd = GCHandle.Alloc(pblob, GCHandleType.Pinned);
            try
            {
                signFlag = CryptExportKey(Key, 0, 6, 0, 
                    Marshal.UnsafeAddrOfPinnedArrayElement(pblob, 0), ref Size);
            }
            finally
            {
                hnd.Free();
            }
            // signFlag changes meaning along the way. After CryptExportKey, nonzero means success.
            // After ParseMSKeyBlob and the DecodePublicKey mapping, 0 means success.
            if (signFlag != 0)
            {
                lResult = 0;
                SetLength(ref pblob, (Int32)Size);
                // Both parsing helpers are called twice. The first call reports the needed
                // lengths, the buffers are sized, and the second call fills them.
                ParseMSKeyBlob(pblob, ref DecodedKey, ref lResult, out version);
                SetLength(ref DecodedKey, lResult);
                signFlag = (uint)ParseMSKeyBlob(pblob, ref DecodedKey, ref lResult, out version);
                if (signFlag == 0)
                {
                    ModulusLength = 0;
                    SetLength(ref DecodedKey, lResult);
                    DecodePublicKey(DecodedKey, ref Modulus, ref ModulusLength, ref PublicExponent,
                        ref ExponentLength, ref PrivateExponent, true);
                    SetLength(ref Modulus, ModulusLength);
                    SetLength(ref PublicExponent, ExponentLength);
                    signFlag = DecodePublicKey(DecodedKey, ref Modulus, ref ModulusLength, ref PublicExponent,
                        ref ExponentLength, ref PrivateExponent, true) ? 0u : 1u;
                    if (signFlag == 0)
                    {
                        SetLength(ref Modulus, ModulusLength);
                        SetLength(ref PublicExponent, ExponentLength);

                        // Leading zeros are trimmed on both sides so padded and unpadded encodings
                        // compare equal. For example, a modulus of 00 C3 … matches a certificate
                        // modulus of C3 …. The certificate values are trimmed in
                        // FindMatchingPrivateKey.
                        Modulus = TrimLeadingZeros(Modulus);
                        PublicExponent = TrimLeadingZeros(PublicExponent);

                        res = (CompareMem(Modulus, CertRSAM) &&
                            CompareMem(PublicExponent, CertRSAE));
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Searches key containers for a private key matching the certificate's RSA public key.
        /// Only RSA certificates (CertAlgorithmId 0) are accepted; anything else throws. When no
        /// container name is proposed, every container is listed through a verification context
        /// first. Each container is then opened and its key spec 2 and key spec 1 keys are
        /// compared. The first match fills the ref outputs and returns true; without a match the
        /// outputs stay untouched and the result is false.
        /// </summary>
        protected internal Boolean FindMatchingPrivateKey(TElX509Certificate Certificate, string ProposedContainerName,
            ref String ContainerName, ref String ProvName, ref UInt32 ProvType, ref UInt32 KeySpec)
        {
            UInt32 flags, dummy, lProvType;
            string lProvName = null;
            string lContName;
            IntPtr wszProvNamePointer, hCont;
            IntPtr hProv;
            Byte[] CertRSAM = null, CertRSAE = null;
            int PrivateKeyBitLen, PublicKeyBitLen;
            string wszProvNamePointer2;
            TElStringList EnumContList;
            Int32 j;
            Boolean res = false;
            hCont = IntPtr.Zero;
            hProv = IntPtr.Zero;
            PrivateKeyBitLen = 0;
            PublicKeyBitLen = 0;

            // Check provider type must be RSA
            if (SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) != 0)
                throw new ESecureBlackboxError("Unsupported algorithm");

            PrivateKeyBitLen = 0;
            // GetRSAParams is called twice: first to learn the two lengths, then to fill arrays of
            // those sizes. The arrays are trimmed to the reported lengths afterwards.
            Certificate.GetRSAParams(ref CertRSAM, ref PrivateKeyBitLen, ref CertRSAE, ref PublicKeyBitLen);
            SetLength(ref CertRSAM, PrivateKeyBitLen);
            SetLength(ref CertRSAE, PublicKeyBitLen);
            Certificate.GetRSAParams(ref CertRSAM, ref PrivateKeyBitLen, ref CertRSAE, ref PublicKeyBitLen);
            SetLength(ref CertRSAM, PrivateKeyBitLen);
            SetLength(ref CertRSAE, PublicKeyBitLen);

            CertRSAM = TrimLeadingZeros(CertRSAM);
            CertRSAE = TrimLeadingZeros(CertRSAE);

            lProvName = MetaClass.Instance.GetProviderString(FProvider);
            lProvType = MetaClass.Instance.GetProviderType(FProvider, Certificate.PublicKeyAlgorithm);
            if ((lProvName == null) || (lProvName.Length == 0))
                lProvName = null;

            flags = 0;
            switch (AccessType)
            {
                case TSBStorageAccessType.atCurrentUser:
                case TSBStorageAccessType.atCurrentUserGroupPolicy:
                case TSBStorageAccessType.atCurrentService:
                    flags = 0;
                    break;
                default:
                    flags = 32;
                    break;
            }
            // connect to verification context
            flags |= 0xF0000000;
            if (CryptAcquireContext(ref hProv, "", lProvName, lProvType, flags) == 0)
            {
                Int32 ExitCode = Marshal.GetLastWin32Error();
                throw new EElCertStorageError("Win32 error " + ExitCode.ToString());
            }

            EnumContList = new TElStringList();
            try
            {
                if ((ProposedContainerName == null) || (ProposedContainerName.Length == 0))
                {
                    try
                    {
                        // buffer len for name of container
                        dummy = 0;
                        // Container names come from CryptGetProvParam parameter 2. Flag 1 fetches
                        // the first name and flag 2 each following one. Every fetch is a size
                        // probe followed by the read, and enumeration stops at the first failed
                        // read.
                        CryptGetProvParam(hProv, 2, IntPtr.Zero, ref dummy, 1);
                        wszProvNamePointer = Marshal.AllocCoTaskMem((Int32)dummy);
                        try
                        {
                            res = (CryptGetProvParam(hProv, 2, wszProvNamePointer, ref dummy,
                                1) != 0);
                            if (res)
                                wszProvNamePointer2 = Marshal.PtrToStringAnsi(wszProvNamePointer);
                            else
                                wszProvNamePointer2 = null;
                        }
                        finally
                        {
                            Marshal.FreeCoTaskMem(wszProvNamePointer);
                        }
                        while (res)
                        {
                            EnumContList.Add(wszProvNamePointer2);
                            dummy = 0;
                            CryptGetProvParam(hProv, 2, IntPtr.Zero, ref dummy, 2);
                            wszProvNamePointer = Marshal.AllocCoTaskMem((Int32)dummy);
                            try
                            {
                                res = (CryptGetProvParam(hProv, 2, wszProvNamePointer, ref dummy,
                                    2) != 0);
                                if (res)
                                    wszProvNamePointer2 = Marshal.PtrToStringAnsi(wszProvNamePointer);
                                else
                                    wszProvNamePointer2 = null;
                            }
                            finally
                            {
                                Marshal.FreeCoTaskMem(wszProvNamePointer);
                            }
                        }
                    }
                    finally
                    {
                        // disconnect current acquired context
                        CryptReleaseContext(hProv, 0);
                    }
                }
                else
                    EnumContList.Add(ProposedContainerName);
                for (j = 0; j <= EnumContList.Count - 1; j++)
                {
                    lContName = EnumContList[j];
                    if ((lContName == null) || (lContName.Length == 0))
                        lContName = null;
                    // The mask clears the top bits added for the verification context and keeps
                    // the location bit. For example, 0xF0000020 becomes 0x20, so each container is
                    // opened for real.
                    flags &= 0x0FFFFFFF;
                    if (CryptAcquireContext(ref hProv, lContName, lProvName, lProvType, flags) != 0)
                    {
                        try
                        {
                            // signing key
                            if (CryptGetUserKey(hProv, 2, ref hCont) != 0)
                            {
                                try
                                {
                                    res = KeyMatches(hCont, 2, CertRSAM, CertRSAE);
                                    if (res)
                                    {
                                        ContainerName = lContName;
                                        ProvName = lProvName;
                                        ProvType = lProvType;
                                        KeySpec = 2;
                                        break;
                                    }
                                }
                                finally
                                {
                                    // release acquired key
                                    CryptDestroyKey(hCont);
                                }
                            }
                            if (CryptGetUserKey(hProv, 1, ref hCont) != 0)
                            {
                                try
                                {
                                    res = KeyMatches(hCont, 1, CertRSAM, CertRSAE);
                                    if (res)
                                    {
                                        ContainerName = lContName;
                                        ProvName = lProvName;
                                        ProvType = lProvType;
                                        KeySpec = 1;
                                        break;
                                    }
                                }
                                finally
                                {
                                    // release acquired key
                                    CryptDestroyKey(hCont);
                                }
                            }
                        }
                        finally
                        {
                            CryptReleaseContext(hProv, 0);
                        }
                    }
                }
            }
            finally
            {
                object o = EnumContList;
                FreeAndNil(ref o);
                EnumContList = (TElStringList)o;
            }
            return res;
        }

        /// <summary>
        /// Does the shared work for every Add overload. The existing-key lookup comes first, so a
        /// missing key throws before any store is touched. The target store is opened according to
        /// StorageType and the encoded certificate is written. Then the key is attached either by
        /// import (CopyPrivateKey) or by binding. Finally the storage is reopened so the new
        /// certificate appears in the lists.
        /// </summary>
        protected internal void InternalAdd(TElX509Certificate Certificate, string StoreName, Boolean CopyPrivateKey,
            Boolean Exportable, Boolean Protected, Boolean BindToExistingPrivateKey, string PrivateKeyContainerName)
        {
            IntPtr hCertContext, CertCopy, OpenFunc;
            Byte[] PrivateKey;
            Int32 PrivKeyLen, ErrCode;
            UInt32 Err, AccessFlags, addDisp;
            String ContName, ProvName;
            UInt32 ProvType, KeySpec;

            hCertContext = IntPtr.Zero;
            ContName = null;
            ProvName = null;
            ProvType = 0;
            KeySpec = 0;

            if (BindToExistingPrivateKey)
            {
                if (!FindMatchingPrivateKey(Certificate, PrivateKeyContainerName, ref ContName, ref ProvName,
                    ref ProvType, ref KeySpec))
                    throw new ESecureBlackboxError("Matching private key not found");
            }

            FRebuildChains = true;
            AccessFlags = MetaClass.Instance.SetupAccessRights(FAccessType);
            if (FReadOnly)
                AccessFlags |= 0x00008000;
            if (StorageType == TSBStorageType.stSystem)
            {
                OpenFunc = Marshal.StringToCoTaskMemUni(StoreName);
                try
                {
                    CertCopy = CertOpenStore("System", 65537, 
                        0, AccessFlags, OpenFunc);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(OpenFunc);
                }
                // The fallback applies only to system stores and only when TryCurrentUser is set.
                if ((CertCopy == IntPtr.Zero) && (FTryCurrentUser))
                    CertCopy = CertOpenSystemStore(0, StoreName);
            }
            else if (FStorageType == TSBStorageType.stRegistry)
                CertCopy = OpenRegistryStore(StoreName, AccessFlags);
            else if (FStorageType == TSBStorageType.stLDAP)
                CertCopy = OpenLDAPStore(StoreName, AccessFlags);
            else if (StorageType == TSBStorageType.stMemory)
            {
                // Memory mode writes into the existing memory store when slot 0 holds one.
                // Otherwise it opens a new memory store for this call.
                if (FSystemStoresCtx == null || FSystemStoresCtx.Length != 1)
                    CertCopy = CertOpenStore("Memory", 0, 0, 0, IntPtr.Zero);
                else
                    CertCopy = FSystemStoresCtx[0];
            }
            else
                CertCopy = IntPtr.Zero;
            // With AllowDuplicates off, disposition 1 is used; with it on, 4.
            if (!FAllowDuplicates)
                addDisp = 1;
            else
                addDisp = 4;
            if (CertCopy != IntPtr.Zero)
            {
                // The encoded bytes are copied to unmanaged memory for the call and freed in
                // finally, before the result is examined.
                OpenFunc = Marshal.AllocCoTaskMem(Certificate.CertificateSize);
                try
                {
                    Marshal.Copy(Certificate.CertificateBinary, 0, OpenFunc, Certificate.CertificateSize);
                    Err = CertAddEncodedCertificateToStore(CertCopy, 1,
                        OpenFunc, (UInt32)Certificate.CertificateSize,
                        addDisp, ref hCertContext);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(OpenFunc);
                }
                // The error code is captured before CertCloseStore can change it. Error
                // -2146885627 becomes EElDuplicateCertError and any other code becomes
                // EElCertStorageError. The shared memory store is never closed here, because Open
                // keeps using it.
                if (Err == 0)
                {
                    ErrCode = Marshal.GetLastWin32Error();
                    if (FStorageType != TSBStorageType.stMemory)
                        CertCloseStore(CertCopy, 0);
                    if (ErrCode == -2146885627)
                        throw new EElDuplicateCertError(-2146885627, "Certificate already exists");
                    throw new EElCertStorageError(ErrCode, "Failed to add certificate to Windows storage due to error %d", ErrCode);
                }
                try
                {
                    // CopyPrivateKey takes precedence over binding. The public overloads never
                    // pass both as true. A certificate without a private key is added without one,
                    // and no error is raised.
                    if (CopyPrivateKey)
                    {
                        if (Certificate.PrivateKeyExists)
                        {
                            PrivKeyLen = 0;
                            // This only checks that a key can be read. SetPrivateKeyForCertificate
                            // reads the key again itself.
                            PrivateKey = EmptyArray();
                            Certificate.SaveKeyToBuffer(ref PrivateKey, ref PrivKeyLen);
                            if (PrivKeyLen == 0)
                                throw new EElCertStorageError(0, "Failed to retrieve certificate private key");
                            SetPrivateKeyForCertificate(hCertContext, Certificate, Exportable, Protected);
                        }
                    }
                    else if (BindToExistingPrivateKey)
                        SetPrivateKeyForCertificate(hCertContext, ProvName, ContName, ProvType, KeySpec);
                    Certificate.StorageName = StoreName;
                }
                finally
                {
                    // The context returned by the add call is always released, and non-memory
                    // stores are closed, whether or not the key step threw.
                    CertFreeCertificateContext(hCertContext);
                    if (FStorageType != TSBStorageType.stMemory)
                        CertCloseStore(CertCopy, 0);
                }
            }
            else
                throw new ESecureBlackboxError("Failed to open storage");
            // The storage is reopened so that FCtxList, FList and FStoreIndexes include the new
            // certificate.
            HandleStoresChange(FStores);
        }
        /// <summary>
        /// Builds a stand-alone wrapper from a context the caller still owns. The CERT_CONTEXT
        /// header is copied out, the encoded bytes are copied and loaded, and the context is
        /// duplicated into CertHandle so the wrapper holds its own reference. StorageName is left
        /// empty. A zero handle returns null. If an exception is swallowed by the handler, the
        /// half-built wrapper is freed and null is returned.
        /// </summary>
        protected internal TElX509Certificate CertContextToSBB(IntPtr Ctx)
        {
            CERT_CONTEXT ctxBuffer;
            Byte[] enc = null;
            TElX509Certificate result = null;
            if (Ctx == IntPtr.Zero)
                return result;
            result = new TElX509Certificate((TSBComponentBase)null);
            try
            {
                result.CryptoProvider = GetSuitableCryptoProvider();
                result.CertStorage = this;
                result.StorageName = "";
                ctxBuffer = new CERT_CONTEXT();
                Marshal.PtrToStructure(Ctx, ctxBuffer);
                SetLength(ref enc, (Int32)ctxBuffer.cbCertEncoded);
                Marshal.Copy(ctxBuffer.pbCertEncoded, enc, 0, (Int32)ctxBuffer.cbCertEncoded);
                try
                {
                    result.LoadFromBuffer(enc);
                }
                catch (Exception E) 
                {
                    if (DefaultExceptionHandler(E, InternalObjectID))
                        throw;
                }
                result.CertHandle = CertDuplicateCertificateContext(Ctx);
                result.BelongsTo = 1;
            }
            catch (Exception E)
            {
                if (DefaultExceptionHandler(E, InternalObjectID))
                    throw;
                object o = result;
                FreeAndNil(ref o);
                result = (TElX509Certificate)o;
            }
            return result;
        }

        /// <summary>
        /// Shows the platform selection dialog over every open store handle. Chosen certificates
        /// land in a temporary memory store, which is then enumerated. Each certificate is
        /// converted to a wrapper, added to SelectedList and then freed locally. Returns true when
        /// at least one certificate was added. The temporary store is closed in finally.
        /// </summary>
        protected internal bool InternalSelect(IntPtr Owner, string pwszTitle, string pwszDisplayString, bool MultiSelect,
            TElCustomCertStorage SelectedList)
        {
            CRYPTUI_SELECTCERTIFICATE_STRUCT vwInfo;
            IntPtr OpenCtx;
            TElX509Certificate Certificate;
            Int32 index;
            IntPtr Ctx, pVwInfo;
            GCHandle hndStoreArray;
            bool res = false;
            OpenCtx = CertOpenStore("Memory",
                0, 0, 0, IntPtr.Zero);
            if (OpenCtx != IntPtr.Zero)
            {
                try
                {
                    vwInfo = new CRYPTUI_SELECTCERTIFICATE_STRUCT();
                    // The handle array is pinned so the address placed in the dialog structure
                    // stays valid until the dialog returns.
                    hndStoreArray = GCHandle.Alloc(FSystemStoresCtx, GCHandleType.Pinned);
                    try
                    {
                        // The structure's own size is required in dwSize. The same pinned array
                        // serves as both the display stores and the searched stores.
                        vwInfo.dwSize = (uint)Marshal.SizeOf(vwInfo);
                        vwInfo.hwndParent = Owner;
                        if (MultiSelect)
                            vwInfo.dwFlags = 1;
                        else
                            vwInfo.dwFlags = 0;
                        vwInfo.szTitle = pwszTitle;
                        vwInfo.dwDontUseColumn = 0;
                        vwInfo.szDisplayString = pwszDisplayString;
                        vwInfo.pFilterCallback = IntPtr.Zero;
                        vwInfo.pDisplayCallback = IntPtr.Zero;
                        vwInfo.pvCallbackData = IntPtr.Zero;
                        vwInfo.cDisplayStores = (uint)(FSystemStoresCtx != null ? FSystemStoresCtx.Length : 0);
                        vwInfo.rghDisplayStores = Marshal.UnsafeAddrOfPinnedArrayElement(FSystemStoresCtx, 0);
                        vwInfo.cStores = (uint)(FSystemStoresCtx != null ? FSystemStoresCtx.Length : 0);
                        vwInfo.rghStores = vwInfo.rghDisplayStores;
                        vwInfo.cPropSheetPages = 0;
                        vwInfo.rgPropSheetPages = IntPtr.Zero;
                        vwInfo.hSelectedCertStore = OpenCtx;
                        // The structure is marshalled into unmanaged memory for the call and freed
                        // right after. Selections are read back from OpenCtx, not from this block.
                        pVwInfo = Marshal.AllocHGlobal(Marshal.SizeOf(vwInfo));
                        try
                        {
                            Marshal.StructureToPtr(vwInfo, pVwInfo, false);
                            CryptUIDlgSelectCertificate(pVwInfo);
                        }
                        finally
                        {
                            Marshal.FreeHGlobal(pVwInfo);
                        }
                        index = 0;
                        Ctx = CertEnumCertificatesInStore(OpenCtx, IntPtr.Zero);
                        do
                        {
                            Certificate = CertContextToSBB(Ctx);
                            if (Certificate != null)
                            {
                                SelectedList.Add(Certificate, true);
                                index++;
                                object o = Certificate;
                                FreeAndNil(ref o);
                                Certificate = (TElX509Certificate)o;
                            }
                            Ctx = CertEnumCertificatesInStore(OpenCtx, Ctx);
                        }
                        while (Ctx != IntPtr.Zero);
                        res = index > 0;
                    }
                    finally
                    {
                        hndStoreArray.Free();
                        object o = vwInfo;
                        FreeAndNil(ref o);
                        vwInfo = (CRYPTUI_SELECTCERTIFICATE_STRUCT)o;
                    }
                }
                finally
                {
                    CertCloseStore(OpenCtx, 0);
                }
            }
            return res;
        }

        /// <summary>
        /// Counts contexts, not built wrappers, so Count is right even before any certificate has
        /// been accessed.
        /// </summary>
        protected internal override int GetCount()
        {
            return FCtxList.Count;
        }

        /// <summary>
        /// Returns the wrapper for Index, building and caching it on first access under the read
        /// lock. An index at or past the end returns null. The StorageName is rebuilt from
        /// FStoreIndexes, either as the system store name or as "system\physical". The wrapper gets
        /// its own duplicated context handle.
        /// </summary>
        public override TElX509Certificate GetCertificates(int Index)
        {
            IntPtr Ctx;
            TElX509Certificate result;
            CERT_CONTEXT ctxBuffer;
            Byte[] ctxEnc = null;
            FSharedResource.WaitToRead();
            if (Index >= FList.Count)
            {
                result = null;
                FSharedResource.Done();
                return result;
            }
            // A cached wrapper is returned directly, so repeated calls for the same index yield
            // the same object.
            if (Index < FList.Count)
            {
                result = FList[Index] as TElX509Certificate;
                if (result != null)
                {
                    FSharedResource.Done();
                    return result;
                }
            }
            try
            {
                result = new TElX509Certificate((TSBComponentBase)null);
                result.CryptoProvider = GetSuitableCryptoProvider();
                result.CertStorage = this;
                Int32 storeIdx = (Int32)FStoreIndexes[Index];
                Int32 k = 0;
                result.StorageName = "";
                // Without physical stores the store index points straight into FStores. With
                // physical stores, the i/j walk counts k until it equals the index. For example,
                // with 2 physical stores, index 3 stops at i = 1, j = 1. If nothing matches,
                // StorageName stays empty.
                if (((FPhysicalStores.Count == 0) && (storeIdx < FStores.Count)) && (storeIdx >= 0))
                    result.StorageName = FStores[storeIdx];
                else
                {
                    for (var i = 0; i <= FStores.Count - 1; i++)
                    {
                        for (var j = 0; j <= FPhysicalStores.Count - 1; j++)
                        {
                            if (k == storeIdx)
                            {
                                result.StorageName = FStores[i] + "\\" + FPhysicalStores[j];
                                break;
                            }
                            k++;
                        }
                        if (result.StorageName.Length > 0)
                            break;
                    }
                }

                Ctx = (IntPtr)FCtxList[Index];
                ctxBuffer = new CERT_CONTEXT();
                Marshal.PtrToStructure(Ctx, ctxBuffer);
                SetLength(ref ctxEnc, (Int32)ctxBuffer.cbCertEncoded);
                Marshal.Copy(ctxBuffer.pbCertEncoded, ctxEnc, 0, (Int32)ctxBuffer.cbCertEncoded);
                try
                {
                    result.LoadFromBuffer(ctxEnc);
                }
                catch (Exception E)
                {
                    if (DefaultExceptionHandler(E, InternalObjectID))
                        throw;
                }
                // The wrapper holds its own duplicate of the context. Caching it in FList means
                // ClearInfo frees it along with the storage.
                result.CertHandle = CertDuplicateCertificateContext(Ctx);
                FList[Index] = result;
                result.BelongsTo = 1;
            }
            finally
            {
                FSharedResource.Done();
            }
            return result;
        }

        /// <summary>
        /// Both name lists reopen the storage whenever they change. The defaults are system stores,
        /// current user, default provider, writable, fallback to CertOpenSystemStore, and
        /// duplicates allowed. Nothing is opened until store names are added.
        /// </summary>
        public TElWinCertStorage(Component Owner) : base(Owner)
        {
            FStores = new TElStringList();
            FPhysicalStores = new TElStringList();
            FStores.OnChange += HandleStoresChange;
            FPhysicalStores.OnChange += HandleStoresChange;
            this.FList = new TSBDisposableObjectList();
            this.FCtxList = new ArrayList();
            this.FStoreIndexes = new ArrayList();
            FStorageType = TSBStorageType.stSystem;
            FAccessType = TSBStorageAccessType.atCurrentUser;
            FProvider = TSBStorageProviderType.ptDefault;
            FReadOnly = false;
            FTryCurrentUser = true;
            FAllowDuplicates = true;
        }

        public TElWinCertStorage() : this((Component)null)
        {
        }

        /// <summary>
        /// ClearInfo runs first, so that built wrappers, contexts and store handles are released
        /// while the lists holding them still exist. The lists are freed afterwards, before the
        /// base destructor runs.
        /// </summary>
        public override void Destroy()
        {
            ClearInfo();
            object o = FList;
            FreeAndNil(ref o);
            FList = (TSBDisposableObjectList)o;
            o = FCtxList;
            FreeAndNil(ref o);
            FCtxList = (ArrayList)o;
            o = FStores;
            FreeAndNil(ref o);
            FStores = (TElStringList)o;
            o = FPhysicalStores;
            FreeAndNil(ref o);
            FPhysicalStores = (TElStringList)o;
            o = FStoreIndexes;
            FreeAndNil(ref o);
            FStoreIndexes = (ArrayList)o;
            FCryptoProvider = null;
            base.Destroy();
        }

        /// <summary>
        /// Convenience form that goes through MetaClass.Instance, so the default access-rights
        /// mapping is used.
        /// </summary>
        public static void GetAvailableStores(TElStringList Stores,
            TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
        {
            GetAvailableStores(MetaClass.Instance, Stores, AccessType);
        }

        /// <summary>
        /// Fills Stores with the system store names for a location. The list is cleared, the
        /// location flags come from Meta, and CertEnumSystemStore calls back __Global.CBF. The list
        /// is passed as a GCHandle value in the callback argument. If the enumeration call returns
        /// 0, the four names ROOT, CA, MY and SPC are listed instead.
        /// </summary>
        public static void GetAvailableStores(MetaClass Meta, TElStringList Stores,
            TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
        {
            Stores.BeginUpdate();
            try
            {
                Stores.Clear();
                GCHandle hStores;
                UInt32 flags;
                Boolean res;
                flags = Meta.SetupAccessRights(AccessType);
                res = true;
                // A normal (unpinned) handle is enough, since only the handle value travels
                // through the API. It is freed in finally after enumeration.
                hStores = GCHandle.Alloc(Stores);
                Stores.BeginUpdate();
                try
                {
                    if (res && (CertEnumSystemStore(flags, IntPtr.Zero, (IntPtr)hStores, new PFN_CERT_ENUM_SYSTEM_STORE(__Global.CBF)) == 0))
                    {
                        Stores.Add("ROOT");
                        Stores.Add("CA");
                        Stores.Add("MY");
                        Stores.Add("SPC");
                    }
                }
                finally
                {
                    hStores.Free();
                    Stores.EndUpdate();
                }
            }
            finally
            {
                Stores.EndUpdate();
            }
        }

        public static void GetAvailablePhysicalStores(string SystemStore, TElStringList Stores,
            TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
        {
            GetAvailablePhysicalStores(MetaClass.Instance, SystemStore, Stores, AccessType);
        }

        /// <summary>
        /// Fills Stores with the physical store names under SystemStore, using __Global.CBFPhysical
        /// as the callback. Unlike GetAvailableStores there is no fallback list, and the
        /// enumeration result is not checked.
        /// </summary>
        public static void GetAvailablePhysicalStores(MetaClass Meta, string SystemStore, TElStringList Stores,
            TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
        {
            Stores.BeginUpdate();
            try
            {
                Stores.Clear();
                IntPtr wszSystemStore;
                uint flags;
                GCHandle hStores;
                flags = Meta.SetupAccessRights(AccessType);
                hStores = GCHandle.Alloc(Stores);
                try
                {
                    wszSystemStore = Marshal.StringToCoTaskMemUni(SystemStore);
                    CertEnumPhysicalStore(wszSystemStore, flags, (IntPtr)hStores, new PFN_CERT_ENUM_PHYSICAL_STORE(__Global.CBFPhysical));
                    Marshal.FreeCoTaskMem(wszSystemStore);
                }
                finally
                {
                    hStores.Free();
                }
            }
            finally
            {
                Stores.EndUpdate();
            }
        }

        /// <summary>
        /// Looks up the localized display name for a store name. If the lookup returns a zero
        /// pointer, PtrToStringUni yields null. An exception the handler does not rethrow gives an
        /// empty string.
        /// </summary>
        public static string GetStoreFriendlyName(string StoreName)
        {
            try
            {
                IntPtr q = CryptFindLocalizedName(StoreName);
                return Marshal.PtrToStringUni(q);
            }
            catch (Exception E)
            {
                if (DefaultExceptionHandler(E, ""))
                    throw;
                return "";
            }
        }

        /// <summary>
        /// Writes to the first configured system store, or to ROOT when none is configured. This
        /// override always asks for an exportable, protected key when the key is copied.
        /// </summary>
        public override void Add(TElX509Certificate Certificate, Boolean CopyPrivateKey = true)
        {
            if (FStores.Count == 0)
                Add(Certificate, "ROOT", CopyPrivateKey, true, true);
            else
                Add(Certificate, FStores[0], CopyPrivateKey, true, true);
        }

        /// <summary>
        /// Plain add to a named store. Here CopyPrivateKey defaults to false, unlike the override
        /// above, where it defaults to true.
        /// </summary>
        public void Add(TElX509Certificate Certificate, string StoreName, Boolean CopyPrivateKey = false, Boolean Exportable = true,
            Boolean Protected = true)
        {
            InternalAdd(Certificate, StoreName, CopyPrivateKey, Exportable, Protected, false, "");
        }

        /// <summary>
        /// Adds without copying a key and, when BindToExistingPrivateKey is set, links the
        /// certificate to a matching existing container. An empty container name searches all
        /// containers.
        /// </summary>
        public void Add(TElX509Certificate Certificate, Boolean BindToExistingPrivateKey, string StoreName, string PrivateKeyContainerName)
        {
            InternalAdd(Certificate, StoreName, false, false, false, BindToExistingPrivateKey, PrivateKeyContainerName);
        }

        /// <summary>
        /// Deletes the certificate at Index from its platform store and drops it from all three
        /// lists at the same position. A duplicate is passed to CertDeleteCertificateFromStore
        /// because that call releases the context it receives. The reference held in FCtxList is
        /// freed separately. A failed delete throws before any list changes. The storage is not
        /// reopened.
        /// </summary>
        public override void Remove(Int32 Index)
        {
            IntPtr Ctx, CtxCopy;
            if ((Index >= FList.Count) || (Index < 0))
                throw new EElCertStorageError("Index out of bounds");
            Ctx = (IntPtr)FCtxList[Index];
            CtxCopy = CertDuplicateCertificateContext(Ctx);
            if (CertDeleteCertificateFromStore(CtxCopy) == 0)
                throw new EElCertStorageError("Unable to delete certificate");
            CertFreeCertificateContext((IntPtr)FCtxList[Index]);
            FCtxList.RemoveAt(Index);
            FList.RemoveAt(Index);
            FStoreIndexes.RemoveAt(Index);
            FRebuildChains = true;
        }

        /// <summary>
        /// Reopens the configured stores, picking up certificates added or removed outside this
        /// object.
        /// </summary>
        public void Refresh()
        {
            Open();
        }

        /// <summary>
        /// Builds and caches every wrapper now instead of on first access.
        /// </summary>
        public void PreloadCertificates()
        {
            for (var i = 0; i <= Count - 1; i++)
                GetCertificates(i);
        }

        /// <summary>
        /// Opens the named system store with an extra flag bit ORed into the location and read-only
        /// flags, then closes the handle right away. A zero handle throws with the Win32 error
        /// number.
        /// </summary>
        public void CreateStore(string StoreName)
        {
            IntPtr Info;
            UInt32 Flags;
            IntPtr hStore;
            Flags = MetaClass.Instance.SetupAccessRights(FAccessType);
            if (FReadOnly)
                Flags |= 0x00008000;
            Info = Marshal.StringToCoTaskMemUni(StoreName);
            try
            {
                hStore = CertOpenStore("System", 65537,
                    0, Flags | 0x00002000, Info);
            }
            finally
            {
                Marshal.FreeCoTaskMem(Info);
            }
            if (hStore != IntPtr.Zero)
                CertCloseStore(hStore, 0);
            else
            {
                Int32 Code = Marshal.GetLastWin32Error();
                throw new EElCertStorageError("Win32 error " + Code.ToString());
            }
        }

        /// <summary>
        /// Opens the named system store with flag bit 0x10 added. The open result is not used: the
        /// outcome is judged by GetLastWin32Error, and any nonzero code throws.
        /// </summary>
        public void DeleteStore(string StoreName)
        {
            IntPtr Info;
            UInt32 Flags;
            Flags = MetaClass.Instance.SetupAccessRights(FAccessType);
            if (FReadOnly)
                Flags |= 0x00008000;
            Info = Marshal.StringToCoTaskMemUni(StoreName);
            try
            {
                CertOpenStore("System", 65537, 0,
                              Flags | 0x00000010, Info);
            }
            finally
            {
                Marshal.FreeCoTaskMem(Info);
            }
            Int32 Code = Marshal.GetLastWin32Error();
            if (Code != 0)
                throw new EElCertStorageError("Win32 error " + Code.ToString());
        }

        public void ListKeyContainers(TElStringList List)
        {
            ListKeyContainers(List, FProvider);
        }

        /// <summary>
        /// Collects the names into a temporary list, copies them to an array of the same size, and
        /// frees the list in finally.
        /// </summary>
        public String[] ListKeyContainers()
        {
            TElStringList aList = new TElStringList();
            try
            {
                ListKeyContainers(aList);
                String[] result = new String[aList.Count];
                for (Int32 i = 0; i < aList.Count; i++)
                    result[i] = aList[i];
                return result;
            }
            finally
            {
                Object o = aList;
                FreeAndNil(ref o);
                aList = (TElStringList)o;
            }
        }

        /// <summary>
        /// Appends, without clearing List, the key container names of the given provider at the
        /// location chosen by AccessType. ptDefault uses provider type 1; other types go through
        /// GetProviderType with Alg 0. Names come from a verification context enumerated like in
        /// FindMatchingPrivateKey: flag 1 for the first name, flag 2 for the rest. Enumeration
        /// stops at the first failed fetch, and the context is released in finally.
        /// </summary>
        public void ListKeyContainers(TElStringList List, TSBStorageProviderType ProvType)
        {
            UInt32 Flags, ProvType2, dummy2;
            string lProvName;
            IntPtr wszProvNamePointer, Prov2;
            UInt32 dummy;
            String curContName = null;
            Prov2 = IntPtr.Zero;
            lProvName = MetaClass.Instance.GetProviderString(ProvType);
            if (ProvType == TSBStorageProviderType.ptDefault)
                ProvType2 = 1;
            else
                ProvType2 = MetaClass.Instance.GetProviderType(ProvType, 0);
            if ((lProvName == null) || (lProvName.Length == 0))
                lProvName = null;

            switch (AccessType)
            {
                case TSBStorageAccessType.atCurrentUser:
                case TSBStorageAccessType.atCurrentUserGroupPolicy:
                case TSBStorageAccessType.atCurrentService:
                    Flags = 0;
                    break;
                default:
                    Flags = 32;
                    break;
            }
            Flags |= 0xF0000000;
            if (CryptAcquireContext(ref Prov2, "", lProvName,
                ProvType2, Flags) == 0)
            {
                Int32 Err = Marshal.GetLastWin32Error();
                throw new EElCertStorageError("Win32 error " + Err.ToString());
            }
            try
            {
                // Determine container name buffer len
                dummy = 0;
                CryptGetProvParam(Prov2, 2, IntPtr.Zero, ref dummy, 1);
                wszProvNamePointer = Marshal.AllocCoTaskMem((Int32)dummy);
                try
                {
                    dummy2 = CryptGetProvParam(Prov2, 2, wszProvNamePointer, ref dummy,
                        1);
                    if (dummy2 != 0)
                        curContName = Marshal.PtrToStringAnsi(wszProvNamePointer);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(wszProvNamePointer);
                }
                while (dummy2 != 0)
                {
                    List.Add(curContName);
                    dummy = 0;
                    CryptGetProvParam(Prov2, 2, IntPtr.Zero, ref dummy, 2);
                    wszProvNamePointer = Marshal.AllocCoTaskMem((Int32)dummy);
                    try
                    {
                        dummy2 = CryptGetProvParam(Prov2, 2, wszProvNamePointer, ref dummy,
                            2);
                        if (dummy2 != 0)
                            curContName = Marshal.PtrToStringAnsi(wszProvNamePointer);
                    }
                    finally
                    {
                        Marshal.FreeCoTaskMem(wszProvNamePointer);
                    }
                }
            }
            finally
            {
                CryptReleaseContext(Prov2, 0);
            }
        }

        /// <summary>
        /// Acquires the named container with bit 16 plus the location flag, using the configured
        /// Provider and the provider type for Alg 0. A null or empty name does nothing, and a
        /// failed acquire throws with the Win32 error number.
        /// </summary>
        public void DeleteKeyContainer(string ContainerName)
        {
            IntPtr hProv;
            string ProvNamePointer;
            uint provType;
            UInt32 flags;
            Int32 ExitCode;
            hProv = IntPtr.Zero;
            if ((ContainerName != null) && (ContainerName.Length > 0))
            {
                switch (AccessType)
                {
                    case TSBStorageAccessType.atCurrentUser:
                    case TSBStorageAccessType.atCurrentUserGroupPolicy:
                    case TSBStorageAccessType.atCurrentService:
                        flags = 0;
                        break;
                    default:
                        flags = 32;
                        break;
                }
                ProvNamePointer = MetaClass.Instance.GetProviderString(FProvider);
                if ((ProvNamePointer == null) || (ProvNamePointer.Length == 0))
                    ProvNamePointer = null;
                provType = MetaClass.Instance.GetProviderType(FProvider, 0);
                if (CryptAcquireContext(ref hProv, ContainerName, ProvNamePointer, provType,
                    16 | flags) == 0)
                {
                    ExitCode = Marshal.GetLastWin32Error();
                    throw new EElCertStorageError("Win32 error " + ExitCode.ToString());
                }
            }
        }

        /// <summary>
        /// Multi-select dialog over all open stores, without a title or display text.
        /// </summary>
        public bool Select(IntPtr Owner, TElCustomCertStorage SelectedList)
        {
            bool result = InternalSelect(Owner, null, null, true, SelectedList);
            return result;
        }

        /// <summary>
        /// With MultiSelect, the plain strings go to InternalSelect. Otherwise the single-select
        /// dialog runs on the first open store only, which needs at least one store handle in
        /// FSystemStoresCtx. A returned context is converted, added to SelectedList and released.
        /// ColumnFlags is passed to the dialog unchanged. Pinned string buffers are freed in
        /// finally.
        /// </summary>
        public bool Select(IntPtr Owner, string Title, string DisplayString, int ColumnFlags, bool MultiSelect, 
            TElCustomCertStorage SelectedList)
        {
            Byte[] Title2 = null, DisplayString2 = null;
            IntPtr pTitle2, pDisplayString2;
            GCHandle hTitle2, hDispString2;
            IntPtr hCert;
            TElX509Certificate Cert;
            Boolean res = false;
            GCHandle tmpvar;
            tmpvar = default(GCHandle);
            hTitle2 = tmpvar;
            tmpvar = default(GCHandle);
            hDispString2 = tmpvar;
            try
            {
                if ((Title != null) && (Title.Length > 0))
                {
                    // Two zero bytes are appended to the wide-character bytes to form the
                    // terminator the native call expects. The array is pinned so the pointer stays
                    // valid during the dialog.
                    Title2 = SBConcatArrays(StrToWideStr(Title), (byte)0, (byte)0);
                    hTitle2 = GCHandle.Alloc(Title2, GCHandleType.Pinned);
                    pTitle2 = Marshal.UnsafeAddrOfPinnedArrayElement(Title2, 0);
                }
                else
                    pTitle2 = IntPtr.Zero;
                if ((DisplayString != null) && (DisplayString.Length > 0))
                {
                    DisplayString2 = SBConcatArrays(StrToWideStr(DisplayString), (byte)0, (byte)0);
                    hDispString2 = GCHandle.Alloc(DisplayString2, GCHandleType.Pinned);
                    pDisplayString2 = Marshal.UnsafeAddrOfPinnedArrayElement(DisplayString2, 0);
                }
                else
                    pDisplayString2 = IntPtr.Zero;
                if (MultiSelect)
                    res = InternalSelect(Owner, Title, DisplayString, MultiSelect, SelectedList);
                else
                {
                    hCert = CryptUIDlgSelectCertificateFromStore(FSystemStoresCtx[0], Owner, pTitle2, pDisplayString2,
                        (UInt32)ColumnFlags, 0, 0);
                    if (hCert != IntPtr.Zero)
                    {
                        Cert = CertContextToSBB(hCert);
                        SelectedList.Add(Cert, true);
                        CertFreeCertificateContext(hCert);
                        res = true;
                    }
                    else
                        res = false;
                }
            }
            finally
            {
                // GCHandle defaults report IsAllocated as false, so only the buffers that were
                // actually pinned get freed.
                if (hTitle2.IsAllocated)
                    hTitle2.Free();
                if (hDispString2.IsAllocated)
                    hDispString2.Free();
            }
            return res;
        }

        /// <summary>
        /// Runs the platform import wizard and reports true when the call returns nonzero.
        /// </summary>
        public static bool ImportWizard(IntPtr Owner)
        {
            Boolean res = !(CryptUIWizImport(0, Owner, 0, 0, IntPtr.Zero) == 0);
            return res;
        }

        public int Count
        {
            get { return GetCount(); }
        }

        /// <summary>
        /// Exposed under the name Certificates, and backed by GetCertificates, so wrappers are
        /// built and cached on access.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Certificates")]
        public TElX509Certificate this[int Index]
        {
            get { return GetCertificates(Index); }
        }

        public bool TryCurrentUser
        {
            get { return FTryCurrentUser; }
            set { FTryCurrentUser = value; }
        }

        public TElStringList SystemStores
        {
            get { return FStores; }
            set { SetStores(value); }
        }

        public TElStringList PhysicalStores
        {
            get { return FPhysicalStores; }
            set { SetPhysicalStores(value); }
        }

        public TSBStorageType StorageType
        {
            get { return FStorageType; }
            set { SetStorageType(value); }
        }

        public TSBStorageAccessType AccessType
        {
            get { return FAccessType; }
            set { SetAccessType(value); }
        }

        /// <summary>
        /// Changing the provider does not reopen anything. It only affects later key import,
        /// lookup, listing and deletion.
        /// </summary>
        public TSBStorageProviderType Provider
        {
            get { return FProvider; }
            set { FProvider = value; }
        }

        /// <summary>
        /// Read only when stores are opened or written, so a change takes effect at the next Open,
        /// Refresh or Add.
        /// </summary>
        public bool ReadOnly
        {
            get { return FReadOnly; }
            set { FReadOnly = value; }
        }

        public TElCustomCryptoProvider CryptoProvider
        {
            get { return FCryptoProvider; }
            set { FCryptoProvider = value; }
        }

        /// <summary>
        /// Read by InternalAdd to choose the add disposition.
        /// </summary>
        public bool AllowDuplicates
        {
            get { return FAllowDuplicates; }
            set { FAllowDuplicates = value; }
        }

        public override TElCustomCertStorage.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        /// <summary>
        /// Singleton metaclass for TElWinCertStorage. The virtual SetupAccessRights,
        /// GetProviderString and GetProviderType wrap the static helpers, and the storage calls
        /// them through Instance. The static enumeration overloads take a MetaClass, so a derived
        /// metaclass can supply different flag values.
        /// </summary>
        public class MetaClass : TElCustomCertStorage.MetaClass
        {
            public readonly static MetaClass Instance;
            protected MetaClass()
            {
            }

            /// <summary>
            /// The single Instance is created once by the static constructor. The protected
            /// instance constructor keeps other code from creating more.
            /// </summary>
            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElWinCertStorage);
            }

            internal virtual UInt32 SetupAccessRights(TSBStorageAccessType Access)
            {
                return TElWinCertStorage.SetupAccessRights(Access);
            }
            internal virtual String GetProviderString(TSBStorageProviderType Prov)
            {
                return TElWinCertStorage.GetProviderString(Prov);
            }

            internal virtual UInt32 GetProviderType(TSBStorageProviderType Prov, Int32 Alg)
            {
                return TElWinCertStorage.GetProviderType(Prov, Alg);
            }

            /// <summary>
            /// Factory that creates a storage with the given owner.
            /// </summary>
            public Object @new(Component Owner)
            {
                return new TElWinCertStorage(Owner);
            }

            public Object @new()
            {
                return new TElWinCertStorage();
            }

            public virtual void GetAvailableStores(TElStringList Stores, TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
            {
                TElWinCertStorage.GetAvailableStores(this, Stores, AccessType);
            }

            public virtual void GetAvailablePhysicalStores(string SystemStore, TElStringList Stores, 
                TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
            {
                TElWinCertStorage.GetAvailablePhysicalStores(this, SystemStore, Stores, AccessType);
            }

            public virtual string GetStoreFriendlyName(string StoreName)
            {
                return TElWinCertStorage.GetStoreFriendlyName(StoreName);
            }

            public virtual bool ImportWizard(IntPtr Owner)
            {
                return TElWinCertStorage.ImportWizard(Owner);
            }

        }

    }
}
