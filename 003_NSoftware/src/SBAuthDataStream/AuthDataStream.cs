/*
 * Wraps a source stream and, as callers Read from it, yields the source bytes together with keyed
 * digests of fixed-size blocks. Each block is hashed with HMAC key material made of FKey followed
 * by the big-endian block number, and each result is padded or cut to FDigestSize. The digests
 * location setting decides where digests go: nowhere, only into CachedDigests, straight after each
 * block, or after all the data. Output that does not fit the caller's buffer waits in a spool and
 * is returned first by the next Read. Length is worked out in advance from the input size.
 * Seeking, positioning and writing change nothing.
 */
using System;
using System.IO;
using SBHashFunction;
using SBRandom;
using SBLists;
using SBUtils;
using SBTypes;
using SBCryptoProv;
using Global = SBUtils.__Global;

namespace SBAuthDataStream
{
	/// <summary>
	/// Re-exports the digests location values and holds the error messages used by the stream.
	/// </summary>
	public class __Global
	{
		public const TSBAuthenticatedDataDigestsLocation
			addlNoDigests = TSBAuthenticatedDataDigestsLocation.addlNoDigests,	//No digests
			addlExternal = TSBAuthenticatedDataDigestsLocation.addlExternal,	//Digests are kept in CachedDigests
			addlEmbedded = TSBAuthenticatedDataDigestsLocation.addlEmbedded,	//Digests follow each block
			addlAppended = TSBAuthenticatedDataDigestsLocation.addlAppended;	//Digests are appended after the data
		internal const string
			SCancelledByUser = "Cancelled by user",
			SStreamNotReadable = "Stream is not readable",
			SInvalidDigest = "Invalid digest",
			SUnexpectedEndOfData = "Unexpected end of data";
	}
	
	public class Unit : __Global
	{
	}

	/// <summary>
	/// Produces authenticated data (source content with keyed block digests) from a source stream.
	/// </summary>
	public class TElAuthenticatedDataWriteStream : Stream
	{
		private Stream FSourceStream;

		private int FAlgorithm;

		private long FBlockSize;

		private int FDigestSize;

		private TSBAuthenticatedDataDigestsLocation FDigestsLocation;

		private byte[] FKey;

		/// <summary>
		/// Source bytes consumed so far; caps reads at FTotalIn.
		/// </summary>
		private long FRead;

		/// <summary>
		/// Bytes handed to callers, digests included; this is what Position reports.
		/// </summary>
		private long FWritten;

		//Spool buffer for leftover data from previous blocks.
		//This buffer is neccesary because the number of incoming/outgoing bytes
		//is different, and intermediate storage is required.
		private byte[] FSpool;

		//The total input size.
		private long FTotalIn;

		//The total size of output.
		private long FTotalOut;

		private bool FFinalized;

		private long FCurrBlockNumber;

		/// <summary>
		/// Source bytes hashed into the current block; reset to zero after each digest.
		/// </summary>
		private long FCurrBlockDone;

		private TElHashFunction FCurrBlockHF;

		private TElHMACKeyMaterial FCurrBlockKey;
		
		private TElByteArrayList FCachedDigests;

		protected internal TSBProgressEvent FOnProgress;

		/// <summary>
		/// Copies up to Size bytes from the front of the spool, shifts the rest down and shrinks
		/// it; returns zero when the spool is empty.
		/// </summary>
		private int ReadFromSpool(byte[] Buffer, int StartIndex, int Size)
		{
			int Result = (int)Global.Min(Size, Global.GetLength(FSpool));
			Global.SBMove(FSpool, 0, Buffer,
				StartIndex, Result);
			Global.SBMove(FSpool, Result, FSpool,
				0, Global.GetLength(FSpool) - Result);
			Global.SetLength(ref FSpool, Global.GetLength(FSpool) - Result);
			return Result;
		}

		private void WriteToSpool(byte[] Buffer, int StartIndex, int Size)
		{
			int c = Global.GetLength(FSpool);
			Global.SetLength(ref FSpool, c + Size);
			Global.SBMove(Buffer, StartIndex, FSpool, 
                c, Size);
		}

