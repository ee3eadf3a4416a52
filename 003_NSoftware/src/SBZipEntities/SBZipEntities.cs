/*
 * Reads and writes one ZIP central directory file header and the list of extra-field records
 * attached to it. On load, Load asks for the 42 fixed bytes. DataAvailable then grows that request
 * by the name, extra-field and comment lengths found in those bytes, and BodyLoaded parses the
 * spool and hands the extra field to TElZipEntityExtensions.LoadFromBuffer. On save, the extension
 * list is first turned back into the extra field; then the whole header, with its signature, is
 * laid out in FInputSpool, written, and the spool emptied. TElZipEntityExtensions owns its
 * records, frees them on removal, clearing and destruction, and finds them by type code and by
 * position among records of one type.
 */
using System;
using SBUtils;
using SBZipUtils;
using SBZipConstants;
using System.Security.Cryptography.X509Certificates;

namespace SBZipEntities
{
/// <summary>
/// Holds each header field as an unsigned value, 16-bit fields included. The name, extra field and
/// comment are raw byte arrays that may be null, and every size calculation here counts null as
/// length zero.
/// </summary>
public class TElZipCentralFileHeader  : TElZipEntity
{
    protected uint FVersionMadeBy;
    protected uint FVersionToExtract;
    protected uint FGeneralBitFlag;
    protected uint FCompressionMethod;
    protected uint FLastModFileTime;
    protected uint FLastModFileDate;
    protected uint FCRC32;
    protected uint FCompressedSize;
    protected uint FOriginalSize;
    protected uint FDiskNumberStart;
    protected uint FInternalFileAttributes;
    protected uint FExternalFileAttributes;
    protected uint FLocalHeaderOffset;
    protected byte[] FFileName;
    /// <summary>
    /// Raw extra-field bytes. GetBodySize and Save rebuild this from FExtensions, so the extension
    /// list, not this array, decides what gets written.
    /// </summary>
    protected byte[] FExtraField;
    protected byte[] FComment;
    /// <summary>
    /// Parsed form of the extra field. It is created in the constructor with this header as owner
    /// and freed in Destroy.
    /// </summary>
    protected TElZipEntityExtensions FExtensions;

    /// <summary>
    /// Size of the header without its four-byte signature: 42 fixed bytes plus the three variable
    /// parts. FExtraField is regenerated first so the result matches what Save writes. For example,
    /// a 7-byte name, one extension with a 5-byte body and no comment give 42 + 7 + (5 + 4) = 58.
    /// </summary>
    protected override uint GetBodySize()
    {
      uint Result;
      FExtraField = FExtensions.Save();
      Result = (uint)(42 + (FFileName != null ? FFileName.Length : 0) + (FExtraField != null ? FExtraField.Length : 0) + 
      	(FComment != null ? FComment.Length : 0));
      return Result;
    }

