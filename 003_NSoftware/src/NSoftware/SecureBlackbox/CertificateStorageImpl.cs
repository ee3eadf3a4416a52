/*
 * Wraps several kinds of certificate store (in-memory, file, Windows system store, PKCS#11 token,
 * KMIP server, Apple keychain, vault provider and Java keystore) behind one component. The
 * component opens or creates a store from a location string, lists its certificates, and lets
 * callers select, add, remove and save them. Open and CreateNew dispatch on the location to an
 * Open* or CreateNew* helper, which fills either FCertStorage or FUniCertStorage; later calls go
 * through small helpers that use whichever of the two is set. FCertificates mirrors the store as
 * wrapper objects cross-linked through Tag fields. It is rebuilt by UpdateCertsProperty or patched
 * by SyncCertsProperty after changes, while FSelectedCertificates holds the results of Select and
 * SelectChain and is emptied by most operations. PKCS#11 slot, login and PIN settings travel
 * through the string-based configuration calls, and passwords are requested from the owning
 * component's PasswordNeeded event.
 */
using System;
using System.IO;
namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// The object implementing the certificate storage functionality.
    /// </summary>
    [ComponentClass("CertificateStorage", 262, "")]
    public class CertificateStorageImpl : EngineComponent {
        /// <summary>
        /// The CertFormat* values are compared with the result of DetectCertFileFormat in OpenFile
        /// and stored in FFileStorageType, which Close uses to pick the save format. CertFormatDer
        /// is also passed to SaveToFile when a single-certificate file is written back.
        /// </summary>
        private const int CertFormatDer = 1;
        private const int CertFormatPem = 2;
        private const int CertFormatPfx = 3;
        private const int CertFormatPkcs7 = 4;
        /// <summary>
        /// Sentinels for FSlot. SlotNone loads the PKCS#11 module without opening any session or
        /// logging in, and SlotAuto takes the first slot that reports a token present. Any value
        /// from 0 up is taken as an explicit slot index.
        /// </summary>
        private const int SlotNone = -1;
        private const int SlotAuto = -2;

        private PasswordNeededHandler _onpasswordneeded;
        /// <summary>
        /// Set only when the constructor's owner is a CertificateStorage. When it is null,
        /// GetPassword returns an empty password without asking anyone, and none of the PKCS#11
        /// progress notifications are fired.
        /// </summary>
        private CertificateStorage FOwner;
        private CertificateImpl FPinnedCert;
        /// <summary>
        /// The format the open file store was read in, or PFX for a store made by CreateNewFile.
        /// Close(true) writes the file back in this same format.
        /// </summary>
        private int FFileStorageType;
        /// <summary>
        /// The PIN set through configuration. It is used as the login PIN when the pkcs11 URL
        /// carries no password, as the current PIN in SetNewPIN, and as the operation PIN pushed to
        /// the PKCS#11 crypto provider.
        /// </summary>
        private string FPIN;
        private string FTempPath;
        /// <summary>
        /// The number of PIN tries OpenPKCS11 allows; it defaults to 1. A value of 0 or less means
        /// the login loop never runs, so no login is attempted and no login error is raised.
        /// </summary>
        private int FAuthAttempts;
        /// <summary>
        /// Index of the slot whose session OpenPKCS11 opened, or -1 when no session was opened.
        /// Open resets it before dispatching and Close resets it after cleanup.
        /// </summary>
        private int FLoadedSlot;
        private SBPKCS11Base.TSBPKCS11TextEncodingMode FTextEncodingMode;
        /// <summary>
        /// The requested PKCS#11 slot: an index, SlotAuto or SlotNone. OpenPKCS11 resets it to
        /// SlotAuto before reading the URL, so the slot actually used comes from the URL's slot
        /// item.
        /// </summary>
        private int FSlot;
        /// <summary>
        /// The login kind: "user", "so" or "admin", mapped by LoginTypeFromString, or "no" to skip
        /// login. The URL's user part, or a login=no or login=0 query item, overrides it while
        /// OpenPKCS11 runs.
        /// </summary>
        private string FLogin;
        /// <summary>
        /// ContainerName, StoreName, KeyExportable and KeyProtected are only read in
        /// AddCertificateToStorage, when adding to a Windows system store.
        /// </summary>
        private string FContainerName;
        private string FStoreName;
        private bool FKeyExportable;
        private bool FKeyProtected;
        protected CertificateList FCertificates;
        protected CertificateList FSelectedCertificates;
        protected string FStorageLocation;
        protected string FStorageID;
        /// <summary>
        /// When a store is open, exactly one of FCertStorage and FUniCertStorage is set: kmip and
        /// vault locations use the universal storage, and every other location uses the custom
        /// storage. FCryptoProvider is set only for pkcs11, kmip and vault.
        /// </summary>
        protected SBCustomCertStorage.TElCustomCertStorage FCertStorage;
        protected SBUniversalCertStorage.TElUniversalCertStorage FUniCertStorage;
        protected SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;

        /// <summary>
        /// Passes the reference through an object-typed temporary so EngineUtils.FreeAndNil can
        /// take it by ref for any class type. It then casts whatever FreeAndNil leaves in the
        /// temporary back into the caller's variable.
        /// </summary>
        private static void FreeObject<T>(ref T obj) where T : class {
            object tmp = obj;
            EngineUtils.FreeAndNil(ref tmp);
            obj = (T)tmp;
        }

        /// <summary>
        /// The finally block nulls all three fields even when freeing one of them throws, so
        /// IsOpened reports false afterwards and a later Open is not refused.
        /// </summary>
        private void FreeStorage() {
            try {
                FreeObject(ref FCertStorage);
                FreeObject(ref FUniCertStorage);
                if (FCryptoProvider != null)
                    FreeObject(ref FCryptoProvider);
            }
            finally {
                FCertStorage = null;
                FUniCertStorage = null;
                FCryptoProvider = null;
            }
        }

        private void ClearCerts() {
            FCertificates.Clear();
        }

        /// <summary>
        /// Memory stores, and "java" stores from CreateNew, start as an empty memory storage;
        /// nothing is read from disk.
        /// </summary>
        private void CreateNewMemory() {
            FCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
        }

        /// <summary>
        /// StorageID is not read here; Close(true) later writes to FStorageID. For example,
        /// CreateNew("file", "out.pfx"), then adding certificates and calling Close(true), asks for
        /// a password and writes a PFX file to out.pfx.
        /// </summary>
        private void CreateNewFile(string StorageID) {
            FCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
            FFileStorageType = CertFormatPfx;
        }

        private void CreateNewApple(string StorageID) {
            string url = StorageID;
            string protocol = null, user = null, password = null, host = null, path = null, anchor = null, parameters = null;
            ushort port = 0;
            if (!SBStrUtils.__Global.StringStartsWith(url, "apple://"))
                url = "apple://" + url;
            SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
            if (string.IsNullOrEmpty(path))
                EngineUtils.RaiseError(1048577, "Invalid path");
            // With no password in the URL, the owner is asked for one. A cancelled prompt raises
            // before any keychain is created.
            if (string.IsNullOrEmpty(password))
                password = GetPassword("Write password for Apple storage");
            try {
                SBAppleCertStorage.TElAppleCertStorage.MetaClass.Instance.CreateKeychain(path, password);
                url = SBStrUtils.__Global.StringSubstring(url, 8 + EngineUtils.StringStartIndex());
                OpenApple(url);
            }
            catch (EngineException) {
                // Engine errors propagate unchanged, and any other exception is wrapped by
                // ErrorHandler.Reraise with a generic message. Both paths release the storage
                // first, so a failed creation leaves the component closed.
                FreeObject(ref FCertStorage);
                throw;
            }
            catch (Exception ex) {
                FreeObject(ref FCertStorage);
                ErrorHandler.Reraise(ex, "Failed to create new certificate storage");
            }
        }

        /// <summary>
        /// Opening "memory", or an empty ID, always starts from an empty storage; nothing carries
        /// over from earlier opens.
        /// </summary>
        private void OpenMemory() {
            FCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
        }

        private void OpenFile(string FileName) {
            FCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
            try {
                // DetectCertFileFormat decides the branch. A value outside the four CertFormat
                // constants raises "Unsupported certificate storage format" through the default
                // case.
                int format = SBX509.TElX509Certificate.MetaClass.Instance.DetectCertFileFormat(FileName);
                int res = 0;
                switch (format) {
                    case CertFormatDer:
                    {
                        // A DER file holds one certificate. It is loaded into a temporary object
                        // with an empty password, added to the memory storage, and the temporary
                        // is freed in finally even when loading or adding throws.
                        SBX509.TElX509Certificate vCert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
                        try {
                            res = vCert.LoadFromFileAuto(FileName, "");
                            if (res != 0)
                                EngineUtils.RaiseError(28311562, "Unsupported certificate storage format");
                            FCertStorage.Add(vCert, false);
                        }
                        finally {
                            FreeObject(ref vCert);
                        }
                    }
                    break;
                    case CertFormatPem:
                    {
                        // PEM and PFX always ask for a password before reading, whether or not the
                        // file turns out to be encrypted. The stream is released in finally even
                        // when loading throws.
                        string sPass = GetPassword("Read password for PEM file");
                        Stream iStream = EngineUtils.OpenFileStream(FileName);
                        try {
                            res = FCertStorage.LoadFromStreamPEM(iStream, sPass, 0);
                        }
                        finally {
                            FreeObject(ref iStream);
                        }
                    }
                    break;
                    case CertFormatPfx:
                    {
                        string sPass = GetPassword("Read password for PFX file");
                        Stream iStream = EngineUtils.OpenFileStream(FileName);
                        try {
                            res = FCertStorage.LoadFromStreamPFX(iStream, sPass, 0);
                        }
                        finally {
                            FreeObject(ref iStream);
                        }
                    }
                    break;
                    case CertFormatPkcs7:
                    {
                        // PKCS#7 bundles are loaded without asking for a password.
                        Stream iStream = EngineUtils.OpenFileStream(FileName);
                        try {
                            res = FCertStorage.LoadFromStreamPKCS7(iStream, 0);
                        }
                        finally {
                            FreeObject(ref iStream);
                        }
                    }
                    break;
                    default:
                        EngineUtils.RaiseError(28311562, "Unsupported certificate storage format");
                        break;
                }
                // Any nonzero result from the loaders is raised with that result as the error
                // code. FFileStorageType is recorded only once loading succeeded, so a failed open
                // does not change the save format.
                if (res != 0)
                    EngineUtils.RaiseError(res, "Failed to open the certificate storage");
                FFileStorageType = format;
            }
            catch (EngineException) {
                FreeObject(ref FCertStorage);
                throw;
            }
            catch (Exception ex) {
                FreeObject(ref FCertStorage);
                ErrorHandler.Reraise(ex, "Failed to open the certificate storage");
            }
        }

        private void OpenSystem(string StorageID) {
            string protocol = null, user = null, password = null, host = null, path = null, anchor = null, parameters = null;
            ushort port = 0;
            string url = string.Concat("system://", StorageID);
            SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
            SBWinCertStorage.TSBStorageAccessType accessType = SBWinCertStorage.TSBStorageAccessType.atCurrentUser;
            // An empty user, or "currentuser", means current-user access; "localmachine" and
            // "currentservice" pick the other two scopes. Any other user name raises before a
            // storage object is created.
            if (user == "" || user == "currentuser")
                accessType = SBWinCertStorage.TSBStorageAccessType.atCurrentUser;
            else if (user == "localmachine")
                accessType = SBWinCertStorage.TSBStorageAccessType.atLocalMachine;
            else if (user == "currentservice")
                accessType = SBWinCertStorage.TSBStorageAccessType.atCurrentService;
            else
                EngineUtils.RaiseError(28311560, string.Concat("Unsupported user: ", user));

            string sStoreName = "";
            bool bReadOnly = false;
            // Query parsing has the same shape in each Open* helper: a leading "?" is dropped,
            // items are split on "&", and an item without "=" is treated as a name with an empty
            // value.
            string query = parameters;
            if (SBStrUtils.__Global.StringStartsWith(query, "?"))
                query = SBStrUtils.__Global.StringSubstring(query, 1);
            string[] pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
            if (pairs != null) {
                for (int i = 0; i < pairs.Length; i++) {
                    string name, value;
                    if (!SBStrUtils.__Global.StringSplitPV(pairs[i], out name, out value, '=')) {
                        name = pairs[i];
                        value = "";
                    }
                    if (name == "store")
                        sStoreName = value;
                    else if (name == "readonly")
                        bReadOnly = SBStrUtils.__Global.StrToIntDef(value, 1) != 0;
                }
            }
            // Without a store item, the "MY" store is opened.
            if (string.IsNullOrEmpty(sStoreName))
                sStoreName = "MY";

            // The Windows storage object is assigned to FCertStorage before it is configured, so
            // the catch blocks can free it through the field.
            SBWinCertStorage.TElWinCertStorage winStorage = new SBWinCertStorage.TElWinCertStorage((SBBaseClasses.Component)null);
            FCertStorage = winStorage;
            try {
                winStorage.AccessType = accessType;
                winStorage.ReadOnly = bReadOnly;
                // The store list update is bracketed by BeginUpdate and EndUpdate. EndUpdate runs
                // in finally, so the list is not left mid-update if Add throws.
                winStorage.SystemStores.BeginUpdate();
                try {
                    winStorage.SystemStores.Add(sStoreName);
                }
                finally {
                    winStorage.SystemStores.EndUpdate();
                }
            }
            catch (EngineException) {
                FreeObject(ref FCertStorage);
                throw;
            }
            catch (Exception ex) {
                FreeObject(ref FCertStorage);
                ErrorHandler.Reraise(ex, "Failed to open the certificate storage");
            }
        }

        private void OpenPKCS11(string StorageID) {
            string protocol = null, user = null, password = null, host = null, path = null, anchor = null, parameters = null;
            ushort port = 0;
            string url = string.Concat("pkcs11://", StorageID);
            SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
            // Validates only the URL's user part; an unknown name raises before any driver is
            // loaded. The numeric login type is computed again later from FLogin.
            LoginTypeFromString(user, true);
            FSlot = SlotAuto;
            // PKCS#11 sessions open read-only unless the query says readonly=0.
            bool bReadOnly = true;
            if (!string.IsNullOrEmpty(user))
                FLogin = user;

            string query = parameters;
            if (SBStrUtils.__Global.StringStartsWith(query, "?"))
                query = SBStrUtils.__Global.StringSubstring(query, 1);
            string[] pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
            if (pairs != null) {
                for (int i = 0; i < pairs.Length; i++) {
                    string name, value;
                    if (!SBStrUtils.__Global.StringSplitPV(pairs[i], out name, out value, '=')) {
                        name = pairs[i];
                        value = "";
                    }
                    if (name == "slot")
                        FSlot = SBStrUtils.__Global.StrToIntDef(value, SlotAuto);
                    else if (name == "readonly")
                        bReadOnly = SBStrUtils.__Global.StrToIntDef(value, 1) != 0;
                    else if (name == "login") {
                        // login=no or login=0, in any case, suppresses login; other login values
                        // are ignored here and FLogin keeps its value.
                        if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "no") == 0 || SBStrUtils.__Global.StringCompareIgnoreCase(value, "0") == 0)
                            FLogin = "no";
                    }
                }
            }
            if (FSlot == SlotNone)
                FLogin = "no";

            // The platform check is wrapped so that any exception from reading the OS version
            // leaves bWindows false, and the path is then handled as on other platforms.
            bool bWindows = false;
            try {
                PlatformID platform = Environment.OSVersion.Platform;
                bWindows = platform == PlatformID.Win32NT || platform == PlatformID.Win32S ||
                    platform == PlatformID.Win32Windows || platform == PlatformID.WinCE;
            }
            catch (Exception) {
            }

            string sDllName;
            if (bWindows) {
                // On Windows, a parsed path such as "/C:/tokens/p11.dll" has its slashes
                // normalised by PathNormalizeSlashes and loses its leading slash, so the drive
                // letter comes first.
                sDllName = path;
                if (!string.IsNullOrEmpty(sDllName)) {
                    sDllName = SBStrUtils.__Global.PathNormalizeSlashes(sDllName);
                    char first = sDllName[EngineUtils.StringStartIndex()];
                    if (first == '/' || first == '\\')
                        sDllName = SBStrUtils.__Global.StringSubstring(sDllName, 1);
                }
            }
            else
                sDllName = path;

            // A trailing slash or backslash is trimmed on every platform, so "/usr/lib/p11.so/"
            // becomes "/usr/lib/p11.so".
            if (!string.IsNullOrEmpty(sDllName)) {
                char last = sDllName[sDllName.Length - EngineUtils.StringLastCharOffset()];
                if (last == '/' || last == '\\')
                    sDllName = SBStrUtils.__Global.StringSubstring(sDllName, 0, sDllName.Length - 1);
            }
            // If no file exists under the name as given, it is percent-decoded, so
            // "C:/Program%20Files/p11.dll" becomes "C:/Program Files/p11.dll".
            if (!EngineUtils.FileExists(sDllName))
                sDllName = SBEncoding.__Global.URLDecode(sDllName, false);

            // The provider and storage are assigned to the fields before the try, so the catch
            // blocks can free both on any failure.
            FCryptoProvider = new SBCryptoProvPKCS11.TElPKCS11CryptoProvider();
            SBPKCS11CertStorage.TElPKCS11CertStorage pkcs11Storage = new SBPKCS11CertStorage.TElPKCS11CertStorage((SBBaseClasses.Component)null);
            FCertStorage = pkcs11Storage;
            try {
                pkcs11Storage.CryptoProvider = FCryptoProvider;
                pkcs11Storage.DLLName = sDllName;
                // Module parameters are applied before Open because Open loads the driver named in
                // DLLName. The same query items parsed above are passed, and ApplyPKCS11Params
                // ignores the ones already handled here.
                ApplyPKCS11Params(pkcs11Storage, pairs);
                if (FOwner != null)
                    FOwner.FireNotification("PKCS11BeforeLoadDriver", sDllName);
                pkcs11Storage.Open();
                if (FOwner != null)
                    FOwner.FireNotification("PKCS11DriverLoaded", sDllName);

                SBPKCS11Base.TElPKCS11SessionInfo session = null;
                // Slot search: with SlotAuto the first slot reporting a token is taken, and with
                // an explicit index only that index can match. For example, slots 0 (empty) and 1
                // (token) give slot 1 under auto, while slot=5 on a two-slot module leaves -1 and
                // raises below.
                if (FSlot != SlotNone) {
                    int slotIndex = -1;
                    int slotCount = pkcs11Storage.Module.SlotCount;
                    for (int i = 0; i < slotCount; i++) {
                        if ((FSlot == SlotAuto && pkcs11Storage.Module.get_Slot(i).TokenPresent) || FSlot == i) {
                            slotIndex = i;
                            break;
                        }
                    }
                    // The notification carries the chosen index, which can be -1 if no slot
                    // matched. The check after it raises in that case, and also for an explicit
                    // slot that has no token.
                    if (FOwner != null)
                        FOwner.FireNotification("PKCS11BeforeOpenSession", EngineUtils.IntToStr(slotIndex));
                    if (slotIndex == -1 || !pkcs11Storage.Module.get_Slot(slotIndex).TokenPresent)
                        EngineUtils.RaiseError(28311559, "The slot has not been found or is empty");
                    session = pkcs11Storage.OpenSession(slotIndex, bReadOnly);
                    FLoadedSlot = slotIndex;
                    // The certificate list is rebuilt before the SessionOpened notification, so
                    // handlers see the certificates visible without login. It is rebuilt again
                    // after a successful login.
                    if (FOwner != null) {
                        UpdateCertsProperty();
                        FOwner.FireNotification("PKCS11SessionOpened", "");
                    }
                }
                else
                    FLoadedSlot = -1;

                // Login runs only when FLogin is not "no" (in any case) and a session exists. With
                // SlotNone no session is opened, so there is no login.
                if (!SBStrUtils.__Global.StringEquals(FLogin, "no", true) && session != null) {
                    int userType = LoginTypeFromString(FLogin, true);
                    int attempts = 0;
                    string sPin = password;
                    int loginError = 0;
                    // PIN source order: the URL's password part, then the configured PIN, then a
                    // prompt inside the loop.
                    if (string.IsNullOrEmpty(sPin) && !string.IsNullOrEmpty(FPIN))
                        sPin = FPIN;
                    // The text encoding mode is copied onto the session before any Login call.
                    session.TextEncodingMode = FTextEncodingMode;
                    while (attempts < FAuthAttempts) {
                        // The first try prompts only if no PIN is known, and every later try
                        // prompts. For example, with AuthAttempts 3 and a wrong URL PIN: try 1
                        // uses the URL PIN, tries 2 and 3 use prompted PINs, and if all fail the
                        // last error code is raised.
                        if ((string.IsNullOrEmpty(sPin) && attempts == 0) || attempts > 0)
                            sPin = GetPassword("PKCS#11 session PIN");
                        if (FOwner != null)
                            FOwner.FireNotification("PKCS11BeforeLogin", "");
                        try {
                            session.Login(userType, sPin);
                            loginError = 0;
                            if (FOwner != null) {
                                UpdateCertsProperty();
                                FOwner.FireNotification("PKCS11LoggedIn", "");
                            }
                            break;
                        }
                        catch (SBPKCS11Base.EElPKCS11Error ex) {
                            loginError = ex.ErrorCode;
                            if (FOwner != null)
                                FOwner.FireNotification("PKCS11LoginError", EngineUtils.IntToStr(ex.ErrorCode));
                            // Error codes 160, 161 and 257 count as a failed try and loop again.
                            // Code 256 ends the loop and is not treated as a failure. Any other
                            // PKCS#11 error is rethrown at once and handled by the outer catch
                            // blocks.
                            if (ex.ErrorCode == 160 || ex.ErrorCode == 161 || ex.ErrorCode == 257)
                                attempts++;
                            else if (ex.ErrorCode == 256)
                                break;
                            else
                                throw;
                        }
                    }
                    // After the loop, only a nonzero code other than 256 is raised. That happens
                    // when every allowed try ended in one of the counted codes.
                    if (loginError != 0 && loginError != 256)
                        EngineUtils.RaiseError(loginError, "Failed to sign in to the storage");
                }
            }
            catch (EngineException) {
                ClearSelectedCerts();
                FreeObject(ref FCertStorage);
                FreeObject(ref FCryptoProvider);
                throw;
            }
            catch (Exception ex) {
                ClearSelectedCerts();
                FreeObject(ref FCertStorage);
                FreeObject(ref FCryptoProvider);
                ErrorHandler.Reraise(ex, "Failed to open the certificate storage");
            }
        }

        /// <summary>
        /// Params may also hold items meant for OpenPKCS11, such as slot, readonly and login. Names
        /// not listed below are ignored, and a null array does nothing.
        /// </summary>
        private void ApplyPKCS11Params(SBPKCS11CertStorage.TElPKCS11CertStorage Storage, string[] Params) {
            if (Params == null)
                return;
            for (int i = 0; i < Params.Length; i++) {
                string name, value;
                if (!SBStrUtils.__Global.StringSplitPV(Params[i], out name, out value, '=')) {
                    name = Params[i];
                    value = "";
                }
                int iValue;
                // For singlethreaded, 0 stops trying single-threaded mode, 1 or the bare name
                // enables trying it, and 2 enforces single-threaded threading. Other numbers leave
                // the storage unchanged.
                if (name == "singlethreaded") {
                    iValue = SBStrUtils.__Global.StrToIntDef(value, 1);
                    if (iValue == 0)
                        Storage.TrySingleThreadedMode = false;
                    else if (iValue == 1)
                        Storage.TrySingleThreadedMode = true;
                    else if (iValue == 2)
                        Storage.ThreadingMode = SBPKCS11Base.TSBPKCS11ThreadingMode.ptmEnforceSingleThreaded;
                }
                else if (name == "accessmode") {
                    // accessmode=full selects full token access; any other value, including an
                    // empty one, selects compatible mode.
                    if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "full") == 0)
                        Storage.TokenAccessMode = SBPKCS11Base.TSBPKCS11TokenAccessMode.tamFull;
                    else
                        Storage.TokenAccessMode = SBPKCS11Base.TSBPKCS11TokenAccessMode.tamCompatible;
                }
                else if (name == "importfirst") {
                    // Unrecognised importfirst values, and the bare name, set the automatic import
                    // order.
                    if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "key") == 0)
                        Storage.ImportOrder = SBPKCS11CertStorage.TSBPKCS11CertStorageImportOrder.csioKeyFirst;
                    else if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "cert") == 0)
                        Storage.ImportOrder = SBPKCS11CertStorage.TSBPKCS11CertStorageImportOrder.csioCertificateFirst;
                    else if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "pubkey") == 0)
                        Storage.ImportOrder = SBPKCS11CertStorage.TSBPKCS11CertStorageImportOrder.csioPublicKeyFirst;
                    else
                        Storage.ImportOrder = SBPKCS11CertStorage.TSBPKCS11CertStorageImportOrder.csioAuto;
                }
                else if (name == "ptrsize") {
                    // ptrsize, intsize and alignment change the storage only when the value parses
                    // to a number other than -1.
                    iValue = SBStrUtils.__Global.StrToIntDef(value, -1);
                    if (iValue != -1)
                        Storage.PlatformPointerSize = iValue;
                }
                else if (name == "intsize") {
                    iValue = SBStrUtils.__Global.StrToIntDef(value, -1);
                    if (iValue != -1)
                        Storage.PlatformLongIntSize = iValue;
                }
                else if (name == "alignment") {
                    iValue = SBStrUtils.__Global.StrToIntDef(value, -1);
                    if (iValue != -1)
                        Storage.PlatformAlignment = iValue;
                }
                else if (name == "nssconfigdir") {
                    // Each NSS item is URL-decoded and also switches the storage into NSS mode.
                    // Exceptions from decoding or assigning are swallowed, so a bad NSS item
                    // leaves that setting, and possibly the NSS mode flag, as they were.
                    try {
                        Storage.NSSParams.ConfigDir = SBEncoding.__Global.URLDecode(value, false);
                        Storage.NSSParams.UseNSSMode = true;
                    }
                    catch (Exception) {
                    }
                }
                else if (name == "nsscertprefix") {
                    try {
                        Storage.NSSParams.CertPrefix = SBEncoding.__Global.URLDecode(value, false);
                        Storage.NSSParams.UseNSSMode = true;
                    }
                    catch (Exception) {
                    }
                }
                else if (name == "nsskeyprefix") {
                    try {
                        Storage.NSSParams.KeyPrefix = SBEncoding.__Global.URLDecode(value, false);
                        Storage.NSSParams.UseNSSMode = true;
                    }
                    catch (Exception) {
                    }
                }
                else if (name == "nsssecmod") {
                    try {
                        Storage.NSSParams.SecMod = SBEncoding.__Global.URLDecode(value, false);
                        Storage.NSSParams.UseNSSMode = true;
                    }
                    catch (Exception) {
                    }
                }
                else if (name == "nssflags") {
                    try {
                        Storage.NSSParams.Flags = SBEncoding.__Global.URLDecode(value, false);
                        Storage.NSSParams.UseNSSMode = true;
                    }
                    catch (Exception) {
                    }
                }
                else if (name == "nssparamstr") {
                    try {
                        Storage.NSSParams.RawParamsStr = SBEncoding.__Global.URLDecode(value, false);
                        Storage.NSSParams.UseNSSMode = true;
                    }
                    catch (Exception) {
                    }
                }
                else if (name == "autorefreshslots")
                    SetPKCS11Option(Storage, 1, SBStrUtils.__Global.StrToIntDef(value, 0) != 0);
                else if (name == "createpubkeys")
                    SetPKCS11Option(Storage, 2, SBStrUtils.__Global.StrToIntDef(value, 0) != 0);
                else if (name == "uniqueids")
                    SetPKCS11Option(Storage, 8, SBStrUtils.__Global.StrToIntDef(value, 0) != 0);
                else if (name == "nonotifications")
                    SetPKCS11Option(Storage, 16, SBStrUtils.__Global.StrToIntDef(value, 0) != 0);
                else if (name == "smartkeysearch")
                    SetPKCS11Option(Storage, 32, SBStrUtils.__Global.StrToIntDef(value, 0) != 0);
                else if (name == "noslotinfoupdates")
                    SetPKCS11Option(Storage, 64, SBStrUtils.__Global.StrToIntDef(value, 0) != 0);
                else if (name == "inittemplateforfind")
                    SetPKCS11Option(Storage, 128, SBStrUtils.__Global.StrToIntDef(value, 0) != 0);
                else if (name == "usegetprocaddress")
                    SetPKCS11Option(Storage, 256, SBStrUtils.__Global.StrToIntDef(value, 0) != 0);
                else if (name == "autodetectalignment")
                    SetPKCS11Option(Storage, 512, SBStrUtils.__Global.StrToIntDef(value, 0) != 0);
                else if (name == "deepkeylookup")
                    SetPKCS11Option(Storage, 2048, SBStrUtils.__Global.StrToIntDef(value, 0) != 0);
            }
        }

        /// <summary>
        /// Sets or clears one bit of PKCS11Options and leaves the others. The flag items in
        /// ApplyPKCS11Params parse with default 0, so a bare "createpubkeys" clears its bit while
        /// "createpubkeys=1" sets it. For example, options 2 with uniqueids=1 become 2 | 8 = 10.
        /// </summary>
        private void SetPKCS11Option(SBPKCS11CertStorage.TElPKCS11CertStorage Storage, int Option, bool Enabled) {
            if (Enabled)
                Storage.PKCS11Options = Storage.PKCS11Options | Option;
            else
                Storage.PKCS11Options = Storage.PKCS11Options & ~Option;
        }

        private void OpenKMIP(string StorageID) {
            string protocol = null, user = null, password = null, host = null, path = null, anchor = null, parameters = null;
            ushort port = 0;
            string url = string.Concat("kmip://", StorageID);
            SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
            int encoder = 0;
            string query = parameters;
            if (SBStrUtils.__Global.StringStartsWith(query, "?"))
                query = SBStrUtils.__Global.StringSubstring(query, 1);
            string[] pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
            if (pairs != null) {
                for (int i = 0; i < pairs.Length; i++) {
                    string name, value;
                    if (!SBStrUtils.__Global.StringSplitPV(pairs[i], out name, out value, '=')) {
                        name = pairs[i];
                        value = "";
                    }
                    // Only the encoder item is read, compared ignoring case. A missing or
                    // non-numeric value leaves encoder at 0.
                    if (SBStrUtils.__Global.StringEquals(name, "encoder", true))
                        encoder = SBStrUtils.__Global.StrToIntDef(value, 0);
                }
            }
            FCryptoProvider = new SBCryptoProvKMIP.TElKMIPCryptoProvider();
            FUniCertStorage = new SBUniversalCertStorage.TElUniversalCertStorage();
            try {
                FUniCertStorage.CryptoProvider = FCryptoProvider;
                // The provider is attached to the storage before its connection settings are set,
                // and Open runs last. Host, user and password are passed as UTF-8 bytes; port and
                // encoder are passed as integer buffers.
                FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_HOST, SBStrUtils.__Global.StrToUTF8(host));
                // A port of 0 from the URL means none was given, and 5696 is used instead.
                if (port > 0)
                    FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_PORT, SBCryptoProvUtils.__Global.GetBufferFromInteger(port));
                else
                    FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_PORT, SBCryptoProvUtils.__Global.GetBufferFromInteger(5696));
                FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_ENCODER_TYPE, SBCryptoProvUtils.__Global.GetBufferFromInteger(encoder));
                FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_USERNAME, SBStrUtils.__Global.StrToUTF8(user));
                FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_PASSWORD, SBStrUtils.__Global.StrToUTF8(password));
                FUniCertStorage.Open();
            }
            catch (Exception ex) {
                FreeObject(ref FUniCertStorage);
                FreeObject(ref FCryptoProvider);
                ErrorHandler.Reraise(ex, "Failed to open the certificate storage");
            }
        }

        private void OpenApple(string StorageID) {
            string protocol = null, user = null, password = null, host = null, path = null, anchor = null, parameters = null;
            ushort port = 0;
            string url = string.Concat("apple://", StorageID);
            SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
            int keychainIndex = -1;
            bool bReadOnly = false;
            string query = parameters;
            if (SBStrUtils.__Global.StringStartsWith(query, "?"))
                query = SBStrUtils.__Global.StringSubstring(query, 1);
            string[] pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
            if (pairs != null) {
                for (int i = 0; i < pairs.Length; i++) {
                    string name, value;
                    if (!SBStrUtils.__Global.StringSplitPV(pairs[i], out name, out value, '=')) {
                        name = pairs[i];
                        value = "";
                    }
                    // keychainindex starts at -1, meaning no keychain is opened by index. A bare
                    // keychainindex, or a non-numeric value, gives index 0.
                    if (name == "keychainindex")
                        keychainIndex = SBStrUtils.__Global.StrToIntDef(value, 0);
                    else if (name == "readonly")
                        bReadOnly = SBStrUtils.__Global.StrToIntDef(value, 1) != 0;
                }
            }
            SBAppleCertStorage.TElAppleCertStorage appleStorage = new SBAppleCertStorage.TElAppleCertStorage((SBBaseClasses.Component)null);
            FCertStorage = appleStorage;
            try {
                appleStorage.ReadOnly = bReadOnly;
                // A path other than empty or "/" replaces the default keychain list with that
                // single keychain.
                if (!string.IsNullOrEmpty(path) && !SBStrUtils.__Global.StringEquals(path, "/")) {
                    appleStorage.Keychains.Clear();
                    appleStorage.Keychains.Add(path);
                }
                if (keychainIndex >= 0)
                    appleStorage.OpenKeychainByIndex(keychainIndex);
            }
            catch (EngineException) {
                FreeObject(ref FCertStorage);
                throw;
            }
            catch (Exception ex) {
                FreeObject(ref FCertStorage);
                ErrorHandler.Reraise(ex, "Failed to open the certificate storage");
            }
        }

        private void OpenVault(string StorageID) {
            FCryptoProvider = new SBCryptoProvKeyVault.TElKeyVaultCryptoProvider();
            FUniCertStorage = new SBUniversalCertStorage.TElUniversalCertStorage();
            try {
                // The whole StorageID, as bytes, is given to the provider as its host property;
                // vault locations are not parsed as URLs.
                FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_HOST, SBUtils.__Global.BytesOfString(StorageID));
                FUniCertStorage.CryptoProvider = FCryptoProvider;
                FUniCertStorage.Open();
            }
            catch (Exception ex) {
                FreeObject(ref FUniCertStorage);
                FreeObject(ref FCryptoProvider);
                ErrorHandler.Reraise(ex, "Failed to open the certificate storage");
            }
        }

        private void OpenJKS(string FileName) {
            FCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
            try {
                // The password is asked for before the file is opened, and the stream is released
                // in finally.
                string sPass = GetPassword("Read password for JKS file");
                Stream iStream = EngineUtils.OpenFileStream(FileName);
                try {
                    FCertStorage.LoadFromStreamJKS(iStream, sPass, 0, null);
                }
                finally {
                    FreeObject(ref iStream);
                }
            }
            catch (EngineException) {
                FreeObject(ref FCertStorage);
                throw;
            }
            catch (Exception ex) {
                FreeObject(ref FCertStorage);
                ErrorHandler.Reraise(ex, "Failed to open the certificate storage");
            }
        }

        /// <summary>
        /// Passes the description and two one-element arrays to the owner's FirePasswordNeeded, so
        /// the handler can write back a password and a cancel flag. Without an owner, the result is
        /// an empty password. A cancel raises "Cancelled by the user" instead of returning.
        /// </summary>
        private string GetPassword(string Description) {
            string sPass = "";
            bool bCancel = false;
            if (FOwner != null) {
                string[] passRef = EngineUtils.ToRefArray(sPass);
                bool[] cancelRef = EngineUtils.ToRefArray(bCancel);
                FOwner.FirePasswordNeeded(Description, passRef, cancelRef);
                sPass = EngineUtils.FromRefArray(passRef);
                bCancel = EngineUtils.FromRefArray(cancelRef);
            }
            if (bCancel)
                EngineUtils.RaiseError(1048582, "Cancelled by the user");
            return sPass;
        }

        /// <summary>
        /// Rebuilds FCertificates from scratch with one wrapper per storage certificate, in storage
        /// order. Each wrapper's native Tag points to the storage certificate, and the storage
        /// certificate's Tag points back to the wrapper. SyncCertsProperty, Remove and
        /// AddCertificateToStorage match entries through these links. If a wrapper fails to load,
        /// it is freed and the exception propagates, leaving the list partly filled.
        /// </summary>
        private void UpdateCertsProperty() {
            ClearCerts();
            int iCount = GetStorageCertCount();
            for (int i = 0; i < iCount; i++) {
                CertificateImpl cert = new CertificateImpl();
                try {
                    cert.LoadFromNative(GetStorageCert(i));
                }
                catch (Exception) {
                    FreeObject(ref cert);
                    throw;
                }
                int idx = FCertificates.AddObject(cert);
                FCertificates[idx].NativeCertificate.Tag = GetStorageCert(i);
                GetStorageCert(i).Tag = FCertificates[idx];
            }
        }

        /// <summary>
        /// Reconciles FCertificates with the storage after an add or remove without a full rebuild.
        /// The first pass drops wrappers whose linked certificate is no longer in the storage; the
        /// second appends wrappers for storage certificates that no wrapper links to. Surviving
        /// wrappers keep their order, and matching compares object identity, not certificate
        /// content. Both passes scan the storage for every entry, so the work grows with the
        /// product of the two counts.
        /// </summary>
        private void SyncCertsProperty() {
            int i = 0;
            while (i < FCertificates.Count) {
                object native = FCertificates[i].NativeCertificate.Tag;
                bool found = false;
                int iCount = GetStorageCertCount();
                for (int j = 0; j < iCount; j++) {
                    if (native == (object)GetStorageCert(j)) {
                        found = true;
                        break;
                    }
                }
                // i advances only when nothing was removed, because RemoveAt shifts the next
                // wrapper into position i.
                if (!found)
                    FCertificates.RemoveAt(i);
                else
                    i++;
            }

            int iStorageCount = GetStorageCertCount();
            for (i = 0; i < iStorageCount; i++) {
                bool found = false;
                int iListCount = FCertificates.Count;
                for (int j = 0; j < iListCount; j++) {
                    if (FCertificates[j].NativeCertificate.Tag == (object)GetStorageCert(i)) {
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    CertificateImpl cert = new CertificateImpl();
                    try {
                        cert.LoadFromNative(GetStorageCert(i));
                    }
                    catch (Exception) {
                        FreeObject(ref cert);
                        throw;
                    }
                    int idx = FCertificates.AddObject(cert);
                    FCertificates[idx].NativeCertificate.Tag = GetStorageCert(i);
                    GetStorageCert(i).Tag = FCertificates[idx];
                }
            }
        }

        private void ClearSelectedCerts() {
            FSelectedCertificates.Clear();
        }

        private void RefreshPKCS11() {
            // Only PKCS#11 storages are refreshed: every slot is refreshed, then the certificate
            // contexts of the first session if one exists. Other storage kinds pass through
            // unchanged.
            SBPKCS11CertStorage.TElPKCS11CertStorage pkcs11Storage = FCertStorage as SBPKCS11CertStorage.TElPKCS11CertStorage;
            if (pkcs11Storage != null) {
                CheckPKCS11Storage();
                int slotCount = pkcs11Storage.Module.SlotCount;
                for (int i = 0; i < slotCount; i++)
                    pkcs11Storage.Module.get_Slot(i).Refresh();
                if (pkcs11Storage.SessionCount > 0)
                    pkcs11Storage.RefreshCertificateContexts(pkcs11Storage.get_Session(0));
            }
        }

        /// <summary>
        /// This and the helpers below send each call to FUniCertStorage when it is set, otherwise
        /// to FCertStorage. With neither set, the null access throws, which is why every public
        /// caller checks Opened first.
        /// </summary>
        private int GetStorageCertCount() {
            if (FUniCertStorage != null)
                return FUniCertStorage.Count;
            return FCertStorage.Count;
        }

        private SBX509.TElX509Certificate GetStorageCert(int Index) {
            if (FUniCertStorage != null)
                return FUniCertStorage[Index];
            return FCertStorage[Index];
        }

        /// <summary>
        /// The lookup type has to match the storage, because FindFirst and FindNext cast it to the
        /// universal lookup when FUniCertStorage is set.
        /// </summary>
        private SBCustomCertStorage.TElCertificateLookup CreateCertificateLookup() {
            if (FUniCertStorage != null)
                return new SBUniversalCertStorage.TElUniversalCertificateLookup((SBBaseClasses.Component)null);
            return new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.Component)null);
        }

        private int FindFirst(SBCustomCertStorage.TElCertificateLookup Lookup) {
            if (FUniCertStorage != null)
                return FUniCertStorage.FindFirst(Lookup as SBUniversalCertStorage.TElUniversalCertificateLookup);
            return FCertStorage.FindFirst(Lookup);
        }

        private int FindNext(SBCustomCertStorage.TElCertificateLookup Lookup) {
            if (FUniCertStorage != null)
                return FUniCertStorage.FindNext(Lookup as SBUniversalCertStorage.TElUniversalCertificateLookup);
            return FCertStorage.FindNext(Lookup);
        }

        private SBX509.TElX509CertificateChain BuildChain(SBX509.TElX509Certificate Cert) {
            if (FUniCertStorage != null)
                return FUniCertStorage.BuildChain(Cert);
            return FCertStorage.BuildChain(Cert);
        }

        /// <summary>
        /// Adds the certificate through the storage-specific call, then wraps the stored entry into
        /// FCertificates. Apple storage asks for a password only when the certificate carries a
        /// private key.
        /// </summary>
        private void AddCertificateToStorage(SBX509.TElX509Certificate vCert) {
            if (FUniCertStorage != null)
                FUniCertStorage.Add(vCert, true);
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(StorageLocation, "apple")) {
                SBAppleCertStorage.TElAppleCertStorage appleStorage = FCertStorage as SBAppleCertStorage.TElAppleCertStorage;
                if (vCert.PrivateKeyExists)
                    appleStorage.LastPassword = GetPassword("Write password for adding certificate to Apple storage");
                appleStorage.Add(vCert, true, false);
            }
            else if (FCertStorage is SBWinCertStorage.TElWinCertStorage) {
                SBWinCertStorage.TElWinCertStorage winStorage = (SBWinCertStorage.TElWinCertStorage)FCertStorage;
                // Windows store choice: the StoreName setting, else the first store the storage
                // was opened with, else "ROOT". With a ContainerName, the key goes into that
                // container; otherwise the KeyExportable and KeyProtected settings are passed to
                // Add.
                string sStoreName;
                if (!string.IsNullOrEmpty(FStoreName))
                    sStoreName = FStoreName;
                else if (winStorage.SystemStores.Count > 0)
                    sStoreName = winStorage.SystemStores[0];
                else
                    sStoreName = "ROOT";
                if (!string.IsNullOrEmpty(FContainerName))
                    winStorage.Add(vCert, true, sStoreName, FContainerName);
                else
                    winStorage.Add(vCert, sStoreName, true, FKeyExportable, FKeyProtected);
            }
            else
                FCertStorage.Add(vCert, true);

            // Scans from the last index down for a storage entry with no wrapper link that is the
            // same certificate as vCert; entries already listed carry a link, so an unlinked match
            // is a newly stored one. The wrapper is loaded from vCert but linked to the storage
            // entry. If no match is found, the caller's SyncCertsProperty adds a wrapper instead.
            for (int i = GetStorageCertCount() - 1; i >= 0; i--) {
                if (GetStorageCert(i).Tag == ObjectUtils.Nil() && GetStorageCert(i).SameCertificate(vCert)) {
                    CertificateImpl cert = new CertificateImpl();
                    try {
                        cert.LoadFromNative(vCert);
                    }
                    catch (Exception) {
                        FreeObject(ref cert);
                        throw;
                    }
                    int idx = FCertificates.AddObject(cert);
                    FCertificates[idx].NativeCertificate.Tag = GetStorageCert(i);
                    GetStorageCert(i).Tag = FCertificates[idx];
                    break;
                }
            }
        }

        /// <summary>
        /// Index is a position in the storage, not in FCertificates.
        /// </summary>
        private void RemoveFromStorage(int Index) {
            if (FUniCertStorage != null)
                FUniCertStorage.Remove(Index);
            else
                FCertStorage.Remove(Index);
        }

        private void ClearStorage() {
            if (FUniCertStorage != null)
                FUniCertStorage.Clear();
            else
                FCertStorage.Clear();
        }

        private string GetTempPath() {
            return FTempPath;
        }

        private void SetTempPath(string Value) {
            FTempPath = Value;
        }

        /// <summary>
        /// Splits the setting into a name and an index part, and returns an empty string unless
        /// there are exactly two parts. A non-numeric index becomes -1, which disables the indexed
        /// PKCS11Slot* names and makes PKCS11Label and FriendlyName return empty.
        /// </summary>
        protected override string DoGetConfig(string ConfigurationString) {
            string sName;
            int iIndex;
            string sResult = "";
            string[] parts = EngineUtils.SplitIndexedName(ConfigurationString);
            if (parts == null || parts.Length != 2)
                return sResult;
            if (!string.IsNullOrEmpty(parts[1])) {
                sName = parts[0];
                iIndex = SBStrUtils.__Global.StrToIntDef(parts[1], -1);
            }
            else {
                sName = parts[0];
                iIndex = -1;
            }

            // The PKCS#11 names call CheckPKCS11Storage, so reading them on a closed or
            // non-PKCS#11 storage raises instead of returning a default. Names that match nothing
            // here fall through to the base class.
            ClassInfo info = ClassInfo.Instance;
            if (SBStrUtils.__Global.StringEquals(sName, "TempPath", true))
                sResult = info.StrToConfig(TempPath);
            else if (SBStrUtils.__Global.StringEquals(sName, "AuthAttempts", true))
                sResult = info.IntToConfig(FAuthAttempts);
            else if (SBStrUtils.__Global.StringEquals(sName, "PKCS11SlotCount", true))
                sResult = info.IntToConfig(GetPKCS11SlotCount());
            else if (SBStrUtils.__Global.StringEquals(sName, "PKCS11ActiveSlot", true))
                sResult = info.IntToConfig(GetPKCS11ActiveSlot());
            else if (SBStrUtils.__Global.StringEquals(sName, "NewUserPIN", true))
                sResult = info.StrToConfig(GetNewUserPIN());
            else if (SBStrUtils.__Global.StringEquals(sName, "PIN", true))
                sResult = info.StrToConfig(GetPIN());
            else if (SBStrUtils.__Global.StringEquals(sName, "NewPIN", true))
                sResult = info.StrToConfig(GetNewPIN());
            else if (SBStrUtils.__Global.StringEquals(sName, "TextEncodingMode", true))
                sResult = info.StrToConfig(GetTextEncodingMode());
            else if (SBStrUtils.__Global.StringEquals(sName, "Slot", true))
                sResult = info.StrToConfig(GetSlot());
            else if (SBStrUtils.__Global.StringEquals(sName, "Login", true))
                sResult = info.StrToConfig(GetLogin());
            else if (iIndex >= 0 && SBStrUtils.__Global.StringStartsWith(sName, "PKCS11SlotLoggedIn"))
                sResult = info.BoolToConfig(GetPKCS11SlotLoggedIn(iIndex));
            else if (iIndex >= 0 && SBStrUtils.__Global.StringStartsWith(sName, "PKCS11SlotPinNeeded"))
                sResult = info.BoolToConfig(GetPKCS11SlotPinNeeded(iIndex));
            else if (iIndex >= 0 && SBStrUtils.__Global.StringStartsWith(sName, "PKCS11SlotLoginRequired"))
                sResult = info.BoolToConfig(GetPKCS11SlotLoginRequired(iIndex));
            else if (iIndex >= 0 && SBStrUtils.__Global.StringStartsWith(sName, "PKCS11SlotReadOnly"))
                sResult = info.BoolToConfig(GetPKCS11SlotReadOnly(iIndex));
            else if (iIndex >= 0 && SBStrUtils.__Global.StringStartsWith(sName, "PKCS11SlotVendorID"))
                sResult = info.StrToConfig(GetPKCS11SlotVendorID(iIndex));
            else if (iIndex >= 0 && SBStrUtils.__Global.StringStartsWith(sName, "PKCS11SlotDescription"))
                sResult = info.StrToConfig(GetPKCS11SlotDescription(iIndex));
            else if (iIndex >= 0 && SBStrUtils.__Global.StringStartsWith(sName, "PKCS11SlotTokenPresent"))
                sResult = info.BoolToConfig(GetPKCS11SlotTokenPresent(iIndex));
            else if (iIndex >= 0 && SBStrUtils.__Global.StringStartsWith(sName, "PKCS11SlotTokenVendorID"))
                sResult = info.StrToConfig(GetPKCS11SlotTokenVendorID(iIndex));
            else if (iIndex >= 0 && SBStrUtils.__Global.StringStartsWith(sName, "PKCS11SlotTokenLabel"))
                sResult = info.StrToConfig(GetPKCS11SlotTokenLabel(iIndex));
            else if (iIndex >= 0 && SBStrUtils.__Global.StringStartsWith(sName, "PKCS11SlotTokenModel"))
                sResult = info.StrToConfig(GetPKCS11SlotTokenModel(iIndex));
            else if (iIndex >= 0 && SBStrUtils.__Global.StringStartsWith(sName, "PKCS11SlotTokenSerial"))
                sResult = info.StrToConfig(GetPKCS11SlotTokenSerial(iIndex));
            else if (iIndex >= 0 && SBStrUtils.__Global.StringStartsWith(sName, "PKCS11SlotTokenFlags"))
                sResult = info.IntToConfig(GetPKCS11SlotTokenFlags(iIndex));
            else if (SBStrUtils.__Global.StringEquals(ConfigurationString, "ContainerName", true))
                sResult = info.StrToConfig(FContainerName);
            else if (SBStrUtils.__Global.StringEquals(ConfigurationString, "StoreName", true))
                sResult = info.StrToConfig(FStoreName);
            else if (SBStrUtils.__Global.StringEquals(ConfigurationString, "KeyExportable", true))
                sResult = info.BoolToConfig(FKeyExportable);
            else if (SBStrUtils.__Global.StringEquals(ConfigurationString, "KeyProtected", true))
                sResult = info.BoolToConfig(FKeyProtected);
            else if (SBStrUtils.__Global.StringEquals(sName, "PKCS11Label", true)) {
                // PKCS11Label and FriendlyName index into FCertificates, not into the storage, and
                // an out-of-range index gives an empty result. The four Windows store settings
                // above compare the whole configuration string rather than the split name.
                if (iIndex >= 0 && iIndex < FCertificates.Count)
                    sResult = info.StrToConfig(FCertificates.ItemAt(iIndex).NativeHandle.PKCS11Label);
                else
                    sResult = "";
            }
            else if (SBStrUtils.__Global.StringEquals(sName, "FriendlyName", true)) {
                if (iIndex >= 0 && iIndex < FCertificates.Count)
                    sResult = info.StrToConfig(FCertificates.ItemAt(iIndex).NativeHandle.GetFriendlyName());
                else
                    sResult = "";
            }
            else
                sResult = base.DoGetConfig(ConfigurationString);
            return sResult;
        }

        /// <summary>
        /// Names are matched ignoring case, and unknown ones go to the base class. AuthAttempts is
        /// converted with a default of 1, and the two key flags with a default of true. NewPIN and
        /// NewUserPIN act on the open token at once, and PIN is pushed to an open provider. Slot,
        /// Login and TextEncodingMode are only stored for the next OpenPKCS11.
        /// </summary>
        protected override void DoSetConfig(string SettingName, string SettingValue) {
            ClassInfo info = ClassInfo.Instance;
            if (SBStrUtils.__Global.StringEquals(SettingName, "TempPath", true))
                TempPath = info.ConfigToStr(SettingValue);
            else if (SBStrUtils.__Global.StringEquals(SettingName, "AuthAttempts", true))
                FAuthAttempts = info.ConfigToInt(SettingValue, 1);
            else if (SBStrUtils.__Global.StringEquals(SettingName, "NewUserPIN", true))
                SetNewUserPIN(info.ConfigToStr(SettingValue));
            else if (SBStrUtils.__Global.StringEquals(SettingName, "PIN", true))
                SetPIN(info.ConfigToStr(SettingValue));
            else if (SBStrUtils.__Global.StringEquals(SettingName, "NewPIN", true))
                SetNewPIN(info.ConfigToStr(SettingValue));
            else if (SBStrUtils.__Global.StringEquals(SettingName, "TextEncodingMode", true))
                SetTextEncodingMode(info.ConfigToStr(SettingValue));
            else if (SBStrUtils.__Global.StringEquals(SettingName, "Slot", true))
                SetSlot(info.ConfigToStr(SettingValue));
            else if (SBStrUtils.__Global.StringEquals(SettingName, "Login", true))
                SetLogin(info.ConfigToStr(SettingValue));
            else if (SBStrUtils.__Global.StringEquals(SettingName, "ContainerName", true))
                FContainerName = info.ConfigToStr(SettingValue);
            else if (SBStrUtils.__Global.StringEquals(SettingName, "StoreName", true))
                FStoreName = info.ConfigToStr(SettingValue);
            else if (SBStrUtils.__Global.StringEquals(SettingName, "KeyExportable", true))
                FKeyExportable = info.ConfigToBool(SettingValue, true);
            else if (SBStrUtils.__Global.StringEquals(SettingName, "KeyProtected", true))
                FKeyProtected = info.ConfigToBool(SettingValue, true);
            else
                base.DoSetConfig(SettingName, SettingValue);
        }

        /// <summary>
        /// Raises when FCertStorage is null, when it is not a PKCS#11 storage, or when its module
        /// is not loaded. KMIP and vault stores keep FCertStorage null, so they report "not opened"
        /// here.
        /// </summary>
        protected void CheckPKCS11Storage() {
            if (FCertStorage == null)
                EngineUtils.RaiseError(1048579, "The storage is not opened");
            else if (!(FCertStorage is SBPKCS11CertStorage.TElPKCS11CertStorage))
                EngineUtils.RaiseError(28311577, "The storage type does not support this feature");
            else if (((SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage).Module == null)
                EngineUtils.RaiseError(1048579, "The storage is not opened");
        }

        /// <summary>
        /// Returns the number of slots available in the opened storage.
        /// </summary>
        protected int GetPKCS11SlotCount() {
            CheckPKCS11Storage();
            return ((SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage).Module.SlotCount;
        }

        /// <summary>
        /// Returns the PKCS#11 slot in use.
        /// </summary>
        protected int GetPKCS11ActiveSlot() {
            CheckPKCS11Storage();
            // Returns -1 when the storage was opened with slot -1, so no session exists.
            return FLoadedSlot;
        }

        /// <summary>
        /// Indicates if the user has already signed in to the token attached to the slot of interest.
        /// </summary>
        protected bool GetPKCS11SlotLoggedIn(int SlotIndex) {
            CheckPKCS11Storage();
            SBPKCS11CertStorage.TElPKCS11CertStorage storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage;
            bool result = false;
            // The index must lie in 0..SlotCount-1; outside that range the method raises instead
            // of returning false. For example, with 2 slots, index 2 raises. The other per-slot
            // getters below use the same check.
            if (SlotIndex >= 0 && SlotIndex < storage.Module.SlotCount)
                result = storage.Module.get_Slot(SlotIndex).LoggedIn;
            else
                EngineUtils.RaiseError(28311559, "The slot has not been found or is empty");
            return result;
        }

        /// <summary>
        /// Returns <i>True</i> if the token requires a PIN to sign in.
        /// </summary>
        protected bool GetPKCS11SlotPinNeeded(int SlotIndex) {
            CheckPKCS11Storage();
            SBPKCS11CertStorage.TElPKCS11CertStorage storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage;
            bool result = false;
            if (SlotIndex >= 0 && SlotIndex < storage.Module.SlotCount)
                result = storage.Module.get_Slot(SlotIndex).PinNeeded();
            else
                EngineUtils.RaiseError(28311559, "The slot has not been found or is empty");
            return result;
        }

        /// <summary>
        /// Returns <i>True</i> if the token requires you to sign in to the module before use.
        /// </summary>
        protected bool GetPKCS11SlotLoginRequired(int SlotIndex) {
            CheckPKCS11Storage();
            SBPKCS11CertStorage.TElPKCS11CertStorage storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage;
            bool result = false;
            if (SlotIndex >= 0 && SlotIndex < storage.Module.SlotCount)
                result = storage.Module.get_Slot(SlotIndex).LoginRequired();
            else
                EngineUtils.RaiseError(28311559, "The slot has not been found or is empty");
            return result;
        }

        /// <summary>
        /// Returns <i>True</i> if the slot to which this token is attached supports only read-only operations.
        /// </summary>
        protected bool GetPKCS11SlotReadOnly(int SlotIndex) {
            CheckPKCS11Storage();
            SBPKCS11CertStorage.TElPKCS11CertStorage storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage;
            bool result = false;
            if (SlotIndex >= 0 && SlotIndex < storage.Module.SlotCount)
                result = storage.Module.get_Slot(SlotIndex).ReadOnly;
            else
                EngineUtils.RaiseError(28311559, "The slot has not been found or is empty");
            return result;
        }

        /// <summary>
        /// Contains the manufacturer ID of the slot.
        /// </summary>
        protected string GetPKCS11SlotVendorID(int SlotIndex) {
            CheckPKCS11Storage();
            SBPKCS11CertStorage.TElPKCS11CertStorage storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage;
            string result = null;
            if (SlotIndex >= 0 && SlotIndex < storage.Module.SlotCount)
                result = storage.Module.get_Slot(SlotIndex).SlotManufacturerID;
            else
                EngineUtils.RaiseError(28311559, "The slot has not been found or is empty");
            return result;
        }

        /// <summary>
        /// Stores the description of the slot.
        /// </summary>
        protected string GetPKCS11SlotDescription(int SlotIndex) {
            CheckPKCS11Storage();
            SBPKCS11CertStorage.TElPKCS11CertStorage storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage;
            string result = null;
            if (SlotIndex >= 0 && SlotIndex < storage.Module.SlotCount)
                result = storage.Module.get_Slot(SlotIndex).SlotDescription;
            else
                EngineUtils.RaiseError(28311559, "The slot has not been found or is empty");
            return result;
        }

        /// <summary>
        /// Indicates whether the device is attached to the slot.
        /// </summary>
        protected bool GetPKCS11SlotTokenPresent(int SlotIndex) {
            CheckPKCS11Storage();
            SBPKCS11CertStorage.TElPKCS11CertStorage storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage;
            bool result = false;
            if (SlotIndex >= 0 && SlotIndex < storage.Module.SlotCount)
                result = storage.Module.get_Slot(SlotIndex).TokenPresent;
            else
                EngineUtils.RaiseError(28311559, "The slot has not been found or is empty");
            return result;
        }

        /// <summary>
        /// Returns the manufacturer ID of the token attached to the slot.
        /// </summary>
        protected string GetPKCS11SlotTokenVendorID(int SlotIndex) {
            CheckPKCS11Storage();
            SBPKCS11CertStorage.TElPKCS11CertStorage storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage;
            string result = null;
            if (SlotIndex >= 0 && SlotIndex < storage.Module.SlotCount)
                result = storage.Module.get_Slot(SlotIndex).TokenManufacturerID;
            else
                EngineUtils.RaiseError(28311559, "The slot has not been found or is empty");
            return result;
        }

        /// <summary>
        /// Returns the label of the token attached to the slot.
        /// </summary>
        protected string GetPKCS11SlotTokenLabel(int SlotIndex) {
            CheckPKCS11Storage();
            SBPKCS11CertStorage.TElPKCS11CertStorage storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage;
            string result = null;
            if (SlotIndex >= 0 && SlotIndex < storage.Module.SlotCount)
                result = storage.Module.get_Slot(SlotIndex).TokenLabel;
            else
                EngineUtils.RaiseError(28311559, "The slot has not been found or is empty");
            return result;
        }

        /// <summary>
        /// Returns the model of the token attached to the slot.
        /// </summary>
        protected string GetPKCS11SlotTokenModel(int SlotIndex) {
            CheckPKCS11Storage();
            SBPKCS11CertStorage.TElPKCS11CertStorage storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage;
            string result = null;
            if (SlotIndex >= 0 && SlotIndex < storage.Module.SlotCount)
                result = storage.Module.get_Slot(SlotIndex).TokenModel;
            else
                EngineUtils.RaiseError(28311559, "The slot has not been found or is empty");
            return result;
        }

        /// <summary>
        /// Stores the serial number of the token attached to the slot.
        /// </summary>
        protected string GetPKCS11SlotTokenSerial(int SlotIndex) {
            CheckPKCS11Storage();
            SBPKCS11CertStorage.TElPKCS11CertStorage storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage;
            string result = null;
            if (SlotIndex >= 0 && SlotIndex < storage.Module.SlotCount)
                result = storage.Module.get_Slot(SlotIndex).TokenSerial;
            else
                EngineUtils.RaiseError(28311559, "The slot has not been found or is empty");
            return result;
        }

        /// <summary>
        /// Stores the bit flags that describe properties and capabilities of the token attached to the slot.
        /// </summary>
        protected long GetPKCS11SlotTokenFlags(int SlotIndex) {
            long result = 0L;
            CheckPKCS11Storage();
            SBPKCS11CertStorage.TElPKCS11CertStorage storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage;
            if (SlotIndex >= 0 && SlotIndex < storage.Module.SlotCount)
                result = (long)storage.Module.get_Slot(SlotIndex).TokenFlags;
            else
                EngineUtils.RaiseError(28311559, "The slot has not been found or is empty");
            return result;
        }

        /// <summary>
        /// The new PINs are write-only: reading them still requires an open PKCS#11 storage, but
        /// always yields an empty string.
        /// </summary>
        protected string GetNewUserPIN() {
            CheckPKCS11Storage();
            return "";
        }

        protected string GetPIN() {
            // Returns the stored PIN, but only while a PKCS#11 storage is open; otherwise
            // CheckPKCS11Storage raises, even though SetPIN works without one.
            CheckPKCS11Storage();
            return FPIN;
        }

        protected string GetNewPIN() {
            CheckPKCS11Storage();
            return "";
        }

        /// <summary>
        /// Returns the text encoding mode to use when handling textual information on the module.
        /// </summary>
        protected string GetTextEncodingMode() {
            // Maps the stored mode back to the names SetTextEncodingMode accepts; any other mode
            // gives an empty string.
            switch (FTextEncodingMode) {
                case SBPKCS11Base.TSBPKCS11TextEncodingMode.temStandard:
                    return "standard";
                case SBPKCS11Base.TSBPKCS11TextEncodingMode.temANSI:
                    return "ansi";
                case SBPKCS11Base.TSBPKCS11TextEncodingMode.temSmart:
                    return "smart";
                default:
                    return "";
            }
        }

        protected string GetSlot() {
            // SlotAuto reads back as "auto" and every other value as its number, so SlotNone reads
            // "-1".
            if (FSlot != SlotAuto)
                return EngineUtils.IntToStr(FSlot);
            return "auto";
        }

        /// <summary>
        /// Returns the kind of login that was performed while opening the PKCS#11 storage.
        /// </summary>
        protected string GetLogin() {
            // Reports the stored login kind; unlike most PKCS#11 getters, it works with no storage
            // open.
            return FLogin;
        }

        /// <summary>
        /// Initializes the user PIN of the token with the given value.
        /// </summary>
        protected void SetNewUserPIN(string Value) {
            // Requires an open PKCS#11 storage with at least one session, and initialises the user
            // PIN through session 0. Any failure in that call is rewrapped with "Operation
            // failed".
            CheckPKCS11Storage();
            SBPKCS11CertStorage.TElPKCS11CertStorage storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage;
            if (storage.SessionCount < 1)
                EngineUtils.RaiseError(1048579, "No active session available");
            try {
                SBPKCS11Base.TElPKCS11SessionInfo session = storage.get_Session(0);
                session.InitPIN(Value);
            }
            catch (Exception ex) {
                ErrorHandler.Reraise(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Sets the PIN to use during the secure operation.
        /// </summary>
        protected void SetPIN(string Value) {
            // The PIN is stored even with no storage open. It is then pushed as OperationPIN to
            // this component's PKCS#11 provider, and to the provider of session 0, when these
            // exist.
            FPIN = Value;
            if (FCryptoProvider is SBCryptoProvPKCS11.TElPKCS11CryptoProvider)
                (((SBCryptoProvPKCS11.TElPKCS11CryptoProvider)FCryptoProvider).Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).OperationPIN = FPIN;
            SBPKCS11CertStorage.TElPKCS11CertStorage storage = FCertStorage as SBPKCS11CertStorage.TElPKCS11CertStorage;
            if (storage != null && storage.SessionCount > 0 && storage.get_Session(0).CryptoProvider is SBCryptoProvPKCS11.TElPKCS11CryptoProvider)
                (storage.get_Session(0).CryptoProvider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).OperationPIN = FPIN;
        }

        /// <summary>
        /// Changes the user PIN from the current one to the given value.
        /// </summary>
        protected void SetNewPIN(string Value) {
            CheckPKCS11Storage();
            SBPKCS11CertStorage.TElPKCS11CertStorage storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)FCertStorage;
            if (storage.SessionCount < 1)
                EngineUtils.RaiseError(1048579, "No active session available");
            try {
                SBPKCS11Base.TElPKCS11SessionInfo session = storage.get_Session(0);
                // FPIN is passed as the current PIN, so PIN must hold the token's current PIN
                // before NewPIN is set. For example, set PIN to the old value, then NewPIN to the
                // new one. FPIN keeps the old value afterwards.
                session.SetPIN(FPIN, Value);
            }
            catch (Exception ex) {
                ErrorHandler.Reraise(ex, "Operation failed");
            }
        }

        protected void SetTextEncodingMode(string Value) {
            // Matching is case-insensitive through lower-casing, and an unknown name leaves the
            // mode unchanged. The mode is copied onto the session in OpenPKCS11, so it affects
            // storages opened afterwards.
            string sMode = SBStrUtils.__Global.StringToLower(Value);
            if (SBStrUtils.__Global.StringEquals(sMode, "standard"))
                FTextEncodingMode = SBPKCS11Base.TSBPKCS11TextEncodingMode.temStandard;
            else if (SBStrUtils.__Global.StringEquals(sMode, "ansi"))
                FTextEncodingMode = SBPKCS11Base.TSBPKCS11TextEncodingMode.temANSI;
            else if (SBStrUtils.__Global.StringEquals(sMode, "smart"))
                FTextEncodingMode = SBPKCS11Base.TSBPKCS11TextEncodingMode.temSmart;
        }

        protected void SetSlot(string Value) {
            // Empty or "auto" selects SlotAuto. A number is taken as given, so "-1" selects
            // SlotNone. Anything that does not parse also falls back to SlotAuto.
            if (EngineUtils.IsEmpty(Value) || SBStrUtils.__Global.StringEquals(Value, "auto"))
                FSlot = SlotAuto;
            else
                FSlot = SBStrUtils.__Global.StrToIntDef(Value, SlotAuto);
        }

        protected void SetLogin(string Value) {
            // "true" or "yes", in any case, become "user"; every other value is kept verbatim. At
            // login time, LoginTypeFromString raises for values other than "", "user", "so" and
            // "admin", while "no" skips login.
            FLogin = Value;
            if (SBStrUtils.__Global.StringEquals(Value, "true", true) || SBStrUtils.__Global.StringEquals(Value, "yes", true))
                FLogin = "user";
        }

        /// <summary>
        /// Sets or returns the temporary directory.
        /// </summary>
        [InternalProperty]
        protected string TempPath {
            // Exposed to configuration as TempPath; the value is only kept in FTempPath.
            get {
                return GetTempPath();
            }
            set {
                SetTempPath(value);
            }
        }

        public bool IsOpened() {
            // Opened is defined by either storage field being set. Close and FreeStorage null both
            // fields, which is how the component returns to the closed state.
            return FCertStorage != null || FUniCertStorage != null;
        }

        public CertificateList GetCertificates() {
            return FCertificates;
        }

        public CertificateList GetSelectedCertificates() {
            return FSelectedCertificates;
        }

        public string GetStorageID() {
            return FStorageID;
        }

        public string GetStorageLocation() {
            return FStorageLocation;
        }

        public CertificateImpl GetPinnedCert() {
            return FPinnedCert;
        }

        public void SetPinnedCert(CertificateImpl Value) {
            // Assigning the same instance does nothing. Otherwise the old copy is freed and the
            // new value is copied into a fresh CertificateImpl, so the component holds its own
            // object rather than the caller's. Assigning null only frees the old copy.
            if ((object)Value != (object)FPinnedCert) {
                if (FPinnedCert != null) {
                    try {
                        FreeObject(ref FPinnedCert);
                    }
                    finally {
                        FPinnedCert = null;
                    }
                }
                if (Value != null) {
                    FPinnedCert = new CertificateImpl();
                    FPinnedCert.AssignFrom(Value);
                }
            }
        }

        /// <summary>
        /// The object implementing the certificate storage functionality.
        /// </summary>
        public CertificateStorageImpl(object Owner, object Param) : base(Owner, Param) {
            // Defaults: one login attempt, empty PIN, automatic slot, user login, standard text
            // encoding, and exportable, protected keys. Licensing is verified after the fields are
            // set, so a failing check raises from the constructor.
            FCertificates = new CertificateList();
            FCertStorage = null;
            FUniCertStorage = null;
            FSelectedCertificates = new CertificateList();
            if (Owner is CertificateStorage)
                FOwner = (CertificateStorage)Owner;
            FPinnedCert = null;
            FAuthAttempts = 1;
            FPIN = "";
            FLoadedSlot = -1;
            FTextEncodingMode = SBPKCS11Base.TSBPKCS11TextEncodingMode.temStandard;
            FSlot = SlotAuto;
            FLogin = "user";
            FContainerName = "";
            FStoreName = "";
            FKeyExportable = true;
            FKeyProtected = true;
            Licensing.Instance().Verify();
        }

        /// <summary>
        /// Releases the resources associated with the engine.
        /// </summary>
        public override void Shutdown() {
            // The lists are cleared before the storage they link to is freed. Then the lists and
            // the pinned copy are released, before the base shutdown.
            ClearSelectedCerts();
            ClearCerts();
            FreeStorage();
            FreeObject(ref FCertificates);
            FreeObject(ref FSelectedCertificates);
            FreeObject(ref FPinnedCert);
            base.Shutdown();
        }

        public static void Register() {
            RegisterClassInfo(ClassInfo.Instance);
        }

        public static void Unregister() {
            UnregisterClassInfo(ClassInfo.Instance);
        }

        /// <summary>
        /// Creates a new storage of the given type and name.
        /// </summary>
        [ComponentMethod("CreateNew")]
        public void CreateNew(string StorageLocation, string StorageID) {
            // The storage must be closed first. "" and "memory" both create memory storage, and
            // "java" also starts from memory storage, which Close(true) saves as JKS. The location
            // is stored as passed, and Close compares it ignoring case.
            if (Opened)
                EngineUtils.RaiseError(1048579, "The storage is already open");
            if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageLocation, "memory") == 0 || SBStrUtils.__Global.StringCompareIgnoreCase(StorageLocation, "") == 0)
                CreateNewMemory();
            else if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageLocation, "file") == 0)
                CreateNewFile(StorageID);
            else if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageLocation, "apple") == 0)
                CreateNewApple(StorageID);
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(StorageLocation, "java"))
                CreateNewMemory();
            else
                EngineUtils.RaiseError(28311561, "Unsupported storage location");

            // Location and ID are recorded only after the storage was created, so a failed
            // creation leaves them as they were.
            FStorageLocation = StorageLocation;
            FStorageID = StorageID;
            UpdateCertsProperty();
        }

        /// <summary>
        /// Opens an existing storage.
        /// </summary>
        /// <remarks>
        /// The StorageID should be in the format <i>[type]://id</i>. A plain path is opened as a file storage,
        /// and an empty value opens a memory storage.
        /// </remarks>
        [ComponentMethod("Open")]
        public void Open(string StorageID) {
            if (Opened)
                EngineUtils.RaiseError(1048579, "The storage is already open");

            // Reset before dispatch, so a non-PKCS#11 open reports slot -1.
            FLoadedSlot = -1;

            ClearSelectedCerts();

            string sStgLoc;
            string sStgID;
            if (EngineUtils.IsEmpty(StorageID)) {
                sStgLoc = "memory";
                sStgID = "";
            }
            else {
                int sidx = SBStrUtils.__Global.StringIndexOf(StorageID, "://");
                if (sidx >= 0) {
                    sStgLoc = SBStrUtils.__Global.StringSubstring(StorageID, 0, sidx - 0);
                    sStgID = SBStrUtils.__Global.StringSubstring(StorageID, sidx + 3);
                }
                else {
                    sStgLoc = "file";
                    sStgID = StorageID;
                }
            }

            if (SBStrUtils.__Global.StringCompareIgnoreCase(sStgLoc, "memory") == 0 || SBStrUtils.__Global.StringCompareIgnoreCase(sStgLoc, "") == 0)
                OpenMemory();
            else if (SBStrUtils.__Global.StringCompareIgnoreCase(sStgLoc, "file") == 0)
                OpenFile(sStgID);
            else if (SBStrUtils.__Global.StringCompareIgnoreCase(sStgLoc, "system") == 0)
                OpenSystem(sStgID);
            else if (SBStrUtils.__Global.StringCompareIgnoreCase(sStgLoc, "pkcs11") == 0)
                OpenPKCS11(sStgID);
            else if (SBStrUtils.__Global.StringCompareIgnoreCase(sStgLoc, "kmip") == 0)
                OpenKMIP(sStgID);
            else if (SBStrUtils.__Global.StringCompareIgnoreCase(sStgLoc, "apple") == 0)
                OpenApple(sStgID);
            else if (SBStrUtils.__Global.StringCompareIgnoreCase(sStgLoc, "vault") == 0)
                OpenVault(sStgID);
            else if (SBStrUtils.__Global.StringCompareIgnoreCase(sStgLoc, "java") == 0)
                OpenJKS(sStgID);
            else
                EngineUtils.RaiseError(28311561, "Unsupported storage location");

            // Location and ID are recorded only after the helper succeeded. A failing helper frees
            // its storage and raises, so both keep their previous values.
            FStorageLocation = sStgLoc;
            // The ID is stored without the scheme. File and JKS saves only take place with a
            // location of "file" or "java", where FStorageID is the path given.
            FStorageID = sStgID;
            // The list is rebuilt in full here even for PKCS#11, where OpenPKCS11 may already have
            // filled it; each rebuild replaces all wrappers.
            UpdateCertsProperty();
        }

        /// <summary>
        /// Closes the currently open storage.
        /// </summary>
        /// <remarks>
        /// If <i>Save</i> parameter is <i>True</i>, then all changes will be saved to the
        /// mapped file storage.
        /// </remarks>
        [ComponentMethod("Close")]
        public void Close(bool Save) {
            if (!Opened)
                EngineUtils.RaiseError(1048579, "The storage is not opened");

            // Saving applies only to "file" and "java" locations; other locations ignore Save. The
            // file is rewritten at FStorageID in the format it was opened or created with.
            if (Save) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(StorageLocation, "file")) {
                    switch (FFileStorageType) {
                        case CertFormatDer:
                            // DER holds a single certificate, so saving raises unless the storage
                            // has exactly one. The storage stays open in that case, because the
                            // raise comes before cleanup.
                            if (FCertStorage.Count != 1)
                                EngineUtils.RaiseError(28311571, "Storage of this type can only contain one certificate");
                            FCertStorage[0].SaveToFile(FStorageID, "", CertFormatDer);
                            break;
                        case CertFormatPem:
                        {
                            // Each save creates the stream at FStorageID, releases it in finally,
                            // and asks for a password again.
                            string sPass = GetPassword("Write password for PEM file");
                            Stream iStream = EngineUtils.CreateFileStream(FStorageID);
                            try {
                                FCertStorage.SaveToStreamPEM(iStream, sPass);
                            }
                            finally {
                                FreeObject(ref iStream);
                            }
                        }
                        break;
                        case CertFormatPfx:
                        {
                            string sPass = GetPassword("Write password for PFX file");
                            Stream iStream = EngineUtils.CreateFileStream(FStorageID);
                            try {
                                FCertStorage.SaveToStreamPFX(iStream, sPass);
                            }
                            finally {
                                FreeObject(ref iStream);
                            }
                        }
                        break;
                        case CertFormatPkcs7:
                        {
                            Stream iStream = EngineUtils.CreateFileStream(FStorageID);
                            try {
                                FCertStorage.SaveToStreamPKCS7(iStream);
                            }
                            finally {
                                FreeObject(ref iStream);
                            }
                        }
                        break;
                        default:
                            EngineUtils.RaiseError(28311561, "Unsupported certificate storage format");
                            break;
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(StorageLocation, "java")) {
                    string sPass = GetPassword("Write password for JKS file");
                    Stream iStream = EngineUtils.CreateFileStream(FStorageID);
                    try {
                        FCertStorage.SaveToStreamJKS(iStream, sPass);
                    }
                    finally {
                        FreeObject(ref iStream);
                    }
                }
            }

            // Cleanup runs in try/finally, so both storage fields end up null even if freeing
            // throws.
            try {
                ClearSelectedCerts();
                ClearCerts();
                FreeStorage();
                FLoadedSlot = -1;
            }
            finally {
                FCertStorage = null;
                FUniCertStorage = null;
            }
        }

        /// <summary>
        /// Reloads the certificates from the opened storage.
        /// </summary>
        [ComponentMethod("Refresh")]
        public void Refresh() {
            // Clears the selection, refreshes PKCS#11 slots where applicable, and then rebuilds
            // the whole certificate list, so earlier wrappers are replaced.
            if (!Opened)
                EngineUtils.RaiseError(1048579, "The storage is not opened");
            ClearSelectedCerts();
            RefreshPKCS11();
            UpdateCertsProperty();
        }

        /// <summary>
        /// Selects certificates satisfying certain criteria.
        /// </summary>
        /// <remarks>
        /// The criteria consist of one or several clauses divided by either <i>|</i> or <i>&amp;</i>.
        /// Each clause consists of criterion ID and value, divided by <i>:</i> sign.
        /// If PrivateOnly flag is set, only certificates with private keys are inspected.
        /// The MaxCount parameter limits the number of matches; zero means no limit.
        /// </remarks>
        [ComponentMethod("Select")]
        public void Select(string SearchCriteria, bool PrivateOnly, int MaxCount) {
            // The criteria "*" selects every certificate, subject to PrivateOnly and MaxCount,
            // without parsing anything. Otherwise the clauses are "name:value" items joined by "|"
            // for any-match or by "&" for all-match; mixing both separators raises.
            string[] filarr = null;
            if (!Opened)
                EngineUtils.RaiseError(1048579, "The storage is not opened");
            bool bMultiSelect = true;
            int vColumns = 0;
            string title = "";
            string message = "";

            ClearSelectedCerts();

            if (SearchCriteria != "*") {
                bool bAllMatch = false;
                if (SBStrUtils.__Global.StringIndexOf(SearchCriteria, '|') >= 0 && SBStrUtils.__Global.StringIndexOf(SearchCriteria, '&') >= 0)
                    EngineUtils.RaiseError(1048577, "Either | or & should be used as separator, but not both");
                else if (SBStrUtils.__Global.StringIndexOf(SearchCriteria, '&') >= 0) {
                    filarr = SBStrUtils.__Global.StringSplit(SearchCriteria, '&', true);
                    bAllMatch = true;
                }
                else
                    filarr = SBStrUtils.__Global.StringSplit(SearchCriteria, '|', true);

                if (filarr != null && filarr.Length > 0) {
                    SBCustomCertStorage.TElCertificateLookup iFilter = CreateCertificateLookup();
                    try {
                        iFilter.Criteria = 0;
                        bool vUI = false;
                        bool vCurrent = false;
                        int hparent = 0;

                        for (int i = 0; i < filarr.Length; i++) {
                            // A clause is used only when splitting on ":" gives exactly two parts,
                            // so a value that itself contains ":", such as "fingerprint:AB:CD", is
                            // skipped. Both sides are trimmed, and names are compared ignoring
                            // case.
                            string[] parts = SBStrUtils.__Global.StringSplit(filarr[i], ':', true);
                            if (parts != null && parts.Length == 2) {
                                string propte = SBStrUtils.__Global.StringTrim(parts[0]);
                                string propc = SBStrUtils.__Global.StringTrim(parts[1]);
                                if (SBStrUtils.__Global.StringCompareIgnoreCase(propte, "ui") == 0) {
                                    vUI = SBStrUtils.__Global.StringCompareIgnoreCase(propc, "true") == 0 || SBStrUtils.__Global.StringCompareIgnoreCase(propc, "1") == 0;
                                }
                                else if (SBStrUtils.__Global.StringCompareIgnoreCase(propte, "hwnd") == 0) {
                                    hparent = SBStrUtils.__Global.StrToIntDef(propc, 0);
                                }
                                else if (SBStrUtils.__Global.StringCompareIgnoreCase(propte, "uititle") == 0) {
                                    title = propc;
                                }
                                else if (SBStrUtils.__Global.StringCompareIgnoreCase(propte, "uidisplaystring") == 0) {
                                    message = propc;
                                }
                                else if (SBStrUtils.__Global.StringCompareIgnoreCase(propte, "uicolumnflags") == 0) {
                                    vColumns = SBStrUtils.__Global.StrToIntDef(propc, 0);
                                }
                                else if (SBStrUtils.__Global.StringCompareIgnoreCase(propte, "uimultiselect") == 0) {
                                    bMultiSelect = SBStrUtils.__Global.StringCompareIgnoreCase(propc, "true") == 0 || SBStrUtils.__Global.StringCompareIgnoreCase(propc, "1") == 0;
                                }
                                else if (SBStrUtils.__Global.StringCompareIgnoreCase(propte, "current") == 0) {
                                    vCurrent = SBStrUtils.__Global.StringCompareIgnoreCase(propc, "true") == 0 || SBStrUtils.__Global.StringCompareIgnoreCase(propc, "1") == 0;
                                }
                                else if (SBStrUtils.__Global.StringCompareIgnoreCase(propte, "cakeyid") == 0) {
                                    // Each lookup clause stores its value and ORs its own bit into
                                    // Criteria. Key ids, serial numbers and fingerprints are given
                                    // as hex and decoded by Base16DecodeString. For example,
                                    // "serialnumber:01AF" sets SerialNumber to two bytes and adds
                                    // bit 1024.
                                    iFilter.AuthorityKeyIdentifier = SBEncoding.__Global.Base16DecodeString(propc);
                                    iFilter.Criteria = iFilter.Criteria | 64;
                                }
                                else if (SBStrUtils.__Global.StringCompareIgnoreCase(propte, "subjectkeyid") == 0) {
                                    iFilter.SubjectKeyIdentifier = SBEncoding.__Global.Base16DecodeString(propc);
                                    iFilter.Criteria = iFilter.Criteria | 128;
                                }
                                else if (SBStrUtils.__Global.StringCompareIgnoreCase(propte, "serialnumber") == 0) {
                                    iFilter.SerialNumber = SBEncoding.__Global.Base16DecodeString(propc);
                                    iFilter.Criteria = iFilter.Criteria | 1024;
                                }
                                else if (SBStrUtils.__Global.StringCompareIgnoreCase(propte, "keyusage") == 0) {
                                    // keyusage is an integer converted by
                                    // Converters.IntToKeyUsage; a non-numeric value becomes 0.
                                    int ii = SBStrUtils.__Global.StrToIntDef(propc, 0);
                                    iFilter.KeyUsage = Converters.IntToKeyUsage(ii);
                                    iFilter.Criteria = iFilter.Criteria | 256;
                                }
                                else if (SBStrUtils.__Global.StringCompareIgnoreCase(propte, "fingerprint") == 0) {
                                    iFilter.CertificateHash = SBEncoding.__Global.Base16DecodeString(propc);
                                    byte[] hash = iFilter.CertificateHash;
                                    // The algorithm follows from the decoded length: 32 hex digits
                                    // give 16 bytes, 40 give 20, 64 give 32 and 128 give 64. Any
                                    // other length, including an empty value, sets 32767.
                                    int hashLength = hash != null ? hash.Length : 0;
                                    switch (hashLength) {
                                        case 16:
                                            iFilter.CertificateHashAlgorithm = 28930; // MD5
                                            break;
                                        case 20:
                                            iFilter.CertificateHashAlgorithm = 28929; // SHA1
                                            break;
                                        case 32:
                                            iFilter.CertificateHashAlgorithm = 28932; // SHA256
                                            break;
                                        case 64:
                                            iFilter.CertificateHashAlgorithm = 28934; // SHA512
                                            break;
                                        default:
                                            iFilter.CertificateHashAlgorithm = 32767;
                                            break;
                                    }
                                    iFilter.Criteria = iFilter.Criteria | 4096;
                                }
                                else if (SBStrUtils.__Global.StringCompareIgnoreCase(propte, "email") == 0) {
                                    iFilter.EmailAddresses.Add(propc);
                                    iFilter.Criteria = iFilter.Criteria | 512;
                                }
                                else if (SBStrUtils.__Global.StringCompareIgnoreCase(propte, "subject") == 0) {
                                    // A value without "=" is matched as a common name only, as in
                                    // "subject:Test CA". A value with "=" is read as a whole
                                    // distinguished name, as in "subject:CN=Test CA,O=Org".
                                    if (SBStrUtils.__Global.StringIndexOf(propc, '=') < 0)
                                        iFilter.SubjectRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_COMMON_NAME, SBStrUtils.__Global.StrToUTF8(propc), 0);
                                    else
                                        iFilter.SubjectRDN.LoadFromDNString(propc, true);
                                    iFilter.Criteria = iFilter.Criteria | 2;
                                }
                                else if (SBStrUtils.__Global.StringCompareIgnoreCase(propte, "issuer") == 0) {
                                    if (SBStrUtils.__Global.StringIndexOf(propc, '=') < 0)
                                        iFilter.IssuerRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_COMMON_NAME, SBStrUtils.__Global.StrToUTF8(propc), 0);
                                    else
                                        iFilter.IssuerRDN.LoadFromDNString(propc, true);
                                    iFilter.Criteria = iFilter.Criteria | 1;
                                }
                            }
                        }

                        // Finish setting up filter
                        iFilter.Options = 4;
                        // The all-match form adds 2 to the Options value of 4 set just above.
                        if (bAllMatch)
                            iFilter.Options = (short)(iFilter.Options + 2);

                        // The native selection UI is not supported
                        if (vUI)
                            EngineUtils.RaiseError(1048577, "Unsupported filter parameter");
                        else if (iFilter.Criteria == 0) {
                            // Reached when no lookup criterion was given, for example with
                            // "current:true|hwnd:0", so certificates are filtered by hand. The
                            // current flag keeps only certificates with ValidFrom <= now <=
                            // ValidTo.
                            int iCount = GetStorageCertCount();
                            for (int i = 0; i < iCount; i++) {
                                SBX509.TElX509Certificate vCert = GetStorageCert(i);
                                if (PrivateOnly && !vCert.PrivateKeyExists)
                                    continue;
                                if (vCurrent && !(SBUtils.__Global.DateTimeCompare(vCert.ValidFrom, SBUtils.__Global.DateTimeNow()) <= 0 && SBUtils.__Global.DateTimeCompare(SBUtils.__Global.DateTimeNow(), vCert.ValidTo) <= 0))
                                    continue;
                                CertificateImpl cert = new CertificateImpl();
                                try {
                                    cert.LoadFromNative(vCert);
                                }
                                catch (Exception) {
                                    FreeObject(ref cert);
                                    throw;
                                }
                                FSelectedCertificates.AddObject(cert);
                                if (MaxCount > 0 && FSelectedCertificates.Count >= MaxCount)
                                    break;
                            }
                        }
                        else {
                            // Search via the search index of the storage
                            int iCertIdx = FindFirst(iFilter);
                            // FindFirst and FindNext return storage indexes, and -1 ends the loop.
                            // The PrivateOnly and current filters apply to each hit, and the
                            // MaxCount break leaves the while loop itself.
                            while (iCertIdx >= 0) {
                                SBX509.TElX509Certificate vCert = GetStorageCert(iCertIdx);
                                if (!PrivateOnly || vCert.PrivateKeyExists) {
                                    if (!(vCurrent && !(SBUtils.__Global.DateTimeCompare(vCert.ValidFrom, SBUtils.__Global.DateTimeNow()) <= 0 && SBUtils.__Global.DateTimeCompare(SBUtils.__Global.DateTimeNow(), vCert.ValidTo) <= 0))) {
                                        CertificateImpl cert = new CertificateImpl();
                                        try {
                                            cert.LoadFromNative(vCert);
                                        }
                                        catch (Exception) {
                                            FreeObject(ref cert);
                                            throw;
                                        }
                                        FSelectedCertificates.AddObject(cert);
                                        if (MaxCount > 0 && FSelectedCertificates.Count >= MaxCount)
                                            break;
                                    }
                                }
                                iCertIdx = FindNext(iFilter);
                            }
                        }
                    }
                    finally {
                        FreeObject(ref iFilter);
                    }
                }
            }
            else {
                // The "*" path applies PrivateOnly and MaxCount but not the current filter, since
                // no clauses are parsed.
                int iCount = GetStorageCertCount();
                for (int i = 0; i < iCount; i++) {
                    SBX509.TElX509Certificate vCert = GetStorageCert(i);
                    if (!PrivateOnly || vCert.PrivateKeyExists) {
                        CertificateImpl cert = new CertificateImpl();
                        try {
                            cert.LoadFromNative(vCert);
                        }
                        catch (Exception) {
                            FreeObject(ref cert);
                            throw;
                        }
                        FSelectedCertificates.AddObject(cert);
                        if (MaxCount > 0 && FSelectedCertificates.Count >= MaxCount)
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Selects certificates using the chain obtained for a certificate.
        /// </summary>
        [ComponentMethod("SelectChain")]
        public void SelectChain(int CertIndex) {
            if (!Opened)
                EngineUtils.RaiseError(1048579, "The storage is not opened");
            ClearSelectedCerts();
            // CertIndex is a storage index. Each chain element is copied into a new wrapper in
            // chain order, and the chain object is freed in finally even if wrapping fails.
            SBX509.TElX509Certificate vCert = GetStorageCert(CertIndex);
            SBX509.TElX509CertificateChain vChain = BuildChain(vCert);
            try {
                int iCount = vChain.Count;
                for (int i = 0; i < iCount; i++) {
                    CertificateImpl cert = new CertificateImpl();
                    try {
                        cert.LoadFromNative(vChain[i]);
                    }
                    catch (Exception) {
                        FreeObject(ref cert);
                        throw;
                    }
                    FSelectedCertificates.AddObject(cert);
                }
            }
            finally {
                FreeObject(ref vChain);
            }
        }

        /// <summary>
        /// Adds the currently pinned certificate to the certificate storage opened.
        /// </summary>
        [ComponentMethod("AddPinned")]
        public void AddPinned() {
            if (!Opened)
                EngineUtils.RaiseError(1048579, "The storage is not opened");
            // The native certificate of the pinned copy is added, and the pinned certificate stays
            // pinned afterwards.
            if (PinnedCert == null)
                EngineUtils.RaiseError(1048578, "This operation requires a certificate to be pinned");
            ClearSelectedCerts();
            AddCertificateToStorage((SBX509.TElX509Certificate)PinnedCert.NativeCertificate);
            SyncCertsProperty();
        }

        /// <summary>
        /// Adds the certificate from byte buffer to the storage opened.
        /// </summary>
        [ComponentMethod("Add")]
        public void Add(byte[] CertificateBytes) {
            if (!Opened)
                EngineUtils.RaiseError(1048579, "The storage is not opened");
            ClearSelectedCerts();
            SBX509.TElX509Certificate vCert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
            try {
                // A null buffer is passed with length 0. The first load uses an empty password; a
                // result of 7426 or 7955 triggers one prompt and a second load. Any remaining
                // nonzero result raises with the "Invalid password" message, whatever the cause.
                // The temporary certificate is freed in finally.
                int iLength = CertificateBytes != null ? CertificateBytes.Length : 0;
                int iRes = vCert.LoadFromBufferAuto(CertificateBytes, 0, iLength, "");
                if (iRes == 7426 || iRes == 7955) {
                    string sPass = GetPassword("Read password for certificate file");
                    iRes = vCert.LoadFromBufferAuto(CertificateBytes, 0, iLength, sPass);
                }
                if (iRes != 0)
                    EngineUtils.RaiseError(28311558, "Invalid password");
                AddCertificateToStorage(vCert);
                SyncCertsProperty();
            }
            finally {
                FreeObject(ref vCert);
            }
        }

        /// <summary>
        /// Adds the certificate from local file to the storage opened.
        /// </summary>
        [ComponentMethod("AddFromFile")]
        public void AddFromFile(string FileName) {
            if (!Opened)
                EngineUtils.RaiseError(1048579, "The storage is not opened");
            ClearSelectedCerts();
            SBX509.TElX509Certificate vCert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
            try {
                // Uses the same two-step load as Add, reading the file a second time when a
                // password is needed.
                int iRes = vCert.LoadFromFileAuto(FileName, "");
                if (iRes == 7426 || iRes == 7955) {
                    string sPass = GetPassword("Read password for certificate file");
                    iRes = vCert.LoadFromFileAuto(FileName, sPass);
                }
                if (iRes != 0)
                    EngineUtils.RaiseError(28311558, "Invalid password");
                AddCertificateToStorage(vCert);
                SyncCertsProperty();
            }
            finally {
                FreeObject(ref vCert);
            }
        }

        /// <summary>
        /// Adds the certificate from stream to the storage opened.
        /// </summary>
        [ComponentMethod("AddFromStream")]
        public void AddFromStream(Stream CertificateStream) {
            if (!Opened)
                EngineUtils.RaiseError(1048579, "The storage is not opened");
            ClearSelectedCerts();
            SBX509.TElX509Certificate vCert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
            try {
                Stream iStream1 = CertificateStream;
                // The start position is remembered so the second load, after a password prompt,
                // reads from the same place. A non-seekable stream is read onward from wherever
                // the first attempt stopped.
                long iStartPos = (iStream1 != null && iStream1.CanSeek) ? iStream1.Position : 0;
                int iRes = vCert.LoadFromStreamAuto(iStream1, "", 0);
                if (iRes == 7426 || iRes == 7955) {
                    string sPass = GetPassword("Read password for certificate file");
                    if (iStream1 != null && iStream1.CanSeek)
                        iStream1.Position = iStartPos;
                    iRes = vCert.LoadFromStreamAuto(iStream1, sPass, 0);
                }
                if (iRes != 0)
                    EngineUtils.RaiseError(28311558, "Invalid password");
                AddCertificateToStorage(vCert);
                SyncCertsProperty();
            }
            finally {
                FreeObject(ref vCert);
            }
        }

        /// <summary>
        /// Removes the certificate at the specified index from the storage opened.
        /// </summary>
        [ComponentMethod("Remove")]
        public void Remove(int Index) {
            if (!Opened)
                EngineUtils.RaiseError(1048579, "The storage is not opened");
            if (Index < 0 || Index >= GetStorageCertCount())
                EngineUtils.RaiseIndexError(Index, "Certificate index is out of bounds");
            ClearSelectedCerts();
            // The wrapper's Tag link locates its storage entry by identity. If no entry matches,
            // nothing is removed from the storage, but the wrapper is still dropped.
            object native = FCertificates[Index].NativeCertificate.Tag;
            try {
                int iCount = GetStorageCertCount();
                for (int i = 0; i < iCount; i++) {
                    if ((object)GetStorageCert(i) == native) {
                        RemoveFromStorage(i);
                        break;
                    }
                }
            }
            finally {
                // RemoveAt runs in finally, so the wrapper leaves the list even if the storage
                // removal throws. SyncCertsProperty then reconciles any remaining differences.
                FCertificates.RemoveAt(Index);
            }
            SyncCertsProperty();
        }

        /// <summary>
        /// Removes all certificates from the opened storage.
        /// </summary>
        [ComponentMethod("Clear")]
        public void Clear() {
            if (!Opened)
                EngineUtils.RaiseError(1048579, "The storage is not opened");
            ClearSelectedCerts();
            // The storage is emptied first, then the list, and the rebuild picks up anything the
            // storage still reports.
            ClearStorage();
            ClearCerts();
            UpdateCertsProperty();
        }

        /// <summary>
        /// The certificates in the opened storage.
        /// </summary>
        public CertificateList Certificates {
            get {
                // The list object stays the same for the component's whole life, but its wrappers
                // are rebuilt by Open, Refresh and Clear.
                return GetCertificates();
            }
        }

        /// <summary>
        /// The list of the certificates matching search criteria.
        /// </summary>
        public CertificateList SelectedCertificates {
            get {
                // Emptied at the start of most operations, including Open, Refresh, Add, Remove
                // and Clear, so results from Select last only until the next such call.
                return GetSelectedCertificates();
            }
        }

        public bool Opened {
            get {
                return IsOpened();
            }
        }

        public CertificateImpl PinnedCert {
            get {
                return GetPinnedCert();
            }
            set {
                SetPinnedCert(value);
            }
        }

        /// <summary>
        /// The location type of the opened certificate storage.
        /// </summary>
        public string StorageLocation {
            get {
                // Holds the location text as it was given, case included; checks elsewhere compare
                // it ignoring case.
                return GetStorageLocation();
            }
        }

        /// <summary>
        /// The identifier of the opened certificate storage.
        /// </summary>
        public string StorageID {
            get {
                return GetStorageID();
            }
        }

        /// <summary>Fires when a password is needed to open the certificate storage or private key.</summary>
        [ComponentEvent("PasswordNeeded")]
        public event PasswordNeededHandler OnPasswordNeeded {
            // Handlers are combined into and removed from _onpasswordneeded with Delegate.Combine
            // and Delegate.Remove.
            add { _onpasswordneeded = System.Delegate.Combine(_onpasswordneeded, value) as PasswordNeededHandler; }
            remove { _onpasswordneeded = System.Delegate.Remove(_onpasswordneeded, value) as PasswordNeededHandler; }
        }

        public override EngineObject.ObjectClassInfo GetClassInfo() {
            return ClassInfo.Instance;
        }

        public static void RegisterClassInfo(EngineObject.ObjectClassInfo Info) {
            EngineObject.RegisterClass(Info);
        }

        public static void UnregisterClassInfo(EngineObject.ObjectClassInfo Info) {
            EngineObject.UnregisterClass(Info);
        }

        /// <summary>
        /// Maps a login name to a numeric user type, matched case-sensitively: "" and "user" give
        /// 1, and "so" and "admin" give 0. Other names give 1 when Strict is false; every caller
        /// here passes true, so they raise instead.
        /// </summary>
        private static int LoginTypeFromString(string Login, bool Strict) {
            int result = 1;
            if (Login == "" || Login == "user")
                result = 1;
            else if (Login == "so" || Login == "admin")
                result = 0;
            else if (Strict)
                EngineUtils.RaiseError(28311560, "Unsupported user: " + Login);
            return result;
        }

        /// <summary>
        /// A singleton descriptor registered with the engine. The static constructor creates
        /// Instance once, CreateComponent builds a new CertificateStorageImpl for an owner, and
        /// RegisterComponent and UnregisterComponent pass this instance to the engine's class
        /// registry.
        /// </summary>
        public class ClassInfo : EngineComponent.ComponentClassInfo {
            public static readonly ClassInfo Instance;

            protected ClassInfo() {
            }

            static ClassInfo() {
                Instance = new ClassInfo();
            }

            public override Type GetComponentType() {
                return typeof(CertificateStorageImpl);
            }

            public override object CreateComponent(object Owner, object Param) {
                return new CertificateStorageImpl(Owner, Param);
            }

            public override void RegisterComponent() {
                CertificateStorageImpl.RegisterClassInfo(this);
            }

            public override void UnregisterComponent() {
                CertificateStorageImpl.UnregisterClassInfo(this);
            }
        }
    }
}
