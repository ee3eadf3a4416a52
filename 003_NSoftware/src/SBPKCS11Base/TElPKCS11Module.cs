/*
 * Wraps a loaded PKCS#11 provider library, held as the FHLib handle, and tracks one slot object
 * per reported slot plus the sessions opened through it. InitModule reinitializes the library
 * through the proxy manager and reads the provider description with C_GetInfo. It then fills or
 * updates the slot list by calling C_GetSlotList twice, once to count and once to fill;
 * FinalModule undoes the initialization. OpenSessionEx checks the slot index and on-demand rules,
 * then either opens a native session or builds a deferred one, and CloseSession closes and frees
 * it. Native structures are laid out from the configured alignment, pointer, long and padding
 * settings.
 */
using System;
using System.Security.Cryptography;
using SBPKCS11Base;
using SBPKCS11Common;
using SBPKCS11Lib;
using SBLists;
using SBUtils;
using SBStrUtils;
using SBTypes;
using SBRandom;
using SBConstants;
using SBBaseClasses;

namespace SBPKCS11Base
{
	public partial class TElPKCS11Module : TSBDisposableBase
	{
		/// <summary>
		/// Native library handle passed as the first argument of every proxy manager call in this
		/// class; exposed read-only as HLib.
		/// </summary>
		internal  long FHLib;
		internal  int UseCount;
		internal  String Name;
		/// <summary>
		/// Set only after Reinitialize succeeds and cleared by FinalModule, so C_Finalize is issued
		/// at most once per successful initialization.
		/// </summary>
		internal  bool FInit;
		internal  ArrayList FSessionList;
		internal  ArrayList FSlotList;
		/// <summary>
		/// Sixteen random bytes generated in the constructor.
		/// </summary>
		internal  byte[] FUniqueID;
		internal  bool FAutoRefreshSlotInfo;
		/// <summary>
		/// When set, InitModule assigns slot IDs but skips the per-slot Refresh call.
		/// </summary>
		internal  bool FNoImplicitSlotInfoUpdates;
		/// <summary>
		/// In on-demand mode OpenSessionEx allows one read-only session and makes no C_OpenSession
		/// call, setting the session handle to 1 itself.
		/// </summary>
		internal  bool FOnDemandMode;
		internal  bool FUseGetFunctionList;
		internal  TSBPKCS11ProcAccess FProcAccess;
		/// <summary>
		/// Normal (unpinned) handle to this module, allocated in the constructor and freed in
		/// Destroy; its IntPtr form is the application context handed to C_OpenSession along with
		/// the notification callback.
		/// </summary>
		internal  System.Runtime.InteropServices.GCHandle gchSelf;
		internal  bool FAutoDetectStructAlignment;
		/// <summary>
		/// Pointer size defaults to IntPtr.Size of the running process, long size to 4 and
		/// alignment to 1; all are passed to the native structure wrappers.
		/// </summary>
		internal  int FPlatformPointerSize;
		internal  int FPlatformLongIntSize;
		internal  int FPlatformAlignment;
		internal  bool FAnsiCPaddingMode;
	protected 
		internal  String FProviderDescription;
	protected 
		internal  void ReleaseSlots()
		{
			// Always takes index 0, disposing before removal, so the loop ends exactly when the
			// list is empty.
			while (FSlotList.Count > 0)
			{
				(FSlotList[0] as TElPKCS11SlotInfo).Dispose();
				FSlotList.RemoveAt(0);
			}
		}

