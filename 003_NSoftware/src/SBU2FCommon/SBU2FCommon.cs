/*
 * Keeps U2F users with their registered keys and runs the server side of U2F registration and
 * authentication. TElU2FServer draws a random challenge for each request, stores it on the
 * TElU2FUser and builds JSON through helper functions. The Verify methods later parse the client's
 * reply, require that same challenge and an origin equal to ApplicationID, and check the
 * signature; registration then adds a key and authentication raises that key's counter. Users live
 * in a TElU2FUsers collection whose shared-resource lock guards each owned user's GetData and
 * SetData, which turn a user and its keys into a byte buffer and back.
 */
using System;

namespace SBU2FCommon
{

	/// <summary>
	/// Owning list of register requests: entries added here are freed by Delete, Clear and Destroy,
	/// so a caller must not free an entry itself once it is in the list.
	/// </summary>
	public class TElU2FJSRegisterRequests : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Holds TElU2FJSRegisterRequest objects only; Add turns away null, but Insert stores
		/// whatever it is given.
		/// </summary>
		protected SBLists.ArrayList FRequests;

		protected int GetCount() 
			{
				int result = 0;
				result = FRequests.Count;
				return result;
			}

		/// <summary>
		/// Valid indexes run from 0 to Count - 1. For example, with Count = 2, index 2 or -1 throws
		/// EElU2FError with code 141313 rather than returning null.
		/// </summary>
		protected TElU2FJSRegisterRequest GetRegisterRequest(int Index) 
			{
				TElU2FJSRegisterRequest result = null;
				if (Index >= 0 && Index < Count)
				{
					result = FRequests[Index] as TElU2FJSRegisterRequest;
				}
				else
				{
					throw new EElU2FError(141313, "Index out of bounds ({0}).", Index);
				}
				return result;
			}

		public TElU2FJSRegisterRequests() : base()
			{
				FRequests = new SBLists.ArrayList();
			}

		/// <summary>
		/// Clear comes first, so every request is freed before the list holding them is released.
		/// </summary>
		public override void Destroy()
			{
				Clear();
				object local_FRequests = FRequests;
				SBUtils.__Global.FreeAndNil(ref local_FRequests);
				FRequests = (SBLists.ArrayList)(local_FRequests);
				base.Destroy();
			}

		/// <summary>
		/// Returns the new item's position from the list, or -1 without changing the list when
		/// ARequest is null, so callers can tell a skipped add from a real one.
		/// </summary>
		public int Add(TElU2FJSRegisterRequest ARequest)
			{
				int result = 0;
				if (ARequest != null)
				{
					result = FRequests.Add(ARequest);
				}
				else
				{
					result = -1;
				}
				return result;
			}

		public void Insert(int Index, TElU2FJSRegisterRequest ARequest)
			{
				FRequests.Insert(Index, ARequest);
			}

		/// <summary>
		/// Frees the request before removing its slot, so the deleted object is gone and must not
		/// be used after this call; an index outside 0 to Count - 1 throws the same error as the
		/// indexer.
		/// </summary>
		public void Delete(int Index)
			{
				if (Index >= 0 && Index < Count)
				{
					(FRequests[Index] as TElU2FJSRegisterRequest).Free();
					FRequests.RemoveAt(Index);
				}
				else
				{
					throw new EElU2FError(141313, "Index out of bounds ({0}).", Index);
				}
			}

