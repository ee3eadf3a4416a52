/*
 * Keeps a list of user accounts with salted password hashes and stores it as an encrypted file.
 * TElCustomUser holds one account: SetPassword draws a fresh random salt and stores a hash of the
 * password and salt, IsValidPassword rehashes a candidate the same way, and GetData/SetData turn
 * the name, hash and salt into length-prefixed UTF-8 fields. TElUsers guards its list with a
 * shared-resource lock and requires a user to be taken out with LockUser before its password is
 * edited. On save it writes a tag, a random nonce, a count and one RC4-encrypted record per user;
 * all records share one keystream, so loading must read them in the same order.
 */
using System;
using SBUtils;
using SBStreams;
using SBStrUtils;
using SBSharedResource;
using SBRC4;
using SBRandom;
using SBLists;
using SBHashFunction;
using SBSHA;
using SBConstants;
using SBTypes;

namespace SBUsers
{
	public class TElCustomUser : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FName;
		/// <summary>
		/// Non-null while the user sits in a TElUsers list; CheckLocked refuses edits in that
		/// state, and LockUser clears it.
		/// </summary>
		protected internal TElUsers FOwner;
		/// <summary>
		/// Holds the hash text from ConvertPassword, or an empty string when no password was set.
		/// </summary>
		protected internal string FPassword;
		/// <summary>
		/// Text form of 16 random bytes, replaced on each SetPassword; it must stay paired with
		/// FPassword because the hash depends on it.
		/// </summary>
		protected internal string FSalt;
		protected internal object FUserData;
		protected internal int EstimateBufferSize(byte[] Data)
		{
			int size;
			size = 4 + (Data != null ? Data.Length : 0);
			return size;
		}

		/// <summary>
		/// Counts a 4-byte length prefix plus the UTF-8 byte length, e.g. "bob" gives 4 + 3 = 7 and
		/// an empty string gives 4.
		/// </summary>
		protected internal int EstimateStringSize(string Str)
		{
			int size;
			unchecked
			{
				size = 4 + (SBStrUtils.__Global.StrToUTF8(Str) != null ? SBStrUtils.__Global.StrToUTF8(Str).Length : 0);
			}
			return size;
		}

		/// <summary>
		/// Writes a 4-byte little-endian length, then the bytes, and advances Offset past both;
		/// Buffer must already be large enough, which GetData checks beforehand.
		/// </summary>
		protected internal void WriteBuf(ref byte[] Buffer, ref int Offset, byte[] Data)
		{
			TElCustomUser self = this;
			ref byte[] buffer = ref Buffer;
			ref int offset = ref Offset;
			byte[] data = Data;
			self.WriteInt(ref buffer, ref offset, data != null ? data.Length : 0);
			SBUtils.__Global.SBMove(Data, 0, Buffer, Offset, Data != null ? Data.Length : 0);
			Offset += Data != null ? Data.Length : 0;
		}

		protected internal void WriteInt(ref byte[] Buffer, ref int Offset, int Value)
		{
			SBUtils.__Global.GetByteArrayFromDWordLE((uint)Value, Buffer, Offset);
			Offset += 4;
		}

		protected internal void WriteStr(ref byte[] Buffer, ref int Offset, string Str)
		{
			TElCustomUser self = this;
			self.WriteBuf(ref Buffer, ref Offset, SBStrUtils.__Global.StrToUTF8(Str));
		}

		/// <summary>
		/// Mirror of WriteBuf: reads the length prefix and copies that many bytes, so Offset must
		/// point at a prefix written by WriteBuf.
		/// </summary>
		protected internal byte[] ReadBuf(byte[] Buffer, ref int Offset)
		{
			byte[] result;
			TElCustomUser self = this;
			int size;
			byte[] bytes;
			byte[] buf;
			unchecked
			{
				size = self.ReadInt(Buffer, ref Offset);
				bytes = default(byte[]);
				SBUtils.__Global.SetLength(ref bytes, size);
				buf = bytes;
				SBUtils.__Global.SBMove(Buffer, Offset, buf, 0, size);
				Offset += size;
			}
			result = buf;
			return result;
		}

