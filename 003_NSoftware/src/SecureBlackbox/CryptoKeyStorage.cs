/*
 * Manages a key storage component that opens an in-memory, file-backed or PKCS#11 token storage,
 * mirrors that storage's native key materials as a list of CryptoKey wrappers, and exposes PKCS#11
 * slot, PIN and provider settings. Open and CreateNew choose a backend from a location string and
 * build FCache; for PKCS#11 they first log in to a session and build a crypto provider. Then they
 * fill FPublicCacheKeys. Each wrapper and its native key point at each other through their Tag
 * fields, and InternalCacheSynchronizeChanges uses that link to reconcile the list after adds and
 * removals. Key-changing methods require an open storage and clear the selection list before they
 * act. SetFieldProc and SetFieldProcV map property names onto the getters and setters, and
 * StorageRegInfo registers the component type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

namespace SecureBlackbox
{
	[SBXClass("CryptoKeyStorage", 5379, "")]
	public class CryptoKeyStorage : SBXComponent
	{
		/// <summary>
		/// Error codes passed to SBXUtils.RaiseError. The first two report state problems such as a
		/// missing pinned key or a storage that is not opened; the rest report PIN-independent
		/// failures in PKCS#11 and location handling.
		/// </summary>
		private const int ErrCodeNoPinnedKey = 1048578;
		private const int ErrCodeInvalidState = 1048579;
		private const int ErrCodeSlotNotFound = 28311559;
		private const int ErrCodeUnsupportedUser = 28311560;
		private const int ErrCodeUnsupportedLocation = 28311561;
		private const int ErrCodeModuleNotFound = 28311576;
		private const int ErrCodeUnsupportedFeature = 28311577;

		/// <summary>
		/// User types for PKCS#11 login: 0 is the security officer and 1 is the normal user. The
		/// URL's user part selects between them in InternalOpenCachePKCS11.
		/// </summary>
		private const int CKU_SO = 0;
		private const int CKU_USER = 1;
		/// <summary>
		/// PKCS#11 return codes that the login loop handles itself. The first two and not-logged-in
		/// use up an attempt. Already-logged-in counts as success. Any other code is rethrown.
		/// </summary>
		private const int CKR_PIN_INCORRECT = 0xA0;
		private const int CKR_PIN_INVALID = 0xA1;
		private const int CKR_USER_ALREADY_LOGGED_IN = 0x100;
		private const int CKR_USER_NOT_LOGGED_IN = 0x101;

		/// <summary>
		/// Value of Import's Type argument that makes Import, ImportFromFile and ImportFromStream
		/// try a JSON Web Key set before the general key manager.
		/// </summary>
		private const int KeyFormatJWK = 4;

		/// <summary>
		/// Delegate list filled by the OnPasswordNeeded event accessors. DoPINNeeded asks FOwner to
		/// fire the event rather than reading this field.
		/// </summary>
		protected PasswordNeededHandler m_FOnPasswordNeeded;
		/// <summary>
		/// Set only when the constructor's Owner is a CryptoKeyStorageOwner. While it is null,
		/// DoPINNeeded returns an empty PIN.
		/// </summary>
		protected CryptoKeyStorageOwner FOwner;
		/// <summary>
		/// The storage kind ("memory", "file", "pkcs11" or an empty string) and the full location
		/// string. They are written only after Open or CreateNew succeeds.
		/// </summary>
		protected string FCacheID;
		protected string FCacheLocation;
		/// <summary>
		/// The open native storage. It is null while closed, and Opened is true exactly when it is
		/// non-null.
		/// </summary>
		protected SBUniversalKeyStorage.TElUniversalKeyStorage FCache;
		/// <summary>
		/// PKCS#11 provider built in InternalOpenCachePKCS11. It stays null for memory and file
		/// storages, so InternalCheckOpened rejects PKCS#11 features for them.
		/// </summary>
		protected SBCryptoProv.TElCustomCryptoProvider FCacheProvider;
		/// <summary>
		/// Provider handed to the key materials created during JWK import. The constructor sets it
		/// to null.
		/// </summary>
		protected SBCryptoProv.TElCustomCryptoProvider FPKCS11Provider;
		/// <summary>
		/// Wrappers over the cache's key materials, one per native key. Each wrapper's
		/// NativeKey.Tag holds the cache entry, and that entry's Tag holds the wrapper.
		/// </summary>
		protected CryptoKeyList FPublicCacheKeys;
		protected CryptoKeyList FPublicCacheSelectedKeys;
		/// <summary>
		/// Private copy of the pinned key, owned and freed by this object.
		/// </summary>
		protected CryptoKey FPublicOpSelectedKey;
		protected string FTempPath;
		protected string FPKCS11PIN;
		/// <summary>
		/// Number of PIN tries allowed per PKCS#11 login. It defaults to 1.
		/// </summary>
		protected int FAuthAttempts;
		/// <summary>
		/// Index of the slot whose session was opened, or -1 when no session is open.
		/// </summary>
		protected int FPKCS11ActiveSlot;
		/// <summary>
		/// Raw value of the last accessmode URL parameter. New wrappers and the pinned copy take it
		/// as their KeyAccessMode.
		/// </summary>
		protected string FPKCS11Accessmode;
		protected SBPKCS11Base.TSBPKCS11TextEncodingMode FPKCS11TextEncodingMode;
		protected bool FPKCS11UseForPublicKeyOperations;
		protected bool FPKCS11UseForSymmetricKeyOperations;
		protected bool FPKCS11UseForHashingOperations;
		protected bool FPKCS11UseForNonPrivateOperations;
		protected bool FPKCS11ForceUseForIndirectHashingOperations;
		protected bool FPKCS11DelayedPublicKeyImport;
		protected bool FPKCS11ThreadSafe;
		protected bool FPKCS11IgnoreReportedSupportedAlgorithms;
		protected bool FPKCS11NormalizeSourceLength;
		protected bool FPKCS11AutoDetectStructAlignment;
		protected bool FPKCS11CreatePublicKeyObjects;
		protected bool FPKCS11SmartKeyImport;
		protected bool FPKCS11StoreKeys;
		protected bool FPKCS11AutoGenerateKeyIDs;

		/* protected methods */
		protected void InternalClearCachePublicKeys()
		{
			// Empties only the wrapper list; the native keys in FCache are not touched.
			FPublicCacheKeys.Clear();
		}

		protected void InternalClearCache()
		{
			// The finally block clears both fields even when freeing throws, so Opened reports
			// false afterwards in every case.
			try
			{
				object tmpRefParam720 = FCache;
				SBXUtils.FreeAndNil(ref tmpRefParam720);
				FCache = null;
				if (FCacheProvider != null)
				{
					object tmpRefParam721 = FCacheProvider;
					SBXUtils.FreeAndNil(ref tmpRefParam721);
					FCacheProvider = null;
				}
			}
			finally
			{
				FCache = null;
				FCacheProvider = null;
			}
		}

		protected void InternalClearKeysSelection()
		{
			FPublicCacheSelectedKeys.Clear();
		}

		/// <summary>
		/// Flag false gives a storage that is not file-backed; CreateNew uses it for the "memory"
		/// and empty IDs.
		/// </summary>
		protected void InternalCreateCache()
		{
			FCache = new SBUniversalKeyStorage.TElUniversalKeyStorage();
			FCache.CreateNew(false);
		}

		/// <summary>
		/// Flag true with Location gives a new file-backed storage at that path.
		/// </summary>
		protected void InternalCreateCacheFile(string Location)
		{
			FCache = new SBUniversalKeyStorage.TElUniversalKeyStorage();
			FCache.CreateNew(true, Location);
		}

		protected void InternalOpenCache()
		{
			FCache = new SBUniversalKeyStorage.TElUniversalKeyStorage();
			FCache.Open();
		}

		/// <summary>
		/// On failure the half-built storage is freed and FCache takes the value FreeAndNil leaves
		/// behind. The error is then rethrown with a storage-level message.
		/// </summary>
		protected void InternalOpenCacheFile(string Location)
		{
			FCache = new SBUniversalKeyStorage.TElUniversalKeyStorage();
			try
			{
				FCache.Open(Location);
			}
			catch (Exception E)
			{
				object tmpRefParam723 = FCache;
				SBXUtils.FreeAndNil(ref tmpRefParam723);
				FCache = (SBUniversalKeyStorage.TElUniversalKeyStorage)tmpRefParam723;
				SBXHelper.RaiseFrom(E, "Failed to open the key storage");
			}
		}

		/// <summary>
		/// Opens a PKCS#11 module named by a URL-like location, picks a slot, logs in, and wraps
		/// the session in a provider-backed storage. For example
		/// "user:PIN@/dir/module.so?slot=1&amp;readonly=0" logs the normal user in to slot 1 with a
		/// read-write session. Leave the PIN out and the configured PIN or the PasswordNeeded event
		/// supplies it.
		/// </summary>
		protected void InternalOpenCachePKCS11(string Location)
		{
			string URL;
			string Protocol = null;
			string UserSpec = null;
			string Password = null;
			string Host = null;
			string Path = null;
			string Anchor = null;
			string Query = null;
			ushort Port = 0;
			int I;
			string S;
			string Data;
			string[] Params;
			string PIN;
			int SlotNumber;
			int SlotIndex;
			int Attempt;
			int LoginResult;
			int I1;
			bool ReadOnly;
			bool OpenSession;
			bool DoLogin;
			bool IsWindows;
			string ModulePath;
			SBPKCS11Base.TElPKCS11Module Module;
			SBPKCS11Base.TElPKCS11SessionInfo Session;
			// The location has had its scheme removed by Open, so the scheme is put back to let
			// ParseURL split the user, password, path and query.
			URL = "pkcs11://" + Location;
			SBStrUtils.__Global.ParseURL(URL, true, ref Protocol, ref UserSpec, ref Password, ref Host, ref Port, ref Path, ref Anchor, ref Query);
			int UserType = CKU_USER;
			// An empty user or "user" selects the normal user, and "so" or "admin" selects the
			// security officer. Anything else raises ErrCodeUnsupportedUser before any module is
			// loaded.
			if (UserSpec == "" || UserSpec == "user")
				UserType = CKU_USER;
			else if (UserSpec == "so" || UserSpec == "admin")
				UserType = CKU_SO;
			else
				SBXUtils.RaiseError(ErrCodeUnsupportedUser, "Unsupported user: " + UserSpec);

			// Defaults are slot -2 (the first slot that has a token), a read-only session and a
			// login. Query parameters override them.
			SlotNumber = -2;
			ReadOnly = true;
			OpenSession = true;
			DoLogin = true;
			Data = Query;
			// ParseURL may leave a leading question mark on the query, so it is removed before the
			// query is split on ampersands.
			if (SBStrUtils.__Global.StringStartsWith(Data, "?"))
				Data = SBStrUtils.__Global.StringSubstring(Data, 1);

			Params = SBStrUtils.__Global.StringSplit(Data, '&', true);
			if (Params != null)
			{
				for (I = 0; I <= Params.GetUpperBound(0); I++)
				{
					// A parameter with no equals sign, such as "readonly", has its whole text as
					// the name and an empty value.
					if (!(SBStrUtils.__Global.StringSplitPV(Params[I], out S, out Data, '=')))
					{
						S = Params[I];
						Data = "";
					}

					// A slot value that cannot be parsed falls back to -2, the automatic choice.
					// Only readonly=0 makes the session writable; an empty or unparsable value
					// keeps it read-only.
					if (S == "slot")
						SlotNumber = SBStrUtils.__Global.StrToIntDef(Data, -2);
					else if (S == "readonly")
						ReadOnly = !(SBStrUtils.__Global.StrToIntDef(Data, 1) == 0);
					else if (S == "login")
					{
						// Only "no" or "0", in any letter case, turns the login off. Other values
						// leave it on.
						if (SBStrUtils.__Global.StringCompareIgnoreCase(Data, "no") == 0 || SBStrUtils.__Global.StringCompareIgnoreCase(Data, "0") == 0)
							DoLogin = false;
					}
				}
			}

			// slot=-1 means the module is loaded without a session. With no session there is also
			// no login, no active slot and no session handle for the provider.
			if (SlotNumber == -1)
			{
				OpenSession = false;
				DoLogin = false;
			}

			IsWindows = false;
			try
			{
				// A failure while reading the OS version leaves IsWindows false, so the path is
				// used as given.
				IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT || Environment.OSVersion.Platform == PlatformID.Win32S || Environment.OSVersion.Platform == PlatformID.Win32Windows || Environment.OSVersion.Platform == PlatformID.WinCE;
			}
			catch (Exception)
			{
			}

			// On Windows a leading slash from the URL path is removed. That way a path such as
			// "/C:/dir/m.dll" becomes a drive path after the slashes are normalized.
			if (IsWindows)
			{
				ModulePath = Path;
				if (ModulePath != null && ModulePath.Length > 0)
				{
					ModulePath = SBStrUtils.__Global.PathNormalizeSlashes(ModulePath);
					if (ModulePath[SBXUtils.FirstCharIndex()] == '/' || ModulePath[SBXUtils.FirstCharIndex()] == '\\')
						ModulePath = SBStrUtils.__Global.StringSubstring(ModulePath, 1);
				}
			}
			else
			{
				ModulePath = Path; // do not change path on *nixes 
			}

			// A trailing slash or backslash is cut off. For example "/dir/m.so/" becomes
			// "/dir/m.so".
			if (ModulePath != null && ModulePath.Length > 0 && (ModulePath[ModulePath.Length - SBXUtils.LastCharOffset()] == '/' || ModulePath[ModulePath.Length - SBXUtils.LastCharOffset()] == '\\'))
				ModulePath = SBStrUtils.__Global.StringSubstring(ModulePath, 0, ModulePath.Length - 1);

			// If the path as parsed does not exist, a percent-decoded form is tried. This lets
			// "%20" in the location stand for a space in the module path.
			if (!SBXUtils.FileExists(ModulePath))
			{
				ModulePath = SBEncoding.__Global.URLDecode(ModulePath, false);
				if (!SBXUtils.FileExists(ModulePath))
					SBXUtils.RaiseError(ErrCodeModuleNotFound, "The module has not been found");
			}

			Module = SBPKCS11Base.__Global.ModuleList.LoadModule(ModulePath, SBPKCS11Base.TSBPKCS11ProcAccess.ppaAuto, SBPKCS11Base.TSBPKCS11ThreadingMode.ptmDefault, false, true, false, true);
			if (Module == null)
				SBXUtils.RaiseError(ErrCodeModuleNotFound, "The module has not been found");

			try
			{
				SlotIndex = -1;
				Session = null;
				if (OpenSession)
				{
					// With slot -2 the loop stops at the first slot with a token present. With a
					// number it stops at that exact index. A number outside 0 to SlotCount-1
					// leaves SlotIndex at -1.
					I1 = Module.SlotCount - 1;
					for (I = 0; I <= I1; ++I)
					{
						if ((SlotNumber == -2 && Module.get_Slot(I).TokenPresent) || SlotNumber == I)
						{
							SlotIndex = I;
							break;
						}
					}

					// This check also rejects an explicitly chosen slot that has no token.
					if (SlotIndex == -1 || !(Module.get_Slot(SlotIndex).TokenPresent))
						SBXUtils.RaiseError(ErrCodeSlotNotFound, "The slot has not been found or is empty");

					// Access mode is applied from the same parameter list right after the session
					// is opened, before the login and before any keys are read.
					Session = Module.OpenSessionEx(SlotIndex, ReadOnly, null, false);
					if (Session != null)
						InternalSetPKCS11Accessmode(Session, Params);

					FPKCS11ActiveSlot = SlotIndex;
				}
				else
					FPKCS11ActiveSlot = -1;

				if (DoLogin && Session != null)
				{
					Attempt = 0;
					PIN = Password;
					LoginResult = 0;
					// The PIN comes from the URL password first and then from the PIN property.
					// When both are empty, the PasswordNeeded event is asked on the first attempt.
					if ((PIN == null || PIN.Length == 0) && FPKCS11PIN != null && FPKCS11PIN.Length > 0)
						PIN = FPKCS11PIN;

					// The text encoding mode must be set before Open to take effect here. It is
					// copied onto the session only once, at login time.
					Session.TextEncodingMode = FPKCS11TextEncodingMode;
					// With FAuthAttempts at 0 or below the loop never runs. LoginResult stays 0,
					// so no login is made and no error is raised.
					while (Attempt < FAuthAttempts)
					{
						// Every retry after a rejected PIN asks the event again, so a stored or
						// URL PIN is used at most once. If the handler cancels, the PIN is empty.
						if (((PIN == null || PIN.Length == 0) && Attempt == 0) || Attempt > 0)
						{
							PIN = DoPINNeeded("PKCS#11 session PIN");
						}

						try
						{
							Session.Login(UserType, PIN);
							LoginResult = 0;
							break;
						}
						catch (SBPKCS11Base.EElPKCS11Error E)
						{
							LoginResult = E.ErrorCode;
							// Example with FAuthAttempts 3: three rejected PINs leave Attempt at 3
							// and LoginResult at 0xA0, so the error below is raised with that
							// code.
							if (E.ErrorCode == CKR_PIN_INCORRECT || E.ErrorCode == CKR_PIN_INVALID || E.ErrorCode == CKR_USER_NOT_LOGGED_IN)
								++Attempt;
							else if (E.ErrorCode == CKR_USER_ALREADY_LOGGED_IN)
								break;
							else
								throw;
						}
					}

					// The PKCS#11 return code itself becomes the error code, so callers see the
					// token's reason rather than a storage code.
					if (LoginResult != 0 && LoginResult != CKR_USER_ALREADY_LOGGED_IN)
						SBXUtils.RaiseError(LoginResult, "Failed to sign in to the storage");
				}

				// The provider is configured from the option fields before it is used. Option
				// changes made after Open do not reach this provider.
				FCacheProvider = new SBCryptoProvPKCS11.TElPKCS11CryptoProvider();
				InternalSetPKCS11Options(FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider);
				FCacheProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_DLL_PATH, SBStrUtils.__Global.StrToUTF8(ModulePath));
				// The session handle is passed only when a session was opened; with slot=-1
				// no session exists and the provider gets no handle.
				if (Session != null)
					FCacheProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((long)(ulong)Session.Handle));
				// The storage is opened over the provider, so its keys are the objects the
				// provider exposes from the token.
				FCache = new SBUniversalKeyStorage.TElUniversalKeyStorage();
				FCache.CryptoProvider = FCacheProvider;
				FCache.Open();
			}
			catch (SBXException)
			{
				// An error this component already raised is rethrown unchanged after the storage
				// and provider are freed, so its code is kept.
				object tmpRefParam724 = FCache;
				SBXUtils.FreeAndNil(ref tmpRefParam724);
				FCache = (SBUniversalKeyStorage.TElUniversalKeyStorage)tmpRefParam724;
				object tmpRefParam725 = FCacheProvider;
				SBXUtils.FreeAndNil(ref tmpRefParam725);
				FCacheProvider = (SBCryptoProv.TElCustomCryptoProvider)tmpRefParam725;
				throw;
			}
			catch (Exception E)
			{
				// Any other failure frees both objects and is rethrown with a storage-level
				// message, which leaves the storage closed.
				object tmpRefParam726 = FCache;
				SBXUtils.FreeAndNil(ref tmpRefParam726);
				FCache = (SBUniversalKeyStorage.TElUniversalKeyStorage)tmpRefParam726;
				object tmpRefParam727 = FCacheProvider;
				SBXUtils.FreeAndNil(ref tmpRefParam727);
				FCacheProvider = (SBCryptoProv.TElCustomCryptoProvider)tmpRefParam727;
				SBXHelper.RaiseFrom(E, "Failed to open the key storage");
			}
			finally
			{
				// UnloadModule is called on every path, success included. The provider reaches the
				// module again through the path and session handle set above.
				SBPKCS11Base.__Global.ModuleList.UnloadModule(Module);
			}
		}

		/// <summary>
		/// Returns the PIN supplied by the owner's PasswordNeeded event. One-element arrays let the
		/// handler write back the text and the cancel flag. With no owner, or when the handler
		/// cancels, the result is an empty string.
		/// </summary>
		protected string DoPINNeeded(string Caption)
		{
			string Result;
			bool Cancel;
			string[] ResultRef;
			bool[] CancelRef;
			Result = "";
			Cancel = false;
			if (FOwner != null)
			{
				ResultRef = SBXUtils.ToRefArray(Result);
				CancelRef = SBXUtils.ToRefArray(Cancel);
				FOwner.FirePasswordNeeded(Caption, ResultRef, CancelRef);
				Result = SBXUtils.FromRefArray(ResultRef);
				Cancel = SBXUtils.FromRefArray(CancelRef);
			}

			if (Cancel)
				Result = "";
			return Result;
		}

		/// <summary>
		/// Wraps cache entry Index in a new CryptoKey and links the two through their Tag fields.
		/// If copying the key material throws, the wrapper is freed and nothing is added to the
		/// list.
		/// </summary>
		protected void InternalAddToCachePublicKeys(int Index)
		{
			int I;
			CryptoKey Key = new CryptoKey();
			try
			{
				Key.KeyAccessMode = FPKCS11Accessmode;
				Key.AssignKeyMaterial(GetCacheKey(Index));
			}
			catch (Exception)
			{
				object tmpRefParam728 = Key;
				SBXUtils.FreeAndNil(ref tmpRefParam728);
				Key = (CryptoKey)tmpRefParam728;
				throw;
			}

			I = FPublicCacheKeys.Add(Key);
			// The two-way link is what Remove and InternalCacheSynchronizeChanges compare by
			// reference, and it also marks the native entry as already wrapped.
			FPublicCacheKeys[I].NativeKey.Tag = GetCacheKey(Index);
			GetCacheKey(Index).Tag = FPublicCacheKeys[I];
		}

		/// <summary>
		/// Rebuilds the wrapper list from scratch, one wrapper per cache entry in cache order.
		/// Wrapper objects obtained before the call are replaced by new ones.
		/// </summary>
		protected void InternalCachePublicKeys()
		{
			int I;
			int I1;
			InternalClearCachePublicKeys();
			I1 = InternalCacheKeyGetCount() - 1;
			for (I = 0; I <= I1; ++I)
				InternalAddToCachePublicKeys(I);
		}

		/// <summary>
		/// Reconciles the wrappers with the cache in two passes. For example, with cache [A,B,C]
		/// and wrappers [wA,wX], the first pass drops wX and keeps wA. The second pass appends wB
		/// and wC, giving [wA,wB,wC]. Each pass compares every wrapper with every cache entry.
		/// </summary>
		protected void InternalCacheSynchronizeChanges()
		{
			int I = 0;
			bool Found;
			int I1;
			int I2;
			object O;
			int I3;
			while (I < FPublicCacheKeys.Count)
			{
				O = FPublicCacheKeys[I].NativeKey.Tag;
				Found = false;
				I2 = InternalCacheKeyGetCount() - 1;
				for (I1 = 0; I1 <= I2; ++I1)
				{
					if (O == (object)GetCacheKey(I1))
					{
						Found = true;
						break;
					}
				}

				// After a removal the index is not advanced, because the next wrapper has moved
				// into slot I.
				if (!Found)
				{
					FPublicCacheKeys.RemoveAt(I);
				}
				else
				{
					I++;
				}
			}

			// Second pass: every cache entry with no wrapper pointing at it gets one appended, so
			// new wrappers land at the end whatever their cache position.
			I2 = InternalCacheKeyGetCount() - 1;
			for (I = 0; I <= I2; ++I)
			{
				Found = false;
				I3 = FPublicCacheKeys.Count - 1;
				for (I1 = 0; I1 <= I3; ++I1)
				{
					if (FPublicCacheKeys[I1].NativeKey.Tag == (object)GetCacheKey(I))
					{
						Found = true;
						break;
					}
				}

				if (!Found)
					InternalAddToCachePublicKeys(I);
			}
		}

		/// <summary>
		/// Both helpers read FCache directly and need an open storage; while it is null they throw
		/// a null reference exception.
		/// </summary>
		protected int InternalCacheKeyGetCount()
		{
			int Result;
			Result = FCache.KeyCount;
			return Result;
		}

		protected SBCustomCrypto.TElKeyMaterial GetCacheKey(int Index)
		{
			SBCustomCrypto.TElKeyMaterial Result;
			Result = FCache[Index];
			return Result;
		}

		/// <summary>
		/// Adds Key to the cache under its own KeyID, wraps the new entry, and for a key pair also
		/// wraps one matching unwrapped entry.
		/// </summary>
		protected void InternalCacheKeysAdd(SBCustomCrypto.TElKeyMaterial Key)
		{
			int CacheIndex;
			CacheIndex = FCache.AddKey(Key, true, Key.KeyID);
			InternalAddToCachePublicKeys(CacheIndex);
			// A key material holding both a public and a secret part may leave another cache entry
			// with the same KeyID. The backward search wraps the nearest such entry that still has
			// no wrapper. The new entry itself is skipped because its Tag is already set.
			if ((Key as SBPublicKeyCrypto.TElPublicKeyMaterial) != null && (Key as SBPublicKeyCrypto.TElPublicKeyMaterial).PublicKey && (Key as SBPublicKeyCrypto.TElPublicKeyMaterial).SecretKey)
			{
				int I2 = 0;
				for (int I = CacheIndex; I >= I2; --I)
				{
					if (GetCacheKey(I).Tag == SBXTags.Unassigned() && SBUtils.__Global.CompareMem(GetCacheKey(CacheIndex).KeyID, GetCacheKey(I).KeyID))
					{
						InternalAddToCachePublicKeys(I);
						break;
					}
				}
			}
		}

		protected void InternalCacheDeleteKey(int Index)
		{
			FCache.RemoveKey(Index);
		}

		protected void InternalClearCacheKeys()
		{
			FCache.ClearKeys();
		}

		/// <summary>
		/// Loads a JWK or JWK set and adds each key to the cache. RSA and EC keys become asymmetric
		/// key materials and every other type becomes symmetric key material. It returns true only
		/// if at least one key was loaded and added. Any exception is caught and returns false,
		/// which sends the caller to the general key manager.
		/// </summary>
		protected bool InternalImportFromJWK(string JWK)
		{
			bool Result;
			Result = false;
			int I = 0;
			SBJWCrypto.TElJWKeySet Keys = new SBJWCrypto.TElJWKeySet(null);
			try
			{
				try
				{
					Keys.LoadFromString(JWK, "", SBJWCrypto.TSBJWKeyUse.jwuseUnknown);
					if (Keys.Count > 0)
					{
						int I1 = Keys.Count - 1;
						for (I = 0; I <= I1; ++I)
						{
							SBCustomCrypto.TElKeyMaterial NewKey;
							if (Keys.GetKey(I).KeyType == SBJWCrypto.TSBJWKeyType.jwktypeRSA)
								NewKey = new SBPublicKeyCrypto.TElRSAKeyMaterial(FPKCS11Provider);
							else if (Keys.GetKey(I).KeyType == SBJWCrypto.TSBJWKeyType.jwktypeEC)
								NewKey = new SBPublicKeyCrypto.TElECKeyMaterial(FPKCS11Provider);
							else
								NewKey = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FPKCS11Provider);

							Keys.GetKey(I).SaveToKeyMaterial(NewKey, false);
							InternalCacheKeysAdd(NewKey);
						}

						// One synchronization after the loop covers all keys added in it,
						// including those InternalCacheKeysAdd already wrapped.
						Result = true;
						InternalCacheSynchronizeChanges();
					}
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				object tmpRefParam729 = Keys;
				SBXUtils.FreeAndNil(ref tmpRefParam729);
				Keys = (SBJWCrypto.TElJWKeySet)tmpRefParam729;
			}

			return Result;
		}

		/// <summary>
		/// Copies every stored PKCS#11 option flag onto the provider's options. It is called once,
		/// while a pkcs11 storage is being opened.
		/// </summary>
		protected void InternalSetPKCS11Options(SBCryptoProvPKCS11.TElPKCS11CryptoProvider Provider)
		{
			(Provider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).UseForPublicKeyOperations = FPKCS11UseForPublicKeyOperations;
			(Provider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).UseForSymmetricKeyOperations = FPKCS11UseForSymmetricKeyOperations;
			(Provider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).UseForHashingOperations = FPKCS11UseForHashingOperations;
			(Provider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).UseForNonPrivateOperations = FPKCS11UseForNonPrivateOperations;
			(Provider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).ForceUseForIndirectHashingOperations = FPKCS11ForceUseForIndirectHashingOperations;
			(Provider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).DelayedPublicKeyImport = FPKCS11DelayedPublicKeyImport;
			(Provider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).ThreadSafe = FPKCS11ThreadSafe;
			(Provider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).IgnoreReportedSupportedAlgorithms = FPKCS11IgnoreReportedSupportedAlgorithms;
			(Provider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).NormalizeSourceLength = FPKCS11NormalizeSourceLength;
			(Provider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).AutoDetectStructAlignment = FPKCS11AutoDetectStructAlignment;
			(Provider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).CreatePublicKeyObjects = FPKCS11CreatePublicKeyObjects;
			(Provider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).SmartKeyImport = FPKCS11SmartKeyImport;
			(Provider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).StoreKeys = FPKCS11StoreKeys;
			(Provider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).AutoGenerateKeyIDs = FPKCS11AutoGenerateKeyIDs;
		}

		/// <summary>
		/// Scans the query parameters for accessmode. "full" in any case gives full token access,
		/// and any other value gives compatible access. If the parameter appears more than once,
		/// the last one wins, and its raw text is kept for new wrappers.
		/// </summary>
		protected void InternalSetPKCS11Accessmode(SBPKCS11Base.TElPKCS11SessionInfo Session, string[] Params)
		{
			int I;
			string S;
			string V;
			if (Params != null)
			{
				for (I = 0; I <= Params.GetUpperBound(0); I++)
				{
					if (!(SBStrUtils.__Global.StringSplitPV(Params[I], out S, out V, '=')))
					{
						S = Params[I];
						V = "";
					}

					if (S == "accessmode")
					{
						if (SBStrUtils.__Global.StringCompareIgnoreCase(V, "full") == 0)
							Session.TokenAccessMode = SBPKCS11Base.TSBPKCS11TokenAccessMode.tamFull;
						else
							Session.TokenAccessMode = SBPKCS11Base.TSBPKCS11TokenAccessMode.tamCompatible;

						FPKCS11Accessmode = V;
					}
				}
			}
		}

		public string InternalGetCacheID()
		{
			string Result;
			Result = FCacheID;
			return Result;
		}

		public string InternalGetCacheLocation()
		{
			string Result;
			Result = FCacheLocation;
			return Result;
		}

		public bool InternalIsOpened()
		{
			bool Result;
			Result = FCache != null;
			return Result;
		}

		public CryptoKeyList Get_Keys()
		{
			CryptoKeyList Result;
			Result = FPublicCacheKeys;
			return Result;
		}

		public CryptoKeyList Get_SelectedKeys()
		{
			CryptoKeyList Result;
			Result = FPublicCacheSelectedKeys;
			return Result;
		}

		public CryptoKey Get_PinnedKey()
		{
			CryptoKey Result;
			Result = FPublicOpSelectedKey;
			return Result;
		}

		/// <summary>
		/// Setting the same object again does nothing. Otherwise the old private copy is freed and
		/// a fresh copy of Key is made with the current access mode. The caller keeps ownership of
		/// Key, and null simply clears the pinned key.
		/// </summary>
		public void Set_PinnedKey(CryptoKey Key)
		{
			if (Key != FPublicOpSelectedKey)
			{
				if (FPublicOpSelectedKey != null)
				{
					try
					{
						object tmpRefParam730 = FPublicOpSelectedKey;
						SBXUtils.FreeAndNil(ref tmpRefParam730);
						FPublicOpSelectedKey = (CryptoKey)tmpRefParam730;
					}
					finally
					{
						FPublicOpSelectedKey = null;
					}
				}

				if (Key != null)
				{
					FPublicOpSelectedKey = new CryptoKey();
					FPublicOpSelectedKey.KeyAccessMode = FPKCS11Accessmode;
					FPublicOpSelectedKey.Assign(Key);
				}
			}
		}

		public string Get_TempPath()
		{
			string Result;
			Result = FTempPath;
			return Result;
		}

		public void Set_TempPath(string Value)
		{
			FTempPath = Value;
		}

		/// <summary>
		/// Reads a property by name. The name is split into a base name and an index; an empty or
		/// unparsable index becomes -1. Slot properties match by prefix and need an index of 0 or
		/// more, for example "PKCS11SlotTokenLabel" with index 2 reads slot 2's label. Unknown
		/// names go to the base class.
		/// </summary>
		protected override string SetFieldProc(string FieldName)
		{
			string Result;
			string[] pars;
			string v;
			int index;
			Result = "";
			pars = SBXUtils.SplitFieldName(FieldName);
			// Names that do not split into exactly two parts give an empty result without reaching
			// the base class.
			if (pars == null || pars.Length != 2)
				return Result;

			if (pars[1] != null && pars[1].Length > 0)
			{
				v = pars[0];
				index = SBStrUtils.__Global.StrToIntDef(pars[1], -1);
			}
			else
			{
				v = pars[0];
				index = -1;
			}

			// TempPath is compared with the whole field name, while the other properties are
			// compared with the split base name.
			if (SBStrUtils.__Global.StringEquals(FieldName, "TempPath", true))
				Result = StorageRegInfo.Instance.EncodeString(TempPath);
			else if (SBStrUtils.__Global.StringEquals(v, "AuthAttempts", true))
				Result = StorageRegInfo.Instance.EncodeLong(FAuthAttempts);
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11SlotCount", true))
				Result = StorageRegInfo.Instance.EncodeLong(Get_PKCS11SlotCount());
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11ActiveSlot", true))
				Result = StorageRegInfo.Instance.EncodeLong(Get_PKCS11ActiveSlot());
			else if (SBStrUtils.__Global.StringEquals(v, "NewUserPIN", true))
				Result = StorageRegInfo.Instance.EncodeString(Get_PKCS11NewUserPIN());
			else if (SBStrUtils.__Global.StringEquals(v, "PIN", true))
				Result = StorageRegInfo.Instance.EncodeString(Get_PKCS11PIN());
			else if (SBStrUtils.__Global.StringEquals(v, "NewPIN", true))
				Result = StorageRegInfo.Instance.EncodeString(Get_PKCS11NewPIN());
			else if (SBStrUtils.__Global.StringEquals(v, "TextEncodingMode", true))
				Result = StorageRegInfo.Instance.EncodeString(Get_PKCS11TextEncodingMode());
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(v, "PKCS11SlotLoggedIn"))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11SlotLoggedIn(index));
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(v, "PKCS11SlotPinNeeded"))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11SlotPinNeeded(index));
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(v, "PKCS11SlotReadOnly"))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11SlotReadOnly(index));
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(v, "PKCS11SlotVendorID"))
				Result = StorageRegInfo.Instance.EncodeString(Get_PKCS11SlotVendorID(index));
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(v, "PKCS11SlotDescription"))
				Result = StorageRegInfo.Instance.EncodeString(Get_PKCS11SlotDescription(index));
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(v, "PKCS11SlotTokenPresent"))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11SlotTokenPresent(index));
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(v, "PKCS11SlotTokenVendorID"))
				Result = StorageRegInfo.Instance.EncodeString(Get_PKCS11SlotTokenVendorID(index));
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(v, "PKCS11SlotTokenLabel"))
				Result = StorageRegInfo.Instance.EncodeString(Get_PKCS11SlotTokenLabel(index));
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(v, "PKCS11SlotTokenModel"))
				Result = StorageRegInfo.Instance.EncodeString(Get_PKCS11SlotTokenModel(index));
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(v, "PKCS11SlotTokenSerial"))
				Result = StorageRegInfo.Instance.EncodeString(Get_PKCS11SlotTokenSerial(index));
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(v, "PKCS11SlotTokenFlags"))
				Result = StorageRegInfo.Instance.EncodeLong(Get_PKCS11SlotTokenFlags(index));
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11UseForPublicKeyOperations", true))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11UseForPublicKeyOperations());
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11UseForSymmetricKeyOperations", true))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11UseForSymmetricKeyOperations());
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11UseForHashingOperations", true))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11UseForHashingOperations());
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11UseForNonPrivateOperations", true))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11UseForNonPrivateOperations());
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11ForceUseForIndirectHashingOperations", true))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11ForceUseForIndirectHashingOperations());
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11DelayedPublicKeyImport", true))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11DelayedPublicKeyImport());
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11ThreadSafe", true))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11ThreadSafe());
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11IgnoreReportedSupportedAlgorithms", true))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11IgnoreReportedSupportedAlgorithms());
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11NormalizeSourceLength", true))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11NormalizeSourceLength());
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11AutoDetectStructAlignment", true))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11AutoDetectStructAlignment());
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11CreatePublicKeyObjects", true))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11CreatePublicKeyObjects());
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11SmartKeyImport", true))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11SmartKeyImport());
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11StoreKeys", true))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11StoreKeys());
			else if (SBStrUtils.__Global.StringEquals(v, "PKCS11AutoGenerateKeyIDs", true))
				Result = StorageRegInfo.Instance.EncodeBool(Get_PKCS11AutoGenerateKeyIDs());
			else
				Result = base.SetFieldProc(FieldName);

			return Result;
		}

		/// <summary>
		/// Writes a property by exact name, without index parsing. The PKCS#11 flags are only
		/// stored here and take effect at the next pkcs11 Open. NewUserPIN and NewPIN act on the
		/// token at once and need an open session.
		/// </summary>
		protected override void SetFieldProcV(string FieldName, string Value)
		{
			if (SBStrUtils.__Global.StringEquals(FieldName, "TempPath", true))
			{
				TempPath = StorageRegInfo.Instance.DecodeString(Value);
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "AuthAttempts", true))
			{
				// DecodeInt receives 1 as its second argument, the same value the constructor
				// gives as the default attempt count.
				FAuthAttempts = StorageRegInfo.Instance.DecodeInt(Value, 1);
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "NewUserPIN", true))
			{
				Set_PKCS11NewUserPIN(StorageRegInfo.Instance.DecodeString(Value));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "PIN", true))
			{
				Set_PKCS11PIN(StorageRegInfo.Instance.DecodeString(Value));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "NewPIN", true))
			{
				Set_PKCS11NewPIN(StorageRegInfo.Instance.DecodeString(Value));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "TextEncodingMode", true))
			{
				Set_PKCS11TextEncodingMode(StorageRegInfo.Instance.DecodeString(Value));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "PKCS11UseForPublicKeyOperations", true))
			{
				Set_PKCS11UseForPublicKeyOperations(StorageRegInfo.Instance.DecodeBool(Value, FPKCS11UseForPublicKeyOperations));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "PKCS11UseForSymmetricKeyOperations", true))
			{
				Set_PKCS11UseForSymmetricKeyOperations(StorageRegInfo.Instance.DecodeBool(Value, FPKCS11UseForSymmetricKeyOperations));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "PKCS11UseForHashingOperations", true))
			{
				Set_PKCS11UseForHashingOperations(StorageRegInfo.Instance.DecodeBool(Value, FPKCS11UseForHashingOperations));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "PKCS11UseForNonPrivateOperations", true))
			{
				Set_PKCS11UseForNonPrivateOperations(StorageRegInfo.Instance.DecodeBool(Value, FPKCS11UseForNonPrivateOperations));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "PKCS11ForceUseForIndirectHashingOperations", true))
			{
				Set_PKCS11ForceUseForIndirectHashingOperations(StorageRegInfo.Instance.DecodeBool(Value, FPKCS11ForceUseForIndirectHashingOperations));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "PKCS11DelayedPublicKeyImport", true))
			{
				Set_PKCS11DelayedPublicKeyImport(StorageRegInfo.Instance.DecodeBool(Value, FPKCS11DelayedPublicKeyImport));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "PKCS11ThreadSafe", true))
			{
				Set_PKCS11ThreadSafe(StorageRegInfo.Instance.DecodeBool(Value, FPKCS11ThreadSafe));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "PKCS11IgnoreReportedSupportedAlgorithms", true))
			{
				Set_PKCS11IgnoreReportedSupportedAlgorithms(StorageRegInfo.Instance.DecodeBool(Value, FPKCS11IgnoreReportedSupportedAlgorithms));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "PKCS11NormalizeSourceLength", true))
			{
				Set_PKCS11NormalizeSourceLength(StorageRegInfo.Instance.DecodeBool(Value, FPKCS11NormalizeSourceLength));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "PKCS11AutoDetectStructAlignment", true))
			{
				Set_PKCS11AutoDetectStructAlignment(StorageRegInfo.Instance.DecodeBool(Value, FPKCS11AutoDetectStructAlignment));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "PKCS11CreatePublicKeyObjects", true))
			{
				Set_PKCS11CreatePublicKeyObjects(StorageRegInfo.Instance.DecodeBool(Value, FPKCS11CreatePublicKeyObjects));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "PKCS11SmartKeyImport", true))
			{
				Set_PKCS11SmartKeyImport(StorageRegInfo.Instance.DecodeBool(Value, FPKCS11SmartKeyImport));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "PKCS11StoreKeys", true))
			{
				Set_PKCS11StoreKeys(StorageRegInfo.Instance.DecodeBool(Value, FPKCS11StoreKeys));
			}
			else if (SBStrUtils.__Global.StringEquals(FieldName, "PKCS11AutoGenerateKeyIDs", true))
			{
				Set_PKCS11AutoGenerateKeyIDs(StorageRegInfo.Instance.DecodeBool(Value, FPKCS11AutoGenerateKeyIDs));
			}
			else
				base.SetFieldProcV(FieldName, Value);
		}

		/// <summary>
		/// Guards the PKCS#11-only features. A closed storage raises an invalid-state error, a
		/// memory or file storage raises an unsupported-feature error, and a provider without a
		/// module raises an invalid-state error.
		/// </summary>
		protected void InternalCheckOpened()
		{
			if (FCache == null)
				SBXUtils.RaiseError(ErrCodeInvalidState, "The storage is not opened");
			else if (!(FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider != null))
				SBXUtils.RaiseError(ErrCodeUnsupportedFeature, "The storage type does not support this feature");
			else if ((FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module == null)
				SBXUtils.RaiseError(ErrCodeInvalidState, "The storage is not opened");
		}

		protected int Get_PKCS11SlotCount()
		{
			int Result;
			InternalCheckOpened();
			Result = (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.SlotCount;
			return Result;
		}

		protected int Get_PKCS11ActiveSlot()
		{
			int Result;
			InternalCheckOpened();
			Result = FPKCS11ActiveSlot;
			return Result;
		}

		/// <summary>
		/// Each slot getter checks that the index is between 0 and SlotCount-1. Outside that range
		/// it raises ErrCodeSlotNotFound instead of returning the false or empty default.
		/// </summary>
		protected bool Get_PKCS11SlotLoggedIn(int Index)
		{
			bool Result;
			InternalCheckOpened();
			Result = false;
			if (Index >= 0 && Index < (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.SlotCount)
				Result = (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.get_Slot(Index).LoggedIn;
			else
				SBXUtils.RaiseError(ErrCodeSlotNotFound, "The slot has not been found or is empty");

			return Result;
		}

		protected bool Get_PKCS11SlotPinNeeded(int Index)
		{
			bool Result;
			InternalCheckOpened();
			Result = false;
			if (Index >= 0 && Index < (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.SlotCount)
				Result = (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.get_Slot(Index).PinNeeded();
			else
				SBXUtils.RaiseError(ErrCodeSlotNotFound, "The slot has not been found or is empty");

			return Result;
		}

		protected bool Get_PKCS11SlotReadOnly(int Index)
		{
			bool Result;
			InternalCheckOpened();
			Result = false;
			if (Index >= 0 && Index < (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.SlotCount)
				Result = (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.get_Slot(Index).ReadOnly;
			else
				SBXUtils.RaiseError(ErrCodeSlotNotFound, "The slot has not been found or is empty");

			return Result;
		}

		protected string Get_PKCS11SlotVendorID(int Index)
		{
			string Result = default(string);
			InternalCheckOpened();
			if (Index >= 0 && Index < (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.SlotCount)
				Result = (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.get_Slot(Index).SlotManufacturerID;
			else
				SBXUtils.RaiseError(ErrCodeSlotNotFound, "The slot has not been found or is empty");

			return Result;
		}

		protected string Get_PKCS11SlotDescription(int Index)
		{
			string Result = default(string);
			InternalCheckOpened();
			if (Index >= 0 && Index < (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.SlotCount)
				Result = (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.get_Slot(Index).SlotDescription;
			else
				SBXUtils.RaiseError(ErrCodeSlotNotFound, "The slot has not been found or is empty");

			return Result;
		}

		protected bool Get_PKCS11SlotTokenPresent(int Index)
		{
			bool Result;
			InternalCheckOpened();
			Result = false;
			if (Index >= 0 && Index < (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.SlotCount)
				Result = (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.get_Slot(Index).TokenPresent;
			else
				SBXUtils.RaiseError(ErrCodeSlotNotFound, "The slot has not been found or is empty");

			return Result;
		}

		protected string Get_PKCS11SlotTokenVendorID(int Index)
		{
			string Result = default(string);
			InternalCheckOpened();
			if (Index >= 0 && Index < (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.SlotCount)
				Result = (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.get_Slot(Index).TokenManufacturerID;
			else
				SBXUtils.RaiseError(ErrCodeSlotNotFound, "The slot has not been found or is empty");

			return Result;
		}

		protected string Get_PKCS11SlotTokenLabel(int Index)
		{
			string Result = default(string);
			InternalCheckOpened();
			if (Index >= 0 && Index < (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.SlotCount)
				Result = (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.get_Slot(Index).TokenLabel;
			else
				SBXUtils.RaiseError(ErrCodeSlotNotFound, "The slot has not been found or is empty");

			return Result;
		}

		protected string Get_PKCS11SlotTokenModel(int Index)
		{
			string Result = default(string);
			InternalCheckOpened();
			if (Index >= 0 && Index < (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.SlotCount)
				Result = (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.get_Slot(Index).TokenModel;
			else
				SBXUtils.RaiseError(ErrCodeSlotNotFound, "The slot has not been found or is empty");

			return Result;
		}

		protected string Get_PKCS11SlotTokenSerial(int Index)
		{
			string Result = default(string);
			InternalCheckOpened();
			if (Index >= 0 && Index < (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.SlotCount)
				Result = (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.get_Slot(Index).TokenSerial;
			else
				SBXUtils.RaiseError(ErrCodeSlotNotFound, "The slot has not been found or is empty");

			return Result;
		}

		protected long Get_PKCS11SlotTokenFlags(int Index)
		{
			long Result;
			Result = 0;
			InternalCheckOpened();
			// The flags are converted through ulong before widening to long.
			if (Index >= 0 && Index < (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.SlotCount)
				Result = (long)(ulong)(FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.get_Slot(Index).TokenFlags;
			else
				SBXUtils.RaiseError(ErrCodeSlotNotFound, "The slot has not been found or is empty");

			return Result;
		}

		/// <summary>
		/// NewUserPIN and NewPIN can only be written. Reading them checks the storage state and
		/// returns an empty string.
		/// </summary>
		protected string Get_PKCS11NewUserPIN()
		{
			string Result;
			InternalCheckOpened();
			Result = "";
			return Result;
		}

		protected string Get_PKCS11PIN()
		{
			string Result;
			InternalCheckOpened();
			Result = FPKCS11PIN;
			return Result;
		}

		protected string Get_PKCS11NewPIN()
		{
			string Result;
			InternalCheckOpened();
			Result = "";
			return Result;
		}

		/// <summary>
		/// Maps the encoding enum to the names Set_PKCS11TextEncodingMode accepts. Any value
		/// outside the three known ones reads as an empty string.
		/// </summary>
		protected string Get_PKCS11TextEncodingMode()
		{
			string Result;
			switch (FPKCS11TextEncodingMode)
			{
				case SBPKCS11Base.TSBPKCS11TextEncodingMode.temStandard:
					Result = "standard";
					break;
				case SBPKCS11Base.TSBPKCS11TextEncodingMode.temANSI:
					Result = "ansi";
					break;
				case SBPKCS11Base.TSBPKCS11TextEncodingMode.temSmart:
					Result = "smart";
					break;
				default:
					Result = "";
					break;
			}

			return Result;
		}

		protected bool Get_PKCS11UseForPublicKeyOperations()
		{
			bool Result;
			Result = FPKCS11UseForPublicKeyOperations;
			return Result;
		}

		protected bool Get_PKCS11UseForSymmetricKeyOperations()
		{
			bool Result;
			Result = FPKCS11UseForSymmetricKeyOperations;
			return Result;
		}

		protected bool Get_PKCS11UseForHashingOperations()
		{
			bool Result;
			Result = FPKCS11UseForHashingOperations;
			return Result;
		}

		protected bool Get_PKCS11UseForNonPrivateOperations()
		{
			bool Result;
			Result = FPKCS11UseForNonPrivateOperations;
			return Result;
		}

		protected bool Get_PKCS11ForceUseForIndirectHashingOperations()
		{
			bool Result;
			Result = FPKCS11ForceUseForIndirectHashingOperations;
			return Result;
		}

		protected bool Get_PKCS11DelayedPublicKeyImport()
		{
			bool Result;
			Result = FPKCS11DelayedPublicKeyImport;
			return Result;
		}

		protected bool Get_PKCS11ThreadSafe()
		{
			bool Result;
			Result = FPKCS11ThreadSafe;
			return Result;
		}

		protected bool Get_PKCS11IgnoreReportedSupportedAlgorithms()
		{
			bool Result;
			Result = FPKCS11IgnoreReportedSupportedAlgorithms;
			return Result;
		}

		protected bool Get_PKCS11NormalizeSourceLength()
		{
			bool Result;
			Result = FPKCS11NormalizeSourceLength;
			return Result;
		}

		protected bool Get_PKCS11AutoDetectStructAlignment()
		{
			bool Result;
			Result = FPKCS11AutoDetectStructAlignment;
			return Result;
		}

		protected bool Get_PKCS11CreatePublicKeyObjects()
		{
			bool Result;
			Result = FPKCS11CreatePublicKeyObjects;
			return Result;
		}

		protected bool Get_PKCS11SmartKeyImport()
		{
			bool Result;
			Result = FPKCS11SmartKeyImport;
			return Result;
		}

		protected bool Get_PKCS11StoreKeys()
		{
			bool Result;
			Result = FPKCS11StoreKeys;
			return Result;
		}

		protected bool Get_PKCS11AutoGenerateKeyIDs()
		{
			bool Result;
			Result = FPKCS11AutoGenerateKeyIDs;
			return Result;
		}

		/// <summary>
		/// Sets the normal user's PIN through the module's first session, Module[0]. It fails when
		/// no session is open, for example after Open with slot=-1. Token errors are rethrown with
		/// an "Operation failed" message.
		/// </summary>
		protected void Set_PKCS11NewUserPIN(string Value)
		{
			InternalCheckOpened();
			if ((FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.SessionCount < 1)
				SBXUtils.RaiseError(ErrCodeInvalidState, "No active session available");

			try
			{
				SBPKCS11Base.TElPKCS11SessionInfo Session = (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module[0];
				Session.InitPIN(Value);
			}
			catch (Exception E)
			{
				SBXHelper.RaiseFrom(E, "Operation failed");
			}
		}

		/// <summary>
		/// This setter works without an open storage; the stored PIN then serves as the fallback
		/// login PIN for the next pkcs11 Open. When a PKCS#11 provider exists, the PIN is also
		/// pushed as OperationPIN to it and to the provider of the first session.
		/// </summary>
		protected void Set_PKCS11PIN(string Value)
		{
			FPKCS11PIN = Value;
			if (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider != null)
				((FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).OperationPIN = FPKCS11PIN;

			if (FCache != null && FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider != null && (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.SessionCount > 0 && (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module[0].CryptoProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider != null)
				((FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module[0].CryptoProvider.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).OperationPIN = FPKCS11PIN;
		}

		/// <summary>
		/// Changes the PIN on the first session, using the stored PIN as the old value, so PIN must
		/// hold the current PIN beforehand. The stored PIN keeps its old value after a successful
		/// change.
		/// </summary>
		protected void Set_PKCS11NewPIN(string Value)
		{
			InternalCheckOpened();
			if ((FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module.SessionCount < 1)
				SBXUtils.RaiseError(ErrCodeInvalidState, "No active session available");

			try
			{
				SBPKCS11Base.TElPKCS11SessionInfo Session = (FCacheProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Module[0];
				Session.SetPIN(FPKCS11PIN, Value);
			}
			catch (Exception E)
			{
				SBXHelper.RaiseFrom(E, "Operation failed");
			}
		}

		/// <summary>
		/// The match ignores letter case. Values other than standard, ansi or smart are ignored and
		/// the previous mode stays in place.
		/// </summary>
		protected void Set_PKCS11TextEncodingMode(string Value)
		{
			string Mode;
			Mode = SBStrUtils.__Global.StringToLower(Value);
			if (SBStrUtils.__Global.StringEquals(Mode, "standard"))
				FPKCS11TextEncodingMode = SBPKCS11Base.TSBPKCS11TextEncodingMode.temStandard;
			else if (SBStrUtils.__Global.StringEquals(Mode, "ansi"))
				FPKCS11TextEncodingMode = SBPKCS11Base.TSBPKCS11TextEncodingMode.temANSI;
			else if (SBStrUtils.__Global.StringEquals(Mode, "smart"))
				FPKCS11TextEncodingMode = SBPKCS11Base.TSBPKCS11TextEncodingMode.temSmart;
		}

		protected void Set_PKCS11UseForPublicKeyOperations(bool Value)
		{
			FPKCS11UseForPublicKeyOperations = Value;
		}

		protected void Set_PKCS11UseForSymmetricKeyOperations(bool Value)
		{
			FPKCS11UseForSymmetricKeyOperations = Value;
		}

		protected void Set_PKCS11UseForHashingOperations(bool Value)
		{
			FPKCS11UseForHashingOperations = Value;
		}

		protected void Set_PKCS11UseForNonPrivateOperations(bool Value)
		{
			FPKCS11UseForNonPrivateOperations = Value;
		}

		protected void Set_PKCS11ForceUseForIndirectHashingOperations(bool Value)
		{
			FPKCS11ForceUseForIndirectHashingOperations = Value;
		}

		protected void Set_PKCS11DelayedPublicKeyImport(bool Value)
		{
			FPKCS11DelayedPublicKeyImport = Value;
		}

		protected void Set_PKCS11ThreadSafe(bool Value)
		{
			FPKCS11ThreadSafe = Value;
		}

		protected void Set_PKCS11IgnoreReportedSupportedAlgorithms(bool Value)
		{
			FPKCS11IgnoreReportedSupportedAlgorithms = Value;
		}

		protected void Set_PKCS11NormalizeSourceLength(bool Value)
		{
			FPKCS11NormalizeSourceLength = Value;
		}

		protected void Set_PKCS11AutoDetectStructAlignment(bool Value)
		{
			FPKCS11AutoDetectStructAlignment = Value;
		}

		protected void Set_PKCS11CreatePublicKeyObjects(bool Value)
		{
			FPKCS11CreatePublicKeyObjects = Value;
		}

		protected void Set_PKCS11SmartKeyImport(bool Value)
		{
			FPKCS11SmartKeyImport = Value;
		}

		protected void Set_PKCS11StoreKeys(bool Value)
		{
			FPKCS11StoreKeys = Value;
		}

		protected void Set_PKCS11AutoGenerateKeyIDs(bool Value)
		{
			FPKCS11AutoGenerateKeyIDs = Value;
		}

		[SBXProperty]
		protected string TempPath
		{
			get
			{
				return Get_TempPath();
			}
			set
			{
				Set_TempPath(value);
			}
		}

		/// <summary>
		/// Sets the defaults: one login attempt, an empty PIN, no active slot, standard text
		/// encoding and the listed PKCS#11 option flags. The storage starts closed.
		/// </summary>
		public CryptoKeyStorage(object Owner, object Cfg) : base(Owner, Cfg)
		{
			if (Owner is CryptoKeyStorageOwner)
				FOwner = (CryptoKeyStorageOwner)Owner;
			FCache = null;
			FPublicCacheKeys = new CryptoKeyList();
			FPublicCacheSelectedKeys = new CryptoKeyList();
			FPublicOpSelectedKey = null;
			FPKCS11Provider = null;
			FAuthAttempts = 1;
			FPKCS11PIN = "";
			FPKCS11ActiveSlot = -1;
			FPKCS11TextEncodingMode = SBPKCS11Base.TSBPKCS11TextEncodingMode.temStandard;
			FPKCS11UseForPublicKeyOperations = true;
			FPKCS11UseForSymmetricKeyOperations = true;
			FPKCS11UseForHashingOperations = false;
			FPKCS11UseForNonPrivateOperations = false;
			FPKCS11ForceUseForIndirectHashingOperations = false;
			FPKCS11DelayedPublicKeyImport = true;
			FPKCS11ThreadSafe = false;
			FPKCS11IgnoreReportedSupportedAlgorithms = false;
			FPKCS11NormalizeSourceLength = true;
			FPKCS11AutoDetectStructAlignment = false;
			FPKCS11CreatePublicKeyObjects = true;
			FPKCS11SmartKeyImport = true;
			FPKCS11StoreKeys = false;
			FPKCS11AutoGenerateKeyIDs = true;
			SBXRuntime.Instance().Initialize();
		}

		/// <summary>
		/// Teardown goes in dependency order. The selection and wrappers are cleared first, then
		/// the native storage and provider are freed, and last the lists and the pinned copy.
		/// </summary>
		public override void Dispose()
		{
			InternalClearKeysSelection();
			InternalClearCachePublicKeys();
			InternalClearCache();
			object tmpRefParam731 = FPublicCacheKeys;
			SBXUtils.FreeAndNil(ref tmpRefParam731);
			FPublicCacheKeys = (CryptoKeyList)tmpRefParam731;
			object tmpRefParam732 = FPublicCacheSelectedKeys;
			SBXUtils.FreeAndNil(ref tmpRefParam732);
			FPublicCacheSelectedKeys = (CryptoKeyList)tmpRefParam732;
			object tmpRefParam733 = FPublicOpSelectedKey;
			SBXUtils.FreeAndNil(ref tmpRefParam733);
			FPublicOpSelectedKey = (CryptoKey)tmpRefParam733;
			base.Dispose();
		}

		public static void Register()
		{
			Register(StorageRegInfo.Instance);
		}

		public static void Unregister()
		{
			Unregister(StorageRegInfo.Instance);
		}

		/// <summary>
		/// Creates an empty storage. "memory" or an empty ID gives an in-memory storage and "file"
		/// creates one at Location; the match ignores case. PKCS#11 storages can only be opened,
		/// not created here. Calling it while a storage is open raises an error.
		/// </summary>
		[SBXMethod("CreateNew")]
		public void CreateNew(string StorageID, string Location)
		{
			if (Opened)
				SBXUtils.RaiseError(ErrCodeInvalidState, "The storage is already open");

			if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageID, "memory") == 0 || SBStrUtils.__Global.StringCompareIgnoreCase(StorageID, "") == 0)
				InternalCreateCache();
			else if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageID, "file") == 0)
				InternalCreateCacheFile(Location);
			else
				SBXUtils.RaiseError(ErrCodeUnsupportedLocation, "Unsupported storage location");

			InternalCachePublicKeys();
			FCacheID = StorageID;
			FCacheLocation = Location;
		}

		[SBXMethod("Open")]
		public void Open(string Location)
		{
			if (Opened)
				SBXUtils.RaiseError(ErrCodeInvalidState, "The storage is already open");

			// These resets and the selection clear happen before the location is parsed, so they
			// take effect even if opening then fails.
			FPKCS11ActiveSlot = -1;
			FPKCS11Accessmode = "";
			InternalClearKeysSelection();
			string StorageID;
			string Data;
			if (SBXUtils.IsEmpty(Location))
			{
				StorageID = "memory";
				Data = "";
			}
			else
			{
				int I = SBStrUtils.__Global.StringIndexOf(Location, "://");
				if (I >= 0)
				{
					StorageID = SBStrUtils.__Global.StringSubstring(Location, 0, I - 0);
					Data = SBStrUtils.__Global.StringSubstring(Location, I + 3);
				}
				else
				{
					StorageID = "file";
					Data = Location;
				}
			}

			if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageID, "memory") == 0 || SBStrUtils.__Global.StringCompareIgnoreCase(StorageID, "") == 0)
				InternalOpenCache();
			else if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageID, "file") == 0)
				InternalOpenCacheFile(Data);
			else if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageID, "pkcs11") == 0)
				InternalOpenCachePKCS11(Data);
			else
				SBXUtils.RaiseError(ErrCodeUnsupportedLocation, "Unsupported storage location");

			// The ID and location are stored only after the backend opened, so a failed Open
			// leaves the previous values in place.
			InternalCachePublicKeys();
			FCacheID = StorageID;
			FCacheLocation = Location;
		}

		/// <summary>
		/// Optionally commits, then closes the native storage. If commit or close throws, the error
		/// is rethrown with a close message before the cleanup block runs, so FCache is still set
		/// and Opened stays true.
		/// </summary>
		[SBXMethod("Close")]
		public void Close(bool CommitBeforeClosing)
		{
			if (!Opened)
				SBXUtils.RaiseError(ErrCodeInvalidState, "The storage is not opened");

			try
			{
				if (CommitBeforeClosing)
					FCache.Commit();
				FCache.Close();
			}
			catch (Exception E)
			{
				SBXHelper.RaiseFrom(E, "Failed to close the key storage");
			}

			try
			{
				InternalClearKeysSelection();
				InternalClearCachePublicKeys();
				InternalClearCache();
				FPKCS11ActiveSlot = -1;
			}
			finally
			{
				// The finally block marks the storage closed even when the cleanup steps throw.
				FCache = null;
			}
		}

		/// <summary>
		/// Drops the selection and rebuilds every wrapper from the current cache contents.
		/// </summary>
		[SBXMethod("Refresh")]
		public void Refresh()
		{
			if (!Opened)
				SBXUtils.RaiseError(ErrCodeInvalidState, "The storage is not opened");

			InternalClearKeysSelection();
			InternalCachePublicKeys();
		}

		[SBXMethod("Select")]
		public void Select(string Key, bool First, int Index)
		{
			throw new SBXException("The method is not yet implemented");
		}

		/// <summary>
		/// Adds the key material of the private pinned copy to the storage, then reconciles the
		/// wrapper list. It needs an open storage and a pinned key.
		/// </summary>
		[SBXMethod("AddPinned")]
		public void AddPinned()
		{
			if (!Opened)
				SBXUtils.RaiseError(ErrCodeInvalidState, "The storage is not opened");

			if (PinnedKey == null)
				SBXUtils.RaiseError(ErrCodeNoPinnedKey, "This operation requires a key to be pinned");

			InternalClearKeysSelection();
			InternalCacheKeysAdd(PinnedKey.NativeKey);
			InternalCacheSynchronizeChanges();
		}

		/// <summary>
		/// The JWK path is tried only for the JWK type with an empty password; the buffer is
		/// decoded as UTF-8. If it loads no key or fails, the key manager parses the same buffer
		/// and exactly one key, KeyManager.Key, is added.
		/// </summary>
		[SBXMethod("Import")]
		public void Import(byte[] Buffer, int Type, string Password, string ContainerPassword, string FriendlyName, int ContainerType)
		{
			if (!Opened)
				SBXUtils.RaiseError(ErrCodeInvalidState, "The storage is not opened");

			InternalClearKeysSelection();
			CryptoKeyManager KeyManager;
			bool Result = false;
			if (Type == KeyFormatJWK && SBStrUtils.__Global.StringIsEmpty(Password))
				Result = InternalImportFromJWK(SBStrUtils.__Global.UTF8ToStr(Buffer));

			if (!Result)
			{
				KeyManager = new CryptoKeyManager(null, null);
				try
				{
					KeyManager.Import(Buffer, Type, Password, ContainerPassword, FriendlyName, ContainerType);
					InternalCacheKeysAdd(KeyManager.Key.NativeKey);
					InternalCacheSynchronizeChanges();
				}
				finally
				{
					object tmpRefParam734 = KeyManager;
					SBXUtils.FreeAndNil(ref tmpRefParam734);
					KeyManager = (CryptoKeyManager)tmpRefParam734;
				}
			}
		}

		[SBXMethod("ImportFromFile")]
		public void ImportFromFile(string FileName, int Type, string Password, string ContainerPassword, string FriendlyName, int ContainerType)
		{
			if (!Opened)
				SBXUtils.RaiseError(ErrCodeInvalidState, "The storage is not opened");

			InternalClearKeysSelection();
			CryptoKeyManager KeyManager;
			System.IO.Stream Stream;
			string S;
			bool Result = false;
			// The whole file is read and closed before JWK parsing. If that fails, the key manager
			// opens the file again by name.
			if (Type == KeyFormatJWK && SBStrUtils.__Global.StringIsEmpty(Password))
			{
				Stream = SBXHelper.OpenFileForRead(FileName);
				try
				{
					S = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAllFromCurrentPosition(Stream));
				}
				finally
				{
					object tmpRefParam735 = Stream;
					SBXUtils.FreeAndNil(ref tmpRefParam735);
					Stream = (System.IO.Stream)tmpRefParam735;
				}

				Result = InternalImportFromJWK(S);
			}

			if (!Result)
			{
				KeyManager = new CryptoKeyManager(null, null);
				try
				{
					KeyManager.ImportFromFile(FileName, Type, Password, ContainerPassword, FriendlyName, ContainerType);
					InternalCacheKeysAdd(KeyManager.Key.NativeKey);
					InternalCacheSynchronizeChanges();
				}
				finally
				{
					object tmpRefParam736 = KeyManager;
					SBXUtils.FreeAndNil(ref tmpRefParam736);
					KeyManager = (CryptoKeyManager)tmpRefParam736;
				}
			}
		}

		[SBXMethod("ImportFromStream")]
		public void ImportFromStream(System.IO.Stream Stream, int Type, string Password, string ContainerPassword, string FriendlyName, int ContainerType)
		{
			if (!Opened)
				SBXUtils.RaiseError(ErrCodeInvalidState, "The storage is not opened");

			InternalClearKeysSelection();
			CryptoKeyManager KeyManager;
			string S;
			byte[] Buf = null;
			bool Result = false;
			if (Type == KeyFormatJWK && SBStrUtils.__Global.StringIsEmpty(Password))
			{
				// The stream is read to its end here. If JWK parsing fails, the fallback importer
				// gets the data that was read, in a memory stream.
				Buf = SBStreams.__Global.StreamReadAllFromCurrentPosition(Stream);
				S = SBStrUtils.__Global.UTF8ToStr(Buf);
				Result = InternalImportFromJWK(S);
			}

			// When the JWK path was not taken, Buf is still null and the caller's stream is passed
			// on at its current position.
			if (!Result)
			{
				KeyManager = new CryptoKeyManager(null, null);
				try
				{
					KeyManager.ImportFromStream(Buf != null ? new System.IO.MemoryStream(Buf) : Stream, Type, Password, ContainerPassword, FriendlyName, ContainerType);
					InternalCacheKeysAdd(KeyManager.Key.NativeKey);
					InternalCacheSynchronizeChanges();
				}
				finally
				{
					object tmpRefParam737 = KeyManager;
					SBXUtils.FreeAndNil(ref tmpRefParam737);
					KeyManager = (CryptoKeyManager)tmpRefParam737;
				}
			}
		}

		/// <summary>
		/// Removes wrapper Index and its native key. The bound is checked against the cache count,
		/// and the cache entry is found by the wrapper's Tag rather than by position, because
		/// wrapper order can differ from cache order after synchronizations.
		/// </summary>
		[SBXMethod("Remove")]
		public void Remove(int Index)
		{
			object V;
			if (!Opened)
				SBXUtils.RaiseError(ErrCodeInvalidState, "The storage is not opened");

			if (Index < 0 || Index >= InternalCacheKeyGetCount())
				SBXUtils.IndexOutOfBounds(Index, "Certificate index is out of bounds");

			InternalClearKeysSelection();
			int I;
			// Attempt to remove the local cached keys first
			V = Get_Keys()[Index].NativeKey.Tag;
			try
			{
				int I1 = InternalCacheKeyGetCount() - 1;
				for (I = 0; I <= I1; ++I)
				{
					if ((object)GetCacheKey(I) == V)
					{
						InternalCacheDeleteKey(I);
						break;
					}
				}
			}
			finally
			{
				// The wrapper is removed even when deleting the native key throws. The
				// synchronization that follows is then skipped, since the exception leaves the
				// method.
				Get_Keys().RemoveAt(Index);
			}

			InternalCacheSynchronizeChanges();
		}

		/// <summary>
		/// Clears every native key, then rebuilds the wrapper list from what the cache still holds.
		/// </summary>
		[SBXMethod("Clear")]
		public void Clear()
		{
			if (!Opened)
				SBXUtils.RaiseError(ErrCodeInvalidState, "The storage is not opened");

			InternalClearKeysSelection();
			InternalClearCacheKeys();
			InternalClearCachePublicKeys();
			InternalCachePublicKeys();
		}

		/// <summary>
		/// Keys and SelectedKeys return the live internal lists rather than copies, so the
		/// storage's own operations change them in place.
		/// </summary>
		public CryptoKeyList Keys
		{
			get
			{
				CryptoKeyList result = default(CryptoKeyList);
				result = Get_Keys();
				return result;
			}
		}

		public CryptoKeyList SelectedKeys
		{
			get
			{
				CryptoKeyList result = default(CryptoKeyList);
				result = Get_SelectedKeys();
				return result;
			}
		}

		public bool Opened
		{
			get
			{
				bool result = default(bool);
				result = InternalIsOpened();
				return result;
			}
		}

		/// <summary>
		/// Reading returns the private copy itself. Writing stores a new copy, as Set_PinnedKey
		/// describes.
		/// </summary>
		public CryptoKey PinnedKey
		{
			get
			{
				CryptoKey result = default(CryptoKey);
				result = Get_PinnedKey();
				return result;
			}
			set
			{
				Set_PinnedKey(value);
			}
		}

		public string StorageLocation
		{
			get
			{
				string result = default(string);
				result = InternalGetCacheLocation();
				return result;
			}
		}

		public string StorageID
		{
			get
			{
				string result = default(string);
				result = InternalGetCacheID();
				return result;
			}
		}

		[SBXEvent("PasswordNeeded")]
		public event PasswordNeededHandler OnPasswordNeeded
		{
			// The accessors combine and remove handlers on the backing delegate field, so several
			// handlers can be attached at once.
			add
			{
				m_FOnPasswordNeeded = (PasswordNeededHandler)Delegate.Combine(m_FOnPasswordNeeded, value);
			}
			remove
			{
				m_FOnPasswordNeeded = (PasswordNeededHandler)Delegate.Remove(m_FOnPasswordNeeded, value);
			}
		}

		/// <summary>
		/// Every instance reports the same StorageRegInfo singleton, which SetFieldProc and
		/// SetFieldProcV also use to encode and decode property values.
		/// </summary>
		public override SBXObject.RegInfo GetRegInfo()
		{
			return CryptoKeyStorage.StorageRegInfo.Instance;
		}

		public new static void Unregister(SBXObject.RegInfo rgi)
		{
			SBXObject.Unregister(rgi);
		}

		public new static void Register(SBXObject.RegInfo rgi)
		{
			SBXObject.Register(rgi);
		}

		/// <summary>
		/// Registration descriptor for this component. The static constructor creates one shared
		/// instance, GetInstance builds a new CryptoKeyStorage for an owner and configuration, and
		/// Register and Unregister pass the descriptor to the SBXObject registry.
		/// </summary>
		public class StorageRegInfo : SBXComponent.ComponentRegInfo
		{
			public static readonly CryptoKeyStorage.StorageRegInfo Instance;

			protected StorageRegInfo()
			{
			}

			static StorageRegInfo()
			{
				Instance = new CryptoKeyStorage.StorageRegInfo();
			}

			public override Type GetObjectType()
			{
				return typeof(CryptoKeyStorage);
			}

			public override object GetInstance(object Owner, object Cfg)
			{
				return new CryptoKeyStorage(Owner, Cfg);
			}

			public override void Unregister()
			{
				CryptoKeyStorage.Unregister(this);
			}

			public override void Register()
			{
				CryptoKeyStorage.Register(this);
			}
		}
	}
}