		/// <summary>
		/// Frees each request and nulls its slot before emptying the list in one step; on an empty
		/// list the loop body never runs and only the final Clear takes effect.
		/// </summary>
		public void Clear()
			{
				int I = 0;
				for (int index = 0, loopTo = FRequests.Count - 1; index <= loopTo; index++)
				{
					I = index;
					(FRequests[I] as TElU2FJSRegisterRequest).Free();
					FRequests[I] = null;
				}
				FRequests.Clear();
			}

		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		[System.Runtime.CompilerServices.IndexerName("RegisterRequests")]
		public TElU2FJSRegisterRequest this[int Index]
		{
			get
			{
				return GetRegisterRequest(Index);
			}
		}

	} // class TElU2FJSRegisterRequests
	

	/// <summary>
	/// U2F-specific user store. It builds TElU2FUser objects, hands them a back reference to itself
	/// and owns the lock that those users take while they serialize.
	/// </summary>
	public class TElU2FUsers : SBUsers.TElUsers
	{

		/// <summary>
		/// Read/write lock shared by every user whose FOwner is this collection; GetData takes it
		/// for reading and SetData for writing, so a serialization never sees a half-loaded user.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FAccess;

		/// <summary>
		/// Builds an empty-named user and sets FOwner, so a user built this way takes part in the
		/// FAccess locking when its data is read or written.
		/// </summary>
		protected internal override SBUsers.TElCustomUser DoCreateNewUser()
			{
				SBUsers.TElCustomUser result = null;
				result = new TElU2FUser("");
				(result as TElU2FUser).FOwner = this;
				return result;
			}

		/// <summary>
		/// Throws EElUserStorageError 141324 when the slot holds a user of another class, unlike
		/// FindU2FUser, which returns null in that case.
		/// </summary>
		protected internal TElU2FUser GetU2FUsers(int Index) 
			{
				SBUsers.TElCustomUser P = base[Index];
				TElU2FUser result;
				if (P is TElU2FUser)
				{
					result = P as TElU2FUser;
				}
				else
				{
					throw new SBUsers.EElUserStorageError(141324, "Invalid user class");
				}
				return result;
			}

		public TElU2FUsers(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
			{
				FAccess = new SBSharedResource.TElSharedResource();
			}

		public override void Destroy()
			{
				object local_FAccess = FAccess;
				SBUtils.__Global.FreeAndNil(ref local_FAccess);
				FAccess = (SBSharedResource.TElSharedResource)(local_FAccess);
				base.Destroy();
			}

		/// <summary>
		/// Goes through the metaclass singleton to DoAddUser, which sets this collection as owner,
		/// applies the password and adds the user.
		/// </summary>
		public void AddU2FUser(string UserName, string Password)
			{
				TElU2FUser.MetaClass.Instance.AddUser(this, UserName, Password);
			}

		/// <summary>
		/// Returns null both when no user has that name and when the user found is not a
		/// TElU2FUser.
		/// </summary>
		public TElU2FUser FindU2FUser(string UserName)
			{
				SBUsers.TElCustomUser U = FindUser(UserName);
				TElU2FUser result;
				if (U is TElU2FUser)
				{
					result = U as TElU2FUser;
				}
				else
				{
					result = null;
				}
				return result;
			}

		[System.Runtime.CompilerServices.IndexerName("U2FUsers")]
		public TElU2FUser this[int Index]
		{
			get
			{
				return GetU2FUsers(Index);
			}
		}

	} // class TElU2FUsers
	

	/// <summary>
	/// Data holder for one register request: application ID, challenge and version all start as
	/// empty strings. The setters store the given value as it is, with no check.
	/// </summary>
	public class TElU2FJSRegisterRequest : SBBaseClasses.TSBDisposableBase
	{
		private string FApplicationID;
		private string FChallenge;
		private string FVersion;

		public TElU2FJSRegisterRequest() : base()
			{
				FApplicationID = "";
				FChallenge = "";
				FVersion = "";
			}

		public override void Destroy()
			{
				SBUtils.__Global.ReleaseString(ref FApplicationID);
				SBUtils.__Global.ReleaseString(ref FChallenge);
				SBUtils.__Global.ReleaseString(ref FVersion);
				base.Destroy();
			}

		public string ApplicationID
		{
			get
			{
				return FApplicationID;
			}
			set
			{
				FApplicationID = value;
			}
		}

		public string Challenge
		{
			get
			{
				return FChallenge;
			}
			set
			{
				FChallenge = value;
			}
		}

		public string Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
			}
		}

	} // class TElU2FJSRegisterRequest
	

	/// <summary>
	/// Holds four byte arrays that start out as empty arrays. The setters store the given array
	/// reference without copying, so later changes to that array by the caller show through here.
	/// </summary>
	public class TElU2FJwkKey : SBBaseClasses.TSBDisposableBase
	{
		private byte[] FKTY;
		private byte[] FCRV;
		private byte[] FX;
		private byte[] FY;

		public TElU2FJwkKey() : base()
			{
				FKTY = SBUtils.__Global.EmptyArray();
				FCRV = SBUtils.__Global.EmptyArray();
				FX = SBUtils.__Global.EmptyArray();
				FY = SBUtils.__Global.EmptyArray();
			}

		public override void Destroy()
			{
				SBUtils.__Global.ReleaseArray(ref FKTY);
				SBUtils.__Global.ReleaseArray(ref FCRV);
				SBUtils.__Global.ReleaseArray(ref FX);
				SBUtils.__Global.ReleaseArray(ref FY);
				base.Destroy();
			}

		public byte[] KTY
		{
			get
			{
				return FKTY;
			}
			set
			{
				FKTY = value;
			}
		}

		public byte[] CRV
		{
			get
			{
				return FCRV;
			}
			set
			{
				FCRV = value;
			}
		}

		public byte[] X
		{
			get
			{
				return FX;
			}
			set
			{
				FX = value;
			}
		}

		public byte[] Y
		{
			get
			{
				return FY;
			}
			set
			{
				FY = value;
			}
		}

	} // class TElU2FJwkKey
	
	/// <summary>
	/// Thin subclass of EElU2FError; every constructor passes its arguments on to the matching base
	/// constructor unchanged, so callers can catch this type on its own or as EElU2FError.
	/// </summary>
	public class EElU2FJSAPIError : EElU2FError
	{
		public EElU2FJSAPIError(string AMessage) : base(AMessage)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

	} // class EElU2FJSAPIError

	public class Unit : __Global
	{
		public Unit()
		{
		}
	}

	
	/// <summary>
	/// U2F user: besides name and password it holds the last challenge issued to it and its
	/// registered keys, and serializes all of these through GetData and SetData.
	/// </summary>
	public class TElU2FUser : SBUsers.TElCustomUser
	{

		/// <summary>
		/// Set by DoAddUser and DoCreateNewUser; when null, GetData and SetData run without taking
		/// any lock.
		/// </summary>
		protected internal TElU2FUsers FOwner;
		protected internal TElU2FUserKeys FUserKeys;
		/// <summary>
		/// Replaced by each TElU2FServer challenge call, so only the most recent challenge can pass
		/// the Verify checks.
		/// </summary>
		protected internal string FChallenge;

		public TElU2FUser(string UserName) : base(UserName)
			{
				FChallenge = "";
				FUserKeys = new TElU2FUserKeys(FOwner);
			}

		/// <summary>
		/// Frees the key list, releases the challenge and drops the owner reference before base
		/// cleanup; the owner collection itself is not freed here.
		/// </summary>
		public override void Destroy()
			{
				object local_FUserKeys = FUserKeys;
				SBUtils.__Global.FreeAndNil(ref local_FUserKeys);
				FUserKeys = (TElU2FUserKeys)(local_FUserKeys);
				SBUtils.__Global.ReleaseString(ref FChallenge);
				FOwner = null;
				base.Destroy();
			}

		/// <summary>
		/// Serializes the user in two passes: the first pass estimates Size; the second writes the
		/// body only when Buffer is big enough. The work runs inside the owner's read lock, and the
		/// finally block releases that lock even if a write throws.
		/// </summary>
		public override void GetData(ref byte[] Buffer, ref int Size)
			{
				if (FOwner != null)
				{
					FOwner.FAccess.WaitToRead();
				}
				try
				{
					int i = 0;
					int idx = 0;
					int I = 0;
					TElU2FUserKey PKey = null;
					// Sums the per-key part of the size: 8 covers the two WriteInt values per key
					// (counter and transports) plus the estimated sizes of handle, public key and
					// version. For example, with two keys this adds 16 plus their buffer and
					// string estimates.
					int loopTo = FUserKeys.Count - 1;
					for (idx = 0; idx <= loopTo; idx++)
					{
						I = idx;
						PKey = FUserKeys[I];
						i += 8 + EstimateBufferSize(PKey.KeyHandle) + EstimateBufferSize(PKey.PublicKey) + EstimateStringSize(PKey.Version);
					}
					// The constant 4 is the room for the key count that is written after the three
					// strings.
					Size = EstimateStringSize(FName) + 
					EstimateStringSize(FPassword) + 
					EstimateStringSize(FChallenge) + 4 + 
					i;
					// The body is written only when Buffer is at least as large as Size. Otherwise
					// only Size is set, so a caller can call once to learn the size and again with
					// a big enough buffer.
					if (Size <= (Buffer != null ? Buffer.Length : 0))
					{
						// Resets i to reuse it as the write offset. Fields are written in the same
						// order that SetData reads them: name, password, challenge, key count,
						// then for each key its handle, public key, counter, version and
						// transports.
						i = 0;
						WriteStr(ref Buffer, ref i, FName);
						WriteStr(ref Buffer, ref i, FPassword);
						WriteStr(ref Buffer, ref i, FChallenge);
						WriteInt(ref Buffer, ref i, FUserKeys.Count);
						loopTo = FUserKeys.Count - 1;
						for (idx = 0; idx <= loopTo; idx++)
						{
							I = idx;
							PKey = FUserKeys[I];
							WriteBuf(ref Buffer, ref i, PKey.KeyHandle);
							WriteBuf(ref Buffer, ref i, PKey.PublicKey);
							// The unsigned counter is cast to int for writing, and SetData casts
							// it back to uint, so the round trip keeps the value.
							WriteInt(ref Buffer, ref i, (int)PKey.Counter);
							WriteStr(ref Buffer, ref i, PKey.Version);
							WriteInt(ref Buffer, ref i, (byte)PKey.Transports);
						}
					}
				}
				finally
				{
					if (FOwner != null)
					{
						FOwner.FAccess.Done();
					}
				}
			}

		/// <summary>
		/// Loads a buffer written by GetData, inside the owner's write lock. Read order must match
		/// GetData's write order exactly, or every field after the first mismatch is misread.
		/// </summary>
		public override void SetData(byte[] Value, int Size)
			{
				if (FOwner != null)
				{
					FOwner.FAccess.WaitToWrite();
				}
				try
				{
					TElU2FUserKey PKey = null;
					int i = 0;
					FName = ReadStr(Value, ref i);
					FPassword = ReadStr(Value, ref i);
					FChallenge = ReadStr(Value, ref i);
					// Stated key count from the buffer; the loop below stops at this count or when
					// the read offset reaches Size, whichever comes first.
					int aFR = ReadInt(Value, ref i);
					// Keys are appended to whatever FUserKeys already holds, and the loop compares
					// against the list's total count. For example, with one key already present
					// and aFR = 3, only two keys are read.
					while (i < Size && FUserKeys.Count < aFR)
					{
						PKey = FUserKeys.Add();
						PKey.KeyHandle = ReadBuf(Value, ref i);
						PKey.PublicKey = ReadBuf(Value, ref i);
						PKey.Counter = (uint)ReadInt(Value, ref i);
						PKey.Version = ReadStr(Value, ref i);
						PKey.Transports = (byte)ReadInt(Value, ref i);
					}
				}
				finally
				{
					if (FOwner != null)
					{
						FOwner.FAccess.Done();
					}
				}
			}

		/// <summary>
		/// Static entry point that goes to DoAddUser with the TElU2FUser metaclass singleton.
		/// </summary>
		public static void AddUser(SBUsers.TElUsers Users, string UserName, string Password)
			{
				DoAddUser(TElU2FUser.MetaClass.Instance, Users, UserName, Password);
			}

		public string Challenge
		{
			get
			{
				return FChallenge;
			}
			set
			{
				FChallenge = value;
			}
		}

		public TElU2FUserKeys Keys
		{
			get
			{
				return FUserKeys;
			}
		}
		
		/// <summary>
		/// Returns the dynamically bound meta class instance that describes this very class.
		/// </summary>
		public override SBUsers.TElCustomUser.MetaClass GetMetaClass()
		{
			return TElU2FUser.MetaClass.Instance;
		}

		/// <summary>
		/// Users must be a TElU2FUsers: the cast throws InvalidCastException for any other TElUsers
		/// before the user is added.
		/// </summary>
		public static void DoAddUser(TElU2FUser.MetaClass AClass, SBUsers.TElUsers Users, string UserName, string Password)
			{
				TElU2FUser U = new TElU2FUser(UserName);
				// The owner is set before the user joins the collection, so later serialization of
				// this user uses the collection's lock.
				U.FOwner = (TElU2FUsers)(Users);
				U.SetPassword(Password);
				Users.AddUser(U);
			}
		
		/// <summary>
		/// Class: TElU2FUser.MetaClass
		/// This class is a metaclass implementation for TElU2FUser.
		/// </summary>
		public class MetaClass : SBUsers.TElCustomUser.MetaClass
		{
			/// <summary>
			/// Represents the unique instance of the class TElU2FUser.MetaClass.
			/// </summary>
			public static readonly TElU2FUser.MetaClass Instance;

			protected MetaClass() {}

			static MetaClass()
			{
				Instance = new TElU2FUser.MetaClass();
			}
			
			/// <summary>
			/// Returns the type for objects that this class manages.
			/// </summary>
			/// <returns>the actual system type representing the type TElU2FUser</returns>
			public override Type ActualType()
			{
				return typeof(TElU2FUser);
			}

			/// <summary>
			/// Creates a new instance of TElU2FUser class.
			/// </summary>
			public override object @new(string UserName)
			{
				return new TElU2FUser(UserName);
			}

			/// <summary>
			/// Virtual, so a metaclass subclass can change how users are added; this version goes
			/// straight to DoAddUser.
			/// </summary>
			public virtual void AddUser(SBUsers.TElUsers Users, string UserName, string Password)
			{
				TElU2FUser.DoAddUser(this, Users, UserName, Password);
			}
		}

	} // class TElU2FUser
	

	/// <summary>
	/// Data holder for one sign request: three strings that start empty and a key handle that
	/// starts as an empty array, all stored by reference through the setters.
	/// </summary>
	public class TElU2FJSSignRequest : SBBaseClasses.TSBDisposableBase
	{
		private string FApplicationID;
		private string FChallenge;
		private string FVersion;
		private byte[] FKeyHandle;

		public TElU2FJSSignRequest() : base()
			{
				FApplicationID = "";
				FChallenge = "";
				FVersion = "";
				FKeyHandle = SBUtils.__Global.EmptyArray();
			}

		public override void Destroy()
			{
				SBUtils.__Global.ReleaseString(ref FApplicationID);
				SBUtils.__Global.ReleaseString(ref FChallenge);
				SBUtils.__Global.ReleaseString(ref FVersion);
				SBUtils.__Global.ReleaseArray(ref FKeyHandle);
				base.Destroy();
			}

		public string ApplicationID
		{
			get
			{
				return FApplicationID;
			}
			set
			{
				FApplicationID = value;
			}
		}

		public string Challenge
		{
			get
			{
				return FChallenge;
			}
			set
			{
				FChallenge = value;
			}
		}

		public byte[] KeyHandle
		{
			get
			{
				return FKeyHandle;
			}
			set
			{
				FKeyHandle = value;
			}
		}

		public string Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
			}
		}

	} // class TElU2FJSSignRequest
	
	
	internal static class TSBU2FTransport
	{
		public static short tsbNFC;
	} // class TSBU2FTransport
	
	
	internal static class TSBU2FTransports
	{
		public static short tsbNFCMask;
	} // class TSBU2FTransports
	
	
	internal static class TSBU2FJSAPIVersion
	{
		public static short tsbAPIV1_1;
	} // class TSBU2FJSAPIVersion
	
} // namespace SBU2FCommon

