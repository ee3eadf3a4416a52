/*
 * Represents one PKCS#11 slot of a loaded module. TElPKCS11SlotInfo caches slot, token and
 * mechanism data read through PKCS11ProxyManager calls on FModule.HLib, and keeps a list of
 * TElPKCS11Consumer objects that it tells to close their sessions when it is destroyed. Refresh
 * reads slot info, optionally the mechanism list, then token info, and turns the returned code
 * into TokenPresent or into an error raised by PKCS11CheckError. TElPKCS11NSSParams holds settings
 * that GetParamsString turns into a UTF-8 parameter string, and that Load and Save read and write
 * as a seven-element ASN.1 structure.
 */
using System;
using System.Runtime.InteropServices;
using SBBaseClasses;
using SBStrUtils;
using SBUtils;
using SBLists;
using SBASN1Tree;
using SBPKCS11Common;
namespace SBPKCS11Base
{
	public partial class TElPKCS11SlotInfo : TSBDisposableBase
	{
		protected internal uint FSlotID;

		/// <summary>
		/// Holds TElPKCS11Consumer objects. Destroy drains this list by calling CloseAllSessions on
		/// its first entry.
		/// </summary>
		protected internal ArrayList FConsumers;

		protected internal SBPKCS11Base.TElPKCS11Module FModule;

		protected internal string FManufacturerID;

		protected internal string FSlotDescription;

		protected internal TPKCS11Version FHWVersion;

		protected internal TPKCS11Version FFWVersion;

		protected internal bool FTokenPresent;

		/// <summary>
		/// Counter rather than flag: LoggedIn reports true for any value above zero.
		/// </summary>
		protected internal int FLoggedIn;

		protected internal string FTokenLabel;

		protected internal string FTokenManID;

		protected internal string FTokenModel;

		protected internal string FTokenSerial;

		/// <summary>
		/// Raw token flag bits copied by SetTokenData; PinNeeded and LoginRequired test single bits
		/// of this value.
		/// </summary>
		protected internal uint FTokenFlags;

		protected internal uint FMaxSessionCount;

		protected internal uint FSessionCount;

		protected internal uint FMaxRwSessionCount;

		protected internal uint FRwSessionCount;

		protected internal uint FMaxPinLen;

		protected internal uint FMinPinLen;

		protected internal uint FTotalPublicMemory;

		protected internal uint FFreePublicMemory;

		protected internal uint FTotalPrivateMemory;

		protected internal uint FFreePrivateMemory;

		protected internal uint[] FSupportedPKCS11Mechanisms;

		protected internal TPKCS11MechanismInfo[] FSupportedPKCS11MechanismInfos;

		/// <summary>
		/// When true, Refresh discards and reloads the mechanism arrays on each call; the
		/// constructor leaves it false.
		/// </summary>
		protected internal bool FAutoRefreshSupportedAlgorithms;

		protected internal uint FHandle;

		protected internal bool FReadOnly;

		protected internal TPKCS11Version FTokenHWVersion;

		protected internal TPKCS11Version FTokenFWVersion;

		protected internal DateTime FUTCTime;

		protected internal byte @GetSlotHardwareVersionHi()
		{
			byte result = default(byte);
			// Hi/Lo getters return the Major/Minor bytes of the cached version structures, which
			// stay default until SetSlotData or SetTokenData runs.
			result = FHWVersion.Major;
			return result;
		}

		protected internal byte @GetSlotFirmwareVersionHi()
		{
			byte result = default(byte);
			result = FFWVersion.Major;
			return result;
		}

		protected internal byte @GetSlotHardwareVersionLo()
		{
			byte result = default(byte);
			result = FHWVersion.Minor;
			return result;
		}

		protected internal byte @GetSlotFirmwareVersionLo()
		{
			byte result = default(byte);
			result = FFWVersion.Minor;
			return result;
		}

		protected internal byte @GetTokenHardwareVersionHi()
		{
			byte result = default(byte);
			result = FTokenHWVersion.Major;
			return result;
		}

