using System;

namespace SBLzma
{
	public class __Global
	{
		public const int LZMA_PROPS_BUFFER_SIZE = 12;
		internal const string SCompressionFailed = "Compression failed, error returned {0}";
		internal const string SDecompressionFailed = "Decompression failed, error returned {0}";
		/// <summary>
		/// The zip-style header is 4 bytes, and the encoder properties come right after it inside
		/// the 12-byte props buffer.
		/// </summary>
		internal const int ZIP_HEADER_SIZE = 4;
		// header for zip: LZMA version two bytes, properties size two bytes
		internal const int LZMA_HEADER_SIZE_OFFSET = 2;
		/// <summary>
		/// Decompression output is produced in chunks of at most OUT_BUF_SIZE bytes, one OutputFunc
		/// call per chunk.
		/// </summary>
		internal const int IN_BUF_SIZE = 1 << 16;
		internal const int OUT_BUF_SIZE = 1 << 18;


		/// <span class='event'>See Also  Examples</span>
		/// <span class='label label-default'>procedure InitializeCompression(var Context: TLzmaContext; CompressionLevel: Integer; FileSize: Integer64; OutputFunc: TSBLzmaOutputFunc; InputFunc: TSBLzmaInputFunc; DoProgressFunc: TSBLzmaProgressFunc);</span><br><p>Performs initialization for asynchronous <b>LZMA</b> compression.</p>
		public static void InitializeCompression(ref TLzmaContext Context, int CompressionLevel, ulong FileSize, TSBLzmaOutputFunc OutputFunc, TSBLzmaInputFunc InputFunc, TSBLzmaProgressFunc DoProgressFunc)
		{
			if (Context.alloc == null)
			{
				// For encoding.
				Context.alloc = SBLzmaCommon.__Global.g_Alloc;
			}
			// Levels outside 1 to 9 fall back to level 5 instead of failing.
			if ((CompressionLevel < 1) || (CompressionLevel > 9))
			{
				CompressionLevel = 5;
			}
			Context.level = CompressionLevel;
			Context.inStream = new SBLzma.TElFileSeqInStream();
			Context.outStream = new SBLzma.TElFileOutStream();
			Context.progress = new SBLzma.TElFileCompressProgress();
			SBLzma.__Global.FileSeqInStream_CreateVTable(Context.inStream, InputFunc);
			SBLzma.__Global.FileOutStream_CreateVTable(Context.outStream, OutputFunc);
			SBLzma.__Global.FileProgress_CreateVTable(Context.progress, DoProgressFunc);
			// The total size is kept with the progress object so that every progress callback
			// receives it alongside the bytes read so far.
			Context.progress.unpackedSize = FileSize;
			// The EncodeInit result is not checked here, so a failed setup only shows up when
			// Compress uses Context.enc.
			SBLzma.__Global.EncodeInit(ref Context);
		}

		/// <span class='event'>See Also  Examples</span>
		/// <span class='label label-default'>procedure Compress(Context: TLzmaContext);</span><br><p>Adds data for asynchronous <b>LZMA</b> compression.</p><p>The method first writes LZMA header.</p>
		public static void Compress(ref TLzmaContext Context)
		{
			uint Result;
			// The header must reach the output before any encoded data. A short write fails the
			// whole call with SZ_ERROR_WRITE.
			if (Context.outStream.Write(Context.outStream, Context.header,  Context.headerSize) != Context.headerSize)
			{
				Result = SBLzmaTypes.__Global.SZ_ERROR_WRITE;

			}
			else
			{
				Result = (uint)SBLzmaEnc.__Global.LzmaEnc_Encode(Context.enc, Context.outStream, Context.inStream, Context.progress, Context.alloc, Context.alloc);
			}
			if (Result != SBLzmaTypes.__Global.SZ_OK)
			{
				throw new Exception(String.Format(SCompressionFailed, Result.ToString()));
			}
		}

		/// <span class='event'>See Also  Examples</span>
		/// <span class='label label-default'>procedure FinalizeCompression(var Context: TLzmaContext);</span><br><p>Finalizes asynchronous <b>LZMA</b> compression.</p><p>Applications should call this method after all input data has been written to the Context.</p>
		public static void FinalizeCompression(ref TLzmaContext Context)
		{
			// necessary to complete writing the data
			SBThreading.__Global.Sleep(100);
			SBLzmaEnc.__Global.LzmaEnc_Destroy(Context.enc, Context.alloc, Context.alloc);
		}