namespace SBU2FServer
{

	/// <summary>
	/// Server side of U2F. The Generate methods issue a challenge, store it on the user and return
	/// JSON; the Verify methods check a reply against that stored challenge and ApplicationID,
	/// update the user's keys and return 0 on success or a numeric result code.
	/// </summary>
	public class TElU2FServer : SBBaseClasses.TSBComponentBase
	{

		/// <summary>
		/// Compared as an exact string with the origin in the client data, so it must match the
		/// origin the client reports, character for character.
		/// </summary>
		protected internal string FApplicationID;

		protected internal SBU2FCommon.TElU2FUsers FUsers;

		/// <summary>
		/// Registration only succeeds when this handler accepts the attestation certificate; with
		/// no handler attached, every registration fails validation.
		/// </summary>
		protected internal SBX509.TSBCertificateValidateEvent FOnCertificateValidate;

		/// <summary>
		/// Draws 16 random bytes, base64url-encodes them and stores the text on the user as the
		/// side effect that the Verify methods later depend on.
		/// </summary>
		protected internal string GenerateChallenge(SBU2FCommon.TElU2FUser User)
			{
				string result = null;
				byte[] ChallengeBytes = null;
				SBUtils.__Global.SetLength(ref ChallengeBytes, 16);
				SBRandom.__Global.SBRndGenerate(ref ChallengeBytes, (ChallengeBytes != null ? ChallengeBytes.Length : 0));
				result = SBU2FCommon.__Global.U2FBase64UrlEncodeBytes(ChallengeBytes);
				// Stored before returning, so a second Generate call on the same user makes any
				// reply to the earlier challenge fail with 141571.
				User.Challenge = result;
				SBUtils.__Global.ReleaseArray(ref ChallengeBytes);
				return result;
			}

