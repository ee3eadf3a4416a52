/*
 * Adds create, delete, existence, refresh, write and read operations for storage objects addressed
 * by a container name and an object name, optionally with a shared access signature. Most
 * overloads only fill in defaults (empty strings, null lists, -1 for InitialSize, the msoaNone
 * access condition) and forward to a few core overloads. Those core overloads build a params
 * object, hand it to DSWriteObject, DSReadObject or DSDeleteObject, and dispose it in a finally
 * block. ObjectExists and RefreshObject query the service themselves instead. Overloads that take
 * ContentMD5 never pass a security handler, and those that take a handler take no ContentMD5.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using SBUtils;
using SBTypes;
using SBStrUtils;
using SBMath;
using SBHTTP;
using SBHTTPSClient;
using SBDataStorage;
using SBStringList;
using SBRDN;
using SBPGPKeys;

namespace SBWinAzureDataStorage
{
	using ElE = EElWinAzureDataStorageError;

	public partial class TElWinAzureDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Creates an object with empty content and returns a handle to it. It first checks for an
		/// existing object unless overwriting is enabled, then writes an empty stream with the
		/// given properties and InitialSize. Finally it acquires the stored object. ObjectExists
		/// can itself throw error 129029 for a status other than 200 or 404, so this method may
		/// fail before anything is written.
		/// </summary>
		public TElWinAzureDataStorageObject CreateObject(
				string ContainerName,
				string ObjName, 
				string ContentType,
				string ContentEncoding,
				string ContentLanguage,
				string ContentMD5,
				TElStringList Metadata,
				TElStringList Headers,
				string SharedAccessSignature,
				long InitialSize
		)
		{

			// With FOverwrite set, the HEAD request is skipped entirely and the write below
			// replaces any existing object. With it cleared, an existing name raises error 129032
			// and nothing is written.
			if ( ( !FOverwrite ) && ObjectExists(ContainerName, ObjName, SharedAccessSignature) )
			{
				throw new ElE(129032, "Object already exists");
			}

			// The empty stream makes the new object start with no data; only the headers, metadata
			// and InitialSize reach the service.
			MemoryStream Stream = new MemoryStream();
			try
			{
				// This resolves to the shared-access-signature overload that takes ContentMD5, so
				// the object is written without a security handler.
				WriteObject(ContainerName, ObjName, SharedAccessSignature, Stream, ContentType, ContentEncoding, ContentLanguage, 
					ContentMD5, Metadata, Headers, InitialSize);				
			    // AcquireObject runs only after the write succeeds, so the returned object
			    // describes what is now stored; the finally block still disposes the stream after
			    // this return.
			    return AcquireObject(ContainerName, ObjName, SharedAccessSignature);
			}
			finally
			{
				Stream.Dispose();
				Stream = null;
			}
		}

		/// <summary>
		/// Deletes with no shared access signature and no extra headers, through the Headers
		/// overload.
		/// </summary>
		public void DeleteObject([In] string ContainerName, [In] string Name)
		{
			DeleteObject(ContainerName, Name, (TElStringList)null);
		}

		/// <summary>
		/// Deletes the stored object and then releases the caller's handle. If the delete throws,
		/// the handle is neither released nor cleared.
		/// </summary>
		public void DeleteObject([SBInOut] ref TElWinAzureDataStorageObject Obj)
		{
			DeleteObject(Obj.ContainerName, Obj.Name, (TElStringList)null);
			// ReleaseObject takes a ref to the base type, so the handle is copied into a
			// base-typed local to be passed by reference.
			TElCustomDataStorageObject t1 = (TElCustomDataStorageObject) Obj;
			ReleaseObject(ref t1);
			// Clearing the caller's reference keeps it from using a released object.
			Obj = null;
		}

		/// <summary>
		/// Core delete without a shared access signature; the params object alone identifies the
		/// target, so DSDeleteObject receives a null object.
		/// </summary>
		public void DeleteObject([In] string ContainerName, [In] string Name, [In] TElStringList Headers)
		{
			TElWinAzureBaseParams Params = new TElWinAzureBaseParams(ContainerName, Name, Headers);
			try
			{
				TElCustomDataStorageObject Obj = null;
				// Obj starts as null and is passed by ref only because DSDeleteObject's signature
				// requires it.
				DSDeleteObject(ref Obj, Params);
			}
			finally
			{
				Params.Dispose();
				Params = null;
			}
		}

		/// <summary>
		/// Adds a shared access signature to the delete and sends no extra headers.
		/// </summary>
		public void DeleteObject([In] string ContainerName, [In] string Name, [In] string SharedAccessSignature)
		{
			DeleteObject(ContainerName, Name, SharedAccessSignature, null);
		}

		/// <summary>
		/// Same delete-then-release sequence as the handle overload above, but the request carries
		/// a shared access signature.
		/// </summary>
		public void DeleteObject([SBInOut] ref TElWinAzureDataStorageObject Obj, [In] string SharedAccessSignature)
		{
			DeleteObject(Obj.ContainerName, Obj.Name, SharedAccessSignature, null);
			TElCustomDataStorageObject t1 = (TElCustomDataStorageObject) Obj;
			ReleaseObject(ref t1);
			Obj = null;
		}

		/// <summary>
		/// Core delete with a shared access signature; it mirrors the Headers-only overload except
		/// for the params constructor used.
		/// </summary>
		public void DeleteObject([In] string ContainerName, [In] string Name, [In] string SharedAccessSignature, [In] TElStringList Headers)
		{
			TElWinAzureBaseParams Params = new TElWinAzureBaseParams(ContainerName, Name, SharedAccessSignature, Headers);
			try
			{
				TElCustomDataStorageObject Obj = null;
				DSDeleteObject(ref Obj, Params);
			}
			finally
			{
				Params.Dispose();
				Params = null;
			}
		}

		/// <summary>
		/// The shorter ObjectExists overloads fill in null headers and an empty shared access
		/// signature, then reach the four-argument overload that sends the request.
		/// </summary>
		public bool ObjectExists([In] string ContainerName, [In] string Name)
		{
			bool Result = ObjectExists(ContainerName, Name, (TElStringList)null);
			return Result;
		}

		public bool ObjectExists([In] TElWinAzureDataStorageObject Obj)
		{
			bool Result = ObjectExists(Obj.ContainerName, Obj.Name, (TElStringList)null);
			return Result;
		}

		public bool ObjectExists([In] string ContainerName, [In] string Name, [In] TElStringList Headers)
		{
			// An empty string here means the request carries no shared access signature.
			bool Result = ObjectExists(ContainerName, Name, "", Headers);
			return Result;
		}

		public bool ObjectExists([In] string ContainerName, [In] string Name, [In] string SharedAccessSignature)
		{
			bool Result = ObjectExists(ContainerName, Name, SharedAccessSignature, null);
			return Result;
		}

		public bool ObjectExists([In] TElWinAzureDataStorageObject Obj, [In] string SharedAccessSignature)
		{
			bool Result = ObjectExists(Obj.ContainerName, Obj.Name, SharedAccessSignature, null);
			return Result;
		}

		/// <summary>
		/// Sends a HEAD request for the object and turns the status into a result: 200 gives true
		/// and 404 gives false. Any other status throws error 129029 with the code and the server's
		/// reason phrase, so a 403, for example, surfaces as an exception rather than false.
		/// </summary>
		public bool ObjectExists([In] string ContainerName, [In] string Name, [In] string SharedAccessSignature, [In] TElStringList Headers)
		{
			// PrepareHTTPRequest receives this copy rather than the caller's list, so anything it
			// adds to the headers never appears in Headers.
			TElStringList HeadersCopy = new TElStringList();
			try
			{
				if (Headers != null)
				{
					for (int i = 0; i < Headers.Count; i++)
					{
						HeadersCopy.Add(Headers[i]);
					}
				}
				// The copy is disposed right after this call and before the HEAD is sent, so
				// PrepareHTTPRequest must take what it needs from the list during the call.
				PrepareHTTPRequest("HEAD", FAccountName, ContainerName, Name, null, "", "", 0L, HeadersCopy, SharedAccessSignature, "", null);
			}
			finally
			{
				HeadersCopy.Dispose();
				HeadersCopy = null;
			}
			string Prefix = GetHTTPPrefix();
			int res;
			try
			{
				// The full URL is the scheme prefix followed by the resource URL built from the
				// account, container, object name and signature.
				res = FHTTPClient.Head(Prefix + GetResourceURL(true, FAccountName, ContainerName, Name, null, SharedAccessSignature, false));
			}
			finally
			{
				// FinalizeHTTPRequest runs whether Head returns or throws, pairing with the
				// PrepareHTTPRequest call above.
				FinalizeHTTPRequest();
			}
			// The status is classified only after FinalizeHTTPRequest, so the reason phrase used
			// in the exception is read from FHTTPClient after finalization.
			bool t1 = res == 200;
			if (!t1)
			{
				bool t2 = res == 404;
				if (!t2)
				{
				    throw new ElE(129029, res, "HTTP request failed with code {0}, message is {1}", res, FHTTPClient.ServerReasonPhrase);
				}
			}
			return t1;
		}

		/// <summary>
		/// Both short RefreshObject overloads end in the three-argument overload, with null headers
		/// or an empty shared access signature filled in.
		/// </summary>
		public void RefreshObject(TElWinAzureDataStorageObject Obj)
		{
			RefreshObject(Obj, (TElStringList)null);
		}

		public void RefreshObject(TElWinAzureDataStorageObject Obj, string SharedAccessSignature)
		{
			RefreshObject(Obj, SharedAccessSignature, null);
		}

		public void RefreshObject(TElWinAzureDataStorageObject Obj, TElStringList Headers)
		{
			RefreshObject(Obj, "", Headers);
		}

		/// <summary>
		/// Re-reads the object's properties and metadata from the service and overwrites the
		/// matching fields on Obj. It also sets FSecured when the object carries secure metadata.
		/// The temporary metadata list is disposed at the end, so Obj keeps its own copy.
		/// </summary>
		public void RefreshObject(TElWinAzureDataStorageObject Obj, string SharedAccessSignature, TElStringList Headers)
		{
			TElStringList MD = new TElStringList();
			// These locals are initialised only because GetObjectInfo takes them by ref; their
			// starting values are replaced by the call.
			string ContentType = null, ContentEncoding = null, ContentLanguage = null, ContentMD5 = null, ETag = null;
			DateTime date = new DateTime();
			long SeqNum = 0L, Size = 0L, AppendOffset = 0L; 
			bool Locked = false; 
			string CopyStatus = null, LeaseStatus = null;
			byte[] PlainSecMetadata = null;

			try
			{
			    GetObjectInfo(Obj.ContainerName, Obj.Name, SharedAccessSignature, Headers, MD, ref ContentType, 
					ref ContentEncoding, ref ContentLanguage, ref ContentMD5, ref ETag, ref SeqNum, 
					ref date, ref Size, ref AppendOffset, ref Locked, ref CopyStatus, ref LeaseStatus, ref PlainSecMetadata);

				Obj.FContentType = ContentType;
				Obj.FContentEncoding = ContentEncoding;
				Obj.FContentLanguage = ContentLanguage;
				Obj.FContentMD5 = ContentMD5;
				Obj.FETag = ETag;
				Obj.FSequenceNumber = SeqNum;
				Obj.FLocked = Locked;
				Obj.FLastModified = date;
				// Assign copies the entries, which matters because MD is disposed in the finally
				// block below.
				Obj.FMetadata.Assign(MD);
				Obj.FSize = Size;
				Obj.FCopyStatus = CopyStatus;
				Obj.FLeaseStatus = LeaseStatus;
				// The array is cloned so Obj does not share its buffer with the value returned by
				// GetObjectInfo.
				Obj.FPlainSecMetadata = SBUtils.__Global.CloneArray(PlainSecMetadata);
				// Non-empty plain secure metadata is enough to mark the object secured; otherwise
				// the metadata entries are searched for one starting with FSecMetadataID.
				if (PlainSecMetadata != null && PlainSecMetadata.Length > 0)
				{
					Obj.FSecured = true;
				}
				else
				{
					TElStringList t1 = MD;
					// A counted loop: with Count 0, t2 is -1 and the loop is skipped. With Count
					// 3, t2 becomes 3 and i takes the values 0, 1 and 2. The break stops at the
					// first matching entry.
					int t2 = t1.Count - 1;
					int i = 0;
					if (i <= t2)
					{
						t2++;
						do
						{
							if (SBStrUtils.__Global.StringStartsWith(MD[i], FSecMetadataID))
							{
								Obj.FSecured = true;
								break;
							}
							i++;
						} while (i != t2);
					}
				}
			}
			finally
			{
				MD.Dispose();
				MD = null;
			}
		}

		/// <summary>
		/// Write overloads without an explicit InitialSize pass -1, and those without content
		/// properties pass empty strings and null lists. Each eventually reaches one of four core
		/// overloads that build the write params.
		/// </summary>
		public void WriteObject([In] string ContainerName, [In] string Name, [In] Stream Data, [In] TElCustomDataStorageSecurityHandler Handler)
		{
			WriteObject(ContainerName, Name, Data, Handler, -1L);
		}

		public void WriteObject([In] string ContainerName, [In] string Name, [In] Stream Data, 
			[In] string ContentType,
			[In] string ContentEncoding,
			[In] string ContentLanguage,
			[In] TElStringList Metadata,
			[In] TElStringList Headers,
			[In] TElCustomDataStorageSecurityHandler Handler)
		{
			WriteObject(ContainerName, Name, Data, ContentType, ContentEncoding, ContentLanguage, Metadata, Headers, Handler, -1L);
		}

		/// <summary>
		/// Fills in only the -1 InitialSize and keeps the lease ID, forwarding to the core overload
		/// that carries a lease ID.
		/// </summary>
		public void WriteObject([In] string ContainerName, [In] string Name, [In] Stream Data, [In] string ContentType, [In] string ContentEncoding,
				[In] string ContentLanguage, [In] TElStringList Metadata, [In] TElStringList Headers, [In] TElCustomDataStorageSecurityHandler Handler, string LeaseID)
		{
			WriteObject(ContainerName, Name, Data, ContentType, ContentEncoding, ContentLanguage, Metadata, Headers, Handler, -1L, LeaseID);
		}

		public void WriteObject([In] string ContainerName, [In] string Name, [In] Stream Data, [In] string ContentType, 
			[In] string ContentEncoding,
			[In] string ContentLanguage,
			[In] string ContentMD5,
			[In] TElStringList Metadata,
			[In] TElStringList Headers)
		{
			WriteObject(ContainerName, Name, Data, ContentType, ContentEncoding, ContentLanguage, ContentMD5, Metadata, Headers, -1L);
		}
		
		public void WriteObject([In] TElWinAzureDataStorageObject Obj, [In] Stream Data, [In] string ContentType, 
			[In] string ContentEncoding,
			[In] string ContentLanguage,
			[In] TElStringList Metadata,
			[In] TElStringList Headers,
			[In] TElCustomDataStorageSecurityHandler Handler)
		{
			WriteObject(Obj, Data, ContentType, ContentEncoding, ContentLanguage, Metadata, Headers, Handler, -1L);
		}

		public void WriteObject([In] TElWinAzureDataStorageObject Obj, [In] Stream Data, [In] string ContentType, 
			[In] string ContentEncoding,
			[In] string ContentLanguage,
			[In] string ContentMD5,
			[In] TElStringList Metadata,
			[In] TElStringList Headers)
		{
			WriteObject(Obj, Data, ContentType, ContentEncoding, ContentLanguage, ContentMD5, Metadata, Headers, -1L);
		}

		/// <summary>
		/// This chain passes through the next overload and ends in the lease-ID core overload with
		/// an empty lease ID.
		/// </summary>
		public void WriteObject([In] string ContainerName, [In] string Name, [In] Stream Data, [In] TElCustomDataStorageSecurityHandler Handler, long InitialSize)
		{			
			WriteObject(ContainerName, Name, Data, "", "", "", null, null, Handler, InitialSize);
		}

		public void WriteObject([In] string ContainerName, [In] string Name, [In] Stream Data, [In] string ContentType, [In] string ContentEncoding,
				[In] string ContentLanguage, [In] TElStringList Metadata, [In] TElStringList Headers, [In] TElCustomDataStorageSecurityHandler Handler, long InitialSize)
		{
			// An empty lease ID is passed when the caller gives none.
			WriteObject(ContainerName, Name, Data, ContentType, ContentEncoding, ContentLanguage, Metadata, Headers, Handler, InitialSize, "");
		}

		/// <summary>
		/// Core write with ContentMD5 and no shared access signature. The params get an empty
		/// signature, and DSWriteObject runs with no security handler.
		/// </summary>
		public void WriteObject([In] string ContainerName, [In] string Name, [In] Stream Data, [In] string ContentType, [In] string ContentEncoding,
				[In] string ContentLanguage, [In] string ContentMD5, [In] TElStringList Metadata, [In] TElStringList Headers, long InitialSize)
		{
			// The name is validated before any params object or request is created.
			ValidateObjectName(Name);
			TElWinAzureObjectWriteParams Params = new TElWinAzureObjectWriteParams(ContainerName, Name, "", ContentType, ContentEncoding, ContentLanguage, ContentMD5, Metadata, Headers, InitialSize);
			try
			{
				// No existing object is passed, so the write is described entirely by the params.
				DSWriteObject(Data, 0L, null, Params, null);
			}
			finally
			{
				Params.Dispose();
				Params = null;
			}
		}

		/// <summary>
		/// Overloads taking an object use only its ContainerName and Name; its other properties are
		/// not sent with the write.
		/// </summary>
		public void WriteObject([In] TElWinAzureDataStorageObject Obj, [In] Stream Data, [In] string ContentType, [In] string ContentEncoding,
				[In] string ContentLanguage, [In] TElStringList Metadata, [In] TElStringList Headers, [In] TElCustomDataStorageSecurityHandler Handler, long InitialSize)
		{
			WriteObject(Obj.ContainerName, Obj.Name, Data, ContentType, ContentEncoding, ContentLanguage, Metadata, Headers, Handler, InitialSize);
		}

		public void WriteObject([In] TElWinAzureDataStorageObject Obj, [In] Stream Data, [In] string ContentType, 
				[In] string ContentEncoding, [In] string ContentLanguage,
				[In] string ContentMD5, [In] TElStringList Metadata, [In] TElStringList Headers, long InitialSize)
		{
			WriteObject(Obj.ContainerName, Obj.Name, Data, ContentType, ContentEncoding, ContentLanguage, ContentMD5, Metadata, Headers, InitialSize);
		}

		/// <summary>
		/// Shared-access-signature counterparts of the overloads above; they fill the same defaults
		/// and reach the two core overloads that take a signature.
		/// </summary>
		public void WriteObject([In] string ContainerName, [In] string Name, [In] string SharedAccessSignature, [In] Stream Data, [In] TElCustomDataStorageSecurityHandler Handler)
		{
			WriteObject(ContainerName, Name, SharedAccessSignature, Data, "", "", "", null, null, Handler, -1L);
		}

		public void WriteObject([In] string ContainerName, [In] string Name, [In] string SharedAccessSignature, [In] Stream Data, 
			[In] string ContentType,
			[In] string ContentEncoding, 
			[In] string ContentLanguage,
			[In] TElStringList Metadata,
			[In] TElStringList Headers,
			[In] TElCustomDataStorageSecurityHandler Handler)
		{
			WriteObject(ContainerName, Name, SharedAccessSignature, Data, ContentType, ContentEncoding, ContentLanguage, Metadata, Headers, Handler, -1L);
		}

		public void WriteObject([In] string ContainerName, [In] string Name, [In] string SharedAccessSignature, [In] Stream Data, [In] string ContentType, 
			[In] string ContentEncoding,
			[In] string ContentLanguage,
			[In] string ContentMD5,
			[In] TElStringList Metadata,
			[In] TElStringList Headers)
		{
			WriteObject(ContainerName, Name, SharedAccessSignature, Data, ContentType, ContentEncoding, ContentLanguage, ContentMD5, Metadata, Headers, -1L);
		}
		
		public void WriteObject([In] TElWinAzureDataStorageObject Obj, [In] string SharedAccessSignature, [In] Stream Data, [In] string ContentType, 
			[In] string ContentEncoding,
			[In] string ContentLanguage,
			[In] TElStringList Metadata,
			[In] TElStringList Headers,
			[In] TElCustomDataStorageSecurityHandler Handler)
		{
			WriteObject(Obj.ContainerName, Obj.Name, SharedAccessSignature, Data, ContentType, ContentEncoding, ContentLanguage, Metadata, Headers, Handler, -1L);
		}

		public void WriteObject([In] TElWinAzureDataStorageObject Obj, [In] string SharedAccessSignature, [In] Stream Data, [In] string ContentType, 
			[In] string ContentEncoding,
			[In] string ContentLanguage,
			[In] string ContentMD5,
			[In] TElStringList Metadata,
			[In] TElStringList Headers)
		{
			WriteObject(Obj.ContainerName, Obj.Name, SharedAccessSignature, Data, ContentType, ContentEncoding, ContentLanguage, ContentMD5, Metadata, Headers, -1L);
		}

		public void WriteObject([In] string ContainerName, [In] string Name, [In] string SharedAccessSignature, [In] Stream Data, [In] TElCustomDataStorageSecurityHandler Handler, long InitialSize)
		{
			WriteObject(ContainerName, Name, SharedAccessSignature, Data, "", "", "", null, null, Handler, InitialSize);
		}

		/// <summary>
		/// Core write with a shared access signature and an optional security handler; it takes no
		/// ContentMD5 and no lease ID.
		/// </summary>
		public void WriteObject([In] string ContainerName, [In] string Name, [In] string SharedAccessSignature, [In] Stream Data, 
			[In] string ContentType,
			[In] string ContentEncoding, 
			[In] string ContentLanguage,
			[In] TElStringList Metadata,
			[In] TElStringList Headers,
			[In] TElCustomDataStorageSecurityHandler Handler, long InitialSize)
		{
			ValidateObjectName(Name);
			TElWinAzureObjectWriteParams Params = new TElWinAzureObjectWriteParams(ContainerName, Name, SharedAccessSignature, ContentType, ContentEncoding, ContentLanguage, Metadata, Headers, InitialSize);
			try
			{
				// The handler is passed through unchanged; DSWriteObject decides how it is applied
				// to Data.
				DSWriteObject(Data, 0L, null, Params, Handler);
			}
			finally
			{
				Params.Dispose();
				Params = null;
			}
		}

		/// <summary>
		/// Core write with a shared access signature and ContentMD5; it passes no security handler.
		/// CreateObject uses this overload to write its empty stream.
		/// </summary>
		public void WriteObject([In] string ContainerName, [In] string Name, [In] string SharedAccessSignature, [In] Stream Data, [In] string ContentType, 
			[In] string ContentEncoding,
			[In] string ContentLanguage,
			[In] string ContentMD5,
			[In] TElStringList Metadata,
			[In] TElStringList Headers, long InitialSize)
		{
			ValidateObjectName(Name);
			TElWinAzureObjectWriteParams Params = new TElWinAzureObjectWriteParams(ContainerName, Name, SharedAccessSignature, ContentType, ContentEncoding, ContentLanguage, ContentMD5, Metadata, Headers, InitialSize);
			try
			{				
				DSWriteObject(Data, 0L, null, Params, null);
			}
			finally
			{
				Params.Dispose();
				Params = null;
			}
		}
		
		public void WriteObject([In] TElWinAzureDataStorageObject Obj, [In] string SharedAccessSignature, [In] Stream Data, [In] string ContentType, 
			[In] string ContentEncoding,
			[In] string ContentLanguage,
			[In] TElStringList Metadata,
			[In] TElStringList Headers,
			[In] TElCustomDataStorageSecurityHandler Handler, long InitialSize)
		{
			WriteObject(Obj.ContainerName, Obj.Name, SharedAccessSignature, Data, ContentType, ContentEncoding, ContentLanguage, Metadata, Headers, Handler, InitialSize);
		}

		public void WriteObject([In] TElWinAzureDataStorageObject Obj, [In] string SharedAccessSignature, [In] Stream Data, [In] string ContentType, 
			[In] string ContentEncoding,
			[In] string ContentLanguage,
			[In] string ContentMD5,
			[In] TElStringList Metadata,
			[In] TElStringList Headers, long InitialSize)
		{
			WriteObject(Obj.ContainerName, Obj.Name, SharedAccessSignature, Data, ContentType, ContentEncoding, ContentLanguage, ContentMD5, Metadata, Headers, InitialSize);
		}

		/// <summary>
		/// Core write carrying a lease ID and an optional handler, with no shared access signature
		/// and no ContentMD5.
		/// </summary>
		public void WriteObject([In] string ContainerName, [In] string Name, [In] Stream Data, [In] string ContentType,
			[In] 	string ContentEncoding,
			[In] string ContentLanguage, [In] TElStringList Metadata, [In] TElStringList Headers, [In] TElCustomDataStorageSecurityHandler Handler,
			long InitialSize, string LeaseID)
		{
			ValidateObjectName(Name);
			TElWinAzureObjectWriteParams Params = new TElWinAzureObjectWriteParams(ContainerName, Name, ContentType, ContentEncoding, ContentLanguage, Metadata, Headers, InitialSize, LeaseID);
			try
			{
				DSWriteObject(Data, 0L, null, Params, Handler);
			}
			finally
			{
				Params.Dispose();
				Params = null;
			}
		}

		/// <summary>
		/// Reads with no access condition: msoaNone, the current time, an empty ETag and sequence
		/// number 0. The returned content properties are discarded.
		/// </summary>
		public void ReadObject([In] string ContainerName, [In] string Name, [In] Stream Strm)
		{
			string ContentType = null, ContentEncoding = null, ContentLanguage = null, ETag = null;
			ReadObject(ContainerName, Name, Strm, TSBWinAzureObjectAccessCondition.msoaNone, DateTime.Now, "", 0L, null, null, ref ContentType, 
				ref ContentEncoding, ref ContentLanguage, ref ETag);
		}

		/// <summary>
		/// Applies the caller's access condition but discards the returned content type, encoding,
		/// language and ETag.
		/// </summary>
		public void ReadObject([In] string ContainerName, [In] string Name, [In] Stream Strm, 
			[In] TSBWinAzureObjectAccessCondition Condition, [In] DateTime DateTime, [In] string ETag, [In] long SeqNum)
		{
			string ContentType = null, ContentEncoding = null, ContentLanguage = null, ETag2 = null;
			ReadObject(ContainerName, Name, Strm, Condition, DateTime, ETag, SeqNum, null, null, ref ContentType, 
				ref ContentEncoding, ref ContentLanguage, ref ETag2);
		}

		public void ReadObject([In] TElWinAzureDataStorageObject Obj, [In] Stream Strm, 
			[In] TSBWinAzureObjectAccessCondition Condition, [In] DateTime DateTime, [In] string ETag, [In] long SeqNum)
		{
			string ContentType = null, ContentEncoding = null, ContentLanguage = null, ETag2 = null;
			ReadObject(Obj, Strm, Condition, DateTime, ETag, SeqNum, null, null, ref ContentType, 
				ref ContentEncoding, ref ContentLanguage, ref ETag2);
		}

		/// <summary>
		/// Core read by container and name. It streams the object into Strm and copies the content
		/// properties that DSReadObject stored in the params to the ref outputs. If DSReadObject
		/// throws, the outputs keep their incoming values.
		/// </summary>
		public void ReadObject([In] string ContainerName, [In] string Name, [In] Stream Strm, 
			[In] TSBWinAzureObjectAccessCondition Condition, [In] DateTime DateTime, [In] string ETag, [In] long SeqNum,
			[In] TElStringList Metadata, [In] TElStringList Headers, ref string ObjContentType,
			ref string ObjContentEncoding, ref string ObjContentLanguage, ref string ObjETag)
		{
			TElWinAzureObjectReadParams Params = new TElWinAzureObjectReadParams(ContainerName, Name, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				TElCustomDataStorageSecurityHandler Handler = null;
				// No object is passed and Handler starts as null; any handler DSReadObject creates
				// has no object to stay with.
				DSReadObject(Strm, null, Params, ref Handler);
				// discard handler
				if (Handler != null)
				{
					Handler.Dispose();
					Handler = null;
				}
				// The outputs are read before the finally block disposes Params, which is the only
				// holder of these values.
				ObjContentType = Params.ObjContentType;
				ObjContentEncoding = Params.ObjContentEncoding;
				ObjContentLanguage = Params.ObjContentLanguage;
				ObjETag = Params.ObjETag;
			}
			finally
			{
				Params.Dispose();
				Params = null;
			}
		}

		/// <summary>
		/// Same as the core read above, but it also returns ContentMD5.
		/// </summary>
		public void ReadObject([In] string ContainerName, [In] string Name, [In] Stream Strm, 
			[In] TSBWinAzureObjectAccessCondition Condition, [In] DateTime DateTime, [In] string ETag, long SeqNum,
			[In] TElStringList Metadata, [In] TElStringList Headers, ref string ObjContentType,
			ref string ObjContentEncoding, ref string ObjContentLanguage, ref string ObjContentMD5, ref string ObjETag)
		{
			TElWinAzureObjectReadParams Params = new TElWinAzureObjectReadParams(ContainerName, Name, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				TElCustomDataStorageSecurityHandler Handler = null;
				DSReadObject(Strm, null, Params, ref Handler);
				// discard handler
				if (Handler != null)
				{
					Handler.Dispose();
					Handler = null;
				}
				ObjContentType = Params.ObjContentType;
				ObjContentEncoding = Params.ObjContentEncoding;
				ObjContentLanguage = Params.ObjContentLanguage;
				ObjContentMD5 = Params.ObjContentMD5;
				ObjETag = Params.ObjETag;
			}
			finally
			{
				Params.Dispose();
				Params = null;
			}
		}
		/// <summary>
		/// Core read for an existing object handle. It starts from the handler already stored on
		/// the object and keeps any handler DSReadObject produces on that object for later calls.
		/// Unlike the name-based reads, the handler is not disposed here.
		/// </summary>
		public void ReadObject([In] TElWinAzureDataStorageObject Obj, [In] Stream Strm, 
			[In] TSBWinAzureObjectAccessCondition Condition, [In] DateTime DateTime, [In] string ETag, [In] long SeqNum,
			[In] TElStringList Metadata, [In] TElStringList Headers, ref string ObjContentType,
			ref string ObjContentEncoding, ref string ObjContentLanguage, ref string ObjETag)
		{
			TElCustomDataStorageSecurityHandler H = (Obj.FHandler != null) ? Obj.FHandler : null;
			TElWinAzureObjectReadParams Params = new TElWinAzureObjectReadParams(Obj.ContainerName, Obj.Name, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				// Obj is passed so DSReadObject can use the object itself; H may come back
				// unchanged, replaced or null.
				DSReadObject(Strm, Obj, Params, ref H);
				// change Obj.Handler, if a new one was created
				if (H != null && H != Obj.FHandler)
				{
					// When a different handler comes back, the old one is disposed before the
					// object takes ownership of the new one. A null result or the same handler
					// leaves FHandler as it was.
					if (Obj.FHandler != null)
					{
						Obj.FHandler.Dispose();
						Obj.FHandler = null;
					}
					Obj.FHandler = H;
				}
				ObjContentType = Params.ObjContentType;
				ObjContentEncoding = Params.ObjContentEncoding;
				ObjContentLanguage = Params.ObjContentLanguage;
				ObjETag = Params.ObjETag;
			}
			finally
			{
				Params.Dispose();
				Params = null;
			}
		}

		/// <summary>
		/// Same handler handling as the object read above, but it also returns ContentMD5.
		/// </summary>
		public void ReadObject([In] TElWinAzureDataStorageObject Obj, [In] Stream Strm, 
			[In] TSBWinAzureObjectAccessCondition Condition, [In] DateTime DateTime, [In] string ETag, [In] long SeqNum,
			[In] TElStringList Metadata, [In] TElStringList Headers, ref string ObjContentType,
			ref string ObjContentEncoding, ref string ObjContentLanguage, ref string ObjContentMD5, ref string ObjETag)
		{
			TElCustomDataStorageSecurityHandler H = (Obj.FHandler != null) ? Obj.FHandler : null;
			TElWinAzureObjectReadParams Params = new TElWinAzureObjectReadParams(Obj.ContainerName, Obj.Name, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				DSReadObject(Strm, Obj, Params, ref H);
				// change Obj.Handler, if a new one was created
				if (H != null && H != Obj.FHandler)
				{
					if (Obj.FHandler != null)
					{
						Obj.FHandler.Dispose();
						Obj.FHandler = null;
					}
					Obj.FHandler = H;
				}
				ObjContentType = Params.ObjContentType;
				ObjContentEncoding = Params.ObjContentEncoding;
				ObjContentLanguage = Params.ObjContentLanguage;
				ObjContentMD5 = Params.ObjContentMD5;
				ObjETag = Params.ObjETag;
			}
			finally
			{
				Params.Dispose();
				Params = null;
			}
		}

		/// <summary>
		/// Reads through a shared access signature with no access condition. Unlike the
		/// signature-less short overload, it passes -1 as the sequence number rather than 0.
		/// </summary>
		public void ReadObject([In] string ContainerName, [In] string Name, [In] string SharedAccessSignature, [In] Stream Strm)
		{
			string ContentType = null, ContentEncoding = null, ContentLanguage = null, ETag = null;
			ReadObject(ContainerName, Name, SharedAccessSignature, Strm, TSBWinAzureObjectAccessCondition.msoaNone, DateTime.Now, "", -1L, null, null, ref ContentType, 
				ref ContentEncoding, ref ContentLanguage, ref ETag);
		}

		public void ReadObject([In] string ContainerName, [In] string Name, [In] string SharedAccessSignature, [In] Stream Strm, 
			[In] TSBWinAzureObjectAccessCondition Condition, [In] DateTime DateTime, [In] string ETag, [In] long SeqNum)
		{
			string ContentType = null, ContentEncoding = null, ContentLanguage = null, ETag2 = null;
			ReadObject(ContainerName, Name, SharedAccessSignature, Strm, Condition, DateTime, ETag, SeqNum, null, null, ref ContentType, 
				ref ContentEncoding, ref ContentLanguage, ref ETag2);
		}

		/// <summary>
		/// Forwards the object's read with a shared access signature, null metadata and headers,
		/// and discarded content properties.
		/// </summary>
		public void ReadObject([In] TElWinAzureDataStorageObject Obj, [In] string SharedAccessSignature, [In] Stream Strm, 
			[In] TSBWinAzureObjectAccessCondition Condition, [In] DateTime DateTime, [In] string ETag, [In] long SeqNum)
		{
			string ContentType = null, ContentEncoding = null, ContentLanguage = null, ETag2 = null;
			ReadObject(Obj, SharedAccessSignature, Strm, Condition, DateTime, ETag, SeqNum, null, null, ref ContentType, 
				ref ContentEncoding, ref ContentLanguage, ref ETag2);
		}

		
		/// <summary>
		/// Core read by container and name with a shared access signature. Like the signature-less
		/// core read, it disposes any handler DSReadObject returns and copies the content
		/// properties out of the params.
		/// </summary>
		public void ReadObject([In] string ContainerName, [In] string Name, [In] string SharedAccessSignature, [In] Stream Strm, 
			[In] TSBWinAzureObjectAccessCondition Condition, [In] DateTime DateTime, [In] string ETag, [In] long SeqNum,
			[In] TElStringList Metadata, [In] TElStringList Headers, ref string ObjContentType,
			ref string ObjContentEncoding, ref string ObjContentLanguage, ref string ObjETag)
		{
			TElWinAzureObjectReadParams Params = new TElWinAzureObjectReadParams(ContainerName, Name, SharedAccessSignature, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				TElCustomDataStorageSecurityHandler Handler = null;
				DSReadObject(Strm, null, Params, ref Handler);
				// discard handler
				if (Handler != null)
				{
					Handler.Dispose();
					Handler = null;
				}
				ObjContentType = Params.ObjContentType;
				ObjContentEncoding = Params.ObjContentEncoding;
				ObjContentLanguage = Params.ObjContentLanguage;
				ObjETag = Params.ObjETag;
			}
			finally
			{
				Params.Dispose();
				Params = null;
			}
		}
	}
}
