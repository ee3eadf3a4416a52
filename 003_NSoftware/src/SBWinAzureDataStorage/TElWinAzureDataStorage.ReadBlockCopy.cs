/*
 * Reads and copies Windows Azure storage objects through overloads that share one pattern. Each
 * builds a read or copy parameter object from its arguments and passes it, with a security handler
 * by ref, to DSReadObject, DSReadBlock, DSCopyObject or DSRawCopyObject. It then copies the
 * content properties that call left on the parameter object into the caller's ref outputs, and
 * frees the parameter object in a finally block, so the outputs are copied before that point.
 * Overloads taking container and name start with a null handler and free any handler that comes
 * back. Overloads taking a TElWinAzureDataStorageObject seed the call with its FHandler and store
 * a different returned handler on it in place of the old one. Short overloads fill in empty
 * conditions and lists and forward to longer ones.
 */
using System;
using SBWADataStorageCommon;
using SBWinAzureCommon;
using SBWinAzureTypes;
using SBWinAzureConstants;

using System.IO;
using SBClient;
using SBUtils;
using SBSimpleBaseClasses;
using SBMediaConverter;
using SBRTTITypes;
using SBStringList;
using SBInetUtil;
using SBWinAzure;
using SBClientTypes;
using SBUtilUtils;
using SBStringUtils;
using SBConstants;
using SBWinAzureAuth;
using SBRTTIUtils;
using SBXMLConstants;
using SBURI;
using SBDataStorage;