		/// <summary>
		/// Example: block 5 is keyed with FKey followed by the big-endian encoding of 5, so each
		/// block has its own key.
		/// </summary>
		private byte[] GenerateBlockKey(long BlockNum)
		{
			byte[] Result = default(byte[]);
			byte[] t = Global.GetByteArrayFromInt64BE(BlockNum);
			Global.SetLength(ref Result, Global.GetLength(FKey) + Global.GetLength(t));
			Global.SBMove(FKey, 0, Result, 0, Global.GetLength(FKey));
			Global.SBMove(t, 0, Result, Global.GetLength(FKey), Global.GetLength(t));
			Global.ReleaseArray(ref t);
			return Result;
		}

		protected override void Dispose(bool Disposing)
		{
			Destroy();
			base.Dispose(Disposing);
		}

		/// <summary>
		/// DigestSize zero means the full hash output, bits divided by 8. Count zero means
		/// everything from the source's current position to its end; otherwise Count is capped at
		/// what remains.
		/// </summary>
		public TElAuthenticatedDataWriteStream(Stream SourceStream, int Algorithm, long BlockSize, int DigestSize, 
			TSBAuthenticatedDataDigestsLocation DigestsLocation, byte[] Key, long StartBlockNumber = 0, long Count = 0, TElCustomCryptoProviderManager Manager = null)
		{
			FSourceStream = SourceStream;
			FAlgorithm = Algorithm;
			FBlockSize = BlockSize;
			if (DigestSize == 0)
			{
				FDigestSize = (int)(TElHashFunction.GetDigestSizeBits(Algorithm, null) / 8);
			}
			else
			{
				FDigestSize = DigestSize;
			}
			FDigestsLocation = DigestsLocation;
			FKey = Key;
			FRead = 0;
			FWritten = 0;
			FCurrBlockNumber = StartBlockNumber;
			FCurrBlockDone = 0;
			FCurrBlockKey = new TElHMACKeyMaterial(null);
			FCurrBlockKey.Key = GenerateBlockKey(FCurrBlockNumber);
			FCurrBlockHF = new TElHashFunction(FAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			FCurrBlockHF.Key = FCurrBlockKey;

			Global.SetLength(ref FSpool, 0);
			if (Count == 0)
            {
				FTotalIn = SourceStream.Length - SourceStream.Position;
			}
			else
            {
				FTotalIn = Global.Min(Count, SourceStream.Length - SourceStream.Position);
            }
            switch (FDigestsLocation)
            {
				case TSBAuthenticatedDataDigestsLocation.addlNoDigests:
				case TSBAuthenticatedDataDigestsLocation.addlExternal:
					FTotalOut = FTotalIn;
					break;
				case TSBAuthenticatedDataDigestsLocation.addlEmbedded:
				case TSBAuthenticatedDataDigestsLocation.addlAppended:
					{
						// One digest per started block: FTotalIn 10000 with BlockSize 4096 gives 3
						// blocks, so a 32-byte digest makes FTotalOut 10096.
						int c = (int)((FTotalIn + BlockSize - 1) / BlockSize);
						FTotalOut = FTotalIn + c * FDigestSize;
					}
					break;
			}

			FFinalized = false;
			FCachedDigests = new TElByteArrayList();
			SBRandom.__Global.SBRndSeed(Global.EmptyArray());
		}

		/// <summary>
		/// Frees the hash, key material and digest list and releases the spool and key; Dispose
		/// calls this.
		/// </summary>
		public virtual void Destroy()
		{

			Object tempRefparam = FCurrBlockHF;
			Global.FreeAndNil(ref tempRefparam);
			FCurrBlockHF = (TElHashFunction)tempRefparam;

			
			tempRefparam = FCurrBlockKey;
			Global.FreeAndNil(ref tempRefparam);
			FCurrBlockKey = (TElHMACKeyMaterial)tempRefparam;

			
			tempRefparam = FCachedDigests;
			Global.FreeAndNil(ref tempRefparam);
			FCachedDigests = (TElByteArrayList)tempRefparam;

			Global.ReleaseArray(ref FSpool);
			Global.ReleaseArray(ref FKey);


		}

		
		public override bool CanRead
		{
			get
			{
				bool result = true;
				return result;
			}
		}

		public override bool CanSeek
		{
			get
			{
				bool result = true;
				return result;
			}
		}

		public override bool CanWrite
		{
			get
			{
				bool result = true;
				return result;
			}
		}
		
		public override long Length
		{
			get
			{
				long result = FTotalOut;
				return result;
			}
		}

		public override long Position
		{
			get
			{
				long result = FWritten;
				return result;
			}
			set
			{
			}
		}

		public override void Flush()
		{
		}

		
		/// <summary>
		/// Answers only position queries (zero offset from End or Current) and returns 0 for
		/// anything else without moving.
		/// </summary>
		public override long Seek(long Offset, SeekOrigin Origin)
		{
			long result;
			if ((Origin == SeekOrigin.End) && (Offset == 0))
			{
				result = FTotalOut;
				return result;
			}
			if ((Origin == SeekOrigin.Current) && (Offset == 0))
			{
				result = FWritten;
				return result;
			}
			result = 0;
			return result;
		}

		public override void SetLength(long Value)
		{
		}

		/// <summary>
		/// Per-call cursor into the caller's buffer: Ptr is the next index to fill and DataLeft the
		/// room still free.
		/// </summary>
		private struct ReadState
		{
			public TElAuthenticatedDataWriteStream Owner;

			public int DataLeft;

			public byte[] Buffer;
			
			public int Ptr;
		}

		/// <summary>
		/// Zero-pads a short hash up to FDigestSize or keeps only its first FDigestSize bytes, so a
		/// 20-byte hash with FDigestSize 16 yields its first 16 bytes.
		/// </summary>
		private static byte[] FitDigest(ref ReadState a, byte[] Value)
		{
			byte[] result = default(byte[]);
			if (a.Owner.FDigestSize > Global.GetLength(Value))
			{
				Global.SetLength(ref result, a.Owner.FDigestSize);
				Global.FillChar(result, 0, Global.GetLength(result), 0);
				Global.SBMove(Value, 0, result, 0, Global.GetLength(Value));
			}
			else
			{
				result = Global.CloneArray(Value, 0, a.Owner.FDigestSize);
			}
			return result;
		}

		/// <summary>
		/// Copies as much of the chunk as fits and spools the rest; FWritten and Res count only
		/// what was copied now.
		/// </summary>
		private static void EmitChunk(ref ReadState a, byte[] Chunk, int ChunkOffset, int ChunkSize, ref int Res)
		{
			int k = (int)Global.Min(a.DataLeft, ChunkSize);
			Global.SBMove(Chunk, ChunkOffset, a.Buffer, a.Ptr, k);
			a.Ptr = a.Ptr + k;
			ChunkOffset += k;
			ChunkSize -= k;
			a.DataLeft = a.DataLeft - k;
			a.Owner.FWritten = a.Owner.FWritten + k;
			Res = Res + k;
			if (ChunkSize > 0)
			{
				a.Owner.WriteToSpool(Chunk, ChunkOffset, ChunkSize);
			}
		}

		
		/// <summary>
		/// Drains the spool first, then reads the source in pieces that never cross a block
		/// boundary, hashing and emitting each piece. It returns 0 once the stream is finalized and
		/// the spool is empty.
		/// </summary>
		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			ReadState a = default(ReadState);
			a.Owner = this;
			a.Buffer = Buffer;
			int k;
			var DontMind = new byte[32768];
			byte[] t = null;
			int Result = 0;
			if (FFinalized && (Global.GetLength(FSpool) == 0))
			{
				return Result;
			}
			a.DataLeft = Count;
			a.Ptr = Offset;
			k = ReadFromSpool(a.Buffer, a.Ptr, a.DataLeft);
			a.Ptr = a.Ptr + k;
			a.DataLeft = a.DataLeft - k;
			FWritten += k;
			Result += k;
			while (a.DataLeft > 0)
			{
				long j;
				int i;
				if (FDigestsLocation != TSBAuthenticatedDataDigestsLocation.addlNoDigests)
				{
					j = FBlockSize - FCurrBlockDone;
				}
				else
				{
					j = Global.GetLength(DontMind);
				}
				// Example: BlockSize 4096 with FCurrBlockDone 1000 gives j 3096, so at most 3096
				// bytes are read, and fewer if less input or scratch space remains.
				i = (int)Global.Min(Global.Min(FTotalIn - FRead, Global.GetLength(DontMind)), j);
				k = FSourceStream.Read(DontMind, 0, i);
				FRead += k;
				bool DoAbort = false;
				if (FOnProgress != null)
				{
					// Progress is reported after every source read, and a handler that sets the
					// abort flag makes Read throw.
					FOnProgress(this, FTotalIn, FRead, ref DoAbort);
				}
				if (DoAbort)
				{
					throw new EElAuthenticatedDataWriteStreamError(__Global.SCancelledByUser);
				}
				if (k > 0)
				{
					FCurrBlockHF.Update(DontMind, 0, k);
					EmitChunk(ref a, DontMind, 0, k, ref Result);
					if (FDigestsLocation != TSBAuthenticatedDataDigestsLocation.addlNoDigests)
					{
						FCurrBlockDone += k;
						// A block closes when it is full. In external mode it also closes when the
						// source is at its end, so a short last block is digested at once and the
						// stream finalizes.
						if ((FCurrBlockDone == FBlockSize) || ((FDigestsLocation == TSBAuthenticatedDataDigestsLocation.addlExternal) && (FSourceStream.Position == FSourceStream.Length)))
						{
							byte[] h = FCurrBlockHF.Finish();
							t = FitDigest(ref a, h);
							Global.ReleaseArray(ref h);
							if (FDigestsLocation == TSBAuthenticatedDataDigestsLocation.addlEmbedded)
							{
								EmitChunk(ref a, t, 0, Global.GetLength(t), ref Result);
							}
							else
							{
								FCachedDigests.Add(t);
							}
							// The key is replaced before Reset so the next block is hashed under
							// its own block number.
							FCurrBlockNumber++;
							FCurrBlockKey.Key = GenerateBlockKey(FCurrBlockNumber);
							FCurrBlockHF.Reset();
							FCurrBlockDone = 0;
							if ((FDigestsLocation == TSBAuthenticatedDataDigestsLocation.addlExternal) && (FSourceStream.Position == FSourceStream.Length))
							{
								FFinalized = true;
								break;
							}
						}
					}
				}
				else
				{
					// A zero-byte read marks the end of input: a partial block is digested,
					// appended mode emits every cached digest, and the stream is finalized. Bytes
					// that do not fit are spooled for later reads.
					if ((k == 0) && !FFinalized)
					{
						if ((FDigestsLocation != TSBAuthenticatedDataDigestsLocation.addlNoDigests) && (FCurrBlockDone > 0))
						{
							byte[] h = FCurrBlockHF.Finish();
							t = FitDigest(ref a, h);
							Global.ReleaseArray(ref h);
							if (FDigestsLocation == TSBAuthenticatedDataDigestsLocation.addlEmbedded)
							{
								EmitChunk(ref a, t, 0, Global.GetLength(t), ref Result);
							}
							else
							{
								FCachedDigests.Add(t);
							}
							FCurrBlockHF.Reset();
							FCurrBlockDone = 0;
						}
						if (FDigestsLocation == TSBAuthenticatedDataDigestsLocation.addlAppended)
						{
							int stop = FCachedDigests.Count - 1;
						    for (int n = 0; n <= stop; n++)
						    {
								// echo digests via spool
								t = FCachedDigests[n];
								EmitChunk(ref a, t, 0, Global.GetLength(t), ref Result);
							}
						}
						FFinalized = true;
						break;
					}
					if (FFinalized)
					{
						break;
					}
				}
			}
			Global.ReleaseArray(ref t);
			return Result;
		}

		
		public override void Write(byte[] Buffer, int Offset, int Count)
		{
		}
		
		/// <summary>
		/// Filled in external and appended modes, and complete only once Read has finalized the
		/// stream.
		/// </summary>
		public TElByteArrayList CachedDigests
		{
			get
			{
				TElByteArrayList result = FCachedDigests;
				return result;
			}
		}

		public event TSBProgressEvent OnProgress
		{
			add
			{
				FOnProgress = Delegate.Combine(FOnProgress, value) as TSBProgressEvent;
			}
			remove
			{
				FOnProgress = Delegate.Remove(FOnProgress, value) as TSBProgressEvent;
			}
		}
	}
}