		protected internal int ReadInt(byte[] Buffer, ref int Offset)
		{
			int value;
			unchecked
			{
				value = (int)SBUtils.__Global.GetDWordLEFromByteArray(Buffer, Offset);
				Offset += 4;
			}
			return value;
		}

		protected internal string ReadStr(byte[] Buffer, ref int Offset)
		{
			string result;
			TElCustomUser self = this;
			result = SBStrUtils.__Global.UTF8ToStr(self.ReadBuf(Buffer, ref Offset));
			return result;
		}

		/// <summary>
		/// Hashes UTF-8(password), a colon separator and UTF-8(FSalt) with the algorithm selected
		/// by the numeric id passed to TElHashFunction.Hash, and returns the digest as text; FSalt
		/// must therefore be set before the call. An empty password maps to an empty string, not to
		/// a hash.
		/// </summary>
		protected internal string ConvertPassword(string Value)
		{
			string result;
			byte[] pwd;
			byte[] sa;
			byte[] pwdhash;
			byte[] hash;
			if (SBStrUtils.__Global.StringIsEmpty(Value))
				result = "";
			else
			{
				unchecked
				{
					pwd = SBStrUtils.__Global.StrToUTF8(Value);
					sa = SBStrUtils.__Global.StrToUTF8(FSalt);
					pwdhash = SBUtils.__Global.SBConcatArrays(pwd, SBConstants.__Global.ColonByteArray, sa);
					hash = SBHashFunction.TElHashFunction.Hash(28932, pwdhash, 0, pwdhash != null ? pwdhash.Length : 0);
					result = SBUtils.__Global.BinaryToString(hash);
					// Releases the intermediate arrays, including the one holding the plain
					// password bytes.
					SBUtils.__Global.ReleaseArrays(ref pwd, ref sa, ref pwdhash, ref hash);
				}
			}
			return result;
		}

		/// <summary>
		/// Editing is allowed only on users that no list owns, so a user goes through LockUser
		/// first and UnlockUser afterwards.
		/// </summary>
		protected internal void CheckLocked()
		{
			if (FOwner != null)
				throw new EElUserStorageError("Lock user with TElUsers.LockUser before editing");
		}

		public TElCustomUser(string UserName)
		{
			FName = UserName;
			FPassword = "";
			FSalt = "";
		}

		/// <summary>
		/// Always builds a plain TElCustomUser with the same name and copies the hash and salt;
		/// UserData and the owner are not copied.
		/// </summary>
		public virtual TElCustomUser Clone()
		{
			TElCustomUser result;
			TElCustomUser self = this;
			result = new TElCustomUser(self.Name);
			result.Assign(this);
			return result;
		}

		/// <summary>
		/// Copies the stored hash and salt as they are, without rehashing, so the copy accepts the
		/// same password.
		/// </summary>
		public virtual void Assign(TElCustomUser User)
		{
			FPassword = User.Password;
			FSalt = User.FSalt;
		}

		/// <summary>
		/// The salt is regenerated before hashing because ConvertPassword reads FSalt; setting the
		/// same password twice therefore stores two different hashes.
		/// </summary>
		public virtual void SetPassword(string Value)
		{
			TElCustomUser self = this;
			self.CheckLocked();
			FSalt = self.GenerateSalt();
			FPassword = self.ConvertPassword(Value);
		}

		private string GenerateSalt()
		{
			byte[] sa = null;
			SBUtils.__Global.SetLength(ref sa, 16);
			SBRandom.__Global.SBRndGenerate(sa, 0, 16);
			return SBUtils.__Global.BinaryToString(sa);
		}

		/// <summary>
		/// Stores a pair that was already computed; NoCheck skips the ownership check, so a user
		/// that a list owns can be filled in.
		/// </summary>
		public void SetHashedPassword(string Salt, string HashedPassword, bool NoCheck = false)
		{
			TElCustomUser self = this;
			if (!NoCheck)
				self.CheckLocked();
			FSalt = Salt;
			FPassword = HashedPassword;
		}

