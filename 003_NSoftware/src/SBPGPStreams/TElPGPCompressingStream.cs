/*
 * Compresses data read from this stream's input with zlib or bzip2, as chosen by Algorithm, and
 * wraps the result in a TElPGPCompressed packet entity. Initialize creates the compressor context,
 * hooks the entity's callbacks to this object and starts the entity with Save. DataAvailable reads
 * up to 65536 bytes from the input, and ProcessBlock compresses them into FBuffer. It then calls
 * FCompressed.DataAvailable until FBuffer is empty; the entity takes bytes through OnEntityRead
 * and sends packet bytes out through OnEntityWrite. On the last input chunk the compressor is
 * finalized, and FLastChunk lets the entity see the end of the stream.
 */
using System;
using SBArrayUtils;
using SBBaseClasses;
using SBBaseConstants;
using SBCommon;
using SBConstants;
using SBHelperFunctions;
using SBImplementationTypes;
using SBInterfaces;
using SBPGPAlgorithms;
using SBPGPArmor;
using SBPGPCmd;
using SBPGPConstants;
using SBPGPExceptions;
using SBPGPInterfaces;
using SBPGPKeyFormat;
using SBPGPKeyRings;
using SBPGPPacketStreams;
using SBPGPProps;
using SBPGPReaders;
using SBPGPStreams;
using SBPGPTrust;
using SBPGPTypes;
using SBPGPUtils;
using SBPKCS12;
using SBUtils;
using SBProperties;
using SBCryptoProv;
using SBStrUtils;
using SBTypes;
using SBPGPEntities;
using SBBzip2;
using SBZlib;
namespace SBPGPStreams
{
	public class TElPGPCompressingStream : TElPGPStream
	{
		private int FCompressionLevel;
		private int FAlgorithm;
		protected internal TElPGPCompressed FCompressed;
		protected internal TZlibContext strm;
		protected internal TBzip2Context bz_strm;

		/// <summary>
		/// Output sink for the bzip2 compressor: each block it produces is appended to FBuffer, and
		/// it always reports success.
		/// </summary>
		private bool Bzip2Output(byte[] Buffer, int StartIndex, int Size, object Param)
		{
			bool Result = false;
			WriteToInternalBuffer(Buffer, StartIndex, Size);
			Result = true;
			return Result;
		}

		/// <summary>
		/// Values outside 1 to 9 are ignored without error, so the previous level (9 by default)
		/// stays in effect.
		/// </summary>
		private void SetCompressionLevel(Int32 Value)
		{
			if (Value >= 1 && Value <= 9)
			{
				FCompressionLevel = Value;
			}
		}

		protected internal override void Initialize()
		{
			// Value 2 is turned into 1, so both run through the zlib context, and the packet's
			// Algorithm byte below records 1.
			if (FAlgorithm == 2)
			{
				FAlgorithm = 1;
			}
			if (FAlgorithm == 1)
			{
				SBZlib.__Global.InitializeCompressionEx(ref strm, FCompressionLevel);
			}
			else
			{
				if (FAlgorithm == 3)
				{
					SBBzip2.__Global.InitializeCompression(ref bz_strm, FCompressionLevel, 0, 30);
				}
				else
				{
					// Any other Algorithm value fails here, before the entity is configured or
					// saved.
					throw new EElPGPCompressionStreamException("Unknown compression algorithm: {0}");
				}
			}
			FCompressed.OldPacket = FUseOldPackets;
			FCompressed.AsyncMode = true;
			// These callbacks make FCompressed take compressed bytes from FBuffer and pass packet
			// bytes to this stream's output, and OnEntityFinish marks the stream finished.
			FCompressed.FOnRead = new TSBPGPReadEvent(OnEntityRead);
			FCompressed.FOnWrite = new TSBPGPWriteEvent(OnEntityWrite);
			FCompressed.FOnFinish = new TNotifyEvent(OnEntityFinish);
			FCompressed.FOnTemporaryStream = new TSBPGPTemporaryStreamEvent(OnEntityTempStream);
			FCompressed.OldPacket = UseOldPackets;
			FCompressed.WriteFixedLength = UseOldPackets;
			FCompressed.Algorithm = (byte)(FAlgorithm);
			FCompressed.Save(null, null);
		}

		protected internal override void ProcessBlock(byte[] Buffer, int Index, int Size)
		{
			// The branch must match the context that Initialize created. Changing Algorithm
			// afterwards would select a context that was never initialized.
			if (FAlgorithm == 1)
			{
				ProcessBlockZIP(Buffer, Index, Size);
			}
			else
			{ if (FAlgorithm == 3)
				{
					ProcessBlockBZIP2(Buffer, Index, Size);
				}
				else
				{
					throw new SBPGPExceptions.EElPGPCompressionStreamException("Unknown compression algorithm: {0}");
				}
			}
		}

		protected internal void ProcessBlockZIP(byte[] Buffer, int Index, int Size)
		{
			uint NewSize = 0;
			byte[] CopiedChunk = null;
			try
			{
				if (Size > 0)
				{
					// Sizes the output buffer with headroom over the input: for a 65536-byte
					// block, NewSize is 65536 + 32768 + 512 = 98816. FTempBuffer only grows and
					// never shrinks.
					NewSize = (uint)(Size + 32768 + 512);
					if (FTempBufferSize < NewSize)
					{
						SBUtils.__Global.SetLength(ref FTempBuffer, (int)(NewSize));
						FTempBufferSize = NewSize;
					}
					try
					{
						CopiedChunk = SBStrUtils.__Global.SBCopy(Buffer, Index, Size);
						// NewSize is passed by reference, and after the call it is used as the
						// count of compressed bytes to forward.
						SBZlib.__Global.CompressEx(ref strm, CopiedChunk, (uint)(Size), ref FTempBuffer, ref NewSize, false);
					}
					catch (Exception E)
					{
						// If the default handler claims the exception, it is rethrown unchanged;
						// otherwise its message is rewrapped as a compression-stream exception.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						{
							throw;
						}
						throw new SBPGPExceptions.EElPGPCompressionStreamException(E.Message);
					}
					WriteToInternalBuffer(FTempBuffer, 0, (int)(NewSize));
					// Drains FBuffer completely, so no compressed data from this block is left
					// pending when the method returns.
					while ((FBuffer == null ? 0 : FBuffer.Length) > 0)
					{
						FCompressed.DataAvailable();
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref CopiedChunk);
			}
		}

