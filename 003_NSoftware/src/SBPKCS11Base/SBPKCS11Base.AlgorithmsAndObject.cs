/*
 * Keeps a table that maps library algorithm codes and modes to PKCS #11 mechanism numbers with
 * capability flags, and wraps a single object handle on a PKCS #11 token.
 * TElPKCS11AlgorithmConverter fills the table in its constructor under a reader/writer lock. Its
 * Find methods scan the rows in order and return the first fitting index or every fitting row.
 * TElPKCS11Object is bound at construction to a module, session, slot and handle. It reads
 * attributes live through TElPKCS11Utils, or from fields that ReadProperties fills once. Clone
 * copies the token object with C_CopyObject and wraps the new handle through the class's
 * MetaClass.
 */
using System;

using SBConstants;
using SBTypes;
using SBUtils;
using SBStrUtils;
using SBBaseClasses;
using SBASN1;
using SBASN1Tree;
using SBCryptoProv;
using SBPKCS11;
using SBPKCS11Common;
using SBPKCS11Defs;
using SBPKCS11T;
using SBSharedResource;
using SBPKCS11Proxies;
using SBLists;
using static SBConstants.__Global;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBBaseClasses.__Global;
using static SBCryptoProvPKCS11.__Global;
using static SBPKCS11Base.__Global;


namespace SBPKCS11Base
{
/// <summary>
/// Owns a list of TElPKCS11AlgorithmInfo rows. Lookups return positions in that list, which callers
/// then read back through the AlgorithmInfos indexer.
/// </summary>
public class TElPKCS11AlgorithmConverter : TSBDisposableBase
{
	/// <summary>
	/// Rows are kept in insertion order. Every index returned by Find or FindSignatureAlgorithmInfo
	/// is a position in this list, so reordering the rows changes which row a lookup returns.
	/// </summary>
	protected ArrayList FAlgorithmInfos;
	/// <summary>
	/// Reader/writer guard for FAlgorithmInfos. Adding and clearing rows take the write side; the
	/// index-returning Find and FindSignatureAlgorithmInfo take the read side.
	/// </summary>
	protected TElSharedResource FCS;

	/// <summary>
	/// Appends one row at the end under the write lock, with no check for an existing equal row, so
	/// repeated calls add separate rows. Rows that are not tied to a hash keep the default
	/// SignHashAlgorithm of 0x7FFF.
	/// </summary>
	protected void AddAlgorithmInfo(UInt32 Mechanism, UInt32 KeyMechanism, bool CanGenerate, bool CanEncrypt, bool CanSign, bool CanSignRecover, bool CanDigest, bool CanWrap, bool CanDerive, Int32 Algorithm, Int32 Mode = 0, bool PaddingUsed = false, Int32 SignHashAlgorithm = 0x7FFF)
	{
		FCS.WaitToWrite();
		try
		{
			TElPKCS11AlgorithmInfo Info = new TElPKCS11AlgorithmInfo();
			Info.FCanGenerate = CanGenerate;
			Info.FCanEncrypt = CanEncrypt;
			Info.FCanSign = CanSign;
			Info.FCanSignRecover = CanSignRecover;
			Info.FCanDigest = CanDigest;
			Info.FCanWrap = CanWrap;
			Info.FCanDerive = CanDerive;
			Info.FAlgorithm = Algorithm;
			Info.FMechanism = Mechanism;
			Info.FKeyMechanism = KeyMechanism;
			Info.FMode = Mode;
			Info.FPaddingUsed = PaddingUsed;
			Info.FSignHashAlgorithm = SignHashAlgorithm;
			FAlgorithmInfos.Add(Info);
		}
		finally
		{
			FCS.Done();
		}
	}

