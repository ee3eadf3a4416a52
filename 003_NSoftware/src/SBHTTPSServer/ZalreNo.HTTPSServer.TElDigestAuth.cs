/*
 * Checks HTTP Digest authentication (RFC 2617 style) with the hash that MD5Algorithm selects. Init
 * parses the client's comma-separated Authorization parameters into fields. The caller then sets
 * RequestMethod, and Password or a precomputed HA1. CalcHash then combines HA1, the nonce, the
 * optional qop values and the hash of method:URI into the expected digest. The caller can compare
 * that digest with Response, which holds the client's value.
 */
using SBUtils;
using SBStrUtils;
using SBBaseClasses;
using SBCryptoProv;
using SBHashFunction;

namespace SBHTTPSServer
{
	internal class TElDigestAuth : TSBDisposableBase
	{
		/// <summary>
		/// Algorithm identifier passed to each TElHashFunction created in this class.
		/// </summary>
		private const int MD5Algorithm = 28930;
		
		protected internal string FUserName;
		
		protected internal string FPassword;
		
		protected internal string FResponse;
		
		
		protected internal string FNonce;
		
		protected internal string FOpaque;
		
		protected internal string FcNonce;
		
		protected internal string FcNonceCount;
		
		protected internal string FRealm;
		
		protected internal string FRequestMethod;
		
		protected internal string FRequestURI;
		
		protected internal string FQop;
		
		/// <summary>
		/// HA1 is the hash of "Username:Realm:Password"; CalcHash falls back to it when no
		/// precomputed HA1 is supplied.
		/// </summary>
		public static string CalcHA1(string Username, string Realm, string Password)
		{
			string Result = null;
			
			TElHashFunction HashFunction;
			
			byte[] Hash;
			
			string Data = null;
			
			HashFunction = new TElHashFunction(MD5Algorithm, (TElCustomCryptoProvider)null);
			try
			{
				HashFunction.Reset();

				Data = Username + ":" + Realm + ":" + Password;
				HashFunction.Update(SBUtils.__Global.BytesOfString(Data));
				Hash = HashFunction.Finish();
				Result = SBUtils.__Global.BinaryToString(Hash);

				return Result;
			}
			finally
			{
				{
					// FreeAndNil takes an object by ref, so the hash function goes through a
					// temporary and the cast back leaves the local nil.
					object HashObj = HashFunction;
					
					SBUtils.__Global.FreeAndNil( ref HashObj);
					HashFunction = (TElHashFunction) HashObj;
				}
			}
		}
		
		/// <summary>
		/// Releases every string field, including the password, before the base cleanup.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString( ref FUserName);
			SBUtils.__Global.ReleaseString( ref FPassword);
			SBUtils.__Global.ReleaseString( ref FResponse);
			
			SBUtils.__Global.ReleaseString( ref FNonce);
			SBUtils.__Global.ReleaseString( ref FOpaque);
			SBUtils.__Global.ReleaseString( ref FcNonce);
			SBUtils.__Global.ReleaseString( ref FcNonceCount);
			SBUtils.__Global.ReleaseString( ref FRealm);
			SBUtils.__Global.ReleaseString( ref FRequestMethod);
			SBUtils.__Global.ReleaseString( ref FRequestURI);
			SBUtils.__Global.ReleaseString( ref FQop);
			
			base.Destroy();
		}

		public string Nonce
		{
			get
			{
				return FNonce;
			}
			set
			{
				FNonce = value;
			}
		}

		/// <summary>
		/// Later duplicates of a key overwrite earlier ones, and unknown keys such as algorithm are
		/// ignored; missing keys leave their fields unchanged.
		/// </summary>
		public void Init(string UserParams)
		{
			int I;
			
			int F;
			
			string Param = null;
			string Key;
			string Value;
			
			F = 0;
			
			for (I = 1; I <= ((UserParams != null) ? UserParams.Length : 0); I++)
			{
				if ((I == ((UserParams != null) ? UserParams.Length : 0) + 0) || (UserParams[I] == ','))
				{
					Param = SBStrUtils.__Global.StringSubstring(UserParams, F, I - F);
					SBStrUtils.__Global.StringSplitPV(Param, out Key, out Value, '=');
					Value = SBStrUtils.__Global.StringTrim(Value);
					
					// The length of at least 3 means a quoted empty value like "" keeps its
					// quotes, while "abc" becomes abc.
					if (((Value != null) ? Value.Length : 0) >= 3 && Value[0] == '"' && Value[((Value != null) ? Value.Length : 0) - 1] == '"')
					{
						Value = SBStrUtils.__Global.StringSubstring(Value, 1, ((Value != null) ? Value.Length : 0) - 2);
					}
					
					// Key matching ignores case, so Nonce, NONCE and nonce all fill FNonce.
					Key = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringToUpper(Key));
					if (Key == "USERNAME")
						FUserName = Value;
					else if (Key == "RESPONSE")
						FResponse = Value;
					else if (Key == "NONCE")
						FNonce = Value;
					else if (Key == "OPAQUE")
						FOpaque = Value;
					else if (Key == "CNONCE")
						FcNonce = Value;
					else if (Key == "NC")
						FcNonceCount = Value;
					else if (Key == "URI")
						FRequestURI = Value;
					else if (Key == "QOP")
						FQop = Value;
					else if (Key == "REALM")
						FRealm = Value;

					// The next parameter starts just after the comma, so the leading space in ",
					// uri=..." is removed by the later trims.
					F = I + 1;
				}
			}
			
