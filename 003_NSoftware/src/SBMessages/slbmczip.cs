using System;

using System.IO;

using SBMessages;
using SBPKCS7;
using SBConstants;

using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBZlib;
using SBTypes;
using static SBUtils.__Global;

namespace SBMessages
{
	// Zlib-decompressing wrapper for streams.
	internal class TElZlibDecompressingStream : System.IO.Stream, IDisposable
	{
		
		private System.IO.Stream FSourceStream;
		private TElPKCS7CompressedData FSourceData;
		private int FCurrentContentPart;
		private long FCurrentContentPartRead;
		// Zlib decompression context.
		private SBZlib.TZlibContext FZLibCtx;
		// Bytes already read from the source stream.
		private long FRead;
		// Bytes already decompressed and output to the target or read from this stream.
		private long FWritten;
		// Spool buffer used for decompressed output, required for Read operation.
		private byte[] FSpool;
		// Expected source stream data.
		private long FTotalIn;
		// Expected decompressed size.
		private long FTotalOut;
		// Flag showing whether decompression is complete and no more data can be accepted.
		private bool FFinalized;
		protected internal TSBProgressEvent FOnProgress;
		
		private int ReadFromSpool(byte[] Buffer, int StartIndex, int Size)
		{
			// Spools up to Size bytes from Spool into Buffer. Returns bytes written.
			// Shrinks the spool by the amount of bytes taken.
			int result;
			result = (int) Min(Size, GetLength(FSpool));
			SBMove(FSpool, 0, Buffer, StartIndex, result);
			// Shifts the rest to the front and then shrinks the array, so the spool length always
			// equals the number of pending bytes.
			SBMove(FSpool, result, FSpool, 0, GetLength(FSpool) - result);
			SBUtils.__Global.SetLength(ref FSpool, GetLength(FSpool) - result);
			return result;
		}
		
		private void  WriteToSpool(byte[] Buffer, int StartIndex, int Size)
		{
			// Spools Size bytes from Buffer into the Spool.
			// Increases the spool by the required amount of bytes.
			int oldLength;
			oldLength = GetLength(FSpool);
			SBUtils.__Global.SetLength(ref FSpool, oldLength + Size);
			SBMove(Buffer, StartIndex, FSpool, oldLength, Size);
		}
		
		private bool  ZLibOutput(byte[] Buffer, int Size, object Param)
		{
			bool result;
			TElZlibDecompressingStream self = this;
			
			// Every chunk zlib produces is appended to the spool; returning true tells the
			// decompressor to continue.
			self.WriteToSpool(Buffer, 0, Size);
			result = true;
			return result;
		}
		
		// Accepts optional source stream.
		// If no stream is supplied at construction time, READ method will not work.
		public TElZlibDecompressingStream(System.IO.Stream SourceStream, int Count = 0)
		{
			FSourceData = null;
			FSourceStream = SourceStream;
			FRead = 0;
			FWritten = 0;
			SBUtils.__Global.SetLength(ref FSpool, 0);
			if (Count == 0)
				FTotalIn = SourceStream.Length - SourceStream.Position;
			else
				FTotalIn = Min(Count, SourceStream.Length - SourceStream.Position);
			// Total expected decompressed data is not known here.
			// We'll add 1 byte to the size of available data to
			// prevent overflow errors.
			FTotalOut = 1;
			FFinalized = false;
			FOnProgress = null;
			// Read uses FSourceStream when one is given, and otherwise reads the content parts of
			// FSourceData.
			SBZlib.__Global.InitializeDecompressionEx(ref FZLibCtx, true);
		}
		
