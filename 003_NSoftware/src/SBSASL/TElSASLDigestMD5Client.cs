/*
 * Implements the client side of DIGEST-MD5: it answers one server challenge with a computed digest
 * response and then caches that response. ProcessChallenge parses the challenge into name/value
 * pairs with ParseParamsLine, looks fields up with GetParamsPos and keeps the client nonce and
 * nonce count across calls. It builds HA1, HA2 and the final response hash with one hash object
 * that is reset between stages. HTTPAuth switches between HTTP-style output (uri=, quoted
 * response, method-based HA2) and SASL-style output (digest-uri=, AUTHENTICATE-based HA2).
 */
using System;
using SBUtils;
using SBStrUtils;
using SBRndGen;
using SBSASLCommon;
using SBConstants;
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
using SBLists;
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
	public class TElSASLDigestMD5Client : TElSASLClient
	{
		/// <summary>
		/// Incremented once per built response; together with FMore it decides GetComplete.
		/// </summary>
		internal int FStep;
		internal bool FMore;
		/// <summary>
		/// 1-based index into HTTPCommandStrings; 0 selects FCRequest instead.
		/// </summary>
		internal int FReqMethod;
		/// <summary>
		/// Last server nonce seen; a different nonce resets FCNonceCount and regenerates FCNonce.
		/// </summary>
		internal string FSNonce;
		internal string FCNonce;
		internal int FCNonceCount;
		internal string FCRequest;
		/// <summary>
		/// Copy of the last response; once it is non-empty, ProcessChallenge returns it for every
		/// later challenge without parsing.
		/// </summary>
		internal byte[] FCached;
		internal bool FHTTPAuth;

		/// <summary>
		/// Splits on commas, skips empty tokens and keeps only the pieces that StringSplitPV splits
		/// into a name and a value, trimming both. A value longer than three characters and wrapped
		/// in double quotes loses the quotes, so realm="home" gives Name realm and Value home.
		/// </summary>
		internal SBLists.ArrayList ParseParamsLine(string Params)
		{
			SBLists.ArrayList result = default(SBLists.ArrayList);
			string TmpStr = null;
			result = new SBLists.ArrayList();

			SBStringList.TElStringTokenizer SplitTokenizer = new SBStringList.TElStringTokenizer();
			try
			{
				SplitTokenizer.ReturnEmptyTokens = false;
				SplitTokenizer.Delimiters = ",";
				SplitTokenizer.SourceString = Params;
				while ( SplitTokenizer.GetNext(ref TmpStr) )
				{
					string ParamName; string ParamValue;
					if ( SBStrUtils.__Global.StringSplitPV(TmpStr, out ParamName, out ParamValue) )
					{
						ParamRecord AddPair = new ParamRecord();
						AddPair.Name = ParamName.Trim();
						AddPair.Value = ParamValue.Trim();
						if ( AddPair.Value.Length > 3 && AddPair.Value.Substring(0, 1) == "\""
							&& AddPair.Value.Substring(AddPair.Value.Length - 1, 1) == "\"" )
							AddPair.Value = AddPair.Value.Substring(1, AddPair.Value.Length - 2);
						result.Add(AddPair);
					}
				}
			}
			finally { object TokenizerObj = SplitTokenizer; SBUtils.__Global.FreeAndNil(ref TokenizerObj); SplitTokenizer = (SBStringList.TElStringTokenizer)TokenizerObj; }
			return result;
		}

		/// <summary>
		/// Case-insensitive linear search that returns the index of the first pair named ParamName,
		/// or -1 when none matches; Params is not modified.
		/// </summary>
		internal int GetParamsPos(string ParamName, ref SBLists.ArrayList Params)
		{
			int result = 0;
			while ( result < Params.Count && (Params[result] as ParamRecord).Name.ToLower() != ParamName.ToLower() )
				result++;
			if ( result == Params.Count )
				result = -1;
			return result;
		}

		internal string GetPassword()
		{
			string result = this["Password"];
			return result;
		}

		internal string GetUserName()
		{
			string result = this["UserName"];
			return result;
		}

		internal string GetURI()
		{
			string result = this["URI"];
			return result;
		}

		internal void SetPassword(string AValue)
		{
			this["Password"] = AValue;
		}

		internal void SetUserName(string AValue)
		{
			this["UserName"] = AValue;
		}

		internal void SetURI(string AValue)
		{
			this["URI"] = AValue;
		}

		protected internal override bool GetComplete()
		{
			bool result = FStep >= 1 && !FMore;
			return result;
		}

		protected internal override string GetMechanismName()
		{
			string result = "DIGEST-MD5";
			return result;
		}

		public TElSASLDigestMD5Client() : base()
		{
			FStep = 0;
			FMore = true;
			FReqMethod = 1;
			FCNonce = "";
			FSNonce = "";
			FCNonceCount = 0;
			FCRequest = "";
			FCached = SBUtils.__Global.EmptyArray();
			FHTTPAuth = true;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FSNonce);
			SBUtils.__Global.ReleaseString(ref FCNonce);
			SBUtils.__Global.ReleaseString(ref FCRequest);
			SBUtils.__Global.ReleaseArray(ref FCached);
			base.Destroy();
		}

		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			byte[] TmpData = null;
			// Once a response exists, a copy of it is returned, so later challenges leave the
			// reply and the nonce count unchanged, even when they carry a new nonce.
			if ( SBUtils.__Global.Length(FCached) > 0 )
			{
				Response = SBStrUtils.__Global.SBCopy(FCached);
				return;
			}
			string TmpString = SBUtils.__Global.StringOfBytes(Challenge);
			SBLists.ArrayList Params = ParseParamsLine(TmpString);
			string Res = "username=\"" + UserName + "\", ";
			int I = GetParamsPos("realm", ref Params);
			// realm and nonce are required; without either, Response is null, no state changes and
			// the client stays incomplete.
			if ( I == -1 )
			{
				Response = null;
				return;
			}
			Res += "realm=\"" + (Params[I] as ParamRecord).Value + "\", ";
			I = GetParamsPos("nonce", ref Params);
			if ( I == -1 )
			{
				Response = null;
				return;
			}
			Res += "nonce=\"" + (Params[I] as ParamRecord).Value + "\", ";
			// A new server nonce starts a fresh count at 1 and a fresh 4-byte random client nonce.
			// That nonce is turned into text, lower-cased and left-padded with 0 to at least 8
			// characters.
			if ( FSNonce != (Params[I] as ParamRecord).Value )
			{
				FSNonce = (Params[I] as ParamRecord).Value;
				FCNonceCount = 1;
				SBUtils.__Global.SetLength(ref TmpData, 4);
				SBRandom.__Global.SBRndGenerate(TmpData, 0, 4);
				FCNonce = SBUtils.__Global.BinaryToString(TmpData).ToLower();
				while ( FCNonce.Length < 8 )
					FCNonce = "0" + FCNonce;
			}
			else
				FCNonceCount++;
			if ( HTTPAuth )
				Res += "uri=\"" + RequestURI + "\", ";
			else
				Res += "digest-uri=\"" + RequestURI + "\", ";
			I = GetParamsPos("opaque", ref Params);
			if ( I >= 0 )
				Res += "opaque=\"" + (Params[I] as ParamRecord).Value + "\", ";
			I = GetParamsPos("qop", ref Params);
			string Qop = "";
			if ( I != -1 )
			{
				// Prefers auth when it appears as an entry in the offered list: auth-int,auth
				// becomes auth-int,auth, which contains "auth,", so auth is chosen. Otherwise the
				// first comma-separated entry is used, or the whole value when there is no comma,
				// so auth-conf stays auth-conf.
				if ( ((Params[I] as ParamRecord).Value + ",").IndexOf("auth,") >= 0 )
					Qop = "auth";
				else if ( (Params[I] as ParamRecord).Value.IndexOf(',') >= 0 )
					Qop = (Params[I] as ParamRecord).Value.Substring(0, (Params[I] as ParamRecord).Value.IndexOf(','));
				else
					Qop = (Params[I] as ParamRecord).Value;
			}
			string A1 = SBStrUtils.__Global.EmptyString;
			string HA1 = SBStrUtils.__Global.EmptyString;
			string HA2 = SBStrUtils.__Global.EmptyString;
			string ResponseHash = SBStrUtils.__Global.EmptyString;
			// One hash object serves all three stages; Reset runs before each new stage, and the
			// object is freed once the response hash is taken.
			SBHashFunction.TElHashFunction Hash = new SBHashFunction.TElHashFunction(28930, (SBCryptoProv.TElCustomCryptoProvider)null);
			I = GetParamsPos("realm", ref Params);
			// HA1 starts as the hash of user:realm:password, for example user1:home:secret,
			// rendered as lower-case text.
			A1 = UserName + ":" + (Params[I] as ParamRecord).Value + ":" + Password;
			Hash.Update(SBUtils.__Global.BytesOfString(A1), 0, A1 != null ? A1.Length : 0);
			TmpData = Hash.Finish();
			HA1 = SBUtils.__Global.BinaryToString(TmpData).ToLower();
			I = GetParamsPos("algorithm", ref Params);
			// For md5-sess, HA1 is recomputed over the raw first digest bytes followed by
			// :nonce:cnonce, so FCNonce must be settled before this point. Only HTTP mode echoes
			// the algorithm field.
			if ( I != -1 && (Params[I] as ParamRecord).Value.ToLower() == "md5-sess" )
			{
				if ( FHTTPAuth )
					Res += "algorithm=\"" + (Params[I] as ParamRecord).Value + "\", ";
				I = GetParamsPos("nonce", ref Params);
				A1 = ":" + (Params[I] as ParamRecord).Value + ":" + FCNonce;
				Hash.Reset();
				Hash.Update(TmpData);
				Hash.Update(SBUtils.__Global.BytesOfString(A1), 0, A1 != null ? A1.Length : 0);
				HA1 = SBUtils.__Global.BinaryToString(Hash.Finish()).ToLower();
			}
			Hash.Reset();
			// HA2 input: HTTP mode uses method:uri, and RequestMethod 2, for example, takes
			// HTTPCommandStrings[1]. SASL mode uses AUTHENTICATE:uri, adds a colon and 32 zeros
			// for auth-int and auth-conf, and uses an empty string when no qop was chosen.
			if ( HTTPAuth )
			{
				if ( RequestMethod != 0 )
					A1 = SBHTTPSConstants.__Global.HTTPCommandStrings[RequestMethod - 1] + ":" + RequestURI;
				else
					A1 = FCRequest + ":" + RequestURI;
			}
			else if ( SBStrUtils.__Global.LowerCase(Qop) == "auth" )
				A1 = "AUTHENTICATE:" + RequestURI;
			else if ( SBStrUtils.__Global.LowerCase(Qop) == "auth-int" || SBStrUtils.__Global.LowerCase(Qop) == "auth-conf" )
				A1 = "AUTHENTICATE:" + RequestURI + ":00000000000000000000000000000000";
			else
				A1 = SBStrUtils.__Global.EmptyString;
			TmpData = SBUtils.__Global.BytesOfString(A1);
			Hash.Update(TmpData);
			SBUtils.__Global.ReleaseArray(ref TmpData);
			HA2 = SBUtils.__Global.BinaryToString(Hash.Finish()).ToLower();
			Hash.Reset();
			// The response hash input is HA1:nonce:, then nc:cnonce:qop: only when a qop was
			// chosen, then HA2; ColonData holds the single colon reused between fields.
			A1 = ":";
			TmpData = SBUtils.__Global.BytesOfString(HA1);
			Hash.Update(TmpData, 0, TmpData != null ? TmpData.Length : 0);
			SBUtils.__Global.ReleaseArray(ref TmpData);
			byte[] ColonData = SBUtils.__Global.BytesOfString(A1);
			Hash.Update(ColonData, 0, ColonData != null ? ColonData.Length : 0);
			I = GetParamsPos("nonce", ref Params);
			TmpData = SBUtils.__Global.BytesOfString((Params[I] as ParamRecord).Value);
			Hash.Update(TmpData, 0, TmpData != null ? TmpData.Length : 0);
			SBUtils.__Global.ReleaseArray(ref TmpData);
			Hash.Update(ColonData, 0, ColonData != null ? ColonData.Length : 0);
			if ( Qop != "" )
			{
				// nc is FCNonceCount in decimal, left-padded with zeros to 8 characters, so 1
				// becomes 00000001; the same text goes into the hash and into the nc field.
				string ConvertedNonceCount = SBStrUtils.__Global.IntToStr(FCNonceCount);
				while ( ConvertedNonceCount.Length < 8 )
					ConvertedNonceCount = "0" + ConvertedNonceCount;
				TmpData = SBUtils.__Global.BytesOfString(ConvertedNonceCount);
				Hash.Update(TmpData, 0, TmpData != null ? TmpData.Length : 0);
				SBUtils.__Global.ReleaseArray(ref TmpData);
				Hash.Update(ColonData, 0, ColonData != null ? ColonData.Length : 0);
				TmpData = SBUtils.__Global.BytesOfString(FCNonce);
				Hash.Update(TmpData, 0, TmpData != null ? TmpData.Length : 0);
				SBUtils.__Global.ReleaseArray(ref TmpData);
				Hash.Update(ColonData, 0, ColonData != null ? ColonData.Length : 0);
				TmpData = SBUtils.__Global.BytesOfString(Qop);
				Hash.Update(TmpData, 0, TmpData != null ? TmpData.Length : 0);
				SBUtils.__Global.ReleaseArray(ref TmpData);
				Hash.Update(ColonData, 0, ColonData != null ? ColonData.Length : 0);
				Res += "qop=" + Qop + ", ";
				Res += "cnonce=\"" + FCNonce + "\"" + ", ";
				Res += "nc=" + ConvertedNonceCount + ", ";
			}
			SBUtils.__Global.ReleaseArray(ref ColonData);
			TmpData = SBUtils.__Global.BytesOfString(HA2);
			Hash.Update(TmpData, 0, TmpData != null ? TmpData.Length : 0);
			SBUtils.__Global.ReleaseArray(ref TmpData);
			ResponseHash = SBUtils.__Global.BinaryToString(Hash.Finish()).ToLower();
			Object TempObj = Hash;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			Hash = (SBHashFunction.TElHashFunction)TempObj;
			// HTTP mode quotes the response value; SASL mode writes it bare.
			if ( FHTTPAuth )
				Res += "response=\"" + ResponseHash + "\"";
			else
				Res += "response=" + ResponseHash;
			Response = SBUtils.__Global.BytesOfString(Res);
			// Caching the reply and clearing FMore makes GetComplete true after this call and
			// sends any later challenge to the cached copy.
			FCached = SBStrUtils.__Global.SBCopy(Response);
			FMore = false;
			FStep++;
		}
		
		public string Password
		{
			get { return GetPassword(); }
			set { SetPassword(value); }
		}

		public string UserName
		{
			get { return GetUserName(); }
			set { SetUserName(value); }
		}

		public string RequestURI
		{
			get { return GetURI(); }
			set { SetURI(value); }
		}

		public int RequestMethod
		{
			get
			{
				return FReqMethod;
			}
			set
			{
				FReqMethod = value;
			}
		}

		public string CustomRequestMethod
		{
			get
			{
				return FCRequest;
			}
			set
			{
				FCRequest = value;
			}
		}

		/// <summary>
		/// Default true; set it to false for SASL-style fields and an AUTHENTICATE-based HA2.
		/// </summary>
		public bool HTTPAuth
		{
			get
			{
				return FHTTPAuth;
			}
			set
			{
				FHTTPAuth = value;
			}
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

			public override Type ActualType()
			{
				return typeof(TElSASLDigestMD5Client);
			}

			public override object @new()
			{
				return new TElSASLDigestMD5Client();
			}
		}

		public override TElSASLClient.MetaClass GetMetaClass()
		{
			return TElSASLDigestMD5Client.MetaClass.Instance;
		}
	}
}