	protected 
		internal  void InitModule()
		{
			int i;
			TPKCS11Info PKCS11Info = default(TPKCS11Info);
			UInt32 SlotsNum = default(UInt32);
			UInt32[] SlotsList = default(UInt32[]);
			try
			{
				// On a nonzero result FinalModule runs while FInit is still false, so it makes no
				// C_Finalize call, and the error is raised before any slot query.
				int InitResult = (int)__Global.PKCS11ProxyManager.Reinitialize(this.FHLib);
				
				if (InitResult != 0)
				{
					this.FinalModule();
					throw new EElPKCS11ModuleError(InitResult, "PKCS#11 provider DLL function returned fatal error");
				}
				FInit = true;
				// The info structure uses the module's layout properties, so these must be set
				// before InitModule runs.
				PKCS11Info = new TPKCS11Info(this.PlatformAlignment, this.PlatformPointerSize,
					this.PlatformLongIntSize, this.AnsiCPaddingMode);
				try
				{
					var ptr = PKCS11Info.GetPointer();
					
					__Global.PKCS11ProxyManager.C_GetInfo(this.HLib, ptr);
					PKCS11Info.Deserialize();
					// The library description is read as a fixed 32-byte field.
					FProviderDescription = __Global.GetPKCS11String(PKCS11Info.libraryDescription, 32);
				}
				finally 
				{
					// The object-typed temporary lets FreeAndNil clear the typed local even when
					// C_GetInfo fails.
					Object Temp = PKCS11Info;
					SBUtils.__Global.FreeAndNil(ref Temp);
					PKCS11Info = (TPKCS11Info)Temp;
				}
				SlotsNum = (UInt32)(0);
				SlotsList = null;
				// This first call passes a null buffer so the provider only writes the slot count
				// into SlotsNum; the second call fills an array of that size.
				__Global.PKCS11CheckError(this.HLib, 4, __Global.PKCS11ProxyManager.C_GetSlotList(
					this.HLib, 0, System.IntPtr.Zero, ref SlotsNum));
				if ((uint)(SlotsNum) > 0) // there are slots
				{
					SBUtils.__Global.SetLength(ref SlotsList, (int)(SlotsNum));
					System.Runtime.InteropServices.GCHandle gch1;
					// Pinning keeps the array's address fixed during the native call; the handle
					// is freed even if the call raises.
					gch1 = System.Runtime.InteropServices.GCHandle.Alloc(SlotsList, System.Runtime.InteropServices.GCHandleType.Pinned);
					try
					{
						__Global.PKCS11CheckError(this.HLib, 4, __Global.PKCS11ProxyManager.C_GetSlotList(this.HLib, 0, 
							System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(SlotsList, 0),
							ref SlotsNum));
						
					}
					finally 
					{
						gch1.Free();
					}
					
					// A repeated InitModule reuses cached slot objects by index, which needs an
					// unchanged count; e.g. 3 cached and 4 reported raises, while an empty cache
					// marks a first call that creates the slots.
					if ((FSlotList.Count != 0) && (FSlotList.Count != (int)(SlotsNum)))
					{
						throw new EElPKCS11Error("Number of available slots changed");
					}
					TElPKCS11SlotInfo SlotInfo = default(TElPKCS11SlotInfo);
					bool FirstCall = FSlotList.Count == 0;
					// LastIndex and Limit give an inclusive loop over 0..SlotsNum-1; with SlotsNum
					// 3 it runs i = 0, 1, 2.
					int LastIndex = (int)(((uint)(SlotsNum)) - 1);
					
					i = 0;
					if (i <= LastIndex)
					{
						int Limit = LastIndex + 1;
						do
						{
							if (FirstCall)
							{
								SlotInfo = new TElPKCS11SlotInfo();
								FSlotList.Add(SlotInfo);
								SlotInfo.FModule = this;
							}
							else
							{
								SlotInfo = (FSlotList[i] as TElPKCS11SlotInfo);
							}
							// New and reused slot objects both take their ID from the freshly read
							// array.
							SlotInfo.FSlotID = (uint)SlotsList[i];
							SlotInfo.FAutoRefreshSupportedAlgorithms = true;
							
							if (!FNoImplicitSlotInfoUpdates)
							{
								SlotInfo.Refresh();
							}
							i++;
						}
						while (i != Limit);
					}
				}
			}
			finally 
			{
				SlotsList = null;
			}
		}

	protected 
		internal  void FinalModule()
		{
			
			if (FInit)
			{
				__Global.PKCS11ProxyManager.C_Finalize(this.HLib, 0);
				FInit = false;
			}
		}

	protected 
		internal  void AllocateHandle()
		{
			gchSelf = System.Runtime.InteropServices.GCHandle.Alloc(this);
		}

	protected 
		internal  TElPKCS11SessionInfo GetSession(int Index)
		{
			TElPKCS11SessionInfo Result = default(TElPKCS11SessionInfo);
			// No range check here; an out-of-range index makes ArrayList throw.
			Result = (TElPKCS11SessionInfo)(FSessionList[Index] as TElPKCS11SessionInfo);
			return Result;
		}