	/// <summary>
	/// Row order matters, because the index-returning lookups stop at the first row that fits. Some
	/// algorithms share mechanism numbers: rows for 0x7406 and 0x7405 both use 0x1040 to 0x1042. So
	/// a mechanism number alone does not identify one row.
	/// </summary>
	protected void AddKnownAlgorithmInfos()
	{
		AddAlgorithmInfo(0x0, 0x0, true, false, false, false, false, false, false, 0x7401, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x1, 0x0, false, true, true, true, false, true, false, 0x7401, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x3, 0x0, false, true, true, true, false, true, false, 0x7401, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x4, 0x0, false, false, true, false, false, false, false, 0x7401, 0, false, 0x7103);
		AddAlgorithmInfo(0x5, 0x0, false, false, true, false, false, false, false, 0x7401, 0, false, 0x7102);
		AddAlgorithmInfo(0x6, 0x0, false, false, true, false, false, false, false, 0x7401, 0, false, 0x7101);
		AddAlgorithmInfo(0x7, 0x0, false, false, true, false, false, false, false, 0x7401, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x8, 0x0, false, false, true, false, false, false, false, 0x7401, 0, false, 0x7109);
		AddAlgorithmInfo(0x40, 0x0, false, false, true, false, false, false, false, 0x7401, 0, false, 0x7104);
		AddAlgorithmInfo(0x41, 0x0, false, false, true, false, false, false, false, 0x7401, 0, false, 0x7105);
		AddAlgorithmInfo(0x42, 0x0, false, false, true, false, false, false, false, 0x7401, 0, false, 0x7106);
		AddAlgorithmInfo(0x9, 0x0, false, true, false, false, false, true, false, 0x7401, 0, false, 0x7FFF);
		AddAlgorithmInfo(0xD, 0x0, false, false, true, false, false, false, false, 0x7401, 0, false, 0x7FFF);
		AddAlgorithmInfo(0xE, 0x0, false, false, true, false, false, false, false, 0x7401, 0, false, 0x7101);
		AddAlgorithmInfo(0x43, 0x0, false, false, true, false, false, false, false, 0x7401, 0, false, 0x7104);
		AddAlgorithmInfo(0x44, 0x0, false, false, true, false, false, false, false, 0x7401, 0, false, 0x7105);
		AddAlgorithmInfo(0x45, 0x0, false, false, true, false, false, false, false, 0x7401, 0, false, 0x7106);
		AddAlgorithmInfo(0x10, 0x1, true, false, false, false, false, false, false, 0x7402, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x11, 0x1, false, false, true, false, false, false, false, 0x7402, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x12, 0x1, false, false, true, false, false, false, false, 0x7402, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x20, 0x2, true, false, false, false, false, false, false, 0x7407, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x21, 0x2, false, false, false, false, false, false, true, 0x7407, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x100, 0x11, true, false, false, false, false, false, false, 0x7004, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x101, 0x11, false, true, false, false, false, true, false, 0x7004, 5, false, 0x7FFF);
		AddAlgorithmInfo(0x102, 0x11, false, true, false, false, false, true, false, 0x7004, 2, false, 0x7FFF);
		AddAlgorithmInfo(0x105, 0x11, false, true, false, false, false, true, false, 0x7004, 2, true, 0x7FFF);
		AddAlgorithmInfo(0x110, 0x12, true, false, false, false, false, false, false, 0x7001, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x111, 0x12, false, true, false, false, false, false, false, 0x7001, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x120, 0x13, true, false, false, false, false, false, false, 0x7002, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x121, 0x13, false, true, false, false, false, true, false, 0x7002, 5, false, 0x7FFF);
		AddAlgorithmInfo(0x122, 0x13, false, true, false, false, false, true, false, 0x7002, 2, false, 0x7FFF);
		AddAlgorithmInfo(0x125, 0x13, false, true, false, false, false, true, false, 0x7002, 2, true, 0x7FFF);
		AddAlgorithmInfo(0x131, 0x15, true, false, false, false, false, false, false, 0x7003, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x132, 0x15, false, true, false, false, false, true, false, 0x7003, 5, false, 0x7FFF);
		AddAlgorithmInfo(0x133, 0x15, false, true, false, false, false, true, false, 0x7003, 2, false, 0x7FFF);
		AddAlgorithmInfo(0x136, 0x15, false, true, false, false, false, true, false, 0x7003, 2, true, 0x7FFF);
		AddAlgorithmInfo(0x200, 0x80000000, false, false, false, false, true, false, false, 0x7103, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x210, 0x80000000, false, false, false, false, true, false, false, 0x7102, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x211, 0x80000000, false, false, true, false, false, false, false, 0x7306, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x212, 0x80000000, false, false, true, false, false, false, false, 0x7306, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x220, 0x80000000, false, false, false, false, true, false, false, 0x7101, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x221, 0x80000000, false, false, true, false, false, false, false, 0x7301, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x222, 0x80000000, false, false, true, false, false, false, false, 0x7301, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x250, 0x80000000, false, false, false, false, true, false, false, 0x7104, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x251, 0x80000000, false, false, true, false, false, false, false, 0x7303, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x252, 0x80000000, false, false, true, false, false, false, false, 0x7303, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x260, 0x80000000, false, false, false, false, true, false, false, 0x7105, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x261, 0x80000000, false, false, true, false, false, false, false, 0x7304, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x262, 0x80000000, false, false, true, false, false, false, false, 0x7304, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x270, 0x80000000, false, false, false, false, true, false, false, 0x7106, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x271, 0x80000000, false, false, true, false, false, false, false, 0x7305, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x272, 0x80000000, false, false, true, false, false, false, false, 0x7305, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x240, 0x80000000, false, false, false, false, true, false, false, 0x7109, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x320, 0x18, true, false, false, false, false, false, false, 0x7013, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x320, 0x18, true, false, false, false, false, false, false, 0x7013, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x321, 0x18, false, true, false, false, false, true, false, 0x7013, 5, false, 0x7FFF);
		AddAlgorithmInfo(0x321, 0x18, false, true, false, false, false, true, false, 0x7013, 5, false, 0x7FFF);
		AddAlgorithmInfo(0x322, 0x18, false, true, false, false, false, true, false, 0x7013, 2, false, 0x7FFF);
		AddAlgorithmInfo(0x322, 0x18, false, true, false, false, false, true, false, 0x7013, 2, false, 0x7FFF);
		AddAlgorithmInfo(0x325, 0x18, false, true, false, false, false, true, false, 0x7013, 2, true, 0x7FFF);
		AddAlgorithmInfo(0x325, 0x18, false, true, false, false, false, true, false, 0x7013, 2, true, 0x7FFF);
		AddAlgorithmInfo(0x340, 0x1A, true, false, false, false, false, false, false, 0x7014, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x341, 0x1A, false, true, false, false, false, true, false, 0x7014, 5, false, 0x7FFF);
		AddAlgorithmInfo(0x342, 0x1A, false, true, false, false, false, true, false, 0x7014, 2, false, 0x7FFF);
		AddAlgorithmInfo(0x345, 0x1A, false, true, false, false, false, true, false, 0x7014, 2, true, 0x7FFF);
		AddAlgorithmInfo(0x350, 0x10, true, false, false, false, false, false, false, 0x7022, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x1040, 0x3, true, false, false, false, false, false, false, 0x7406, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x1040, 0x3, true, false, false, false, false, false, false, 0x7406, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x1041, 0x3, false, false, true, false, false, false, false, 0x7406, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x1042, 0x3, false, false, true, false, false, false, false, 0x7406, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x1040, 0x3, true, false, false, false, false, false, false, 0x7405, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x1040, 0x3, true, false, false, false, false, false, false, 0x7405, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x1041, 0x3, false, false, true, false, false, false, false, 0x7405, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x1042, 0x3, false, false, true, false, false, false, false, 0x7405, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x1080, 0x1F, true, false, false, false, false, false, false, 0x7005, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x1081, 0x1F, false, true, false, false, false, true, false, 0x7005, 5, false, 0x7FFF);
		AddAlgorithmInfo(0x1082, 0x1F, false, true, false, false, false, true, false, 0x7005, 2, false, 0x7FFF);
		AddAlgorithmInfo(0x1085, 0x1F, false, true, false, false, false, true, false, 0x7005, 2, true, 0x7FFF);
		AddAlgorithmInfo(0x2000, 0x1, true, false, false, false, false, false, false, 0x7402, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x2001, 0x2, true, false, false, false, false, false, false, 0x7407, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x1050, 0x3, false, false, false, false, false, false, true, 0x7409, 0, false, 0x7FFF);
		AddAlgorithmInfo(0x1051, 0x3, false, false, false, false, false, false, true, 0x7409, 0, false, 0x7FFF);
	}

