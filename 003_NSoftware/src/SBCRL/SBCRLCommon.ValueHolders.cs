/*
 * Declares six internal static classes, each holding one static Value field that any code in the
 * assembly can read or overwrite; they keep no other state and need no call order.
 */
#pragma warning disable 1591

using System.IO.Compression;
using SBASN1;
using SBASN1Tree;
using SBUtils;
using SBStrUtils;
using SBPublicKeyCrypto;
using SBX509;
using SBSharedResource;
using SBRDN;
using SBAlgorithmIdentifier;
using SBLDAP;
using SBMessages;
using SBSendReceive;
using SBConstants;
using SBSimpleBTree;
using SBCryptoProv;
using SBGOSTCrypto;
using SBBinaryTreeBase;
using SBURI;
using SBStopWatch;
using SBHTTPAuth;
using SBHTTP;
using SBHTTPCommon;
using SBHTTPConnections;
using SBQueue;
using SBHTTPClient;
using SBESTConstants;
using SBESTCommon;
using SBESTClient;
using SBLDAPUtils;
using SBX509Base;
using SBX509Store;
using SBSmartCardCrypto;
using SBX509Ext;

namespace SBCRL
{
	internal static class TSBCRLFileFormat
	{
		/// <summary>
		/// Starts at 0, as the other int holders do by default; the extension holder starts as
		/// null.
		/// </summary>
		public static int Value = 0;
	}
	
	internal static class TElCRLExtension
	{
		/// <summary>
		/// Being static, this one reference is shared by every caller and thread that touches it.
		/// </summary>
		public static TElCustomExtension Value;
	}
	
	internal static class TSBCRLExtension
	{
		public static int Value;
	}
	
	internal static class TSBCRLExtensions
	{
		public static int Value;
	}
	
	internal static class TSBCRLEntryExtension
	{
		public static int Value;
	}
	
	internal static class TSBCRLEntryExtensions
	{
		public static int Value;
	}
}
