/*
 * Unpacks a PGP compressed-data packet that arrives in chunks and writes the inflated bytes to the
 * stream's output. Initialize hooks a TElPGPStreamProcessor in async mode. Each DataAvailable call
 * then lets the processor pull input through OnProcessorRead, report packet headers to
 * OnProcessorPacket, and hand body bytes to OnProcessorWrite, which feeds ProcessBlock. On its
 * first call, ProcessBlock picks the zlib, bzip2 or pass-through path from the packet's algorithm
 * number, and the library output callbacks forward results to WriteToOutput. When the processor
 * finishes, NFinalize flushes and releases the decoder state before OnFinish is raised.
 */
using System;
using System.Collections.Generic;

namespace SBPGPStreams
{
    using SBTypes;
    using SBPGPTypes;
    using SBPGPErrors;
    using SBPGPExceptions;
    using SBPGPEntities;
    using SBZlib;
    using SBBzip2;
    using SBUtils;
    using SBStrUtils;
    using SBBaseClasses;

    public class TElPGPDecompressingStream : TElPGPStream
	{
		/// <summary>
		/// Packet entity created when a type 8 header is seen; its Algorithm chooses the decoder,
		/// so it must exist before the first ProcessBlock call.
		/// </summary>
		protected internal SBPGPEntities.TElPGPCompressed FCompressed;
		protected internal SBPGPEntities.TElPGPStreamProcessor FProcessor;
		/// <summary>
		/// zlib decoder state, used for algorithms 1 and 2.
		/// </summary>
		protected internal SBZlib.TZlibContext strm;
		/// <summary>
		/// bzip2 decoder state, used only for algorithm 3.
		/// </summary>
		protected internal SBBzip2.TBzip2Context bz_strm;
		/// <summary>
		/// Type of the most recent packet header; Initialize resets it to 0 and
		/// OnProcessorPacketProcessed reads it.
		/// </summary>
		protected internal byte FLastPacket;
		/// <summary>
		/// True until the first ProcessBlock has set up the decoder and raised
		/// OnDecompressionStart.
		/// </summary>
		protected internal bool FFirstBlock;
		protected internal int FAlgorithm;
		protected internal SBTypes.TNotifyEvent FOnDecompressionStart;
		/// <summary>
		/// Output callback for the zlib decoder; it forwards the buffer from offset 0 and always
		/// reports success, so it never halts decoding.
		/// </summary>
		protected internal bool DecomprOutput(byte[] Buffer, int Size, object Param)
		{
			bool result = false;
			((TElPGPDecompressingStream)(this)).WriteToOutput(Buffer, 0, Size);
			result = true;
			return result;
		}

		/// <summary>
		/// Output callback for the bzip2 decoder; unlike the zlib one, it honours StartIndex.
		/// </summary>
		protected internal bool Bzip2DecomprOutput(byte[] Buffer, int StartIndex, int Size, object Param)
		{
			bool result = false;
			((TElPGPDecompressingStream)(this)).WriteToOutput(Buffer, StartIndex, Size);
			result = true;
			return result;
		}

		/// <summary>
		/// Frees any entity left from a previous run, so a type 8 header must arrive again before
		/// data can be decoded.
		/// </summary>
		protected internal override void Initialize()
		{
			if (FCompressed != null)
			{
				{
					object temp = FCompressed;
					SBUtils.__Global.FreeAndNil(ref temp);
					FCompressed = ((SBPGPEntities.TElPGPCompressed)(temp));
				}
			}
			// Handlers are set, not added, on every Initialize, so a second run on the same
			// instance does not fire each event twice.
			FProcessor.FOnRead = new SBPGPEntities.TSBPGPReadEvent(OnProcessorRead);
			FProcessor.FOnWrite = new SBPGPEntities.TSBPGPWriteEvent(OnProcessorWrite);
			FProcessor.FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnProcessorPacket);
			FProcessor.FOnFinish = new SBTypes.TNotifyEvent(OnProcessorFinish);
			FProcessor.FOnPacketProcessed = new SBPGPEntities.TSBPGPPacketProcessedEvent(OnProcessorPacketProcessed);
			FProcessor.AsyncMode = true;
			FLastPacket = ((byte)(0));
			FFirstBlock = true;
			// Process gets null streams; in async mode, input comes through the OnRead handler set
			// above.
			FProcessor.Process(null, null);
		}

