/*
 * Callbacks that append a native UTF-16 store name to the TElStringList reached through the
 * GCHandle passed as pvArg, returning 1 on every call.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using SBWinCertStorage;


using SBCustomCertStorage;
using SBUtils;
using SBConstants;
using SBCertStorage;
using SBProviderInterfaces;
using SBX509;
using SBAlgorithm;
using SBStringList;



namespace SBWinCertStorage
{
	public static partial class __Global
	{

		internal static uint CBF(IntPtr pvSystemStore, uint dwFlags, IntPtr pStoreInfo, IntPtr pvReserved, IntPtr pvArg) {
			GCHandle hand = (GCHandle)pvArg;
			// A handle that is no longer allocated skips the add and still returns 1.
			if (hand.IsAllocated) {
				(hand.Target as TElStringList).Add(Marshal.PtrToStringUni(pvSystemStore));
			}
			return 1U;
		}
		
		/// <summary>
		/// Reads the name from pwszStoreName instead of pvSystemStore.
		/// </summary>
		internal static uint CBFPhysical(IntPtr pvSystemStore, uint dwFlags, IntPtr pwszStoreName, IntPtr pStoreInfo, IntPtr pvReserved, IntPtr pvArg) {
			GCHandle hand = (GCHandle)pvArg;
			if (hand.IsAllocated) {
				(hand.Target as TElStringList).Add(Marshal.PtrToStringUni(pwszStoreName));
			}
			return 1U;
		}
	}
}