    /// <summary>
    /// Parses the spool as filled by DataAvailable, which starts after the signature, so each
    /// offset here is four less than in Save. The lengths at 24, 26 and 28 locate the name at 42,
    /// the extra field right after it and the comment after that.
    /// </summary>
    protected override void BodyLoaded()
    {
      uint VFileNameLen, VExtraFieldLen, VCommentLen;
      FVersionMadeBy = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 0);
      FVersionToExtract = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 2);
      FGeneralBitFlag = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 4);
      FCompressionMethod = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 6);
      FLastModFileTime = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 8);
      FLastModFileDate = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 10);
      FCRC32 = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 12);
      FCompressedSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 16);
      FOriginalSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 20);
      FDiskNumberStart = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 30);
      FInternalFileAttributes = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 32);
      FExternalFileAttributes = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 34);
      FLocalHeaderOffset = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 38);
      VFileNameLen = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 24);
      VExtraFieldLen = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 26);
      VCommentLen = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 28);
      // The arrays are sized to the stored lengths first so the copies below fill them exactly.
      SBUtils.__Global.SetLength(ref FFileName, (int)VFileNameLen);
      SBUtils.__Global.SetLength(ref FExtraField, (int)VExtraFieldLen);
      SBUtils.__Global.SetLength(ref FComment, (int)VCommentLen);
      SBUtils.__Global.SBMove(FInputSpool, 42, FFileName, 0, (int)VFileNameLen);
      SBUtils.__Global.SBMove(FInputSpool, (int)(42 + VFileNameLen), FExtraField, 0, (int)VExtraFieldLen);
      SBUtils.__Global.SBMove(FInputSpool, (int)(42 + VFileNameLen + VExtraFieldLen), FComment, 0, (int)VCommentLen);
      // Rebuilds the extension list from the bytes just copied; LoadFromBuffer drops any earlier
      // records first.
      FExtensions.LoadFromBuffer(FExtraField, 0, (int)VExtraFieldLen);
      // The base class is notified only after every field and the extension list are filled in.
      base.BodyLoaded();
    }

    /// <summary>
    /// Defaults give a header with both version fields at 10 and every other number at zero. Name,
    /// extra field and comment stay null until set or loaded.
    /// </summary>
    public TElZipCentralFileHeader() : base()
    {
      FVersionMadeBy = 10;
      FVersionToExtract = 10;
      FGeneralBitFlag = 0;
      FCompressionMethod = 0;
      FLastModFileTime = 0;
      FLastModFileDate = 0;
      FCRC32 = 0;
      FCompressedSize = 0;
      FOriginalSize = 0;
      FDiskNumberStart = 0;
      FInternalFileAttributes = 0;
      FExternalFileAttributes = 0;
      FLocalHeaderOffset = 0;
      FExtensions = new TElZipEntityExtensions();
      FExtensions.Owner = this;
    }

    /// <summary>
    /// FreeAndNil takes an object by reference, so the list goes through a temporary and the
    /// cleared value is copied back.
    /// </summary>
    public override void Destroy()
    {
      object tmpfe = FExtensions;
		SBUtils.__Global.FreeAndNil(ref tmpfe);
		FExtensions = (TElZipEntityExtensions) tmpfe;
		SBUtils.__Global.ReleaseArrays(ref FFileName, ref FExtraField, ref FComment);
      base.Destroy();
    }

    /// <summary>
    /// Copies every field from another central header. The byte arrays are cloned so the two
    /// headers share no buffers, and the extension records are rebuilt through
    /// TElZipEntityExtensions.Assign. base.Assign runs before the type check, so a source of
    /// another type throws EElZipError after that step.
    /// </summary>
    public override void Assign(TElZipEntity Source)
    {
      base.Assign(Source);
      if (!(Source is TElZipCentralFileHeader))
        throw new SBZipUtils.EElZipError("Invalid type cast");
      FVersionMadeBy = (Source as TElZipCentralFileHeader).FVersionMadeBy;
      FVersionToExtract = (Source as TElZipCentralFileHeader).FVersionToExtract;
      FGeneralBitFlag = (Source as TElZipCentralFileHeader).FGeneralBitFlag;
      FCompressionMethod = (Source as TElZipCentralFileHeader).FCompressionMethod;
      FLastModFileTime = (Source as TElZipCentralFileHeader).FLastModFileTime;
      FLastModFileDate = (Source as TElZipCentralFileHeader).FLastModFileDate;
      FCRC32 = (Source as TElZipCentralFileHeader).FCRC32;
      FCompressedSize = (Source as TElZipCentralFileHeader).FCompressedSize;
      FOriginalSize = (Source as TElZipCentralFileHeader).FOriginalSize;
      FDiskNumberStart = (Source as TElZipCentralFileHeader).FDiskNumberStart;
      FInternalFileAttributes = (Source as TElZipCentralFileHeader).FInternalFileAttributes;
      FExternalFileAttributes = (Source as TElZipCentralFileHeader).FExternalFileAttributes;
      FLocalHeaderOffset = (Source as TElZipCentralFileHeader).FLocalHeaderOffset;
      FFileName = SBUtils.__Global.CloneArray((Source as TElZipCentralFileHeader).FFileName);
      FExtraField = SBUtils.__Global.CloneArray((Source as TElZipCentralFileHeader).FExtraField);
      FComment = SBUtils.__Global.CloneArray((Source as TElZipCentralFileHeader).FComment);
      FExtensions.Assign((Source as TElZipCentralFileHeader).Extensions);
    }

    /// <summary>
    /// Calls Dest.Assign(this) so that all copying rules live in Assign; a destination of another
    /// type throws EElZipError.
    /// </summary>
    public override void AssignTo(TElZipEntity Dest)
    {
      if (!(Dest is TElZipCentralFileHeader))
        throw new SBZipUtils.EElZipError("Invalid type cast");
      (Dest as TElZipCentralFileHeader).Assign(this);
    }

    /// <summary>
    /// Starts a read by asking for the 42 fixed bytes that follow the signature; this is set after
    /// base.Load. DataAvailable later adds the variable lengths to it.
    /// </summary>
    public override void Load(object UserData)
    {
      base.Load(UserData);
      FBytesNeeded = 42;
    }

    /// <summary>
    /// Serializes the whole record, signature included, so the buffer is 46 bytes plus the variable
    /// parts, four more than GetBodySize.
    /// </summary>
    public override void Save(object UserData)
    {
      // The extension list is the source for the extra field, so any bytes assigned through
      // ExtraField are replaced here.
      FExtraField = FExtensions.Save();
      SBUtils.__Global.SetLength(ref FInputSpool, 46 + (FFileName != null ? FFileName.Length : 0) + (FExtraField != null ? FExtraField.Length : 0)
        + (FComment != null ? FComment.Length : 0));
      // The signature value goes first; every later offset is four higher than the matching one in
      // BodyLoaded.
      SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0, 33639248);
      SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 4, FVersionMadeBy);
      SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 6, FVersionToExtract);
      SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 8, FGeneralBitFlag);
      SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 10, FCompressionMethod);
      SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 12, FLastModFileTime);
      SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 14, FLastModFileDate);
      SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 16, FCRC32);
      SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 20, FCompressedSize);
      SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 24, FOriginalSize);
      // Lengths are taken from the arrays at save time, with null counting as zero, so they agree
      // with the bytes copied below.
      SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 28, (uint)(FFileName != null ? FFileName.Length : 0));
      SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 30, (uint)(FExtraField != null ? FExtraField.Length : 0));
      SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 32, (uint)(FComment != null ? FComment.Length : 0));
      SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 34, FDiskNumberStart);
      SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 36, FInternalFileAttributes);
      SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 38, FExternalFileAttributes);
      SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 42, FLocalHeaderOffset);
      // Each copy is skipped for a null or empty part. The destination offsets add up the earlier
      // parts in the order name, extra field, comment.
      if ((FFileName != null ? FFileName.Length : 0) > 0)
        SBUtils.__Global.SBMove(FFileName, 0, FInputSpool, 46, (FFileName != null ? FFileName.Length : 0));
      if ((FExtraField != null ? FExtraField.Length : 0) > 0)
        SBUtils.__Global.SBMove(FExtraField, 0, FInputSpool, 46 + (FFileName != null ? FFileName.Length : 0), (FExtraField != null ? FExtraField.Length : 0));
      if ((FComment != null ? FComment.Length : 0) > 0)
        SBUtils.__Global.SBMove(FComment, 0, FInputSpool, 46 + (FFileName != null ? FFileName.Length : 0) + 
          (FExtraField != null ? FExtraField.Length : 0), (FComment != null ? FComment.Length : 0));
      // The finished buffer goes out in one write. The spool is then emptied, since the same
      // buffer also serves as the input spool for loading.
      DoWrite(FInputSpool, 0, FInputSpool != null ? FInputSpool.Length : 0);
      SBUtils.__Global.SetLength(ref FInputSpool, 0);
    }

    /// <summary>
    /// Runs as bytes arrive and acts only when the spool holds exactly the number of bytes asked
    /// for. Once the 42 fixed bytes are in, the request grows by the name, extra-field and comment
    /// lengths at offsets 24, 26 and 28; lengths 8, 0 and 0, for example, make it 50. BodyLoaded
    /// runs when the spool reaches that total: at once if all three lengths are zero, otherwise on
    /// a later call.
    /// </summary>
    public override void DataAvailable()
    {
      base.DataAvailable();
      if (FDataInSpool == FBytesNeeded)
      {
      	// A request of exactly 42 marks the first phase. After growth the request is larger,
      	// unless all three lengths are zero, in which case the check below loads at once.
      	if (FBytesNeeded == 42)
      		FBytesNeeded = FBytesNeeded + SBZipUtils.__Global.BufferToUINT16(FInputSpool, 24) + 
      			SBZipUtils.__Global.BufferToUINT16(FInputSpool, 26) + 
      			SBZipUtils.__Global.BufferToUINT16(FInputSpool, 28);
		if (FBytesNeeded == FDataInSpool)
			BodyLoaded();
      }
    }

    public uint VersionMadeBy
    {
      get
      {
        return FVersionMadeBy;
      }
      set
      {
        FVersionMadeBy = value;
      }
    }

    public uint VersionToExtract
    {
      get
      {
        return FVersionToExtract;
      }
      set
      {
        FVersionToExtract = value;
      }
    }

    public uint GeneralBitFlag
    {
      get
      {
        return FGeneralBitFlag;
      }
      set
      {
        FGeneralBitFlag = value;
      }
    }

    public uint CompressionMethod
    {
      get
      {
        return FCompressionMethod;
      }
      set
      {
        FCompressionMethod = value;
      }
    }

    public uint LastModFileTime
    {
      get
      {
        return FLastModFileTime;
      }
      set
      {
        FLastModFileTime = value;
      }
    }

    public uint LastModFileDate
    {
      get
      {
        return FLastModFileDate;
      }
      set
      {
        FLastModFileDate = value;
      }
    }

    public uint CRC32
    {
      get
      {
        return FCRC32;
      }
      set
      {
        FCRC32 = value;
      }
    }

    public uint CompressedSize
    {
      get
      {
        return FCompressedSize;
      }
      set
      {
        FCompressedSize = value;
      }
    }

    public uint OriginalSize
    {
      get
      {
        return FOriginalSize;
      }
      set
      {
        FOriginalSize = value;
      }
    }

    public uint DiskNumberStart
    {
      get
      {
        return FDiskNumberStart;
      }
      set
      {
        FDiskNumberStart = value;
      }
    }

    public uint InternalFileAttributes
    {
      get
      {
        return FInternalFileAttributes;
      }
      set
      {
        FInternalFileAttributes = value;
      }
    }

    public uint ExternalFileAttributes
    {
      get
      {
        return FExternalFileAttributes;
      }
      set
      {
        FExternalFileAttributes = value;
      }
    }

    public uint LocalHeaderOffset
    {
      get
      {
        return FLocalHeaderOffset;
      }
      set
      {
        FLocalHeaderOffset = value;
      }
    }

    /// <summary>
    /// Raw name bytes as stored; no text encoding is applied here.
    /// </summary>
    public byte[] FileName
    {
      get
      {
        return FFileName;
      }
      set
      {
        FFileName = value;
      }
    }

    /// <summary>
    /// A value set here is overwritten from Extensions by the next GetBodySize or Save, so changes
    /// to the extra field belong in the extension list.
    /// </summary>
    public byte[] ExtraField
    {
      get
      {
        return FExtraField;
      }
      set
      {
        FExtraField = value;
      }
    }

    public byte[] Comment
    {
      get
      {
        return FComment;
      }
      set
      {
        FComment = value;
      }
    }

    /// <summary>
    /// Read-only: the list object lasts as long as the header, and callers change its contents
    /// instead of replacing it.
    /// </summary>
    public TElZipEntityExtensions Extensions
    {
      get
      {
        return FExtensions;
      }
    }
}