		public TElZlibDecompressingStream(TElPKCS7CompressedData Source)
		{
			FSourceData = Source;
			FCurrentContentPart = 0;
			FSourceStream = null;
			FRead = 0;
			FCurrentContentPartRead = 0;
			FWritten = 0;
			SBUtils.__Global.SetLength(ref FSpool, 0);
            FTotalIn = 0;

            // The total input is the sum of all compressed content part sizes.
            for (int i = 0; i < Source.CompressedContentPartCount; i++)
                FTotalIn += Source[i].Size;

			// Total expected decompressed data is not known here.
			// We'll add 1 byte to the size of available data to
			// prevent overflow errors.
			FTotalOut = 1;
			FFinalized = false;
			FOnProgress = null;
			SBZlib.__Global.InitializeDecompressionEx(ref FZLibCtx, true);
		}
		
		public virtual void  Destroy()
		{
			// The context is finalized here only when Read has not finalized it already, so it is
			// never finalized twice.
			if (!FFinalized)
			{
				SBZlib.__Global.FinalizeDecompressionEx(ref FZLibCtx);
			}
			ReleaseArray(ref FSpool);
		}
		
		// Frees the resources used by this class instance.
		public void  Dispose()
		{
			Destroy();
			base.Dispose();
		}
		
		/// <summary> Gets a value indicating whether the current stream supports reading.</summary>
		public override bool CanRead
		{
			get
			{
				bool result;
				result = true;
				return result;
			}
			
		}
		/// <summary> Gets a value indicating whether the current stream supports seeking.</summary>
		public override bool CanSeek
		{
			get
			{
				bool result;
				result = true;
				return result;
			}
			
		}
		/// <summary> Gets a value indicating whether the current stream supports writing.</summary>
		public override bool CanWrite
		{
			get
			{
				bool result;
				result = false;
				return result;
			}
			
		}
		/// <summary> Gets a value indicating the length of the stream in bytes.</summary>
		public override long Length
		{
			get
			{
				long result;
				// Length property contains the estimated uncompressed size, which
				// is inexact by the nature of Zlib.
				// This value can only be exact when reading from the end of stream.
				result = FTotalOut;
				return result;
			}
			
		}
		/// <summary> Gets or sets a value indicating the stream position in bytes. Setting this property not implemented.</summary>
		public override long Position
		{
			get
			{
				long result;
				result = FWritten;
				return result;
			}
			set
			{
			}
			
		}
		/// <summary> Not implemented.</summary>
		public override void  Flush()
		{
		}
		/// <summary>Returns the stream length for offset 0 with End origin and the current position for offset 0 with Current origin. Any other values return 0.</summary>
		public override long Seek(long Offset, System.IO.SeekOrigin Origin)
		{
			long result;
			if (((System.IO.SeekOrigin) Origin) == System.IO.SeekOrigin.End && Offset == 0)
				result = FTotalOut;
			else if (((System.IO.SeekOrigin) Origin) == System.IO.SeekOrigin.Current && Offset == 0)
				result = FWritten;
			else
				result = 0;
			return result;
		}
		/// <summary> Does nothing.</summary>
		public override void  SetLength(long Value)
		{
			
		}
		
		/// <summary> Reads compressed data from the source stream, decompresses it, and outputs the resulting stream to the Buffer. Count bytes at Offset position is expected to be written.</summary>
		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			int result = 0;
			byte[] Temp = null;
			int WriteCount;
			int WritePos;
			int Read;
			int SpoolLength;
			bool stop;
			SBUtils.__Global.SetLength(ref Temp, 32768);
		
