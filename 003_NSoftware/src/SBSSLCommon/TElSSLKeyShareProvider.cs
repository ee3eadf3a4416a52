/*
 * Keeps a pool of pregenerated key exchange shares, guarded by the FCS lock, and hands them out by
 * named group. GetNextKeyShare sends groups 256 to 260 to the FFDHE path and all other groups to
 * the ECDHE path. Each path rejects disabled groups, then removes the first pooled share with a
 * matching KexAlgorithm, or generates a fresh share outside the lock if none is pooled.
 * ReleaseKeyShare and Actualize add shares back, and Actualize tops each enabled group up to
 * Depth. FEnabledGroups is checked against the ten-entry SB_KSP_SUPPORTED_GROUPS table and is read
 * and changed without the lock.
 */
using SBEdMath;
using SBPublicKeyCrypto;
using SBUtils;
using SBRandom;
using SBSharedResource;
using SBLists;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBRandom.__Global;
using static SBEdMath.__Global;
using static SBSSLCommon.__Global;

namespace SBSSLCommon
{
	public partial class TElSSLKeyShareProvider : TSBDisposableBase
	{
		protected internal TSBSSLKeyShareProviderMode FMode;

		/// <summary>
		/// Target number of pooled shares per enabled group, used by Actualize. The constructor
		/// sets it to 2.
		/// </summary>
		protected internal int FDepth;

		/// <summary>
		/// Pool of TElSSLKeyShareInfo objects, owned by the provider until they are handed out.
		/// Clear frees whatever is still here.
		/// </summary>
		protected internal ArrayList FShares;

		protected internal TElSharedResource FCS;

		/// <summary>
		/// Numbers of the enabled groups. The list stays free of duplicates while EnableGroup is
		/// the only way to add entries, and it may be empty or null.
		/// </summary>
		protected internal int[] FEnabledGroups;

		protected internal TElSSLKeyShareInfo GenerateECDHEKeyShare(int GroupIndex)
		{
			TElECKeyMaterial keyMaterial = null;
			int mutatinglength = default(int);
			byte[] share = null;
			byte[] StdBasePoint = null;
			int i0 = default(int);
			TElSSLKeyShareInfo ksi;
			// Group 29 is built directly with Curve25519 scalar multiplication instead of going
			// through TElECKeyMaterial.
			if (GroupIndex == 29)
			{
				ksi = new TElSSLKeyShareInfo();
				ksi.KexAlgorithm = 29;
				SetLength(ref ksi.FPrivateValue, 32);
				for (i0 = 0; i0 <= 31; i0++)
				{
					ksi.FPrivateValue[i0] = (byte)SBRndGenerate(256);
				}
				// Clamps the random scalar as the X25519 format requires: clear the low three bits
				// of the first byte, clear the top bit of the last byte, and set the bit just
				// below it.
				ksi.FPrivateValue[0] = (byte)(ksi.FPrivateValue[0] & 248);
				ksi.FPrivateValue[31] = (byte)(ksi.FPrivateValue[31] & 127);
				ksi.FPrivateValue[31] = (byte)(ksi.FPrivateValue[31] | 64);
				try
				{
					SetLength(ref StdBasePoint, 32);
					// Base point u = 9, encoded as 32 little-endian bytes.
					StdBasePoint[0] = 9;
					for (i0 = 1; i0 <= 31; i0++)
					{
						StdBasePoint[i0] = 0;
					}
					SetLength(ref ksi.FPublicValue, 32);
					CryptoScalarMult25519(ksi.FPrivateValue, StdBasePoint, ksi.FPublicValue);
					return ksi;
				}
				finally
				{
					ReleaseArray(ref StdBasePoint);
				}
			}
			// Group 30 follows the same route with 56-byte values, base point 5 and Curve448
			// multiplication.
			if (GroupIndex == 30)
			{
				ksi = new TElSSLKeyShareInfo();
				ksi.KexAlgorithm = 30;
				SetLength(ref ksi.FPrivateValue, 56);
				for (i0 = 0; i0 <= 55; i0++)
				{
					ksi.FPrivateValue[i0] = (byte)SBRndGenerate(256);
				}
				try
				{
					SetLength(ref StdBasePoint, 56);
					StdBasePoint[0] = 5;
					for (i0 = 1; i0 <= 55; i0++)
					{
						StdBasePoint[i0] = 0;
					}
					SetLength(ref ksi.FPublicValue, 56);
					CryptoScalarMult448(ksi.FPrivateValue, StdBasePoint, ksi.FPublicValue);
					return ksi;
				}
				finally
				{
					ReleaseArray(ref StdBasePoint);
				}
			}
			// Any other group uses TElECKeyMaterial, with the curve looked up by
			// GetCurveByTlsCurve. The key material is freed in finally whether or not generation
			// succeeds.
			keyMaterial = new TElECKeyMaterial();
			try
			{
				keyMaterial.Curve = GetCurveByTlsCurve(GroupIndex);
				keyMaterial.Generate();
				ksi = new TElSSLKeyShareInfo();
				ksi.KexAlgorithm = GroupIndex;
				// Each export is called twice. The first call starts with a zero length, the
				// buffer is then resized to the length left in mutatinglength, and the second call
				// fills the buffer before it is trimmed to the final length.
				mutatinglength = 0;
				keyMaterial.SaveSecret(ref share, 0, ref mutatinglength);
				SetLength(ref share, mutatinglength);
				keyMaterial.SaveSecret(ref share, 0, ref mutatinglength);
				SetLength(ref share, mutatinglength);
				ksi.PrivateValue = (CloneArray(share));
				mutatinglength = 0;
				keyMaterial.SavePublic(ref share, 0, ref mutatinglength);
				SetLength(ref share, mutatinglength);
				keyMaterial.SavePublic(ref share, 0, ref mutatinglength);
				SetLength(ref share, mutatinglength);
				ksi.PublicValue = (CloneArray(share));
				return ksi;
			}
			finally
			{
				object tempObj = keyMaterial;
				FreeAndNil(ref tempObj);
				keyMaterial = (TElECKeyMaterial)tempObj;
			}
		}