	/// <summary>
	/// Removes all rows under the write lock. Destroy calls it while FCS is still alive.
	/// </summary>
	protected void ClearAlgorithmInfos()
	{
		FCS.WaitToWrite();
		try
		{
			FAlgorithmInfos.Clear();
		}
		finally
		{
			FCS.Done();
		}
	}

	/// <summary>
	/// Takes no lock. An Index outside 0..Count-1 makes ArrayList throw
	/// ArgumentOutOfRangeException.
	/// </summary>
	protected TElPKCS11AlgorithmInfo GetAlgorithmInfo(Int32 Index)
	{
		TElPKCS11AlgorithmInfo result = FAlgorithmInfos[Index] as TElPKCS11AlgorithmInfo;
		return result;
	}

	protected Int32 GetAlgorithmInfoCount()
	{
		Int32 result = FAlgorithmInfos.Count;
		return result;
	}

	/// <summary>
	/// FCS has to exist before AddKnownAlgorithmInfos runs, because each AddAlgorithmInfo call
	/// takes its write lock.
	/// </summary>
	public TElPKCS11AlgorithmConverter()
	{
		FAlgorithmInfos = new ArrayList();
		FCS = new TElSharedResource();
		AddKnownAlgorithmInfos();
	}

	/// <summary>
	/// Order matters: the clear step locks through FCS, so it must run before FCS is freed. The
	/// list is freed last.
	/// </summary>
	public override void Destroy()
	{
		ClearAlgorithmInfos();
		object FreeAndNil_obj;
		FreeAndNil_obj = FCS;
		FreeAndNil(ref FreeAndNil_obj);
		FCS = (TElSharedResource)FreeAndNil_obj;
		FreeAndNil_obj = FAlgorithmInfos;
		FreeAndNil(ref FreeAndNil_obj);
		FAlgorithmInfos = (ArrayList)FreeAndNil_obj;
		base.Destroy();
	}

