/*
 * Checks block-authenticated data while it is written. TElAuthenticatedDataReadStream is a
 * write-only Stream that passes payload bytes to a destination stream and computes a keyed digest
 * for each block. Each block's key is the base key followed by the block number. Write holds back
 * a spool of trailing bytes that may be digests and hands only settled bytes to RawWrite, which
 * splits them into data and digest regions, hashes the data, and checks or caches digests.
 * FinalizeOutput must follow the last Write to flush the spool, close the final block and check
 * the remaining digests.
 */
using System;
using System.IO;

using SBUtils;
using SBHashFunction;
using SBLists;
using SBBaseClasses;

using SBCustomCertStorage;
using SBCryptoProv;
using SBTypes;

using SBPKCS7;

namespace SBAuthDataStream
{
	/// <summary>
	/// Error type whose constructors only pass their code, message, format arguments or inner
	/// exception on to ESecureBlackboxError; the stream below raises
	/// EElAuthenticatedDataReadStreamError instead.
	/// </summary>
	internal class EElAuthenticatedDataWriteStreamError : ESecureBlackboxError {
		public EElAuthenticatedDataWriteStreamError(string AMessage) : base(AMessage)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(
			AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, string AMessageFormat, string Param1) : base(
			AErrorCode, AMessageFormat, Param1)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, string AMessageFormat, int Param1) : base(
			AErrorCode, AMessageFormat, Param1)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}



		public EElAuthenticatedDataWriteStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}


	/// <summary>
	/// Payload bytes reach the destination as soon as they are hashed, before their digest is
	/// checked, so the destination can already hold data from a block that later fails
	/// verification.
	/// </summary>
	public class TElAuthenticatedDataReadStream : Stream
	{
		/// <summary>
		/// Receives payload bytes only; digest bytes are never written to it.
		/// </summary>
		private System.IO.Stream FDestStream;
		private long FRead;
		/// <summary>
		/// Counts every byte passed to Write, digests included; Length, Position and the block
		/// arithmetic in FinalizeOutput use it.
		/// </summary>
		private long FWritten;
		/// <summary>
		/// Trailing written bytes held back because they may be digest bytes; how many depends on
		/// the digests-location layout.
		/// </summary>
		private byte[] FSpool;
		/// <summary>
		/// Set once FinalizeOutput has completed, so later calls return at once.
		/// </summary>
		private bool FFinalized;
		private bool FExpectFinalize;

		private int FAlgorithm;
		/// <summary>
		/// Payload bytes per block; only the last block may be shorter.
		/// </summary>
		private long FBlockSize;
		/// <summary>
		/// Size of each stored digest; hnu cuts or zero-pads the hash output to this size.
		/// </summary>
		private int FDigestSize;
		private TSBAuthenticatedDataDigestsLocation FDigestsLocation;
		/// <summary>
		/// Base key; each block's key is this followed by the encoded block number.
		/// </summary>
		private byte[] FKey;

		/// <summary>
		/// Number of the block being hashed, starting at StartBlockNumber and increased after each
		/// finished block.
		/// </summary>
		private long FCurrBlockNumber;
		/// <summary>
		/// Bytes consumed so far in the current region, which is either a data block or, in the
		/// follow-data layout, the digest after it.
		/// </summary>
		private long FCurrBlockDone;
		private TElHashFunction FCurrBlockHF;
		private TElHMACKeyMaterial FCurrBlockKey;
		/// <summary>
		/// Digest bytes received so far for the current block in the follow-data layout.
		/// </summary>
		private byte[] FCurrDigest;
		/// <summary>
		/// True while RawWrite is reading the digest that follows a block in the follow-data
		/// layout.
		/// </summary>
		private bool FCurrBlockIsDigest;
		/// <summary>
		/// Digest computed for the most recently finished block, already sized by hnu.
		/// </summary>
		private byte[] FLastDigest;
		/// <summary>
		/// Block digests in block order, kept for the segregated and external layouts only.
		/// </summary>
		private TElByteArrayList FCachedDigests;

		protected internal TSBProgressEvent FOnProgress;

		/// <summary>
		/// Appends Size bytes to the end of FSpool; for example, a 2-byte spool plus 3 bytes gives
		/// 5.
		/// </summary>
		private void WriteToSpool(byte[] Buffer, int StartIndex, int Size)
		{
			var OldLen = SBUtils.__Global.GetLength(FSpool);
			SBUtils.__Global.SetLength(ref FSpool, OldLen + Size);
			SBUtils.__Global.SBMove(Buffer, StartIndex, FSpool, OldLen, Size);
		}



		/// <summary>
		/// Block state machine. Each pass takes at most what is left of the current region, hashes
		/// and forwards data bytes or collects digest bytes, and closes the region once it is full.
		/// LastBlock closes the region after every pass, even a short one.
		/// ForceProcessingOnZeroLength runs one pass with no bytes, so a final empty or partial
		/// block still gets closed.
		/// </summary>
		private void RawWrite(byte[] Buf, int StartIndex, int BufSize, bool ForceProcessingOnZeroLength = false, bool LastBlock = false)
		{
			int BytesToWrite;
			long BytesLeft;
			long BlockLen;

			var lstr = this;
			var idx = StartIndex;

			// The force flag is cleared after the first pass, so it adds at most one pass.
			while (BufSize > 0 || ForceProcessingOnZeroLength)
			{
				if (!FCurrBlockIsDigest)
					BlockLen = FBlockSize;
				else
					BlockLen = FDigestSize;

				BytesLeft = BlockLen - FCurrBlockDone;

				// For example, with 4-byte blocks, 1 byte done and 7 to write, this pass takes 3
				// and the next pass starts a new region.
				BytesToWrite = (int)SBUtils.__Global.Min(BufSize, BytesLeft);

				byte[] Dig;
				if (!FCurrBlockIsDigest)
				{
					FCurrBlockHF.Update(Buf, idx, BytesToWrite);
					FDestStream.Write(Buf, idx, BytesToWrite);
				}
				else
				{
					Dig = FCurrDigest;
					var Dig2 = SBUtils.__Global.CloneArray(Buf, idx, BytesToWrite);
					FCurrDigest = SBUtils.__Global.SBConcatArrays(Dig, Dig2);
					SBUtils.__Global.ReleaseArray(ref Dig);
					SBUtils.__Global.ReleaseArray(ref Dig2);
				}

				FCurrBlockDone += BytesToWrite;
				BufSize -= BytesToWrite;

				// With LastBlock set, every pass ends its region here, even a short or empty one.
				if (FCurrBlockDone == BlockLen || LastBlock)
				{
					if (FDigestsLocation == TSBAuthenticatedDataDigestsLocation.dlFollowData)
					{
						if (!FCurrBlockIsDigest)
						{
							// A data block has finished: its sized digest is stored and the
							// following FDigestSize bytes are read as its digest.
							Dig = FCurrBlockHF.Finish();
							FLastDigest = hnu(Dig);
							SBUtils.__Global.ReleaseArray(ref Dig);
							FCurrBlockIsDigest = true;
							FCurrBlockDone = 0;
						}
						else
						{
							// The digest has finished: the received bytes must equal the computed
							// digest before the next block starts.
							if (!SBUtils.__Global.CompareContent(FLastDigest, FCurrDigest))
								throw new EElAuthenticatedDataReadStreamError("Invalid digest");

							FCurrDigest = SBUtils.__Global.EmptyArray();
							FCurrBlockIsDigest = false;
							FCurrBlockNumber++;
							// The key changes before the hash is reset, so each block is hashed
							// under its own key.
							FCurrBlockKey.Key = lstr.GenerateBlockKey(FCurrBlockNumber);
							FCurrBlockHF.Reset();
							FCurrBlockDone = 0;
						}
					}
					else
					{
						// In the segregated and external layouts no digest appears inline, so the
						// digest is only cached.
						var ZZ = FCurrBlockHF.Finish();
						try
						{
							FLastDigest = hnu(ZZ);
						}
						finally
						{
							SBUtils.__Global.ReleaseArray(ref ZZ);
						}

						FCachedDigests.Add(FLastDigest);
						FCurrBlockNumber++;
						FCurrBlockKey.Key = lstr.GenerateBlockKey(FCurrBlockNumber);
						FCurrBlockHF.Reset();
						FCurrBlockDone = 0;
					}
				}

				idx += BytesToWrite;
				ForceProcessingOnZeroLength = false;
			}
		}



		private void SetExpectFinalize(bool Value)
		{
			FExpectFinalize = Value;
		}



		/// <summary>
		/// Builds the key for block BlockNum as FKey followed by the bytes of
		/// GetByteArrayFromInt64BE(BlockNum); for example, block 2 gives the FKey bytes followed by
		/// the encoding of 2.
		/// </summary>
		private byte[] GenerateBlockKey(long BlockNum)
		{
			byte[] ConvertedNum = default;
			byte[] Result = default;

			try
			{
				ConvertedNum = SBUtils.__Global.GetByteArrayFromInt64BE(BlockNum);
				SBUtils.__Global.SetLength(ref Result, SBUtils.__Global.GetLength(FKey) + SBUtils.__Global.GetLength(ConvertedNum));
				SBUtils.__Global.SBMove(FKey, 0, Result, 0, SBUtils.__Global.GetLength(FKey));
				SBUtils.__Global.SBMove(ConvertedNum, 0, Result, SBUtils.__Global.GetLength(FKey), SBUtils.__Global.GetLength(ConvertedNum));

			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref ConvertedNum);
			}

			return Result;
		}

		/// <summary>
		/// Frees everything through Destroy without calling FinalizeOutput, so callers must
		/// finalize first to have the last block checked.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			Destroy();
			base.Dispose(Disposing);
		}



		public TElAuthenticatedDataReadStream(System.IO.Stream DestStream, int Algorithm, long BlockSize, int DigestSize,
			TSBAuthenticatedDataDigestsLocation DigestsLocation, byte[] Key, long StartBlockNumber = 0,
			TElCustomCryptoProviderManager Manager = null)
		{
			var lstr = this;
			FDestStream = DestStream;
			FRead = 0;
			FWritten = 0;

			FAlgorithm = Algorithm;
			FBlockSize = BlockSize;
			// DigestSize 0 selects the algorithm's full output, its size in bits divided by 8; for
			// example, 256 bits gives 32 bytes.
			if (DigestSize != 0)
				FDigestSize = DigestSize;
			else
				FDigestSize = TElHashFunction.GetDigestSizeBits(Algorithm, (TElCustomCryptoProvider)null) >> 3;

			FDigestsLocation = DigestsLocation;
			FKey = Key;
			FCurrBlockNumber = StartBlockNumber;
			FCurrBlockDone = 0;
			FCurrBlockKey = new TElHMACKeyMaterial((TElCustomCryptoProvider)null);
			FCurrBlockKey.Key = lstr.GenerateBlockKey(FCurrBlockNumber);
			FCurrBlockHF = new TElHashFunction(FAlgorithm, (TElCustomCryptoProvider)null);
			// The hash keeps this key object, and RawWrite relies on that: it replaces only
			// FCurrBlockKey.Key and then resets the hash.
			FCurrBlockHF.Key = FCurrBlockKey;
			FCurrBlockIsDigest = false;

			FCachedDigests = new TElByteArrayList();
			SBUtils.__Global.SetLength(ref FSpool, 0);

			FFinalized = false;
			FExpectFinalize = true;
		}



		/// <summary>
		/// Frees the hash, key object and digest list and releases the arrays; the stream cannot be
		/// written to afterwards.
		/// </summary>
		public virtual void Destroy()
		{
			object Temp1 = FCachedDigests;
			SBUtils.__Global.FreeAndNil(ref Temp1);
			FCachedDigests = (TElByteArrayList)Temp1;
			object Temp2 = FCurrBlockHF;
			SBUtils.__Global.FreeAndNil(ref Temp2);
			FCurrBlockHF = (TElHashFunction)Temp2;
			object Temp3 = FCurrBlockKey;
			SBUtils.__Global.FreeAndNil(ref Temp3);
			FCurrBlockKey = (TElHMACKeyMaterial)Temp3;
			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FKey);
			SBUtils.__Global.ReleaseArray(ref FCurrDigest);
			SBUtils.__Global.ReleaseArray(ref FLastDigest);
		}



		/// <summary>
		/// Flushes the spool, closes the last block and raises EElAuthenticatedDataReadStreamError
		/// if the stream is truncated or a digest does not match. If it throws, FFinalized stays
		/// false.
		/// </summary>
		public void FinalizeOutput()
		{
			var lstr = this;

			int i;
			long bend;
			long rlen;
			byte[] d1 = null;
			byte[] d2 = null;

			if (FFinalized)
				return;

			try
			{

			// Without digests nothing is held back, so there is nothing to flush.
			if (FDigestsLocation == TSBAuthenticatedDataDigestsLocation.dlNone)
			{
				FFinalized = true;
				return;
			}

			int start;

			if (FDigestsLocation == TSBAuthenticatedDataDigestsLocation.dlFollowData)
			{
				if (!FCurrBlockIsDigest)
				{
					// rlen is the spool length minus one digest: a positive value means data
					// precedes the digest, and -FDigestSize means the spool is empty.
					rlen = SBUtils.__Global.GetLength(FSpool) - FDigestSize;
					if (rlen > 0)
					{
						lstr.RawWrite(FSpool, 0, (int)rlen);
						// Marking the block as full makes the next RawWrite close the short block
						// at once and read the following bytes as its digest.
						FCurrBlockDone = FBlockSize;
						start = (int)rlen;
						rlen = FDigestSize;
					}
					else if (rlen != -FDigestSize)
					{
						// A spool of at most one digest is read entirely as the digest of the
						// current, possibly short, block.
						FCurrBlockDone = FBlockSize;
						start = 0;
						rlen = SBUtils.__Global.GetLength(FSpool);
					}
					else
					{
						// With an empty spool, the check below requires the stream to have ended
						// exactly on a block boundary.
						start = 0;
						rlen = SBUtils.__Global.GetLength(FSpool);
					}
				}
				else
				{
					start = 0;
					rlen = SBUtils.__Global.GetLength(FSpool);
				}

				lstr.RawWrite(FSpool, start, (int)rlen);

				// A partly filled block or an incomplete digest means the input was cut short; for
				// example, a 1-byte spool against 2-byte digests leaves a half-read digest.
				if (FCurrBlockDone != 0 || FCurrBlockIsDigest)
					throw new EElAuthenticatedDataReadStreamError("Unexpected end of data");
			}
			else if (FDigestsLocation == TSBAuthenticatedDataDigestsLocation.dlSegregateMAChain)
			{
				if (FWritten == 0)
					throw new EElAuthenticatedDataReadStreamError("Unexpected end of data");

				// bend is the block count, ceil(FWritten / (block + digest)), because the stream
				// is all data followed by one digest per block; rlen is then the payload of the
				// last block. For example, with blocks of 4, digests of 2 and 9 bytes written,
				// bend = 8/6 + 1 = 2 and rlen = 9 - 6 - 2 = 1.
				bend = (FWritten - 1) / (FBlockSize + FDigestSize) + 1;
				rlen = FWritten - (bend - 1) * (FBlockSize + FDigestSize) - FDigestSize;
				if (rlen < 0)
					throw new EElAuthenticatedDataReadStreamError("Unexpected end of data");

				// From here rlen is the spool length, whose last bend * FDigestSize bytes must be
				// the digest list.
				rlen = SBUtils.__Global.GetLength(FSpool);
				if (rlen < bend * FDigestSize)
					throw new EElAuthenticatedDataReadStreamError("Unexpected end of data");

				// The spool before the digests is the tail of the data; forcing with LastBlock
				// closes the final block even when it is empty, so an empty payload still yields
				// one digest.
				lstr.RawWrite(FSpool, 0, (int)(rlen - bend * FDigestSize), true, true);
				// There must be exactly one computed digest for each stored digest.
				if (FCachedDigests.Count != bend)
					throw new EElAuthenticatedDataReadStreamError("Unexpected end of data");

				// Compares the cached digests in block order with consecutive FDigestSize slices
				// after the data.
				start = (int)(rlen - bend * FDigestSize);
				var stop = FCachedDigests.Count - 1;
				i = 0;
				if (i <= stop)
				{
					var stop_ = stop + 1;
					do
					{
						d1 = FCachedDigests[i];
						d2 = SBUtils.__Global.CloneArray(FSpool, start, FDigestSize);
						start += FDigestSize;
						if (!SBUtils.__Global.CompareContent(d1, d2))
							throw new EElAuthenticatedDataReadStreamError("Invalid digest");
						i++;
					} while (i != stop_);
				}
			}
			else if (FDigestsLocation == TSBAuthenticatedDataDigestsLocation.dlUseExternal)
			{
				// Only a partly filled final block needs closing here; its digest joins
				// FCachedDigests and is not compared.
				if (FCurrBlockDone != 0 || SBUtils.__Global.GetLength(FSpool) > 0)
				{
					lstr.RawWrite(FSpool, 0, SBUtils.__Global.GetLength(FSpool), true, true);
					SBUtils.__Global.SetLength(ref FSpool, 0);
				}
			}

			FFinalized = true;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref d1);
				SBUtils.__Global.ReleaseArray(ref d2);
			}
		}



		public event TSBProgressEvent OnProgress
		{
			add { FOnProgress = Delegate.Combine(FOnProgress, value) as TSBProgressEvent; }
			remove { FOnProgress = Delegate.Remove(FOnProgress, value) as TSBProgressEvent; }
		}

		public override bool CanRead => false;

		public override bool CanSeek => false;

		public override bool CanWrite => true;

		/// <summary>
		/// Counts bytes written, digests included, not the payload sent to the destination.
		/// </summary>
		public override long Length => FWritten;

		public override long Position
		{
			get => FWritten;

			// Setting the position is ignored; the stream only appends.
			set
			{
			}
		}

		public bool ExpectFinalize { get => FExpectFinalize; set => SetExpectFinalize(value); }

		/// <summary>
		/// In the external layout these digests are left for the caller to check.
		/// </summary>
		public TElByteArrayList CachedDigests => FCachedDigests;

		/// <summary>
		/// Fits a hash to FDigestSize. Shorter output is copied to the front of a zero-filled array
		/// and longer output is cut. For example, a 32-byte hash with size 12 keeps its first 12
		/// bytes, and a 20-byte hash with size 24 gets 4 trailing zeros.
		/// </summary>
		public byte[] hnu(byte[] Value)
		{
			byte[] Result = default;
			if (FDigestSize > SBUtils.__Global.GetLength(Value))
			{
				SBUtils.__Global.SetLength(ref Result, FDigestSize);
				SBUtils.__Global.FillChar(Result, 0, (byte)SBUtils.__Global.GetLength(Result), 0);
				SBUtils.__Global.SBMove(Value, 0, Result, 0, SBUtils.__Global.GetLength(Value));
			}
			else
			{
				Result = SBUtils.__Global.CloneArray(Value, 0, FDigestSize);
			}

			return Result;
		}

		public override void Flush()
		{
		}



		/// <summary>
		/// Only a zero offset from End or Current is answered, with the byte count; every other
		/// request returns 0 and moves nothing.
		/// </summary>
		public override long Seek(long Offset, SeekOrigin Origin)
		{
			long Result;
			if (Origin == SeekOrigin.End && Offset == 0)
				Result = FWritten;
			else if (Origin == SeekOrigin.Current && Offset == 0)
				Result = FWritten;
			else
				Result = 0;
			return Result;
		}



		public override void SetLength(long Value)
		{
		}



		/// <summary>
		/// The stream is write-only, so reading always throws.
		/// </summary>
		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			throw new EElAuthenticatedDataReadStreamError("Stream is not readable");
		}



		public override void Write(byte[] Buffer, int Offset, int Count)
		{
			var lstr = this;

			// Splits each write into bytes that can be placed now and a tail that might be digest
			// bytes, so RawWrite never receives a possible digest as data. Without digests, bytes
			// go straight to the destination.
			if (FDigestsLocation != TSBAuthenticatedDataDigestsLocation.dlNone)
			{
				long digSize;
				long bnum;
				int idx;
				long spoolLen;
				long totalLen;
				long totalRemainder;
				long spoolRemainder;
				long bytesToWrite;

				// digSize is the number of trailing bytes to hold back.
				if (FDigestsLocation == TSBAuthenticatedDataDigestsLocation.dlFollowData)
					digSize = FDigestSize;
				else if (FDigestsLocation == TSBAuthenticatedDataDigestsLocation.dlSegregateMAChain)
				{
					// This is an upper bound on the trailing digest list. For example, 10 bytes
					// with 4-byte blocks and 2-byte digests hold back (2 + 1) * 2 = 6.
					bnum = (FWritten + Count) / FBlockSize;
					digSize = (bnum + 1) * FDigestSize;
				}
				else
					digSize = 0;

				spoolLen = SBUtils.__Global.GetLength(FSpool);
				totalLen = spoolLen + Count;

				if (totalLen > 0 && FDigestsLocation == TSBAuthenticatedDataDigestsLocation.dlFollowData)
				{
					// Whole block-plus-digest units can pass. Of the remainder, only the last
					// FDigestSize bytes are held, since they may be the digest of a short final
					// block. For example, with blocks of 4, digests of 2 and 9 bytes in total,
					// units give 6, the remainder of 3 exceeds 2, so 7 bytes pass and 2 are held;
					// with 7 bytes in total, the single remaining byte is held.
					totalRemainder = (totalLen) / (FBlockSize + FDigestSize) * (FBlockSize + FDigestSize);
					digSize = totalLen - totalRemainder;
					if (digSize > FDigestSize)
					{
						totalRemainder += digSize - FDigestSize;
						digSize = FDigestSize;
					}
				}
				else
				{
					// The external layout holds nothing back, so the spool and the buffer both
					// pass in full.
					totalRemainder = totalLen - digSize;
				}

				// spoolRemainder is how much of the old spool passes, bytesToWrite how many new
				// bytes are spooled, and totalRemainder how many new bytes pass directly. For
				// example, with a spool of 2, Count 7 and a hold of 2, both spool bytes pass, then
				// 5 new bytes, and the last 2 are spooled.
				if (totalRemainder > 0)
				{
					spoolRemainder = SBUtils.__Global.Min(spoolLen, totalRemainder);
					bytesToWrite = digSize - spoolLen + spoolRemainder;
					totalRemainder = Count - bytesToWrite;
				}
				else
				{
					// Nothing can pass yet, so the whole buffer is spooled.
					spoolRemainder = 0;
					bytesToWrite = Count;
					totalRemainder = 0;
				}

				if (spoolRemainder > 0)
				{
					// Spool bytes go first because they come earlier in the stream; the rest is
					// moved to the front.
					lstr.RawWrite(FSpool, 0, (int)spoolRemainder);
					SBUtils.__Global.SBMove(FSpool, (int)spoolRemainder, FSpool, 0, (int)(spoolLen - spoolRemainder));
					SBUtils.__Global.SetLength(ref FSpool, (int)(spoolLen - spoolRemainder));
				}

				idx = Offset;

				if (totalRemainder > 0)
				{
					lstr.RawWrite(Buffer, idx, (int)totalRemainder);
					idx += (int)totalRemainder;
				}

				if (bytesToWrite > 0)
					lstr.WriteToSpool(Buffer, idx, (int)bytesToWrite);
			}
			else
				FDestStream.Write(Buffer, Offset, Count);

			// Counts the raw input, including bytes still held in the spool.
			FWritten += Count;
		}
	}


	/// <summary>
	/// Error raised by TElAuthenticatedDataReadStream for reads, truncated input and digest
	/// mismatches; its constructors only pass their arguments on to ESecureBlackboxError.
	/// </summary>
	internal class EElAuthenticatedDataReadStreamError : ESecureBlackboxError {
		public EElAuthenticatedDataReadStreamError(string AMessage) : base(AMessage)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(
			AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, string AMessageFormat, string Param1) : base(
			AErrorCode, AMessageFormat, Param1)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, string AMessageFormat, int Param1) : base(
			AErrorCode, AMessageFormat, Param1)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}



		public EElAuthenticatedDataReadStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