namespace SBWinAzureDataStorage
{
	public partial class TElWinAzureDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Reads an object addressed by container, name and shared access signature into Strm. No
		/// storage object is involved, so no existing handler is offered to DSReadObject.
		/// </summary>
		public void ReadObject(String ContainerName, String Name, String SharedAccessSignature, Stream Strm, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, Int64 SeqNum, SBStringList.TElStringList Metadata, SBStringList.TElStringList Headers, ref String ObjContentType, ref String ObjContentEncoding,
			ref String ObjContentLanguage, ref String ObjContentMD5, ref String ObjETag)
		{
			TElWinAzureObjectReadParams readParams;
			TElCustomDataStorageSecurityHandler handler;
			object toFree;
			// readParams carries the signature, access condition, DateTime, ETag, SeqNum, headers
			// and metadata into DSReadObject and carries the content properties back out
			// afterwards.
			readParams = new TElWinAzureObjectReadParams(ContainerName, Name, SharedAccessSignature, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				// Starting from null means DSReadObject has no handler to reuse; anything it
				// stores here was produced during this call.
				handler = null;
				DSReadObject(Strm, null, readParams, ref handler);
				// No object keeps a reference to a handler returned here, so it is freed before
				// the method returns.
				if (handler != null)
				{
					toFree = handler;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
				// These assignments run only if DSReadObject returned normally; if it throws, the
				// caller's ref variables keep the values they had.
				ObjContentType = readParams.ObjContentType;
				ObjContentEncoding = readParams.ObjContentEncoding;
				ObjContentLanguage = readParams.ObjContentLanguage;
				ObjContentMD5 = readParams.ObjContentMD5;
				ObjETag = readParams.ObjETag;
			}
			finally
			{
				// Runs on success and on exception alike, which is why every output is read from
				// readParams inside the try and not after it.
				toFree = readParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}

		/// <summary>
		/// Same object-based read as the next overload, but without returning the content MD5.
		/// </summary>
		public void ReadObject(TElWinAzureDataStorageObject Obj, String SharedAccessSignature, Stream Strm, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag, Int64 SeqNum,
			SBStringList.TElStringList Metadata, SBStringList.TElStringList Headers, ref String ObjContentType, ref String ObjContentEncoding, ref String ObjContentLanguage, ref String ObjETag)
		{
			TElWinAzureObjectReadParams readParams;
			TElCustomDataStorageSecurityHandler oldHandler;
			object toFree;
			// Seeds the call with the object's current handler so DSReadObject can work with it;
			// the if/else amounts to copying Obj.FHandler, null included.
			if (Obj.FHandler != null)
				oldHandler = Obj.FHandler;
			else
				oldHandler = null;
			readParams = new TElWinAzureObjectReadParams(Obj.ContainerName, Obj.Name, SharedAccessSignature, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				// oldHandler may be replaced through the ref argument, and the check below
				// compares it with Obj.FHandler to detect that.
				DSReadObject(Strm, Obj, readParams, ref oldHandler);
				// Only a non-null handler different from the stored one causes a swap. For
				// example, stored A and returned B frees A and stores B; returned A, or returned
				// null, leaves A in place.
				if (oldHandler != null && oldHandler != Obj.FHandler)
				{
					// The previous handler is freed before being overwritten, so Obj never holds
					// one that has already been freed.
					if (Obj.FHandler != null)
					{
						toFree = Obj.FHandler;
						SBUtils.__Global.FreeAndNil(ref toFree);
					}
					Obj.FHandler = oldHandler;
				}
				ObjContentType = readParams.ObjContentType;
				ObjContentEncoding = readParams.ObjContentEncoding;
				ObjContentLanguage = readParams.ObjContentLanguage;
				ObjETag = readParams.ObjETag;
			}
			finally
			{
				toFree = readParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}

		/// <summary>
		/// Object-based full read that also returns the content MD5; the handler rules match the
		/// overload above.
		/// </summary>
		public void ReadObject(TElWinAzureDataStorageObject Obj, String SharedAccessSignature, Stream Strm, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag, Int64 SeqNum,
			SBStringList.TElStringList Metadata, SBStringList.TElStringList Headers, ref String ObjContentType, ref String ObjContentEncoding, ref String ObjContentLanguage, ref String ObjContentMD5, ref String ObjETag)
		{
			TElWinAzureObjectReadParams readParams;
			TElCustomDataStorageSecurityHandler oldHandler;
			object toFree;
			if (Obj.FHandler != null)
				oldHandler = Obj.FHandler;
			else
				oldHandler = null;
			readParams = new TElWinAzureObjectReadParams(Obj.ContainerName, Obj.Name, SharedAccessSignature, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				DSReadObject(Strm, Obj, readParams, ref oldHandler);
				// Same swap rule as the previous overload: a different non-null handler replaces
				// and frees the stored one.
				if (oldHandler != null && oldHandler != Obj.FHandler)
				{
					if (Obj.FHandler != null)
					{
						toFree = Obj.FHandler;
						SBUtils.__Global.FreeAndNil(ref toFree);
					}
					Obj.FHandler = oldHandler;
				}
				ObjContentType = readParams.ObjContentType;
				ObjContentEncoding = readParams.ObjContentEncoding;
				ObjContentLanguage = readParams.ObjContentLanguage;
				ObjContentMD5 = readParams.ObjContentMD5;
				ObjETag = readParams.ObjETag;
			}
			finally
			{
				toFree = readParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}

		/// <summary>
		/// Range read with no access condition: msoaNone, an empty ETag, SeqNum -1 and no metadata
		/// or header lists. The four content outputs are collected in locals and dropped, and only
		/// Read reaches the caller.
		/// </summary>
		public void ReadBlock(String ContainerName, String Name, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read)
		{
			String ObjContentType, ObjContentEncoding, ObjContentLanguage, ObjContentMD5;
			ObjContentType = null;
			ObjContentEncoding = null;
			ObjContentLanguage = null;
			ObjContentMD5 = null;
			// The call passes four ref strings, so it binds to the four-output name-based overload
			// without a signature, not to the one that also returns MD5.
			ReadBlock(ContainerName, Name, Strm, Offset, Size, ref Read, TSBWinAzureObjectAccessCondition.msoaNone, DateTime.Now, "", -1, null, null, ref ObjContentType, ref ObjContentEncoding,
				ref ObjContentLanguage, ref ObjContentMD5);
		}

		/// <summary>
		/// Range read that honours the caller's condition, DateTime, ETag and SeqNum but sends no
		/// metadata or header lists and discards the content outputs.
		/// </summary>
		public void ReadBlock(String ContainerName, String Name, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, Int64 SeqNum)
		{
			String ObjContentType, ObjContentEncoding, ObjContentLanguage, ObjContentMD5;
			ObjContentType = null;
			ObjContentEncoding = null;
			ObjContentLanguage = null;
			ObjContentMD5 = null;
			ReadBlock(ContainerName, Name, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, SeqNum, null, null, ref ObjContentType, ref ObjContentEncoding,
				ref ObjContentLanguage, ref ObjContentMD5);
		}

		/// <summary>
		/// Takes Obj but passes only its ContainerName and Name onward, so the object's FHandler is
		/// neither used nor updated by this overload.
		/// </summary>
		public void ReadBlock(TElWinAzureDataStorageObject Obj, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, Int64 SeqNum)
		{
			String ObjContentType, ObjContentEncoding, ObjContentLanguage, ObjContentMD5;
			ObjContentType = null;
			ObjContentEncoding = null;
			ObjContentLanguage = null;
			ObjContentMD5 = null;
			ReadBlock(Obj.ContainerName, Obj.Name, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, SeqNum, null, null, ref ObjContentType, ref ObjContentEncoding,
				ref ObjContentLanguage, ref ObjContentMD5);
		}

		/// <summary>
		/// Name-based range read without a shared access signature. Offset, Size and the ref Read
		/// go straight to DSReadBlock, so whatever it stores in Read is what the caller sees.
		/// </summary>
		public void ReadBlock(String ContainerName, String Name, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, Int64 SeqNum, SBStringList.TElStringList Metadata, SBStringList.TElStringList Headers, ref String ObjContentType, ref String ObjContentEncoding,
			ref String ObjContentLanguage, ref String ObjETag)
		{
			TElWinAzureObjectReadParams readParams;
			TElCustomDataStorageSecurityHandler handler;
			object toFree;
			// This constructor form has no signature argument, unlike the one used by the
			// signature overloads further down.
			readParams = new TElWinAzureObjectReadParams(ContainerName, Name, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				// Null because no storage object owns a handler for this read.
				handler = null;
				DSReadBlock(Offset, Size, Strm, ref Read, null, readParams, ref handler);
				// A handler returned for a name-only read has no owner afterwards and is freed
				// here.
				if (handler != null)
				{
					toFree = handler;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
				// Only reached when DSReadBlock returns normally; readParams is still alive
				// because the finally block has not yet run.
				ObjContentType = readParams.ObjContentType;
				ObjContentEncoding = readParams.ObjContentEncoding;
				ObjContentLanguage = readParams.ObjContentLanguage;
				ObjETag = readParams.ObjETag;
			}
			finally
			{
				toFree = readParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}

		/// <summary>
		/// Same as the previous overload, plus the content MD5 output.
		/// </summary>
		public void ReadBlock(String ContainerName, String Name, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, Int64 SeqNum, SBStringList.TElStringList Metadata, SBStringList.TElStringList Headers, ref String ObjContentType, ref String ObjContentEncoding,
			ref String ObjContentLanguage, ref String ObjContentMD5, ref String ObjETag)
		{
			TElWinAzureObjectReadParams readParams;
			TElCustomDataStorageSecurityHandler handler;
			object toFree;
			readParams = new TElWinAzureObjectReadParams(ContainerName, Name, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				handler = null;
				// No storage object is passed, so the read is addressed only by the container and
				// name held in readParams.
				DSReadBlock(Offset, Size, Strm, ref Read, null, readParams, ref handler);
				// Same rule as above: any handler produced for a name-only read is freed at once.
				if (handler != null)
				{
					toFree = handler;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
				ObjContentType = readParams.ObjContentType;
				ObjContentEncoding = readParams.ObjContentEncoding;
				ObjContentLanguage = readParams.ObjContentLanguage;
				ObjContentMD5 = readParams.ObjContentMD5;
				ObjETag = readParams.ObjETag;
			}
			finally
			{
				toFree = readParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}

		/// <summary>
		/// Range read tied to Obj's handler. DSReadBlock receives Obj together with the read-params
		/// argument. readParams is built here, and its properties
		/// are what get copied to the ref outputs.
		/// </summary>
		public void ReadBlock(TElWinAzureDataStorageObject Obj, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, Int64 SeqNum, SBStringList.TElStringList Metadata, SBStringList.TElStringList Headers, ref String ObjContentType, ref String ObjContentEncoding,
			ref String ObjContentLanguage, ref String ObjETag)
		{
			TElWinAzureObjectReadParams readParams;
			TElCustomDataStorageSecurityHandler oldHandler;
			object toFree;
			// Offers the object's existing handler to DSReadBlock; it may be kept, or replaced
			// through the ref argument.
			if (Obj.FHandler != null)
				oldHandler = Obj.FHandler;
			else
				oldHandler = null;
			readParams = new TElWinAzureObjectReadParams(Obj.ContainerName, Obj.Name, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				DSReadBlock(Offset, Size, Strm, ref Read, Obj, readParams, ref oldHandler);
				// When DSReadBlock hands back a different non-null handler, the old one is freed
				// and the new one stored, so Obj holds exactly the handler last used for it.
				if (oldHandler != null && oldHandler != Obj.FHandler)
				{
					if (Obj.FHandler != null)
					{
						toFree = Obj.FHandler;
						SBUtils.__Global.FreeAndNil(ref toFree);
					}
					Obj.FHandler = oldHandler;
				}
				ObjContentType = readParams.ObjContentType;
				ObjContentEncoding = readParams.ObjContentEncoding;
				ObjContentLanguage = readParams.ObjContentLanguage;
				ObjETag = readParams.ObjETag;
			}
			finally
			{
				toFree = readParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}

		/// <summary>
		/// Object-based range read without a signature that also returns the content MD5; the
		/// handler swap rule is unchanged.
		/// </summary>
		public void ReadBlock(TElWinAzureDataStorageObject Obj, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, Int64 SeqNum, SBStringList.TElStringList Metadata, SBStringList.TElStringList Headers, ref String ObjContentType, ref String ObjContentEncoding,
			ref String ObjContentLanguage, ref String ObjContentMD5, ref String ObjETag)
		{
			TElWinAzureObjectReadParams readParams;
			TElCustomDataStorageSecurityHandler oldHandler;
			object toFree;
			if (Obj.FHandler != null)
				oldHandler = Obj.FHandler;
			else
				oldHandler = null;
			readParams = new TElWinAzureObjectReadParams(Obj.ContainerName, Obj.Name, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				DSReadBlock(Offset, Size, Strm, ref Read, Obj, readParams, ref oldHandler);
				// A null or identical returned handler leaves Obj.FHandler untouched; only a new
				// one triggers the free and replace below.
				if (oldHandler != null && oldHandler != Obj.FHandler)
				{
					if (Obj.FHandler != null)
					{
						toFree = Obj.FHandler;
						SBUtils.__Global.FreeAndNil(ref toFree);
					}
					Obj.FHandler = oldHandler;
				}
				ObjContentType = readParams.ObjContentType;
				ObjContentEncoding = readParams.ObjContentEncoding;
				ObjContentLanguage = readParams.ObjContentLanguage;
				ObjContentMD5 = readParams.ObjContentMD5;
				ObjETag = readParams.ObjETag;
			}
			finally
			{
				toFree = readParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}

		/// <summary>
		/// Range read with a shared access signature and no conditions; the SeqNum of -1, the empty
		/// ETag and the null lists match the unsigned short form above.
		/// </summary>
		public void ReadBlock(String ContainerName, String Name, String SharedAccessSignature, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read)
		{
			String ObjContentType, ObjContentEncoding, ObjContentLanguage, ObjContentMD5;
			ObjContentType = null;
			ObjContentEncoding = null;
			ObjContentLanguage = null;
			ObjContentMD5 = null;
			// Four ref strings bind this call to the four-output signature overload, and the
			// outputs are dropped after it returns.
			ReadBlock(ContainerName, Name, SharedAccessSignature, Strm, Offset, Size, ref Read, TSBWinAzureObjectAccessCondition.msoaNone, DateTime.Now, "", -1, null, null, ref ObjContentType, ref ObjContentEncoding,
				ref ObjContentLanguage, ref ObjContentMD5);
		}

		/// <summary>
		/// Signature range read with the caller's conditions but no metadata or header lists;
		/// content outputs are discarded.
		/// </summary>
		public void ReadBlock(String ContainerName, String Name, String SharedAccessSignature, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, Int64 SeqNum)
		{
			String ObjContentType, ObjContentEncoding, ObjContentLanguage, ObjContentMD5;
			ObjContentType = null;
			ObjContentEncoding = null;
			ObjContentLanguage = null;
			ObjContentMD5 = null;
			ReadBlock(ContainerName, Name, SharedAccessSignature, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, SeqNum, null, null, ref ObjContentType, ref ObjContentEncoding,
				ref ObjContentLanguage, ref ObjContentMD5);
		}

		/// <summary>
		/// Object-based signature range read with conditions. It forwards Obj itself, so unlike the
		/// unsigned counterpart, the object's handler is used and can be replaced.
		/// </summary>
		public void ReadBlock(TElWinAzureDataStorageObject Obj, String SharedAccessSignature, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, Int64 SeqNum)
		{
			String ObjContentType, ObjContentEncoding, ObjContentLanguage, ObjContentMD5;
			ObjContentType = null;
			ObjContentEncoding = null;
			ObjContentLanguage = null;
			ObjContentMD5 = null;
			ReadBlock(Obj, SharedAccessSignature, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, SeqNum, null, null, ref ObjContentType, ref ObjContentEncoding,
				ref ObjContentLanguage, ref ObjContentMD5);
		}

		/// <summary>
		/// Name-based range read with a signature; the signature goes into readParams, and
		/// DSReadBlock gets no storage object.
		/// </summary>
		public void ReadBlock(String ContainerName, String Name, String SharedAccessSignature, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, Int64 SeqNum, SBStringList.TElStringList Metadata, SBStringList.TElStringList Headers, ref String ObjContentType, ref String ObjContentEncoding,
			ref String ObjContentLanguage, ref String ObjETag)
		{
			TElWinAzureObjectReadParams readParams;
			TElCustomDataStorageSecurityHandler handler;
			object toFree;
			readParams = new TElWinAzureObjectReadParams(ContainerName, Name, SharedAccessSignature, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				// Nothing owns a handler here, so the call starts without one.
				handler = null;
				DSReadBlock(Offset, Size, Strm, ref Read, null, readParams, ref handler);
				// Freed immediately because no object will hold a handler returned from a
				// name-only read.
				if (handler != null)
				{
					toFree = handler;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
				ObjContentType = readParams.ObjContentType;
				ObjContentEncoding = readParams.ObjContentEncoding;
				ObjContentLanguage = readParams.ObjContentLanguage;
				ObjETag = readParams.ObjETag;
			}
			finally
			{
				toFree = readParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}

		/// <summary>
		/// Same as the previous overload, plus the content MD5 output.
		/// </summary>
		public void ReadBlock(String ContainerName, String Name, String SharedAccessSignature, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, Int64 SeqNum, SBStringList.TElStringList Metadata, SBStringList.TElStringList Headers, ref String ObjContentType, ref String ObjContentEncoding,
			ref String ObjContentLanguage, ref String ObjContentMD5, ref String ObjETag)
		{
			TElWinAzureObjectReadParams readParams;
			TElCustomDataStorageSecurityHandler handler;
			object toFree;
			readParams = new TElWinAzureObjectReadParams(ContainerName, Name, SharedAccessSignature, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				handler = null;
				// Offset and Size pass through unchanged; this method does no range checking of
				// its own.
				DSReadBlock(Offset, Size, Strm, ref Read, null, readParams, ref handler);
				if (handler != null)
				{
					toFree = handler;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
				ObjContentType = readParams.ObjContentType;
				ObjContentEncoding = readParams.ObjContentEncoding;
				ObjContentLanguage = readParams.ObjContentLanguage;
				ObjContentMD5 = readParams.ObjContentMD5;
				ObjETag = readParams.ObjETag;
			}
			finally
			{
				toFree = readParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}

		/// <summary>
		/// Object range read with a shared access signature. The signature goes into
		/// readParams, and DSReadBlock receives Obj together with readParams.
		/// </summary>
		public void ReadBlock(TElWinAzureDataStorageObject Obj, String SharedAccessSignature, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, Int64 SeqNum, SBStringList.TElStringList Metadata, SBStringList.TElStringList Headers, ref String ObjContentType, ref String ObjContentEncoding,
			ref String ObjContentLanguage, ref String ObjETag)
		{
			TElWinAzureObjectReadParams readParams;
			TElCustomDataStorageSecurityHandler oldHandler;
			object toFree;
			// Seeds DSReadBlock with the object's stored handler, null if it has none.
			if (Obj.FHandler != null)
				oldHandler = Obj.FHandler;
			else
				oldHandler = null;
			readParams = new TElWinAzureObjectReadParams(Obj.ContainerName, Obj.Name, SharedAccessSignature, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				DSReadBlock(Offset, Size, Strm, ref Read, Obj, readParams, ref oldHandler);
				// A different non-null handler returned through the ref argument replaces and
				// frees the stored one; otherwise Obj is left as it was.
				if (oldHandler != null && oldHandler != Obj.FHandler)
				{
					if (Obj.FHandler != null)
					{
						toFree = Obj.FHandler;
						SBUtils.__Global.FreeAndNil(ref toFree);
					}
					Obj.FHandler = oldHandler;
				}
				ObjContentType = readParams.ObjContentType;
				ObjContentEncoding = readParams.ObjContentEncoding;
				ObjContentLanguage = readParams.ObjContentLanguage;
				ObjETag = readParams.ObjETag;
			}
			finally
			{
				toFree = readParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}

		/// <summary>
		/// Most complete object-based range read: signature, conditions, lists and all five content
		/// outputs.
		/// </summary>
		public void ReadBlock(TElWinAzureDataStorageObject Obj, String SharedAccessSignature, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, Int64 SeqNum, SBStringList.TElStringList Metadata, SBStringList.TElStringList Headers, ref String ObjContentType, ref String ObjContentEncoding,
			ref String ObjContentLanguage, ref String ObjContentMD5, ref String ObjETag)
		{
			TElWinAzureObjectReadParams readParams;
			TElCustomDataStorageSecurityHandler oldHandler;
			object toFree;
			if (Obj.FHandler != null)
				oldHandler = Obj.FHandler;
			else
				oldHandler = null;
			readParams = new TElWinAzureObjectReadParams(Obj.ContainerName, Obj.Name, SharedAccessSignature, Condition, DateTime, ETag, SeqNum, Headers, Metadata);
			try
			{
				DSReadBlock(Offset, Size, Strm, ref Read, Obj, readParams, ref oldHandler);
				// Same swap as the other object-based reads: free the old handler first, then
				// store the returned one.
				if (oldHandler != null && oldHandler != Obj.FHandler)
				{
					if (Obj.FHandler != null)
					{
						toFree = Obj.FHandler;
						SBUtils.__Global.FreeAndNil(ref toFree);
					}
					Obj.FHandler = oldHandler;
				}
				ObjContentType = readParams.ObjContentType;
				ObjContentEncoding = readParams.ObjContentEncoding;
				ObjContentLanguage = readParams.ObjContentLanguage;
				ObjContentMD5 = readParams.ObjContentMD5;
				ObjETag = readParams.ObjETag;
			}
			finally
			{
				toFree = readParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}

		/// <summary>
		/// Copies an object addressed by names, with default conditions on both sides and no
		/// headers or metadata. NewHandler is passed through to DSCopyObject unchanged.
		/// </summary>
		public TElCustomDataStorageObject CopyObject(String SourceContainerName, String SourceName, String DestContainerName, String DestName, TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElWinAzureObjectCopyParams copyParams;
			TElCustomDataStorageSecurityHandler oldHandler;
			TElCustomDataStorageObject _stoRes;
			object toFree;
			// Destination container and name come first in the constructor and the source second;
			// the two msoaNone conditions apply to source and destination respectively.
			copyParams = new TElWinAzureObjectCopyParams(DestContainerName, DestName, SourceContainerName, SourceName, TSBWinAzureObjectAccessCondition.msoaNone,
				DateTime.Now, "", TSBWinAzureObjectAccessCondition.msoaNone, DateTime.Now, "", null, null);
			try
			{
				// DSCopyObject receives no source object, so no existing handler is offered.
				oldHandler = null;
				_stoRes = DSCopyObject(null, copyParams, ref oldHandler, NewHandler);
				// A handler returned for a name-only copy has no owner and is freed here.
				if (oldHandler != null)
				{
					toFree = oldHandler;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
			}
			finally
			{
				toFree = copyParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
			// Reached only when DSCopyObject returned; an exception propagates after the finally
			// frees copyParams.
			return _stoRes;
		}

		/// <summary>
		/// Copies from a storage object. Its handler is offered only when present and when
		/// CanDecrypt() returns true, which is stricter than the read overloads, which offer it
		/// whenever it is present.
		/// </summary>
		public TElCustomDataStorageObject CopyObject(TElWinAzureDataStorageObject Obj, String DestContainerName, String DestName, TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElWinAzureObjectCopyParams copyParams;
			TElCustomDataStorageSecurityHandler oldHandler;
			object toFree;
			if (Obj.FHandler != null && Obj.FHandler.CanDecrypt())
				oldHandler = Obj.FHandler;
			else
				oldHandler = null;
			copyParams = new TElWinAzureObjectCopyParams(DestContainerName, DestName, Obj.ContainerName, Obj.Name, TSBWinAzureObjectAccessCondition.msoaNone, DateTime.Now, "",
				TSBWinAzureObjectAccessCondition.msoaNone, DateTime.Now, "", null, null);
			TElCustomDataStorageObject _stoRes;
			try
			{
				// Obj is passed as the source object together with copyParams, which also names
				// its container and name.
				_stoRes = DSCopyObject(Obj, copyParams, ref oldHandler, NewHandler);
			}
			finally
			{
				toFree = copyParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
			// The handler swap happens after copyParams is freed and only on success. A different
			// non-null returned handler replaces and frees the stored one.
			if (oldHandler != null && oldHandler != Obj.FHandler)
			{
				if (Obj.FHandler != null)
				{
					toFree = Obj.FHandler;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
				Obj.FHandler = oldHandler;
			}
			return _stoRes;
		}

		/// <summary>
		/// With PreserveMetadata set, the copy goes through DSRawCopyObject with an empty array,
		/// true and a null handler, so no handler is created or freed. Otherwise DSCopyObject runs
		/// with no new handler.
		/// </summary>
		public TElCustomDataStorageObject CopyObject(String SourceContainerName, String SourceName, String DestContainerName, String DestName, Boolean PreserveMetadata, SBStringList.TElStringList Metadata)
		{
			TElWinAzureObjectCopyParams copyParams;
			TElCustomDataStorageSecurityHandler oldHandler;
			TElCustomDataStorageObject _stoRes;
			object toFree;
			// The caller's Metadata list is the last constructor argument, after the null headers.
			copyParams = new TElWinAzureObjectCopyParams(DestContainerName, DestName, SourceContainerName, SourceName, TSBWinAzureObjectAccessCondition.msoaNone,
				DateTime.Now, "", TSBWinAzureObjectAccessCondition.msoaNone, DateTime.Now, "", null, Metadata);
			try
			{
				if (PreserveMetadata)
					_stoRes = DSRawCopyObject(null, copyParams, SBUtils.__Global.EmptyArray(), true, null);
				else
				{
					oldHandler = null;
					// Passing null as NewHandler means this overload never supplies a handler of
					// its own to the copy.
					_stoRes = DSCopyObject(null, copyParams, ref oldHandler, null);
					// Only the DSCopyObject branch can produce a handler, and it is freed because
					// no object owns it.
					if (oldHandler != null)
					{
						toFree = oldHandler;
						SBUtils.__Global.FreeAndNil(ref toFree);
					}
				}
			}
			finally
			{
				toFree = copyParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
			return _stoRes;
		}

		/// <summary>
		/// Like the previous overload, but with access conditions for the source (Condition,
		/// DateTime, ETag) and the destination (DestCondition, DestDateTime, DestETag), plus caller
		/// headers.
		/// </summary>
		public TElCustomDataStorageObject CopyObject(String SourceContainerName, String SourceName, String DestContainerName, String DestName, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, TSBWinAzureObjectAccessCondition DestCondition, DateTime DestDateTime, String DestETag, Boolean PreserveMetadata, SBStringList.TElStringList Metadata,
			SBStringList.TElStringList Headers)
		{
			TElWinAzureObjectCopyParams copyParams;
			TElCustomDataStorageSecurityHandler oldHandler;
			TElCustomDataStorageObject _stoRes;
			object toFree;
			copyParams = new TElWinAzureObjectCopyParams(DestContainerName, DestName, SourceContainerName, SourceName, Condition, DateTime, ETag, DestCondition, DestDateTime, DestETag, Headers,
				Metadata);
			try
			{
				// The raw path ignores handlers; the other path goes through DSCopyObject and
				// frees any handler it returns.
				if (PreserveMetadata)
					_stoRes = DSRawCopyObject(null, copyParams, SBUtils.__Global.EmptyArray(), true, null);
				else
				{
					oldHandler = null;
					_stoRes = DSCopyObject(null, copyParams, ref oldHandler, null);
					if (oldHandler != null)
					{
						toFree = oldHandler;
						SBUtils.__Global.FreeAndNil(ref toFree);
					}
				}
			}
			finally
			{
				toFree = copyParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
			return _stoRes;
		}

		/// <summary>
		/// Adds LeaseID and Wait, which require the longer constructor form; that form also takes
		/// two signature slots, both set to empty strings here.
		/// </summary>
		public TElCustomDataStorageObject CopyObject(String SourceContainerName, String SourceName, String DestContainerName, String DestName, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, TSBWinAzureObjectAccessCondition DestCondition, DateTime DestDateTime, String DestETag, Boolean PreserveMetadata, SBStringList.TElStringList Metadata,
			SBStringList.TElStringList Headers, String LeaseID, Boolean Wait)
		{
			TElWinAzureObjectCopyParams copyParams;
			TElCustomDataStorageSecurityHandler oldHandler;
			TElCustomDataStorageObject _stoRes;
			object toFree;
			// Argument order: destination container, destination name, destination signature,
			// source container, source name, source signature, then source and destination
			// conditions, headers, metadata, LeaseID and Wait.
			copyParams = new TElWinAzureObjectCopyParams(DestContainerName, DestName, "", SourceContainerName, SourceName, "", Condition, DateTime, ETag, DestCondition, DestDateTime, DestETag, Headers,
				Metadata, LeaseID, Wait);
			try
			{
				if (PreserveMetadata)
					_stoRes = DSRawCopyObject(null, copyParams, SBUtils.__Global.EmptyArray(), true, null);
				else
				{
					oldHandler = null;
					// As in the other name-based copies, no source object is given and NewHandler
					// is null.
					_stoRes = DSCopyObject(null, copyParams, ref oldHandler, null);
					if (oldHandler != null)
					{
						toFree = oldHandler;
						SBUtils.__Global.FreeAndNil(ref toFree);
					}
				}
			}
			finally
			{
				toFree = copyParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
			return _stoRes;
		}

		/// <summary>
		/// Name-based copy with separate signatures for source and destination; conditions default
		/// to msoaNone and no lists are sent.
		/// </summary>
		public TElCustomDataStorageObject CopyObject(String SourceContainerName, String SourceName, String SharedAccessSignature, String DestContainerName, String DestName, String DestSharedAccessSignature,
			TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElWinAzureObjectCopyParams copyParams;
			TElCustomDataStorageSecurityHandler oldHandler;
			TElCustomDataStorageObject _stoRes;
			object toFree;
			// The destination signature sits third and the source signature sixth, so swapping the
			// two parameters would address the wrong side.
			copyParams = new TElWinAzureObjectCopyParams(DestContainerName, DestName, DestSharedAccessSignature, SourceContainerName, SourceName, SharedAccessSignature,
				TSBWinAzureObjectAccessCondition.msoaNone, DateTime.Now, "", TSBWinAzureObjectAccessCondition.msoaNone, DateTime.Now, "", null, null);
			try
			{
				oldHandler = null;
				// NewHandler goes through unchanged, while the ref handler starts null and
				// anything returned is freed below.
				_stoRes = DSCopyObject(null, copyParams, ref oldHandler, NewHandler);
				if (oldHandler != null)
				{
					toFree = oldHandler;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
			}
			finally
			{
				toFree = copyParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
			return _stoRes;
		}

		/// <summary>
		/// Object-based copy with signatures. The object's handler is offered only if it can
		/// decrypt, and a different returned handler is stored on Obj after the copy succeeds.
		/// </summary>
		public TElCustomDataStorageObject CopyObject(TElWinAzureDataStorageObject Obj, String SharedAccessSignature, String DestContainerName, String DestName, String DestSharedAccessSignature,
			TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElWinAzureObjectCopyParams copyParams;
			TElCustomDataStorageSecurityHandler oldHandler;
			object toFree;
			if (Obj.FHandler != null && Obj.FHandler.CanDecrypt())
				oldHandler = Obj.FHandler;
			else
				oldHandler = null;
			// Source container and name come from Obj, and the source signature parameter fills
			// the sixth slot.
			copyParams = new TElWinAzureObjectCopyParams(DestContainerName, DestName, DestSharedAccessSignature, Obj.ContainerName, Obj.Name, SharedAccessSignature,
				TSBWinAzureObjectAccessCondition.msoaNone, DateTime.Now, "", TSBWinAzureObjectAccessCondition.msoaNone, DateTime.Now, "", null, null);
			TElCustomDataStorageObject _stoRes;
			try
			{
				_stoRes = DSCopyObject(Obj, copyParams, ref oldHandler, NewHandler);
			}
			finally
			{
				toFree = copyParams;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
			// If the copy throws, this block is skipped and Obj.FHandler stays as it was; on
			// success, a new non-null handler replaces and frees the old one.
			if (oldHandler != null && oldHandler != Obj.FHandler)
			{
				if (Obj.FHandler != null)
				{
					toFree = Obj.FHandler;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
				Obj.FHandler = oldHandler;
			}
			return _stoRes;
		}
	}
}