	/// <summary>
	/// Returns the index of the first row whose Algorithm equals the argument and whose flags fit
	/// Operation, or -1 when none does. How a row is matched depends on how the algorithm is
	/// classified. Symmetric algorithms also check Mode and padding, public-key algorithms check a
	/// capability flag per Operation, and hash or MAC algorithms accept only Operation 7.
	/// </summary>
	public Int32 Find(Int32 Algorithm, Int32 Mode, Int32 Operation, bool PaddingUsed)
	{
		Int32 result = 0;
		bool IsSymKey = false;
		bool IsPubKey = false;
		bool IsMAC = false;
		Int32 I = 0;
		Int32 Counter1 = 0;
		
		result = -1;
		// The three tests are tried in the order symmetric, public-key, MAC. An algorithm that
		// passes none of them falls through every branch and yields -1.
		IsSymKey = IsSymmetricKeyAlgorithm(Algorithm);
		IsPubKey = IsPublicKeyAlgorithm(Algorithm);
		IsMAC = IsHashAlgorithm(Algorithm) || IsMACAlgorithm(Algorithm);
		FCS.WaitToRead();
		try
		{
			Counter1 = FAlgorithmInfos.Count - 1;
			I = 0;
			if (I <= Counter1)
				do
				{
					if ((FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).FAlgorithm == Algorithm)
					{
						if (IsSymKey)
						{
							// Mode 0 also accepts rows with Mode 2, and padding is compared only
							// when the requested Mode is 2 or 0. Worked example, for an algorithm
							// classed as symmetric with rows Mode 0, Mode 5, Mode 2 and Mode 2
							// with padding (the 0x100 to 0x105 group), asking Mode 0, Operation 1,
							// PaddingUsed true: row 0x100 fails on padding, 0x101 on mode, 0x102
							// on padding, so row 0x105 is returned.
							if ((((FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).Mode == Mode) || ((Mode == 0) && ((FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).Mode == 2)))
								&& (((Mode != 2) && (Mode != 0)) || ((FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).FPaddingUsed == PaddingUsed))
								&& ((Operation == 1) || (Operation == 2))
								&& (FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).CanEncrypt)
							{
								result = I;
								break;
							}
							else if ((Operation == 8)
								&& (FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).CanGenerate)
							{
								result = I;
								break;
							}
						}
						else if (IsPubKey)
						{
							// Operations 1 and 2 need FCanEncrypt, and 3 to 6 need FCanSign.
							// Operation 8 needs FCanGenerate, and 9 accepts a row that can wrap,
							// derive or encrypt. Any other Operation value never matches here.
							if (((Operation == 1) && (FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).FCanEncrypt)
								|| ((Operation == 2) && (FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).FCanEncrypt)
								|| ((Operation == 3) && (FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).FCanSign)
								|| ((Operation == 4) && (FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).FCanSign)
								|| ((Operation == 5) && (FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).FCanSign)
								|| ((Operation == 6) && (FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).FCanSign)
								|| ((Operation == 8) && (FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).FCanGenerate)
								|| ((Operation == 9)
									&& (((FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).FCanWrap) || ((FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).FCanDerive) || ((FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).FCanEncrypt))))
							{
								result = I;
								break;
							}
						}
						else if (IsMAC)
						{
							// Flags are not consulted, so the first row with this Algorithm is
							// returned for Operation 7.
							if (Operation == 7)
							{
								result = I;
								break;
							}
						}
					}
					I++;
				} while (!(I > Counter1));
		}
		finally
		{
			FCS.Done();
		}
		return result;
	}

