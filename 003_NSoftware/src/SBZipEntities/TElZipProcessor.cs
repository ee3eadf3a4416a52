/*
 * Reads a ZIP archive from a seekable stream as a step-by-step state machine. Process wires the
 * reader and runs the first step, and each later DataAvailable call advances one step until
 * Processed becomes true. With the central directory enabled, it first scans the stream tail for
 * the end-of-central-directory record. It follows the Zip64 locator and record when the classic
 * fields are saturated, then reads each central file header. If no record is found, it can count
 * central header signatures backwards from the end, or walk local headers from the start. All
 * reads go through the FOnRead delegate, which is switched between the stream, the in-memory spool
 * and a decoding reader for compressed or encrypted central directories.
 */
using System;
using System.IO;

namespace SBZipEntities
{
	public class TElZipProcessor : SBBaseClasses.TSBDisposableBase
	{
  protected SBTypes.TNotifyEvent FOnFileHeadersLoaded;
  protected SBTypes.TNotifyEvent FOnCentralDirectoryFound;
  protected SBTypes.TNotifyEvent FOnCentralDirectoryProcessed;
  /// <summary>
  /// Active reader used by ReadUInt32, ReadDataToSpool and most records loaded here; Process sets
  /// it to OnStreamRead and state 6 may replace it with OnCentralDirectoryRead.
  /// </summary>
  protected TSBZipReadEvent FOnRead;
  /// <summary>
  /// Raw reader saved while OnCentralDirectoryRead is active; the decoder pulls encoded bytes
  /// through it, and state 2 restores it once all central headers are read.
  /// </summary>
  protected TSBZipReadEvent FOriginalOnRead;
  /// <summary>
  /// Target of OnEventRead; Process and ProcessLocalHeader point it at the stream reader.
  /// </summary>
  protected TSBZipReadEvent FExternalReadEvent;
  protected TSBZipLocalFileHeaderLoadedEvent FOnLocalFileHeaderLoaded;
  protected TSBZipCentralFileHeaderLoadedEvent FOnCentralFileHeaderLoaded;
  protected TSBZipDataDescriptorLoadedEvent FOnDataDescriptorLoaded;
  protected TSBZipFileDataEvent FOnFileData;
  protected TSBZipCentralDirectoryProcessEvent FOnProcessCentralDirectory;
  protected TSBZipArchiveErrorEvent FOnArchiveError;
  protected Stream FInputStream;
  /// <summary>
  /// Byte buffer shared by ReadUInt32 and the tail scans; ReadUInt32 empties it after each value,
  /// while the scans in states 1 and 9 grow it at the front.
  /// </summary>
  protected byte[] FInputSpool;
  /// <summary>
  /// Read offset into FInputSpool for OnSpoolRead.
  /// </summary>
  protected int FInputSpoolPosition;
  /// <summary>
  /// During the state 9 scan, this is the distance from the stream end to the earliest central
  /// header signature found so far, or -1; it becomes an absolute offset when the scan ends.
  /// </summary>
  protected Int64 FLastCentralHeaderPosition;
  protected byte[] FCentralDirSpool;
  /// <summary>
  /// Count of bytes at the end of FInputSpool already checked by state 1, so the next pass only
  /// tests signatures reaching into newly prepended bytes.
  /// </summary>
  protected int FProcessedTailData;
  /// <summary>
  /// Bytes behind the retained spool that state 9 has already scanned and released.
  /// </summary>
  protected int FDroppedTailData;
  /// <summary>
  /// Raw central directory bytes pulled by OnCentralDirectoryRead, compared with the Zip64 record's
  /// CompressedSize.
  /// </summary>
  protected UInt64 FProcessedCentralDirData;
  protected Boolean FProcessed;
  protected Boolean FEndOfData;
  protected Boolean FOnePass;
  protected Boolean FUseCentralDirectory;
  protected Boolean FCentralDirectoryAvailable;
  protected Boolean FAsyncMode;
  /// <summary>
  /// Current step of DataAvailable: 1 find end record, 9 scan for central headers, 2 central
  /// headers, 3 local header, 4 file data, 5 data descriptor, 6 Zip64 end record, 7 first encoded
  /// central record, 8 central directory signature.
  /// </summary>
  protected int FProcessingState;
  protected TElZipEndOfCentralDirectory FEndOfCentralDir;
  protected TElZip64EndOfCentralDirectory FZip64EndOfCentralDir;
  protected TElZipArchiveExtraData FArchiveExtraData;
  protected TElZipLocalFileHeader FCurrentLocalHeader;
  protected TElZipCentralFileHeader FCurrentCentralHeader;
  protected TElZipCentralDirectorySignature FCentralDirectorySignature;
  protected TElZipEntity FCurrentEntity;
  protected UInt32 FCurrentEntitySignature;
  /// <summary>
  /// True once the signature of the record in progress has been consumed, so a step that returns
  /// early resumes loading instead of reading another signature.
  /// </summary>
  protected Boolean FSignatureRead;
  protected UInt64 FFileEntriesFound;
  protected Int64 FCentralDirectoryEntriesFound;
  /// <summary>
  /// Set when the central directory location came from the state 9 scan, whose size is unknown, so
  /// state 2 finishes without checking the stream position against a size.
  /// </summary>
  protected Boolean FNoCentralDirectorySize;
  protected Boolean FZip64Format;
  
  /// <summary>
  /// Reads straight from FInputStream and records end of data only when a positive request returns
  /// zero bytes; any nonzero read clears the flag.
  /// </summary>
  protected int ReadFromStream(ref byte[] Buffer, int Index, int Size)
  {
    int Result = FInputStream.Read(Buffer, Index, Size);
    if ((Result == 0) && (Size > 0))
      FEndOfData = true;
    else
      FEndOfData = false;
    return Result;
  }
  
  /// <summary>
  /// Pulls up to Size bytes through FOnRead and adds them to FInputSpool, returning the count read.
  /// With ToBegin the existing bytes move up and the new ones go at index 0, which lets the tail
  /// scans read the stream backwards; for example, a 1024-byte spool plus 1024 new bytes leaves the
  /// new block at 0..1023 and the old one at 1024..2047.
  /// </summary>
  protected int ReadDataToSpool(int Size, Boolean ToBegin)
  {
    byte[] Data = null;
    int BytesRead = 0;
    Boolean Last = false;
    SBUtils.__Global.SetLength(ref Data, Size);
    FOnRead(this, null, ref Data, 0, Size, ref BytesRead, ref Last);
    int Result = BytesRead;
    if ((Result == 0) && (Size > 0))
      FEndOfData = true;
    else
      FEndOfData = false;
    if (Result > 0)
    {
      // Size is reused here as the old spool length.
      Size = (FInputSpool == null ? 0 : FInputSpool.Length);
      SBUtils.__Global.SetLength(ref FInputSpool, Size + Result);
      if (ToBegin)
      {
        // The old bytes are shifted first so copying the new data to index 0 does not overwrite
        // them.
        SBUtils.__Global.SBMove(FInputSpool, 0, FInputSpool, Result, Size);
        SBUtils.__Global.SBMove(Data, 0, FInputSpool, 0, Result);
      }
      else
        SBUtils.__Global.SBMove(Data, 0, FInputSpool, Size, Result);
    }
    SBUtils.__Global.ReleaseArray(ref Data);
    return Result;
  }
  