		/// <summary>
		/// Starts from false and passes the handler a status preset to cvInvalid; Validate becomes
		/// true only when the handler leaves Status equal to the enum's default value.
		/// </summary>
		protected internal virtual void DoCertificateValidate(SBX509.TElX509Certificate Certificate, ref bool Validate) 
			{
				Validate = false;
				if (FOnCertificateValidate != null)
				{
					SBX509.TSBCertificateValidity Status = SBX509.TSBCertificateValidity.cvInvalid;
					int Reason = 0;
					FOnCertificateValidate(this, Certificate, ref Status, ref Reason);
					Validate = (Status == default(SBX509.TSBCertificateValidity));
				}
			}

		/// <summary>
		/// The users collection is created with a null owner, and the server frees it in Destroy.
		/// </summary>
		public TElU2FServer(SBBaseClasses.TSBComponentBase AOwner)
			{
				FUsers = new SBU2FCommon.TElU2FUsers(null);
			}

		public TElU2FServer() : this(null)
			{
				
			}

		public override void Destroy()
			{
				object local_FUsers = FUsers;
				SBUtils.__Global.FreeAndNil(ref local_FUsers);
				FUsers = (SBU2FCommon.TElU2FUsers)(local_FUsers);
				base.Destroy();
			}

		/// <summary>
		/// Returns an empty string for a null user; otherwise it issues a fresh challenge and
		/// formats it with ApplicationID and the version string "U2F_V2".
		/// </summary>
		public string GenerateRegistrationChallenge(SBU2FCommon.TElU2FUser User)
			{
				string result = null;
				if (User == null)
				{
					result = "";
					return result;
				}
				result = SBU2FCommon.__Global.U2FJSONFormatRegistrationChallenge(GenerateChallenge(User), ApplicationID, "U2F_V2");
				return result;
			}