		/// <span class='event'>See Also  Examples</span>
		/// <span class='label label-default'>procedure InitializeDecompression(var Context: TLzmaContext; FileSize: Integer64);</span><br><p>Performs initialization for asynchronous <b>LZMA</b> decompression.</p>
		public static void InitializeDecompression(ref TLzmaContext Context, ulong FileSize)
		{
			if (Context.alloc == null)
			{
				// For decoding.
				Context.alloc = SBLzmaCommon.__Global.g_Alloc;
			}
			Context.unpackedSize = FileSize;
		}

		/// <span class='event'>See Also  Examples</span>
		/// <span class='label label-default'>procedure Decompress(Context: TLzmaContext; InBuffer: array of Byte; InSize: Cardinal; OutputFunc: TSBLzmaOutputFunc);</span><br><p>Adds data for asynchronous <b>LZMA</b> decompression.</p><p>Applications should call this method to feed input data to the decompressor. The first bytes of input data that are passed to this method should be the zip LZMA header. Data stored in InBuffer parameter should be compressed with <b>LZMA</b>. Note that the method does not guarantee that all input data that was passed to it is actually decompressed. In your application, call this method repeatedly, passing appropriate values of InBuffer and InSize.</p>
		public static void Decompress(ref TLzmaContext Context, byte[] InBuffer, uint InSize, TSBLzmaOutputFunc OutputFunc)
		{
			int Result = SBLzma.__Global.Decode2(ref Context, InBuffer, InSize, OutputFunc);
			if (Result != SBLzmaTypes.__Global.SZ_OK)
			{
				throw new Exception(String.Format(SDecompressionFailed, Result.ToString()));
			}
		}

		/// <span class='event'>See Also  Examples</span>
		/// <span class='label label-default'>procedure FinalizeDecompression(var Context: TLzmaContext);</span><br><p>Finalizes asynchronous <b>LZMA</b> decompression.</p><p>Applications should call this method after all input data has been written to the Context.</p>
		public static void FinalizeDecompression(ref TLzmaContext Context)
		{
			// This releases decoder state and the output buffer, and clears the flag so the next
			// Decompress on this context parses a fresh header.
			SBLzmaDec.__Global.LzmaDec_Free(Context.state, Context.alloc);
			SBUtils.__Global.ReleaseArray(ref Context.OutBuffer);
			Context.decodeInitialized = false;
		}



		// ------------------------------------------------------------------------------------------------------




		internal static int DecodeInit(ref TLzmaContext Context, byte[] InBuffer)
		{
			byte[] Distance = null;
			int Result = 0;

			SBUtils.Unit.SetLength(ref Context.header, LZMA_PROPS_BUFFER_SIZE);

			Context.state = new SBLzmaDec.TElLzmaDec();
			SBLzmaDec.__Global.LzmaDec_Construct(Context.state);
			SBUtils.Unit.SetLength(ref Distance, LZMA_PROPS_BUFFER_SIZE);
			SBUtils.__Global.SBMove(InBuffer, 0, Context.header, 0, LZMA_PROPS_BUFFER_SIZE);
			// The decoder properties follow the 4-byte zip header, so 8 bytes are copied from
			// offset 4. Only LZMA_PROPS_SIZE of them are passed to LzmaDec_Allocate.
			SBUtils.__Global.SBMove(InBuffer, ZIP_HEADER_SIZE, Distance, 0, LZMA_PROPS_BUFFER_SIZE - ZIP_HEADER_SIZE);
			Result = SBLzmaDec.__Global.LzmaDec_Allocate(Context.state, Distance, SBLzmaTypes.__Global.LZMA_PROPS_SIZE, Context.alloc);
			SBUtils.__Global.ReleaseArray(ref Distance);
			if (Result != SBLzmaTypes.__Global.SZ_OK)
			{
				return Result;
			}
			return Result;
		}