		protected internal override void ProcessBlock(byte[] Buffer, int Index, int Size)
		{
			byte[] tempBuffer = null;
			try
			{
				if (FFirstBlock)
				{
					// Algorithms 1 and 2 both use zlib and differ only in the flag given to
					// InitializeDecompressionEx, 3 uses bzip2 and 0 copies bytes unchanged; any
					// other value throws before anything is written.
					FAlgorithm = FCompressed.Algorithm;
					if (FAlgorithm == ((int)(1)))
					{
						SBZlib.__Global.InitializeDecompressionEx(ref strm, false);
					}
					else
					{
						if (FAlgorithm == ((int)(2)))
						{
							SBZlib.__Global.InitializeDecompressionEx(ref strm, true);
						}
						else
						{
							if (FAlgorithm == ((int)(3)))
							{
								SBBzip2.__Global.InitializeDecompression(ref bz_strm, 0, false);
							}
							else
							{
								if (FAlgorithm != ((int)(0)))
								{
									throw new SBPGPExceptions.EElPGPDecompressionStreamException(string.Format("Unknown compression algorithm: {0}", FCompressed.Algorithm));
								}
							}
						}
					}
					if (FOnDecompressionStart != null)
					{
						((SBTypes.TNotifyEvent)(FOnDecompressionStart))(this);
					}
					FFirstBlock = false;
				}
				try
				{
					if (FAlgorithm == ((int)(3)))
					{
						SBBzip2.__Global.Decompress(ref bz_strm, Buffer, Index, ((uint)(Size)), new SBBzip2.TSBBzip2OutputFunc(Bzip2DecomprOutput), null);
					}
					else
					{
						if ((FAlgorithm == ((int)(1)) || FAlgorithm == ((int)(2))))
						{
							// DecompressEx takes no start index, so the slice is copied first:
							// with Index 5 and Size 100, tempBuffer holds Buffer[5..104].
							tempBuffer = SBStrUtils.__Global.SBCopy(Buffer, Index, Size);
							SBZlib.__Global.DecompressEx(ref strm, tempBuffer, ((uint)(Size)), new SBZlib.TSBZLibOutputFunc(DecomprOutput), null);
						}
						else
						{
							if (FAlgorithm == ((int)(0)))
							{
								((TElPGPDecompressingStream)(this)).WriteToOutput(Buffer, Index, Size);
							}
						}
					}
				}
				catch (Exception E)
				{
					// If the default handler accepts the exception, it is rethrown unchanged;
					// otherwise the caller sees a generic decompression exception with no inner
					// cause.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					{
						throw;
					}
					throw new SBPGPExceptions.EElPGPDecompressionStreamException("Decompression failed");
				}
			}
			finally
			{
				// Runs on every exit path, including the unknown-algorithm throw, so any copied
				// slice is released.
				SBUtils.__Global.ReleaseArray(ref tempBuffer);
			}
		}

		/// <summary>
		/// Finalizing bzip2 can still emit buffered output through Bzip2DecomprOutput, so this must
		/// run before OnFinish fires; for algorithm 0 only the entity is freed.
		/// </summary>
		protected internal override void NFinalize()
		{
			if (FAlgorithm == ((int)(3)))
			{
				SBBzip2.__Global.FinalizeDecompression(ref bz_strm, new SBBzip2.TSBBzip2OutputFunc(Bzip2DecomprOutput), null);
			}
			else
			{
				if ((FAlgorithm == ((int)(1)) || FAlgorithm == ((int)(2))))
				{
					SBZlib.__Global.FinalizeDecompressionEx(ref strm);
				}
			}
			{
				object temp = FCompressed;
				SBUtils.__Global.FreeAndNil(ref temp);
				FCompressed = ((SBPGPEntities.TElPGPCompressed)(temp));
			}
		}

		protected internal void OnProcessorRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			// With no input function set, Written is left untouched.
			if (FInputFunc != null)
			{
				Written = FInputFunc(ref Buffer, MaxSize, ref Last);
			}
		}

		protected internal void OnProcessorWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			ProcessBlock(Buffer, Index, Size);
		}

		/// <summary>
		/// Type 8 gets a fresh compressed entity for the processor to fill, type 10 is accepted
		/// without action, and any other type aborts with an exception.
		/// </summary>
		protected internal void OnProcessorPacket(object Sender, byte PacketType, ref SBPGPEntities.TElPGPEntity Entity, ref bool Stop)
		{
			FLastPacket = PacketType;
			switch (PacketType)
			{
				case ((byte)(8)):
				{
					FCompressed = new SBPGPEntities.TElPGPCompressed();
					FCompressed.ForceUndefLenProcessing = FIgnoreDataPacketLengthTag;
					Entity = FCompressed;
					Stop = false;
				}
				break;
				case ((byte)(10)):
				{
				}
				break;
				default:
				{
					throw new SBPGPExceptions.EElPGPDecompressionStreamException("Unexpected packet");
				}
			}
		}

		protected internal void OnProcessorFinish(object Sender)
		{
			NFinalize();
			if (FOnFinish != null)
			{
				((SBTypes.TNotifyEvent)(FOnFinish))(this);
			}
		}

		/// <summary>
		/// Sets Continue to false right after a type 8 packet and to true after any other type.
		/// </summary>
		protected internal void OnProcessorPacketProcessed(object Sender, SBPGPEntities.TElPGPEntity Entity, ref bool Continue)
		{
			Continue = (!(FLastPacket == ((byte)(8))));
		}

		public TElPGPDecompressingStream()
		{
			FProcessor = new SBPGPEntities.TElPGPStreamProcessor();
		}

		/// <summary>
		/// Frees both owned objects before the base teardown runs.
		/// </summary>
		public override void Destroy()
		{
			{
				object temp = FCompressed;
				SBUtils.__Global.FreeAndNil(ref temp);
				FCompressed = ((SBPGPEntities.TElPGPCompressed)(temp));
			}
			{
				object temp = FProcessor;
				SBUtils.__Global.FreeAndNil(ref temp);
				FProcessor = ((SBPGPEntities.TElPGPStreamProcessor)(temp));
			}
			base.Destroy();
		}

		public override void DataAvailable()
		{
			FProcessor.DataAvailable();
		}

		public int Algorithm
		{
			get
			{
				return FAlgorithm;
			}
		}

		/// <summary>
		/// Handlers are combined, so each added handler fires once per run, when the first block
		/// arrives.
		/// </summary>
		public event SBTypes.TNotifyEvent OnDecompressionStart
		{
			add
			{
				FOnDecompressionStart = (SBTypes.TNotifyEvent)System.Delegate.Combine(FOnDecompressionStart, value);
			}

			remove
			{
				FOnDecompressionStart = (SBTypes.TNotifyEvent)System.Delegate.Remove(FOnDecompressionStart, value);
			}
		}

		public override TElPGPStream.MetaClass GetMetaClass()
		{
			return TElPGPDecompressingStream.MetaClass.Instance;
		}

		public new class MetaClass : TElPGPStream.MetaClass
		{
			public static readonly TElPGPDecompressingStream.MetaClass Instance;

			protected MetaClass() : base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElPGPDecompressingStream);
			}

			public object @new()
			{
				return new TElPGPDecompressingStream();
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}
		}
	}

}
