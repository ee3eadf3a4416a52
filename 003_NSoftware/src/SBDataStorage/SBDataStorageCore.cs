/*
 * Provides shared pieces of data storage: a list that owns storage objects, a base class for
 * security handlers, and the storage error type. The list keeps visible objects separate from
 * hidden ones and frees both sets when cleared. The security handler base declares no-op hooks for
 * encrypting, decrypting and copying objects. It also implements Load and Save, which move handler
 * settings in and out of a PKCS#7 message whose content type is the handler's OID. Subclasses
 * supply the payload through InternalSave and InternalLoad and the OID through GetOID.
 */
namespace SBDataStorage
{
	using System;
	using System.IO;
	using System.Runtime.CompilerServices;
	
	using SBBaseClasses;
	using SBStrUtils;
	using SBUtils;
	using SBLists;
	using SBPKCS7;
	using SBDumper;
	using static SBUtils.__Global;
	using static SBStrUtils.__Global;
    

	/// <summary>
	/// Owns its objects: Clear and Destroy free everything in both the visible and hidden lists.
	/// The indexer and Count reach only the visible list.
	/// </summary>
	public class TElDataStorageObjectList : TSBDisposableBase
	{
    	protected internal ArrayList FList;
    	protected internal ArrayList FHiddenList;

   	 	protected internal void Add(TElCustomDataStorageObject O) 
    	{
        	FList.Add(O);
    	}

    	/// <summary>
    	/// Moves an object out of view without freeing it, and later indexes shift down. For
    	/// example, with [A, B, C], Hide(1) leaves [A, C] visible, Count 2 and this[1] returning C,
    	/// while B stays owned and is freed in Clear.
    	/// </summary>
    	protected internal void Hide(int Index) 
    	{
        	FHiddenList.Add(FList[Index]);
        	FList.RemoveAt(Index);
    	}

    	protected internal TElCustomDataStorageObject GetObject(int Index) 
    	{
        	// Uses "as", so an element not of this type would come back null; Add stores only this
        	// type.
        	TElCustomDataStorageObject ret = FList[Index] as TElCustomDataStorageObject;
        	return ret;
    	}

    	protected internal int GetCount() 
    	{
        	int ret = FList.Count;
        	return ret;
    	}
    	
    	public TElDataStorageObjectList()
		{
			TElDataStorageObjectList __self = this;
			FList = new ArrayList();
			FHiddenList = new ArrayList();
		}

		public override void Destroy()
		{
			TElDataStorageObjectList __self = this;
			// Clear must run first, because it frees the objects through the lists that are freed
			// next.
			__self.Clear();
			object __tempValue0 = FList;
			FreeAndNil(ref __tempValue0);
			FList = (ArrayList)__tempValue0;
			__tempValue0 = FHiddenList;
			FreeAndNil(ref __tempValue0);
			FHiddenList = (ArrayList)__tempValue0;
			base.Destroy();
		}

		public void Clear()
		{
			TElDataStorageObjectList __self = this;
			int i, stop;

			// Each object is freed before the list is emptied, so a cleared list leaves no owned
			// objects behind; hidden objects are freed the same way below.
			stop = FList.Count - 1;
			for (i = 0; i <= stop; i++)
				(FList[i] as TElCustomDataStorageObject).Free();
			FList.Clear();

			stop = FHiddenList.Count - 1;
			for (i = 0; i <= stop; i++)
				(FHiddenList[i] as TElCustomDataStorageObject).Free();
			FHiddenList.Clear();
		}

		[IndexerName("Objects")]
		public TElCustomDataStorageObject this[int Index] 
		{
			get 
			{
				TElDataStorageObjectList __self = this;
				return __self.GetObject(Index);
			}
		}

		public int Count
		{
			get
			{
				TElDataStorageObjectList __self = this;
				return __self.GetCount();
			}
		}
    
	}
	

	/// <summary>
	/// Base for handlers that protect stored objects. Every hook here does nothing or returns an
	/// empty, null, zero or false default, and subclasses override the ones they support. Load and
	/// Save are not virtual; they route through the InternalLoad, InternalSave and GetOID
	/// overrides.
	/// </summary>
	public class TElCustomDataStorageSecurityHandler : TSBComponentBase
	{
		/// <summary>
		/// The base type cannot produce an instance of the needed type, so this throws unless
		/// overridden.
		/// </summary>
		protected internal virtual TElCustomDataStorageSecurityHandler CreateInstance() 
		{
			throw new EElDataStorageSecurityHandlerError("Failed to create security handler of the needed type");
		}

