/*
 * Keeps a reference-counted registry of loaded PKCS#11 provider libraries, with additions and
 * removals guarded by the FRes shared resource. LoadModule first looks for a registered module
 * with the same name, ignoring case; if it finds one, it raises the use count and may refresh its
 * slots. Otherwise it may first unpack a bundled driver from an embedded resource, then has
 * PKCS11ProxyManager load the library, passing an encoded parameter block when non-default options
 * are given, reads the library info and slot list, and registers the new module. UnloadModule
 * decrements the count and, at zero, finalizes, unregisters and unloads the library. A GCHandle on
 * the static notification callback is held while the registry is non-empty, and Destroy unloads
 * every module before freeing the list, lock and dependency manager.
 */
using System;
using System.IO;
using System.Reflection;
using SBBaseClasses;
using SBCryptoProvUtils;
using SBLists;
using SBRDN;
using SBSharedResource;
using SBUtils;
using SBASN1Tree;
using SBPKCS11Common;
using System.Runtime.InteropServices;
using static SBUtils.__Global;
using static SBCryptoProvUtils.__Global;
using static SBBaseClasses.__Global;
using static SBPKCS11Base.__Global;

namespace SBPKCS11Base {
    public partial class TElPKCS11ModuleList : TSBDisposableBase {

        /// <summary>
        /// Registered TElPKCS11Module instances, one per distinct name; each entry's UseCount
        /// counts LoadModule calls not yet balanced by UnloadModule.
        /// </summary>
        internal ArrayList FList;
        /// <summary>
        /// Taken for writing around lookups, additions and removals in FList; the count and indexer
        /// accessors below take no lock.
        /// </summary>
        internal TElSharedResource FRes;
        /// <summary>
        /// Non-null only after a bundled driver was prepared successfully; while it is null, each
        /// LoadModule call retries the resource attempt if G_LoadPKCS11DriverFromResource is set.
        /// </summary>
        internal TElTempDependencyManager FDependencyManager;

        /////////////////////////////////////
        /////                          /////
        /////  Misc. support routines  /////
        /////                          /////
        /////////////////////////////////////

        internal byte[] LoadResource(string Name) {
            // Every failure path returns this empty array: a null or empty name, a missing
            // resource (GetManifestResourceStream returns null), or any exception, which the catch
            // below swallows.
            byte[] result = EmptyArray();

            if (((Name == null) ? 0 : Name.Length) == 0)
                return result;

            try {
                Assembly asm = Assembly.GetExecutingAssembly();
                Stream stream = asm.GetManifestResourceStream(Name);

                if (stream != null) {
                    try {
                        // The buffer is sized to the stream length and filled by a single Read
                        // call.
                        SetLength(ref result, (int)stream.Length);
                        stream.Read(result, 0, (result == null) ? 0 : result.Length);
                    }
                    finally {
                        // Closed in finally so the stream is released even if reading throws.
                        stream.Close();
                    }
                }
            }
            catch (Exception) {
                // Do nothing here intentionally
            }

            return result;
        }

        protected internal void ClearList() {
            // Always unloads the first entry. A module with UseCount 3 is passed three times, each
            // call decrementing once, and only the third call removes it from FList. The loop ends
            // once every module's count has reached zero.
            while (FList.Count > 0)
                UnloadModule(FList[0] as TElPKCS11Module);
        }

        static TElPKCS11ModuleList() {
            // Stores the callback delegate in a static field once per type. LoadModule and
            // UnloadModule hold it with a GCHandle while any module is loaded, so the delegate
            // stays reachable for the garbage collector.
            PKCS11NotifyCallbackEvent = PKCS11NotifyCallback;
        }

        protected internal void AttemptLoadPKCS11DriverFromResource() {
            // Any failure while preparing the bundled driver is ignored, so LoadModule still goes
            // on to load the requested library by name.
            try {
                InternalAttemptLoadPKCS11DriverFromResource();
            }
            catch (Exception) {
                // Do nothing here intentionally
            }
        } 

