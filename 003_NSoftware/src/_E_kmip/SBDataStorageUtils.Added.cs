using System;
using SBBaseClasses;

namespace SBDataStorageUtils
{
	public class EElProtectedObjectReaderError : ESecureBlackboxError
	{
		public EElProtectedObjectReaderError(string AMessage) : base(AMessage) { }
	}

	public class EElProtectedObjectUploadStreamError : ESecureBlackboxError
	{
		public EElProtectedObjectUploadStreamError(string AMessage) : base(AMessage) { }
	}

	/// <summary>
	/// The sections of the protected-object layout TElProtectedObjectUploadStream writes: a
	/// 38-byte header (bytes FD 20 6E 62 01, the location code, then big-endian 64-bit prefix
	/// size, body window, postfix size and object size), a prefix (4-byte big-endian length, then
	/// the metadata, or the external metadata object's name as an ASN.1 UTF8String), the body
	/// window and a postfix (4-byte length, then the metadata for omlEnd, else the trailer).
	/// </summary>
	public partial class TElProtectedObjectReader
	{
		private static readonly byte[] ObjectHeaderMagic = new byte[] { 253, 32, 110, 98, 1 };

		private static long ReadInt64BE(byte[] Buffer, int Index)
		{
			long v = 0;
			for (int i = 0; i < 8; i++)
				v = (v << 8) | Buffer[Index + i];
			return v;
		}

		/// <summary>
		/// Bytes of a length-prefixed field of a prefix or postfix; a length beyond the section is
		/// a broken object.
		/// </summary>
		private static byte[] ReadSectionField(byte[] Buffer, int StartIndex, int Size)
		{
			if (Size < 4)
				throw new EElProtectedObjectReaderError("Invalid object layout");
			uint len = ((uint)Buffer[StartIndex] << 24) | ((uint)Buffer[StartIndex + 1] << 16) | ((uint)Buffer[StartIndex + 2] << 8) | Buffer[StartIndex + 3];
			if (len > (uint)(Size - 4))
				throw new EElProtectedObjectReaderError("Invalid object layout");
			byte[] r = new byte[len];
			System.Buffer.BlockCopy(Buffer, StartIndex + 4, r, 0, (int)len);
			return r;
		}

		/// <summary>
		/// Reads the 38-byte header. Bytes that do not start with the header mark leave FHeader
		/// empty: the data is an unprotected object and passes through as it is.
		/// </summary>
		protected void ProcessHeader(byte[] Buffer, int StartIndex, int Size)
		{
			if (Size < 38)
				return;
			for (int i = 0; i < ObjectHeaderMagic.Length; i++)
				if (Buffer[StartIndex + i] != ObjectHeaderMagic[i])
					return;
			TSBProtectedObjectMetadataLocation loc;
			switch (Buffer[StartIndex + 5])
			{
				case 0: loc = TSBProtectedObjectMetadataLocation.omlNoMetadata; break;
				case 1: loc = TSBProtectedObjectMetadataLocation.omlExternal; break;
				case 2: loc = TSBProtectedObjectMetadataLocation.omlExternalObject; break;
				case 3: loc = TSBProtectedObjectMetadataLocation.omlBeginning; break;
				case 4: loc = TSBProtectedObjectMetadataLocation.omlEnd; break;
				default: loc = TSBProtectedObjectMetadataLocation.omlUnknown; break;
			}
			long prefix = ReadInt64BE(Buffer, StartIndex + 6);
			long window = ReadInt64BE(Buffer, StartIndex + 14);
			long postfix = ReadInt64BE(Buffer, StartIndex + 22);
			long size = ReadInt64BE(Buffer, StartIndex + 30);
			if (prefix < 0 || prefix > int.MaxValue || postfix < 0 || postfix > int.MaxValue || size < 0 || window < size)
				throw new EElProtectedObjectReaderError("Invalid object header");
			FHeader = SBUtils.__Global.CloneArray(Buffer, StartIndex, 38);
			AdjustProps(loc, SBUtils.__Global.EmptyArray(), (int)prefix, window, size, (int)postfix, "");
			FHeaderProcessed = true;
			if (FOnHeaderProcessed != null)
				FOnHeaderProcessed(this);
		}

		/// <summary>The prefix: metadata (omlBeginning) or the external metadata object's name (omlExternalObject).</summary>
		protected void ProcessPrefix(byte[] Buffer, int StartIndex, int Size)
		{
			if (FMetadataLocation == TSBProtectedObjectMetadataLocation.omlBeginning)
			{
				FMetadata = ReadSectionField(Buffer, StartIndex, Size);
				FMetadataProcessed = true;
				if (FOnMetadataReceived != null)
					FOnMetadataReceived(this);
			}
			else if (FMetadataLocation == TSBProtectedObjectMetadataLocation.omlExternalObject)
			{
				int tag;
				byte[] name = SBASN1Tree.__Global.UnformatAttributeValue(ReadSectionField(Buffer, StartIndex, Size), out tag);
				FExternalMetadataObjectName = SBStrUtils.__Global.UTF8ToStr(name);
				if (FOnMetadataObjectNameReceived != null)
					FOnMetadataObjectNameReceived(this);
			}
		}

		/// <summary>The postfix: metadata (omlEnd), otherwise the trailer when one was written.</summary>
		protected void ProcessPostfix(byte[] Buffer, int StartIndex, int Size)
		{
			byte[] field = ReadSectionField(Buffer, StartIndex, Size);
			if (FMetadataLocation == TSBProtectedObjectMetadataLocation.omlEnd)
			{
				FMetadata = field;
				FMetadataProcessed = true;
				if (FOnMetadataReceived != null)
					FOnMetadataReceived(this);
			}
			else if (field.Length > 0)
			{
				FTrailer = field;
				if (FOnTrailerReceived != null)
					FOnTrailerReceived(this);
			}
		}
	}
}
