/*
 * Implements the XOAUTH2 SASL client. The first ProcessChallenge call sends the user name and
 * bearer token in one message and marks the exchange complete; any later call treats the challenge
 * as a JSON error report from the server. That later path never returns normally. It throws
 * EElSASLError 47702 when the data is not a JSON object with a status value, and 47703 carrying
 * the status otherwise. UserName and AccessToken are kept through the base indexer.
 */
using System.Runtime.CompilerServices;
using SBSASLCommon;
using SBConstants;
using SBJSON;
using SBDumper;
using SBUtils;
using SBStrUtils;
using SBRndGen;
using SBUITypes;
using SBPEM;
using SBASN1Tree;
using SBSymmetricCrypto;
using SBRandom;
using SBMath;
using SBRSA;
using SBRSAUtils;
using SBTimeValidation;
using SBTSPCommon;
using SBSP800_38BConst;
using SBSP800_38B;
using SBAES;
using SBCMAC;
using SBHash;
using SBECCUtils;
using SBECC;
using SBECCConst;
using SBPKIConst;
using SBPublicKeyCrypto;
using SBHTTPSConstants;
using SBUTF;
using SBLog;
using SBLists;
using SBBaseClasses;
using SBStringList;
using SBLDAPConstants;
using SBGOST28147Constants;
using SBCryptoProv;
using SBHashFunction;
using SBPasswordBasedEncryption;
using SBMessageDigestEncryption;
using SBDigestInfoCrypto;
using SBPEMUtils;
using SBTCPCustom;
using SBSockets;
using SBHTTPS;
using SBTypeNetworkDiscovery;
using SBX509Extensions;
using SBX509;
using SBPFXCommon;
using SBPFX;
using SBPFXUtils;
using SBPKCS12;
using SBPKCS12Utils;
using SBNCrypto;
using SBNCryptoUtils;
using SBAppRes;
using SBX509Utils;
using SBDataCoding;
using SBExprParser;
using SBJSONUI;
using SBPListSets;
using SBCsr;
using SBCertValidation;
using SBGeneralizedTime;
using SBOCSP;
using SBCustomCertStorage;
using SBAudit;
using SBWinCertStorage;
using SBEncryption;
using SBBinaryReader;
using SBUniProvider;
using SBSharedResource;
using SBKAZTS;
using SBASN1;
using SBASN1Utils;

namespace SBSASL
{
	public class TElSASLXOAuth2Client : TElSASLClient
	{
		/// <summary>
		/// Set by the first response; from then on every challenge is handled as a server error
		/// reply.
		/// </summary>
		internal bool FComplete;

		internal string GetAccessToken()
		{
			string result = this["AccessToken"];
			return result;
		}

		internal string GetUserName()
		{
			string result = this["UserName"];
			return result;
		}

		internal void SetAccessToken(string Value)
		{
			this["AccessToken"] = Value;
		}

		internal void SetUserName(string Value)
		{
			this["UserName"] = Value;
		}

		protected internal override bool GetComplete()
		{
			bool result = FComplete;
			return result;
		}

		protected internal override string GetMechanismName()
		{
			string result = "XOAUTH2";
			return result;
		}

		public TElSASLXOAuth2Client() : base()
		{
			FComplete = false;
		}

		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			if (!FComplete)
			{
				string UserName = RequestValue("UserName");
				string AccessToken = RequestValue("AccessToken");
                // Fields are separated by a 0x01 character and the message ends with two of them,
                // so user u1 and token t9 give user=u1, 0x01, auth=Bearer t9, 0x01, 0x01.
                string str = "user=" + UserName + "\u0001auth=Bearer " + AccessToken + "\u0001\u0001";
				// The local strings are released once the message text is built.
				SBUtils.__Global.ReleaseString(ref UserName);
				SBUtils.__Global.ReleaseString(ref AccessToken);
				Response = SBUtils.__Global.BytesOfString(str);
				SBUtils.__Global.ReleaseString(ref str);
				FComplete = true;
			}
			else
			{
                SBJSON.TElJsonEntity json;
                try
				{
					json = SBJSON.TElJsonEntity.Read(Challenge);
				}
				catch (System.Exception E)
                {
					// A parse failure is logged to the global dumper only when one exists and its
					// level is nonzero; it is then replaced by a 47702 error.
					if (SBDumper.__Global.Dumper != null && (int)SBDumper.__Global.Dumper.Level != 0)
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Base", "SBSASL", 
                            "TElSASLXOAuth2Client", "ProcessChallenge", E);
					throw new EElSASLError(47702, "Failed to parse server response");
				}
				// The parsed JSON is freed in the finally block, whichever error is thrown.
				try
                {
					// Non-object JSON and objects without status are both reported as 47702. A
					// status that is present always ends in 47703, so status 400 gives
					// "Authentication failed with status 400".
					if (!(json is SBJSON.TElJsonObject) || !((json as SBJSON.TElJsonObject).ValueExists("status")))
						throw new EElSASLError(47702, "Failed to parse server response");
					int status = (int)(json as SBJSON.TElJsonObject).GetIntegerValue("status");
					throw new EElSASLError(47703, string.Format("Authentication failed with status {0}", status));
				}
				finally { object JsonObj = json; SBUtils.__Global.FreeAndNil(ref JsonObj); json = (SBJSON.TElJsonEntity)JsonObj; }
			}
		}
		
		public string AccessToken
		{
			get { return GetAccessToken(); }
			set { SetAccessToken(value); }
		}

		public string UserName
        {
			get { return GetUserName(); }
			set { SetUserName(value); }
		}

		public class MetaClass : TElSASLClient.MetaClass
		{
			public static readonly MetaClass Instance;
			
			protected MetaClass() : base()
			{
			}

			static MetaClass()
            {
				Instance = new MetaClass();
			}

			public override System.Type ActualType()
            {
				return typeof(TElSASLXOAuth2Client);
			}

			public override object @new()
            {
				return new TElSASLXOAuth2Client();
			}
		}

		public override TElSASLClient.MetaClass GetMetaClass()
		{
			return TElSASLXOAuth2Client.MetaClass.Instance;
		}
	}
}