  /// <summary>
  /// Switches DataAvailable to the backward signature scan of state 9 and resets its counters.
  /// FInputSpool is left as it is, so the first scan pass treats its bytes as the last bytes of the
  /// stream.
  /// </summary>
  protected void SeekForCentralDirectory()
  {
    FProcessingState = 9;
    FLastCentralHeaderPosition = -1;
    FProcessedTailData = 0;
    FDroppedTailData = 0;
    FCentralDirectoryEntriesFound = 0;
  }
  
  /// <summary>
  /// Reader over FInputStream that never asks for more than the bytes left before Length. With no
  /// stream it reports an empty last block; with nothing left it writes zero and leaves Last false,
  /// and that zero result then sets FEndOfData in ReadDataToSpool.
  /// </summary>
  protected void OnStreamRead(object Sender, object UserData, ref byte[] Buffer, int Index, int NeededSize, ref int Written, ref Boolean Last)
  {
    if (FInputStream == null)
    {
      Written = 0;
      Last = true;
      return;
    }
    
    int ToRead = NeededSize;
    if (ToRead > (FInputStream.Length - FInputStream.Position))
      ToRead = (int)(FInputStream.Length - FInputStream.Position);
    
    Last = false;
    if (ToRead > 0)
    {
      Written = ReadFromStream(ref Buffer, Index, ToRead);
      if (Written == 0)
        Last = true;
    }
    else
      Written = 0;
  }
  
  /// <summary>
  /// Serves bytes from FInputSpool starting at FInputSpoolPosition, so the end-of-central-directory
  /// record in state 1 is parsed from tail bytes already spooled. Last turns true when the position
  /// reaches the spool end.
  /// </summary>
  protected void OnSpoolRead(object Sender, object UserData, ref byte[] Buffer, int Index, int NeededSize, ref int Written, ref Boolean Last)
  {
    int ToRead = (FInputSpool == null ? 0 : FInputSpool.Length) - FInputSpoolPosition;
    if (ToRead > NeededSize)
      ToRead = NeededSize;
    
    if (ToRead > 0)
    {
      SBUtils.__Global.SBMove(FInputSpool, FInputSpoolPosition, Buffer, Index, ToRead);
      Written = ToRead;
      FInputSpoolPosition += ToRead;
    }
    else
      Written = 0;
    
    Last = FInputSpoolPosition >= (FInputSpool == null ? 0 : FInputSpool.Length);
  }
  
  /// <summary>
  /// Forwards to FExternalReadEvent and marks end of data when that reader reports its last block.
  /// </summary>
  protected void OnEventRead(object Sender, object UserData, ref byte[] Buffer, int Index, int NeededSize, ref int Written, ref Boolean Last)
  {
    if (FExternalReadEvent == null)
    {
      Written = 0;
      Last = true;
      return;
    }
    
    FExternalReadEvent(Sender, UserData, ref Buffer, Index, NeededSize, ref Written, ref Last);
    if (Last)
      FEndOfData = true;
  }
  
  /// <summary>
  /// Reader installed in state 6 for compressed or encrypted central directories. It pulls raw
  /// chunks of at most 65536 bytes through FOriginalOnRead and passes each to the
  /// OnProcessCentralDirectory handler. It queues the output in FCentralDirSpool until NeededSize
  /// bytes are ready or input runs out. For example, with CompressedSize 1000 and an empty queue,
  /// one 1000-byte chunk is read and decoded, then the handler is flushed because all input is
  /// consumed.
  /// </summary>
  protected void OnCentralDirectoryRead(object Sender, object UserData, ref byte[] Buffer, int Index, int NeededSize, ref int Written, ref Boolean Last)
  {
    byte[] Data = null;
    byte[] DecData = null;
    int ToRead;
    int BytesRead = 0;
    // Without a handler the encoded bytes cannot be turned into records, so reading fails at once.
    if (FOnProcessCentralDirectory == null)
      throw new SBZipUtils.EElZipError("Central directory processing failed");
    
    int Size;
    // Stays true if no chunk is read, so a call served from the queue alone ends the data once the
    // queue drains.
    Boolean FinalFlag = true;
	while ((FCentralDirSpool == null ? 0 : FCentralDirSpool.Length) < NeededSize && FProcessedCentralDirData < FZip64EndOfCentralDir.CompressedSize)
    {
      ToRead = (int)SBUtils.__Global.Min(65536L, (long)(int)(FZip64EndOfCentralDir.CompressedSize - FProcessedCentralDirData));
      SBUtils.__Global.SetLength(ref Data, ToRead);
      FOriginalOnRead(this, null, ref Data, 0, ToRead, ref BytesRead, ref FinalFlag);
      if (BytesRead > 0)
      {
        // The output buffer gets 65536 bytes of headroom over the input size; the handler sets
        // ToRead to the count it produced.
        ToRead = BytesRead + 65536;
        SBUtils.__Global.SetLength(ref DecData, ToRead);
        FOnProcessCentralDirectory(this, Data, 0, BytesRead, ref DecData, 0, ref ToRead);
        if (ToRead > 0)
        {
          Size = (FCentralDirSpool == null ? 0 : FCentralDirSpool.Length);
          SBUtils.__Global.SetLength(ref FCentralDirSpool, Size + ToRead);
          SBUtils.__Global.SBMove(DecData, 0, FCentralDirSpool, Size, ToRead);
        }
      }
      FProcessedCentralDirData += (UInt64)BytesRead;
      // Once the source reports final or all CompressedSize bytes are in, the handler is called
      // with empty input until it returns nothing, draining any output it still holds.
      if (FinalFlag || (FProcessedCentralDirData == FZip64EndOfCentralDir.CompressedSize))
      {
        ToRead = 65536;
        SBUtils.__Global.SetLength(ref DecData, ToRead);
        do
        {
          FOnProcessCentralDirectory(this, Data, 0, 0, ref DecData, 0, ref ToRead);
          if (ToRead > 0)
          {
            Size = (FCentralDirSpool == null ? 0 : FCentralDirSpool.Length);
            SBUtils.__Global.SetLength(ref FCentralDirSpool, Size + ToRead);
            SBUtils.__Global.SBMove(DecData, 0, FCentralDirSpool, Size, ToRead);
          }
        } while (ToRead != 0);
      }
      // A read that yields nothing ends the loop even if the queue is still shorter than
      // NeededSize.
      if (BytesRead == 0)
        break;
    }
    Written = (int)SBUtils.__Global.Min((long)NeededSize, (long)(FCentralDirSpool == null ? 0 : FCentralDirSpool.Length));
    if (Written > 0)
    {
      SBUtils.__Global.SBMove(FCentralDirSpool, 0, Buffer, Index, Written);
      // The served bytes are dropped by shifting the rest to the front of the queue.
      SBUtils.__Global.SBMove(FCentralDirSpool, Written, FCentralDirSpool, 0, (FCentralDirSpool == null ? 0 : FCentralDirSpool.Length) - Written);
      SBUtils.__Global.SetLength(ref FCentralDirSpool, (FCentralDirSpool == null ? 0 : FCentralDirSpool.Length) - Written);
    }
    // End of data is reported only when the source was final and nothing is left queued.
    Last = FinalFlag && ((FCentralDirSpool == null ? 0 : FCentralDirSpool.Length) == 0);
    SBUtils.__Global.ReleaseArrays(ref Data, ref DecData);
  }
  