	/// <summary>
	/// Appends every fitting row to Infos without clearing it first, and takes no lock. Mode
	/// filters rows only for symmetric algorithms; otherwise every row with the Algorithm is added.
	/// A requested Mode 0 also takes rows with Mode 2, so both Mode 2 rows of a group, with and
	/// without padding, are added.
	/// </summary>
	public void Find(Int32 Algorithm, Int32 Mode, ArrayList Infos)
	{
		int i = 0;
		bool isSymKey = false;
		
		isSymKey = IsSymmetricKeyAlgorithm(Algorithm);
		int Counter1 = FAlgorithmInfos.Count - 1;
		i = 0;
		if (i <= Counter1)
			do
			{
				if ((FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).FAlgorithm == Algorithm)
					if ((isSymKey ? Mode == (FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).Mode : true)
						|| (((FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).Mode == 2)
						&& (Mode == 0)))
						Infos.Add(FAlgorithmInfos[i]);
				i++;
			} while (!(i > Counter1));
	}

	/// <summary>
	/// Returns -1 at once for algorithms that IsPublicKeyAlgorithm rejects. Otherwise it returns
	/// the first signing row with this exact SignHashAlgorithm. For Algorithm 0x7401 with hash
	/// 0x7104, the 0x40 row is returned, since it comes before the 0x43 row that carries the same
	/// hash. Rows left at 0x7FFF match only when 0x7FFF is passed.
	/// </summary>
	public Int32 FindSignatureAlgorithmInfo(Int32 Algorithm, Int32 HashAlgorithm)
	{
		Int32 result = 0;
		Int32 I = 0;
		Int32 Counter1 = 0;
		
		result = -1;
		if (!IsPublicKeyAlgorithm(Algorithm))
			return result;
		
		FCS.WaitToRead();
		try
		{
			Counter1 = FAlgorithmInfos.Count - 1;
			I = 0;
			if (I <= Counter1)
				do
				{
					if ((FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).FAlgorithm == Algorithm && (FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).CanSign
						&& (FAlgorithmInfos[I] as TElPKCS11AlgorithmInfo).SignHashAlgorithm == HashAlgorithm)
					{
						result = I;
						break;
					}
					I++;
				} while (!(I > Counter1));
		}
		finally
		{
			FCS.Done();
		}
		return result;
	}

	public Int32 GetAlgorithmByPKCS11Mechanism(UInt32 Mech, ref Int32 Mode, ref bool Gen)
	{
		Int32 result = 0;
		result = -1;
		return result;
	}

	public bool GetPKCS11MechanismByAlgorithm(Int32 Algorithm, Int32 Mode, ref SB_CK_MECHANISM Mech)
	{
		bool result = false;
		result = false;
		return result;
	}

	
	/// <summary>
	/// Exposed to callers under the name AlgorithmInfos; reads go through GetAlgorithmInfo without
	/// locking.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("AlgorithmInfos")]
	public TElPKCS11AlgorithmInfo this[int Index]
	{
		get { return GetAlgorithmInfo(Index); }
	}
	

	
	public Int32 AlgorithmInfoCount
	{
		get { return GetAlgorithmInfoCount(); }
	}
	
}


/// <summary>
/// One table row. The fields are set only from within the assembly or by subclasses; the public
/// side is read-only.
/// </summary>
public class TElPKCS11AlgorithmInfo
{
	protected internal bool FCanGenerate;
	protected internal bool FCanEncrypt;
	protected internal bool FCanSign;
	protected internal bool FCanSignRecover;
	protected internal bool FCanDigest;
	protected internal bool FCanWrap;
	protected internal bool FCanDerive;
	protected internal Int32 FAlgorithm;
	protected internal UInt32 FMechanism;
	protected internal UInt32 FKeyMechanism;
	protected internal Int32 FMode;
	protected internal bool FPaddingUsed;
	/// <summary>
	/// 0x7FFF unless AddAlgorithmInfo was given a hash. FindSignatureAlgorithmInfo compares it for
	/// exact equality.
	/// </summary>
	protected internal Int32 FSignHashAlgorithm;

	
	public Int32 Algorithm
	{
		get { return FAlgorithm; }
	}

	
	public Int32 Mode
	{
		get { return FMode; }
	}

	
	public UInt32 Mechanism
	{
		get { return FMechanism; }
	}

	
	public UInt32 KeyMechanism
	{
		get { return FKeyMechanism; }
	}

	
	public bool PaddingUsed
	{
		get { return FPaddingUsed; }
	}

	
	public bool CanGenerate
	{
		get { return FCanGenerate; }
	}

	
	public bool CanEncrypt
	{
		get { return FCanEncrypt; }
	}

	
	public bool CanSign
	{
		get { return FCanSign; }
	}

	
	public bool CanSignRecover
	{
		get { return FCanSignRecover; }
	}

	
	public bool CanDigest
	{
		get { return FCanDigest; }
	}

	
	public bool CanWrap
	{
		get { return FCanWrap; }
	}

	
	public bool CanDerive
	{
		get { return FCanDerive; }
	}

	
	public Int32 SignHashAlgorithm
	{
		get { return FSignHashAlgorithm; }
	}
}


/// <summary>
/// A handle to one object in a PKCS #11 session. Attribute reads and writes go through
/// TElPKCS11Utils using FModule, FSession.Handle and FHandle, so all three must be set before any
/// of them is used.
/// </summary>
public class TElPKCS11Object : TSBDisposableBase
{
	/// <summary>
	/// Class-reference object that lets code create an instance of the right subclass without
	/// knowing its type. Subclasses are expected to supply their own instance through GetClassType
	/// and GetMetaClass.
	/// </summary>
	public class MetaClass
	{
		public static readonly TElPKCS11Object.MetaClass Instance = new TElPKCS11Object.MetaClass();
		