		/// <summary>
		/// Uses JS API version 2 as the default.
		/// </summary>
		public string GenerateRegisterRequest(SBU2FCommon.TElU2FUser User)
			{
				string result = null;
				result = GenerateRegisterRequest(User, (short)2);
				return result;
			}

		/// <summary>
		/// Builds a one-entry request list, serializes it together with the user's existing keys
		/// and frees the list in finally, which also frees the request it holds.
		/// </summary>
		public string GenerateRegisterRequest(SBU2FCommon.TElU2FUser User, short JSAPIVersion)
			{
				string result = null;
				SBU2FCommon.TElU2FJSRegisterRequest Request = null;
				SBU2FCommon.TElU2FJSRegisterRequests Requests = null;
				if (User == null)
				{
					result = "";
					return result;
				}
				Requests = new SBU2FCommon.TElU2FJSRegisterRequests();
				try
				{
					Request = new SBU2FCommon.TElU2FJSRegisterRequest();
					// The request is added before its fields are set; the list then owns it, so
					// the finally block frees it even if GenerateChallenge or the JSON call
					// throws.
					Requests.Add(Request);
					Request.ApplicationID = this.ApplicationID;
					Request.Challenge = GenerateChallenge(User);
					Request.Version = "U2F_V2";
					result = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterRequest(this.ApplicationID, Requests, User.Keys, 0, 0, JSAPIVersion);
				}
				finally
				{
					object local_Requests = Requests;
					SBUtils.__Global.FreeAndNil(ref local_Requests);
					Requests = (SBU2FCommon.TElU2FJSRegisterRequests)(local_Requests);
				}
				return result;
			}