  /// <summary>
  /// Reads the next four-byte value through FOnRead, topping FInputSpool up to four bytes once. On
  /// success the whole spool is cleared, so callers empty it before reading a signature. With fewer
  /// than four bytes it returns false to wait for more data, or throws when the reader hit end of
  /// data. It also returns false when no reader is set.
  /// </summary>
  protected Boolean ReadUInt32(ref UInt32 Res)
  {
    int ToRead;
    Boolean Result = false;
    
    if (FOnRead == null)
      return Result;
    
    ToRead = (FInputSpool == null ? 0 : FInputSpool.Length);
    if (ToRead < 4)
      ReadDataToSpool(4 - ToRead, false);
    ToRead = (FInputSpool == null ? 0 : FInputSpool.Length);
    if (ToRead >= 4)
    {
      Res = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 0);
      SBUtils.__Global.SetLength(ref FInputSpool, 0);
      Result = true;
    }
    else if (FEndOfData)
      throw new SBZipUtils.EElZipError("Unexpected end of data");
    
    return Result;
  }
  
  protected Boolean GetCentralDirectoryEncrypted()
  {
    // Only a loaded Zip64 end record of structure version 2 can declare an encryption algorithm;
    // classic archives report false.
    Boolean Result = (FZip64EndOfCentralDir != null) && FZip64EndOfCentralDir.Loaded && (FZip64EndOfCentralDir.StructureVersion == 2) && (FZip64EndOfCentralDir.EncryptionAlgorithm != 0);
    return Result;
  }
  
  protected Boolean GetCentralDirectoryCompressed()
  {
    // Same rule as GetCentralDirectoryEncrypted, keyed on the compression method.
    Boolean Result = (FZip64EndOfCentralDir != null) && FZip64EndOfCentralDir.Loaded && (FZip64EndOfCentralDir.StructureVersion == 2) && (FZip64EndOfCentralDir.CompressionMethod != 0);
    return Result;
  }
  
  /// <summary>
  /// Takes the count from the classic or the Zip64 end record according to FZip64Format, or -1 when
  /// that record has not been created; -1 keeps state 2 from finishing on the count.
  /// </summary>
  protected Int64 GetCentralDirectoryEntriesCount()
  {
    Int64 Result = 0;
    
    if (!FZip64Format && (FEndOfCentralDir != null))
      Result = (Int64)FEndOfCentralDir.EntriesCount;
    else if (FZip64Format && (FZip64EndOfCentralDir != null))
      Result = (Int64)FZip64EndOfCentralDir.EntriesCount;
    else
      Result = -1;
    
    return Result;
  }
  
  /// <summary>
  /// Offset of the central directory from the end record matching FZip64Format, or -1 when that
  /// record is missing.
  /// </summary>
  protected Int64 GetCentralDirectoryPosition()
  {
    Int64 Result = 0;
    
    if (!FZip64Format && (FEndOfCentralDir != null))
      Result = (Int64)FEndOfCentralDir.CentralDirOffset;
    else if (FZip64Format && (FZip64EndOfCentralDir != null))
      Result = (Int64)FZip64EndOfCentralDir.CentralDirOffset;
    else
      Result = -1;
    
    return Result;
  }
  
  /// <summary>
  /// Central directory size from the matching end record, or -1; records built by the state 9 scan
  /// carry 0 here.
  /// </summary>
  protected Int64 GetCentralDirectorySize()
  {
    Int64 Result = 0;
    
    if (!FZip64Format && (FEndOfCentralDir != null))
      Result = (Int64)FEndOfCentralDir.CentralDirSize;
    else if (FZip64Format && (FZip64EndOfCentralDir != null))
      Result = (Int64)FZip64EndOfCentralDir.CentralDirSize;
    else
      Result = -1;
    
    return Result;
  }
  
  protected void DoLocalFileHeaderLoaded(TElZipLocalFileHeader Header)
  {
    if (FOnLocalFileHeaderLoaded != null) FOnLocalFileHeaderLoaded(this, Header);
  }
  
  protected void DoDataDescriptorLoaded(TElZipLocalFileHeader Header)
  {
    if (FOnDataDescriptorLoaded != null) FOnDataDescriptorLoaded(this, Header);
  }
  
  protected void DoCentralFileHeaderLoaded(TElZipCentralFileHeader Header)
  {
    if (FOnCentralFileHeaderLoaded != null) FOnCentralFileHeaderLoaded(this, Header);
  }
  
  /// <summary>
  /// Without a handler, the file data is skipped by seeking FInputStream forward by the compressed
  /// size. With a handler, the stream position it leaves is where the next record is read.
  /// </summary>
  protected void DoFileData(TElZipLocalFileHeader Header)
  {
    if (FOnFileData != null) 
    {
      FOnFileData(this, Header);
    } else 
    {
      FInputStream.Seek((Int64)Header.CompressedSize, SeekOrigin.Current);
    }
  }
  
  protected void DoFileHeadersLoaded()
  {
    if (FOnFileHeadersLoaded != null) FOnFileHeadersLoaded(this);
  }
  
  protected void DoCentralDirectoryFound()
  {
    if (FOnCentralDirectoryFound != null) FOnCentralDirectoryFound(this);
  }
  