		protected internal void SetMode(TSBSSLKeyShareProviderMode Value)
		{
		}

		public TElSSLKeyShareProvider() : base()
		{

			FShares = new ArrayList();
			FCS = new TElSharedResource();

			// Defaults are on-demand mode, two shares per group, and every supported group
			// enabled.
			FMode = TSBSSLKeyShareProviderMode.kspmOnDemand;
			FDepth = 2;

			EnableAllGroups();
		}

		public override void Destroy()
		{

			// Clear runs first because it takes the FCS lock, and FCS is freed just below.
			Clear();

			object tempObj = FCS;
			FreeAndNil(ref tempObj);
			FCS = (TElSharedResource)tempObj;

			tempObj = FShares;
			FreeAndNil(ref tempObj);
			FShares = (ArrayList)tempObj;

			SetLength(ref FEnabledGroups, 0);

			base.Destroy();
		}

		/// <summary>
		/// Tops up the pool so every enabled group holds at least Depth shares. Shares for disabled
		/// groups are counted but never removed, and the pool is read and extended under FCS.
		/// </summary>
		public void Actualize()
		{
			int i, j = default(int);
			int[] shcnt = new int[10];
			// shcnt[j] counts the pooled shares for the group at index j of
			// SB_KSP_SUPPORTED_GROUPS. Shares whose algorithm is not in the table are not counted.
			for (i = 0; i <= 9; i++)
			{
				shcnt[i] = 0;
			}
			FCS.WaitToWrite();
			try
			{
				for (i = 0; i <= FShares.Count - 1; i++)
				{
					TElSSLKeyShareInfo ki = FShares[i] as TElSSLKeyShareInfo;
					for (j = 0; j <= 9; j++)
					{
						if (SB_KSP_SUPPORTED_GROUPS[j] == ki.FKexAlgorithm)
						{
							shcnt[j]++;
							break;
						}
					}
				}
			}
			finally
			{
				FCS.Done();
			}
			// Generation runs after the lock is released, so other threads can take shares in the
			// meantime. Each new share enters the pool through ReleaseKeyShare, which locks once
			// per item. For example, with Depth 2 and one pooled share for an enabled group, one
			// more share is generated.
			for (i = 0; i <= 9; i++)
			{
				if (!IsGroupEnabled(SB_KSP_SUPPORTED_GROUPS[i]))
				{
					continue;
				}
				while (shcnt[i] < FDepth)
				{
					TElSSLKeyShareInfo ki = null;
					if (SB_KSP_SUPPORTED_GROUPS[i] >= 256 && SB_KSP_SUPPORTED_GROUPS[i] <= 260)
					{
						ki = GenerateFFDHEKeyShare(SB_KSP_SUPPORTED_GROUPS[i]);
					}
					else
					{
						ki = GenerateECDHEKeyShare(SB_KSP_SUPPORTED_GROUPS[i]);
					}
					shcnt[i]++;
					ReleaseKeyShare(ki);
				}
			}
		}

		public void Clear()
		{
			FCS.WaitToWrite();
			try
			{
				// The inner finally empties the list even if freeing an entry throws, so freed
				// objects never stay in the pool.
				try
				{
					for (int i = 0; i <= FShares.Count - 1; i++)
					{
						(FShares[i] as TElSSLKeyShareInfo).Free();
					}
				}
				finally
				{
					FShares.Clear();
				}
			}
			finally
			{
				FCS.Done();
			}
		}

		public bool IsGroupSupported(int GroupIndex)
		{
			int i;
			bool ksvResult = false;
			for (i = 0; i <= 9; i++)
			{
				if (GroupIndex == SB_KSP_SUPPORTED_GROUPS[i])
				{
					return true;
				}
			}
			return ksvResult;
		}