		protected internal byte @GetTokenFirmwareVersionHi()
		{
			byte result = default(byte);
			result = FTokenFWVersion.Major;
			return result;
		}

		protected internal byte @GetTokenHardwareVersionLo()
		{
			byte result = default(byte);
			result = FTokenHWVersion.Minor;
			return result;
		}

		protected internal byte @GetTokenFirmwareVersionLo()
		{
			byte result = default(byte);
			result = FTokenFWVersion.Minor;
			return result;
		}

		protected internal int @GetConsumerCount()
		{
			int result = default(int);
			result = FConsumers.Count;
			return result;
		}

		protected internal bool @GetLoggedIn()
		{
			bool result = default(bool);
			// A zero or negative counter both read as not logged in.
			result = FLoggedIn > 0;
			return result;
		}

		protected internal void @SetSlotData(uint SlotID, TPKCS11SlotInfo SlotInfo)
		{
			FSlotID = SlotID;
			// Slot text fields are fixed-width arrays, so each is converted with its own field
			// length (32 and 64 here).
			FManufacturerID = SBPKCS11Base.__Global.@GetPKCS11String(SlotInfo.manufacturerID, 32);
			FSlotDescription = SBPKCS11Base.__Global.@GetPKCS11String(SlotInfo.slotDescription, 64);
			FHWVersion = SlotInfo.hardwareVersion;
			FFWVersion = SlotInfo.firmwareVersion;
		}

		protected internal void @SetTokenData(TPKCS11TokenInfo TokenInfo)
		{
			// Token strings use field widths 32, 32, 16 and 16. The flags copied at the end drive
			// PinNeeded and LoginRequired.
			FTokenManID = SBPKCS11Base.__Global.@GetPKCS11String(TokenInfo.manufacturerID, 32);
			FTokenLabel = SBPKCS11Base.__Global.@GetPKCS11String(TokenInfo._label, 32);
			FTokenModel = SBPKCS11Base.__Global.@GetPKCS11String(TokenInfo.model, 16);
			FTokenSerial = SBPKCS11Base.__Global.@GetPKCS11String(TokenInfo.serialNumber, 16);
			FTokenHWVersion = TokenInfo.hardwareVersion;
			FTokenFWVersion = TokenInfo.firmwareVersion;
			FTokenFlags = TokenInfo.flags;
		}

		protected internal int @GetSupportedPKCS11MechanismCount()
		{
			int result = default(int);
			int c = default(int);
			{
				// A null array, as after construction before any refresh, counts as zero
				// mechanisms.
				uint[] Mechs = FSupportedPKCS11Mechanisms;
				if (Mechs != null)
				{
					c = Mechs.Length;
				}
				else
				{
					c = 0;
				}
			}
			result = c;
			return result;
		}

		protected internal SBPKCS11Base.TElPKCS11Consumer @GetConsumers(int Index)
		{
			SBPKCS11Base.TElPKCS11Consumer result = default(SBPKCS11Base.TElPKCS11Consumer);
			// The 'as' cast yields null for an entry that is not a TElPKCS11Consumer. An
			// out-of-range Index throws from ArrayList.
			result = FConsumers[Index] as TElPKCS11Consumer;
			return result;
		}

		protected internal uint @GetSupportedPKCS11Mechanism(int Index)
		{
			uint result = default(uint);
			// Throws if the mechanism array is still null or Index is outside 0..Count-1.
			result = FSupportedPKCS11Mechanisms[Index];
			return result;
		}

		public TElPKCS11SlotInfo()
		{
			fxg = false;
			// FSupportedPKCS11Mechanisms is left null here, while the info array starts empty, so
			// both count paths must allow for null.
			FConsumers = new ArrayList();
			FAutoRefreshSupportedAlgorithms = false;
			FSupportedPKCS11MechanismInfos = new TPKCS11MechanismInfo[0];
		}