  protected void DoCentralDirectoryProcessed()
  {
    if (FOnCentralDirectoryProcessed != null) FOnCentralDirectoryProcessed(this);
  }
  
  /// <summary>
  /// TryContinue is set true before the handler runs, so with no handler, or one that leaves it
  /// alone, the caller takes its recovery path instead of throwing.
  /// </summary>
  protected void DoArchiveError(int ErrorCode, String ErrorMessage, ref Boolean TryContinue)
  {
    if (FOnArchiveError != null) 
    {
      TryContinue = true;
      FOnArchiveError(this, ErrorCode, ErrorMessage, ref TryContinue);
    } else
      TryContinue = true;
  }
  
  /// <summary>
  /// Starts in state 0, which DataAvailable ignores, with the central directory enabled and
  /// one-pass mode off.
  /// </summary>
  public TElZipProcessor()  : base()
  {
    FOnRead = null;
    FOriginalOnRead = null;
    FOnLocalFileHeaderLoaded = null;
    FOnCentralFileHeaderLoaded = null;
    FOnFileData = null;
    FEndOfData = false;
    FInputStream = null;
    FOnePass = false;
    FUseCentralDirectory = true;
    FCentralDirectoryAvailable = false;
    FProcessingState = 0;
    FProcessedTailData = 0;
    FEndOfCentralDir = null;
    FZip64EndOfCentralDir = null;
    FArchiveExtraData = null;
    FCurrentLocalHeader = null;
    FCurrentCentralHeader = null;
    FCurrentEntity = null;
    FOnFileHeadersLoaded = null;
    FOnCentralDirectoryProcessed = null;
    FProcessed = false;
    FZip64Format = false;
    FCentralDirSpool = SBUtils.__Global.EmptyArray();
    FProcessedCentralDirData = 0;
    FCentralDirectorySignature = null;
  }
  
  /// <summary>
  /// Frees the end records, archive extra data and central directory signature created during
  /// processing; the stream and the current header references are only set to null.
  /// </summary>
  public override void Destroy()
  {
    object TempObj;
    if (FEndOfCentralDir != null)
    {
      TempObj = FEndOfCentralDir;
      SBUtils.__Global.FreeAndNil(ref TempObj);
      FEndOfCentralDir = (TElZipEndOfCentralDirectory)(TempObj);
    }
    if (FZip64EndOfCentralDir != null)
    {
      TempObj = FZip64EndOfCentralDir;
      SBUtils.__Global.FreeAndNil(ref TempObj);
      FZip64EndOfCentralDir = (TElZip64EndOfCentralDirectory)(TempObj);
    }
    if (FArchiveExtraData != null)
    {
      TempObj = FArchiveExtraData;
      SBUtils.__Global.FreeAndNil(ref TempObj);
      FArchiveExtraData = (TElZipArchiveExtraData)(TempObj);
    }
    if (FCentralDirectorySignature != null)
    {
      TempObj = FCentralDirectorySignature;
      SBUtils.__Global.FreeAndNil(ref TempObj);
      FCentralDirectorySignature = (TElZipCentralDirectorySignature)(TempObj);
    }

    FInputStream = null;
    FCurrentLocalHeader = null;
    FCurrentCentralHeader = null;
    FCurrentEntity = null;
    
    SBUtils.__Global.ReleaseArray(ref FInputSpool);
    SBUtils.__Global.ReleaseArray(ref FCentralDirSpool);
    
    base.Destroy();
  }
  
  /// <summary>
  /// Starts a full pass over Stream: it wires the stream reader, chooses state 1 when the central
  /// directory is used or state 3 otherwise, resets per-run state and runs one DataAvailable step.
  /// One-pass mode is rejected. The stream needs Length and Seek, since state 1 seeks from its end.
  /// </summary>
  public void Process(Stream Stream)
  {
    FInputStream = Stream;

    FOnRead = OnStreamRead;
    FExternalReadEvent = FOnRead;
    if (FUseCentralDirectory)
    {
      if (FOnePass)
        throw new SBZipUtils.EElZipError("Operation not supported in one-pass mode");
        
      FProcessingState = 1;
      FProcessedTailData = 0;
      FInputSpoolPosition = 0;
    }
    else
      FProcessingState = 3;

    if (FOnePass)
      throw new SBZipUtils.EElZipError("Operation not supported in one-pass mode");  
    
    FFileEntriesFound = 0;
    FCurrentEntity = null;
    FCurrentEntitySignature = 0;
    FCurrentLocalHeader = null;
    
    FCentralDirectoryAvailable = false;
    FSignatureRead = false;
    
    FEndOfData = false;
    // Clearing the spool keeps bytes from an earlier run out of the first signature read.
    SBUtils.__Global.SetLength(ref FInputSpool, 0);
    FInputSpoolPosition = 0;
    
    FProcessed = false;
    FZip64Format = false;
    
    DataAvailable();
  }
  
  /// <summary>
  /// Reads one local file header at the stream's current position into the caller's Header, looping
  /// DataAvailable until it loads. Returns false when ReadUInt32 gets no full value, or the
  /// signature is not a local file header, or loading fails and DefaultExceptionHandler does not
  /// ask for a rethrow. On success, Position marks the signature and DataOffset the first data
  /// byte.
  /// </summary>
  public Boolean ProcessLocalHeader(Stream Stream, ref TElZipLocalFileHeader Header)
  {
    Boolean Result = false;
    
    FInputStream = Stream;
    FOnRead = OnStreamRead;
    FExternalReadEvent = FOnRead;
    
    FCurrentLocalHeader = Header;
    if (!ReadUInt32(ref FCurrentEntitySignature))
      return Result;
      
    if (FCurrentEntitySignature != 0x04034b50)
      return Result;
    
    // The signature was just consumed, so the record starts four bytes back.
    FCurrentLocalHeader.Position = (UInt64)(FInputStream.Position - 4);
    
    FCurrentLocalHeader.OnRead = FOnRead;
    FCurrentLocalHeader.Load(null);
    try
    {
      while (!FCurrentLocalHeader.Loaded)
        FCurrentLocalHeader.DataAvailable();
      FCurrentLocalHeader.DataOffset = (UInt64)FInputStream.Position;
      Result = true;
    }
    catch (Exception E)
    {
      if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
        throw;
    }
    // The caller owns Header; only the reference kept here is dropped.
    FCurrentLocalHeader = null;
    return Result;
  }