		protected MetaClass()
		{
		}
		
		public virtual Type ActualType()
		{
			return typeof(TElPKCS11Object);
		}

		
		public virtual object @new()
		{
			return new TElPKCS11Object();
		}

		
		/// <summary>
		/// The overload Clone calls to wrap the handle that C_CopyObject returns.
		/// </summary>
		public virtual object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, UInt32 Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
		
		{
			return new TElPKCS11Object(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
		}

		
	}


	/// <summary>
	/// PKCS #11 attribute type codes, shared by the Clone template, the property getters and
	/// ReadProperties.
	/// </summary>
	private const UInt32 CKA_TOKEN = 0x1;
	private const UInt32 CKA_PRIVATE = 0x2;
	private const UInt32 CKA_LABEL = 0x3;
	private const UInt32 CKA_MODIFIABLE = 0x170;

	/// <summary>
	/// Supplied by the constructor and not created here; Destroy only drops these references.
	/// </summary>
	protected internal TElPKCS11Module FModule;
	protected internal TElPKCS11SessionInfo FSession;
	protected internal TElPKCS11SlotInfo FSlotInfo;
	protected internal UInt32 FHandle;
	protected internal TSBPKCS11ObjectType FObjectType;
	protected internal UInt32 FObjectClass;
	protected internal bool FCompatibleMode;
	protected internal TElCustomCryptoProvider FCryptoProvider;
	protected internal bool FPropToken;
	protected internal bool FPropPrivate;
	protected internal bool FPropModifiable;
	protected internal string FPropLabel;
	protected internal Int32 FPropSize;
	/// <summary>
	/// False after Init. ReadProperties sets it to true and nothing here sets it back, so from then
	/// on the getters return the stored fields.
	/// </summary>
	protected internal bool FUseCachedProperties;

	/// <summary>
	/// Virtual and called last in both constructors, after the fields are assigned, so an override
	/// can rely on them.
	/// </summary>
	protected internal virtual void Init()
	{
		FObjectType = TSBPKCS11ObjectType.otUnknown;
		FObjectClass = UInt32.MaxValue;
		FUseCachedProperties = false;
	}

	/// <summary>
	/// The base version only validates the binding. A missing module, session or slot throws error
	/// 88104, and a zero handle throws 88119.
	/// </summary>
	protected internal virtual void Load()
	{
		if ((FModule == null) || (FSession == null) || (FSlotInfo == null))
			throw new EElPKCS11ModuleError(88104, "Object does not belong to any PKCS #11 session");
		
		if (FHandle == 0)
			throw new EElPKCS11ModuleError(88119, "Object does not belong to any PKCS #11 session");
		
	}