		protected internal void ProcessBlockBZIP2(byte[] Buffer, int Index, int Size)
		{
			if (Size > 0)
			{
				try
				{
					SBBzip2.__Global.Compress(ref bz_strm, Buffer, Index, (uint)(Size), Bzip2Output, null);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					{
						throw;
					}
					throw new SBPGPExceptions.EElPGPCompressionStreamException(E.Message);
				}
				while ((FBuffer == null ? 0 : FBuffer.Length) > 0)
				{
					FCompressed.DataAvailable();
				}
			}
		}

		protected internal override void NFinalize()
		{
		}

		protected internal void OnEntityRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			// Hands over at most MaxSize bytes and shifts the rest to the front: with 100 buffered
			// and MaxSize 40, Written is 40, 60 bytes remain and Last is false.
			Written = (int)(SBUtils.__Global.Min((long)(FBuffer == null ? 0 : FBuffer.Length), (long)MaxSize));
			SBUtils.__Global.SBMove(FBuffer, 0, Buffer, 0, Written);
			SBUtils.__Global.SBMove(FBuffer, Written, FBuffer, 0, (FBuffer == null ? 0 : FBuffer.Length) - Written);
			SBUtils.__Global.SetLength(ref FBuffer, (FBuffer == null ? 0 : FBuffer.Length) - Written);
			if ((FBuffer == null ? 0 : FBuffer.Length) == 0)
			{
				// End of data is signalled only when FBuffer is empty and DataAvailable has set
				// FLastChunk after finalizing.
				Last = FLastChunk;
			}
			else
			{
				Last = false;
			}
		}

		protected internal void OnEntityWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			WriteToOutput(Buffer, Index, Size);
		}

		protected internal void OnEntityFinish(object Sender)
		{
			// State 255 means finished; DataAvailable checks it to avoid finalizing the compressor
			// a second time.
			FState = 255;
			if (FOnFinish != null)
			{
				FOnFinish(this);
			}
			if (FPassTo != null)
			{
				FPassTo.DataAvailable();
			}
		}

		public TElPGPCompressingStream()
		{
			FCompressed = new TElPGPCompressed();
			FCompressionLevel = 9;
			FAlgorithm = 1;
		}

		public override void Destroy()
		{
			object _temp_object_0 = FCompressed;
			SBUtils.__Global.FreeAndNil(ref _temp_object_0);
			FCompressed = (TElPGPCompressed)_temp_object_0;
			base.Destroy();
		}

		public override void DataAvailable()
		{
			byte[] chunk = null;
			bool Last = false;
			try
			{
				SBUtils.__Global.SetLength(ref chunk, 65536);
				int read = ReadFromInput(ref chunk, 65536, ref Last);
				// Cleared first, so entity reads during this block never report the end; it
				// becomes true only after the compressor is finalized below.
				FLastChunk = false;
				ProcessBlock(chunk, 0, read);
				if (Last && FState != 255)
				{
					if (FAlgorithm == 1)
					{
						// len starts as the chunk's capacity and afterwards gives the number of
						// trailing bytes that finalization wrote.
						uint len = 65536;
						try
						{
							SBZlib.__Global.FinalizeCompressionEx(ref strm, ref chunk, ref len);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							{
								throw;
							}
							throw new SBPGPExceptions.EElPGPCompressionStreamException(E.Message);
						}
						WriteToInternalBuffer(chunk, 0, (int)(len));
					}
					else
					{
						if (FAlgorithm == 3)
						{
							try
							{
								SBBzip2.__Global.FinalizeCompression(ref bz_strm, Bzip2Output, null);
							}
							catch (Exception E)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								{
									throw;
								}
								throw new SBPGPExceptions.EElPGPCompressionStreamException(E.Message);
							}
						}
					}
					FLastChunk = true;
					// This final drain lets OnEntityRead report Last, so the entity can complete
					// the packet.
					while ((FBuffer == null ? 0 : FBuffer.Length) > 0)
					{
						FCompressed.DataAvailable();
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref chunk);
			}
		}
		public Int32 Algorithm
		{
			get
			{
				return FAlgorithm;
			}
			// Not validated here; an unsupported value raises an exception in Initialize or
			// ProcessBlock.
			set
			{
				FAlgorithm = value;
			}
		}

		public Int32 CompressionLevel
		{
			get
			{
				return FCompressionLevel;
			}
			set
			{
				SetCompressionLevel((Int32)(value));
			}
		}

		public override TElPGPStream.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		/// <summary>
		/// Gives a type handle and a factory for this stream class; new builds an instance with the
		/// constructor defaults of zlib at level 9.
		/// </summary>
		public new class MetaClass : TElPGPStream.MetaClass
		{
			public static readonly MetaClass Instance;
			protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override System.Type ActualType()
			{
				return typeof(TElPGPCompressingStream);
			}

			public object @new()
			{
				return (new TElPGPCompressingStream());
			}
		}
	}
}