		/// <summary>
		/// Checks run in this order: parse client data (141580), message type (141570), challenge
		/// (141571), origin (141572), parse registration message (141582), already known key
		/// (141576), certificate load (141574), certificate validation (141575) and signature
		/// (141573, or 141581 if it throws). Only when all pass is the key added with counter 0 and
		/// 0 returned.
		/// </summary>
		public int VerifyRegistrationResponse(SBU2FCommon.TElU2FUser User, string Version, string ClientData, byte[] RegistrationData)
			{
				int result = 0;
				string rClientMessageType = null;
				string rChallenge = null;
				string rOriginalURL = null;
				string rExtra = null;
				byte[] rPubKeyUncompressed = null;
				byte[] rKeyHandle = null;
				byte[] rCertificate = null;
				byte[] rSignature = null;
				SBX509.TElX509Certificate Certificate = null;
				int Ret = 0;
				SBU2FCommon.TElU2FUserKey PKey = null;
				bool IsValid = false;
				SBUtils.__Global.CheckLicenseKey();
				if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
					throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
				if (User == null)
				{
					result = 141569;
					return result;
				}
				rClientMessageType = "";
				rChallenge = "";
				rOriginalURL = "";
				rExtra = "";
				try
				{
					SBU2FCommon.__Global.U2FJSONParseClientData(ClientData, ref rClientMessageType, ref rChallenge, ref rOriginalURL, ref rExtra);
				}
				catch (Exception E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBU2FServer", "TElU2FServer", "VerifyRegistrationResponse", E);
					result = 141580;
					return result;
				}
				// The type must be exactly "navigator.id.finishEnrollment"; a reply made for
				// authentication is turned away here.
				if (rClientMessageType != "navigator.id.finishEnrollment")
				{
					result = 141570;
					return result;
				}
				if (User.Challenge != rChallenge)
				{
					result = 141571;
					return result;
				}
				if (rOriginalURL != this.ApplicationID)
				{
					result = 141572;
					return result;
				}
				try
				{
					SBU2FCommon.__Global.U2FParseRegistrationResponseMessage(RegistrationData, (RegistrationData != null ? RegistrationData.Length : 0), ref rPubKeyUncompressed, ref rKeyHandle, ref rCertificate, ref rSignature);
				}
				catch (Exception E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBU2FServer", "TElU2FServer", "VerifyRegistrationResponse", E);
					result = 141582;
					return result;
				}
				try
				{
					// Looks up the key first by public key with an empty handle, then by handle
					// with an empty public key; a hit either way returns 141576, so a device key
					// cannot be registered twice.
					PKey = User.Keys.Lookup(SBUtils.__Global.EmptyArray(), rPubKeyUncompressed);
					if (PKey != null)
					{
						result = 141576;
						return result;
					}
					PKey = User.Keys.Lookup(rKeyHandle, SBUtils.__Global.EmptyArray());
					if (PKey != null)
					{
						result = 141576;
						return result;
					}
					Certificate = new SBX509.TElX509Certificate(null);
					try
					{

						// A non-zero load result means the attestation certificate bytes could not
						// be read as a certificate.
						Ret = Certificate.LoadFromBufferAuto(rCertificate, 0, (rCertificate != null ? rCertificate.Length : 0), "");
						if (Ret != 0)
						{
							result = 141574;
							return result;
						}
						IsValid = false;
						// Validation happens before the signature check, so a rejected certificate
						// returns 141575 even when the signature is correct.
						DoCertificateValidate(Certificate, ref IsValid);
						if (!IsValid)
						{
							result = 141575;
							return result;
						}
						try
						{
							// The signature is checked over the UTF-8 bytes of the raw ClientData
							// and the origin, together with key handle and public key, against the
							// attestation certificate.
							if (SBU2FCommon.__Global.U2FVerifyRegistrationSignature(SBStrUtils.__Global.StrToUTF8(ClientData), SBStrUtils.__Global.StrToUTF8(rOriginalURL), rKeyHandle, rPubKeyUncompressed, rSignature, Certificate) != 0)
							{
								result = 141573;
								return result;
							}
						}
						catch (Exception E)
						{
							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
								SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBU2FServer", "TElU2FServer", "VerifyRegistrationResponse", E);
							result = 141581;
							return result;
						}
						// An empty or null Version uses the Add overload without a version, so the
						// key gets whatever default that overload applies.
						if (!string.IsNullOrEmpty(Version))
						{
							User.Keys.Add(rKeyHandle, rPubKeyUncompressed, 0, Version);
						}
						else
						{
							User.Keys.Add(rKeyHandle, rPubKeyUncompressed, 0);
						}
						result = 0;
					}
					finally
					{
						object local_Certificate = Certificate;
						SBUtils.__Global.FreeAndNil(ref local_Certificate);
						Certificate = (SBX509.TElX509Certificate)(local_Certificate);
					}
				}
				finally
				{
					// Releases all four parsed arrays on every exit path, including the early
					// duplicate returns.
					SBUtils.__Global.ReleaseArrays(ref rPubKeyUncompressed, ref rKeyHandle, ref rCertificate, ref rSignature);
				}
				return result;
			}