  /// <summary>
  /// Runs one step of the state machine selected by FProcessingState and returns; callers repeat it
  /// until Processed is true. When ReadUInt32 returns false, the step ends early, and
  /// FSignatureRead makes the next call continue the record rather than read a new signature.
  /// </summary>
  public void DataAvailable()
  {
    int DataSize, Index;
    UInt32 HeaderSig;
    Boolean TryContinue = false;
    object TempObj;
    if (FProcessed)
		return;
    if (FProcessingState == 1)
    {
      // 22 bytes is the smallest end-of-central-directory record, so a shorter stream cannot hold
      // one.
      if (FInputStream.Length < 22)
      {
        throw new SBZipUtils.EElZipFatalError("Invalid input block size");
      }
      
      // Each pass widens the tail window by 1024 bytes, capped at the stream length, and prepends
      // only the new bytes. For example, on a 10000-byte stream the passes cover the last 1024,
      // 2048, 3072, 4096 and 5120 bytes before the error path below is taken.
      DataSize = 1024 + (FInputSpool == null ? 0 : FInputSpool.Length);
      if (DataSize > FInputStream.Length)
        DataSize = (int)FInputStream.Length;
      if (DataSize > (FInputSpool == null ? 0 : FInputSpool.Length))
      {
        FInputStream.Seek(-DataSize, SeekOrigin.End);
        ReadDataToSpool(DataSize - (FInputSpool == null ? 0 : FInputSpool.Length), true);
      }
      DataSize = (FInputSpool == null ? 0 : FInputSpool.Length);

	  int minPos = 3;
      // Scanning runs backwards; Index is the last byte of a candidate signature starting at
      // Index-3. On the second pass above, FProcessedTailData is 1021, so Index is 2048-1021-1 =
      // 1026. That first check spans one new byte and three old ones, catching a signature split
      // across the block boundary.
      Index = DataSize - FProcessedTailData - 1;
	  if (Index >= minPos)
      {
        // minPos drops to 2 because the loop decrements before testing, so Index 3, a signature at
        // offset 0, is the last one checked.
        minPos--;
        do
        {
          HeaderSig = SBZipUtils.__Global.BufferToUINT32(FInputSpool, Index - 3);
          if (HeaderSig == 0x06054b50)
          {
            // The end record body is parsed from the spool starting just past its signature.
            FInputSpoolPosition = Index + 1;
            
            FEndOfCentralDir = new TElZipEndOfCentralDirectory();
            FEndOfCentralDir.OnRead = OnSpoolRead;
            try
            {
              FEndOfCentralDir.Load(null);
              do
                FEndOfCentralDir.DataAvailable();
              while (!FEndOfCentralDir.Loaded);
            }
            catch (Exception E)
            {
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                throw;
              TempObj = FEndOfCentralDir;
              SBUtils.__Global.FreeAndNil(ref TempObj);
              FEndOfCentralDir = (TElZipEndOfCentralDirectory)(TempObj);
              DoArchiveError(1, "Central directory locator corrupted or not found", ref TryContinue);
              if (TryContinue)
              {
                SeekForCentralDirectory();
                return;
              }
              throw;
            }
            // Position is set to Length minus BodySize, treating the record as the last bytes of
            // the stream.
            FEndOfCentralDir.Position = (UInt64)(FInputStream.Length - (Int64)FEndOfCentralDir.BodySize);
            
            FCentralDirectoryAvailable = true;
            FNoCentralDirectorySize = false;
            // Saturated offset or count fields send processing to the Zip64 end record, found
            // through the 20-byte locator placed just before this record.
            if ((FEndOfCentralDir.CentralDirOffset == UInt32.MaxValue) || (FEndOfCentralDir.EntriesCount == UInt16.MaxValue))
            {
              if (FEndOfCentralDir.Position < 20)
                throw new SBZipUtils.EElZipError("Invalid ZIP packet");
              
              // The spool must be empty before ReadUInt32 reads the locator signature from the
              // stream.
              SBUtils.__Global.SetLength(ref FInputSpool, 0);
              FInputSpoolPosition = 0;
              
              FInputStream.Position = (Int64)(FEndOfCentralDir.Position - 20);
              ReadUInt32(ref FCurrentEntitySignature);
              if (FCurrentEntitySignature != 0x07064b50)
              {
                DoArchiveError(2, "Zip64 end of central directory locator record corrupted or not found", ref TryContinue);
                if (TryContinue)
                {
                  SeekForCentralDirectory();
                  return;
                }
                throw new SBZipUtils.EElZipFatalError("Unexpected packet signature");
              }
              TElZip64EndOfCentralDirectoryLocator LocalEndOfCentralDirLocator;
              LocalEndOfCentralDirLocator = new TElZip64EndOfCentralDirectoryLocator();
              LocalEndOfCentralDirLocator.OnRead = OnStreamRead;
              try
              {
                LocalEndOfCentralDirLocator.Load(null);
                do
                  LocalEndOfCentralDirLocator.DataAvailable();
                while (!LocalEndOfCentralDirLocator.Loaded);
                // Jump to the Zip64 end record; state 6 reads it on the next call.
                FInputStream.Position = (Int64)LocalEndOfCentralDirLocator.Offset;
                TempObj = LocalEndOfCentralDirLocator;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                LocalEndOfCentralDirLocator = (TElZip64EndOfCentralDirectoryLocator)(TempObj);
              }
              catch (Exception E)
              {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                  throw;
                DoArchiveError(2, "Zip64 end of central directory locator record corrupted or not found", ref TryContinue);
                if (TryContinue)
                {
                  SeekForCentralDirectory();
                  return;
                }
                throw new SBZipUtils.EElZipFatalError("Unexpected packet signature");
              }
              FProcessingState = 6;
              FZip64Format = true;
            }
            else
            {
              DoCentralDirectoryFound();
              FProcessingState = 2;
              FZip64Format = false;              
              // Classic archive: go straight to the central directory, with the spool cleared so
              // state 2 reads its first signature from the stream.
              FInputStream.Position = FEndOfCentralDir.CentralDirOffset;
              SBUtils.__Global.SetLength(ref FInputSpool, 0);
              FInputSpoolPosition = 0;
            }
            return;
          }
          Index--;
		} while(Index != minPos);
      }
      // Mark all but the first three spooled bytes as checked; those three may begin a signature
      // that ends in the next prepended block.
      FProcessedTailData = (FInputSpool == null ? 0 : FInputSpool.Length) - 3;
      // Give up once the window exceeds 4096 bytes or covers the whole stream; with TryContinue,
      // the state 9 scan takes over.
      if ((DataSize > 4096) || (DataSize >= FInputStream.Length))
      {
        DoArchiveError(1, "Central directory locator corrupted or not found", ref TryContinue);
        if (TryContinue)
        {
          SeekForCentralDirectory();
          return;
        }
        else
          throw new SBZipUtils.EElZipFatalError("Central directory locator corrupted or not found");
      }
    }
    else if (FProcessingState == 9)
    {
      // Each state 9 pass reads up to 4096 new bytes backwards from the stream end, skipping the
      // FDroppedTailData bytes already scanned and never reading before the stream start.
      DataSize = 4096 + (FInputSpool == null ? 0 : FInputSpool.Length);
      if (DataSize + FDroppedTailData > FInputStream.Length)
        DataSize = (int)(FInputStream.Length - FDroppedTailData);
      if (DataSize > (FInputSpool == null ? 0 : FInputSpool.Length))
      {
        FInputStream.Seek(-DataSize - FDroppedTailData, SeekOrigin.End);
        ReadDataToSpool(DataSize - (FInputSpool == null ? 0 : FInputSpool.Length), true);
      }
      DataSize = (FInputSpool == null ? 0 : FInputSpool.Length);
      
	  int minPos = 3;
      Index = DataSize - 1;
      if (Index >= minPos)
      {
        minPos--;
        do
        {
          HeaderSig = SBZipUtils.__Global.BufferToUINT32(FInputSpool, Index - 3);
          if (HeaderSig == 0x02014b50)
          {
            // Distance from the stream end to this signature's first byte; because the scan runs
            // backwards, the last match kept is the earliest header in the file. For example,
            // FDroppedTailData 0, DataSize 4096 and a match at Index 3 give 0+4096-3+3 = 4096, the
            // window's first byte.
            FLastCentralHeaderPosition = FDroppedTailData + DataSize - Index + 3;
            FCentralDirectoryEntriesFound++;
          }
          Index--;
        } while (Index != minPos);
      }
      // Stop once the scanned span reaches more than 65541 bytes past the earliest match, or the
      // stream start has been reached.
      if ((FDroppedTailData + DataSize - 3 > FLastCentralHeaderPosition + 65541) || ((DataSize + FDroppedTailData) >= FInputStream.Length))
      {
        if (FCentralDirectoryEntriesFound > 0)
        {
          // Convert the distance from the end into an absolute offset.
          FLastCentralHeaderPosition = FInputStream.Length - FLastCentralHeaderPosition;
          // Zip64 is assumed when the count or the offset would not fit the classic fields.
          FZip64Format = (FCentralDirectoryEntriesFound >= 0xFFFF) || (FLastCentralHeaderPosition >= 0xFFFFFFFF);
          FEndOfCentralDir = new TElZipEndOfCentralDirectory();
          // The size is unknown, so state 2 ends on the entry count alone.
          FNoCentralDirectorySize = true;
          if (!FZip64Format)
          {
            FEndOfCentralDir.EntriesCount = (UInt32)FCentralDirectoryEntriesFound;
            FEndOfCentralDir.CentralDirOffset = (UInt32)FLastCentralHeaderPosition;
            FEndOfCentralDir.CentralDirSize = 0;
          }
          else
          {
            FEndOfCentralDir.EntriesCount = 0xFFFF;
            FEndOfCentralDir.CentralDirOffset = 0xFFFFFFFF;
            FEndOfCentralDir.CentralDirSize = 0xFFFFFFFF;
            FZip64EndOfCentralDir = new TElZip64EndOfCentralDirectory();
            FZip64EndOfCentralDir.EntriesCount = (UInt64)FCentralDirectoryEntriesFound;
            FZip64EndOfCentralDir.CentralDirOffset = (UInt64)FLastCentralHeaderPosition;
            FZip64EndOfCentralDir.CentralDirSize = 0;
          }
          DoCentralDirectoryFound();
          FProcessingState = 2;
          FInputStream.Position = FLastCentralHeaderPosition;
          SBUtils.__Global.SetLength(ref FInputSpool, 0);
          FInputSpoolPosition = 0;
          return;
        }
        else
        {
          // No central header anywhere: with TryContinue, restart from the stream beginning and
          // walk local headers in state 3.
          DoArchiveError(5, "Central directory not found", ref TryContinue);
          if (TryContinue)
          {
            FCentralDirectoryAvailable = false;
            SBUtils.__Global.SetLength(ref FInputSpool, 0);
            FInputSpoolPosition = 0;
            FInputStream.Seek(0, SeekOrigin.Begin);
            FProcessedTailData = 0;
            FProcessingState = 3;
            return;
          }
          else
            throw new SBZipUtils.EElZipFatalError("Central directory not found");
        }
      }
      // Not finished: count all but the first three bytes as dropped and keep those three, so a
      // signature split across the next block boundary is still found.
      FDroppedTailData += (FInputSpool == null ? 0 : FInputSpool.Length) - 3;
      SBUtils.__Global.SetLength(ref FInputSpool, 3);
    }
    else if (FProcessingState == 2)
    {
      // All expected headers are read once the found count equals a known entry count.
      if (((Int64)FFileEntriesFound == CentralDirectoryEntriesCount) && (CentralDirectoryEntriesCount >= 0))
      {
        // Reading switches back from the decoding reader to the raw reader.
        if (CentralDirectoryCompressed || CentralDirectoryEncrypted)
          FOnRead = FOriginalOnRead;

        DoFileHeadersLoaded();
        // When the stream sits exactly at the directory end, processing is complete; otherwise
        // state 8 expects a central directory signature record next.
        if (FNoCentralDirectorySize || (FInputStream.Position == (CentralDirectoryPosition + CentralDirectorySize)))
        {
          FProcessed = true;
          DoCentralDirectoryProcessed();
        }
        else
        {
          FProcessingState = 8;
          FSignatureRead = false;
        }
        return;
      }
      else
      {      
        if (!FSignatureRead)
        {
          if (!ReadUInt32(ref FCurrentEntitySignature))
            return;
          FSignatureRead = true;
          if (FCurrentEntitySignature != 0x02014b50)
            throw new SBZipUtils.EElZipError("Unexpected packet signature");
          
          FCurrentCentralHeader = new TElZipCentralFileHeader();
          // Records in an encoded directory have no stream offset, so their Position is 0.
          if (!CentralDirectoryCompressed && !CentralDirectoryEncrypted)
            FCurrentCentralHeader.Position = (UInt64)(FInputStream.Position - 4);
          else
            FCurrentCentralHeader.Position = 0;
          FCurrentCentralHeader.OnRead = FOnRead;
          FCurrentCentralHeader.Load(null);
        }
        FCurrentCentralHeader.DataAvailable();
        if (FCurrentCentralHeader.Loaded)
        {
          // The header is freed right after this event returns.
          DoCentralFileHeaderLoaded(FCurrentCentralHeader);
          TempObj = FCurrentCentralHeader;
          SBUtils.__Global.FreeAndNil(ref TempObj);
          FCurrentCentralHeader = (TElZipCentralFileHeader)(TempObj);
          FSignatureRead = false;
          
          FFileEntriesFound++;
        }
      }

    }
    else if (FProcessingState == 3)
    {
      if (!FSignatureRead)
      {
        if (!ReadUInt32(ref FCurrentEntitySignature))
          return;
        FSignatureRead = true;
        // Any other signature, such as the first central header, ends the local walk.
        if (FCurrentEntitySignature != 0x04034b50)
        {
          DoFileHeadersLoaded();
          FProcessed = true;
          return;
        }
        
        FCurrentLocalHeader = new TElZipLocalFileHeader();
        FCurrentLocalHeader.Position = (UInt64)(FInputStream.Position - 4);      
        FCurrentLocalHeader.OnRead = FOnRead;
        FCurrentLocalHeader.Load(null);
      }
      FCurrentLocalHeader.DataAvailable();
      if (FCurrentLocalHeader.Loaded)
      {
        // DataOffset is the first byte after the header, where the file data starts.
        FCurrentLocalHeader.DataOffset = (UInt64)FInputStream.Position;
        DoLocalFileHeaderLoaded(FCurrentLocalHeader);
        FProcessingState = 4;
        FSignatureRead = false;
      }
    }
    else if (FProcessingState == 4)
    {
      if (FCurrentLocalHeader == null)
        throw new SBZipUtils.EElZipError("Invalid data sequence");
      

      DoFileData(FCurrentLocalHeader);
      // With a data descriptor in use, state 5 loads it after the data and before the next header.
      if (FCurrentLocalHeader.DataDescriptorUsed)
      {
        FProcessingState = 5;
        FCurrentLocalHeader.DataDescriptor = new TElZipDataDescriptor();
        FCurrentLocalHeader.DataDescriptor.OnRead = FOnRead;
        FCurrentLocalHeader.DataDescriptor.Load(null);
      }
      else
      {
        FProcessingState = 3;
        FSignatureRead = false;
        TempObj = FCurrentLocalHeader;
        SBUtils.__Global.FreeAndNil(ref TempObj);
        FCurrentLocalHeader = (TElZipLocalFileHeader)(TempObj);
      }
    }
    else if (FProcessingState == 5)
    {
      if (FCurrentLocalHeader == null)
        throw new SBZipUtils.EElZipError("Invalid data sequence");
      

      FCurrentLocalHeader.DataDescriptor.DataAvailable();
      if (FCurrentLocalHeader.DataDescriptor.Loaded)
      {
        // The local header is freed right after the descriptor event, and the walk returns to
        // state 3.
        DoDataDescriptorLoaded(FCurrentLocalHeader);
        FProcessingState = 3;
        FSignatureRead = false;
        TempObj = FCurrentLocalHeader;
        SBUtils.__Global.FreeAndNil(ref TempObj);
        FCurrentLocalHeader = (TElZipLocalFileHeader)(TempObj);
      }
    }
    else if (FProcessingState == 6)
    {
      if (!FSignatureRead)
      {
        if (!ReadUInt32(ref FCurrentEntitySignature))
          return;
        FSignatureRead = true;
        // A missing Zip64 end record falls back to the state 9 scan when allowed.
        if (FCurrentEntitySignature != 0x06064b50)
        {
          DoArchiveError(3, "Zip64 end of central directory record corrupted or not found", ref TryContinue);
          if (TryContinue)
          {
            SeekForCentralDirectory();
            return;
          }
          throw new SBZipUtils.EElZipError("Unexpected packet signature");
        }
        
        FZip64EndOfCentralDir = new TElZip64EndOfCentralDirectory();
        FZip64EndOfCentralDir.Position = (UInt64)(FInputStream.Position - 4);
        FZip64EndOfCentralDir.OnRead = FOnRead;
        FZip64EndOfCentralDir.Load(null);
      }
      try
      {
        FZip64EndOfCentralDir.DataAvailable();
      } 
      catch (Exception E)
      {
        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
          throw;
        DoArchiveError(3, "Zip64 end of central directory record corrupted or not found", ref TryContinue);
        if (TryContinue)
        {
          SeekForCentralDirectory();
          return;
        }
        throw;
      }
      if (FZip64EndOfCentralDir.Loaded)
      {
        DoCentralDirectoryFound();
        
        FInputStream.Position = (Int64)FZip64EndOfCentralDir.CentralDirOffset;
        FSignatureRead = false;
        // Encoded directories are read through OnCentralDirectoryRead, with the stream reader kept
        // in FOriginalOnRead; the decoded queue is emptied first.
        if (CentralDirectoryCompressed || CentralDirectoryEncrypted)
        {
          FOriginalOnRead = FOnRead;
          FOnRead = OnCentralDirectoryRead;
          FProcessedCentralDirData = 0;
          SBUtils.__Global.SetLength(ref FCentralDirSpool, 0);
          FProcessingState = 7;
        }
        else
        {
          FProcessingState = 2;
        }
      }
    }
    else if (FProcessingState == 7)
    {
      // The first encoded record may be archive extra data. If it is a central header instead,
      // state 2 continues it with FSignatureRead still true, so no second signature is read.
      if (!FSignatureRead)
      {
        if (!ReadUInt32(ref FCurrentEntitySignature))
          return;
        FSignatureRead = true;
        if (FCurrentEntitySignature == 0x02014b50)
        {
          FCurrentCentralHeader = new TElZipCentralFileHeader();
          FCurrentCentralHeader.Position = 0;
          FCurrentCentralHeader.OnRead = FOnRead;
          FCurrentCentralHeader.Load(null);
          FProcessingState = 2;
          return;
        }
        if (FCurrentEntitySignature != 0x08064b50)
          throw new SBZipUtils.EElZipError("Unexpected packet signature");
        
        FArchiveExtraData = new TElZipArchiveExtraData();
        FArchiveExtraData.Position = 0;
        FArchiveExtraData.OnRead = FOnRead;
        FArchiveExtraData.Load(null);
      }
      FArchiveExtraData.DataAvailable();
      if (FArchiveExtraData.Loaded)
      {
        FSignatureRead = false;
        FProcessingState = 2;
      }
      return;
    }
    else if (FProcessingState == 8)
    {
      // Final record of the central directory; unlike the other records, its Position is taken
      // after the signature.
      if (!FSignatureRead)
      {
        if (!ReadUInt32(ref FCurrentEntitySignature))
          return;
        FSignatureRead = true;
        if (FCurrentEntitySignature != 0x05054b50)
          throw new SBZipUtils.EElZipError("Unexpected packet signature");
        
        FCentralDirectorySignature = new TElZipCentralDirectorySignature();
        FCentralDirectorySignature.Position = (UInt64)FInputStream.Position;
        FCentralDirectorySignature.OnRead = FOnRead;
        FCentralDirectorySignature.Load(null);
      }
      FCentralDirectorySignature.DataAvailable();
      if (FCentralDirectorySignature.Loaded)
      {
        FProcessed = true;
        DoCentralDirectoryProcessed();
      }
    }
  }
  
