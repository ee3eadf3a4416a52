/*
 * Declares an internal static class holding a single mutable public static short field that starts
 * at zero.
 */
using SBSimpleSerial;
using SBPEM;
using SBX509;
using SBASN1Tree;
using SBASN1;
using SBBlowfish;
using SBTwofish;
using SBCustomCertStorage;
using SBRDN;
using SBEncryptedPK;
using SBPKCS12;
using SBPublicKeyCert;
using SBAES;
using SBHMAC;
using SBRSA;
using SBUtils;
using SBConstants;
using SBRijndael;
using SBPGPKeys;
using SBPGPKR;
using SBPGPKeyHkp;

using SBMD;

using SBSHA;
using SBPK11897;
using SBDSA;
using SBPGPKeyB64;

using SBNameSpaceManager;

using SBRandomBase;

using SBCRC;

using SBECC;

using SBSSLCommon;

using SBASN1Template;

using SBDHKR;

using SBALKHelpers;

using SBDSACommon;

using SBXMLAHelpers;

using SBTimestampAPI;

using SBXMLBase;

using SBXMLUtils;

using SBXMLDefs;

using SBXMLEnc;

using SBXMLCore;

using SBXMLWSSEHelpers;

namespace SBXMLWSSCore
{
	internal static class TElXMLWSSESecurityTokenReferenceType
	{

		/// <summary>
		/// The field is public and not readonly, so any code in the assembly can change it.
		/// </summary>
		public static short hgr = 0;
	}
}