			result = 0;
			WriteCount = Count;
			WritePos = Offset;
			Read = ReadFromSpool(Buffer, WritePos, WriteCount);
			WritePos += Read;
			WriteCount -= Read;
			FWritten += Read;
			result += Read;
			try
			{
				while (WriteCount > 0)
				{
					if (!FFinalized)
					{
						if (FSourceStream != null)
							Read = FSourceStream.Read(Temp, 0, (int) Min(GetLength(Temp), FTotalIn - FRead));
						else
						{
							// Once the current part is used up, reading moves on to the next part
							// at offset 0.
							if (FCurrentContentPartRead >= FSourceData[FCurrentContentPart].Size)
							{
								FCurrentContentPart++;
								FCurrentContentPartRead = 0;
							}
							
							if (FCurrentContentPart < FSourceData.CompressedContentPartCount)
							{
								Read = FSourceData[FCurrentContentPart].Read(
									Temp, 
									0, 
									(int) Min(GetLength(Temp), FTotalIn - FRead), 
									FCurrentContentPartRead);
								FCurrentContentPartRead += Read;
							}
							else
								Read = 0;
						}
						FRead += Read;
						stop = false;
						if (Read > 0)
						{
							// zlib decode
							SBZlib.__Global.DecompressEx(ref FZLibCtx, Temp, (uint)Read, ZLibOutput, this);
						}
						else
						{
							// A zero-byte read is taken as the end of input, so the zlib context
							// is finalized and no more data is accepted.
							SBZlib.__Global.FinalizeDecompressionEx(ref FZLibCtx);

                            FFinalized = true;
						}

                        if (FOnProgress != null)
						{
							FOnProgress(this, FTotalIn, FRead, ref stop);
						}
						
						if (stop)
							throw new EElMessageError(
								8213, 
								"Cancelled by user");
					}

                    SpoolLength = GetLength(FSpool);
					Read = (int) Min(SpoolLength, WriteCount);
					// Read holds the number of bytes actually taken from the spool, so the
					// counters use that value.
					ReadFromSpool(Buffer, WritePos, WriteCount);
					WritePos += Read;
					FWritten += Read;
					result += Read;
					WriteCount -= Read;
					
					// Only FSpool.Length + 1, not + 2, as the GetLength might grow with next decode.
					if (!FFinalized)
						FTotalOut = FWritten + GetLength(FSpool) + 1;
					else
						FTotalOut = FWritten;
					// Ends once decompression is finalized and the spool is empty, even if fewer
					// than Count bytes were returned.
					if (FFinalized && GetLength(FSpool) == 0)
						break;
				}
			}
			finally
			{
				ReleaseArray(ref Temp);
			}
			return result;
		}
		
		// Not supported by this class.
		public override void  Write(byte[] Buffer, int Offset, int Count)
		{
		}

