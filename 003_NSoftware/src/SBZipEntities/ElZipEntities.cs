/*
 * Reads and writes the ZIP local file header record, on top of a base class that handles
 * incremental reading and redirected writing for ZIP entities. Load resets a byte spool and stores
 * user data. Each later DataAvailable call then asks the OnRead handler for the bytes still
 * missing until the goal in FBytesNeeded is reached. Output goes through DoWrite to OnWrite, which
 * SaveToStream and SaveToBuffer temporarily point at a stream or an in-memory buffer. The header
 * first waits for its 26 fixed bytes, then extends the goal by the name and extra lengths, and
 * parses everything in BodyLoaded. Save serializes the header with a leading signature, rebuilding
 * the extra field from the owned extensions object.
 */
using System;
using SBUtils;
using SBBaseClasses;
using SBZipUtils;

namespace SBZipEntities
{
	/// <summary>
	/// Owns FExtensions and any FDataDescriptor and releases both in Destroy. Its byte arrays are
	/// cloned on Assign, so copied headers never share them.
	/// </summary>
	public class TElZipLocalFileHeader : TElZipEntity	
	{
		protected uint FVersionToExtract;
		protected uint FGeneralBitFlag;
		protected uint FCompressionMethod;
		protected uint FLastModFileTime;
		protected uint FLastModFileDate;
		protected uint FCRC32;
		protected uint FCompressedSize;
		protected uint FOriginalSize;
		protected byte[] FFileName;
		protected byte[] FExtraField;
		protected ulong FDataOffset;
		protected TElZipEntityExtensions FExtensions;
		protected TElZipDataDescriptor FDataDescriptor;

		/// <summary>
		/// Returns the full record length including the signature: 30 fixed bytes plus the name and
		/// the extra field. For example, an 8-byte name and a 12-byte saved extension block give 30
		/// + 8 + 12 = 50. Reading BodySize overwrites FExtraField with FExtensions.Save(), so bytes
		/// assigned directly to ExtraField are replaced by whatever Extensions produces.
		/// </summary>
		protected override uint GetBodySize()
		{
			uint Result;
			FExtraField = FExtensions.Save();
			Result = (uint)(30 + ((FFileName == null) ? 0 : FFileName.Length) + ((FExtraField == null) ? 0 : FExtraField.Length));
			return Result;
		}

		protected bool GetDataDescriptorUsed()
		{
			bool Result;
			Result = (FGeneralBitFlag & 8) != 0;
			return Result;
		}

		/// <summary>
		/// Bit 3 (value 8) of the general flag marks use of a data descriptor. The mask 0xfffffff7
		/// clears only that bit, so for example 0x0809 becomes 0x0801.
		/// </summary>
		protected void SetDataDescriptorUsed(bool Value)
		{
			if (Value)
				FGeneralBitFlag = FGeneralBitFlag | 8;
			else
				FGeneralBitFlag = (uint)(FGeneralBitFlag & 0xfffffff7);
		}
		