/// <summary>
/// Ordered list of extra-field records that owns and frees each record. Records keep their file
/// order, and the same type code may appear more than once.
/// </summary>
public class TElZipEntityExtensions  : SBBaseClasses.TSBDisposableBase
{
    protected SBLists.ArrayList FExtensions;
    /// <summary>
    /// Chooses the record header layout LoadFromBuffer expects: false means a 16-bit length after
    /// the type code, true a 32-bit one.
    /// </summary>
    protected bool FSize32Bit;
    /// <summary>
    /// Entity this list belongs to. The central header constructor sets it and Destroy clears it.
    /// </summary>
    protected TElZipEntity FOwner;

    /// <summary>
    /// Serialized size: each record's body plus a 4-byte header of 16-bit type and 16-bit length.
    /// For example, bodies of 5 and 0 bytes give (5 + 4) + (0 + 4) = 13. An empty list gives 0.
    /// </summary>
    protected int GetBodySize()
    {
    	TElZipEntityExtensions self = this;
      int Result = 0;
      int Count = self.ExtensionCount;
      for (int i = 0; i < Count; i++)
        Result = Result + self[i].BodySize + 4;
      return Result;
    }

    protected int GetExtensionCount()
    {
      int Result = FExtensions.Count;
      return Result;
    }