			SBUtils.__Global.ReleaseString( ref Param);
		}
		
		/// <summary>
		/// An empty or null A1 triggers CalcHA1 from UserName, FRealm and Password; otherwise A1 is
		/// taken as HA1. The result is the lowercase hex digest.
		/// </summary>
		public string CalcHash(string A1)
		{
			TElHashFunction HashFunction;
			
			string A2;
			
			string Hash2;
			
			string Delim;
			
			string Str1 = null;
			string Str2 = null;
			string Str3 = null;
			
			HashFunction = new TElHashFunction(MD5Algorithm, (TElCustomCryptoProvider)null);
			try
			{
				if (((A1 != null) ? A1.Length : 0) == 0)
					A1 = CalcHA1(UserName, FRealm, Password);
				// HA1 and HA2 are lowercased before they are hashed, so a caller's uppercase hex
				// HA1 gives the same digest.
				A1 = SBStrUtils.__Global.LowerCase(A1);
				
				HashFunction.Reset();
				Delim = ":";
				
				// HA2 hashes "method:uri". RequestMethod is never set by Init, so it must be
				// assigned before this call.
				Str1 = FRequestMethod + ":" + FRequestURI;
				HashFunction.Update(SBUtils.__Global.BytesOfString(Str1));
				A2 = SBStrUtils.__Global.LowerCase(SBUtils.__Global.BinaryToString(HashFunction.Finish()));
				
				HashFunction.Reset();	
				
				HashFunction.Update(SBUtils.__Global.BytesOfString(A1));
				HashFunction.Update(SBUtils.__Global.BytesOfString(Delim));
				HashFunction.Update(SBUtils.__Global.BytesOfString(FNonce));
				HashFunction.Update(SBUtils.__Global.BytesOfString(Delim));
				// With qop, the hashed input is HA1:nonce:nc:cnonce:qop:HA2; without qop it is
				// HA1:nonce:HA2.
				if (!SBStrUtils.__Global.StringIsEmpty(FQop))
				{
					Str2 = FcNonceCount;
					{
						// Pads nc with leading zeros to 8 characters, e.g. "1" becomes "00000001".
						int NonceCountWidth = 8;
						
						Str3 = SBStrUtils.__Global.PrefixString( Str2, NonceCountWidth - (((Str2 != null) ? Str2.Length : 0)), '0');
					}
					
					HashFunction.Update(SBUtils.__Global.BytesOfString(Str3));
					HashFunction.Update(SBUtils.__Global.BytesOfString(Delim));
					HashFunction.Update(SBUtils.__Global.BytesOfString(FcNonce));
					HashFunction.Update(SBUtils.__Global.BytesOfString(Delim));
					HashFunction.Update(SBUtils.__Global.BytesOfString(FQop));
					HashFunction.Update(SBUtils.__Global.BytesOfString(Delim));
				}
				// A2 is hashed last, after the trailing delimiter that either branch has already
				// added.
				HashFunction.Update(SBUtils.__Global.BytesOfString(A2));
				Hash2 = SBStrUtils.__Global.LowerCase(SBUtils.__Global.BinaryToString(HashFunction.Finish()));
				
				// The working strings are released before returning; the finally block still frees
				// the hash object on this path or on an exception.
				SBUtils.__Global.ReleaseString( ref Str1);
				SBUtils.__Global.ReleaseString( ref Str2);
				SBUtils.__Global.ReleaseString( ref Str3);
				SBUtils.__Global.ReleaseString( ref A1);
				SBUtils.__Global.ReleaseString( ref A2);
				SBUtils.__Global.ReleaseString( ref Delim);
				return Hash2;
			}
			finally
			{
				{
					object HashObj = HashFunction;
					
					SBUtils.__Global.FreeAndNil( ref HashObj);
					HashFunction = (TElHashFunction) HashObj;
				}
			}
		}

		public string Password
		{
			get
			{
				return FPassword;
			}
			set
			{
				FPassword = value;
			}
		}

		public string RequestMethod
		{
			get
			{
				return FRequestMethod;
			}
			set
			{
				FRequestMethod = value;
			}
		}

		public string RequestURI
		{
			get
			{
				return FRequestURI;
			}
			set
			{
				FRequestURI = value;
			}
		}

		public string Response
		{
			get
			{
				return FResponse;
			}
			set
			{
				FResponse = value;
			}
		}

		public string UserName
		{
			get
			{
				return FUserName;
			}
			set
			{
				FUserName = value;
			}
		}
	}
}