		public TElSSLKeyShareInfo GetNextECDHEKeyShare(int GroupIndex)
		{
			// A disabled group fails with 73744 before the pool is touched, even if matching
			// shares are pooled.
			if (!IsGroupEnabled(GroupIndex))
			{
				throw new EElSSLError(73744, "The specified group is disabled");
			}
			int i;
			TElSSLKeyShareInfo ksi = null;
			FCS.WaitToWrite();
			try
			{
				for (i = 0; i <= FShares.Count - 1; i++)
				{
					if ((FShares[i] as TElSSLKeyShareInfo).KexAlgorithm == GroupIndex)
					{
						ksi = FShares[i] as TElSSLKeyShareInfo;
						// Only the first match is taken, and it is removed under the lock, so each
						// pooled share goes to exactly one caller.
						FShares.RemoveAt(i);
						break;
					}
				}
			}
			finally
			{
				FCS.Done();
			}
			// An empty pool for the group is not an error. A new share is generated on the
			// caller's thread and returned without being added to the pool.
			if (ksi == null)
				return GenerateECDHEKeyShare(GroupIndex);
			return ksi;
		}

		public TElSSLKeyShareInfo GetNextFFDHEKeyShare(int GroupIndex)
		{
			if (!IsGroupEnabled(GroupIndex))
			{
				throw new EElSSLError(73744, "The specified group is disabled");
			}
			int i;
			TElSSLKeyShareInfo ksi = null;
			FCS.WaitToWrite();
			try
			{
				for (i = 0; i <= FShares.Count - 1; i++)
				{
					if ((FShares[i] as TElSSLKeyShareInfo).KexAlgorithm == GroupIndex)
					{
						ksi = FShares[i] as TElSSLKeyShareInfo;
						FShares.RemoveAt(i);
						break;
					}
				}
			}
			finally
			{
				FCS.Done();
			}
			if (ksi == null)
				return GenerateFFDHEKeyShare(GroupIndex);
			return ksi;
		}

		public TElSSLKeyShareInfo GetNextKeyShare(int GroupIndex)
		{
			// Groups 256 through 260 go to the FFDHE path. Every other number, supported or not,
			// goes to the ECDHE path and its enabled check.
			if (GroupIndex >= 256 && GroupIndex <= 260)
			{
				return GetNextFFDHEKeyShare(GroupIndex);
			}
			return GetNextECDHEKeyShare(GroupIndex);
		}

		/// <summary>
		/// Adds the share without checking its group or looking for duplicates. From here the pool
		/// owns it, and Clear frees it later.
		/// </summary>
		public void ReleaseKeyShare(TElSSLKeyShareInfo Share)
		{
			FCS.WaitToWrite();
			try
			{
				FShares.Add(Share);
			}
			finally
			{
				FCS.Done();
			}
		}

		public bool IsGroupEnabled(int GroupIndex)
		{
			int i;
			bool ksvResult = false;
			// A null array counts as empty, so no group is enabled.
			for (i = 0; i <= ((FEnabledGroups == null) ? 0 : (FEnabledGroups.Length)) - 1; i++)
			{
				if (FEnabledGroups[i] == GroupIndex)
				{
					return true;
				}
			}
			return ksvResult;
		}

		public void EnableGroup(int GroupIndex)
		{
			// Only numbers in SB_KSP_SUPPORTED_GROUPS are accepted. Any other number fails with
			// 73743.
			if (!IsGroupSupported(GroupIndex))
			{
				throw new EElSSLError(73743, "Group is not supported");
			}
			// Appending only when the group is absent keeps the list free of duplicates.
			if (!IsGroupEnabled(GroupIndex))
			{
				int len = (FEnabledGroups == null) ? 0 : (FEnabledGroups.Length);
				SetLength(ref FEnabledGroups, len + 1);
				FEnabledGroups[len] = GroupIndex;
			}
		}

		public void DisableGroup(int GroupIndex)
		{
			if (!IsGroupSupported(GroupIndex))
			{
				throw new EElSSLError(73743, "Group is not supported");
			}
			int n = (FEnabledGroups == null) ? 0 : (FEnabledGroups.Length);
			int i;
			for (i = 0; i <= n - 1; i++)
			{
				if (FEnabledGroups[i] == GroupIndex)
				{
					// Removes the first occurrence by shifting later entries left and shrinking
					// the array by one, so [a, b, c] without b becomes [a, c]. An absent group
					// leaves the list unchanged.
					for (int j = i; j <= n - 2; j++)
					{
						FEnabledGroups[j] = FEnabledGroups[j + 1];
					}
					SetLength(ref FEnabledGroups, n - 1);
					break;
				}
			}
		}

		public void EnableAllGroups()
		{
			// Replaces the list with all ten supported groups in table order, discarding any
			// earlier order.
			SetLength(ref FEnabledGroups, 10);
			for (int i = 0; i <= 9; i++)
			{
				FEnabledGroups[i] = SB_KSP_SUPPORTED_GROUPS[i];
			}
		}

		public void DisableAllGroups()
		{
			SetLength(ref FEnabledGroups, 0);
		}

		public TSBSSLKeyShareProviderMode Mode
		{
			get
			{
				return FMode;
			}
			set
			{
				SetMode(value);
			}
		}

		public int Depth
		{
			get
			{
				return FDepth;
			}
			set
			{
				// No range check is made. A Depth of 0 or below makes Actualize generate nothing.
				FDepth = value;
			}
		}
	}
}