    /// <summary>
    /// Out-of-range indexes, negative ones included, give null instead of throwing; the indexer
    /// passes this through.
    /// </summary>
    protected TElZipEntityExtension GetExtensions(int Index)
    {
      TElZipEntityExtension Result;
      if (Index >= 0 && Index < FExtensions.Count)
        Result = FExtensions[Index] as TElZipEntityExtension;
      else
        Result = null;
      return Result;
    }

    /// <summary>
    /// This getter and those below each return the first record with their type code, cast with as.
    /// The result is null when no such record exists or when the record is not of the expected
    /// class.
    /// </summary>
    protected TElZipEntityZip64InfoExtension GetZip64Info()
    {
    	TElZipEntityExtensions self = this;
      TElZipEntityZip64InfoExtension Result;
      Result = self.ExtensionByType(0x0001, 0) as TElZipEntityZip64InfoExtension;
      return Result;
    }

    protected TElZipEntityStrongEncryptionExtension GetStrongEncryptionHeader()
    {
    	TElZipEntityExtensions self = this;
      TElZipEntityStrongEncryptionExtension Result;
      Result = self.ExtensionByType(0x0017, 0) as TElZipEntityStrongEncryptionExtension;
      return Result;
    }

    protected TElZipEntityWinZipAESExtension GetWinZipAesInfo()
    {
    	TElZipEntityExtensions self = this;
      TElZipEntityWinZipAESExtension Result;
      Result = self.ExtensionByType(0x9901, 0) as TElZipEntityWinZipAESExtension;
      return Result;
    }