		internal static int Decode2(ref TLzmaContext Context, byte[] InBuffer, uint InSize, TSBLzmaOutputFunc OutputFunc)
		{
			uint inPos = 0, outPos = 0, inProcessed, outProcessed;
			SBLzmaDec.TSBLzmaFinishMode finishMode;
			SBLzmaDec.TSBLzmaStatus status = new SBLzmaDec.TSBLzmaStatus();
			int Result = default(int);
			// InSize may not exceed the array, because the decoder reads InBuffer up to InSize.
			if ((InBuffer == null) || (InSize > (uint)InBuffer.Length))
			{
				return (int)SBLzmaTypes.__Global.SZ_ERROR_DATA;
			}
			if (!Context.decodeInitialized)
			{
				// The first call must carry the whole 12-byte props buffer, because DecodeInit
				// copies that many bytes from InBuffer without further length checks.
				if (InSize < LZMA_PROPS_BUFFER_SIZE)
				{
					return (int)SBLzmaTypes.__Global.SZ_ERROR_DATA;
				}
				Result = SBLzma.__Global.DecodeInit(ref Context, InBuffer);
				if (Result != SBLzmaTypes.__Global.SZ_OK)
				{
					return Result;
				}
				// ulong.MaxValue given to InitializeDecompression means the size is unknown, so
				// the end of data is found by the end marker instead of a byte count.
				if (Context.unpackedSize != ulong.MaxValue)
				{
					Context.thereIsSize = true;
					
				}
				else
				{
					Context.thereIsSize = false;
				}
				SBLzmaDec.__Global.LzmaDec_Init(Context.state);
				// Data starts after the 4-byte zip header plus the properties length read from
				// header byte 2. Only that low byte is used, so a properties size of 5 gives inPos
				// = 9 and decoding starts at InBuffer[9].
				inPos = (uint)(ZIP_HEADER_SIZE + Context.header[LZMA_HEADER_SIZE_OFFSET]);
				if (inPos > InSize)
				{
					return (int)SBLzmaTypes.__Global.SZ_ERROR_DATA;
				}
				SBUtils.__Global.SetLength(ref Context.OutBuffer, OUT_BUF_SIZE);
				Context.decodeInitialized = true;
			}
			while (true)
			{
				if (inPos == InSize)
				{
					return Result;
				}
				inProcessed = InSize - inPos;
				outProcessed = OUT_BUF_SIZE - outPos;
				finishMode = SBLzmaDec.TSBLzmaFinishMode.LZMA_FINISH_ANY;
				// When the unpacked size is known and less than a full buffer remains, the request
				// is capped to the remainder and the decoder must end exactly there. Example: 1000
				// bytes left gives outProcessed = 1000 with LZMA_FINISH_END.
				if ((Context.thereIsSize) && (outProcessed > Context.unpackedSize))
				{
					outProcessed = (uint)Context.unpackedSize;
					finishMode = SBLzmaDec.TSBLzmaFinishMode.LZMA_FINISH_END;
				}
				Result = SBLzmaDec.__Global.LzmaDec_DecodeToBuf(Context.state, Context.OutBuffer, outPos, ref outProcessed, InBuffer, inPos, ref inProcessed, finishMode, ref status);
				inPos = inPos + inProcessed;
				outPos = outPos + outProcessed;
				Context.unpackedSize = Context.unpackedSize - outProcessed;
				// outPos is reset every pass because each chunk is handed to OutputFunc from
				// offset 0, so OutBuffer is reused from the start on the next call to the decoder.
				outPos = 0;
				if (Result != SBLzmaTypes.__Global.SZ_OK)
				{
					break;
				}
				// No progress on either side means the stream stopped. That is only valid when no
				// size was given and the decoder saw the end marker; otherwise it is reported as a
				// data error.
				if ((inProcessed == 0) && (outProcessed == 0))
				{
					if ((Context.thereIsSize) || (status != SBLzmaDec.TSBLzmaStatus.LZMA_STATUS_FINISHED_WITH_MARK))
					{
						Result = (int)SBLzmaTypes.__Global.SZ_ERROR_DATA;
					}
					break;
				}
				OutputFunc((byte[])Context.OutBuffer,  0,  (int)outProcessed);
				if ((Context.thereIsSize) && (Context.unpackedSize == 0))
				{
					// Out of loop when all data have been decoded
					break;
				}
			}
			return Result;
		}

		internal static int FileSeqInStream_Read(System.Object pp, byte[] buf, uint bufPos, ref uint size)
		{
			int Result;
			SBLzma.TElFileSeqInStream p = pp as SBLzma.TElFileSeqInStream;
			// A negative return from the input callback is treated as a read error. Any other
			// value is the byte count, and 0 means end of input to the encoder.
			Result = p.FileRead(buf, (int)bufPos, (int)size);
			size = 0;
			if (Result >= 0)
			{
				size = (uint)Result;
				Result = SBLzmaTypes.__Global.SZ_OK;

			}
			else
			{
				Result = SBLzmaTypes.__Global.SZ_ERROR_READ;
			}

			return Result;
		}

		internal static void FileSeqInStream_CreateVTable(SBLzma.TElFileSeqInStream p, TSBLzmaInputFunc InputFunc)
		{
			p.Read = SBLzma.__Global.FileSeqInStream_Read;
			p.FileRead = new SBLzma.TSBLzmaInputFunc(InputFunc);
		}

		internal static uint FileOutStream_Write(System.Object pp, byte[] data, uint size)
		{
			uint Result;
			SBLzma.TElFileOutStream p = pp as SBLzma.TElFileOutStream;
			// The callback's return is not inspected, so the full size is always reported as
			// written.
			p.FileWrite(data, 0, (int)size);
			Result = size;
			return Result;
		}

