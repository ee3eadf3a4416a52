using System;
using System.Security.Cryptography;
using System.Text;

namespace SBUsers
{
	public partial class TElUsers
	{
		/// <summary>Reads a 4-byte little-endian integer (the form StreamWriteInt writes); a short read throws.</summary>
		protected internal int StreamReadInt(System.IO.Stream Stream)
		{
			if ((FIntBuffer != null ? FIntBuffer.Length : 0) != 4)
				SBUtils.__Global.SetLength(ref FIntBuffer, 4);
			int done = 0;
			while (done < 4)
			{
				int r = Stream.Read(FIntBuffer, done, 4 - done);
				if (r <= 0)
					throw new EElUserStorageError("Invalid users file");
				done += r;
			}
			return FIntBuffer[0] | (FIntBuffer[1] << 8) | (FIntBuffer[2] << 16) | (FIntBuffer[3] << 24);
		}
	}

	/// <summary>
	/// A user account shared by the file-transfer, HTTP and SSH servers: the base name/password/salt,
	/// plus a base path, speed limits, an HTTP digest hash (HA1), an SSH public key, a certificate,
	/// a key secret, a comment and one-time-password settings. GetData/SetData write and read all
	/// fields in a fixed order (strings as UTF-8 with a 4-byte length, integers as 4 bytes LE).
	/// </summary>
	public class TElUniversalUser : TElCustomUser
	{
		protected internal string FBasePath;
		protected internal int FOutgoingSpeedLimit;
		protected internal int FIncomingSpeedLimit;
		protected internal string FPasswordHA1;
		protected internal byte[] FSSHKey;
		protected internal byte[] FCert;
		protected internal byte[] FKeySecret;
		protected internal string FComment;
		protected internal int FHashAlgorithm;
		protected internal int FOTPAlgorithm;
		protected internal int FOTPValue;
		protected internal int FPasswordLen;

		public TElUniversalUser() : this("")
		{
		}

		public TElUniversalUser(string UserName) : base(UserName)
		{
			FBasePath = "";
			FPasswordHA1 = "";
			FComment = "";
		}

		/// <summary>
		/// Sets the salted password of the base class and the HTTP digest hash HA1 = MD5(name ":" realm
		/// ":" password) in lower-case hex (RFC 2617), the realm being the owner's AuthRealm.
		/// </summary>
		public override void SetPassword(string Value)
		{
			base.SetPassword(Value);
			string realm = (Owner is TElUniversalUsers) ? (Owner as TElUniversalUsers).AuthRealm : "";
			FPasswordHA1 = CalcHA1(Name, realm, Value);
		}