		/// <summary>
		/// Unpacks a JSON register response. A parse failure returns 141579; a non-zero client
		/// error code is mapped to a server code without any verification; otherwise the call goes
		/// to the field-based overload.
		/// </summary>
		public int VerifyRegistrationResponse(SBU2FCommon.TElU2FUser User, string U2FRegisterResponse)
			{
				int result = 0;
				string rVersion = "";
				string rClientData = "";
				string rChallenge = "";
				byte[] rRegistrationData = SBUtils.__Global.EmptyArray();
				int rErrorCode = 0;
				int rRequestType = 0;
				try
				{
					SBU2FCommon.__Global.U2FJSONLoadU2FRegisterResponse(U2FRegisterResponse, ref rVersion, ref rClientData, ref rRegistrationData, ref rErrorCode, ref rChallenge, ref rRequestType);
				}
				catch (Exception E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBU2FServer", "TElU2FServer", "VerifyRegistrationResponse", E);
					result = 141579;
					return result;
				}
				if (rErrorCode == 0)
				{
					result = VerifyRegistrationResponse(User, rVersion, rClientData, rRegistrationData);
				}
				else
				{
					result = SBU2FCommon.__Global.U2FJSAPIErrorToServerError(rErrorCode);
				}
				return result;
			}

		/// <summary>
		/// Same as GenerateRegistrationChallenge, but formats an authentication challenge.
		/// </summary>
		public string GenerateAuthChallenge(SBU2FCommon.TElU2FUser User)
			{
				string result = null;
				if (User == null)
				{
					result = "";
					return result;
				}
				result = SBU2FCommon.__Global.U2FJSONFormatAuthenticationChallenge(GenerateChallenge(User), ApplicationID, "U2F_V2");
				return result;
			}

		public string GenerateAuthRequest(SBU2FCommon.TElU2FUser User)
			{
				string result = null;
				result = GenerateAuthRequest(User, (short)2);
				return result;
			}

		/// <summary>
		/// Issues a fresh challenge and lists the user's registered keys in the sign request JSON;
		/// a null user gives an empty string and no challenge.
		/// </summary>
		public string GenerateAuthRequest(SBU2FCommon.TElU2FUser User, short JSAPIVersion)
			{
				string result = null;
				if (User == null)
				{
					result = "";
					return result;
				}
				result = SBU2FCommon.__Global.U2FJSONSaveU2FSignRequest(GenerateChallenge(User), ApplicationID, User.Keys, 0, 0, JSAPIVersion);
				return result;
			}

