/*
 * Holds the inputs and outcomes of file data storage operations. A parameter object names one
 * object, or two objects with an optional ETag. An exception records the ETag, the modification
 * time or both, and encodes in a small integer which preconditions failed.
 */
using System;
using SBCustomCertStorage;
using SBX509;
using SBHTTPSClient;
using SBUtils;
using SBConstants;
using SBWebUtils;
using SBDistributedDataStorage;
using SBJSON;
using System.Security.Cryptography;
using SBAzureDataStorage;
using SBDataStorageUtils;
using SBServiceDiscovery;

namespace SBFileDataStorage
{
	/// <summary>
	/// Each constructor fills only the fields it takes, so any unset name or ETag stays null.
	/// NewETag has no setter, so FNewETag changes only through the protected internal field.
	/// </summary>
	internal class TElFileDataStorageParams
	{
		protected internal string FObjName, FOtherObjName;
		protected internal byte[] FETag, FNewETag;

		public TElFileDataStorageParams(string ObjName)
		{
			FObjName = ObjName;
		}

		public TElFileDataStorageParams(string ObjName, string OtherObjName)
		{
			FObjName = ObjName;
			FOtherObjName = OtherObjName;
		}

		public TElFileDataStorageParams(string ObjName, string OtherObjName, byte[] ETag)
		{
			FObjName = ObjName;
			FOtherObjName = OtherObjName;
			FETag = ETag;
		}

		public string ObjName
		{
			get
			{
				return FObjName;
			}
		}

		public string OtherObjName
		{
			get
			{
				return FOtherObjName;
			}
		}

		public byte[] ETag
		{
			get
			{
				return FETag;
			}
		}

		public byte[] NewETag
		{
			get
			{
				return FNewETag;
			}
		}
	}

	public class EElPreconditionFailedFileDataStorageError : EElFileDataStorageError
	{
		byte[] FETag;
		DateTime FModTime;
		int FFailedConditions;

		/// <summary>
		/// FailedConditions is 1 for the ETag, 2 for the modification time and 3 when both fail. 3
		/// equals 1 + 2, so each condition keeps its own bit.
		/// </summary>
		public EElPreconditionFailedFileDataStorageError(string Message, byte[] ETag)
			: base(Message)
		{
			FETag = ETag;
			FFailedConditions = 1;
		}

		public EElPreconditionFailedFileDataStorageError(string Message, DateTime ModTime)
			: base(Message)
		{
			FModTime = ModTime;
			FFailedConditions = 2;
		}

		public EElPreconditionFailedFileDataStorageError(string Message, byte[] ETag, DateTime ModTime)
			: base(Message)
		{
			FETag = ETag;
			FModTime = ModTime;
			FFailedConditions = 3;
		}

		public byte[] ETag
		{
			get
			{
				return FETag;
			}
		}

		public DateTime ModTime
		{
			get
			{
				return FModTime;
			}
		}

		public int FailedConditions
		{
			get
			{
				return FFailedConditions;
			}
		}

	}

	internal static class TSBFileDataStorageCondition
	{
		public static int ids;
	}

	internal static class TSBFileDataStorageConditions
	{
		public static int idt;
	}



}
