using System;

using SBUsers;
using SBUtils;
using SBConstants;


namespace SBFTPSCommon
{
	/// <summary>
        /// Implements the account that server users can log in with. It may contain various information about the FTP user and serves as an aggregator of SFTP and FTPS user settings.
        /// </summary>
	
	public class TElFTPSUser : TElCustomUser
	{
		

			protected internal string FBasePath;
			protected internal int FOutgoingSpeedLimit;
			protected internal int FIncomingSpeedLimit;

		/// <summary>
		/// <p>Clones the user to another user object.</p>
		/// </summary>
		public override TElCustomUser Clone()
		{
			// Built through the constructor so the name is set, then Assign copies the rest of the
			// state, including this class's fields.
			TElFTPSUser res;
			res = new TElFTPSUser(Name);
			res.Assign(this);
			return res;
		}
		

		/// <summary>
		/// <p>Assigns the user object to another user object.</p>
		/// </summary>
		public override void Assign(TElCustomUser User)
		{
			// The base copies the common account fields first. The branches below add the base
			// path and speed limits only when the source type carries them. For any other source
			// type, those fields keep their current values.
			base.Assign(User);
			if (User is TElFTPSUser)
			{
				FBasePath = ((TElFTPSUser)User).BasePath;
				FOutgoingSpeedLimit = ((TElFTPSUser)User).OutgoingSpeedLimit;
				FIncomingSpeedLimit = ((TElFTPSUser)User).IncomingSpeedLimit;
			}
			else if (User is TElUniversalUser)
			{
				FBasePath = ((TElUniversalUser)User).BasePath;
				FOutgoingSpeedLimit = ((TElUniversalUser)User).OutgoingSpeedLimit;
				FIncomingSpeedLimit = ((TElUniversalUser)User).IncomingSpeedLimit;
			}
		}
		
		/// <summary>
		/// <p>Returns the raw (binary) user account data in <see cref="SBUsers.TElCustomUser.SetData"/> format.</p>
		/// </summary>
		/// <remarks>
                /// <p>Should be called only to serialize TElCustomUser objects (in case of custom  user account classes) or TElUsers object - to save user accounts to a permanent storage.</p>
		/// </remarks>
		[CLSCompliantAttribute(false)]
		public override void GetData(ref byte[] Buffer, ref int Size)
		{
			// The byte count is 12 plus two bytes per character of each of the four strings, plus
			// 8 for the two integer limits. A null string counts as zero characters. For example,
			// a name of 3 characters, a password of 4, an empty salt and a base path of 5 give
			// 12+6+8+0+10+8 = 44.
			Size = 12 + ((FName? .Length ?? 0) * 2) + ((FPassword? .Length ?? 0) * 2) +
                ((FSalt? .Length ?? 0) * 2) + ((FBasePath? .Length ?? 0) * 2) + 8;
			// When the buffer is missing or too small, nothing is written and only Size is
			// returned. A caller can pass null first to learn the required size, then call again
			// with a large enough buffer.
			if (Size <= (Buffer != null ? Buffer.Length : 0))
                {
                        int i = 0;
                        // The field order here must match the read order in SetData exactly. The
                        // incoming limit comes before the outgoing one.
                        WriteStr(ref  Buffer, ref  i, FName);
                        WriteStr(ref  Buffer, ref  i, FPassword);
                        WriteStr(ref  Buffer, ref  i, FSalt);
                        WriteStr(ref  Buffer, ref  i, FBasePath);
                        WriteInt(ref  Buffer, ref  i, IncomingSpeedLimit);
                        WriteInt(ref  Buffer, ref  i, OutgoingSpeedLimit);
                }
		}
		
		/// <summary>
		/// <p>Sets the user account data in raw (binary) <see cref="SBUsers.TElCustomUser.GetData"/> format.</p>
		/// </summary>
		/// <remarks>
                /// <p>Should be called only to deserialize TElFTPUser objects or TElUsers object - to read user accounts from a permanent storage.</p>
		/// </remarks>
		[CLSCompliantAttribute(false)]
		public override void SetData(byte[] Value, int Size)
		{
                // Reads the fields in the same order GetData writes them. The Size argument is not
                // consulted.
                int i = 0;
                FName = ReadStr(Value, ref i);
                FPassword = ReadStr(Value, ref i);
                FSalt = ReadStr(Value, ref i);
                FBasePath = ReadStr(Value, ref i);
                FIncomingSpeedLimit = ReadInt(Value, ref i);
                FOutgoingSpeedLimit = ReadInt(Value, ref i);
		}

		/// <summary>
		/// <p>Set-accessor for <see cref="TElFTPSUser.BasePath"/> property.</p>
		/// </summary>
		public void SetBasePath(string Value)
		{
			// Each setter calls CheckLocked before changing state, so a locked account cannot be
			// changed through the properties.
			CheckLocked();
			FBasePath = Value;
		}
		
		/// <summary>
		/// <p>Set-accessor for <see cref="TElFTPSUser.OutgoingSpeedLimit"/> property.</p>
		/// </summary>
		public void SetOutgoingSpeedLimit(int Value)
		{
			CheckLocked();
			FOutgoingSpeedLimit = Value;
		}
		
