/*
 * Lets list sorting use TElCookie.CompareTo, so cookies with deeper paths come first, followed by
 * names and then domains in descending order.
 */
namespace SBCookieMgr
{
	using System;
	using System.Collections;

	using SBX509;
	using SBUtils;
	using SBLists;
	using SBMath;

	using SBCrypto;
	using SBPKCS10;

	using SBConstants;
	using SBTypes;
	using SBStrUtils;
	using SBEncoding;
	using SBRandom;
	using SBEncryptionAlgorithms;
	using SBHashFunction;
	using SBMessageDigest;
	using SBPublicKeyAlgorithms;

	using SBSharedResource;
	using SBASN1;
	using SBPEM;
	using SBPKCS5;

	using SBASN1Tree;
	using SBPKCS1;
	using SBPKCS8;

	using SBMACAlgorithms;
	using SBKeyedMAC;
	using SBHMAC;
	using SBMessages;

	internal class TElCookieComparer : System.Collections.IComparer
	{
		public int Compare(object Item1, object Item2)
		{
			// Item1 must be a TElCookie; Item2 is passed on as it is, and CompareTo casts it.
			int result = (Item1 as TElCookie).CompareTo(Item2);
			return result;
		}
	}
}
