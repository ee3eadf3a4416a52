/*
 * Describes objects held in a file-based data storage, plus the error type it raises. ComposeETag
 * builds a 16-byte tag from a modification time and a size. TElFileDataStorageObject carries that
 * tag along with the object's size, name and modification time. Assign and Clone copy these values
 * between objects of the same class, giving the copy its own tag array. The string constants are
 * error messages, and fdscETag and fdscModTime are two distinct single-bit values.
 */
using System;

using SBUtils;
using SBDataStorage;
using SBConstants;
namespace SBFileDataStorage
{
	public class __Global
	{
		public const int fdscETag = 1;
		public const int fdscModTime = 2;
		internal const string SOperationInterruptedByUser = "Operation interrupted by user";
		internal const string SObjectAlreadyExists = "Object already exists";
		internal const string SObjectDoesNotExist = "Object does not exist";
		internal const string SBadParameters = "Bad parameters";
		internal const string SFailedToCopyObject = "Failed to copy object";
		internal const string SFileInaccessible = "Storage file is inaccessible";
		internal const string SPreconditionFailed = "Precondition failed";
		internal const string SAttemptToAccessMetadataFilesInEmbMDMode = "An attempt to access external metadata objects was performed while in embedded metadata mode";
		internal const string SInvalidFileExtensions = "Data file extension cannot equal metadata file extension";

		/// <summary>
		/// The first 8 bytes come from the Unix time of ModTime and the next 8 from Size, each
		/// written by GetBytes64. Two tags are equal only when both numbers match, so a change in
		/// size, or in time at the resolution DateTimeToUnixTime gives, changes the tag.
		/// </summary>
		public static byte[] ComposeETag(DateTime ModTime, long Size)
		{
			byte[] result = null;
			long UnixTime;
			UnixTime = SBUtils.__Global.DateTimeToUnixTime(ModTime);
			SBUtils.__Global.SetLength(ref result, 16);
			SBUtils.__Global.GetBytes64(UnixTime, ref result, 0);
			SBUtils.__Global.GetBytes64(Size, ref result, 8);
			return result;
		}
	}

	public class Unit : __Global
	{
		public Unit()
		{
			;
		}
	}
}
namespace SBFileDataStorage
{
	using SBUtils;
	using SBDataStorage;
	using SBStrUtils;

	[SBTypes.PopulateAsyncMethods(true)]
	public class TElFileDataStorageObject : TElCustomDataStorageObject
	{
		protected internal long FSize;
		protected internal DateTime FModificationTime;
		protected internal byte[] FETag;

		/// <summary>
		/// FETag is left null and FModificationTime at its default value.
		/// </summary>
		public TElFileDataStorageObject()
		{
			FHandler = null;
			FSize = 0;
			FName = "";
			FSecured = false;
		}

		public override void Destroy()
		{
			// The handler is freed through a local Object variable because a ref argument must
			// match FreeAndNil's parameter type exactly. The nulled value is then written back to
			// FHandler.
			Object h = FHandler;
			SBUtils.__Global.FreeAndNil(ref h);
			FHandler = (TElCustomDataStorageSecurityHandler)h;
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseArray(ref FETag);
			base.Destroy();
		}

		public override void Assign(TElCustomDataStorageObject Source)
		{
			// A Source of another class, or a null Source, is refused with error 129030 before any
			// field changes.
			if (!(Source is TElFileDataStorageObject)) throw new EElFileDataStorageError(129030, __Global.SBadParameters);
			base.Assign(Source);
			// The size, name, modification time and tag are copied, so a Clone describes the
			// same stored object.
			FSize = (Source as TElFileDataStorageObject).FSize;
			FName = (Source as TElFileDataStorageObject).FName;
			FModificationTime = (Source as TElFileDataStorageObject).FModificationTime;
			// Cloning keeps the two objects from sharing one array; a null tag stays null.
			FETag = (Source as TElFileDataStorageObject).FETag == null ? null : (byte[])(Source as TElFileDataStorageObject).FETag.Clone();
		}

		/// <summary>
		/// Creates an empty file object and fills it through Assign, so Clone copies exactly what
		/// Assign copies.
		/// </summary>
		public override TElCustomDataStorageObject Clone()
		{
			TElCustomDataStorageObject result = new TElFileDataStorageObject();
			result.Assign(this);
			return result;
		}

		public long Size { get { return FSize; } }

		public DateTime ModificationTime { get { return FModificationTime; } }

		/// <summary>
		/// Returns the stored array itself, so changes a caller makes to it show up in this object.
		/// </summary>
		public byte[] ETag { get { return FETag; } }
	}

	/// <summary>
	/// Exception type for file data storage errors; every constructor forwards its arguments to
	/// EElDataStorageError.
	/// </summary>
	public class EElFileDataStorageError : EElDataStorageError
	{
		public EElFileDataStorageError(string AMessage) : base(AMessage)
		{
		}

		public EElFileDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElFileDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElFileDataStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElFileDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElFileDataStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElFileDataStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElFileDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElFileDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElFileDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElFileDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElFileDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElFileDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElFileDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElFileDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElFileDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElFileDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElFileDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElFileDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