	/// <summary>
	/// Creates a copy of this token object with the given token, private and modifiable flags plus
	/// any extra attributes. It then returns a new wrapper of the same class for the copy's handle.
	/// </summary>
	protected internal TElPKCS11Object Clone(bool Token, bool Private, bool Modifiable, TElPKCS11AttributeList Attributes)
	{
		TElPKCS11Object result = null;
		Int32 USize = 0;
		byte[] Buf = null;
		UInt32 Handle = 0;
		TElPKCS11Object.MetaClass ClassType;
		UInt32 ACount = 0;
		System.Runtime.InteropServices.GCHandle gch;
		IntPtr Buf0;
		bool Alloc = false;
		
		if (Attributes == null)
		{
			// A list made here is built from the module's platform settings and freed in the outer
			// finally; a list passed in is left to the caller.
			Attributes = new TElPKCS11AttributeList(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
			Alloc = true;
		}
		

		try
		{
			// These three are appended to the list that was passed in, so a caller's list comes
			// back with them added.
			Attributes.Add(CKA_TOKEN, Token);
			Attributes.Add(CKA_PRIVATE, Private);
			Attributes.Add(CKA_MODIFIABLE, Modifiable);
			// Two passes: a call with IntPtr.Zero only reports the needed size in USize, and the
			// second call fills a buffer of that size.
			USize = 0;
			Attributes.Serialize(IntPtr.Zero, ref USize);
			SetLength(ref Buf, USize);
			// The buffer is pinned so its address stays valid for the native call; the handle is
			// freed right after C_CopyObject, even if that call fails.
			gch = System.Runtime.InteropServices.GCHandle.Alloc(Buf, System.Runtime.InteropServices.GCHandleType.Pinned);
			Buf0 = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(Buf, 0);
			Attributes.Serialize(Buf0, ref USize);
			ACount = (UInt32)Attributes.Count;
			try
			{
				// On success Handle receives the new object's handle. PKCS11CheckError handles a
				// nonzero return code.
				PKCS11CheckError(FModule.HLib, 21, PKCS11ProxyManager.C_CopyObject(FModule.HLib, FSession.Handle, FHandle, Buf0, ACount, ref Handle));
			}
			finally
			{
				if (gch.IsAllocated)
					gch.Free();
			}
		}
		finally
		{
			if (Alloc)
			{
				object FreeAndNil_obj = Attributes;
				FreeAndNil(ref FreeAndNil_obj);
				Attributes = (TElPKCS11AttributeList)FreeAndNil_obj;
			}
			
			Buf = null;
		}
		

		// The wrapper is created through GetClassType, so a subclass that overrides it gets clones
		// of its own class.
		ClassType = GetClassType();
		result = ClassType.@new(FModule, FSession, FSlotInfo, Handle, FCompatibleMode, FCryptoProvider) as TElPKCS11Object;
		return result;
	}

	/// <summary>
	/// Falls back to PKCS11CryptoProvider() when no provider was set on this object.
	/// </summary>
	protected internal TElCustomCryptoProvider GetSuitableCryptoProvider()
	{
		TElCustomCryptoProvider result = null;
		if (FCryptoProvider != null)
			result = FCryptoProvider;
		else
			result = PKCS11CryptoProvider();
		
		return result;
	}

	protected internal virtual TElPKCS11Object.MetaClass GetClassType()
	{
		TElPKCS11Object.MetaClass result = TElPKCS11Object.MetaClass.Instance;
		return result;
	}

	/// <summary>
	/// Reads CKA_TOKEN from the token each time unless ReadProperties has run. If the attribute
	/// cannot be read, the default passed in is false. The Private and Modifiable getters follow
	/// the same pattern.
	/// </summary>
	protected internal bool GetToken()
	{
		bool result = false;
		if (!FUseCachedProperties)
			result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_TOKEN, false);
		else
			result = FPropToken;
		return result;
	}

	protected internal bool GetPrivate()
	{
		bool result = false;
		if (!FUseCachedProperties)
			result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_PRIVATE, false);
		else
			result = FPropPrivate;
		return result;
	}

	protected internal bool GetModifiable()
	{
		bool result = false;
		if (!FUseCachedProperties)
			result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_MODIFIABLE, false);
		else
			result = FPropModifiable;
		return result;
	}

