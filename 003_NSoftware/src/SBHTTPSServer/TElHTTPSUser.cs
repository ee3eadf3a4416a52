using System;

using SBUtils;
using SBUsers;

namespace SBHTTPSServer
{
	/// <summary>
	/// Represents a single HTTPS server user.
	/// </summary>
	public class TElHTTPSUser : TElCustomUser
	{
		protected internal string FPasswordHA1;

		public override void SetPassword(string Value)
		{
			// The base call runs first so the stored password is set before the digest hash is
			// derived from the same value.
			base.SetPassword(Value);

			string ownerRealm;

			if (Owner is TElHTTPSUsers)
				ownerRealm = (Owner as TElHTTPSUsers).AuthRealm;
			else
				ownerRealm = "";

			// The hash binds the current name and realm, so it goes stale if either changes later
			// without setting the password again.
			FPasswordHA1 = TElDigestAuth.CalcHA1(Name, ownerRealm, Value);
		}

		public override TElCustomUser Clone()
		{
			TElCustomUser result = new TElHTTPSUser(Name);
			result.Assign(this);
			return result;
		}

		public override void Assign(TElCustomUser User)
		{
			FPassword = User.Password;
			// A source of another user type has its hash derived here from the copied password.
			if (User is TElHTTPSUser)
				FPasswordHA1 = (User as TElHTTPSUser).PasswordHA1;
			else if (User is TElUniversalUser)
				FPasswordHA1 = (User as TElUniversalUser).PasswordHA1;
			else
			{
				string ownerRealm = (Owner is TElHTTPSUsers) ? (Owner as TElHTTPSUsers).AuthRealm : "";
				FPasswordHA1 = TElDigestAuth.CalcHA1(Name, ownerRealm, FPassword);
			}
		}

		public override void GetData(ref byte[] Buffer, ref int Size)
		{
			Size = EstimateStringSize(FName) +
				EstimateStringSize(FPassword) +
				EstimateStringSize(FSalt) +
				EstimateStringSize(FPasswordHA1);
			// Writes only when the buffer is at least as large as the estimate; otherwise Size
			// returns the required length and nothing is written.
			if (Size <= (Buffer == null ? 0 : Buffer.Length))
			{
				int offs = 0;
				WriteStr(ref Buffer, ref offs, FName);
				WriteStr(ref Buffer, ref offs, FPassword);
				WriteStr(ref Buffer, ref offs, FSalt);
				WriteStr(ref Buffer, ref offs, FPasswordHA1);
				Size = offs;
			}
		}

		/// <summary>
		/// Fields are read in the same order GetData writes them; changing one order breaks the
		/// other.
		/// </summary>
		public override void SetData(byte[] Value, int Size)
		{
			int offs = 0;
			FName = ReadStr(Value, ref offs);
			FPassword = ReadStr(Value, ref offs);
			FSalt = ReadStr(Value, ref offs);
			FPasswordHA1 = ReadStr(Value, ref offs);
		}

		public string PasswordHA1
		{
			get
			{
				return FPasswordHA1;
			}
		}

		public new class MetaClass : TElCustomUser.MetaClass
		{
			// Class variable to store MetaClass instance.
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
				return typeof(TElHTTPSUser);
			}

			public override object @new(string UserName)
			{
				return new TElHTTPSUser(UserName);
			}

		} // class MetaClass.

		
		public override TElCustomUser.MetaClass GetMetaClass()
		{
			return TElHTTPSUser.MetaClass.Instance;
		}

		public TElHTTPSUser(string UserName) : base(UserName)
		{
		}
	}
}