    protected TElZipEntityCertificateStoreExtension GetCertificateStore()
    {
    	TElZipEntityExtensions self = this;
      TElZipEntityCertificateStoreExtension Result;
      Result = self.ExtensionByType(0x0014, 0) as TElZipEntityCertificateStoreExtension;
      return Result;
    }

    protected TElZipEntityCentralDirSignatureExtension GetCentralDirectorySignature()
    {
    	TElZipEntityExtensions self = this;
      TElZipEntityCentralDirSignatureExtension Result;
      Result = self.ExtensionByType(0x0016, 0) as TElZipEntityCentralDirSignatureExtension;
      return Result;
    }

    protected TElZipEntityExtendedTimestampExtension GetExtendedTimestamp()
    {
    	TElZipEntityExtensions self = this;
      TElZipEntityExtendedTimestampExtension Result;
      Result = self.ExtensionByType(0x5455, 0) as TElZipEntityExtendedTimestampExtension;
      return Result;
    }

    protected TElZipEntityUIDAndGIDExtension GetUIDAndGID()
    {
    	TElZipEntityExtensions self = this;
      TElZipEntityUIDAndGIDExtension Result;
      Result = self.ExtensionByType(0x7875, 0) as TElZipEntityUIDAndGIDExtension;
      return Result;
    }

    protected TElZipEntityUnix1Extension GetUnix1()
    {
    	TElZipEntityExtensions self = this;
      TElZipEntityUnix1Extension Result;
      Result = self.ExtensionByType(0x5855, 0) as TElZipEntityUnix1Extension;
      return Result;
    }

