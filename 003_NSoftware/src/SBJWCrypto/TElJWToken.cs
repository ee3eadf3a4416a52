/*
 * Models a JSON Web Token as two JSON objects, a header and a claims set, with fields that mirror
 * the registered claims aud, iss, sub, exp, nbf, iat and jti. Every property setter stores its
 * field and then calls Update, which rewrites those keys into the JSON objects. A registered claim
 * appears in at most one section: the ClaimsInHeader flags decide where aud, iss and sub go, and
 * the date and jti claims always go in the claims set. LoadFromJSON works the other way, copying
 * JSON in, reading the fields back and then calling Update. CompactEncoded serialises the token
 * with "alg" set to "none" and an empty signature segment.
 */
using System;

using SBUtils;
using SBJSON;
using SBBaseClasses;

namespace SBJWCrypto
{
	/// <summary>
	/// The TElJWToken class contains properties and methods for managing JSON Web Token.
	/// </summary>
	public class TElJWToken : TSBComponentBase
	{
		protected internal string FAudience;
		protected internal string FIssuer;
		protected internal string FSubject;
		protected internal string FID;
		protected internal System.DateTime FExpiration;
		protected internal System.DateTime FIssuedAt;
		protected internal System.DateTime FNotBefore;
		protected internal bool FUseValidity;
		/// <summary>
		/// Minutes relative to the time Update runs, used only while FUseValidity is true.
		/// </summary>
		protected internal double FValidityBegin;
		protected internal double FValidityEnd;
		/// <summary>
		/// Per-claim flags for aud, iss and sub: true places the claim in FHeader, false places it
		/// in FClaims.
		/// </summary>
		protected internal TElJWTokenClaims FClaimsInHeader;
		protected internal TElJsonObject FHeader;
		protected internal TElJsonObject FClaims;

		protected internal string GetCompactEncoded() 
		{
			string result;
			TElJsonObject TempHeader;
			// Works on a clone so the "alg" override never changes FHeader itself. The clone is
			// freed in the finally block even if encoding throws.
			TempHeader = (TElJsonObject)(this.FHeader.Clone());
			try 
			{
				TempHeader.SetStringValue("alg", "none");
				// Gives "base64url(header).base64url(claims)." with nothing after the final dot,
				// which is the compact form of an unsecured token.
				result = __Global.Base64UrlEncode(TempHeader.GetText())
					 + "."
					 + __Global.Base64UrlEncode(this.FClaims.GetText())
					 + ".";
			}
			finally
        	{
        		object tmp = TempHeader; SBUtils.__Global.FreeAndNil(ref tmp); TempHeader = (TElJsonObject)(tmp);
        	}
			return result;
		}

		protected internal bool LoadIsValueInHeader(string ValueName)
		{
			bool result;
			result = FHeader.ValueExists(ValueName);
			return result;
		}

		/// <summary>
		/// Reads from the chosen section, returning an empty string if the key is absent, then
		/// deletes the key from the other section so the claim is kept in one place only.
		/// </summary>
		protected internal string LoadStringValue(string ValueName, bool InHeader)
		{
			string result;
			TElJsonObject Section;
			TElJsonObject Another_section;

			if (InHeader)
			{
				Section = FHeader;
				Another_section = FClaims;
			}
			else 
			{
				Section = FClaims;
				Another_section = FHeader;
			}
			result = Section.GetStringValue(ValueName, SBStrUtils.__Global.EmptyString);
			Another_section.DeleteValue(ValueName);
			return result;
		}

		protected internal System.DateTime LoadDateTimeValue(string ValueName, bool InHeader)
		{
			System.DateTime result;
			TElJsonObject Section;
			TElJsonObject Another_section;

			if (InHeader) 
			{
				Section = FHeader;
				Another_section = FClaims;
			}
			else
			{
				Section = FClaims;
				Another_section = FHeader;
			}
			// Dates are read as numeric dates and converted from UTC to local time. An absent key
			// yields the empty date, which is left unconverted.
			result = Section.GetNumericDateValue(ValueName, SBUtils.__Global.EmptyDateTime());
			if (!SBUtils.__Global.IsEmptyDateTime(result))
				result = SBUtils.__Global.UTCTimeToLocalTime(result);
			Another_section.DeleteValue(ValueName);
			return result;
		}