	protected 
		internal  int GetSessionCount()
		{
			int Result = default(int);
			Result = FSessionList.Count;
			return Result;
		}

	protected 
		internal  TElPKCS11SlotInfo GetSlot(int Index)
		{
			TElPKCS11SlotInfo Result = default(TElPKCS11SlotInfo);
			Result = (TElPKCS11SlotInfo)(FSlotList[Index] as TElPKCS11SlotInfo);
			return Result;
		}

	protected 
		internal  int GetSlotCount()
		{
			int Result = default(int);
			Result = FSlotList.Count;
			return Result;
		}

	public 
		 TElPKCS11Module() : base()
		{
			FSlotList = new ArrayList();
			FSessionList = new ArrayList();
			FAutoDetectStructAlignment = false;
			FPlatformAlignment = 1;
			FPlatformPointerSize = System.IntPtr.Size;
			FPlatformLongIntSize = 4;
			FAnsiCPaddingMode = false;
			// The buffer is sized to 16 first, and its current length is passed so the generator
			// overwrites all of it.
			SBUtils.__Global.SetLength(ref FUniqueID, 16);
			{
				ref byte[] UniqueIDRef = ref FUniqueID; byte[] UniqueIDValue = FUniqueID; SBRandom.__Global.SBRndGenerate(ref UniqueIDRef, UniqueIDValue != null ? UniqueIDValue.Length : 0);
			}
			fxg = false;
			this.AllocateHandle();
			FAutoRefreshSlotInfo = true;
			FNoImplicitSlotInfoUpdates = false;
			FUseGetFunctionList = true;
			FProcAccess = TSBPKCS11ProcAccess.ppaAuto;
		}

	public override void Destroy()
		{
			// Slots are disposed before their list is freed; the self handle is freed only if
			// allocated.
			this.ReleaseSlots();
			Object Temp = FSlotList;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSlotList = (ArrayList)(Temp);
			Temp = FSessionList;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSessionList = (ArrayList)(Temp);
			SBUtils.__Global.ReleaseArray(ref FUniqueID);
			if (gchSelf.IsAllocated)
			{
				gchSelf.Free();
			}
			base.Destroy();
		}

	public bool CloseSession(TElPKCS11SessionInfo SessionInfo)
		{
			bool Result = default(bool);
			// Whatever Close returns, the session is then removed from the list and freed; the
			// caller's reference is not cleared.
			Result = SessionInfo.Close();
			FSessionList.Remove(SessionInfo);
			Object Temp = SessionInfo;
			SBUtils.__Global.FreeAndNil(ref Temp);
			SessionInfo = (TElPKCS11SessionInfo)(Temp);
			return Result;
		}

	public TElPKCS11SessionInfo OpenSession(int SlotIndex, bool ReadOnly, TElPKCS11Consumer Consumer)
		{
			TElPKCS11SessionInfo Result = default(TElPKCS11SessionInfo);
			Result = OpenSessionEx(SlotIndex, ReadOnly, Consumer, true);
			return Result;
		}

