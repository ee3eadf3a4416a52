/*
 * Stores SSH users, each pairing the base user data with an optional public key and a base path,
 * and lets a caller check a login key against a stored user. The list creates TElSSHUser entries
 * itself, converts universal users by copying them into new TElSSHUser objects through Assign, and
 * reaches entries by index or by name under the base list's locks. Each user owns its key object
 * and frees it in Destroy. GetData saves a user into a flat byte buffer and SetData reads it back
 * in the same field order. The nested MetaClass singleton builds TElSSHUser instances and routes
 * its AddUser calls to the static DoAddUser helpers.
 */
namespace SBSSHCommon
{
	public class TElSSHUsers : SBUsers.TElUsers
	{
		/// <summary>
		/// Entries the base list creates start with an empty name and no key, and they are
		/// TElSSHUser objects, so GetSSHUsers and FindSSHUser accept them.
		/// </summary>
		protected internal override SBUsers.TElCustomUser DoCreateNewUser()
		{
			SBUsers.TElCustomUser user = new TElSSHUser("");
			return user;
		}
		/// <summary>
		/// Unlike FindSSHUser, which returns null for an entry of another class, this throws
		/// EElUserStorageError when the entry at Index is not a TElSSHUser.
		/// </summary>
		protected internal TElSSHUser GetSSHUsers(int Index)
		{
			TElSSHUsers users = this;
			SBUsers.TElCustomUser user = users[Index];
			TElSSHUser sshUser;
			if (user is TElSSHUser)
			{
				sshUser = user as TElSSHUser;
			}
			else
			{
				throw new SBUsers.EElUserStorageError("Invalid user class");
			}
			return sshUser;
		}
		public void AddSSHUser(string UserName, string Password, SBSSHKeyStorage.TElSSHKey Key)
		{
			TElSSHUser.MetaClass.Instance.AddUser(this, UserName, Password, Key);
		}
		public void AddSSHUser(string UserName, string Password, SBSSHKeyStorage.TElSSHKey Key, string BasePath)
		{
			TElSSHUser.MetaClass.Instance.AddUser(this, UserName, Password, Key, BasePath);
		}
		public override void AddUniversalUser(SBUsers.TElUniversalUser User)
		{
			TElSSHUsers users = this;
			// The universal user is copied into a fresh TElSSHUser. Assign parses its raw SSHKey
			// bytes into a key object, and bytes that fail to parse leave the new user with no key
			// instead of raising.
			TElSSHUser sshUser = new TElSSHUser(User.Name);
			sshUser.Assign(User);
			users.AddUser(sshUser);
		}
		public override void InsertUniversalUser(int Index, SBUsers.TElUniversalUser User)
		{
			TElSSHUsers users = this;
			TElSSHUser sshUser = new TElSSHUser(User.Name);
			sshUser.Assign(User);
			users.InsertUser(Index, sshUser);
		}
		public override void UpdateUniversalUser(int Index, SBUsers.TElUniversalUser User)
		{
			TElSSHUsers users = this;
			// The write lock covers both the lookup and the copy, so readers that take Lock, as
			// IsValidSSHKey does, never meet a half-assigned entry. If GetSSHUsers throws, the
			// finally block still releases the lock.
			users.WriteLock();
			try
			{
				TElSSHUser sshUser = users.GetSSHUsers(Index);
				sshUser.Assign(User);
			}
			finally
			{
				users.Unlock();
			}
		}
		public void UpdateSSHUser(string UserName, string Password, SBSSHKeyStorage.TElSSHKey Key)
		{
			TElSSHUsers users = this;
			// The user is replaced by deleting and then adding, so only the name, password and key
			// given here carry over. The four-argument DoAddUser leaves the base path at the empty
			// string set by the constructor.
			users.DeleteUser(UserName);
			users.AddSSHUser(UserName, Password, Key);
		}
		public TElSSHUser FindSSHUser(string UserName)
		{
			TElSSHUsers users = this;
			SBUsers.TElCustomUser user = users.FindUser(UserName);
			TElSSHUser sshUser;
			// A name that is not found also lands in the else branch, because a null result fails
			// the is test.
			if (user is TElSSHUser)
			{
				sshUser = user as TElSSHUser;
			}
			else
			{
				sshUser = null;
			}
			return sshUser;
		}
		public bool IsValidSSHKey(string UserName, SBSSHKeyStorage.TElSSHKey Key)
		{
			TElSSHUsers users = this;
			// Lock is enough here because the check only reads. A user that is absent or is not a
			// TElSSHUser gives false.
			users.Lock();
			try
			{
				TElSSHUser sshUser = users.FindSSHUser(UserName);
				return sshUser != null && sshUser.IsValidSSHKey(Key);
			}
			finally
			{
				users.Unlock();
			}
		}
		public TElSSHUsers(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
		}
	}
	public class TElSSHUser : SBUsers.TElCustomUser
	{
		/// <summary>
		/// Owned by this user. Destroy frees it, and Assign frees it when the source user has no
		/// key.
		/// </summary>
		protected internal SBSSHKeyStorage.TElSSHKey FSSHKey;
		protected internal string FBasePath;
		public TElSSHUser(string UserName):
			base(UserName)
		{
			FBasePath = SBStrUtils.__Global.EmptyString;
		}
		public override void Destroy()
		{
			// FreeAndNil takes a ref object, so the field is copied into an object local and then
			// written back, and the field reflects whatever FreeAndNil left.
			object keyObject = FSSHKey;
			SBUtils.__Global.FreeAndNil(ref keyObject);
			FSSHKey = (SBSSHKeyStorage.TElSSHKey)keyObject;
			SBUtils.__Global.ReleaseString(ref FBasePath);
			base.Destroy();
		}
		public override SBUsers.TElCustomUser Clone()
		{
			TElSSHUser source = this;
			// The copy is built through Assign, so it gets a clone of the key and does not share
			// this user's key object.
			SBUsers.TElCustomUser copy = new TElSSHUser(source.Name);
			copy.Assign(this);
			return copy;
		}
		public override void Assign(SBUsers.TElCustomUser User)
		{
			base.Assign(User);
			object keyObject;
			if (User is TElSSHUser)
			{
				TElSSHUser sshUser = User as TElSSHUser;
				FBasePath = sshUser.BasePath;
				// A source key is cloned, so the two users hold separate key objects. A source
				// without a key frees ours, so the copy also ends up without a key.
				if (sshUser.SSHKey != null)
				{
					FSSHKey = sshUser.SSHKey.Clone();
				}
				else if (FSSHKey != null)
				{
					keyObject = FSSHKey;
					SBUtils.__Global.FreeAndNil(ref keyObject);
					FSSHKey = (SBSSHKeyStorage.TElSSHKey)keyObject;
				}
			}
			else if (User is SBUsers.TElUniversalUser)
			{
				SBUsers.TElUniversalUser universalUser = User as SBUsers.TElUniversalUser;
				FBasePath = universalUser.BasePath;
				// The universal user holds its key as raw bytes. A null or empty array means no
				// key, and in that case any current key is freed below.
				byte[] keyData = universalUser.SSHKey;
				int keyDataLength = keyData != null ? keyData.Length : 0;
				if (keyDataLength > 0)
				{
					SBSSHKeyStorage.TElSSHKey newKey = new SBSSHKeyStorage.TElSSHKey();
					try
					{
						byte[] keyBlob = universalUser.SSHKey;
						int keyBlobLength = keyBlob != null ? keyBlob.Length : 0;
						// A result of 0 is taken as success. Any other result becomes an
						// EElSSHError, so the catch below handles it the same way as an exception
						// raised by the load itself.
						if (newKey.LoadPublicKey(keyBlob, keyBlobLength) == 0)
						{
							FSSHKey = newKey;
						}
						else
						{
							throw new EElSSHError("Invalid key format");
						}
					}
					catch (System.Exception)
					{
						// Every failure is swallowed here. The half-built key is freed and so is
						// the current key, so a bad key blob leaves the user with no key rather
						// than with the old one.
						keyObject = newKey;
						SBUtils.__Global.FreeAndNil(ref keyObject);
						newKey = (SBSSHKeyStorage.TElSSHKey)keyObject;
						keyObject = FSSHKey;
						SBUtils.__Global.FreeAndNil(ref keyObject);
						FSSHKey = (SBSSHKeyStorage.TElSSHKey)keyObject;
					}
				}
				else if (FSSHKey != null)
				{
					keyObject = FSSHKey;
					SBUtils.__Global.FreeAndNil(ref keyObject);
					FSSHKey = (SBSSHKeyStorage.TElSSHKey)keyObject;
				}
			}
		}
		public override void GetData(ref byte[] Buffer, ref int Size)
		{
			string keyAlgorithm = null;
			byte[] keyBlob = null;
			int keySize = 0;
			if (FSSHKey != null)
			{
				// The first call runs against an empty blob only to fill keySize. The second call
				// further down allocates that many bytes and writes the key into them.
				SBUtils.__Global.SetLength(ref keyBlob, 0);
				FSSHKey.SavePublicKeyToBlob(ref keyAlgorithm, keyBlob, 0, ref keySize);
			}
			int nameLength = FName != null ? FName.Length : 0;
			int passwordLength = FPassword != null ? FPassword.Length : 0;
			int saltLength = FSalt != null ? FSalt.Length : 0;
			int basePathLength = FBasePath != null ? FBasePath.Length : 0;
			// Each character counts as two bytes. For example, with name "bob", an empty password,
			// salt and base path, and no key: Size = 12 + 6 + 0 + 0 + 0 + 4 + 0 = 22.
			Size = 12 + nameLength * 2 + passwordLength * 2 + saltLength * 2 + basePathLength * 2 + 4 + keySize;
			int bufferLength = Buffer != null ? Buffer.Length : 0;
			// If the buffer is null or too short, only Size is set and nothing is written. A
			// caller can pass null to learn the size, then call again with at least Size bytes.
			if (Size <= bufferLength)
			{
				int offset = 0;
				WriteStr(ref Buffer, ref offset, FName);
				WriteStr(ref Buffer, ref offset, FPassword);
				WriteStr(ref Buffer, ref offset, FSalt);
				WriteStr(ref Buffer, ref offset, FBasePath);
				// The key length is written even when it is zero, because SetData reads it to
				// decide whether key bytes follow.
				WriteInt(ref Buffer, ref offset, keySize);
				if (FSSHKey != null)
				{
					SBUtils.__Global.SetLength(ref keyBlob, keySize);
					FSSHKey.SavePublicKeyToBlob(ref keyAlgorithm, keyBlob, 0, ref keySize);
					SBUtils.__Global.SBMove(keyBlob, 0, Buffer, offset, keySize);
					offset += keySize;
				}
			}
		}
		public override void SetData(byte[] Value, int Size)
		{
			TElSSHUser user = this;
			int offset = 0;
			// Fields are read in exactly the order GetData writes them, so a change to one method
			// must be matched in the other.
			FName = user.ReadStr(Value, ref offset);
			FPassword = user.ReadStr(Value, ref offset);
			FSalt = user.ReadStr(Value, ref offset);
			FBasePath = user.ReadStr(Value, ref offset);
			int keySize = user.ReadInt(Value, ref offset);
			// A zero length means no key was saved. In that case FSSHKey keeps whatever value it
			// already had.
			if (keySize > 0)
			{
				FSSHKey = new SBSSHKeyStorage.TElSSHKey();
				FSSHKey.LoadPublicKeyFromBlob("", Value, offset, keySize);
				offset += keySize;
			}
		}
		public void SetBasePath(string Value)
		{
			TElSSHUser user = this;
			// CheckLocked runs before the assignment, so if it raises, the field stays unchanged.
			user.CheckLocked();
			FBasePath = Value;
		}
		public void SetSSHKey(SBSSHKeyStorage.TElSSHKey Value)
		{
			TElSSHUser user = this;
			user.CheckLocked();
			FSSHKey = Value;
		}
		public static void AddUser(SBUsers.TElUsers Users, string UserName, string Password, SBSSHKeyStorage.TElSSHKey Key)
		{
			DoAddUser(TElSSHUser.MetaClass.Instance, Users, UserName, Password, Key);
		}
		public static void AddUser(SBUsers.TElUsers Users, string UserName, string Password, SBSSHKeyStorage.TElSSHKey Key, string BasePath)
		{
			DoAddUser(TElSSHUser.MetaClass.Instance, Users, UserName, Password, Key, BasePath);
		}
		public bool IsValidSSHKey(SBSSHKeyStorage.TElSSHKey Key)
		{
			TElSSHUser user = this;
			// Two keys match when their SHA-1 fingerprint strings are equal, and a user with no
			// key never matches. Key must not be null, because its fingerprint is read whenever
			// this user has a key.
			bool isValid = user.SSHKey != null && SBStrUtils.__Global.StringEquals(user.SSHKey.FingerprintSHA1String, Key.FingerprintSHA1String);
			return isValid;
		}
		public SBSSHKeyStorage.TElSSHKey SSHKey {
			get {
				return FSSHKey;
			}
			set {
				TElSSHUser user = this;
				user.SetSSHKey(value);
			}
		}
		public string BasePath {
			get {
				return FBasePath;
			}
			set {
				TElSSHUser user = this;
				user.SetBasePath(value);
			}
		}
		public override SBUsers.TElCustomUser.MetaClass GetMetaClass()
		{
			return TElSSHUser.MetaClass.Instance;
		}
		static public void DoAddUser(TElSSHUser.MetaClass meta, SBUsers.TElUsers Users, string UserName, string Password, SBSSHKeyStorage.TElSSHKey Key)
		{
			TElSSHUser user = new TElSSHUser(UserName);
			user.SetPassword(Password);
			// The key is stored by reference, not cloned. This user frees it in Destroy, so the
			// caller's key object must not be freed separately.
			user.FSSHKey = Key;
			Users.AddUser(user);
		}
		static public void DoAddUser(TElSSHUser.MetaClass meta, SBUsers.TElUsers Users, string UserName, string Password, SBSSHKeyStorage.TElSSHKey Key, string BasePath)
		{
			TElSSHUser user = new TElSSHUser(UserName);
			user.SetPassword(Password);
			user.FSSHKey = Key;
			user.FBasePath = BasePath;
			Users.AddUser(user);
		}
		new public class MetaClass : SBUsers.TElCustomUser.MetaClass
		{
			/// <summary>
			/// This is the single shared instance, created once in the static constructor. The
			/// protected constructor keeps other code outside subclasses from making more.
			/// </summary>
			static public readonly MetaClass Instance;
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			protected MetaClass():
				base()
			{
			}
			public override System.Type ActualType()
			{
				return typeof(TElSSHUser);
			}
			/// <summary>
			/// This lets code that holds only the base meta class create TElSSHUser objects from a
			/// user name.
			/// </summary>
			public override object @new(string UserName)
			{
				return new TElSSHUser(UserName);
			}
			public virtual void AddUser(SBUsers.TElUsers Users, string UserName, string Password, SBSSHKeyStorage.TElSSHKey Key)
			{
				DoAddUser(this, Users, UserName, Password, Key);
			}
			public virtual void AddUser(SBUsers.TElUsers Users, string UserName, string Password, SBSSHKeyStorage.TElSSHKey Key, string BasePath)
			{
				DoAddUser(this, Users, UserName, Password, Key, BasePath);
			}
		}
	}
}