		public string Name
		{
			get { return FName; }
			set	{ FName = value; }
		}

		public string Password
		{
			get { return FPassword; }
			set	{ SetPassword(value); }
		}

		public string Salt
		{
			get { return FSalt; }
		}

		/// <summary>
		/// Two-pass sizing: Size is first set to the estimate, and if Buffer is too small nothing
		/// is written, so the caller grows Buffer and calls again. Example: name "bob" with an
		/// empty password and salt needs 7 + 4 + 4 = 15 bytes.
		/// </summary>
		public virtual void GetData(ref byte[] Buffer, ref int Size)
		{
			TElCustomUser self = this;
			Size = self.EstimateStringSize(FName) + self.EstimateStringSize(FPassword) + self.EstimateStringSize(FSalt);
			if (Size <= (Buffer != null ? Buffer.Length : 0))
			{
				int offset = 0;
				self.WriteStr(ref Buffer, ref offset, FName);
				self.WriteStr(ref Buffer, ref offset, FPassword);
				self.WriteStr(ref Buffer, ref offset, FSalt);
				Size = offset;
			}
		}

		/// <summary>
		/// Reads the three fields in the order GetData wrote them; the Size argument is not
		/// consulted.
		/// </summary>
		public virtual void SetData(byte[] Value, int Size)
		{
			TElCustomUser self = this;
			int offset = 0;
			FName = self.ReadStr(Value, ref offset);
			FPassword = self.ReadStr(Value, ref offset);
			FSalt = self.ReadStr(Value, ref offset);
		}

		/// <summary>
		/// Rehashes the candidate with this user's stored salt and compares the resulting text with
		/// the stored hash.
		/// </summary>
		public bool IsValidPassword(string APassword)
		{
			bool result;
			TElCustomUser self = this;
			result = SBStrUtils.__Global.StringEquals(self.ConvertPassword(APassword), self.Password);
			return result;
		}

		public object UserData
		{
			get { return FUserData; }
			set	{ FUserData = value; }
		}

		public TElUsers Owner
		{
			get { return FOwner; }
		}

		public class MetaClass
		{
			public static readonly MetaClass Instance;
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			protected MetaClass() {}

			public virtual object @new(string UserName)
			{
				object result;
				result = new TElCustomUser(UserName);
				return result;
			}