	public 
		 TElPKCS11SessionInfo OpenSessionEx(int SlotIndex, bool ReadOnly, TElPKCS11Consumer Consumer, bool RequestNotifications)
		{
			TElPKCS11SessionInfo Result = default(TElPKCS11SessionInfo);
			TPKCS11SessionInfo SessInfo = default(TPKCS11SessionInfo);
			TElPKCS11SessionInfo SessionInfo = default(TElPKCS11SessionInfo);
			UInt32 Flags = 0;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(1)))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			// Valid indexes run from 0 to SlotCount-1, so with an empty slot list every index is
			// rejected.
			if ((SlotIndex < 0) || (SlotIndex > (FSlotList.Count - 1)))
			{
				throw new EElPKCS11Error(88104, "Index out of bounds");
			}
			// Both on-demand limits are checked before anything is allocated.
			if ((FOnDemandMode) && ((FSessionList.Count > 0)))
			{
				throw new EElPKCS11Error(88104, "Only one session is allowed in on-demand mode");
			}
			if ((FOnDemandMode) && ((!ReadOnly)))
			{
				throw new EElPKCS11Error(88104, "Read-only sessions are only allowed in on-demand mode");
			}
			{
				var SlotInfo2 = FSlotList[SlotIndex] as TElPKCS11SlotInfo;
				// Flags always include 4, and 2 is added for writable sessions; on-demand sessions
				// store these in FOpenFlags instead of passing them to C_OpenSession.
				Flags = 4;
				if (!ReadOnly)
				{
					Flags |= 2;
				}
				
				SessionInfo = new TElPKCS11SessionInfo();
				try
				{
					// Adding before any native call means the catch below can remove the session
					// again on any failure.
					FSessionList.Add(SessionInfo);
					SessionInfo.FSlot = SlotInfo2;
					SessionInfo.UpdateTokenInfo();
					// The slot's read-only flag follows the most recent open request.
					SlotInfo2.FReadOnly = ReadOnly;
					SessionInfo.FOnDemandMode = FOnDemandMode;
					if (!FOnDemandMode)
					{
						try
						{
							// With notifications, the module's GCHandle pointer and the shared
							// callback are passed; otherwise both are zero.
							if (RequestNotifications)
							{
								__Global.PKCS11CheckError(this.HLib,
									12,
									__Global.PKCS11ProxyManager.C_OpenSession
									(this.HLib,
									SlotInfo2.FSlotID, Flags,
									System.Runtime.InteropServices.GCHandle.ToIntPtr(gchSelf), __Global.PKCS11NotifyCallbackEvent,
									ref SessionInfo.FHandle));

							}
							else
							{
								__Global.PKCS11CheckError(this.HLib,
										12,
										__Global.PKCS11ProxyManager.C_OpenSession
										(this.HLib,
										SlotInfo2.FSlotID, Flags,
										System.IntPtr.Zero, System.IntPtr.Zero,
										ref SessionInfo.FHandle));
							}
						}
						catch (ESecureBlackboxError E)
						{
							// Error 226 from the open marks the slot read-only before the error is
							// rethrown.
							if (E.ErrorCode == 226)
							{
								SlotInfo2.FReadOnly = true;
							}
							throw;
						}
						// The deserialized session info is freed without being read here, so the
						// effect of this step is that a C_GetSessionInfo failure aborts the open.
						SessInfo = new TPKCS11SessionInfo(this.PlatformAlignment, this.PlatformPointerSize,
							this.PlatformLongIntSize, this.AnsiCPaddingMode);
						try
						{
							var ptr = SessInfo.GetPointer();

							__Global.PKCS11CheckError(this.HLib, 15,
								__Global.PKCS11ProxyManager.C_GetSessionInfo(this.HLib,
								SessionInfo.Handle, ptr));
							
							SessInfo.Deserialize();
							
						}
						finally
						{
							Object Temp = SessInfo;
							SBUtils.__Global.FreeAndNil(ref Temp);
							SessInfo = (TPKCS11SessionInfo)(Temp);
						}
					}
					else
					{
						SessionInfo.FOpenFlags = Flags;
						SessionInfo.FHandle = 1;
						SessionInfo.FRequestNotifications = RequestNotifications;
					}
					SessionInfo.FConsumer = Consumer;
				}
				catch (System.Exception)
				{
					// Removal undoes the earlier Add, leaving the session list as it was before
					// the failed open.
					FSessionList.Remove(SessionInfo);
					throw;
				}
				// FModule is set only once the open has fully succeeded.
				SessionInfo.FModule = this;
				Result = SessionInfo;
			}
			return Result;
		}

	public 
		 TElPKCS11SessionInfo GetSessionByHandle(uint Handle)
		{
			TElPKCS11SessionInfo Result = default(TElPKCS11SessionInfo);
			int i;
			Result = null;
			// Linear search; returns null when no session has the handle and the first match when
			// several do.
			int LastIndex = this.SessionCount - 1;
			i = 0;
			if (i <= LastIndex)
			{
				int Limit = LastIndex + 1;
				do
				{
					if (this[i].Handle == Handle)
					{
						Result = this[i];
						break;
					}
					i++;
				}
				while (i != Limit);
			}
			return Result;
		}

	public 
		 void InitToken(int SlotIndex, string Pin, string TokenLabel)
		{
			TElPKCS11SlotInfo SlotInfo = default(TElPKCS11SlotInfo);
			byte[] Pin1 = null;
			byte[] TokenLabel1 = null;
			if ((SlotIndex < 0) || (SlotIndex > (FSlotList.Count - 1)))
			{
				throw new EElPKCS11Error(88104, "Index out of bounds");
			}
			SlotInfo = (TElPKCS11SlotInfo)(FSlotList[SlotIndex] as TElPKCS11SlotInfo);
			Pin1 = SBStrUtils.__Global.StrToUTF8(Pin);
			TokenLabel1 = SBStrUtils.__Global.StrToUTF8(TokenLabel);
			// The label is padded or cut to exactly 32 bytes; e.g. a 5-byte UTF-8 label gets 27
			// bytes appended and a 40-byte one is truncated to 32.
			if ((TokenLabel1 != null ? TokenLabel1.Length : 0) < 32)
			{
				TokenLabel1 = SBUtils.__Global.SuffixByteArray((byte[])(TokenLabel1), 32 - (TokenLabel1 != null ? TokenLabel1.Length : 0), 32);
			}
			if ((TokenLabel1 != null ? TokenLabel1.Length : 0) > 32)
			{
				SBUtils.__Global.SetLength(ref TokenLabel1, 32);
			}
			// Both buffers are pinned for C_InitToken; the PIN length is passed explicitly while
			// the label length is fixed at 32.
			System.Runtime.InteropServices.GCHandle gch1 = System.Runtime.InteropServices.GCHandle.Alloc(Pin1, System.Runtime.InteropServices.GCHandleType.Pinned);
			try
			{
				System.Runtime.InteropServices.GCHandle gch2 = System.Runtime.InteropServices.GCHandle.Alloc(TokenLabel1, System.Runtime.InteropServices.GCHandleType.Pinned);
				try
				{
					var ptrPin = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(Pin1, 0);
					var ptrTokenLabel = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(TokenLabel1, 0);
					__Global.PKCS11CheckError(this.HLib, 9, __Global.PKCS11ProxyManager.C_InitToken(this.HLib,
						SlotInfo.FSlotID, ptrPin, (uint)(Pin1 != null ? Pin1.Length : 0), ptrTokenLabel));
				}
				finally
				{
					gch2.Free();
				}
			}
			finally 
			{
				gch1.Free();
			}
		}

	public 
		 string ProviderDescription
		{
			get
			{
				return FProviderDescription;
			}
			set
			{
				FProviderDescription = value;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Session")]
		 public TElPKCS11SessionInfo this[int Index]
		{
			get
			{
				return GetSession(Index);
			}
		}

		 public int SessionCount
		{
			get
			{
				return GetSessionCount();
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TElPKCS11SlotInfo get_Slot(int Index)
		{
			return GetSlot(Index);
		}

		 public int SlotCount
		{
			get
			{
				return GetSlotCount();
			}
		}

		 public byte[] UniqueID
		{
			get
			{
				return FUniqueID;
			}
		}

		 public long HLib
		{
			get
			{
				return FHLib;
			}
		}

	public 
		 bool UseGetFunctionList
		{
			get
			{
				return FUseGetFunctionList;
			}
			set
			{
				FUseGetFunctionList = value;
			}
		}

	public 
		 TSBPKCS11ProcAccess ProcAccess
		{
			get
			{
				return FProcAccess;
			}
			set
			{
				FProcAccess = value;
			}
		}

	public 
		 bool AutoDetectStructAlignment
		{
			get
			{
				return FAutoDetectStructAlignment;
			}
			set
			{
				FAutoDetectStructAlignment = value;
			}
		}

	/// <summary>
	/// Read by InitModule and OpenSessionEx when native info structures are built, so a change
	/// applies only to later calls.
	/// </summary>
	public 
		 int PlatformPointerSize
		{
			get
			{
				return FPlatformPointerSize;
			}
			set
			{
				FPlatformPointerSize = value;
			}
		}

	public 
		 int PlatformLongIntSize
		{
			get
			{
				return FPlatformLongIntSize;
			}
			set
			{
				FPlatformLongIntSize = value;
			}
		}

	public 
		 int PlatformAlignment
		{
			get
			{
				return FPlatformAlignment;
			}
			set
			{
				FPlatformAlignment = value;
			}
		}

	public 
		 bool AnsiCPaddingMode
		{
			get
			{
				return FAnsiCPaddingMode;
			}
			set
			{
				FAnsiCPaddingMode = value;
			}
		}
	}
}