	/// <summary>
	/// The label is read as bytes and converted from UTF-8; EmptyArray() is the fallback value
	/// passed in when the attribute is absent.
	/// </summary>
	protected internal string GetObjectLabel()
	{
		string result = "";
		if (!FUseCachedProperties)
			result = UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, CKA_LABEL, EmptyArray()));
		else
			result = FPropLabel;
		return result;
	}

	/// <summary>
	/// Returns -1 instead of throwing when C_GetObjectSize returns a nonzero code.
	/// </summary>
	protected internal Int32 GetObjectSize()
	{
		Int32 result = 0;
		UInt32 Size = 0;
		Int32 Res = 0;

		
		if (!FUseCachedProperties)
		{
			try
			{
				Size = 0;
				Res = (Int32)PKCS11ProxyManager.C_GetObjectSize(FModule.HLib, FSession.Handle, FHandle, ref Size);
				if (Res == 0)
					result = (Int32)Size;
				else
					result = -1;
				
			}
			catch (Exception _exception)
			{
				// The exception is rethrown when DefaultExceptionHandler returns true; otherwise
				// the size is reported as -1.
				if (DefaultExceptionHandler(_exception, ""))
					throw;
				else
					result = -1;
				
			}
		}
		else
			result = FPropSize;
		return result;
	}

	/// <summary>
	/// Writes the UTF-8 bytes to the token only. FPropLabel is not updated, so after ReadProperties
	/// the getter keeps returning the earlier label.
	/// </summary>
	protected internal void SetObjectLabel(string Value)
	{
		TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, CKA_LABEL, StrToUTF8(Value));
	}

	/// <summary>
	/// FModule is never assigned here and stays null, so Load throws and attribute calls fail until
	/// the object is bound to a module and session.
	/// </summary>
	public TElPKCS11Object()
	{
		FSession = null;
		FSlotInfo = null;
		FHandle = 0;
		FCryptoProvider = null;
		Init();
	}

	public TElPKCS11Object(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, UInt32 Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
	{
		FModule = Module;
		FSession = Session;
		FSlotInfo = Slot;
		FHandle = Handle;
		FCompatibleMode = CompatibleMode;
		FCryptoProvider = CryptoProvider;
		Init();
	}

	/// <summary>
	/// Only drops the references. The token object behind FHandle and the session are left
	/// untouched.
	/// </summary>
	public override void Destroy()
	{
		FModule = null;
		FSession = null;
		FSlotInfo = null;
		FCryptoProvider = null;
		base.Destroy();
	}

	/// <summary>
	/// The three overloads differ only in which TElPKCS11Utils helper encodes the value: raw bytes,
	/// an unsigned long or a boolean.
	/// </summary>
	public void SetAttribute(UInt32 Attribute, byte[] Value)
	{
		TElPKCS11Utils.SetObjectAttribute(FModule, FSession.Handle, FHandle, Attribute, Value);
	}

	public void SetAttribute(UInt32 Attribute, UInt32 Value)
	{
		TElPKCS11Utils.SetULongAttribute(FModule, FSession.Handle, FHandle, Attribute, Value);
	}

	public void SetAttribute(UInt32 Attribute, bool Value)
	{
		TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, Attribute, Value);
	}

	public void SetAttributes(TElPKCS11AttributeList Attributes)
	{
	}

	/// <summary>
	/// Returns the attribute's raw bytes exactly as TElPKCS11Utils delivers them.
	/// </summary>
	public byte[] GetAttribute(UInt32 Attribute)
	{
		byte[] result = null;
		result = TElPKCS11Utils.GetObjectAttribute(FModule, FSession.Handle, FHandle, Attribute);
		return result;
	}

	/// <summary>
	/// Sets the cache flag first, then reads the token, private, modifiable, label and size values
	/// once. Later getters then make no calls into the module.
	/// </summary>
	public virtual void ReadProperties()
	{
		UInt32 Size = 0;
		
		FUseCachedProperties = true;
		FPropToken = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_TOKEN, false);
		FPropPrivate = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_PRIVATE, false);
		FPropModifiable = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_MODIFIABLE, false);
		FPropLabel = UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, CKA_LABEL, EmptyArray()));
		// Same failure rule as GetObjectSize: a nonzero return code, or an exception that the
		// handler does not rethrow, stores -1.
		try
		{
			Size = 0;
			Int32 Res = (Int32)PKCS11ProxyManager.C_GetObjectSize(FModule.HLib, FSession.Handle, FHandle, ref Size);
			if (Res == 0)
				FPropSize = (Int32)Size;
			else
				FPropSize = -1;
			
		}
		catch (Exception _exception)
		{
			if (DefaultExceptionHandler(_exception, ""))
				throw;
			else
				FPropSize = -1;
		}
	}

	
	public TSBPKCS11ObjectType ObjectType
	{
		get { return FObjectType; }
	}
	

	
	public bool Token
	{
		get { return GetToken(); }
	}
	

	
	public bool Private
	{
		get { return GetPrivate(); }
	}
	

	
	public bool Modifiable
	{
		get { return GetModifiable(); }
	}
	

	
	/// <summary>
	/// The getter may return the cached value while the setter always writes to the token.
	/// </summary>
	public string ObjectLabel
	{
		get { return GetObjectLabel(); }
		set { SetObjectLabel(value); }
	}


	
	/// <summary>
	/// -1 means the size could not be obtained.
	/// </summary>
	public Int32 ObjectSize
	{
		get { return GetObjectSize(); }
	}
	

	
	public UInt32 Handle
	{
		get { return FHandle; }
	}
	

	
	public TElPKCS11SessionInfo Session
	{
		get { return FSession; }
	}

	
	/// <summary>
	/// Changing it affects GetSuitableCryptoProvider and is passed on to objects made by Clone.
	/// </summary>
	public TElCustomCryptoProvider CryptoProvider
	{
		get { return FCryptoProvider; }
		set { FCryptoProvider = value; }
	}
	
	/// <summary>
	/// Returns the base instance; subclasses are expected to override it the same way as
	/// GetClassType.
	/// </summary>
	public virtual TElPKCS11Object.MetaClass GetMetaClass()
	{
		return TElPKCS11Object.MetaClass.Instance;
	}
}

}