		/// <summary>
		/// Runs once the spool holds 26 + name + extra bytes. Offsets count from the first byte
		/// after the signature, so the name starts at 26 and the extra field follows it directly.
		/// The raw extra field is parsed into FExtensions before base.BodyLoaded marks the entity
		/// as loaded.
		/// </summary>
		protected override void BodyLoaded()
		{
			int FileNameLength;
			int ExtraFieldLength;
			FVersionToExtract = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 0);
			FGeneralBitFlag = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 2);
			FCompressionMethod = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 4);
			FLastModFileTime = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 6);
			FLastModFileDate = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 8);
			FCRC32 = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 10);
			FCompressedSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 14);
			FOriginalSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 18);
			FileNameLength = (int)SBZipUtils.__Global.BufferToUINT16(FInputSpool, 22);
			ExtraFieldLength = (int)SBZipUtils.__Global.BufferToUINT16(FInputSpool, 24);
			SBUtils.__Global.SetLength(ref FFileName, FileNameLength);
			SBUtils.__Global.SBMove(FInputSpool, 26, FFileName, 0, FileNameLength);
			SBUtils.__Global.SetLength(ref FExtraField, ExtraFieldLength);
			SBUtils.__Global.SBMove(FInputSpool, 26 + FileNameLength, FExtraField, 0, ExtraFieldLength);
			FExtensions.LoadFromBuffer(FExtraField, 0, ExtraFieldLength);
			base.BodyLoaded();
		}

		/// <summary>
		/// Defaults are version 20, all other numbers 0, empty arrays and no data descriptor. The
		/// extensions object is created here with this header as its Owner, and Destroy releases
		/// it.
		/// </summary>
		public TElZipLocalFileHeader() : base()
		{
			FVersionToExtract = 20;
			FGeneralBitFlag = 0;
			FCompressionMethod = 0;
			FLastModFileTime = 0;
			FLastModFileDate = 0;
			FCRC32 = 0;
			FCompressedSize = 0;
			FOriginalSize = 0;
			SBUtils.__Global.SetLength(ref FFileName, 0);
			SBUtils.__Global.SetLength(ref FExtraField, 0);
			FDataOffset = 0;
			FDataDescriptor = null;
			FExtensions = new TElZipEntityExtensions();
			FExtensions.Owner = this;
		}

		/// <summary>
		/// Frees through an object local because a ref argument must have exactly the parameter's
		/// type, then writes the local back into the typed field. The header's arrays are released
		/// before base.Destroy releases the spool and work buffer.
		/// </summary>
		public override void Destroy()
		{
			object Obj;
			if (FDataDescriptor != null)
			{
				Obj = FDataDescriptor;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FDataDescriptor = (TElZipDataDescriptor)Obj;
			}
			Obj = FExtensions;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FExtensions = (TElZipEntityExtensions)Obj;
			SBUtils.__Global.ReleaseArrays(ref FFileName, ref FExtraField);
			base.Destroy();
		}
		
		/// <summary>
		/// Byte arrays are cloned instead of shared. Extensions are copied into this header's own
		/// extensions object rather than replacing it.
		/// </summary>
		public override void Assign(TElZipEntity Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipLocalFileHeader)) 
				throw new EElZipError("Invalid type cast");
			FVersionToExtract = (Source as TElZipLocalFileHeader).FVersionToExtract;
			FGeneralBitFlag = (Source as TElZipLocalFileHeader).FGeneralBitFlag;
			FCompressionMethod = (Source as TElZipLocalFileHeader).FCompressionMethod;
			FLastModFileTime = (Source as TElZipLocalFileHeader).FLastModFileTime;
			FLastModFileDate = (Source as TElZipLocalFileHeader).FLastModFileDate;
			FCRC32 = (Source as TElZipLocalFileHeader).FCRC32;
			FCompressedSize = (Source as TElZipLocalFileHeader).FCompressedSize;
			FOriginalSize = (Source as TElZipLocalFileHeader).FOriginalSize;
			FFileName = SBUtils.__Global.CloneArray((Source as TElZipLocalFileHeader).FFileName);
			FExtraField = SBUtils.__Global.CloneArray((Source as TElZipLocalFileHeader).FExtraField);
			FDataOffset = (Source as TElZipLocalFileHeader).FDataOffset;
			// The descriptor is copied through its own Assign into an object held by this header,
			// so the two headers do not share a descriptor instance.
			if ((Source as TElZipLocalFileHeader).FDataDescriptor != null)
			{
				if (FDataDescriptor == null)
					FDataDescriptor = new TElZipDataDescriptor();
				FDataDescriptor.Assign((Source as TElZipLocalFileHeader).FDataDescriptor);
			}

			FExtensions.Assign((Source as TElZipLocalFileHeader).Extensions);
		}

		public override void AssignTo(TElZipEntity Dest)
		{
			if (!(Dest is TElZipLocalFileHeader)) 
				throw new EElZipError("Invalid type cast");
			(Dest as TElZipLocalFileHeader).Assign(this);
		}

		/// <summary>
		/// The signature is not part of the loaded bytes. The first goal is the 26 fixed bytes
		/// after it, and DataAvailable raises the goal once their length fields have arrived.
		/// </summary>
		public override void Load(object UserData)
		{
			base.Load(UserData);
			FBytesNeeded = 26;
		}

		/// <summary>
		/// Builds the whole record, signature included, in FInputSpool, hands it to DoWrite, then
		/// empties the spool, so bytes loaded earlier are gone after a save. For example, a 10-byte
		/// name and no extensions produce a 40-byte write with the name at offsets 30 to 39.
		/// </summary>
		public override void Save(object UserData)
		{
			FExtraField = FExtensions.Save();
			SBUtils.__Global.SetLength(ref FInputSpool, 30 + ((FFileName == null) ? 0 : FFileName.Length) + ((FExtraField == null) ? 0 : FExtraField.Length));
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0, 0x04034B50);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 4, FVersionToExtract);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 6, FGeneralBitFlag);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 8, FCompressionMethod);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 10, FLastModFileTime);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 12, FLastModFileDate);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 14, FCRC32);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 18, FCompressedSize);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 22, FOriginalSize);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 26, (uint)((FFileName == null) ? 0 : FFileName.Length));
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 28, (uint)((FExtraField == null) ? 0 : FExtraField.Length));
			if ((FFileName != null ? FFileName.Length : 0) > 0)
				SBUtils.__Global.SBMove(FFileName, 0, FInputSpool, 30, (FFileName != null ? FFileName.Length : 0));
			if ((FExtraField != null ? FExtraField.Length: 0) > 0)
				SBUtils.__Global.SBMove(FExtraField, 0, FInputSpool, 30 + ((FFileName == null) ? 0 : FFileName.Length), (FExtraField != null ? FExtraField.Length : 0));

			DoWrite(FInputSpool, 0, (FInputSpool != null ? FInputSpool.Length: 0));
			SBUtils.__Global.SetLength(ref FInputSpool, 0);
		}

		public override void DataAvailable()
		{
			base.DataAvailable();
			// For example, when 26 bytes are in and the name and extra lengths read 8 and 4, the
			// goal becomes 38 and the caller must call again for the remaining 12. If both lengths
			// are 0, the goal stays 26 and BodyLoaded runs within this same call.
			if (FDataInSpool == FBytesNeeded)
			{
				if (FBytesNeeded == 26)
					FBytesNeeded = (uint)(FBytesNeeded + SBZipUtils.__Global.BufferToUINT16(FInputSpool, 22) + 
						SBZipUtils.__Global.BufferToUINT16(FInputSpool, 24));
				if (FBytesNeeded == FDataInSpool)
					BodyLoaded();
			}
		}
		
		/// <summary>
		/// Specifies the version of the ZIP specification required to extract the defined entity.
		/// </summary>
		public uint VersionToExtract
		{
			get { return FVersionToExtract; }
			set { FVersionToExtract = value; }
		}

		/// <summary>
		/// Specifies general attributes of this entity.
		/// </summary>
		public uint GeneralBitFlag
		{
			get { return FGeneralBitFlag; }
			set { FGeneralBitFlag = value; }
		}

		/// <summary>
		/// This object contains data that is used in entities when the entity is written after the data compressed to the archive.
		/// </summary>
		public TElZipDataDescriptor DataDescriptor
		{
			get { return FDataDescriptor; }
			set { FDataDescriptor = value; }
		}

		/// <summary>
		/// Specifies compression method that is used to compress the archive data.
		/// </summary>
		public uint CompressionMethod
		{
			get { return FCompressionMethod; }
			set { FCompressionMethod = value; }
		}

		/// <summary>
		/// MS-DOS file modification time.
		/// </summary>
		public uint LastModFileTime
		{
			get { return FLastModFileTime; }
			set { FLastModFileTime = value; }
		}

		/// <summary>
		/// MS-DOS file modification date.
		/// </summary>
		public uint LastModFileDate
		{
			get { return FLastModFileDate; }
			set { FLastModFileDate = value; }
		}

		/// <summary>
		/// Checksum of the file data.
		/// </summary>
		public uint CRC32
		{
			get { return FCRC32; }
			set { FCRC32 = value; }
		}

		/// <summary>
		/// Compressed file size.
		/// </summary>
		public uint CompressedSize
		{
			get { return FCompressedSize; }
			set { FCompressedSize = value; }
		}

		/// <summary>
		/// Original size of the file.
		/// </summary>
		public uint OriginalSize
		{
			get { return FOriginalSize; }
			set { FOriginalSize = value; }
		}

		/// <summary>
		/// Name of the file this entity is attached to. 
		/// </summary>
		public byte[] FileName
		{
			get { return FFileName; }
			set { FFileName = value; }
		}

		/// <summary>
		/// Optional extra field.
		/// </summary>
		public byte[] ExtraField
		{
			get { return FExtraField; }
			set { FExtraField = value; }
		}

		/// <summary>
		/// Offset of the actual compressed file data from the start of the archive file.
		/// </summary>
		public ulong DataOffset
		{
			get { return FDataOffset; }
			set { FDataOffset = value; }
		}

		/// <summary>
		/// Contains a list of available Zip32 and Zip64 extensions.
		/// </summary>
		public TElZipEntityExtensions Extensions
		{
			get { return FExtensions; }
		}

		/// <summary>
		/// Indicates whether the data descriptor entity is used with this entity.
		/// </summary>
		public bool DataDescriptorUsed
		{
			get { return GetDataDescriptorUsed(); }
			set { SetDataDescriptorUsed(value); }
		}
	}

	public class TElZipEntity : TSBDisposableBase
	{
		protected TSBZipReadEvent FOnRead;
		protected TSBZipWriteEvent FOnWrite;
		protected uint FSignature;
		protected bool FSkipSignature;
		protected bool FLoaded;
		/// <summary>
		/// Holds the bytes read so far, starting at index 0, while loading, and is reused as the
		/// output buffer by Save. FDataInSpool counts the filled bytes and FBytesNeeded is the
		/// target length.
		/// </summary>
		protected byte[] FInputSpool;
		protected uint FDataInSpool;
		protected uint FBytesNeeded;
		protected bool FZip64Used;
		/// <summary>
		/// User data stored by Load or Assign and passed to every OnRead and OnWrite call. It is
		/// not the UserData argument given to Save.
		/// </summary>
		protected object FData;
		protected ulong FPosition;
		protected System.IO.Stream FWorkStream;
		protected byte[] FWorkBuffer;

		protected virtual uint GetBodySize()
		{
			uint Result;
			Result = 0;
			return Result;
		}

		/// <summary>
		/// Returns the spool array itself rather than a copy, so changes made through Body alter
		/// the entity's own buffer.
		/// </summary>
		protected virtual byte[] GetBody()
		{
			byte[] Result;
			Result = FInputSpool;
			return Result;
		}

		protected virtual void BodyLoaded()
		{
			FLoaded = true;
		}

		protected void EntityStreamWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			FWorkStream.Write(Buffer, Index, Size);
		}

		/// <summary>
		/// Appends each write to FWorkBuffer. For example, with 30 bytes already held and Size 8,
		/// the buffer grows to 38 and the new bytes land at index 30.
		/// </summary>
		protected void EntityBufferWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			int i;
			i = (FWorkBuffer != null ? FWorkBuffer.Length : 0);
			SBUtils.__Global.SetLength(ref FWorkBuffer, i + Size);
			SBUtils.__Global.SBMove(Buffer, Index, FWorkBuffer, i, Size);
		}

		/// <summary>
		/// With no OnWrite handler, the bytes are dropped without any error.
		/// </summary>
		protected void DoWrite(byte[] Buffer, int Index, int Size)
		{
			if (FOnWrite != null)
				FOnWrite(this, FData, Buffer, Index, Size);
		}

		protected uint GetSignature()
		{
			uint Result;
			Result = FSignature;
			return Result;
		}

		protected void SetSignature(uint value)
		{
			FSignature = value;
		}

		public TElZipEntity() : base()
		{
			FSignature = 0;
			FOnRead = null;
			FOnWrite = null;
			FSkipSignature = false;
			FLoaded = false;
			SBUtils.__Global.SetLength(ref FInputSpool, 0);
			FDataInSpool = 0;
			FData = null;
			FZip64Used = false;
			FPosition = 0;
			FWorkStream = null;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FInputSpool);
			SBUtils.__Global.ReleaseArray(ref FWorkBuffer);
			FData = null;
			FWorkStream = null;
			base.Destroy();
		}
		
		/// <summary>
		/// The type test fails only for a null Source, since the parameter is already typed
		/// TElZipEntity. The spool is cloned, while the event handlers and FData are shared with
		/// the source. FWorkBuffer and FWorkStream are not copied.
		/// </summary>
		public virtual void Assign(TElZipEntity Source)
		{
			if (!(Source is TElZipEntity)) 
				throw new EElZipError("Invalid type cast");
			FSignature = Source.Signature;
			FOnRead = Source.OnRead;
			FOnWrite = Source.OnWrite;
			FSkipSignature = Source.SkipSignature;
			FLoaded = Source.Loaded;
			FInputSpool = SBUtils.__Global.CloneArray(Source.FInputSpool);
			FDataInSpool = Source.FDataInSpool;
			FBytesNeeded = Source.FBytesNeeded;
			FZip64Used = Source.FZip64Used;
			FData = Source.FData;
			FPosition = Source.FPosition;
		}

		public virtual void AssignTo(TElZipEntity Dest)
		{
			if (!(Dest is TElZipEntity)) 
				throw new EElZipError("Invalid type cast");
			Dest.Assign(this);
		}

		/// <summary>
		/// The base goal is 0, so DataAvailable does nothing until a subclass override sets
		/// FBytesNeeded after calling this.
		/// </summary>
		public virtual void Load(object UserData)
		{
			SBUtils.__Global.SetLength(ref FInputSpool, 0);
			FDataInSpool = 0;
			FLoaded = false;
			FBytesNeeded = 0;
			FData = UserData;
		}

		public virtual void Save(object UserData)
		{
		}

		/// <summary>
		/// OnWrite points at Stream only while Save runs and is restored in finally, even if Save
		/// throws. The stream is not closed and stays with the caller.
		/// </summary>
		public virtual void SaveToStream(System.IO.Stream Stream, object UserData)
		{
			TSBZipWriteEvent BackupWriteEvent;
			BackupWriteEvent = FOnWrite;
			FOnWrite=EntityStreamWrite;
			FWorkStream=Stream;
			try
			{
				Save(UserData);
			}
			finally
			{
				FOnWrite=BackupWriteEvent;
				FWorkStream=null;
			}
		}

		/// <summary>
		/// Collects every write into FWorkBuffer and returns a clone, so the result stays valid
		/// after the work buffer is cleared. Save receives null here.
		/// </summary>
		public virtual byte[] SaveToBuffer()
		{
			byte[] Result;
			TSBZipWriteEvent BackupWriteEvent;
			BackupWriteEvent = FOnWrite;
			FOnWrite=EntityBufferWrite;
			SBUtils.__Global.SetLength(ref FWorkBuffer, 0);
			try
			{
				Save(null);
			}
			finally
			{
				FOnWrite=BackupWriteEvent;
				Result= SBUtils.__Global.CloneArray(FWorkBuffer);
				SBUtils.__Global.SetLength(ref FWorkBuffer, 0);
			}
			return Result;
		}

		/// <summary>
		/// Grows the spool to at least FBytesNeeded and asks OnRead for the missing count, starting
		/// at FDataInSpool. A short read leaves the goal pending for the next call; for example,
		/// with a goal of 38 and 26 bytes held, a read of 5 leaves 31. If the handler sets
		/// CanReadAll while bytes are still missing, EElZipError is raised.
		/// </summary>
		public virtual void DataAvailable()
		{
			int Len = 0;
			bool CanReadAll = false;

			if (FBytesNeeded > FDataInSpool)
			{
				if ((FInputSpool != null ? FInputSpool.Length : 0) < FBytesNeeded)
					SBUtils.__Global.SetLength(ref FInputSpool, (int)FBytesNeeded);
				FOnRead(this, FData, ref FInputSpool, (int)FDataInSpool, (int)(FBytesNeeded - FDataInSpool), ref Len, ref CanReadAll);
				if (Len > 0)
					FDataInSpool = FDataInSpool + (uint)Len;
			}

			if ((FBytesNeeded > FDataInSpool) && CanReadAll)
				throw new EElZipError("Unexpected end of data");
		}

		/// <summary>
		/// This event is fired during any operation, when entity needs to read more data from the archive.
		/// </summary>
		public TSBZipReadEvent OnRead
		{
			get { return FOnRead; }
			set { FOnRead = value; }
		}

		/// <summary>
		/// This event is fired during save entity operation to save the specified data to the archive.
		/// </summary>
		public TSBZipWriteEvent OnWrite
		{
			get { return FOnWrite; }
			set { FOnWrite = value; }
		}

		/// <summary>
		/// Size of the body of the entity. 
		/// </summary>
		public uint BodySize
		{
			get { return GetBodySize(); }
		}

		public byte[] Body
		{
			get { return GetBody(); }
		}

		/// <summary>
		/// This property is set to true when the entity is succesifully parsed.
		/// </summary>
		public bool Loaded
		{
			get { return FLoaded; }
		}

		/// <summary>
		/// Entity signature.
		/// </summary>
		public uint Signature
		{
			get { return GetSignature(); }
			set { SetSignature(value); }
		}

		/// <summary>
		/// Indicates the last operation requested to skip the signature of the next loaded entity.
		/// </summary>
		public bool SkipSignature
		{
			get { return FSkipSignature; }
			set { FSkipSignature = value; }
		}

		/// <summary>
		/// Indicates whether Zip64 is being used to load / save this entity.
		/// </summary>
		public bool Zip64Used
		{
			get { return FZip64Used; }
			set { FZip64Used = value; }
		}

		/// <summary>
		/// Indicates the last read/write position in the archive file.
		/// </summary>
		public ulong Position
		{
			get { return FPosition; }
			set { FPosition = value; }
		}
	}
}