		static string CalcHA1(string UserName, string Realm, string Password)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes((UserName ?? "") + ":" + (Realm ?? "") + ":" + (Password ?? "")));
			return Convert.ToHexString(hash).ToLowerInvariant();
		}

		public override TElCustomUser Clone()
		{
			TElUniversalUser result = new TElUniversalUser(Name);
			result.Assign(this);
			return result;
		}

		public override void Assign(TElCustomUser User)
		{
			base.Assign(User);
			TElUniversalUser u = User as TElUniversalUser;
			if (u == null)
				return;
			FBasePath = u.FBasePath;
			FOutgoingSpeedLimit = u.FOutgoingSpeedLimit;
			FIncomingSpeedLimit = u.FIncomingSpeedLimit;
			FPasswordHA1 = u.FPasswordHA1;
			FSSHKey = SBUtils.__Global.CloneArray(u.FSSHKey);
			FCert = SBUtils.__Global.CloneArray(u.FCert);
			FKeySecret = SBUtils.__Global.CloneArray(u.FKeySecret);
			FComment = u.FComment;
			FHashAlgorithm = u.FHashAlgorithm;
			FOTPAlgorithm = u.FOTPAlgorithm;
			FOTPValue = u.FOTPValue;
			FPasswordLen = u.FPasswordLen;
		}

		/// <summary>Size gets the bytes needed; the fields are written only when Buffer holds that many.</summary>
		public override void GetData(ref byte[] Buffer, ref int Size)
		{
			Size = EstimateStringSize(FName) + EstimateStringSize(FPassword) + EstimateStringSize(FSalt) +
				EstimateStringSize(FPasswordHA1) + EstimateStringSize(FBasePath) + 4 + 4 +
				EstimateBufferSize(FSSHKey) + EstimateBufferSize(FCert) + EstimateBufferSize(FKeySecret) +
				EstimateStringSize(FComment) + 4 * 4;
			if (Size <= (Buffer != null ? Buffer.Length : 0))
			{
				int offs = 0;
				WriteStr(ref Buffer, ref offs, FName);
				WriteStr(ref Buffer, ref offs, FPassword);
				WriteStr(ref Buffer, ref offs, FSalt);
				WriteStr(ref Buffer, ref offs, FPasswordHA1);
				WriteStr(ref Buffer, ref offs, FBasePath);
				WriteInt(ref Buffer, ref offs, FOutgoingSpeedLimit);
				WriteInt(ref Buffer, ref offs, FIncomingSpeedLimit);
				WriteBuf(ref Buffer, ref offs, FSSHKey);
				WriteBuf(ref Buffer, ref offs, FCert);
				WriteBuf(ref Buffer, ref offs, FKeySecret);
				WriteStr(ref Buffer, ref offs, FComment);
				WriteInt(ref Buffer, ref offs, FHashAlgorithm);
				WriteInt(ref Buffer, ref offs, FOTPAlgorithm);
				WriteInt(ref Buffer, ref offs, FOTPValue);
				WriteInt(ref Buffer, ref offs, FPasswordLen);
				Size = offs;
			}
		}

		public override void SetData(byte[] Value, int Size)
		{
			int offs = 0;
			FName = ReadStr(Value, ref offs);
			FPassword = ReadStr(Value, ref offs);
			FSalt = ReadStr(Value, ref offs);
			FPasswordHA1 = ReadStr(Value, ref offs);
			FBasePath = ReadStr(Value, ref offs);
			FOutgoingSpeedLimit = ReadInt(Value, ref offs);
			FIncomingSpeedLimit = ReadInt(Value, ref offs);
			FSSHKey = ReadBuf(Value, ref offs);
			FCert = ReadBuf(Value, ref offs);
			FKeySecret = ReadBuf(Value, ref offs);
			FComment = ReadStr(Value, ref offs);
			FHashAlgorithm = ReadInt(Value, ref offs);
			FOTPAlgorithm = ReadInt(Value, ref offs);
			FOTPValue = ReadInt(Value, ref offs);
			FPasswordLen = ReadInt(Value, ref offs);
		}

		public string BasePath { get { return FBasePath; } set { FBasePath = value; } }
		public int OutgoingSpeedLimit { get { return FOutgoingSpeedLimit; } set { FOutgoingSpeedLimit = value; } }
		public int IncomingSpeedLimit { get { return FIncomingSpeedLimit; } set { FIncomingSpeedLimit = value; } }
		public string PasswordHA1 { get { return FPasswordHA1; } }
		public byte[] SSHKey { get { return FSSHKey; } set { FSSHKey = value; } }
		public byte[] Cert { get { return FCert; } set { FCert = value; } }
		public byte[] KeySecret { get { return FKeySecret; } set { FKeySecret = value; } }
		public string Comment { get { return FComment; } set { FComment = value; } }
		public int HashAlgorithm { get { return FHashAlgorithm; } set { FHashAlgorithm = value; } }
		public int OTPAlgorithm { get { return FOTPAlgorithm; } set { FOTPAlgorithm = value; } }
		public int OTPValue { get { return FOTPValue; } set { FOTPValue = value; } }
		public int PasswordLen { get { return FPasswordLen; } set { FPasswordLen = value; } }

		public new class MetaClass : TElCustomUser.MetaClass
		{
			public static new readonly MetaClass Instance;

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			protected MetaClass() : base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElUniversalUser);
			}

			public override object @new(string UserName)
			{
				return new TElUniversalUser(UserName);
			}

			/// <summary>Creates a user with the password (and the given base path and speed limits) and adds it to Users.</summary>
			public void AddUser(TElUsers Users, string UserName, string Password)
			{
				AddUser(Users, UserName, Password, "", 0, 0);
			}

			public void AddUser(TElUsers Users, string UserName, string Password, string BasePath)
			{
				AddUser(Users, UserName, Password, BasePath, 0, 0);
			}

			public void AddUser(TElUsers Users, string UserName, string Password, string BasePath, int OutgoingSpeedLimit, int IncomingSpeedLimit)
			{
				TElUniversalUser user = new TElUniversalUser(UserName);
				// The password is set while the user has no owner (CheckLocked), so the digest hash
				// is taken with the realm of the list it goes to.
				user.SetPassword(Password);
				if (Users is TElUniversalUsers)
					user.FPasswordHA1 = CalcHA1(UserName, (Users as TElUniversalUsers).AuthRealm, Password);
				user.FBasePath = BasePath;
				user.FOutgoingSpeedLimit = OutgoingSpeedLimit;
				user.FIncomingSpeedLimit = IncomingSpeedLimit;
				Users.AddUser(user);
			}
		}

		public override TElCustomUser.MetaClass GetMetaClass()
		{
			return TElUniversalUser.MetaClass.Instance;
		}
	}
}
