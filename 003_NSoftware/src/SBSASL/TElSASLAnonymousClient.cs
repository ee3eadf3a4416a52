/*
 * Implements the ANONYMOUS SASL mechanism as a two-call exchange counted by FStep. The first
 * ProcessChallenge call returns an empty response and moves to step 1. The second call sends the
 * AuthID text as UTF-8, or an empty response when that text is empty, and moves to step 2, after
 * which GetComplete reports true. Later calls return an empty response and change nothing. AuthID
 * is stored through the base class indexer under the key AuthID.
 */
using System;
using SBSASLCommon;
using SBConstants;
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
using SBDumper;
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
using SBTCPCustom;
using SBSockets;
using SBX509Utils;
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
	public class TElSASLAnonymousClient : TElSASLClient
	{
		/// <summary>
		/// 0 before any challenge, 1 after the initial empty response, 2 once AuthID has been sent.
		/// </summary>
		internal int FStep;

		internal string GetAuthID()
		{
			string result = this["AuthID"];
			return result;
		}

		internal void SetAuthID(string AValue)
		{
			this["AuthID"] = AValue;
		}

		protected internal override bool GetComplete()
		{
			bool result = FStep > 1;
			return result;
		}

		protected internal override string GetMechanismName()
		{
			string result = "ANONYMOUS";
			return result;
		}

		public TElSASLAnonymousClient() : base()
		{
			FStep = 0;
		}

		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			Response = null;
			// Response starts as an empty array, so every path returns a non-null result.
			SBUtils.__Global.SetLength(ref Response, 0);
			if ( FStep == 0 )
			{
				FStep++;
			}
			else if ( FStep == 1 )
			{
				// The AuthID text from RequestValue is encoded as UTF-8; guest, for example,
				// yields five bytes, which are copied into Response.
				byte[] TmpData = SBStrUtils.__Global.StrToUTF8(RequestValue("AuthID"));
				int Len = SBUtils.__Global.Length(TmpData);
				if ( Len > 0 )
				{
					SBUtils.__Global.SetLength(ref Response, Len);
					SBUtils.__Global.SBMove(TmpData, 0, Response, 0, Len);
				}
				FStep++;
			}
		}

		public string AuthID
		{
			get { return GetAuthID(); }
			set { SetAuthID(value); }
		}

		/// <summary>
		/// Type descriptor whose shared Instance reports TElSASLAnonymousClient and creates new
		/// instances of it, for callers typed against TElSASLClient.MetaClass.
		/// </summary>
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
				return typeof(TElSASLAnonymousClient);
			}

			public override object @new()
			{
				return new TElSASLAnonymousClient();
			}
		}

		public override TElSASLClient.MetaClass GetMetaClass()
		{
			return TElSASLAnonymousClient.MetaClass.Instance;
		}
	}
}