		/// <summary>
		/// Checks run in this order: key handle must be registered (141577), then client data parse
		/// (141580), type (141570), challenge (141571), origin (141572), auth message parse
		/// (141583), counter (141578) and signature (141573 or 141581). The stored counter changes
		/// only after everything passes.
		/// </summary>
		public int VerifyAuthResponse(SBU2FCommon.TElU2FUser User, string ClientData, byte[] AuthData, byte[] KeyHandle)
			{
				int result = 0;
				string rClientDataMessageType = null;
				string rChallenge = null;
				string rOriginalURL = null;
				string rExtra = null;
				byte UserPresence = 0;
				uint Counter = 0;
				byte[] rSignature = null;
				SBU2FCommon.TElU2FUserKey PKey = null;
				if (User == null)
				{
					result = 141569;
					return result;
				}
				// Looks up the key by handle alone by passing an empty public key; the key found
				// supplies both the public key and the last counter used below.
				PKey = User.Keys.Lookup(KeyHandle, SBUtils.__Global.EmptyArray());
				if (PKey == null)
				{
					result = 141577;
					return result;
				}
				rClientDataMessageType = "";
				rChallenge = "";
				rOriginalURL = "";
				rExtra = "";
				try
				{
					SBU2FCommon.__Global.U2FJSONParseClientData(ClientData, ref rClientDataMessageType, ref rChallenge, ref rOriginalURL, ref rExtra);
				}
				catch (Exception E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBU2FServer", "TElU2FServer", "VerifyAuthResponse", E);
					result = 141580;
					return result;
				}
				// The type must be exactly "navigator.id.getAssertion", so a registration reply
				// cannot be used to sign in.
				if (rClientDataMessageType != "navigator.id.getAssertion")
				{
					result = 141570;
					return result;
				}
				if (User.Challenge != rChallenge)
				{
					result = 141571;
					return result;
				}
				if (rOriginalURL != this.ApplicationID)
				{
					result = 141572;
					return result;
				}
				try
				{
					SBU2FCommon.__Global.U2FParseAuthResponseMessage(AuthData, (AuthData != null ? AuthData.Length : 0), ref UserPresence, ref Counter, ref rSignature);
				}
				catch (Exception E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBU2FServer", "TElU2FServer", "VerifyAuthResponse", E);
					result = 141583;
					return result;
				}
				try
				{
					// The counter must rise strictly. For example, with a stored counter of 5, a
					// reply counter of 5 or less returns 141578, while 6 goes on to the signature
					// check.
					if (Counter <= PKey.Counter)
					{
						result = 141578;
						return result;
					}
					try
					{
						// The signature covers the UTF-8 client data and origin, the user-presence
						// byte and the counter, and is checked against the stored public key.
						if (SBU2FCommon.__Global.U2FVerifyAuthenticationSignature(SBStrUtils.__Global.StrToUTF8(ClientData), SBStrUtils.__Global.StrToUTF8(rOriginalURL), PKey.PublicKey, rSignature, UserPresence, Counter) != 0)
						{
							result = 141573;
							return result;
						}
					}
					catch (Exception E)
					{
						if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBU2FServer", "TElU2FServer", "VerifyAuthResponse", E);
						result = 141581;
						return result;
					}
					// Stored only after the signature passes, so a forged reply cannot move the
					// counter forward and lock out the real device.
					PKey.Counter = Counter;
					result = 0;
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref rSignature);
				}
				return result;
			}

		/// <summary>
		/// Unpacks a JSON sign response into key handle, auth data and client data. A parse failure
		/// returns 141579 and a client error code is mapped directly; otherwise the fields go to
		/// the overload above.
		/// </summary>
		public int VerifyAuthResponse(SBU2FCommon.TElU2FUser User, string U2FSignResponse)
			{
				int result = 0;
				string rClientData = null;
				string rChallenge = null;
				byte[] rKeyHandle = null;
				byte[] rAuthData = null;
				int rErrorCode = 0;
				int rRequestType = 0;
				try
				{
					SBU2FCommon.__Global.U2FJSONLoadU2FSignResponse(U2FSignResponse, ref rKeyHandle, ref rAuthData, ref rClientData, ref rErrorCode, ref rChallenge, ref rRequestType);
				}
				catch (Exception E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBU2FServer", "TElU2FServer", "VerifyAuthResponse", E);
					result = 141579;
					return result;
				}
				if (rErrorCode == 0)
				{
					result = VerifyAuthResponse(User, rClientData, rAuthData, rKeyHandle);
				}
				else
				{
					result = SBU2FCommon.__Global.U2FJSAPIErrorToServerError(rErrorCode);
				}
				return result;
			}
		
		public string ApplicationID
		{
			get
			{
				return FApplicationID;
			}
			set
			{
				FApplicationID = value;
			}
		}

		public SBU2FCommon.TElU2FUsers Users
		{
			get
			{
				return FUsers;
			}
		}

		/// <summary>
		/// Adds or removes the handler that DoCertificateValidate calls for each registration's
		/// attestation certificate.
		/// </summary>
		public event SBX509.TSBCertificateValidateEvent OnCertificateValidate
		{
			add
			{
				FOnCertificateValidate += value;
			}
			remove
			{
				FOnCertificateValidate -= value;
			}
		}
	} // class TElU2FServer

} // namespace SBU2FServer