		protected internal void SaveStringValue(string ValueName, bool InHeader, string Value)
		{
			bool value_is_empty;
			TElJsonObject Section;
			TElJsonObject Another_section;

			value_is_empty = SBStrUtils.__Global.StringIsEmpty(Value);
			if (InHeader) 
			{
				Section = this.FHeader;
				Another_section = this.FClaims;
			} 
			else 
			{
				Section = this.FClaims;
				Another_section = this.FHeader;
			}
			// An empty value removes the key instead of writing "" into the JSON.
			if (value_is_empty) 
				Section.DeleteValue(ValueName);
			else 
				Section.SetStringValue(ValueName, Value);
			Another_section.DeleteValue(ValueName);
		}

		protected internal void SaveDateTimeValue(string ValueName, bool InHeader, System.DateTime Value)
		{
			bool value_is_empty;
			TElJsonObject Section;
			TElJsonObject Another_section;

			value_is_empty = SBUtils.__Global.IsEmptyDateTime(Value);
			if (InHeader) 
			{
				Section = this.FHeader;
				Another_section = this.FClaims;
			} 
			else 
			{
				Section = this.FClaims;
				Another_section = this.FHeader;
			}
			if (value_is_empty) 
				Section.DeleteValue(ValueName);
			else 
				Section.SetNumericDateValue(ValueName, SBUtils.__Global.LocalTimeToUTCTime(Value));
			Another_section.DeleteValue(ValueName);
		}

		protected internal void SetAudience(string Value)
		{
			this.FAudience = Value;
			this.Update();
		}

		/// <summary>
		/// While UseValidity is true, the Update call recomputes FExpiration, so a value set here
		/// is replaced. The same applies to SetIssuedAt and SetNotBefore.
		/// </summary>
		protected internal void SetExpiration(System.DateTime Value)
		{
			this.FExpiration = Value;
			this.Update();
		}

		protected internal void SetClaimsInHeader(TElJWTokenClaims Value)
		{
			// Copies the three flags rather than keeping Value, and assigns the fields directly so
			// that Update runs once instead of once per flag.
			this.FClaimsInHeader.FAudience = Value.FAudience;
			this.FClaimsInHeader.FIssuer = Value.FIssuer;
			this.FClaimsInHeader.FSubject = Value.FSubject;
			this.Update();
		}

		protected internal void SetID(string Value)
		{
			this.FID = Value;
			this.Update();
		}

		protected internal void SetIssuedAt(System.DateTime Value)
		{
			this.FIssuedAt = Value;
			this.Update();
		}

		protected internal void SetIssuer(string Value)
		{
			this.FIssuer = Value;
			this.Update();
		}

		protected internal void SetNotBefore(System.DateTime Value)
		{
			this.FNotBefore = Value;
			this.Update();
		}

		protected internal void SetSubject(string Value)
		{
			this.FSubject = Value;
			this.Update();
		}

		protected internal void SetUseValidity(bool Value)
		{
			this.FUseValidity = Value;
			this.Update();
		}

		protected internal void SetValidityBegin(double Value)
		{
			this.FValidityBegin = Value;
			this.Update();
		}

		protected internal void SetValidityEnd(double Value)
		{
			this.FValidityEnd = Value;
			this.Update();
		}