		/// <summary>
		/// <p>Set-accessor for <see cref="TElFTPSUser.IncomingSpeedLimit"/> property.</p>
		/// </summary>
		public void SetIncomingSpeedLimit(int Value)
		{
			CheckLocked();
			FIncomingSpeedLimit = Value;
		}

		
		/// <summary>
		/// <p>This static helper function adds a user with the specified username and password to the provided user list.</p>
		/// </summary>
		public static new void AddUser(TElUsers Users, string UserName, string Password)
		{
			// Delegates to DoAddUser with this class's metaclass singleton so that account
			// creation has one path.
			DoAddUser(TElFTPSUser.MetaClass.Instance, Users, UserName, Password);
		}
		
		/// <summary>
		/// <p>This static helper function adds a user with the specified user name, password and home directory  to the provided user list.</p>
		/// </summary>
		public static void AddUser(TElUsers Users, string UserName, string Password, string BasePath)
		{
			DoAddUser(TElFTPSUser.MetaClass.Instance, Users, UserName, Password, BasePath);
		}
		
		/// <summary>
		/// <p>This static helper function adds a user with the specified user name, password, home directory, upload/download speed limits to the provided user list.</p>
		/// </summary>
		public static void AddUser(TElUsers Users, string UserName, string Password, 
                string BasePath, int OutgoingSpeedLimit, int IncomingSpeedLimit)
		{
			DoAddUser(TElFTPSUser.MetaClass.Instance, Users, UserName, Password, BasePath, OutgoingSpeedLimit, IncomingSpeedLimit);
		}

		/// <summary>
		/// <p>Holds the user's base directory - that is where all files transferred to and from the server will be stored.</p>
		/// </summary>
		public string BasePath
		{
			get { return FBasePath; }
			set { SetBasePath(value); }
		}
		
		/// <summary>
		/// <p>The limit on the upload speed, in bytes per second.</p>
		/// </summary>
		public int OutgoingSpeedLimit
		{
			get { return FOutgoingSpeedLimit; }
			set { SetOutgoingSpeedLimit(value); }
		}
		
		/// <summary>
		/// <p>The limit on the download speed, in bytes per second.</p>
		/// </summary>
		public int IncomingSpeedLimit
		{
			get { return FIncomingSpeedLimit; }
			set { SetIncomingSpeedLimit(value); }
		}

		/// <summary>
		/// Creates a new account and adds it to the list. The password goes through SetPassword;
		/// the remaining fields are written directly, without CheckLocked. The Meta argument is not
		/// read here.
		/// </summary>
		public static void DoAddUser(TElFTPSUser.MetaClass Meta, TElUsers Users, string UserName, string Password)
		{
			TElFTPSUser User = new TElFTPSUser(UserName);
            User.SetPassword(Password);
			Users.AddUser(User);
		}

		public static void DoAddUser(TElFTPSUser.MetaClass Meta, TElUsers Users, string UserName, string Password, string BasePath)
		{
			TElFTPSUser User = new TElFTPSUser(UserName);
            User.SetPassword(Password);
			User.FBasePath = BasePath;
			Users.AddUser(User);
		}

		public static void DoAddUser(TElFTPSUser.MetaClass Meta, TElUsers Users, string UserName, string Password, 
                string BasePath, int OutgoingSpeedLimit, int IncomingSpeedLimit)
		{
			TElFTPSUser User = new TElFTPSUser(UserName);
            User.SetPassword(Password);
			User.FBasePath = BasePath;
			User.FOutgoingSpeedLimit = OutgoingSpeedLimit;
			User.FIncomingSpeedLimit = IncomingSpeedLimit;
			Users.AddUser(User);
		}

	  	/// <summary>
	  	/// Per-type factory and descriptor. A single shared Instance is created in the static
	  	/// constructor, and the constructor is protected so callers use Instance rather than
	  	/// creating new metaclass objects.
	  	/// </summary>
	  	public new class MetaClass : TElCustomUser.MetaClass
	  	{
	  	      	  	public static readonly MetaClass Instance;

	  		protected MetaClass() : base(){}

			static MetaClass()
			{
				Instance = new MetaClass();
			}
	  		
	  		public override Type ActualType()
			{
				return typeof(TElFTPSUser);
			}
			
			/// <summary>
			/// Creates an empty account of this exact type for the given name.
			/// </summary>
			public override object @new(string UserName)
			{
				return new TElFTPSUser(UserName);
			}
			
			public virtual void AddUser(TElUsers Users, string UserName, string Password)
			{
				TElFTPSUser.DoAddUser(this, Users, UserName, Password);
			}
			
			public virtual void AddUser(TElUsers Users, string UserName, string Password, string BasePath)
			{
				TElFTPSUser.DoAddUser(this, Users, UserName, Password, BasePath);
			}
			
			public virtual void AddUser(TElUsers Users, string UserName, string Password, 
                string BasePath, int OutgoingSpeedLimit, int IncomingSpeedLimit)
			{
				TElFTPSUser.DoAddUser(this, Users, UserName, Password, BasePath, OutgoingSpeedLimit, IncomingSpeedLimit);
			}
	  	}

	  	/// <summary>
	  	/// Returns the shared instance, so every TElFTPSUser reports the same metaclass object.
	  	/// </summary>
	  	public override TElCustomUser.MetaClass GetMetaClass()
	  	{
	  	      	  	return TElFTPSUser.MetaClass.Instance;
	  	}

		public TElFTPSUser(string UserName) :  base(UserName)	{
		}
	}}