		internal static void FileOutStream_CreateVTable(SBLzma.TElFileOutStream p, TSBLzmaOutputFunc OutputFunc)
		{
			p.Write = SBLzma.__Global.FileOutStream_Write;
			p.FileWrite = new SBLzma.TSBLzmaOutputFunc(OutputFunc);
		}

		internal static int CompressionProgress(System.Object pp, ulong inSize, ulong outSize)
		{
			int Result;
			bool stop = false;
			SBLzma.TElFileCompressProgress p = pp as SBLzma.TElFileCompressProgress;
			p.progress(inSize, p.unpackedSize, ref stop);
			// Setting stop in the progress callback makes the encoder abort with SZ_ERROR_CANCEL,
			// which Compress raises as an exception.
			if (stop)
			{
				Result = SBLzmaTypes.__Global.SZ_ERROR_CANCEL;

			}
			else
			{
				Result = SBLzmaTypes.__Global.SZ_OK;
			}

			return Result;
		}

		internal static void FileProgress_CreateVTable(SBLzma.TElFileCompressProgress p, TSBLzmaProgressFunc DoProgressFunc)
		{
			p.Progress = SBLzma.__Global.CompressionProgress;
			p.progress = new SBLzma.TSBLzmaProgressFunc(DoProgressFunc);
		}

		internal static int EncodeInit(ref TLzmaContext Context)
		{
			byte[] props = null;
			int Result = default(int);
			// For encoding.
			Context.enc = SBLzmaEnc.__Global.LzmaEnc_Create(Context.alloc);
			if (Context.enc == null)
			{
				Result = SBLzmaTypes.__Global.SZ_ERROR_MEM;
				return Result;
			}

			SBUtils.Unit.SetLength(ref Context.header,LZMA_PROPS_BUFFER_SIZE);
			Context.props = new SBLzmaEnc.TElLzmaEncProps();
			SBLzmaEnc.__Global.LzmaEncProps_Init(Context.props);
			Context.props.level = Context.level;
			Result = SBLzmaEnc.__Global.LzmaEnc_SetProps(Context.enc, Context.props);
			Context.headerSize = LZMA_PROPS_BUFFER_SIZE;
			SBUtils.Unit.SetLength(ref props, LZMA_PROPS_BUFFER_SIZE);
			// headerSize goes in as the buffer capacity and comes back as the number of property
			// bytes written, which is then copied after the 4-byte zip header.
			Result = SBLzmaEnc.__Global.LzmaEnc_WriteProperties(Context.enc, props, ref Context.headerSize);
			SBUtils.Unit.SBMove(props, 0, Context.header, ZIP_HEADER_SIZE, (int)Context.headerSize);
			SBUtils.Unit.ReleaseArray(ref props);
			if (Result != SBLzmaTypes.__Global.SZ_OK)
			{
				return Result;
			}
			// Bytes 0 and 1 hold the LZMA version, and bytes 2 and 3 hold the properties size in
			// little-endian order. This is the layout Decode2 reads back.
			Context.header[0] = 15;
			Context.header[1] = 10;
			Context.header[LZMA_HEADER_SIZE_OFFSET] = (byte)(Context.headerSize);
			Context.header[3] = (byte)(Context.headerSize >> 8);
			// headerSize covers the zip header plus properties, which is the byte count Compress
			// writes before the encoded data.
			Context.headerSize = Context.headerSize + ZIP_HEADER_SIZE;
			return Result;
		}
	}

	public class TElFileSeqInStream : SBLzmaCommon.ISeqInStream
	{
		internal TSBLzmaInputFunc FileRead;
	}


}
namespace SBLzmaCommon
{
	public class ISeqInStream
	{
		public TRead Read;
	}


}
namespace SBLzmaCommon
{
	public class ISeqOutStream
	{
		public TWrite Write;
	}


}
namespace SBLzma
{
	public class TElFileOutStream : SBLzmaCommon.ISeqOutStream
	{
		internal TSBLzmaOutputFunc FileWrite;
	}


}
namespace SBLzmaCommon
{
	public class ICompressProgress
	{
		public TProgress Progress;
	}


}
namespace SBLzma
{
	public class TElFileCompressProgress : SBLzmaCommon.ICompressProgress
	{
		internal TSBLzmaProgressFunc progress;
		internal ulong unpackedSize;
	}

	public class Unit : __Global
	{
	}

}
namespace SBLzmaCommon
{
	public class ISeekInStream
	{
		public TRead Read;
		public TSeek Seek;
	}


}
namespace SBLzma
{
	public class TElFileInStream : SBLzmaCommon.ISeekInStream
	{
		internal TSBLzmaInputFunc FileRead;
	}


}