			public virtual Type ActualType()
			{
				Type result;
				result = typeof(TElCustomUser);
				return result;
			}
		}
		public virtual MetaClass GetMetaClass() => MetaClass.Instance;
	}

	public partial class TElUsers : SBBaseClasses.TSBComponentBase
	{
		/// <summary>
		/// Reader/writer lock around FList; Lock, WriteLock and Unlock expose it to callers.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FAccess;
		protected internal bool FAutoSave;
		protected internal ArrayList FList;
		protected internal string FFileName;
		protected internal string FFilePassword;
		/// <summary>
		/// Factory that DoCreateNewUser uses for each user read from a stream.
		/// </summary>
		protected internal TSBOnCreateNewUserEvent FOnCreateNewUser;
		/// <summary>
		/// Reused 4-byte scratch array for StreamWriteInt.
		/// </summary>
		protected internal byte[] FIntBuffer;
		protected internal TElCustomUser GetUser(int Index)
		{
			TElCustomUser result;
			FAccess.WaitToRead();
			try
			{
				result = FList[Index] as TElCustomUser;
			}
			finally { FAccess.Done(); }
			return result;
		}

		protected internal int GetCount()
		{
			int result;
			FAccess.WaitToRead();
			try
			{
				result = FList.Count;
			}
			finally { FAccess.Done(); }
			return result;
		}

		/// <summary>
		/// The key is the first 16 bytes of SHA-1(UTF-8(password) followed by the nonce); copying
		/// only buf.Length bytes truncates the 20-byte digest.
		/// </summary>
		protected internal byte[] DeriveKey(string Password, byte[] Nonce)
		{
			byte[] result;
			TMessageDigest160 dig;
			byte[] buf;
			unchecked
			{
				dig = SBSHA.__Global.HashSHA1(SBUtils.__Global.SBConcatArrays(SBStrUtils.__Global.StrToUTF8(Password), Nonce));
				byte[] bytes = default(byte[]);
				SBUtils.__Global.SetLength(ref bytes, 16);
				buf = bytes;
				SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray160(dig), 0, buf, 0, buf != null ? buf.Length : 0);
			}
			result = buf;
			return result;
		}

		/// <summary>
		/// Grows EncBuffer to at least Size and never shrinks it, so only its first Size bytes are
		/// meaningful; Context advances with each call, so calls must follow record order.
		/// </summary>
		protected internal void EncryptBlob(ref TRC4Context Context, byte[] Buffer, ref byte[] EncBuffer, int Size)
		{
			if ((EncBuffer != null ? EncBuffer.Length : 0) < Size)
				SBUtils.__Global.SetLength(ref EncBuffer, Size);
			SBRC4.__Global.Encrypt(ref Context, Buffer, ref EncBuffer, (uint)Size);
		}

		protected internal void DecryptBlob(ref TRC4Context Context, byte[] Buffer, ref byte[] EncBuffer, int Size)
		{
			if ((EncBuffer != null ? EncBuffer.Length : 0) < Size)
				SBUtils.__Global.SetLength(ref EncBuffer, Size);
			SBRC4.__Global.Decrypt(ref Context, Buffer, ref EncBuffer, (uint)Size);
		}

		/// <summary>
		/// The base store cannot choose a user class by itself: without an OnCreateNewUser handler,
		/// loading fails here.
		/// </summary>
		protected internal virtual TElCustomUser DoCreateNewUser()
		{
			TElCustomUser result;
			if (FOnCreateNewUser != null)
				result = FOnCreateNewUser();
			else
				throw new EElUserStorageError("Can not create new user. Use OnCreateNewUser to create proper user class");
			return result;
		}

		/// <summary>
		/// Writes Value little-endian, e.g. 0x01020304 becomes the bytes 04 03 02 01.
		/// </summary>
		protected internal void StreamWriteInt(System.IO.Stream Stream, int Value)
		{
			if ((FIntBuffer != null ? FIntBuffer.Length : 0) != 4)
				SBUtils.__Global.SetLength(ref FIntBuffer, 4);
			FIntBuffer[0] = (byte)(Value & 0xFF);
			FIntBuffer[1] = (byte)((Value & 0xFF00) >> 8);
			FIntBuffer[2] = (byte)((Value & 0xFF0000) >> 16);
			FIntBuffer[3] = (byte)((Value & 0xFF000000) >> 24);
			SBStreams.__Global.StreamWrite(Stream, FIntBuffer);
		}

		/// <summary>
		/// A name already found by FindUser raises EElUserStorageError. Setting FOwner marks the
		/// user as owned, so its password cannot be set until LockUser.
		/// </summary>
		public void AddUser(TElCustomUser User)
		{
			TElUsers self = this;
			if (self.FindUser(User.Name) != null)
				throw new EElUserStorageError("User already exists");
			User.FOwner = this;
			FAccess.WaitToWrite();
			try { FList.Add(User); }
			finally { FAccess.Done(); }
		}

		/// <summary>
		/// Same duplicate check and ownership step as AddUser, but places the user at Index.
		/// </summary>
		public void InsertUser(int Index, TElCustomUser User)
		{
			TElUsers self = this;
			if (self.FindUser(User.Name) != null)
				throw new EElUserStorageError("User already exists");
			User.FOwner = this;
			FAccess.WaitToWrite();
			try { FList.Insert(Index, User); }
			finally { FAccess.Done(); }
		}

		public TElUsers(SBBaseClasses.TSBComponentBase AOwner)
		{
			FAccess = new SBSharedResource.TElSharedResource();
			FList = new ArrayList();
			// Load() and Save() without arguments use this file name together with FilePassword.
			FFileName = "Users.dat";
		}

		/// <summary>
		/// Clear runs first because it still needs both the list and the lock, which are freed
		/// after it.
		/// </summary>
		public override void Destroy()
		{ TElUsers self = this;
			self.Clear();
			object o = FList;
			SBUtils.__Global.FreeAndNil(ref o);
			FList = (ArrayList)o;
			o = FAccess;
			SBUtils.__Global.FreeAndNil(ref o);
			FAccess = (TElSharedResource)o;
			base.Destroy();
		}
		public virtual void AddUniversalUser(TElUniversalUser User)
		{
		}

		public virtual void InsertUniversalUser(int Index, TElUniversalUser User)
		{
		}

		public virtual void UpdateUniversalUser(int Index, TElUniversalUser User)
		{
		}

		/// <summary>
		/// Calls Free on each user object as well as emptying the list.
		/// </summary>
		public void Clear()
		{
			FAccess.WaitToWrite();
			try
			{
				int last = FList.Count - 1;
				for (int i = 0; i <= last; i++)
					(FList[i] as TElCustomUser).Free();
				FList.Clear();
			}
			finally { FAccess.Done(); }
		}

		/// <summary>
		/// Removes and frees only the first match; breaking right after RemoveAt keeps the loop
		/// from indexing past the shortened list. An unknown name does nothing.
		/// </summary>
		public void DeleteUser(string UserName)
		{FAccess.WaitToWrite();
			try
			{
				int last = FList.Count - 1;
				for (int i = 0; i <= last; i++)
					if (SBStrUtils.__Global.StringEquals((FList[i] as TElCustomUser).Name, UserName, true))
					{
						(FList[i] as TElCustomUser).Free();
						FList.RemoveAt(i);
						break;
					}
			}
			finally { FAccess.Done(); }
		}

		/// <summary>
		/// Linear search that returns the first match or null; the guard before the do-while skips
		/// the loop when the list is empty.
		/// </summary>
		public TElCustomUser FindUser(string UserName)
		{
			int last;
			int i;
			TElCustomUser result = null;
			FAccess.WaitToRead();
			try
			{
				last = FList.Count - 1;
				i = 0;
				if (i <= last)
					do
					{
						if (SBStrUtils.__Global.StringEquals((FList[i] as TElCustomUser).Name, UserName, true))
						{
							result = FList[i] as TElCustomUser;
							break;
						}
						i++;
					} while (i != last + 1);
			}
			finally { FAccess.Done(); }
			return result;
		}

		/// <summary>
		/// Holds the read lock around the lookup and the check; an unknown user returns false.
		/// </summary>
		public bool IsValidPassword(string AUserName, string APassword)
		{
			bool result;
			Lock();
			try
			{
				TElCustomUser user = FindUser(AUserName);
				result = user != null && user.IsValidPassword(APassword);
			}
			finally { Unlock(); }
			return result;
		}

		/// <summary>
		/// Each Lock or WriteLock must be paired with one Unlock, which releases through the same
		/// Done call.
		/// </summary>
		public void Lock()
		{
			TElUsers self = this;
			self.FAccess.WaitToRead();
		}

		public void WriteLock()
		{
			TElUsers self = this;
			self.FAccess.WaitToWrite();
		}

		public void Unlock()
		{
			TElUsers self = this;
			self.FAccess.Done();
		}

		/// <summary>
		/// Takes the user out of the list and clears its owner, which CheckLocked requires before
		/// SetPassword; until UnlockUser, FindUser does not find it and saving skips it.
		/// </summary>
		public void LockUser(TElCustomUser User)
		{
			FAccess.WaitToWrite();
			try
			{
				FList.Remove(User);
				User.FOwner = null;
			}
			finally { FAccess.Done(); }
		}

		/// <summary>
		/// Re-adds through AddUser, so the user goes to the end of the list, and a user with the
		/// same name added in the meantime causes a duplicate error.
		/// </summary>
		public void UnlockUser(TElCustomUser User)
		{
			TElUsers self = this;
			self.AddUser(User);
		}

		public void Load()
		{
			TElUsers self = this;
			self.Load(self.FileName, self.FilePassword);
		}

		/// <summary>
		/// A missing file returns silently and leaves the current list as it is.
		/// </summary>
		public void Load(string AFileName, string APassword)
		{
			TElUsers self = this;
			if (!System.IO.File.Exists(AFileName))
				return;
			System.IO.FileStream fs = new System.IO.FileStream(AFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			try
			{
				self.LoadFromStream(fs, APassword);
			}
			finally
			{
				object o = fs;
				SBUtils.__Global.FreeAndNil(ref o);
				fs = (System.IO.FileStream)o;
			}
		}

		public void Save()
		{
			TElUsers self = this;
			self.Save(self.FileName, self.FilePassword);
		}

		/// <summary>
		/// FileMode.Create replaces any existing file.
		/// </summary>
		public void Save(string AFileName, string APassword)
		{
			TElUsers self = this;
			System.IO.FileStream fs = new System.IO.FileStream(AFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
			try
			{
				self.SaveToStream(fs, APassword);
			}
			finally
			{
				object o = fs;
				SBUtils.__Global.FreeAndNil(ref o);
				fs = (System.IO.FileStream)o;
			}
		}

		public void LoadFromStream(System.IO.Stream Stream)
		{
			TElUsers self = this;
			self.LoadFromStream(Stream, self.FilePassword);
		}

		/// <summary>
		/// The password and the unencrypted tag are checked before the list is cleared, so a
		/// rejected file leaves the existing users in place; the tag confirms only the format, not
		/// the password.
		/// </summary>
		public void LoadFromStream(System.IO.Stream Stream, string APassword)
		{
			TElUsers self = this;
			int num, size;
			byte[] buf = null;
			byte[] dec_buf = null;
			TElCustomUser user;
			int i;
			TRC4Context context;
			byte[] nonce;
			TRC4Context localContext;
			localContext = default(TRC4Context);
			context = localContext;
			nonce = null;
			if (APassword == null || APassword.Length == 0)
				throw new EElUserStorageError("Can not load users data. FilePassword not set");
			num = self.StreamReadInt(Stream);
			if (num != 131330305)
				throw new EElUserStorageError("Invalid users file");
			// From here the layout is a 5-byte nonce, a 4-byte count, then for each user a 4-byte
			// size and that many encrypted bytes, all decrypted by one RC4 context in file order.
			FAccess.WaitToWrite();
			try
			{
				self.Clear();
				SBUtils.__Global.SetLength(ref buf, 1024);
				SBUtils.__Global.SetLength(ref nonce, 5);
				SBStreams.__Global.StreamRead(Stream, ref nonce, 0, 5);
				SBRC4.__Global.Initialize(ref context, self.DeriveKey(APassword, nonce));
				num = self.StreamReadInt(Stream);
				int last = num - 1;
				for (i = 0; i <= last; i++)
				{
					size = self.StreamReadInt(Stream);
					// buf only grows from its first 1024 bytes, to whatever size the file states.
					if ((buf != null ? buf.Length : 0) < size)
						SBUtils.__Global.SetLength(ref buf, size);
					SBStreams.__Global.StreamRead(Stream, ref buf, 0, size);
					user = DoCreateNewUser();
					self.DecryptBlob(ref context, buf, ref dec_buf, size);
					user.SetData(dec_buf, size);
					FList.Add(user);
				}
			}
			finally { FAccess.Done(); }
		}

		public void SaveToStream(System.IO.Stream Stream)
		{
			TElUsers self = this;
			self.SaveToStream(Stream, self.FilePassword);
		}

		/// <summary>
		/// A fresh random nonce on each save gives a different key each time, even with the same
		/// password.
		/// </summary>
		public void SaveToStream(System.IO.Stream Stream, string APassword)
		{
			TElUsers self = this;
			int size;
			byte[] buf = null;
			byte[] enc_buf = null;
			int i;
			TRC4Context context;
			byte[] nonce;
			TRC4Context localContext;
			localContext = default(TRC4Context);
			context = localContext;
			nonce = null;
			if (APassword == null || APassword.Length == 0)
				throw new EElUserStorageError("Can not save users data. FilePassword not set");
			SBUtils.__Global.SetLength(ref nonce, 5);
			SBRandom.__Global.SBRndGenerate(nonce, 0, 5);
			SBRC4.__Global.Initialize(ref context, self.DeriveKey(APassword, nonce));
			FAccess.WaitToRead();
			try
			{
				self.StreamWriteInt(Stream, 131330305);
				SBStreams.__Global.StreamWrite(Stream, nonce);
				self.StreamWriteInt(Stream, FList.Count);
				SBUtils.__Global.SetLength(ref buf, 1024);
				SBUtils.__Global.SetLength(ref enc_buf, 1024);
				size = 0;
				int last = FList.Count - 1;
				for (i = 0; i <= last; i++)
				{
					(FList[i] as TElCustomUser).GetData(ref buf, ref size);
					if (size > (buf != null ? buf.Length : 0))
					{
						SBUtils.__Global.SetLength(ref buf, size);
						(FList[i] as TElCustomUser).GetData(ref buf, ref size);
						SBUtils.__Global.SetLength(ref buf, size);
					}
					// The size is written unencrypted before each record so LoadFromStream knows
					// how many bytes to read.
					self.StreamWriteInt(Stream, size);
					self.EncryptBlob(ref context, buf, ref enc_buf, size);
					SBStreams.__Global.StreamWrite(Stream, enc_buf, 0, size);
				}
			}
			finally { FAccess.Done(); }
		}

		[System.Runtime.CompilerServices.IndexerName("Users")]
		public TElCustomUser this[int Index] => GetUser(Index);

		public int Count => GetCount();

		public string FileName
		{
			get { return FFileName; }
			set	{ FFileName = value; }
		}

		public string FilePassword
		{
			get { return FFilePassword; }
			set	{ FFilePassword = value; }
		}

		public event TSBOnCreateNewUserEvent OnCreateNewUser {
			add { FOnCreateNewUser += value; }
			remove { FOnCreateNewUser -= value; }
		}
	}

	/// <summary>
	/// Raised for every storage error in this code; the constructors only forward to the base
	/// exception.
	/// </summary>
	public class EElUserStorageError : SBBaseClasses.ESecureBlackboxError
	{
		public EElUserStorageError(string AMessage): base(AMessage) {}
		public EElUserStorageError(int AErrorCode, string AMessage): base(AErrorCode, AMessage) {}
		public EElUserStorageError(int AErrorCode, int ASupplErrorCode, string AMessage): base(AErrorCode, ASupplErrorCode, AMessage) {}
		public EElUserStorageError(int AErrorCode, string AMessage, Exception InnerException): base(AErrorCode, AMessage, InnerException) {}
		public EElUserStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage): base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		public EElUserStorageError(int AErrorCode, string AMessageFormat, string Param1): base(AErrorCode, AMessageFormat, Param1) {}
		public EElUserStorageError(int AErrorCode, string AMessageFormat, int Param1): base(AErrorCode, AMessageFormat, Param1) {}
		public EElUserStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElUserStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElUserStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElUserStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElUserStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElUserStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElUserStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4): base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		public EElUserStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElUserStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElUserStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElUserStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElUserStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}
	/// <summary>
	/// Message texts equal to the literals thrown above; the rs entries use %s placeholders.
	/// </summary>
	public class __Global
	{
		public const string SUserExists = "User already exists";
		public const string SCannotCreateNewUser = "Can not create new user. Use OnCreateNewUser to create proper user class";
		public const string SCanNotLoadUsers = "Can not load users data. FilePassword not set";
		public const string SInvalidUserFile = "Invalid users file";
		public const string SCanNotSaveUsers = "Can not save users data. FilePassword not set";
		public const string rsCannotCreateFile = "Cannot create file \"%s\"";
		public const string rsCannotOpenFile = "Cannot open file \"%s\"";
		public const string SCannotEditUser = "Lock user with TElUsers.LockUser before editing";
		public const string SInvalidUserClass = "Invalid user class";
	}

	/// <summary>
	/// Exposes the same constants under another type name.
	/// </summary>
	public class Unit : __Global
	{
	}
}