    protected TElZipEntityUnix2Extension GetUnix2()
    {
    	TElZipEntityExtensions self = this;
      TElZipEntityUnix2Extension Result;
      Result = self.ExtensionByType(0x7855, 0) as TElZipEntityUnix2Extension;
      return Result;
    }

    protected TElZipEntityNTFSExtension GetNTFS()
    {
    	TElZipEntityExtensions self = this;
      TElZipEntityNTFSExtension Result;
      Result = self.ExtensionByType(0x000A, 0) as TElZipEntityNTFSExtension;
      return Result;
    }

    /// <summary>
    /// Counts records of type 21, which is 0x0015, the code GetSignatures searches, so valid
    /// signature indexes run from 0 to this count minus one.
    /// </summary>
    protected int GetSignatureCount()
    {
    	TElZipEntityExtensions self = this;
      int Result = 0;
      int Count = FExtensions.Count;
      for (int i = 0; i < Count; i++)
      {
        if (self[i].ExtensionType == 21)
          Result++;
      }
      return Result;
    }

    protected TElZipEntitySignatureExtension GetSignatures(int Index)
    {
    	TElZipEntityExtensions self = this;
      TElZipEntitySignatureExtension Result;
      Result = self.ExtensionByType(0x0015, Index) as TElZipEntitySignatureExtension;
      return Result;
    }

    /// <summary>
    /// A new list starts empty, with no owner and with 16-bit length headers.
    /// </summary>
    public TElZipEntityExtensions() : base()
    {
      FOwner = null;
      FExtensions = new SBLists.ArrayList();
      FSize32Bit = false;
    }

    /// <summary>
    /// The records are freed before the list that owns them.
    /// </summary>
    public override void Destroy()
    {
    	TElZipEntityExtensions self = this;
      self.ClearExtensions();
      object tmpfe = FExtensions;
		SBUtils.__Global.FreeAndNil(ref tmpfe);
		FExtensions = (SBLists.ArrayList) tmpfe;
      FOwner = null;
      base.Destroy();
    }

    /// <summary>
    /// Replaces this list with copies of Source's records in the same order, then copies Size32Bit.
    /// Because is rejects null, a null Source throws EElZipError before anything is cleared.
    /// </summary>
    public virtual void Assign(TElZipEntityExtensions Source)
    {
    	TElZipEntityExtensions self = this;
      if (!(Source is TElZipEntityExtensions))
        throw new SBZipUtils.EElZipError("Invalid type cast");
      self.ClearExtensions();
      int Count = Source.ExtensionCount;
      for (int i = 0; i < Count; i++)
      {
        // Each source record gets its own new record here, so several records of one type are
        // all kept.
        int Added = self.AppendExtension(Source[i].ExtensionType);
        self[Added].Assign(Source[i]);
      }
      FSize32Bit = Source.Size32Bit;
    }

    public virtual void AssignTo(TElZipEntityExtensions Dest)
    {
      Dest.Assign(this);
    }