        public event TSBProgressEvent OnProgress
        {
            add
            {
                FOnProgress = (TSBProgressEvent)Delegate.Combine(FOnProgress, value);
            }
            remove
            {
                FOnProgress = (TSBProgressEvent)Delegate.Remove(FOnProgress, value);
            }
        }
    }
	
	// Zlib-compressing wrapper for streams.
	internal class TElZlibCompressingStream : System.IO.Stream, IDisposable
	{
		
		// Uncompressed stream source.
		private System.IO.Stream FSourceStream;
		private TElASN1DataSource FDataSource;
		// Zlib compression context.
		private TZlibContext FZLibCtx;
		// Bytes already read from the source stream.
		private long FRead;
		// Bytes already compressed and output to the target or read from this stream.
		private long FWritten;
		// Spool buffer used for compressed output, required for Read operation.
		private byte[] FSpool;
		// Expected source stream data.
		private long FTotalIn;
		// Expected compressed size.
		private long FTotalOut;
		// Flag showing whether compression is complete and no more data can be accepted.
		private bool FFinalized;
		protected internal TSBProgressEvent FOnProgress;
		
		// Spools up to Size bytes from Spool into Buffer. Returns bytes written.
		// Shrinks the spool by the amount of bytes taken.
		private int ReadFromSpool(byte[] Buffer, int StartIndex, int Size)
		{
			int result;
			result = (int) Min(Size, GetLength(FSpool));
			SBMove(FSpool, 0, Buffer, StartIndex, result);
			SBMove(FSpool, result, FSpool, 0, GetLength(FSpool) - result);
			SBUtils.__Global.SetLength(ref FSpool, GetLength(FSpool) - result);
			return result;
		}
		
		// Spools Size bytes from Buffer into the Spool.
		// Increases the spool by the required amount of bytes.
		private void  WriteToSpool(byte[] Buffer, int StartIndex, int Size)
		{
			int oldLength;
			oldLength = GetLength(FSpool);
			SBUtils.__Global.SetLength(ref FSpool, oldLength + Size);
			SBMove(Buffer, StartIndex, FSpool, oldLength, Size);
		}


		// Compresses all the remaining data, appends it to the spool, and sets the Finalized flag.
		private void FinalizeCompression()
		{
			byte[] Temp = null;
			uint TempSize;
			TElZlibCompressingStream self = this;
			
			// Guarded, so both Read and Destroy can call this and only the first call flushes
			// zlib.
			if (!FFinalized)
			{
				SBUtils.__Global.SetLength(ref Temp, 65536);
				TempSize = (uint)GetLength(Temp);
				try
				{
					SBZlib.__Global.FinalizeCompressionEx(ref FZLibCtx, ref Temp, ref TempSize);
					// The final zlib output is spooled, so Read can still return it after the
					// input is used up.
					self.WriteToSpool(Temp, 0, (int)TempSize);
					FFinalized = true;
				}
				finally
				{
					ReleaseArray(ref Temp);
				}
			}
		}
		
		// Accepts optional source stream.
		// If no stream is supplied at construction time, READ method will not work.
		public TElZlibCompressingStream(System.IO.Stream SourceStream, int CompressionLevel = 6, int Count = 0)
		{
			FDataSource = null;
			FSourceStream = SourceStream;
			FRead = 0;
			FWritten = 0;
			SBUtils.__Global.SetLength(ref FSpool, 0);
			if (Count == 0)
				FTotalIn = SourceStream.Length - SourceStream.Position;
			else
				FTotalIn = Min(Count, SourceStream.Length - SourceStream.Position);
			// Total expected compressed data is not known here.
			// We'll add 1 byte to the size of available data to
			// prevent overflow errors.
			FTotalOut = 1;
			FFinalized = false;
			FOnProgress = null;
			// The window bits are passed as given here.
			SBZlib.__Global.InitializeCompressionEx(ref FZLibCtx, 
				CompressionLevel, -13);
		}
		
		public TElZlibCompressingStream(
			TElASN1DataSource Source, 
			int CompressionLevel = 6)
		{
			FDataSource = Source;
			FSourceStream = null;
			FRead = 0;
			FWritten = 0;
			SBUtils.__Global.SetLength(ref FSpool, 0);
			FTotalIn = Source.Size;
			// Total expected compressed data is not known here.
			// We'll add 1 byte to the size of available data to
			// prevent overflow errors.
			FTotalOut = 1;
			FFinalized = false;
			FOnProgress = null;
			SBZlib.__Global.InitializeCompressionEx(ref FZLibCtx, 
				CompressionLevel, -13);
		}

		/// <summary> Closes the stream and releases all the system resources associated with it.</summary>
		public virtual void  Destroy()
		{
			TElZlibCompressingStream self = this;
			// Destroy finalizes the compressor, so resources are freed even when the stream was
			// not read to the end.
			self.FinalizeCompression();
			ReleaseArray(ref FSpool);
		}
		
		// Frees the resources used by this class instance.
		public void  Dispose()
		{
			Destroy();
			base.Dispose();
		}
		
		/// <summary> Gets a value indicating whether the current stream supports reading.</summary>
		public override bool CanRead
		{
			get
			{
				bool result;
				result = true;
				return result;
			}
			
		}
		/// <summary> Gets a value indicating whether the current stream supports seeking.</summary>
		public override bool CanSeek
		{
			get
			{
				bool result;
				result = true;
				return result;
			}
			
		}
		/// <summary> Gets a value indicating whether the current stream supports writing.</summary>
		public override bool CanWrite
		{
			get
			{
				bool result;
				result = false;
				return result;
			}
			
		}
		/// <summary> Gets a value indicating the length of the stream in bytes.</summary>
		public override long Length
		{
			get
			{
				long result;
				// Length property contains the estimated compressed size, which
				// is inexact by the nature of Zlib.
				// This value can only be exact when reading from the end of stream.
				result = FTotalOut;
				return result;
			}
			
		}
		/// <summary> Gets or sets a value indicating the stream position in bytes. Setting this property not implemented.</summary>
		public override long Position
		{
			get
			{
				long result;
				result = FWritten;
				return result;
			}
			set
			{
			}
			
		}
		/// <summary> Not implemented.</summary>
		public override void  Flush()
		{
		}
		/// <summary>Returns the stream length for offset 0 with End origin and the current position for offset 0 with Current origin. Any other values return 0.</summary>
		public override long Seek(long Offset, System.IO.SeekOrigin Origin)
		{
			long result;
			if (((System.IO.SeekOrigin) Origin) == System.IO.SeekOrigin.End && Offset == 0)
				result = FTotalOut;
			else if (((System.IO.SeekOrigin) Origin) == System.IO.SeekOrigin.Current && Offset == 0)
				result = FWritten;
			else
				result = 0;
			return result;
		}
		/// <summary> Does nothing.</summary>
		public override void  SetLength(long Value)
		{
			
		}
		
		/// <summary> Reads data from the source stream, compresses it, and outputs the resulting stream to the Buffer. Count bytes at Offset position is expected to be written.</summary>
		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			int result;
			byte[] Temp = null;
			byte[] Output = null;
			uint OutSize;
			int WriteCount;
			int WritePos;
			int Read;
			bool stop;
			SBUtils.__Global.SetLength(ref Temp, 32768);
			// 40000 bytes of output leaves room for a 32768-byte input chunk that compresses
			// poorly.
			SBUtils.__Global.SetLength(ref Output, 40000);
			result = 0;
			WriteCount = Count;
			WritePos = Offset;
			Read = ReadFromSpool(Buffer, WritePos, WriteCount);
			WritePos += Read;
			WriteCount -= Read;
			FWritten += Read;
			result += Read;
			try
			{
				while (WriteCount > 0)
				{
					if (!FFinalized)
					{
						if (FSourceStream != null)
							Read = FSourceStream.Read(Temp, 0, (int) Min(GetLength(Temp), FTotalIn - FRead));
						else
							Read = FDataSource.Read(Temp, 0, (int) Min(GetLength(Temp), FTotalIn - FRead), FRead);
						FRead += Read;
						stop = false;
						if (FOnProgress != null)
						{
							FOnProgress(this, FTotalIn, FRead, ref stop);
						}
						
						if (stop)
							throw new EElMessageError(
								8213, 
								"Cancelled by user");

                        if (Read > 0)
						{
							OutSize = (uint)GetLength(Output);
							SBZlib.__Global.CompressEx(ref FZLibCtx, Temp, (uint)Read, ref Output, ref OutSize, false);
							WriteToSpool(Output, 0, (int)OutSize);
						}
						else
						{
							// The end of input flushes the compressor's remaining output into the
							// spool.
							FinalizeCompression();
						}
					}
					OutSize = (uint)GetLength(FSpool);
					Read = (int) Min(OutSize, WriteCount);
					ReadFromSpool(Buffer, WritePos, Read);
					WritePos += Read;
					FWritten += Read;
					result += Read;
					WriteCount -= Read;
					// Only FSpool.Length + 1, not + 2, as the GetLength might grow with next decode.
					if (!FFinalized)
						FTotalOut = FWritten + GetLength(FSpool) + 1;
					else
						FTotalOut = FWritten;
					if (FFinalized && GetLength(FSpool) == 0)
						break;
				}
			}
			finally
			{
				ReleaseArrays(ref Output, ref Temp);
			}
			return result;
		}
		
		// Not supported by this class.
		public override void  Write(byte[] Buffer, int Offset, int Count)
		{
		}

        public event TSBProgressEvent OnProgress
        {
            add
            {
                FOnProgress = (TSBProgressEvent)Delegate.Combine(FOnProgress, value);
            }
            remove
            {
                FOnProgress = (TSBProgressEvent)Delegate.Remove(FOnProgress, value);
            }
        }
    }
}