        protected internal void InternalAttemptLoadPKCS11DriverFromResource() {
            int platform;
            string resourceName;

            platform = DetectPlatform();
            // The platform index selects matching entries in P11ResourceNames and P11DLLNames, so
            // both tables need an entry for every value DetectPlatform can return.
            resourceName = P11ResourceNames[platform];

            string driverName = P11DLLNames[platform];

            byte[] buffer = LoadResource(resourceName);

            if (buffer != null && buffer.Length > 0) {        
                // The driver is prepared in the folder holding the entry assembly, under the file
                // name taken from P11DLLNames.
                string tempDirectoryToUse = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);        
            
                TElTempDependencyManager dependencyManager = new TElTempDependencyManager();

                // On success the manager is kept, so Destroy can free it and later LoadModule
                // calls skip the attempt; on failure it is freed at once and FDependencyManager
                // stays null.
                if (dependencyManager.TryPrepare(tempDirectoryToUse, driverName, "", buffer, false))
                    FDependencyManager = dependencyManager;
                else {
                    object managerObj = dependencyManager;
                    FreeAndNil(ref managerObj);
                }
            }
        }


        protected internal int DetectPlatform() {
            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one; in every branch below
            // the returned index is odd for 64-bit and even for 32-bit.
            bool is64Bit = (IntPtr.Size == 4) ? false : true;

            if (
                System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX) ||
                System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux)) {
          
                // On macOS or Linux, a file system that has all four of these top-level
                // directories selects 2 or 3; any other selects 4 or 5.
                if (Directory.Exists("/Applications") && Directory.Exists("/System") && Directory.Exists("/Users") && Directory.Exists("/Volumes")) {
                    if (is64Bit)
                        return 3;
                    else
                        return 2;
                }
                else {
                    if (is64Bit)
                        return 5;
                    else
                        return 4;
                }
            }
            else {
                // Any OS other than macOS and Linux gets 0 or 1.
                if (is64Bit)
                    return 1;
                else
                    return 0;
            }
        }

        ////////////////////////////////////////////////
        /////                                      /////
        /////  Property/Index Routines (Get, Set)  /////
        /////                                      /////
        ////////////////////////////////////////////////

        protected internal int GetModuleCount() {
            int result = FList.Count;
            return result;
        }

        protected internal TElPKCS11Module GetModules(int Index) {
            // No lock is taken and no range check is made, so an out-of-range Index throws from
            // ArrayList.
            TElPKCS11Module result = FList[Index] as TElPKCS11Module;
            return result;
        }

        /////////////////////////////////
        /////                       /////
        /////  Constructor routine  /////
        /////                       /////
        /////////////////////////////////

        public TElPKCS11ModuleList()
            : base() {
            FList = new ArrayList();
            FRes = new TElSharedResource();
            fxg = false;

            FDependencyManager = null;
        }

        /////////////////////////////////////////
        /////                               /////
        /////  Destructor-style cleanup     /////
        /////                               /////
        /////////////////////////////////////////

        public override void Destroy() {
            // Modules are unloaded first because UnloadModule uses FList and FRes, which are freed
            // on the next lines.
            ClearList();
            object obj = FList; FreeAndNil(ref obj); FList = null;
            obj = FRes; FreeAndNil(ref obj); FRes = null;

            // Freed only when a bundled driver had been prepared.
            if (FDependencyManager != null) {
                obj = FDependencyManager;
                FreeAndNil(ref obj);
                FDependencyManager = null;
            }


            base.Destroy();
        }

        /////////////////////////
        /////                 /////
        /////  Main methods   /////
        /////                 /////
        /////////////////////////

        public TElPKCS11Module LoadModule(string ModuleName, TSBPKCS11ProcAccess ProcAccess = TSBPKCS11ProcAccess.ppaAuto, TSBPKCS11ThreadingMode ThreadingMode = TSBPKCS11ThreadingMode.ptmDefault, bool AutoRefreshSlotInfo = true, bool AutoDetectStructAlignment = false) {
            // In the shortest overload, PreserveSettingsIfExists and OnDemandMode default to
            // false. This overload and the next two all end in the full overload with no NSS
            // parameters, implicit slot updates allowed, and zero platform sizes.
            TElPKCS11Module result = LoadModule(ModuleName, ProcAccess, ThreadingMode, AutoRefreshSlotInfo, false, false, AutoDetectStructAlignment);
            return result;
        }

        public TElPKCS11Module LoadModule(string ModuleName, TSBPKCS11ProcAccess ProcAccess, TSBPKCS11ThreadingMode ThreadingMode, bool AutoRefreshSlotInfo, bool PreserveSettingsIfExists, bool AutoDetectStructAlignment) {
            TElPKCS11Module result = LoadModule(ModuleName, ProcAccess, ThreadingMode, AutoRefreshSlotInfo, PreserveSettingsIfExists, false, AutoDetectStructAlignment);
            return result;
        }

        public TElPKCS11Module LoadModule(string ModuleName, TSBPKCS11ProcAccess ProcAccess, TSBPKCS11ThreadingMode ThreadingMode, bool AutoRefreshSlotInfo, bool PreserveSettingsIfExists, bool OnDemandMode, bool AutoDetectStructAlignment) {
            // With NSSParams null, NoImplicitSlotInfoUpdates false and ProcAccess ppaAuto, the
            // full overload passes no parameter block to the loader. Any other ProcAccess still
            // causes one to be built.
            TElPKCS11Module result = LoadModule(ModuleName, ProcAccess, ThreadingMode, AutoRefreshSlotInfo, PreserveSettingsIfExists, OnDemandMode, null, false, 0, 0, 0, false, AutoDetectStructAlignment);
            return result;
        }

        public TElPKCS11Module LoadModule(string ModuleName, TSBPKCS11ProcAccess ProcAccess, TSBPKCS11ThreadingMode ThreadingMode, bool AutoRefreshSlotInfo, bool PreserveSettingsIfExists, bool OnDemandMode, TElPKCS11NSSParams NSSParams, bool NoImplicitSlotInfoUpdates, int PlatformPointerSize, int PlatformLongIntSize, int PlatformAlignment, bool PlatformAnsiCPaddingMode, bool AutoDetectStructAlignment = false) {
            long hLib = 0;
            TElPKCS11Module result;
            int i;
            int ReturnValue;

            // Attempted before the lock is taken; while the attempt keeps failing, it repeats on
            // every call.
            if ((FDependencyManager == null) && G_LoadPKCS11DriverFromResource) {
                AttemptLoadPKCS11DriverFromResource();
            }

            FRes.WaitToWrite();
            try {
                // A case-insensitive name match returns the registered instance instead of loading
                // the library a second time.
                for (i = 0; i <= FList.Count - 1; i++)
                    if (string.Compare(((TElPKCS11Module)FList[i]).Name, ModuleName, StringComparison.OrdinalIgnoreCase) == 0) {
                        result = (TElPKCS11Module)FList[i];

                        // An on-demand module is kept finalized between uses. It is initialized
                        // for the slot work here and finalized again in the finally below, even if
                        // a refresh throws.
                        if (result.FOnDemandMode)
                            result.InitModule();

                        try {
                            for (int j = 0; j <= result.SlotCount - 1; j++) {
                                // With PreserveSettingsIfExists false, the caller's
                                // AutoRefreshSlotInfo replaces each slot's setting from the
                                // earlier load.
                                if (!PreserveSettingsIfExists)
                                    result.get_Slot(j).FAutoRefreshSupportedAlgorithms = AutoRefreshSlotInfo;

                                // Slots are refreshed only if the module was loaded with implicit
                                // slot updates allowed and is not in on-demand mode.
                                if (!result.FNoImplicitSlotInfoUpdates && !result.FOnDemandMode) {
                                    result.get_Slot(j).Refresh();
                                    if (result.FOnDemandMode && !result.get_Slot(j).FAutoRefreshSupportedAlgorithms) {
                                        try {
                                            result.get_Slot(j).RefreshSupportedAlgorithms();
                                        }
                                        catch (Exception e) {
                                            if (DefaultExceptionHandler(e, "")) {
                                                throw;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        finally {
                            if (result.FOnDemandMode)
                                result.FinalModule();
                        }
                        // The count goes up while the write lock is still held. Each successful
                        // return, for a new or a registered module, must be balanced by one
                        // UnloadModule call.
                        result.UseCount++;
                        return result;
                    }
            }
            finally {
                FRes.Done();
            }

            byte[] PluginConfig = null;
            byte[] TagBytes = null;
            uint[] SlotList = null;

            int S = 0;
            int PtrSize = 0;
            int LongIntSize = 0;

            byte InitFlags;

            TElRelativeDistinguishedName RDN;
            TElASN1ConstrainedTag Tag;

            GCHandle PageHandle;

            try {
                // A parameter block is built only for NSS mode, NoImplicitSlotInfoUpdates, or a
                // ProcAccess other than ppaAuto; otherwise the loader gets a null pointer and zero
                // length.
                if ((NSSParams != null && NSSParams.UseNSSMode) || NoImplicitSlotInfoUpdates || ProcAccess != TSBPKCS11ProcAccess.ppaAuto) {
                    // ppaAuto and any unlisted value map to 0, and a 0 flag leaves the
                    // proc-address entry out of the block.
                    switch (ProcAccess) {
                        case TSBPKCS11ProcAccess.ppaAutoRelaxed:
                            InitFlags = 1;
                            break;
                        case TSBPKCS11ProcAccess.ppaGetFunctionList:
                            InitFlags = 2;
                            break;
                        case TSBPKCS11ProcAccess.ppaGetProcAddress:
                            InitFlags = 3;
                            break;
                        default:
                            InitFlags = 0;
                            break;
                    }
                    int Num;

                    // The options are gathered as entries in an RDN, which is then encoded into
                    // TagBytes. The alignment, pointer size, long size and padding entries are
                    // always written, even when zero.
                    RDN = new TElRelativeDistinguishedName();
                    try {
                        if (NSSParams != null && NSSParams.UseNSSMode) {
                            PluginConfig = NSSParams.Save();

                            RDN.Add(SB_LOADEXTMODULEPAR_NSS_PARAMS, PluginConfig, 4);
                        }

                        if (NoImplicitSlotInfoUpdates) {
                            byte[] B = GetBufferFromBool(true);
                            RDN.Add(SB_LOADEXTMODULEPAR_NO_IMPLICIT_SLOTINFOUPDATES, B, 0);
                        }

                        if (InitFlags != 0) {
                            byte[] B = GetBufferFromInteger(InitFlags);
                            RDN.Add(SB_LOADEXTMODULEPAR_USE_SYSTEM_PROC_ADDRESSES, B, 0);
                        }

                        byte[] B1 = GetBufferFromInteger(PlatformAlignment);
                        RDN.Add(SB_LOADEXTMODULEPAR_ALIGNMENT, B1, 0);

                        byte[] B2 = GetBufferFromInteger(PlatformPointerSize);
                        RDN.Add(SB_LOADEXTMODULEPAR_PTR_SIZE, B2, 0);

                        byte[] B3 = GetBufferFromInteger(PlatformLongIntSize);
                        RDN.Add(SB_LOADEXTMODULEPAR_LONGINT_SIZE, B3, 0);

                        byte[] B4 = GetBufferFromBool(PlatformAnsiCPaddingMode);
                        RDN.Add(SB_LOADEXTMODULEPAR_ANSIC_PADDING_MODE, B4, 0);

                        Tag = TElASN1ConstrainedTag.CreateInstance();
                        try {
                            // 48 is 0x30, the ASN.1 SEQUENCE tag, so the RDN is encoded inside a
                            // SEQUENCE.
                            Tag.TagId = 48;
                            RDN.SaveToTag(Tag);
                            // The first SaveToBuffer call runs with an empty buffer and Num 0 to
                            // learn the size. The buffer is grown to that size, the second call
                            // writes the encoding, and the last SetLength trims the buffer to the
                            // length actually written.
                            Num = 0;
                            Tag.SaveToBuffer(ref TagBytes, 0, ref Num);
                            SetLength(ref TagBytes, Num);
                            Tag.SaveToBuffer(ref TagBytes, 0, ref Num);
                            SetLength(ref TagBytes, Num);
                        }
                        finally {
                            object tagObj = Tag;
                            FreeAndNil(ref tagObj);
                        }
                    }
                    finally {
                        object rdnObj = RDN;
                        FreeAndNil(ref rdnObj);
                    }
                    
                    // TagBytes is pinned so the address from UnsafeAddrOfPinnedArrayElement stays
                    // valid during the native call; the handle is freed in finally even if the
                    // call throws.
                    PageHandle = GCHandle.Alloc(TagBytes, GCHandleType.Pinned);
                    try {
                        // S, PtrSize and LongIntSize come back from the loader and are applied to
                        // the module below only when nonzero.
                        ReturnValue = (int)PKCS11ProxyManager.LoadExternalModule(ModuleName, ref hLib, Marshal.UnsafeAddrOfPinnedArrayElement(TagBytes, 0), (uint)(TagBytes != null ? TagBytes.Length : 0), ref S, ref PtrSize, ref LongIntSize);
                    }
                    finally {
                        PageHandle.Free();
                    }
                }
                else
                    ReturnValue = (int)PKCS11ProxyManager.LoadExternalModule(ModuleName, ref hLib, IntPtr.Zero, 0, ref S, ref PtrSize, ref LongIntSize);

                // A zero handle counts as failure even when ReturnValue is 0. A ReturnValue of -2
                // reports the last Win32 error code; any other value is used as the error code
                // itself.
                if (hLib == 0 || ReturnValue != 0) {
                    if (ReturnValue == -2)
                        throw new EElPKCS11ModuleError(Marshal.GetLastWin32Error(), "PKCS#11 provider DLL could not be found or loaded");
                    else
                        throw new EElPKCS11ModuleError(ReturnValue, "PKCS#11 provider DLL function returned fatal error");
                }
                
                result = new TElPKCS11Module();
                result.FProcAccess = ProcAccess;
                result.AutoDetectStructAlignment = AutoDetectStructAlignment;
                result.FAutoRefreshSlotInfo = AutoRefreshSlotInfo;
                result.FNoImplicitSlotInfoUpdates = NoImplicitSlotInfoUpdates;
                result.FOnDemandMode = OnDemandMode;
                result.FInit = true;
                result.FHLib = hLib;

                // The module's platform sizes come only from what the loader reports, and a zero
                // leaves the module's current value. The caller-supplied sizes reach this code
                // only through the parameter block.
                if (PtrSize != 0)
                    result.PlatformPointerSize = PtrSize;

                if (LongIntSize != 0)
                    result.PlatformLongIntSize = LongIntSize;

                if (S != 0)
                    result.PlatformAlignment = S;

                // The info structure is laid out with the module's alignment, pointer and long
                // sizes, so the native side can fill it in place before Deserialize reads it back.
                TPKCS11Info Info = new TPKCS11Info(result.PlatformAlignment, result.PlatformPointerSize, result.PlatformLongIntSize, result.AnsiCPaddingMode);
                try {
                    IntPtr pInfo = Info.GetPointer();

                    PKCS11ProxyManager.C_GetInfo(result.HLib, pInfo);
                    Info.Deserialize();

                    // libraryDescription is a fixed 32-character field in the PKCS#11 info
                    // structure.
                    result.FProviderDescription = GetPKCS11String(Info.libraryDescription, 32);
                }
                finally {
                    object infoObj = Info;
                    FreeAndNil(ref infoObj);
                }

                uint SlotCount = 0;

                TElPKCS11SlotInfo Slot;

                // The first call passes a null list and only returns the slot count; the second
                // fills a pinned array of that size. Both return codes go through
                // PKCS11CheckError.
                PKCS11CheckError(result.HLib, 4, PKCS11ProxyManager.C_GetSlotList(result.HLib, 0, IntPtr.Zero, ref SlotCount));
                if (SlotCount > 0) {
                    SetLength(ref SlotList, (int)SlotCount);

                    GCHandle TaskHandle = GCHandle.Alloc(SlotList, GCHandleType.Pinned);
                    try {
                        PKCS11CheckError(result.HLib, 4, PKCS11ProxyManager.C_GetSlotList(result.HLib, 0, Marshal.UnsafeAddrOfPinnedArrayElement(SlotList, 0), ref SlotCount));
                    }
                    finally {
                        TaskHandle.Free();
                    }

                    // Each slot keeps a back-reference to its module and the caller's
                    // AutoRefreshSlotInfo. With NoImplicitSlotInfoUpdates set, slots are created
                    // without an initial Refresh.
                    for (i = 0; i <= SlotCount - 1; i++) {
                        Slot = new TElPKCS11SlotInfo();
                        result.FSlotList.Add(Slot);
                        Slot.FModule = result;
                        Slot.FSlotID = SlotList[i];
                        Slot.FAutoRefreshSupportedAlgorithms = AutoRefreshSlotInfo;

                        if (!NoImplicitSlotInfoUpdates) {
                            Slot.Refresh();
                        }
                    }
                }

                result.Name = ModuleName;
                result.UseCount = 1;

                // The lock is taken again only to register the module; the library loading above
                // runs outside it.
                FRes.WaitToWrite();
                try {
                    FList.Add(result);
                    // The first registered module takes a GCHandle on the static callback
                    // delegate; UnloadModule frees it when the list becomes empty again.
                    if (FList.Count == 1) {
                        PKCS11NotifyCallbackEventPin = GCHandle.Alloc(PKCS11NotifyCallbackEvent);
                    }
                }
                finally {
                    FRes.Done();
                }
                // An on-demand module is finalized right after setup and only initialized again
                // around later work, such as the slot refresh in the existing-module path.
                if (OnDemandMode)
                    result.FinalModule();
                return result;
            }
            finally {
                // Runs on success and on failure, releasing the encoded parameter buffers through
                // ReleaseArrays.
                SlotList = null;
                ReleaseArrays(ref PluginConfig, ref TagBytes);
            }
        }

        public void UnloadModule(TElPKCS11Module aModule) {
            
            FRes.WaitToWrite();
            try {
                // Nothing is released until UseCount reaches zero, so a module loaded twice stays
                // loaded after the first UnloadModule.
                aModule.UseCount--;
                if (aModule.UseCount == 0) {
                    // Slots are released and C_Finalize is called only if the module is still
                    // marked initialized.
                    if (aModule.FInit) {
                        aModule.ReleaseSlots();
                        PKCS11ProxyManager.C_Finalize(aModule.HLib, 0);
                        aModule.FInit = false;
                    }
                    // The library handle is copied before the module is freed, so the library can
                    // still be unloaded afterwards.
                    long hLib = aModule.HLib;

                    FList.Remove(aModule);

                    object moduleObj = aModule;
                    FreeAndNil(ref moduleObj); aModule = null;
                    PKCS11ProxyManager.UnloadExternalModule(hLib);

                    // Pairs with the GCHandle.Alloc made when the first module was registered.
                    if (FList.Count == 0) {
                        PKCS11NotifyCallbackEventPin.Free();
                    }
                }
            }
            finally {
                FRes.Done();
            }
        }

        ///////////////////////////////
        /////                     /////
        /////  Property routines  /////
        /////                     /////
        ///////////////////////////////
    
        // Indexed modules
        public int ModuleCount {
            get { return GetModuleCount(); }
        }

        /// <summary>
        /// IndexerName exposes the indexer under the name Modules to languages that see indexers as
        /// named properties.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Modules")]
        public TElPKCS11Module this[int Index] {
            get { return GetModules(Index); }
        }
    }
}
