/*
 * Holds three flags that choose whether the aud, iss and sub claims of the owning TElJWToken go in
 * the header or in the claims set. Each setter calls the token's Update, so changing a flag moves
 * the claim at once.
 */
using SBUtils;

namespace SBJWCrypto
{
	public class TElJWTokenClaims
	{
		protected internal TElJWToken FToken;
		protected internal bool FAudience;
		protected internal bool FIssuer;
		protected internal bool FSubject;

		/// <summary>
		/// Only code in the same assembly can create an instance, which ties it to one token.
		/// </summary>
		protected internal TElJWTokenClaims(TElJWToken Token)
		{
			FToken = Token;
		}

		protected internal void SetAudience(bool Value)
		{
			FAudience = Value;
			FToken.Update();
		}

		protected internal void SetIssuer(bool Value)
		{
			FIssuer = Value;
			FToken.Update();
		}
		
		protected internal void SetSubject(bool Value)
		{
			FSubject = Value;
			FToken.Update();
		}

		public bool Audience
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

		public bool Issuer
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

		public bool Subject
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

}
}