  public 
  Boolean Processed
  {
    get { return FProcessed; }
  }
  
  public 
  Boolean EndOfData
  {
    get { return FEndOfData; }
  }
  
  public 
  Boolean CentralDirectoryCompressed
  {
    get { return GetCentralDirectoryCompressed(); }
  }
  
  public 
  Boolean CentralDirectoryEncrypted
  {
    get { return GetCentralDirectoryEncrypted(); }
  }
  
  /// <summary>
  /// Read by Process to choose the starting state.
  /// </summary>
  public 
  Boolean UseCentralDirectory
  {
    get { return FUseCentralDirectory; }
    set { FUseCentralDirectory = value; }
  }
  
  /// <summary>
  /// Process throws while this is true.
  /// </summary>
  public 
  Boolean OnePass
  {
    get { return FOnePass; }
    set { FOnePass = value; }
  }
  
  public 
  Boolean Zip64Format
  {
    get { return FZip64Format; }
  }
  
  /// <summary>
  /// Null until state 1 finds the record or state 9 builds one from its scan.
  /// </summary>
  public 
  TElZipEndOfCentralDirectory EndOfCentralDir
  {
    get 
	{ 
      return FEndOfCentralDir; 
    }
  }
  
  /// <summary>
  /// Set when a Zip64 end record is loaded in state 6 or built by a Zip64 result of the state 9
  /// scan.
  /// </summary>
  public 
  TElZip64EndOfCentralDirectory Zip64EndOfCentralDir
  {
    get { return FZip64EndOfCentralDir; }
  }
  