		public override void Destroy()
		{
			// Always takes entry 0 and loops until the list count is zero, so the loop ends only
			// as consumers leave FConsumers during CloseAllSessions.
			while (FConsumers.Count > 0)
			{
				(FConsumers[0] as TElPKCS11Consumer).@CloseAllSessions(this);
			}
			object Tmp;
			{
				// Frees every cached mechanism info object before the consumer list itself is
				// freed and the base Destroy runs.
				TPKCS11MechanismInfo[] Infos = FSupportedPKCS11MechanismInfos;
				int Len = default(int);
				if (Infos != null)
				{
					Len = Infos.Length;
				}
				else
				{
					Len = 0;
				}
				TPKCS11MechanismInfo I = default(TPKCS11MechanismInfo);
				int i = default(int);
				int stop = Len - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						I = FSupportedPKCS11MechanismInfos[i];
						Tmp = I;
						SBUtils.__Global.@FreeAndNil(ref Tmp);
						I = (TPKCS11MechanismInfo)Tmp;
						i++;
					}
					while (!(i == stop));
				}
			}

			Tmp = FConsumers;
			SBUtils.__Global.@FreeAndNil(ref Tmp);
			FConsumers = (ArrayList)Tmp;
			base.@Destroy();
		}

		public void @AddConsumer(SBPKCS11Base.TElPKCS11Consumer Consumer)
		{
			// ArrayList.Add does not check for duplicates, so adding a consumer twice makes
			// Destroy visit it twice.
			FConsumers.@Add(Consumer);
		}

		public bool @PinNeeded()
		{
			bool result = default(bool);
			// True when bit 256 of the cached token flags is clear. It reflects the last
			// SetTokenData, not the device's current state.
			result = (256u & FTokenFlags) == 0u;
			return result;
		}

		public bool @LoginRequired()
		{
			bool result = default(bool);
			// True when bit 4 of the cached token flags is set.
			result = !((4u & FTokenFlags) == 0u);
			return result;
		}

		public void @Refresh()
		{
			TElPKCS11SlotInfo Self = this;
			// Both native structures are built with the module's platform alignment, pointer size,
			// long size and padding mode, and the finally block frees them.
			TPKCS11SlotInfo SlotInfo = new TPKCS11SlotInfo(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
			TPKCS11TokenInfo TokenInfo = new TPKCS11TokenInfo(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
			try
			{
				// With auto refresh on, the old mechanism infos are freed and both arrays are
				// emptied before any native call, so a failed slot query leaves them empty.
				if (FAutoRefreshSupportedAlgorithms)
				{
					TPKCS11MechanismInfo I = default(TPKCS11MechanismInfo);
					TPKCS11MechanismInfo[] Infos = FSupportedPKCS11MechanismInfos;
					int Len = default(int);
					if (Infos != null)
					{
						Len = Infos.Length;
					}
					else
					{
						Len = 0;
					}
					int i = default(int);
					int stop = Len - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							I = FSupportedPKCS11MechanismInfos[i];
							object Tmp = I;
							SBUtils.__Global.@FreeAndNil(ref Tmp);
							I = (TPKCS11MechanismInfo)Tmp;
							i++;
						}
						while (!(i == stop));
					}
					SBUtils.__Global.@SetLength(ref FSupportedPKCS11Mechanisms, 0);
					object TmpArr = FSupportedPKCS11MechanismInfos;
					SBUtils.__Global.@SetLength(ref TmpArr, 0);
					FSupportedPKCS11MechanismInfos = (TPKCS11MechanismInfo[])TmpArr;
				}
				IntPtr pSlotInfo = SlotInfo.@GetPointer();
				uint Code = default(uint);
				// The slot query runs first. The token query and the mechanism reload run only if
				// it returns 0, so Code below holds whichever call failed last.
				Code = SBPKCS11Base.__Global.PKCS11ProxyManager.C_GetSlotInfo(FModule.@HLib, FSlotID, pSlotInfo);
				SlotInfo.@Deserialize();
				if (Code == 0)
				{
					Self.@SetSlotData(FSlotID, SlotInfo);
					if (FAutoRefreshSupportedAlgorithms)
					{
						// The mechanism list is reloaded between the slot and token queries, and
						// only when the slot query succeeded.
						Self.@RefreshSupportedAlgorithms();
					}
					IntPtr pTokenInfo = TokenInfo.@GetPointer();
					Code = SBPKCS11Base.__Global.PKCS11ProxyManager.C_GetTokenInfo(FModule.@HLib, FSlotID, pTokenInfo);
					if (Code == 0)
					{
						// Token info is deserialized only on success, and SetTokenData below runs
						// only when Code is still 0.
						TokenInfo.@Deserialize();
					}
				}
				if (Code == 0)
				{
					FTokenPresent = true;
					Self.@SetTokenData(TokenInfo);
				}
				else if (Code == 0x03 || Code == 0x30 || Code == 0xE1)
				{
					FTokenPresent = false;
				}
				else if (Code == 0xE0 || Code == 0x32 || Code == 0x06 || Code == 0x05)
				{
					FTokenPresent = false;
				}
				else
				{
					// Any other nonzero code goes to PKCS11CheckError with the module handle and
					// the value 5.
					SBPKCS11Base.__Global.@PKCS11CheckError(FModule.@HLib, 5, Code);
				}
			}
			finally
			{
				object Tmp = SlotInfo;
				SBUtils.__Global.@FreeAndNil(ref Tmp);
				SlotInfo = (TPKCS11SlotInfo)Tmp;
				Tmp = TokenInfo;
				SBUtils.__Global.@FreeAndNil(ref Tmp);
				TokenInfo = (TPKCS11TokenInfo)Tmp;
			}
		}

		/// <summary>
		/// Updates the slot fields and TokenPresent only. Token strings and flags are not refreshed
		/// here, mechanisms are untouched, and the two structures are freed without a finally
		/// block.
		/// </summary>
		public void @RefreshSlot()
		{
			TElPKCS11SlotInfo Self = this;
			TPKCS11SlotInfo SlotInfo = new TPKCS11SlotInfo(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
			TPKCS11TokenInfo TokenInfo = new TPKCS11TokenInfo(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
			IntPtr pSlotInfo = SlotInfo.@GetPointer();
			uint Code = default(uint);
			IntPtr pTokenInfo = default(IntPtr);
			Code = SBPKCS11Base.__Global.PKCS11ProxyManager.C_GetSlotInfo(FModule.@HLib, FSlotID, pSlotInfo);
			SlotInfo.@Deserialize();
			if (Code == 0)
			{
				Self.@SetSlotData(FSlotID, SlotInfo);
				pTokenInfo = TokenInfo.@GetPointer();
				Code = SBPKCS11Base.__Global.PKCS11ProxyManager.C_GetTokenInfo(FModule.@HLib, FSlotID, pTokenInfo);
				// Deserializes the token buffer whatever the token query returned. The results are
				// not stored because SetTokenData is not called.
				TokenInfo.@Deserialize();
			}
			if (Code == 0)
			{
				FTokenPresent = true;
			}
			else if (Code == 0x03 || Code == 0x30 || Code == 0xE1)
			{
				FTokenPresent = false;
			}
			else if (Code == 0xE0 || Code == 0x32 || Code == 0x06 || Code == 0x05)
			{
				FTokenPresent = false;
			}
			else
			{
				SBPKCS11Base.__Global.@PKCS11CheckError(FModule.@HLib, 5, Code);
			}
			object Tmp = SlotInfo;
			SBUtils.__Global.@FreeAndNil(ref Tmp);
			SlotInfo = (TPKCS11SlotInfo)Tmp;
			Tmp = TokenInfo;
			SBUtils.__Global.@FreeAndNil(ref Tmp);
			TokenInfo = (TPKCS11TokenInfo)Tmp;
		}

		public void @RefreshSupportedAlgorithms()
		{
			uint Count = default(uint);
			uint[] Mechanisms = null;
			try
			{
				Count = 0;
				int I = default(int);
				uint Code = default(uint);
				try
				{
					// First call passes a null buffer only to learn the mechanism count in Count.
					Code = SBPKCS11Base.__Global.PKCS11ProxyManager.C_GetMechanismList(FModule.@HLib, FSlotID, IntPtr.Zero, ref Count);
				}
				catch (Exception)
				{
					// If the proxy call throws, it assumes success with room for 1024 mechanisms
					// and goes on to the second call.
					Code = 0;
					Count = 1024;
				}
				if (Code == 0 && Count != 0)
				{
					SBUtils.__Global.@SetLength(ref Mechanisms, (int)Count);
					TPKCS11MechanismInfo mechanisminfo = default(TPKCS11MechanismInfo);
					IntPtr pMechanismInfo = default(IntPtr);
					// The array is pinned so that the native call can write mechanism IDs into it.
					// The handle is freed in the finally block even if the call throws.
					var Handle = GCHandle.Alloc(Mechanisms, GCHandleType.Pinned);
					try
					{
						// The second call may lower Count to the number actually written, and the
						// cached arrays below are sized from that updated Count.
						Code = SBPKCS11Base.__Global.PKCS11ProxyManager.C_GetMechanismList(FModule.@HLib, FSlotID, Handle.AddrOfPinnedObject(), ref Count);
					}
					finally
					{
						Handle.Free();
					}

					if (Code == 0)
					{
						SBUtils.__Global.@SetLength(ref FSupportedPKCS11Mechanisms, (int)Count);
						object Tmp = FSupportedPKCS11MechanismInfos;
						SBUtils.__Global.@SetLength(ref Tmp, (int)Count);
						FSupportedPKCS11MechanismInfos = (TPKCS11MechanismInfo[])Tmp;
						int i = (int)(Count - 1);
						I = 0;
						if (I <= i)
						{
							i++;
							do
							{
								mechanisminfo = new TPKCS11MechanismInfo(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
								pMechanismInfo = mechanisminfo.@GetPointer();
								FSupportedPKCS11Mechanisms[I] = Mechanisms[I];
								Handle = GCHandle.Alloc(Mechanisms[I], GCHandleType.Pinned);
								try
								{
									Code = SBPKCS11Base.__Global.PKCS11ProxyManager.C_GetMechanismInfo(FModule.@HLib, FSlotID, Mechanisms[I], pMechanismInfo);
								}
								finally
								{
									Handle.Free();
								}

								// Each successful mechanism info is kept as its own structure, and
								// the slot frees it in Destroy or on the next auto refresh.
								if (Code == 0)
								{
									mechanisminfo.@Deserialize();
									FSupportedPKCS11MechanismInfos[I] = mechanisminfo;
								}
								else
								{
									// A failed info query still leaves an entry at index I: a
									// fresh structure with zero key sizes and flags, so the two
									// arrays stay aligned.
									Tmp = mechanisminfo;
									SBUtils.__Global.@FreeAndNil(ref Tmp);
									mechanisminfo = (TPKCS11MechanismInfo)Tmp;
									FSupportedPKCS11MechanismInfos[I] = new TPKCS11MechanismInfo(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
									FSupportedPKCS11MechanismInfos[I].ulMinKeySize = 0;
									FSupportedPKCS11MechanismInfos[I].ulMaxKeySize = 0;
									FSupportedPKCS11MechanismInfos[I].flags = 0;
								}
								I++;
							}
							while (!(I == i));
						}
					}
				}
			}
			finally
			{
				Mechanisms = null;
			}
		}

		public void @RemoveConsumer(SBPKCS11Base.TElPKCS11Consumer Consumer)
		{
			// Removes only the first matching entry and does nothing if Consumer is absent.
			FConsumers.@Remove(Consumer);
		}

		public int ConsumerCount
		{
			get
			{
				TElPKCS11SlotInfo Self = this;
				return Self.@GetConsumerCount();
			}
		}

		public bool LoggedIn
		{
			get
			{
				TElPKCS11SlotInfo Self = this;
				return Self.@GetLoggedIn();
			}
		}

		public bool ReadOnly
		{
			get
			{
				return FReadOnly;
			}
		}

		public string SlotManufacturerID
		{
			get
			{
				return FManufacturerID;
			}
		}

		public string SlotDescription
		{
			get
			{
				return FSlotDescription;
			}
		}

		public byte SlotHardwareVersionHi
		{
			get
			{
				TElPKCS11SlotInfo Self = this;
				return Self.@GetSlotHardwareVersionHi();
			}
		}

		public byte SlotFirmwareVersionHi
		{
			get
			{
				TElPKCS11SlotInfo Self = this;
				return Self.@GetSlotFirmwareVersionHi();
			}
		}

		public byte SlotHardwareVersionLo
		{
			get
			{
				TElPKCS11SlotInfo Self = this;
				return Self.@GetSlotHardwareVersionLo();
			}
		}

		public byte SlotFirmwareVersionLo
		{
			get
			{
				TElPKCS11SlotInfo Self = this;
				return Self.@GetSlotFirmwareVersionLo();
			}
		}

		public bool TokenPresent
		{
			get
			{
				return FTokenPresent;
			}
		}

		public byte TokenHardwareVersionHi
		{
			get
			{
				TElPKCS11SlotInfo Self = this;
				return Self.@GetTokenHardwareVersionHi();
			}
		}

		public byte TokenFirmwareVersionHi
		{
			get
			{
				TElPKCS11SlotInfo Self = this;
				return Self.@GetTokenFirmwareVersionHi();
			}
		}

		public byte TokenHardwareVersionLo
		{
			get
			{
				TElPKCS11SlotInfo Self = this;
				return Self.@GetTokenHardwareVersionLo();
			}
		}

		public byte TokenFirmwareVersionLo
		{
			get
			{
				TElPKCS11SlotInfo Self = this;
				return Self.@GetTokenFirmwareVersionLo();
			}
		}

		public string TokenManufacturerID
		{
			get
			{
				return FTokenManID;
			}
		}

		public string TokenLabel
		{
			get
			{
				return FTokenLabel;
			}
		}

		public string TokenModel
		{
			get
			{
				return FTokenModel;
			}
		}

		public string TokenSerial
		{
			get
			{
				return FTokenSerial;
			}
		}

		public uint TokenFlags
		{
			get
			{
				return FTokenFlags;
			}
		}

		public TElPKCS11Module Module
		{
			get
			{
				return FModule;
			}
		}

		/// <summary>
		/// Exposes consumers by index as the Consumers indexer; see GetConsumers for the null and
		/// range behaviour.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Consumers")]
		public TElPKCS11Consumer this[int Index]
		{
			get
			{
				TElPKCS11SlotInfo Self = this;
				return Self.@GetConsumers(Index);
			}
		}

		public uint get_SupportedPKCS11Mechanisms(int Index)
		{
			TElPKCS11SlotInfo Self = this;
			return Self.@GetSupportedPKCS11Mechanism(Index);
		}

		public uint SlotID
		{
			get
			{
				return FSlotID;
			}
		}

		public int SupportedPKCS11MechanismCount
		{
			get
			{
				TElPKCS11SlotInfo Self = this;
				return Self.@GetSupportedPKCS11MechanismCount();
			}
		}
	}

	/// <summary>
	/// Base for objects that share a slot. The slot calls CloseAllSessions on each consumer during
	/// its own Destroy.
	/// </summary>
	public abstract class TElPKCS11Consumer
	{
		protected internal abstract void @CloseAllSessions(SBPKCS11Base.TElPKCS11SlotInfo Slot);

		protected internal abstract uint @HandleNotification(uint hSession, uint aEvent);

		protected internal abstract void @RescanContents(SBPKCS11Base.TElPKCS11SessionInfo Session);

		protected internal abstract void @UpdateContents(SBPKCS11Base.TElPKCS11SessionInfo Session);

		protected internal abstract byte[] @GetUniqueID();

		public TElPKCS11Consumer()
		{
		}

		public byte[] UniqueID
		{
			get
			{
				// Calls GetUniqueID on every read, so each access may return a new array.
				return @GetUniqueID();
			}
		}
	}

	public class TElPKCS11NSSParams : TSBDisposableBase
	{
		protected internal string FConfigDir;

		protected internal string FCertPrefix;

		protected internal string FKeyPrefix;

		protected internal string FSecMod;

		protected internal string FFlags;

		protected internal bool FUseNSSMode;

		protected internal string FRawParamsStr;

		protected internal byte[] @GetParamsString()
		{
			byte[] result = default(byte[]);
			// A non-empty raw string takes precedence over all the separate fields.
			string Raw = FRawParamsStr;
			int Len = default(int);
			if (Raw != null)
			{
				Len = Raw.Length;
			}
			else
			{
				Len = 0;
			}
			if (Len > 0)
			{
				// The raw string is encoded as given, with no terminator added, unlike the
				// composed form below.
				result = SBStrUtils.__Global.StrToUTF8(FRawParamsStr);
			}
			else
			{
				// With default values this yields configDir='' certPrefix='' keyPrefix=''
				// secmod='secmod.db' flags= followed by a NUL character before UTF-8 encoding.
				// Values are inserted unescaped.
				result = SBStrUtils.__Global.StrToUTF8("configDir='" + FConfigDir + "' certPrefix='" + FCertPrefix + "' keyPrefix='" + FKeyPrefix + "' secmod='" + FSecMod + "' flags=" + FFlags + "\0");
			}
			return result;
		}

		public TElPKCS11NSSParams()
		{
			FConfigDir = "";
			FCertPrefix = "";
			FKeyPrefix = "";
			FSecMod = "secmod.db";
			FFlags = "";
			FUseNSSMode = false;
			FRawParamsStr = "";
		}

		public override void Destroy()
		{
			FConfigDir = "";
			FCertPrefix = "";
			FKeyPrefix = "";
			FSecMod = "";
			FFlags = "";
			FRawParamsStr = "";
			base.@Destroy();
		}

		/// <summary>
		/// Returns true only if Data holds one top-level constructed element of tag 48 whose first
		/// seven children have the expected types. Children after the seventh are ignored.
		/// </summary>
		public bool Load(byte[] Data)
		{
			bool result = default(bool);
			TElASN1ConstrainedTag Tag = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag Seq = default(TElASN1ConstrainedTag);
			int i = default(int);
			result = false;
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Tag.@LoadFromBuffer(Data))
				{
					bool IsSequence = default(bool);
					if (Tag.Count == 1)
					{
						// More than one top-level element, or none, makes Load return false.
						IsSequence = Tag.GetField(0).@CheckType(48, true);
					}
					else
					{
						IsSequence = false;
					}
					if (IsSequence)
					{
						Seq = (TElASN1ConstrainedTag)Tag.@GetField(0);
						if (Seq.Count < 7)
						{
							return result;
						}
						int stop = 4;
						i = 0;
						if (i <= stop)
						{
							stop++;
							do
							{
								// The first five children must be primitive tag-4 elements before
								// any string field is assigned.
								if (!Seq.@GetField(i).@CheckType(4, false))
								{
									return result;
								}
								i++;
							}
							while (!(i == stop));
						}
						FConfigDir = SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)Seq.@GetField(0)).Content);
						FCertPrefix = SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)Seq.@GetField(1)).Content);
						FKeyPrefix = SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)Seq.@GetField(2)).Content);
						FSecMod = SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)Seq.@GetField(3)).Content);
						FFlags = SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)Seq.@GetField(4)).Content);
						// By this point the five string fields have already been overwritten, so a
						// failure here or at the seventh child returns false with those changes
						// kept.
						if (!Seq.@GetField(5).@CheckType(1, false))
						{
							return result;
						}
						FUseNSSMode = SBASN1Tree.__Global.ASN1ReadBoolean((TElASN1SimpleTag)Seq.@GetField(5));
						if (!Seq.@GetField(6).@CheckType(4, false))
						{
							return result;
						}
						FRawParamsStr = SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)Seq.@GetField(6)).Content);
						result = true;
					}
				}
			}
			finally
			{
				object Tmp = Tag;
				SBUtils.__Global.@FreeAndNil(ref Tmp);
				Tag = (TElASN1ConstrainedTag)Tmp;
			}
			return result;
		}

		public byte[] @Save()
		{
			byte[] result = default(byte[]);
			// Writes the seven elements in the order Load expects: five strings, the boolean, then
			// the raw parameter string.
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			TElASN1SimpleTag Seq = default(TElASN1SimpleTag);
			int Len = default(int);
			try
			{
				Tag.TagId = 48;
				Seq = (TElASN1SimpleTag)Tag.GetField(Tag.@AddField(false));
				Seq.TagId = 4;
				Seq.Content = SBStrUtils.__Global.StrToUTF8(FConfigDir);
				Seq = (TElASN1SimpleTag)Tag.GetField(Tag.@AddField(false));
				Seq.TagId = 4;
				Seq.Content = SBStrUtils.__Global.StrToUTF8(FCertPrefix);
				Seq = (TElASN1SimpleTag)Tag.GetField(Tag.@AddField(false));
				Seq.TagId = 4;
				Seq.Content = SBStrUtils.__Global.StrToUTF8(FKeyPrefix);
				Seq = (TElASN1SimpleTag)Tag.GetField(Tag.@AddField(false));
				Seq.TagId = 4;
				Seq.Content = SBStrUtils.__Global.StrToUTF8(FSecMod);
				Seq = (TElASN1SimpleTag)Tag.GetField(Tag.@AddField(false));
				Seq.TagId = 4;
				Seq.Content = SBStrUtils.__Global.StrToUTF8(FFlags);
				Seq = (TElASN1SimpleTag)Tag.GetField(Tag.@AddField(false));
				Seq.TagId = 1;
				SBASN1Tree.__Global.ASN1WriteBoolean(Seq, FUseNSSMode);
				Seq = (TElASN1SimpleTag)Tag.GetField(Tag.@AddField(false));
				Seq.TagId = 4;
				Seq.Content = SBStrUtils.__Global.StrToUTF8(FRawParamsStr);
				Len = 0;
				// The first SaveToBuffer call with Len 0 only reports the needed size. The buffer
				// is then sized, written by the second call and trimmed to the final Len.
				Tag.@SaveToBuffer(ref result, 0, ref Len);
				SBUtils.__Global.@SetLength(ref result, Len);
				Tag.@SaveToBuffer(ref result, 0, ref Len);
				SBUtils.__Global.@SetLength(ref result, Len);
			}
			finally
			{
				object Tmp = Tag;
				SBUtils.__Global.@FreeAndNil(ref Tmp);
				Tag = (TElASN1ConstrainedTag)Tmp;
			}
			return result;
		}

		public string ConfigDir
		{
			get
			{
				return FConfigDir;
			}
			set
			{
				FConfigDir = value;
			}
		}

		public string CertPrefix
		{
			get
			{
				return FCertPrefix;
			}
			set
			{
				FCertPrefix = value;
			}
		}

		public string KeyPrefix
		{
			get
			{
				return FKeyPrefix;
			}
			set
			{
				FKeyPrefix = value;
			}
		}

		public string SecMod
		{
			get
			{
				return FSecMod;
			}
			set
			{
				FSecMod = value;
			}
		}

		public string Flags
		{
			get
			{
				return FFlags;
			}
			set
			{
				FFlags = value;
			}
		}

		public bool UseNSSMode
		{
			get
			{
				return FUseNSSMode;
			}
			set
			{
				FUseNSSMode = value;
			}
		}

		public string RawParamsStr
		{
			get
			{
				return FRawParamsStr;
			}
			set
			{
				FRawParamsStr = value;
			}
		}
	}
}