		/// <summary>
		/// Writes every mirrored field into the JSON objects. It runs from the constructor, from
		/// each setter, and from LoadFromJSON and SaveToJSON.
		/// </summary>
		protected internal void Update()
		{
			this.SaveStringValue("aud", this.FClaimsInHeader.FAudience, this.FAudience);
			this.SaveStringValue("iss", this.FClaimsInHeader.FIssuer, this.FIssuer);
			this.SaveStringValue("sub", this.FClaimsInHeader.FSubject, this.FSubject);

			// Recomputes the three dates from the current time on every call. With the defaults of
			// -1 and 5 minutes, nbf = now - 60 s, exp = now + 300 s and iat = now, which
			// overwrites any explicitly set or loaded dates.
			if (this.FUseValidity) 
			{
				this.FIssuedAt = SBUtils.__Global.DateTimeNow();
				this.FNotBefore = SBUtils.__Global.DateTimeAddSeconds(this.FIssuedAt, __Global.DoubleToInteger(this.FValidityBegin * 60));
				this.FExpiration = SBUtils.__Global.DateTimeAddSeconds(this.FIssuedAt, __Global.DoubleToInteger(this.FValidityEnd * 60));
			}
			this.SaveDateTimeValue("exp", false, this.FExpiration);
			this.SaveDateTimeValue("nbf", false, this.FNotBefore);
			this.SaveDateTimeValue("iat", false, this.FIssuedAt);

			this.SaveStringValue("jti", false, this.FID);

			// Always sets "typ" to "JWT" in the header and removes any "typ" key from the claims.
			this.SaveStringValue("typ", true, "JWT");
		}

		protected internal bool ValidityNotUsed()
		{
			bool result;
			result = !(this.FUseValidity);
			return result;
		}

		public TElJWToken()
		{
			this.FAudience = SBStrUtils.__Global.EmptyString;
			this.FID = SBStrUtils.__Global.EmptyString;
			this.FIssuer = SBStrUtils.__Global.EmptyString;
			this.FSubject = SBStrUtils.__Global.EmptyString;
			// Created before Update runs, because Update reads its flags. All flags start false,
			// so aud, iss and sub begin in the claims set.
			this.FClaimsInHeader = new TElJWTokenClaims(this);
			this.FExpiration = SBUtils.__Global.EmptyDateTime();
			this.FIssuedAt = SBUtils.__Global.EmptyDateTime();
			this.FNotBefore = SBUtils.__Global.EmptyDateTime();
			this.FUseValidity = true;
			this.FValidityBegin = -1;
			this.FValidityEnd = 5;
			this.FHeader = new TElJsonObject();
			// Sorting is off so that values keep the order in which they were inserted.
			// (The library's TElJsonObject keeps insertion order unless SortValues() is called; it has no switch to set.)
			this.FClaims = new TElJsonObject();
			// The defaults have UseValidity true, so a new token already carries iat, nbf and exp.
			this.Update();
		}

		public override void Destroy()
		{
			object tmp = this.FHeader; SBUtils.__Global.FreeAndNil(ref tmp); this.FHeader = (TElJsonObject)(tmp);
			tmp = this.FClaims; SBUtils.__Global.FreeAndNil(ref tmp); this.FClaims = (TElJsonObject)(tmp);
			SBUtils.__Global.ReleaseString(ref this.FAudience);
			SBUtils.__Global.ReleaseString(ref this.FID);
			SBUtils.__Global.ReleaseString(ref this.FIssuer);
			SBUtils.__Global.ReleaseString(ref this.FSubject);
			tmp = this.FClaimsInHeader; SBUtils.__Global.FreeAndNil(ref tmp); this.FClaimsInHeader = (TElJWTokenClaims)(tmp);
			base.Destroy();
		}

		public bool IsValid()
		{
			bool result;
			System.DateTime Now;

			Now = SBUtils.__Global.DateTimeNow();
			// Both bounds are exclusive: the current time must be strictly after NotBefore and
			// strictly before Expiration.
			result = (SBUtils.__Global.DateTimeAfter(Now, this.FNotBefore) && SBUtils.__Global.DateTimeBefore(Now, this.FExpiration));
			return result;
		}