		protected internal virtual void WriteBlock(TElCustomDataStorage Storage, Stream Stream, long Count, long Offset, ref long Written, TElCustomDataStorageObject Obj, object Data) 
		{
			
		}

		protected internal virtual void WriteObject(TElCustomDataStorage Storage, Stream Stream, long Count, TElCustomDataStorageObject Obj, object Data) 
		{
			
		}

		protected internal virtual void ReadBlock(TElCustomDataStorage Storage,
			long Offset,
			long Size,
			Stream Dest,
			ref long Read,
			TElCustomDataStorageObject Obj,
			object Data) 
		{
			
		}

		protected internal virtual void ReadObject(TElCustomDataStorage Storage,
			Stream Dest,
			TElCustomDataStorageObject Obj,
			object Data) 
		{
			
		}

		/// <summary>
		/// Returning null means the base handler offers no processing stream.
		/// </summary>
		protected internal virtual Stream GetProcessingStream(TElCustomDataStorage Storage, Stream Dest, TElCustomDataStorageObject Obj, object Data) 
		{
			Stream ret = null;
			return ret;
		}

		protected internal virtual void ReleaseProcessingStream(Stream Stream) 
		{
			
		}

		/// <summary>
		/// The base handler produces no copy and returns null.
		/// </summary>
		protected internal virtual TElCustomDataStorageObject CopyObject(TElCustomDataStorage Storage, TElCustomDataStorageObject Obj, object Data) 
		{
			TElCustomDataStorageObject ret = null;
			return ret;
		}

		protected internal virtual void InternalLoad(byte[] Data) 
		{
			
		}

		protected internal virtual byte[] InternalSave() 
		{
			byte[] ret = EmptyArray();
			return ret;
		}

		protected internal virtual void InternalLoadTrailer(byte[] Data) 
		{

		}

		protected internal virtual byte[] InternalSaveTrailer() 
		{
			byte[] ret = EmptyArray();
			return ret;
		}

		/// <summary>
		/// The base handler writes no trailer, so it reports zero space for one.
		/// </summary>
		protected internal virtual int GetMaxTrailerSize() 
		{
			int ret = 0;
			return ret;
		}

		protected internal void Load(byte[] Data) 
		{
			TElCustomDataStorageSecurityHandler __self = this;
			// Traces the incoming bytes only when a dumper exists and is enabled. The length is
			// taken as zero for a null buffer.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, __self.InternalObjectID, "Cloud", "SBDataStorage", "TElCustomDataStorageSecurityHandler", "Load", "Data:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, __self.InternalObjectID, "Cloud", "SBDataStorage", "TElCustomDataStorageSecurityHandler", "Load", Data, 0, Data != null ? Data.Length : 0);
			}
			