  public 
  TElZipCentralDirectorySignature CentralDirectorySignature
  {
    get { return FCentralDirectorySignature; }
  }
  
  /// <summary>
  /// Returns -1 when the matching end record does not exist.
  /// </summary>
  public 
  Int64 CentralDirectoryEntriesCount
  {
    get { return GetCentralDirectoryEntriesCount(); }
  }
  
  public 
  Int64 CentralDirectorySize
  {
    get { return GetCentralDirectorySize(); }
  }
  
  public 
  Int64 CentralDirectoryPosition
  {
    get { return GetCentralDirectoryPosition(); }
  }
  
  public 
  TElZipArchiveExtraData ArchiveExtraData
  {
    get { return FArchiveExtraData; }
  }
  
  public event TSBZipLocalFileHeaderLoadedEvent OnLocalFileHeaderLoaded
  {
    add { FOnLocalFileHeaderLoaded = (TSBZipLocalFileHeaderLoadedEvent)Delegate.Combine(FOnLocalFileHeaderLoaded, value); }
    remove { FOnLocalFileHeaderLoaded = (TSBZipLocalFileHeaderLoadedEvent)Delegate.Remove(FOnLocalFileHeaderLoaded, value); }
  }
  
  public event TSBZipDataDescriptorLoadedEvent OnDataDescriptorLoaded
  {
    add { FOnDataDescriptorLoaded = (TSBZipDataDescriptorLoadedEvent)Delegate.Combine(FOnDataDescriptorLoaded, value); }
    remove { FOnDataDescriptorLoaded = (TSBZipDataDescriptorLoadedEvent)Delegate.Remove(FOnDataDescriptorLoaded, value); }
  }
  