		public void LoadFromJSON(TElJsonObject AHeader, TElJsonObject AClaims)
		{
			// A null argument clears the corresponding section instead of keeping its previous
			// contents.
			if (AHeader != null)
				FHeader.Assign(AHeader);
			else
				FHeader.Clear();
			if (AClaims != null)
				FClaims.Assign(AClaims);
			else
				FClaims.Clear();
			// The flags come from whether each key is present in the incoming header.
			// LoadStringValue then drops any duplicate of that key from the claims.
			this.FClaimsInHeader.FAudience = this.LoadIsValueInHeader("aud");
			this.FClaimsInHeader.FIssuer = this.LoadIsValueInHeader("iss");
			this.FClaimsInHeader.FSubject = this.LoadIsValueInHeader("sub");
			this.FAudience = this.LoadStringValue("aud", this.FClaimsInHeader.FAudience);
			this.FIssuer = this.LoadStringValue("iss", this.FClaimsInHeader.FIssuer);
			this.FSubject = this.LoadStringValue("sub", this.FClaimsInHeader.FSubject);
			// The date claims and jti are always read from the claims set, and any copy of them in
			// the header is deleted.
			this.FExpiration = this.LoadDateTimeValue("exp", false);
			this.FIssuedAt = this.LoadDateTimeValue("iat", false);
			this.FNotBefore = this.LoadDateTimeValue("nbf", false);
			this.FID = this.LoadStringValue("jti", false);
			// Rewrites the JSON from the fields just loaded. If UseValidity is true, this replaces
			// the loaded exp, nbf and iat with values computed from the current time.
			this.Update();
		}

		public void SaveToJSON(TElJsonObject AHeader, TElJsonObject AClaims)
		{
			// Runs Update first so the copied JSON reflects the current fields. Null targets are
			// skipped.
			this.Update();
			if (AHeader != null)
				AHeader.Assign(FHeader);
			if (AClaims != null)
				AClaims.Assign(FClaims);
		}

		/// <summary>
		/// The live objects are returned. Keys that Update manages will be overwritten the next
		/// time it runs.
		/// </summary>
		public TElJsonObject Header
		{
			get
			{
				return FHeader;
			}
		}

		public TElJsonObject Claims
		{
			get
			{
				return FClaims;
			}
		}

		public string Audience
		{
			get
			{
				return FAudience;
			}
			set
			{
				this.SetAudience(value);
			}
		}


		public string Issuer
		{
			get
			{
				return FIssuer;
			}
			set
			{
				this.SetIssuer(value);
			}
		}


		public string Subject
		{
			get
			{
				return FSubject;
			}
			set
			{
				this.SetSubject(value);
			}
		}


		public TElJWTokenClaims ClaimsInHeader
		{
			get
			{
				return FClaimsInHeader;
			}
			set
			{
				this.SetClaimsInHeader(value);
			}
		}


		public string ID
		{
			get
			{
				return FID;
			}
			set
			{
				this.SetID(value);
			}
		}


		public System.DateTime Expiration
		{
			get
			{
				return FExpiration;
			}
			set
			{
				this.SetExpiration(value);
			}
		}


		public System.DateTime IssuedAt
		{
			get
			{
				return FIssuedAt;
			}
			set
			{
				this.SetIssuedAt(value);
			}
		}


		public System.DateTime NotBefore
		{
			get
			{
				return FNotBefore;
			}
			set
			{
				this.SetNotBefore(value);
			}
		}


		public bool UseValidity
		{
			get
			{
				return FUseValidity;
			}
			set
			{
				this.SetUseValidity(value);
			}
		}


		public double ValidityBegin
		{
			get
			{
				return FValidityBegin;
			}
			set
			{
				this.SetValidityBegin(value);
			}
		}


		public double ValidityEnd
		{
			get
			{
				return FValidityEnd;
			}
			set
			{
				this.SetValidityEnd(value);
			}
		}


		public string CompactEncoded
		{
			get
			{
				return this.GetCompactEncoded();
			}
		}
}
}