			// Resets before parsing, so settings from an earlier load are dropped even if this
			// load then fails.
			__self.Reset();
			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				// A nonzero parser result is raised as a storage error with the code placed in the
				// message.
				int err = msg.LoadFromBuffer(Data);
				if (err != 0)
					throw new EElDataStorageError(String.Format("Bad security info, error {0}", err));
				// Two shapes are accepted: signed data, whose inner content type and content are
				// checked, or a plain message of custom content type, which is what Save writes.
				// Any other content type throws.
				if (msg.ContentType == TSBPKCS7ContentType.ctSignedData)
				{
					__self.ProcessSignedData(msg.SignedData);
				}
				else if (msg.ContentType == TSBPKCS7ContentType.ctUnknown)
				{
					__self.ProcessSecContent(msg.CustomContentType, msg.Data);
				}
				else 
					throw new EElDataStorageError("Bad content type");
			}
			finally
			{
				object __tempValue0 = msg;
				FreeAndNil(ref __tempValue0);
				msg = (TElPKCS7Message)__tempValue0;
			}
		}

		/// <summary>
		/// Wraps InternalSave's bytes in a PKCS#7 message whose custom content type is GetOID. Load
		/// on the result therefore takes the custom-content branch and passes the same bytes to
		/// InternalLoad.
		/// </summary>
		protected internal byte[] Save() 
		{
			TElCustomDataStorageSecurityHandler __self = this;
			byte[] ret = null;
			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				byte[] buffer = __self.InternalSave();
				try
				{
					msg.ContentType = TSBPKCS7ContentType.ctUnknown;
					msg.CustomContentType = __self.GetOID();
					msg.Data = buffer;
					// SaveToBuffer is called twice. The first call, with an empty buffer, reports
					// the needed size in outSize. The array is then sized to that, the second call
					// fills it, and the final SetLength trims it to the size actually written.
					int outSize = 0;
					msg.SaveToBuffer(ref ret, ref outSize);
					SetLength(ref ret, outSize);
					msg.SaveToBuffer(ref ret, ref outSize);
					SetLength(ref ret, outSize);
				}
				finally
				{
					// The payload buffer is released whether or not encoding succeeds.
					ReleaseArray(ref buffer);
				}
			}
			finally 
			{
				object __tempValue0 = msg;
				FreeAndNil(ref __tempValue0);
				msg = (TElPKCS7Message)__tempValue0;
			}
			return ret;
		}

		protected internal  void ProcessSignedData(TElPKCS7SignedData Data) 
		{
			TElCustomDataStorageSecurityHandler __self = this;
			__self.ProcessSecContent(Data.ContentType, Data.Content);
		}

		protected internal void ProcessSecContent(byte[] ContentType, byte[] Data) 
		{
			TElCustomDataStorageSecurityHandler __self = this;
			// The content type must equal this handler's OID byte for byte, so data saved by a
			// handler of another type is rejected before InternalLoad sees it.
			if (!CompareContent(ContentType, __self.GetOID())) 
			{
				throw new EElDataStorageSecurityHandlerError("Bad content type");
			}
			__self.InternalLoad(Data);
		}

		protected internal virtual byte[] GetDataEncryptionKey() 
		{
			byte[] ret = EmptyArray();
			return ret;
		}

		protected internal virtual void SetDataEncryptionKey(byte[] Value)
		{
		}

		protected internal virtual void AssignAuthSettings(TElCustomDataStorageSecurityHandler Source)
		{
		}

		protected internal virtual bool CanCopyWith(TElCustomDataStorageSecurityHandler Handler)
		{
			// By default, a handler allows copying with any other handler.
			bool ret = true;
			return ret;
		}

		public TElCustomDataStorageSecurityHandler()
		{
		}

		public virtual void Reset()
		{
			
		}

		public virtual byte[] GetOID() 
		{
			byte[] ret = EmptyArray();
			return ret;
		}

		public virtual string GetDescription() 
		{
			string ret = EmptyString;
			return ret;
		}

		public virtual bool CanEncrypt() 
		{
			bool ret = false;
			return ret;
		}

		public virtual bool CanDecrypt() 
		{
			bool ret = false;
			return ret;
		}

		public virtual void ClearCache() 
		{
			
		}
		
		/// <summary>
		/// A shared singleton that gives the handler's type and a factory. GetMetaClass returns it,
		/// so callers can create a handler without naming the class.
		/// </summary>
		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected MetaClass()
			{
			}
	
			public virtual Type ActualType() 
			{
				return typeof(TElCustomDataStorageSecurityHandler);
			}
	
			public virtual Object @new() 
			{
				return new TElCustomDataStorageSecurityHandler();
			}
		}


		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

	
	}

    /// <summary>
    /// Raised for storage failures; every constructor passes its arguments unchanged to the base
    /// error type.
    /// </summary>
    public class EElDataStorageError : ESecureBlackboxError 
    {
		public EElDataStorageError(string AMessage) : base(AMessage) {}
		
		public EElDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		
		public EElDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		
		public EElDataStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		
		
		public EElDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
		 : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		
		
		public EElDataStorageError(int AErrorCode, string AMessageFormat, string Param1)
		: base(AErrorCode, AMessageFormat, Param1) {}
		
		
		public EElDataStorageError(int AErrorCode, string AMessageFormat, int Param1)
		 : base(AErrorCode, AMessageFormat, Param1) {}
		
		
		public EElDataStorageError(int AErrorCode, String AMessageFormat, string Param1, int Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		
		public EElDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) 
		
		: base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		
		public EElDataStorageError(int AErrorCode, String AMessageFormat, int Param1, int Param2)
		:  base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		
		public EElDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) 
		: base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		
		public EElDataStorageError(int AErrorCode, String AMessageFormat, String Param1, 
		 int Param2, int Param3)
		:  base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		
		
		public EElDataStorageError(int AErrorCode, String AMessageFormat, int Param1,
		int Param2, int Param3)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		
		
		public EElDataStorageError(int AErrorCode, String AMessageFormat, int Param1, 
		 int Param2, int Param3, int Param4)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		
		
		public EElDataStorageError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, string Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		
		public EElDataStorageError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		
		public EElDataStorageError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		
		
		public EElDataStorageError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		
		
		public EElDataStorageError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, string Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		
	}
	
}