  public event TSBZipCentralFileHeaderLoadedEvent OnCentralFileHeaderLoaded
  {
    add { FOnCentralFileHeaderLoaded = (TSBZipCentralFileHeaderLoadedEvent)Delegate.Combine(FOnCentralFileHeaderLoaded, value); }
    remove { FOnCentralFileHeaderLoaded = (TSBZipCentralFileHeaderLoadedEvent)Delegate.Remove(FOnCentralFileHeaderLoaded, value); }
  }
  
  /// <summary>
  /// With no handler, file data is skipped by seeking past its compressed size.
  /// </summary>
  public event TSBZipFileDataEvent OnFileData
  {
    add { FOnFileData = (TSBZipFileDataEvent)Delegate.Combine(FOnFileData, value); }
    remove { FOnFileData = (TSBZipFileDataEvent)Delegate.Remove(FOnFileData, value); }
  }
  
  public event SBTypes.TNotifyEvent OnFileHeadersLoaded
  {
    add { FOnFileHeadersLoaded = (SBTypes.TNotifyEvent)Delegate.Combine(FOnFileHeadersLoaded, value); }
    remove { FOnFileHeadersLoaded = (SBTypes.TNotifyEvent)Delegate.Remove(FOnFileHeadersLoaded, value); }
  }
  
  public event SBTypes.TNotifyEvent OnCentralDirectoryFound
  {
    add { FOnCentralDirectoryFound = (SBTypes.TNotifyEvent)Delegate.Combine(FOnCentralDirectoryFound, value); }
    remove { FOnCentralDirectoryFound = (SBTypes.TNotifyEvent)Delegate.Remove(FOnCentralDirectoryFound, value); }
  }
  
  /// <summary>
  /// Required for compressed or encrypted central directories: it receives raw bytes and returns
  /// decoded bytes, and a call with empty input asks it to flush.
  /// </summary>
  public event TSBZipCentralDirectoryProcessEvent OnProcessCentralDirectory
  {
    add { FOnProcessCentralDirectory = (TSBZipCentralDirectoryProcessEvent)Delegate.Combine(FOnProcessCentralDirectory, value); }
    remove { FOnProcessCentralDirectory = (TSBZipCentralDirectoryProcessEvent)Delegate.Remove(FOnProcessCentralDirectory, value); }
  }
  
  public event SBTypes.TNotifyEvent OnCentralDirectoryProcessed
  {
    add { FOnCentralDirectoryProcessed = (SBTypes.TNotifyEvent)Delegate.Combine(FOnCentralDirectoryProcessed, value); }
    remove { FOnCentralDirectoryProcessed = (SBTypes.TNotifyEvent)Delegate.Remove(FOnCentralDirectoryProcessed, value); }
  }
  
  /// <summary>
  /// Handlers may set TryContinue to false to make the reported error throw instead of recovering.
  /// </summary>
  public event TSBZipArchiveErrorEvent OnArchiveError
  {
    add { FOnArchiveError = (TSBZipArchiveErrorEvent)Delegate.Combine(FOnArchiveError, value); }
    remove { FOnArchiveError = (TSBZipArchiveErrorEvent)Delegate.Remove(FOnArchiveError, value); }
  }
}

}
