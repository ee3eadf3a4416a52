/*
 * Holds one revocation entry record: its serial number, revocation date and a 64-bit offset and
 * length pair. The constructor sets them to an empty array, an empty date and zeros, and the class
 * adds nothing to the base disposal.
 */
#pragma warning disable 1591

using System;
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
using SBBaseClasses;

namespace SBCRL
{
	public class TElRevocationItemInfo : SBBaseClasses.TSBDisposableBase
	{
		
		protected internal byte[] FSerialNumber;
		protected internal DateTime FRevocationDate = new DateTime();
		/// <summary>
		/// Start at 0 and are not set anywhere in this class.
		/// </summary>
		protected internal long FOffset = 0;
		protected internal long FLength = 0;
		
		public TElRevocationItemInfo()
		{
			FSerialNumber = SBUtils.__Global.EmptyArray();
			FRevocationDate = SBUtils.__Global.EmptyDateTime();
			FOffset = 0;
			FLength = 0;
		}
		
		override public void Destroy()
		{
			base.Destroy();
		}
	}
}