    /// <summary>
    /// Parses consecutive records from Size bytes at Index, replacing any current records. Each
    /// record is a 16-bit type code and a length, 16-bit or 32-bit by Size32Bit, followed by that
    /// many body bytes. Parsing stops quietly at the first record whose length runs past the end,
    /// and trailing bytes too short for a header are ignored.
    /// </summary>
    public void LoadFromBuffer(byte[] Buffer, int Index, int Size)
    {
      int i;
      TElZipEntityExtensions self = this;
      uint TypeCode, Len;
      self.ClearExtensions();
      if (!FSize32Bit)
      {
        while (Size >= 4)
        {
          TypeCode = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
          Len = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 2);
          // Size is at least 4 here, so the subtraction cannot go negative. Example: with Size 10
          // and length 3, a record loads, Index moves by 7, Size drops to 3, and the loop ends
          // with those 3 bytes unread.
          if (Len > (uint)(Size - 4))
            break;
          i = self.AppendExtension(TypeCode);
          self[i].LoadFromBuffer(Buffer, Index + 4, (int)Len);
          Index = Index + 4 + (int)Len;
          Size = Size - 4 - (int)Len;
        }
      }
      else
      {
				while (Size >= 6)
				{
					TypeCode = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
					Len = SBZipUtils.__Global.BufferToUINT32(Buffer, Index + 2);
					// Passing this test also means Len fits in an int for the casts below.
					if (Len > (uint)(Size - 6))
						break;
					i = self.AppendExtension(TypeCode);
					self[i].LoadFromBuffer(Buffer, Index + 6, (int)Len);
					Index = Index + 6 + (int)Len;
					Size = Size - 6 - (int)Len;
				}
			}
    }

    /// <summary>
    /// Writes every record into Buffer at Index. If Size is smaller than BodySize, nothing is
    /// written, Size is set to the needed count and false is returned, so a caller can size a
    /// buffer and call again. On success Size becomes the number of bytes written. Record lengths
    /// are written as 16-bit fields.
    /// </summary>
    public bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
    {
      bool Result;
      TElZipEntityExtensions self = this;
      int BodySize = self.BodySize;
      int Len;
      if (Size < BodySize)
      {
        Result = false;
        Size = BodySize;
        return Result;
      }
      int Count = self.ExtensionCount;
      for (int i = 0; i < Count; i++)
      {
        Len = self[i].BodySize;
        SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, self[i].ExtensionType);
        SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, (uint) Len);
        // Each record is given its own BodySize as the room available; a false return means its
        // size changed in between, which is reported as an error.
        if (!self[i].SaveToBuffer(ref Buffer, Index + 4, ref Len))
          throw new SBZipUtils.EElZipError("Internal error");
        Index = Index + 4 + Len;
      }
      Size = BodySize;
      Result = true;
      return Result;
    }

    /// <summary>
    /// Returns the records as a new array of exactly BodySize bytes, empty when there are none. The
    /// size check fails only if BodySize changes between the two calls, and that throws
    /// EElZipFatalError.
    /// </summary>
    public byte[] Save()
    {
    	TElZipEntityExtensions self = this;
      byte[] Result = default(byte[]);
      int Len;
      Len = self.BodySize;
      SBUtils.__Global.SetLength(ref Result, Len);
      if (!(self.SaveToBuffer(ref Result, 0, ref Len)))
        throw new SBZipUtils.EElZipFatalError("Internal error");
      return Result;
    }

    /// <summary>
    /// Creates a record for the type code through CreateByType and makes this list its owner. The
    /// record is added at the end even when that type is already present, and its index is
    /// returned.
    /// </summary>
    private int AppendExtension(uint ExtensionType)
    {
      TElZipEntityExtension T = TElZipEntityExtension.CreateByType(ExtensionType);
      T.Owner = this;
      return FExtensions.Add(T);
    }

    /// <summary>
    /// Returns the index of the first record with this type if there is one, so repeated calls
    /// never add a duplicate; only when none exists is a new record appended.
    /// </summary>
    public int AddExtension(uint ExtensionType)
    {
    	TElZipEntityExtensions self = this;
      int Result = 0;
      int Count = self.ExtensionCount;
      for (int i = 0; i < Count; i++)
      {
        if (self[i].ExtensionType == ExtensionType)
        {
          Result = i;
          return Result;
        }
      }
      Result = AppendExtension(ExtensionType);
      return Result;
    }

    /// <summary>
    /// Index counts only records of the given type: with types A, B, A in the list, (A, 1) returns
    /// the record at position 2. Returns null when there are too few matches, and for any negative
    /// Index, which never reaches zero.
    /// </summary>
    public TElZipEntityExtension ExtensionByType(uint ExtensionType, int Index)
    {
    	TElZipEntityExtensions self = this;
      TElZipEntityExtension Result;
      int Count = self.ExtensionCount;
      for (int i = 0; i < Count; i++)
      {
        if (self[i].ExtensionType == ExtensionType)
        {
          if (Index == 0)
          {
            Result = self[i];
            return Result;
          }
          else
            Index--;
        }
      }
      Result = null;
      return Result;
    }

    /// <summary>
    /// The record is freed first; then its slot is removed and later records shift down by one.
    /// </summary>
    public void RemoveExtension(int Index)
    {
      TElZipEntityExtension tmp = FExtensions[Index] as TElZipEntityExtension;
		object tmppm = tmp;
		SBUtils.__Global.FreeAndNil(ref tmppm);
		tmp = (TElZipEntityExtension) tmppm;
      FExtensions.RemoveAt(Index);
    }

    /// <summary>
    /// Index 0 removes the first record of the type and stops, -1 removes every record of it, and n
    /// above 0 removes the n-th match counting from zero. For example, Index 1 on three matches
    /// skips the first and removes the second. Values below -1 remove nothing.
    /// </summary>
    public void RemoveExtensionByType(uint ExtensionType, int Index)
    {
    	TElZipEntityExtensions self = this;
      int i = 0;
      while (i < self.ExtensionCount)
      {
        if (self[i].ExtensionType == ExtensionType)
        {
          if (Index == 0 || Index == -1)
          {
            // i is not advanced after a removal, because the next record has shifted into position
            // i.
            self.RemoveExtension(i);
            if (Index == 0)
              break;
          }
          else
          {
            Index--;
            i++;
          }
        }
        else
          i++;
      }
    }

    /// <summary>
    /// The list is emptied only after the loop, so Count stays valid while each record is freed.
    /// </summary>
    public void ClearExtensions()
    {
    	TElZipEntityExtensions self = this;
      int Count = self.ExtensionCount;
      for (int i = 0; i < Count; i++)
        (FExtensions[i] as TElZipEntityExtension).Free();
      FExtensions.Clear();
    }

    public bool Size32Bit
    {
      get
      {
        return FSize32Bit;
      }
      set
      {
        FSize32Bit = value;
      }
    }

    public TElZipEntity Owner
    {
      get
      {
        return FOwner;
      }
      set
      {
        FOwner = value;
      }
    }

    public int ExtensionCount
    {
      get
      {
        return GetExtensionCount();
      }
    }

    /// <summary>
    /// Read-only access by position; returns null outside 0 to ExtensionCount minus one.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Extensions")]
    public TElZipEntityExtension this[int Index]
    {
      get
      {
        return GetExtensions(Index);
      }
    }

    public int BodySize
    {
      get
      {
        return GetBodySize();
      }
    }

    public TElZipEntityZip64InfoExtension Zip64Info
    {
      get
      {
        return GetZip64Info();
      }
    }

    public TElZipEntityStrongEncryptionExtension StrongEncryptionHeader
    {
      get
      {
        return GetStrongEncryptionHeader();
      }
    }

    public TElZipEntityWinZipAESExtension WinZipAesInfo
    {
      get
      {
        return GetWinZipAesInfo();
      }
    }

    public TElZipEntityCertificateStoreExtension CertificateStore
    {
      get
      {
        return GetCertificateStore();
      }
    }

    public TElZipEntityCentralDirSignatureExtension CentralDirectorySignature
    {
      get
      {
        return GetCentralDirectorySignature();
      }
    }

    public TElZipEntityExtendedTimestampExtension ExtendedTimestamp
    {
      get
      {
        return GetExtendedTimestamp();
      }
    }

    public TElZipEntityUIDAndGIDExtension UIDAndGID
    {
      get
      {
        return GetUIDAndGID();
      }
    }

    public TElZipEntityUnix1Extension Unix1
    {
      get
      {
        return GetUnix1();
      }
    }

    public TElZipEntityUnix2Extension Unix2
    {
      get
      {
        return GetUnix2();
      }
    }

    public TElZipEntityNTFSExtension NTFS
    {
      get
      {
        return GetNTFS();
      }
    }

    public int SignatureCount
    {
      get
      {
        return GetSignatureCount();
      }
    }

    /// <summary>
    /// Indexed access to signature records: returns the Index-th record of type 0x0015, or null at
    /// or beyond SignatureCount.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public TElZipEntitySignatureExtension get_Signatures(int Index)
    {
      return GetSignatures(Index);
    }
}

}
