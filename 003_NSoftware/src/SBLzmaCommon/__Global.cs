/*
 * Finds earlier occurrences of the bytes at the current input position, for an LZ-style
 * compressor, and reports each as a (length, distance - 1) pair of uints. Input sits in a byte
 * window (bufferBase, with buffer as the current index), and positions are indexed through hash
 * heads and a cyclic "son" region that share one uint array. In single-threaded use, Construct and
 * then CreateVTable pick the hash-chain (Hc) or binary-tree (Bt) routines, Init fills the window,
 * and each GetMatches or Skip moves one byte forward; MovePos hands over to CheckLimits at
 * posLimit to rebase, slide and read more. The multithreaded variant runs a hash thread that
 * writes blocks of heads into hashBuf and a tree thread that turns them into match records in the
 * btBuf part of the same array. The consumer reads those records through MtSync semaphore and lock
 * handshakes, which are built on .NET threading primitives further down.
 */
using SBSharedResource;
using System;
namespace SBLzmaCommon
{

	#pragma warning disable 219, 649
	public partial class __Global
	{
		/// <summary>
		/// Aliases of the seek origins, so callers can use them as plain constants.
		/// </summary>
		public const TSBSzSeek SZ_SEEK_SET = TSBSzSeek.SZ_SEEK_SET;
		public const TSBSzSeek SZ_SEEK_CUR = TSBSzSeek.SZ_SEEK_CUR;
		public const TSBSzSeek SZ_SEEK_END = TSBSzSeek.SZ_SEEK_END;
		/// <summary>
		/// Result codes returned by the creation, read and thread routines below; SZ_OK is 0 and
		/// any other value is a failure that callers pass upward unchanged.
		/// </summary>
		public const int SZ_OK = 0;
		public const int SZ_ERROR_DATA = 1;
		public const int SZ_ERROR_MEM = 2;
		public const int SZ_ERROR_CRC = 3;
		public const int SZ_ERROR_UNSUPPORTED = 4;
		public const int SZ_ERROR_PARAM = 5;
		public const int SZ_ERROR_INPUT_EOF = 6;
		public const int SZ_ERROR_OUTPUT_EOF = 7;
		public const int SZ_ERROR_READ = 8;
		public const int SZ_ERROR_WRITE = 9;
		public const int SZ_ERROR_PROGRESS = 10;
		public const int SZ_ERROR_FAIL = 11;
		public const int SZ_ERROR_THREAD = 12;
		public const int SZ_ERROR_ARCHIVE = 16;
		public const int SZ_ERROR_NO_ARCHIVE = 17;
		/// <summary>
		/// kHash2Size is used as a mask (kHash2Size - 1 = 1023) to pick one of the 1024 slots of
		/// the 2-byte table at the start of the hash array.
		/// </summary>
		public const int kHash2Size = 1024;
		public const int kHash3Size = 65536;
		public const int kHash4Size = 1048576;
		/// <summary>
		/// Offsets into the shared hash array: the 3-byte table starts right after the 1024
		/// two-byte slots (kFix3HashSize), and the main table of the 4-byte finders starts at 1024
		/// + 65536 = 66560 (kFix4HashSize); kFix5HashSize adds 1048576 more.
		/// </summary>
		public const int kFix3HashSize = 1024;
		public const int kFix4HashSize = 66560;
		public const int kFix5HashSize = 1115136;
		public const int kMtCacheLineDummy = 128;
		internal const int kEmptyHashValue = 0;
		internal const uint kMaxValForNormalize = 4294967295u;
		internal const int kNormalizeStepMin = 1024;
		/// <summary>
		/// 4294966272 is 4294967296 - 1024, so ANDing with this mask rounds a value down to a
		/// multiple of kNormalizeStepMin (1024).
		/// </summary>
		internal const uint kNormalizeMask = 4294966272u;
		internal const uint kMaxHistorySize = 3758096384u;
		internal const int kStartMaxLen = 3;
		/// <summary>
		/// Polynomial that MatchFinder_Construct uses to build the 256-entry table in p.crc, which
		/// the hash calculations index by a byte value.
		/// </summary>
		internal const uint kCrcPoly = 3988292384u;
		/// <summary>
		/// Hash thread ring: 8 blocks of 8192 uints, with the block index reduced by mask 7; 8 *
		/// 8192 = 65536 = kHashBufferSize.
		/// </summary>
		internal const int kMtHashBlockSize = 8192;
		internal const int kMtHashNumBlocks = 8;
		internal const int kMtHashNumBlocksMask = 7;
		/// <summary>
		/// Tree thread ring: 64 blocks of 16384 uints, with mask 63; 64 * 16384 = 1048576 =
		/// kBtBufferSize.
		/// </summary>
		internal const int kMtBtBlockSize = 16384;
		internal const int kMtBtNumBlocks = 64;
		internal const int kMtBtNumBlocksMask = 63;
		internal const uint kMtMaxValForNormalize = 4294967295u;
		/// <summary>
		/// hashBuf holds the hash ring in its first kHashBufferSize entries and the tree ring from
		/// offset btBuf = kHashBufferSize onward.
		/// </summary>
		internal const int kHashBufferSize = 65536;
		internal const int kBtBufferSize = 1048576;

		/// <summary>
		/// Default allocator passed by ref into the Create and Free routines; it pairs SzAlloc with
		/// SzFree.
		/// </summary>
		public static ISzAlloc g_Alloc = new ISzAlloc(new TAlloc(SzAlloc), new TFree(SzFree));

		/// <summary>
		/// Allocates an array whose element type comes from t, so t must be an array type such as
		/// uint[] or byte[]. A size of 0 returns null, and callers such as LzInWindow_Create and
		/// MatchFinderMt_Create treat null as an out-of-memory result.
		/// </summary>
		public static object SzAlloc(Type t, uint size)
		{
			if (size == 0u)
			{
				return null;
			}
			return Array.CreateInstance(t.GetElementType(), new long[] { (long)size });
		}

		/// <summary>
		/// Passes the array to SetLength with length 0 through a local variable. Because the ref
		/// goes to that local, the caller's own field is not reassigned here.
		/// </summary>
		public static void SzFree(Array address)
		{
			if (address != null)
			{
				object buffer = address;
				SBUtils.__Global.SetLength(ref buffer, 0);
			}
		}

		/// <summary>
		/// The window "pointer" is an int index into bufferBase, not an address.
		/// </summary>
		public static int Inline_MatchFinder_GetPointerToCurrentPos(TElMatchFinder p)
		{
			return p.buffer;
		}

		/// <summary>
		/// Bytes read from the stream but not yet consumed by the finder; pos and streamPos are
		/// absolute counters, so the difference is the lookahead.
		/// </summary>
		public static uint Inline_MatchFinder_GetNumAvailableBytes(TElMatchFinder p)
		{
			return p.streamPos - p.pos;
		}

		/// <summary>
		/// Finished only when the stream end has been seen, every read byte has been consumed, and,
		/// for direct input, no input is left.
		/// </summary>
		public static bool Inline_MatchFinder_IsFinishedOK(TElMatchFinder p)
		{
			return p.streamEndWasReached && p.streamPos == p.pos && (p.directInput ? p.directInputRem == 0u : true);
		}

		/// <summary>
		/// With direct input the data is never copied, so it never moves. Otherwise a move is due
		/// once the room left in the block (blockSize - buffer) is no more than keepSizeAfter; for
		/// example, blockSize 1000, buffer 900 and keepSizeAfter 100 gives 100 &lt;= 100, so it
		/// moves.
		/// </summary>
		public static bool MatchFinder_NeedMove(TElMatchFinder p)
		{
			if (p.directInput)
			{
				return false;
			}
			return (uint)((int)p.blockSize - p.buffer) <= p.keepSizeAfter;
		}

		/// <summary>
		/// Object-typed form for the vtable delegate.
		/// </summary>
		public static int MatchFinder_GetPointerToCurrentPos(object p)
		{
			return (p as TElMatchFinder).buffer;
		}

		/// <summary>
		/// Slides the window: copies keepSizeBefore bytes of history plus the unread lookahead to
		/// the start of bufferBase, then sets buffer to keepSizeBefore. For example, buffer 900,
		/// keepSizeBefore 64 and lookahead 50 copy 114 bytes from index 836 to 0. pos and streamPos
		/// stay the same because they count bytes, not indices.
		/// </summary>
		public static void MatchFinder_MoveBlock(TElMatchFinder p)
		{
			int source = p.buffer;
			source -= (int)p.keepSizeBefore;
			SBUtils.__Global.SBMove(p.bufferBase, source, p.bufferBase, 0, (int)(p.streamPos - p.pos + p.keepSizeBefore));
			p.buffer = (int)p.keepSizeBefore;
		}

		/// <summary>
		/// Reads only while the stream is open and the lookahead has dropped to keepSizeAfter or
		/// below.
		/// </summary>
		public static void MatchFinder_ReadIfRequired(TElMatchFinder p)
		{
			if (p.streamEndWasReached)
			{
				return;
			}
			if (p.keepSizeAfter >= p.streamPos - p.pos)
			{
				MatchFinder_ReadBlock(p);
			}
		}

		/// <summary>
		/// Sets up an empty window, buffered (non-direct) input and default settings, then fills
		/// p.crc; p.crc must already exist with 256 entries.
		/// </summary>
		public static void MatchFinder_Construct(TElMatchFinder p)
		{
			p.bufferBase = new byte[0];
			p.directInput = false;
			MatchFinder_SetDefaultSettings(p);
			for (uint i = 0u; i < 256u; i++)
			{
				uint r = i;
				for (uint j = 0u; j < 8u; j++)
				{
					// Branch-free CRC step: when the low bit of r is 1, (r & 1) - 1 is 0 and its
					// complement is all ones, so the polynomial is XORed in; when the bit is 0,
					// the mask is 0 and r is only shifted.
					r = (r >> 1) ^ (kCrcPoly & ~((r & 1u) - 1u));
				}
				p.crc[i] = r;
			}
		}

		/// <summary>
		/// Frees the hash array, which also holds the son region, then the window buffer;
		/// LzInWindow_Free leaves a direct-input buffer alone.
		/// </summary>
		public static void MatchFinder_Free(TElMatchFinder p, ref ISzAlloc alloc)
		{
			MatchFinder_FreeThisClassMemory(p, ref alloc);
			LzInWindow_Free(p, ref alloc);
		}

		/// <summary>
		/// Rebases numItems entries starting at itemsPos by subtracting subValue. Entries at or
		/// below subValue are older than the kept history and become 0, the empty marker; for
		/// example, subValue 1024 turns 500 into 0 and 2000 into 976. The loop stops on exact
		/// equality, so numItems 0 does nothing.
		/// </summary>
		public static void MatchFinder_Normalize3(uint subValue, uint[] items, int itemsPos, uint numItems)
		{
			for (uint i = (uint)itemsPos; i != (uint)itemsPos + numItems; i++)
			{
				uint value = items[i];
				if (value <= subValue)
				{
					value = 0u;
				}
				else
				{
					value -= subValue;
				}
				items[i] = value;
			}
		}

		/// <summary>
		/// Moves the absolute counters down by the same subValue as the table entries, so every
		/// difference pos - stored position stays unchanged.
		/// </summary>
		public static void MatchFinder_ReduceOffsets(TElMatchFinder p, uint subValue)
		{
			p.posLimit = p.posLimit - subValue;
			p.pos = p.pos - subValue;
			p.streamPos = p.streamPos - subValue;
		}

		/// <summary>
		/// Hash-chain mode always uses the Hc4 routines, whatever numHashBytes is. Tree mode picks
		/// Bt2 or Bt3 for 2 or 3 hash bytes and Bt4 for any other count.
		/// </summary>
		public static void MatchFinder_CreateVTable(TElMatchFinder p, IMatchFinder vTable)
		{
			vTable.Init = new TMf_Init_Func(MatchFinder_Init);
			vTable.GetNumAvailableBytes = new TMf_GetNumAvailableBytes_Func(MatchFinder_GetNumAvailableBytes);
			vTable.GetPointerToCurrentPos = new TMf_GetPointerToCurrentPos_Func(MatchFinder_GetPointerToCurrentPos);
			if (!p.btMode)
			{
				vTable.GetMatches = new TMf_GetMatches_Func(Hc4_MatchFinder_GetMatches);
				vTable.Skip = new TMf_Skip_Func(Hc4_MatchFinder_Skip);
			}
			else if (p.numHashBytes == 2u)
			{
				vTable.GetMatches = new TMf_GetMatches_Func(Bt2_MatchFinder_GetMatches);
				vTable.Skip = new TMf_Skip_Func(Bt2_MatchFinder_Skip);
			}
			else if (p.numHashBytes == 3u)
			{
				vTable.GetMatches = new TMf_GetMatches_Func(Bt3_MatchFinder_GetMatches);
				vTable.Skip = new TMf_Skip_Func(Bt3_MatchFinder_Skip);
			}
			else
			{
				vTable.GetMatches = new TMf_GetMatches_Func(Bt4_MatchFinder_GetMatches);
				vTable.Skip = new TMf_Skip_Func(Bt4_MatchFinder_Skip);
			}
		}

		/// <summary>
		/// Clears hashSizeSum entries of the hash tables. pos and streamPos start at
		/// cyclicBufferSize rather than 0, so a cleared entry (0) gives a distance of at least
		/// cyclicBufferSize and fails every `&lt; cyclicBufferSize` window check.
		/// </summary>
		public static void MatchFinder_Init_2(TElMatchFinder p, bool readData)
		{
			uint[] hash = p.hash;
			uint hashSizeSum = p.hashSizeSum;
			for (uint i = 0u; i < hashSizeSum; i++)
			{
				hash[i] = 0u;
			}
			p.cyclicBufferPos = 0u;
			p.buffer = 0;
			p.streamPos = p.cyclicBufferSize;
			p.pos = p.streamPos;
			p.res = 0;
			p.streamEndWasReached = false;
			// The multithreaded Init passes false because its hash thread does the reading.
			if (readData)
			{
				MatchFinder_ReadBlock(p);
			}
			// Limits are computed after the read so that posLimit and lenLimit reflect the bytes
			// actually available.
			MatchFinder_SetLimits(p);
		}

		public static void MatchFinder_Init(object p)
		{
			MatchFinder_Init_2(p as TElMatchFinder, true);
		}

		/// <summary>
		/// Three-byte hash with a single head table and no 2-byte check. The previous head becomes
		/// curMatch and the current position takes its place, then the tree search runs with maxLen
		/// 2, so only matches longer than 2 are written. The return value is the number of uints
		/// written into distances.
		/// </summary>
		public static uint Bt3Zip_MatchFinder_GetMatches(TElMatchFinder p, uint[] distances)
		{
			Bt3ZipState state = default(Bt3ZipState);
			state.p = p;
			state.distances = distances;
			// GetHead returns true when fewer than 3 bytes may be matched; it has already moved
			// one position, so no matches are reported.
			if (Bt3Zip_GetHead(ref state, 3u))
			{
				return 0u;
			}
			Bt3Zip_HashCalc(ref state);
			state.curMatch = state.p.hash[state.hv];
			state.p.hash[state.hv] = state.p.pos;
			return Bt3Zip_GetMatchesRet(ref state, 0u, 2u);
		}

		/// <summary>
		/// Same head update as the tree form, but it walks the hash chain; Hc_GetMatchesSpec also
		/// links curMatch into the son slot of the current position before moving.
		/// </summary>
		public static uint Hc3Zip_MatchFinder_GetMatches(TElMatchFinder p, uint[] distances)
		{
			Hc3ZipState state = default(Hc3ZipState);
			state.p = p;
			if (Hc3Zip_GetHead(ref state, 3u))
			{
				return 0u;
			}
			Hc3Zip_HashCalc(ref state);
			uint curMatch = state.p.hash[state.hv];
			state.p.hash[state.hv] = state.p.pos;
			uint offset = (uint)Hc_GetMatchesSpec(state.p, state.lenLimit, curMatch, state.p.pos, (uint)state.p.buffer, state.p.son, state.p.cyclicBufferPos, state.p.cyclicBufferSize, state.p.cutValue, distances, 0, 2u);
			Hc3Zip_MovePos(ref state);
			return offset;
		}

		/// <summary>
		/// Updates the index for num positions without reporting matches. The do-while decrements
		/// before testing, so num must be at least 1.
		/// </summary>
		public static void Bt3Zip_MatchFinder_Skip(TElMatchFinder p, uint num)
		{
			Bt3ZipSkipState state = default(Bt3ZipSkipState);
			state.p = p;
			do
			{
				num--;
				if (!Bt3ZipSkip_GetHead(ref state, 3u))
				{
					Bt3ZipSkip_HashCalc(ref state);
					state.curMatch = state.p.hash[state.hv];
					state.p.hash[state.hv] = state.p.pos;
					Bt3ZipSkip_SkipFooter(ref state);
				}
			} while (num != 0u);
		}

		/// <summary>
		/// Hash-chain skip must still store the previous head in the son slot at cyclicBufferPos,
		/// or later chain walks would lose the link through this position.
		/// </summary>
		public static void Hc3Zip_MatchFinder_Skip(TElMatchFinder p, uint num)
		{
			Hc3ZipSkipState state = default(Hc3ZipSkipState);
			state.p = p;
			do
			{
				num--;
				if (!Hc3ZipSkip_GetHead(ref state, 3u))
				{
					Hc3ZipSkip_HashCalc(ref state);
					uint curMatch = state.p.hash[state.hv];
					state.p.hash[state.hv] = state.p.pos;
					state.p.hash[state.p.son + state.p.cyclicBufferPos] = curMatch;
					Hc3ZipSkip_MovePos(ref state);
				}
			} while (num != 0u);
		}

		/// <summary>
		/// An empty hashBuf makes MatchFinderMt_Create allocate it, and both sync objects start
		/// with nothing created.
		/// </summary>
		public static void MatchFinderMt_Construct(TElMatchFinderMt p)
		{
			p.hashBuf = new uint[0];
			MtSync_Construct(p.hashSync);
			MtSync_Construct(p.btSync);
		}

		/// <summary>
		/// Stops and joins both worker threads before hashBuf is freed, because both threads write
		/// into it.
		/// </summary>
		public static void MatchFinderMt_Destruct(TElMatchFinderMt p, ref ISzAlloc alloc)
		{
			MtSync_Destruct(p.hashSync);
			MtSync_Destruct(p.btSync);
			MatchFinderMt_FreeMem(p, ref alloc);
		}

		/// <summary>
		/// Sets up the inner finder, the shared hashBuf and the two worker threads. Any failure
		/// code is returned at once, so a caller must check it before using the object.
		/// </summary>
		public static int MatchFinderMt_Create(TElMatchFinderMt p, uint historySize, uint keepAddBufferBefore, uint matchMaxLen, uint keepAddBufferAfter, ref ISzAlloc alloc)
		{
			TElMatchFinder mf = p.MatchFinder;
			p.historySize = historySize;
			// Each tree block must hold more than four times matchMaxLen: 273 * 4 = 1092 passes,
			// while 4096 * 4 = 16384 is rejected with SZ_ERROR_PARAM.
			if (kMtBtBlockSize <= (int)(matchMaxLen * 4u))
			{
				return SZ_ERROR_PARAM;
			}
			// hashBuf is allocated once, for both rings together, and btBuf becomes the offset of
			// the tree ring (65536).
			if (p.hashBuf == null || p.hashBuf.Length == 0)
			{
				Type bufferType = p.hashBuf == null ? null : p.hashBuf.GetType();
				p.hashBuf = alloc.Alloc(bufferType, kHashBufferSize + kBtBufferSize) as uint[];
				if (p.hashBuf == null)
				{
					return SZ_ERROR_MEM;
				}
				p.btBuf = 0u;
				p.btBuf = p.btBuf + kHashBufferSize;
			}
			// Enlarges the window margins: history before the current position grows by the
			// capacity of both rings, and the lookahead grows by one hash block.
			keepAddBufferBefore += kHashBufferSize + kBtBufferSize;
			keepAddBufferAfter += kMtHashBlockSize;
			if (!MatchFinder_Create(mf, historySize, keepAddBufferBefore, matchMaxLen, keepAddBufferAfter, ref alloc))
			{
				return SZ_ERROR_MEM;
			}
			// The hash thread gets 8 block slots and the tree thread 64; if the hash thread cannot
			// be created, the tree thread is not attempted.
			int res = MtSync_Create(p.hashSync, new THREAD_FUNC_TYPE(HashThreadFunc2), p, kMtHashNumBlocks);
			if (res != SZ_OK)
			{
				return res;
			}
			return MtSync_Create(p.btSync, new THREAD_FUNC_TYPE(BtThreadFunc2), p, kMtBtNumBlocks);
		}

		/// <summary>
		/// All modes share Init, the byte count and the pointer. With 2 hash bytes there is no
		/// mixing step and GetMatches copies tree records only. With 3 bytes MixMatches2 adds
		/// 2-byte candidates. Any other count uses a 4-byte head function (the bigHash variant when
		/// set) with MixMatches3 adding 2- and 3-byte candidates.
		/// </summary>
		public static void MatchFinderMt_CreateVTable(TElMatchFinderMt p, IMatchFinder vTable)
		{
			vTable.Init = new TMf_Init_Func(MatchFinderMt_Init);
			vTable.GetNumAvailableBytes = new TMf_GetNumAvailableBytes_Func(MatchFinderMt_GetNumAvailableBytes);
			vTable.GetPointerToCurrentPos = new TMf_GetPointerToCurrentPos_Func(MatchFinderMt_GetPointerToCurrentPos);
			vTable.GetMatches = new TMf_GetMatches_Func(MatchFinderMt_GetMatches);
			if (p.MatchFinder.numHashBytes == 2u)
			{
				p.GetHeadsFunc = new TMf_GetHeads_Func(GetHeads2);
				p.MixMatchesFunc = null;
				vTable.Skip = new TMf_Skip_Func(MatchFinderMt0_Skip);
				vTable.GetMatches = new TMf_GetMatches_Func(MatchFinderMt2_GetMatches);
			}
			else if (p.MatchFinder.numHashBytes == 3u)
			{
				p.GetHeadsFunc = new TMf_GetHeads_Func(GetHeads3);
				p.MixMatchesFunc = new TMf_Mix_Matches_Func(MixMatches2);
				vTable.Skip = new TMf_Skip_Func(MatchFinderMt2_Skip);
			}
			else
			{
				if (p.MatchFinder.bigHash)
				{
					p.GetHeadsFunc = new TMf_GetHeads_Func(GetHeads4b);
				}
				else
				{
					p.GetHeadsFunc = new TMf_GetHeads_Func(GetHeads4);
				}
				p.MixMatchesFunc = new TMf_Mix_Matches_Func(MixMatches3);
				vTable.Skip = new TMf_Skip_Func(MatchFinderMt3_Skip);
			}
		}

		/// <summary>
		/// Stopping the tree sync is enough, because BtThreadFunc stops the hash sync itself before
		/// it signals that it has stopped.
		/// </summary>
		public static void MatchFinderMt_ReleaseStream(TElMatchFinderMt p)
		{
			MtSync_StopWriting(p.btSync);
		}

		/// <summary>
		/// In direct-input mode the window array is not owned by the finder, so it is left alone.
		/// </summary>
		internal static void LzInWindow_Free(TElMatchFinder p, ref ISzAlloc alloc)
		{
			if (!p.directInput)
			{
				alloc.Free(p.bufferBase);
				p.buffer = 0;
			}
		}

		/// <summary>
		/// The block size is history plus lookahead plus the reserve. A new array is allocated only
		/// when none exists or the size changed, and the result is an int flag: 1 on success, 0 on
		/// failure.
		/// </summary>
		internal static int LzInWindow_Create(TElMatchFinder p, uint keepSizeReserv, ref ISzAlloc alloc)
		{
			uint blockSize = p.keepSizeBefore + p.keepSizeAfter + keepSizeReserv;
			if (p.directInput)
			{
				p.blockSize = blockSize;
				return 1;
			}
			if (p.bufferBase == null || p.bufferBase.Length == 0 || p.blockSize != blockSize)
			{
				LzInWindow_Free(p, ref alloc);
				p.blockSize = blockSize;
				Type bufferType = p.bufferBase == null ? null : p.bufferBase.GetType();
				p.bufferBase = alloc.Alloc(bufferType, blockSize) as byte[];
			}
			return p.bufferBase != null ? 1 : 0;
		}

		/// <summary>
		/// Object-typed form for the vtable delegate.
		/// </summary>
		internal static uint MatchFinder_GetNumAvailableBytes(object p)
		{
			TElMatchFinder mf = p as TElMatchFinder;
			return mf.streamPos - mf.pos;
		}

		/// <summary>
		/// Does nothing after end of stream or after an error, so a failed read stays recorded in
		/// p.res and no later read is attempted.
		/// </summary>
		internal static void MatchFinder_ReadBlock(TElMatchFinder p)
		{
			if (p.streamEndWasReached || p.res != SZ_OK)
			{
				return;
			}
			// Direct input is never copied: streamPos moves forward over the remaining input. The
			// step is capped so that the lookahead cannot overflow a uint; for example,
			// directInputRem 5000 with no lookahead advances by 5000 and marks the end.
			if (p.directInput)
			{
				uint curSize = uint.MaxValue - (p.streamPos - p.pos);
				if (curSize > p.directInputRem)
				{
					curSize = p.directInputRem;
				}
				p.directInputRem = p.directInputRem - curSize;
				p.streamPos = p.streamPos + curSize;
				if (p.directInputRem == 0u)
				{
					p.streamEndWasReached = true;
				}
				return;
			}
			// Fills the free space at the end of the block. dest is the index just past the
			// buffered bytes (buffer + lookahead); for example, blockSize 1000, buffer 100 and
			// lookahead 20 give dest 120 and size 880.
			for (;;)
			{
				int dest = p.buffer;
				if (p.streamPos >= p.pos)
				{
					dest += (int)(p.streamPos - p.pos);
				}
				else
				{
					dest -= (int)(p.streamPos - p.pos);
				}
				uint size = (uint)((int)p.blockSize - dest);
				if (size == 0u)
				{
					return;
				}
				// The stream delegate receives its own stream object, the target array and offset,
				// and size by ref, which it updates to the count actually read.
				p.res = p.stream.Read(p.stream, p.bufferBase, (uint)dest, ref size);
				if (p.res != SZ_OK)
				{
					return;
				}
				// A read of 0 bytes marks the end of the stream.
				if (size == 0u)
				{
					p.streamEndWasReached = true;
					return;
				}
				p.streamPos = p.streamPos + size;
				// Short reads repeat until the lookahead exceeds keepSizeAfter, the block is full,
				// the stream ends or an error occurs.
				if (p.streamPos - p.pos > p.keepSizeAfter)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Moves before reading so the read has room at the end of the block.
		/// </summary>
		internal static void MatchFinder_CheckAndMoveAndRead(TElMatchFinder p)
		{
			if (MatchFinder_NeedMove(p))
			{
				MatchFinder_MoveBlock(p);
			}
			MatchFinder_ReadBlock(p);
		}

		/// <summary>
		/// cutValue 32 caps the number of candidates examined per position; the defaults are
		/// binary-tree mode, 4 hash bytes and the small hash.
		/// </summary>
		internal static void MatchFinder_SetDefaultSettings(TElMatchFinder p)
		{
			p.cutValue = 32u;
			p.btMode = true;
			p.numHashBytes = 4u;
			p.bigHash = false;
		}

		internal static void MatchFinder_FreeThisClassMemory(TElMatchFinder p, ref ISzAlloc alloc)
		{
			alloc.Free(p.hash);
		}

		/// <summary>
		/// Refuses counts whose byte size, num * 4, overflows a uint; for example, 0x40000000 wraps
		/// to 0, and 0 / 4 != num, so null is returned. The allocation itself is made in elements,
		/// not bytes.
		/// </summary>
		internal static uint[] AllocRefs(uint num, ref ISzAlloc alloc)
		{
			uint sizeInBytes = num * 4u;
			if (sizeInBytes / 4u != num)
			{
				return null;
			}
			uint[] template = new uint[0];
			return alloc.Alloc(template.GetType(), num) as uint[];
		}

		/// <summary>
		/// posLimit is pos plus the smallest of three margins: the room before pos wraps, the room
		/// before the cyclic buffer wraps, and the lookahead beyond keepSizeAfter.
		/// </summary>
		internal static void MatchFinder_SetLimits(TElMatchFinder p)
		{
			uint limit = uint.MaxValue - p.pos;
			uint limit2 = p.cyclicBufferSize - p.cyclicBufferPos;
			if (limit2 < limit)
			{
				limit = limit2;
			}
			limit2 = p.streamPos - p.pos;
			// When the lookahead is at most keepSizeAfter but not zero, the step becomes 1, so
			// CheckLimits runs after every byte and can read more; an empty lookahead gives 0.
			if (limit2 <= p.keepSizeAfter)
			{
				if (limit2 > 0u)
				{
					limit2 = 1u;
				}
			}
			else
			{
				limit2 -= p.keepSizeAfter;
			}
			if (limit2 < limit)
			{
				limit = limit2;
			}
			// Example: pos 1000, cyclicBufferSize 4096, cyclicBufferPos 4000, streamPos 1500,
			// keepSizeAfter 273 and matchMaxLen 273 give limit min(big, 96, 227) = 96 and lenLimit
			// min(500, 273) = 273.
			uint lenLimit = p.streamPos - p.pos;
			if (lenLimit > p.matchMaxLen)
			{
				lenLimit = p.matchMaxLen;
			}
			p.lenLimit = lenLimit;
			p.posLimit = p.pos + limit;
		}

		/// <summary>
		/// Subtraction binds tighter than &amp;, so (pos - historySize - 1) is rounded down to a
		/// multiple of 1024. For example, pos 0xFFFFFFFF and historySize 0x100000 give 0xFFEFFFFE,
		/// which becomes 0xFFEFFC00.
		/// </summary>
		internal static uint MatchFinder_GetSubValue(TElMatchFinder p)
		{
			return p.pos - p.historySize - 1u & kNormalizeMask;
		}

		/// <summary>
		/// Rebases all numRefs entries (the hash tables plus the son region) and the counters by
		/// the same amount, keeping every distance intact.
		/// </summary>
		internal static void MatchFinder_Normalize(TElMatchFinder p)
		{
			uint subValue = MatchFinder_GetSubValue(p);
			MatchFinder_Normalize3(subValue, p.hash, 0, p.numRefs);
			MatchFinder_ReduceOffsets(p, subValue);
		}

		/// <summary>
		/// Runs when pos reaches posLimit. It first rebases if pos has hit the uint maximum, then
		/// slides and reads if the lookahead is down to keepSizeAfter, wraps cyclicBufferPos, and
		/// finally recomputes the limits from the updated counters.
		/// </summary>
		internal static void MatchFinder_CheckLimits(TElMatchFinder p)
		{
			if (p.pos == uint.MaxValue)
			{
				MatchFinder_Normalize(p);
			}
			if (!p.streamEndWasReached && p.keepSizeAfter == p.streamPos - p.pos)
			{
				MatchFinder_CheckAndMoveAndRead(p);
			}
			if (p.cyclicBufferPos == p.cyclicBufferSize)
			{
				p.cyclicBufferPos = 0u;
			}
			MatchFinder_SetLimits(p);
		}

		/// <summary>
		/// Walks the hash chain for the position at index cur and appends (length, distance - 1)
		/// pairs to distances from offset onward, returning the index past the last one written.
		/// </summary>
		internal static int Hc_GetMatchesSpec(TElMatchFinder p, uint lenLimit, uint curMatch, uint pos, uint cur, uint son, uint _cyclicBufferPos, uint _cyclicBufferSize, uint cutValue, uint[] distances, int offset, uint maxLen)
		{
			// Links the current position to the previous head before walking, so the chain stays
			// complete even when the walk stops early.
			p.hash[son + _cyclicBufferPos] = curMatch;
			int count = offset;
			for (;;)
			{
				// delta is how far back the candidate lies. The walk ends when the cutValue budget
				// is spent or delta reaches cyclicBufferSize, which covers both old positions and
				// empty entries (0).
				uint delta = pos - curMatch;
				if (cutValue == 0u || delta >= _cyclicBufferSize)
				{
					return count;
				}
				cutValue--;
				uint match = cur;
				match -= delta;
				// Reads the next link from the son slot of the candidate; when delta passes
				// cyclicBufferPos, adding cyclicBufferSize wraps the index back into the ring.
				if (delta > _cyclicBufferPos)
				{
					curMatch = p.hash[son + _cyclicBufferPos - delta + _cyclicBufferSize];
				}
				else
				{
					curMatch = p.hash[son + _cyclicBufferPos - delta];
				}
				// Quick reject: a candidate can only beat maxLen if its byte at offset maxLen
				// matches, and byte 0 must match too. Comparison then continues from offset 1.
				if (p.bufferBase[match + maxLen] == p.bufferBase[cur + maxLen] && p.bufferBase[match] == p.bufferBase[cur])
				{
					uint len = 1u;
					for (; len != lenLimit; len++)
					{
						if (p.bufferBase[match + len] != p.bufferBase[cur + len])
						{
							break;
						}
					}
					// Only strictly longer matches are recorded, so lengths in distances increase.
					// For example, pos 5000 and curMatch 4990 give delta 10, and a 5-byte match
					// after maxLen 2 writes 5 and 9.
					if (maxLen < len)
					{
						maxLen = len;
						distances[count] = maxLen;
						count++;
						distances[count] = delta - 1u;
						count++;
						// A match of lenLimit bytes cannot be beaten, so the walk ends there.
						if (len == lenLimit)
						{
							return count;
						}
					}
				}
			}
		}

		/// <summary>
		/// The window index, absolute position and cyclic slot must advance together; at posLimit
		/// the limits are recomputed, which may also rebase, read or wrap.
		/// </summary>
		internal static void MatchFinder_MovePos(TElMatchFinder p)
		{
			p.cyclicBufferPos = p.cyclicBufferPos + 1u;
			p.buffer = p.buffer + 1;
			p.pos = p.pos + 1u;
			if (p.pos == p.posLimit)
			{
				MatchFinder_CheckLimits(p);
			}
		}

		/// <summary>
		/// Two-byte hash: the head swap gives curMatch, and maxLen 1 makes every tree match of 2 or
		/// more bytes get reported.
		/// </summary>
		internal static uint Bt2_MatchFinder_GetMatches(object pp, uint[] distances)
		{
			Bt2State state = default(Bt2State);
			state.distances = distances;
			state.p = pp as TElMatchFinder;
			if (Bt2_GetHead(ref state, 2u))
			{
				return 0u;
			}
			Bt2_HashCalc(ref state);
			state.curMatch = state.p.hash[state.hv];
			state.p.hash[state.hv] = state.p.pos;
			return Bt2_GetMatchesRet(ref state, 0u, 1u);
		}

		/// <summary>
		/// The 2-byte table sits at the start of the hash array and the 3-byte table at
		/// kFix3HashSize. d2 is the distance to the latest position sharing the 2-byte hash, and
		/// both heads are replaced by the current position.
		/// </summary>
		internal static uint Bt3_MatchFinder_GetMatches(object pp, uint[] distances)
		{
			Bt3State state = default(Bt3State);
			state.distances = distances;
			state.p = pp as TElMatchFinder;
			if (Bt3_GetHead(ref state, 3u))
			{
				return 0u;
			}
			Bt3_HashCalc(ref state);
			uint[] hash = state.p.hash;
			uint pos = state.p.pos;
			state.d2 = pos - hash[state.h2];
			state.curMatch = hash[kFix3HashSize + state.hv];
			hash[state.h2] = pos;
			hash[kFix3HashSize + state.hv] = pos;
			state.maxLen = 2u;
			uint offset = 0u;
			// The 2-byte candidate counts only if it is inside the window and its first byte
			// matches; the match is then extended from byte 2.
			if (state.d2 < state.p.cyclicBufferSize && state.p.bufferBase[state.cur - state.d2] == state.p.bufferBase[state.cur])
			{
				state.lenLimit = state.p.lenLimit;
				Bt3_UpdateMaxLen(ref state);
				state.distances[0] = state.maxLen;
				state.distances[1] = state.d2 - 1u;
				offset = 2u;
				// A candidate that already reaches lenLimit cannot be beaten, so the tree is
				// updated by SkipMatchesSpec with no output and only this pair is returned.
				if (state.maxLen == state.lenLimit)
				{
					SkipMatchesSpec(state.p, state.lenLimit, state.curMatch, state.p.pos, (uint)state.p.buffer, (int)state.p.son, state.p.cyclicBufferPos, state.p.cyclicBufferSize, state.p.cutValue);
					Bt3_MovePos(ref state);
					return offset;
				}
			}
			// The tree search starts from maxLen, so it appends only matches longer than the
			// 2-byte one.
			return Bt3_GetMatchesRet(ref state, offset, state.maxLen);
		}

		internal static uint Bt4_MatchFinder_GetMatches(object pp, uint[] distances)
		{
			Bt4State state = default(Bt4State);
			state.distances = distances;
			state.p = pp as TElMatchFinder;
			if (Bt4_GetHead(ref state, 4u))
			{
				return 0u;
			}
			Bt4_HashCalc(ref state);
			uint[] hash = state.p.hash;
			uint pos = state.p.pos;
			state.d2 = pos - hash[state.h2];
			// d3 is the distance to the latest position sharing the 3-byte hash; all three heads
			// now point to the current position.
			uint d3 = pos - hash[kFix3HashSize + state.h3];
			state.curMatch = hash[kFix4HashSize + state.hv];
			hash[state.h2] = pos;
			hash[kFix3HashSize + state.h3] = pos;
			hash[kFix4HashSize + state.hv] = pos;
			state.maxLen = 0u;
			uint offset = 0u;
			// The 2-byte candidate gives a pair of length 2 at distances[0..1].
			if (state.d2 < state.p.cyclicBufferSize && state.p.bufferBase[state.cur - state.d2] == state.p.bufferBase[state.cur])
			{
				state.maxLen = 2u;
				state.distances[0] = 2u;
				state.distances[1] = state.d2 - 1u;
				offset = 2u;
			}
			// The 3-byte candidate is skipped when it is the same position as the 2-byte one.
			// Otherwise its distance goes in the next pair, with the length filled in later, and
			// d2 takes its value so the extension measures this candidate.
			if (state.d2 != d3 && d3 < state.p.cyclicBufferSize && state.p.bufferBase[state.cur - d3] == state.p.bufferBase[state.cur])
			{
				state.maxLen = 3u;
				state.distances[offset + 1u] = d3 - 1u;
				offset += 2u;
				state.d2 = d3;
			}
			// Extends the last candidate found and writes its real length into that pair's length
			// slot. For example, a 2-byte candidate that extends to 5 bytes leaves distances = [5,
			// d2 - 1].
			if (offset != 0u)
			{
				Bt4_UpdateMaxLen(ref state);
				state.distances[offset - 2u] = state.maxLen;
				if (state.maxLen == state.lenLimit)
				{
					SkipMatchesSpec(state.p, state.lenLimit, state.curMatch, state.p.pos, (uint)state.p.buffer, (int)state.p.son, state.p.cyclicBufferPos, state.p.cyclicBufferSize, state.p.cutValue);
					Bt4_MovePos(ref state);
					return offset;
				}
			}
			// The tree search starts at 3 or more, so it adds only matches longer than the ones
			// already found.
			if (state.maxLen < 3u)
			{
				state.maxLen = 3u;
			}
			return Bt4_GetMatchesRet(ref state, offset, state.maxLen);
		}

		/// <summary>
		/// Hash-chain form of the 4-byte finder, with the same 2- and 3-byte candidate steps as
		/// Bt4.
		/// </summary>
		internal static uint Hc4_MatchFinder_GetMatches(object pp, uint[] distances)
		{
			Hc4State state = default(Hc4State);
			state.p = pp as TElMatchFinder;
			if (Hc4_GetHead(ref state, 4u))
			{
				return 0u;
			}
			Hc4_HashCalc(ref state);
			uint[] hash = state.p.hash;
			uint pos = state.p.pos;
			state.d2 = pos - hash[state.h2];
			uint d3 = pos - hash[kFix3HashSize + state.h3];
			uint curMatch = hash[kFix4HashSize + state.hv];
			hash[state.h2] = pos;
			hash[kFix3HashSize + state.h3] = pos;
			hash[kFix4HashSize + state.hv] = pos;
			state.maxLen = 0u;
			uint offset = 0u;
			if (state.d2 < state.p.cyclicBufferSize && state.p.bufferBase[state.cur - state.d2] == state.p.bufferBase[state.cur])
			{
				state.maxLen = 2u;
				distances[0] = 2u;
				distances[1] = state.d2 - 1u;
				offset = 2u;
			}
			if (state.d2 != d3 && d3 < state.p.cyclicBufferSize && state.p.bufferBase[state.cur - d3] == state.p.bufferBase[state.cur])
			{
				state.maxLen = 3u;
				distances[offset + 1u] = d3 - 1u;
				offset += 2u;
				state.d2 = d3;
			}
			if (offset != 0u)
			{
				Hc4_UpdateMaxLen(ref state);
				distances[offset - 2u] = state.maxLen;
				// Even when the search stops early, the previous head must be linked into the son
				// slot before moving, to keep the chain whole.
				if (state.maxLen == state.lenLimit)
				{
					state.p.hash[state.p.son + state.p.cyclicBufferPos] = curMatch;
					Hc4_MovePos(ref state);
					return offset;
				}
			}
			if (state.maxLen < 3u)
			{
				state.maxLen = 3u;
			}
			// The chain walk appends after the candidate pairs, starting from offset.
			offset = (uint)Hc_GetMatchesSpec(state.p, state.lenLimit, curMatch, state.p.pos, (uint)state.p.buffer, state.p.son, state.p.cyclicBufferPos, state.p.cyclicBufferSize, state.p.cutValue, distances, (int)offset, state.maxLen);
			Hc4_MovePos(ref state);
			return offset;
		}

		/// <summary>
		/// Each position needs at least 2 allowed bytes to be indexed; num must be at least 1.
		/// </summary>
		internal static void Bt2_MatchFinder_Skip(object pp, uint num)
		{
			Bt2SkipState state = default(Bt2SkipState);
			state.p = pp as TElMatchFinder;
			do
			{
				num--;
				if (!Bt2Skip_GetHead(ref state, 2u))
				{
					Bt2Skip_HashCalc(ref state);
					state.curMatch = state.p.hash[state.hv];
					state.p.hash[state.hv] = state.p.pos;
					Bt2Skip_SkipFooter(ref state);
				}
			} while (num != 0u);
		}

		/// <summary>
		/// Updates both the 2-byte and 3-byte heads so later lookups see every skipped position.
		/// </summary>
		internal static void Bt3_MatchFinder_Skip(object pp, uint num)
		{
			Bt3SkipState state = default(Bt3SkipState);
			state.p = pp as TElMatchFinder;
			do
			{
				num--;
				if (!Bt3Skip_GetHead(ref state, 3u))
				{
					Bt3Skip_HashCalc(ref state);
					uint[] hash = state.p.hash;
					state.curMatch = hash[kFix3HashSize + state.hv];
					hash[state.h2] = state.p.pos;
					hash[kFix3HashSize + state.hv] = state.p.pos;
					Bt3Skip_SkipFooter(ref state);
				}
			} while (num != 0u);
		}

		/// <summary>
		/// Updates the 2-, 3- and 4-byte heads for every skipped position, then calls
		/// SkipMatchesSpec for the tree.
		/// </summary>
		internal static void Bt4_MatchFinder_Skip(object pp, uint num)
		{
			Bt4SkipState state = default(Bt4SkipState);
			state.p = pp as TElMatchFinder;
			do
			{
				num--;
				if (!Bt4Skip_GetHead(ref state, 4u))
				{
					Bt4Skip_HashCalc(ref state);
					uint[] hash = state.p.hash;
					state.curMatch = hash[kFix4HashSize + state.hv];
					hash[state.h2] = state.p.pos;
					hash[kFix3HashSize + state.h3] = state.p.pos;
					hash[kFix4HashSize + state.hv] = state.p.pos;
					Bt4Skip_SkipFooter(ref state);
				}
			} while (num != 0u);
		}

		/// <summary>
		/// Updates all three head tables and links the son slot, as Hc4_MatchFinder_GetMatches
		/// does, without walking the chain.
		/// </summary>
		internal static void Hc4_MatchFinder_Skip(object pp, uint num)
		{
			Hc4SkipState state = default(Hc4SkipState);
			state.p = pp as TElMatchFinder;
			do
			{
				num--;
				if (!Hc4Skip_GetHead(ref state, 4u))
				{
					Hc4Skip_HashCalc(ref state);
					uint[] hash = state.p.hash;
					uint curMatch = hash[kFix4HashSize + state.hv];
					hash[state.h2] = state.p.pos;
					hash[kFix3HashSize + state.h3] = state.p.pos;
					hash[kFix4HashSize + state.hv] = state.p.pos;
					state.p.hash[state.p.son + state.p.cyclicBufferPos] = curMatch;
					Hc4Skip_MovePos(ref state);
				}
			} while (num != 0u);
		}

		/// <summary>
		/// Uses the last Win32 error code, but maps 0 to 1 so that a failure never reads as
		/// success, since 0 means OK in these wrappers.
		/// </summary>
		internal static int GetError()
		{
			int error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
			if (error == 0)
			{
				error = 1;
			}
			return error;
		}

		/// <summary>
		/// A created object maps to 0, meaning success.
		/// </summary>
		internal static int HandleToWRes(object h)
		{
			return h != null ? 0 : GetError();
		}

		/// <summary>
		/// Maps a true result (1) to 0 and anything else to an error code.
		/// </summary>
		internal static int BOOLToWRes(uint v)
		{
			return v == 1u ? 0 : GetError();
		}

		internal static int HandlePtr_Close(System.Threading.WaitHandle p)
		{
			if (p != null)
			{
				p.Dispose();
			}
			return 0;
		}

		/// <summary>
		/// Blocks until the handle is signaled; callers in this file ignore the result.
		/// </summary>
		internal static int Handle_WaitObject(System.Threading.WaitHandle h)
		{
			return h.WaitOne() ? 1 : 0;
		}

		/// <summary>
		/// Nothing to do: the semaphore object is made in Semaphore_Create.
		/// </summary>
		internal static void Semaphore_Construct(ref TElSemaphore p)
		{
		}

		internal static void Semaphore_Close(ref TElSemaphore p)
		{
			p = null;
		}

		internal static int Semaphore_Wait(ref TElSemaphore p)
		{
			p.Wait();
			return 0;
		}

		/// <summary>
		/// The initial count is applied by one Release call with initCount; maxCount is not used.
		/// </summary>
		internal static int Semaphore_Create(ref TElSemaphore p, uint initCount, uint maxCount)
		{
			p = new TElSemaphore();
			if (initCount != 0u)
			{
				p.Release((int)initCount);
			}
			return HandleToWRes(p);
		}

		/// <summary>
		/// The count is read before the release, so previousCount holds the value before this call.
		/// </summary>
		internal static int Semaphore_Release(ref TElSemaphore p, int releaseCount, ref int previousCount)
		{
			previousCount = p.Count;
			p.Release(releaseCount);
			return 0;
		}

		internal static int Semaphore_ReleaseN(ref TElSemaphore p, uint num)
		{
			p.Release((int)num);
			return 0;
		}

		internal static int Semaphore_Release1(ref TElSemaphore p)
		{
			p.Release(1);
			return 0;
		}

		/// <summary>
		/// Any object can serve as a Monitor lock, so a new plain object is the critical section.
		/// </summary>
		internal static int CriticalSection_Init(ref object p)
		{
			p = new object();
			return 0;
		}

		internal static void CriticalSection_Delete(ref object p)
		{
		}

		/// <summary>
		/// Monitor ownership belongs to one thread, so Enter and Leave for a lock must run on the
		/// same thread; GetNextBlock enters and later leaves on the consumer's thread.
		/// </summary>
		internal static void CriticalSection_Enter(ref object p)
		{
			System.Threading.Monitor.Enter(p);
		}

		internal static void CriticalSection_Leave(ref object p)
		{
			System.Threading.Monitor.Exit(p);
		}

		internal static void Thread_Construct(ref TElLZFindThread p)
		{
		}

		/// <summary>
		/// Wraps the worker delegate and its argument in a TElLZFindThread; a non-null result
		/// counts as success.
		/// </summary>
		internal static int Thread_Create(ref TElLZFindThread p, THREAD_FUNC_TYPE func, object params1)
		{
			p = new TElLZFindThread(func, params1, false);
			return HandleToWRes(p);
		}

		internal static int Thread_Wait(ref TElLZFindThread p)
		{
			p.WaitFor();
			return 0;
		}

		internal static bool Thread_WasCreated(ref TElLZFindThread p)
		{
			return p != null;
		}

		/// <summary>
		/// Called by MtSync_Destruct only after Thread_Wait has returned.
		/// </summary>
		internal static void Thread_Close(ref TElLZFindThread p)
		{
			p.Terminate();
		}

		/// <summary>
		/// Events start as null, and Event_IsCreated tests for that.
		/// </summary>
		internal static void Event_Construct(ref object p)
		{
			p = null;
		}

		internal static bool Event_IsCreated(object p)
		{
			return p != null;
		}

		internal static void Event_Close(object p)
		{
			HandlePtr_Close(p as System.Threading.WaitHandle);
		}

		internal static int Event_Wait(object p)
		{
			return Handle_WaitObject(p as System.Threading.WaitHandle);
		}

		/// <summary>
		/// Manual-reset events stay signaled until reset, while auto-reset events wake one waiter
		/// and clear. MtSync_Create2 only creates the auto-reset kind, not signaled.
		/// </summary>
		internal static int Event_Create(ref object p, bool manualReset, bool signaled)
		{
			if (manualReset)
			{
				p = new System.Threading.ManualResetEvent(signaled);
			}
			else
			{
				p = new System.Threading.AutoResetEvent(signaled);
			}
			return HandleToWRes(p);
		}

		internal static int Event_Set(object p)
		{
			return BOOLToWRes((p as System.Threading.AutoResetEvent).Set() ? 1u : 0u);
		}

		internal static int Event_Reset(object p)
		{
			return BOOLToWRes((p as System.Threading.AutoResetEvent).Reset() ? 1u : 0u);
		}

		internal static int ManualResetEvent_Create(ref object p, bool signaled)
		{
			return Event_Create(ref p, true, signaled);
		}

		internal static int AutoResetEvent_Create(ref object p, bool signaled)
		{
			return Event_Create(ref p, false, signaled);
		}

		internal static int ManualResetEvent_CreateNotSignaled(ref object p)
		{
			return ManualResetEvent_Create(ref p, false);
		}

		internal static int AutoResetEvent_CreateNotSignaled(ref object p)
		{
			return AutoResetEvent_Create(ref p, false);
		}

		/// <summary>
		/// Clears the flags and handle slots; the real objects are made by MtSync_Create2.
		/// </summary>
		internal static void MtSync_Construct(TElMtSync p)
		{
			p.wasCreated = false;
			p.csWasInitialized = false;
			p.csWasEntered = false;
			Thread_Construct(ref p.thread);
			Event_Construct(ref p.canStart);
			Event_Construct(ref p.wasStarted);
			Event_Construct(ref p.wasStopped);
			Semaphore_Construct(ref p.freeSemaphore);
			Semaphore_Construct(ref p.filledSemaphore);
		}

		/// <summary>
		/// Consumer side of one block ring: gives back the previous block, then waits for the next
		/// filled one. On return the sync lock is held, and the worker that slides the window must
		/// take this lock too, so the data cannot shift while the block is read.
		/// </summary>
		internal static void MtSync_GetNextBlock(TElMtSync p)
		{
			// The first call after a stop starts the worker: it clears the flags, releases
			// canStart and waits for wasStarted. numProcessedBlocks becomes 1, counting the block
			// about to be taken.
			if (p.needStart)
			{
				p.numProcessedBlocks = 1u;
				p.needStart = false;
				p.stopWriting = false;
				p.exitt = false;
				Event_Reset(p.wasStarted);
				Event_Reset(p.wasStopped);
				Event_Set(p.canStart);
				Event_Wait(p.wasStarted);
			}
			else
			{
				// Later calls drop the lock held since the previous block, count it, and return
				// one free slot to the worker.
				CriticalSection_Leave(ref p.cs);
				p.csWasEntered = false;
				p.numProcessedBlocks = p.numProcessedBlocks + 1u;
				Semaphore_Release1(ref p.freeSemaphore);
			}
			Semaphore_Wait(ref p.filledSemaphore);
			CriticalSection_Enter(ref p.cs);
			p.csWasEntered = true;
		}

		/// <summary>
		/// Stops the worker and brings the semaphores back to their starting counts. It does
		/// nothing if no thread exists or the worker is already idle.
		/// </summary>
		internal static void MtSync_StopWriting(TElMtSync p)
		{
			uint myNumBlocks = p.numProcessedBlocks;
			if (!Thread_WasCreated(ref p.thread) || p.needStart)
			{
				return;
			}
			p.stopWriting = true;
			// Drops the lock this side may be holding so the worker can finish its block.
			if (p.csWasEntered)
			{
				CriticalSection_Leave(ref p.cs);
				p.csWasEntered = false;
			}
			// An extra free slot lets a worker blocked on freeSemaphore run on until it sees
			// stopWriting and signals wasStopped.
			Semaphore_Release1(ref p.freeSemaphore);
			Event_Wait(p.wasStopped);
			// The worker stored in numProcessedBlocks how many blocks it produced. Each one not
			// yet taken is consumed and returned; for example, 3 taken and 5 produced means two
			// passes.
			for (; myNumBlocks != p.numProcessedBlocks; myNumBlocks++)
			{
				Semaphore_Wait(ref p.filledSemaphore);
				Semaphore_Release1(ref p.freeSemaphore);
			}
			// The next GetNextBlock will restart the worker.
			p.needStart = true;
		}

		/// <summary>
		/// Stops the worker, sets exitt and wakes it through canStart if it is idle, so that it
		/// returns and the thread can be joined.
		/// </summary>
		internal static void MtSync_Destruct(TElMtSync p)
		{
			if (Thread_WasCreated(ref p.thread))
			{
				MtSync_StopWriting(p);
				p.exitt = true;
				if (p.needStart)
				{
					Event_Set(p.canStart);
				}
				Thread_Wait(ref p.thread);
				Thread_Close(ref p.thread);
			}
			if (p.csWasInitialized)
			{
				CriticalSection_Delete(ref p.cs);
				p.csWasInitialized = false;
			}
			Event_Close(p.canStart);
			Event_Close(p.wasStarted);
			Event_Close(p.wasStopped);
			Semaphore_Close(ref p.freeSemaphore);
			Semaphore_Close(ref p.filledSemaphore);
			p.wasCreated = false;
		}

		/// <summary>
		/// Does nothing if already created. Any failing step returns SZ_ERROR_THREAD and leaves
		/// partly built state, which MtSync_Create tears down.
		/// </summary>
		internal static int MtSync_Create2(TElMtSync p, THREAD_FUNC_TYPE startAddress, object obj, uint numBlocks)
		{
			if (p.wasCreated)
			{
				return SZ_OK;
			}
			int res = SZ_ERROR_THREAD;
			if (CriticalSection_Init(ref p.cs) != 0)
			{
				return res;
			}
			p.csWasInitialized = true;
			if (AutoResetEvent_CreateNotSignaled(ref p.canStart) != 0)
			{
				return res;
			}
			if (AutoResetEvent_CreateNotSignaled(ref p.wasStarted) != 0)
			{
				return res;
			}
			if (AutoResetEvent_CreateNotSignaled(ref p.wasStopped) != 0)
			{
				return res;
			}
			// freeSemaphore starts at numBlocks and filledSemaphore at 0, so the worker can run up
			// to numBlocks blocks ahead of the consumer.
			if (Semaphore_Create(ref p.freeSemaphore, numBlocks, numBlocks + 1u) != 0)
			{
				return res;
			}
			if (Semaphore_Create(ref p.filledSemaphore, 0u, numBlocks + 1u) != 0)
			{
				return res;
			}
			// needStart is set before the thread exists, so the worker waits on canStart until the
			// first GetNextBlock.
			p.needStart = true;
			if (Thread_Create(ref p.thread, startAddress, obj) != 0)
			{
				return res;
			}
			p.wasCreated = true;
			return SZ_OK;
		}

		/// <summary>
		/// Builds the sync objects and the worker thread; on any failure it destructs whatever was
		/// built.
		/// </summary>
		internal static int MtSync_Create(TElMtSync p, THREAD_FUNC_TYPE startAddress, object obj, uint numBlocks)
		{
			int res = MtSync_Create2(p, startAddress, obj, numBlocks);
			if (res != SZ_OK)
			{
				MtSync_Destruct(p);
			}
			return res;
		}

		internal static void MtSync_Init(TElMtSync p)
		{
			// Makes the next GetNextBlock perform the start handshake.
			p.needStart = true;
		}

		/// <summary>
		/// Hash thread body: each pass of the outer loop is one start-to-stop run, and the inner
		/// loop fills hash blocks until stopWriting or exitt is seen.
		/// </summary>
		internal static void HashThreadFunc(TElMatchFinderMt mt)
		{
			TElMtSync sync = mt.hashSync;
			for (;;)
			{
				uint blockIndex = 0u;
				Event_Wait(sync.canStart);
				Event_Set(sync.wasStarted);
				for (;;)
				{
					if (sync.exitt)
					{
						return;
					}
					if (sync.stopWriting)
					{
						sync.numProcessedBlocks = blockIndex;
						Event_Set(sync.wasStopped);
						break;
					}
					TElMatchFinder mf = mt.MatchFinder;
					// Slides the window while holding both locks, so neither the tree thread nor
					// the consumer reads bytes as they move. Their own window indices are then
					// shifted back by the same amount; for example, buffer 900 becoming 64 shifts
					// them by 836.
					if (MatchFinder_NeedMove(mf))
					{
						CriticalSection_Enter(ref mt.btSync.cs);
						CriticalSection_Enter(ref mt.hashSync.cs);
						int beforePtr = Inline_MatchFinder_GetPointerToCurrentPos(mf);
						MatchFinder_MoveBlock(mf);
						uint offset = (uint)(beforePtr - Inline_MatchFinder_GetPointerToCurrentPos(mf));
						mt.pointerToCurPos = mt.pointerToCurPos - offset;
						mt.buffer = mt.buffer - offset;
						CriticalSection_Leave(ref mt.btSync.cs);
						CriticalSection_Leave(ref mt.hashSync.cs);
					}
					else
					{
						// Waits for a free slot, reads input if needed, then rebases the counters
						// and the main hash table so that pos becomes historySize + 1. The fixed
						// 2- and 3-byte tables are not touched here.
						Semaphore_Wait(ref sync.freeSemaphore);
						MatchFinder_ReadIfRequired(mf);
						uint subValue = mf.pos - mf.historySize - 1u;
						MatchFinder_ReduceOffsets(mf, subValue);
						MatchFinder_Normalize3(subValue, mf.hash, (int)mf.fixedHashSize, mf.hashMask + 1u);
						// Block layout: slot (blockIndex & 7) * 8192 holds the used uint count at
						// [0], the available bytes at [1], then one head per position.
						int heads = ((int)blockIndex & kMtHashNumBlocksMask) * kMtHashBlockSize;
						blockIndex++;
						uint num = mf.streamPos - mf.pos;
						mt.hashBuf[heads] = 2u;
						mt.hashBuf[heads + 1] = num;
						// Only positions with numHashBytes bytes ahead can be hashed, capped to
						// fill the block. For example, a lookahead of 100000 with 4 hash bytes
						// gives 99997, capped to 8190, so [0] becomes 8192; a lookahead of 3 gives
						// no heads and [0] stays 2.
						if (num >= mf.numHashBytes)
						{
							num = num - mf.numHashBytes + 1u;
							if (num > kMtHashBlockSize - 2)
							{
								num = kMtHashBlockSize - 2;
							}
							mt.GetHeadsFunc(mf.bufferBase, mf.buffer, mf.pos, mf.hash, mf.fixedHashSize, mf.hashMask, mt.hashBuf, heads + 2, num, mf.crc);
							mt.hashBuf[heads] = mt.hashBuf[heads] + num;
						}
						// pos and buffer pass over the hashed positions; when too few bytes remain
						// to hash, they pass over that whole short tail.
						mf.pos = mf.pos + num;
						mf.buffer = mf.buffer + (int)num;
						Semaphore_Release1(ref sync.filledSemaphore);
					}
				}
			}
		}

		/// <summary>
		/// Reads the header of the next hash block: slot (numProcessedBlocks - 1) &amp; 7 matches
		/// the writer's blockIndex &amp; 7, because both count blocks from the same start.
		/// </summary>
		internal static void MatchFinderMt_GetNextBlock_Hash(TElMatchFinderMt p)
		{
			MtSync_GetNextBlock(p.hashSync);
			p.hashBufPos = (p.hashSync.numProcessedBlocks - 1u & kMtHashNumBlocksMask) * kMtHashBlockSize;
			p.hashBufPosLimit = p.hashBufPos;
			p.hashBufPosLimit = p.hashBufPosLimit + p.hashBuf[p.hashBufPos];
			p.hashBufPos = p.hashBufPos + 1u;
			p.hashNumAvail = p.hashBuf[p.hashBufPos];
			p.hashBufPos = p.hashBufPos + 1u;
		}

		/// <summary>
		/// Fills one tree block starting at distances[i]: [i] gets the used uint count, [i + 1] the
		/// available bytes, then one record per position, holding a count of pair uints followed by
		/// the pairs.
		/// </summary>
		internal static void BtGetMatches(TElMatchFinderMt p, uint[] distances, uint i)
		{
			// New positions start only while matchMaxLen * 2 uints of room are left below the
			// block size.
			uint limit = kMtBtBlockSize - p.matchMaxLen * 2u;
			uint curPos = 2u;
			uint numProcessed = 0u;
			distances[i + 1u] = p.hashNumAvail;
			while (curPos < limit)
			{
				if (p.hashBufPos == p.hashBufPosLimit)
				{
					MatchFinderMt_GetNextBlock_Hash(p);
					distances[i + 1u] = numProcessed + p.hashNumAvail;
					// If the new hash block still has enough bytes, processing continues.
					// Otherwise the stream is near its end: each remaining byte gets an empty
					// record (0) and the block is closed; for example, curPos 100 with 3 bytes
					// left sets [i] to 103.
					if (p.hashNumAvail >= p.numHashBytes)
					{
						continue;
					}
					distances[i] = curPos + p.hashNumAvail;
					i += curPos;
					while (p.hashNumAvail != 0u)
					{
						distances[i] = 0u;
						i++;
						p.hashNumAvail = p.hashNumAvail - 1u;
					}
					return;
				}
				else
				{
					// One batch is bounded by the heads left in the hash block, by the positions
					// that still have lenLimit bytes ahead, and by the slots left before the
					// cyclic buffer wraps, so the wrap happens only between batches.
					uint size = p.hashBufPosLimit - p.hashBufPos;
					uint lenLimit = p.matchMaxLen;
					uint pos = p.pos;
					uint cyclicBufferPos = p.cyclicBufferPos;
					if (lenLimit >= p.hashNumAvail)
					{
						lenLimit = p.hashNumAvail;
					}
					uint size2 = p.hashNumAvail - lenLimit + 1u;
					if (size2 < size)
					{
						size = size2;
					}
					size2 = p.cyclicBufferSize - cyclicBufferPos;
					if (size2 < size)
					{
						size = size2;
					}
					while (curPos < limit && size != 0u)
					{
						// curMatch is pos minus the head value from the hash block. The call
						// returns the index past its output, so num counts the record's count slot
						// plus its pair uints, and the count slot receives num - 1.
						uint num = (uint)(GetMatchesSpec1(p.MatchFinder, lenLimit, pos - p.hashBuf[p.hashBufPos], pos, p.buffer, p.son, cyclicBufferPos, p.cyclicBufferSize, p.cutValue, distances, (int)(i + curPos + 1u), p.numHashBytes - 1u) - (int)(i + curPos));
						p.hashBufPos = p.hashBufPos + 1u;
						distances[i + curPos] = num - 1u;
						curPos += num;
						cyclicBufferPos++;
						pos++;
						p.buffer = p.buffer + 1u;
						size--;
					}
					// Consumed bytes are counted once per batch, and the cyclic slot wraps to 0 at
					// the end of the ring.
					numProcessed += pos - p.pos;
					p.hashNumAvail = p.hashNumAvail - (pos - p.pos);
					p.pos = pos;
					if (cyclicBufferPos == p.cyclicBufferSize)
					{
						cyclicBufferPos = 0u;
					}
					p.cyclicBufferPos = cyclicBufferPos;
				}
			}
			distances[i] = curPos;
		}

		/// <summary>
		/// Holds the hash sync lock while building, because the hash thread takes the same lock
		/// before sliding the window. The lock is skipped when that sync has not started.
		/// </summary>
		internal static void BtFillBlock(TElMatchFinderMt p, uint globalBlockIndex)
		{
			TElMtSync sync = p.hashSync;
			if (!sync.needStart)
			{
				CriticalSection_Enter(ref sync.cs);
				sync.csWasEntered = true;
			}
			BtGetMatches(p, p.hashBuf, p.btBuf + (globalBlockIndex & kMtBtNumBlocksMask) * kMtBtBlockSize);
			// Rebases the tree region of 2 * cyclicBufferSize entries so pos becomes
			// cyclicBufferSize; for example, pos 70000 with a buffer size of 65536 subtracts 4464.
			uint subValue = p.pos - p.cyclicBufferSize;
			MatchFinder_Normalize3(subValue, p.hash, (int)p.son, p.cyclicBufferSize * 2u);
			p.pos = p.pos - subValue;
			if (!sync.needStart)
			{
				CriticalSection_Leave(ref sync.cs);
				sync.csWasEntered = false;
			}
		}

		/// <summary>
		/// Tree thread body, with the same structure as the hash thread. Because it is the consumer
		/// of the hash ring, it stops the hash sync before signaling wasStopped.
		/// </summary>
		internal static void BtThreadFunc(TElMatchFinderMt mt)
		{
			TElMtSync sync = mt.btSync;
			for (;;)
			{
				uint blockIndex = 0u;
				Event_Wait(sync.canStart);
				Event_Set(sync.wasStarted);
				for (;;)
				{
					if (sync.exitt)
					{
						return;
					}
					if (sync.stopWriting)
					{
						sync.numProcessedBlocks = blockIndex;
						MtSync_StopWriting(mt.hashSync);
						Event_Set(sync.wasStopped);
						break;
					}
					Semaphore_Wait(ref sync.freeSemaphore);
					BtFillBlock(mt, blockIndex);
					blockIndex++;
					Semaphore_Release1(ref sync.filledSemaphore);
				}
			}
		}

		/// <summary>
		/// hashBuf holds both rings, so one free releases them.
		/// </summary>
		internal static void MatchFinderMt_FreeMem(TElMatchFinderMt p, ref ISzAlloc alloc)
		{
			alloc.Free(p.hashBuf);
		}

		/// <summary>
		/// Adapts the worker to the thread delegate signature; the return value is always 0.
		/// </summary>
		internal static uint HashThreadFunc2(object p)
		{
			HashThreadFunc(p as TElMatchFinderMt);
			return 0u;
		}

		internal static uint BtThreadFunc2(object p)
		{
			BtThreadFunc(p as TElMatchFinderMt);
			return 0u;
		}

		/// <summary>
		/// Resets read positions, then prepares the inner finder without reading, because the hash
		/// thread reads. It copies the finder's fields into p for the tree thread to use.
		/// </summary>
		internal static void MatchFinderMt_Init(object pp)
		{
			TElMatchFinderMt p = pp as TElMatchFinderMt;
			TElMatchFinder mf = p.MatchFinder;
			p.btBufPos = 0u;
			p.btBufPosLimit = 0u;
			p.hashBufPos = 0u;
			p.hashBufPosLimit = 0u;
			MatchFinder_Init_2(mf, false);
			p.pointerToCurPos = (uint)Inline_MatchFinder_GetPointerToCurrentPos(mf);
			p.btNumAvailBytes = 0u;
			// lzPos starts at historySize + 1, so the smallest accepted match position, lzPos -
			// historySize, is 1 and cleared entries (0) are rejected.
			p.lzPos = p.historySize + 1u;
			p.hash = mf.hash;
			p.fixedHashSize = mf.fixedHashSize;
			p.crc = mf.crc;
			p.son = mf.son;
			p.matchMaxLen = mf.matchMaxLen;
			p.numHashBytes = mf.numHashBytes;
			p.pos = mf.pos;
			p.buffer = (uint)mf.buffer;
			p.cyclicBufferPos = mf.cyclicBufferPos;
			p.cyclicBufferSize = mf.cyclicBufferSize;
			p.cutValue = mf.cutValue;
		}

		/// <summary>
		/// Rebases the fixed 2- and 3-byte tables, which the consumer thread updates through lzPos,
		/// so lzPos returns to historySize + 1.
		/// </summary>
		internal static void MatchFinderMt_Normalize(TElMatchFinderMt p)
		{
			MatchFinder_Normalize3(p.lzPos - p.historySize - 1u, p.hash, 0, p.fixedHashSize);
			p.lzPos = p.historySize + 1u;
		}

		/// <summary>
		/// Takes the next tree block and reads its used count and available bytes.
		/// </summary>
		internal static void MatchFinderMt_GetNextBlock_Bt(TElMatchFinderMt p)
		{
			MtSync_GetNextBlock(p.btSync);
			uint blockIndex = p.btSync.numProcessedBlocks - 1u & kMtBtNumBlocksMask;
			p.btBufPos = blockIndex * kMtBtBlockSize;
			p.btBufPosLimit = p.btBufPos;
			p.btBufPosLimit = p.btBufPosLimit + p.hashBuf[p.btBuf + p.btBufPos];
			p.btBufPos = p.btBufPos + 1u;
			p.btNumAvailBytes = p.hashBuf[p.btBuf + p.btBufPos];
			p.btBufPos = p.btBufPos + 1u;
			// Every record is at least one uint, so a block covers fewer than kMtBtBlockSize
			// positions; rebasing within that distance of the uint maximum keeps lzPos from
			// wrapping.
			if (p.lzPos >= kMtMaxValForNormalize - (uint)kMtBtBlockSize)
			{
				MatchFinderMt_Normalize(p);
			}
		}

		internal static int MatchFinderMt_GetPointerToCurrentPos(object p)
		{
			return (int)(p as TElMatchFinderMt).pointerToCurPos;
		}

		/// <summary>
		/// May block to take the next tree block when the current one is used up. It returns the
		/// bytes still available, counting the current position.
		/// </summary>
		internal static uint MatchFinderMt_GetNumAvailableBytes(object pp)
		{
			MtAvailState state = default(MtAvailState);
			state.p = pp as TElMatchFinderMt;
			MtAvail_GetNextBlockIfNeeded(ref state);
			return state.p.btNumAvailBytes;
		}

		/// <summary>
		/// Adds a 2-byte candidate from the fixed table, accepted if it is no older than
		/// matchMinPos and its first byte matches.
		/// </summary>
		internal static int MixMatches2(object pp, uint matchMinPos, uint[] distances)
		{
			MixMatches2State state = default(MixMatches2State);
			state.p = pp as TElMatchFinderMt;
			state.bufBase = state.p.MatchFinder.bufferBase;
			int count = 0;
			uint[] hash = state.p.hash;
			state.cur = (int)state.p.pointerToCurPos;
			uint lzPos = state.p.lzPos;
			MixMatches2_HashCalc(ref state);
			uint curMatch2 = hash[state.h2];
			hash[state.h2] = lzPos;
			// curMatch2 - lzPos wraps as a uint, and the int cast turns it into a negative offset
			// back. For example, lzPos 5000 and curMatch2 4990 give -10 and a stored distance of
			// 9.
			if (curMatch2 >= matchMinPos && state.bufBase[state.cur + (int)(curMatch2 - lzPos)] == state.bufBase[state.cur])
			{
				distances[count] = 2u;
				count++;
				distances[count] = lzPos - curMatch2 - 1u;
				count++;
			}
			return count;
		}

		/// <summary>
		/// Checks the 2-byte candidate first; when its byte at offset 2 also matches, it is
		/// reported as length 3 and the 3-byte candidate is not checked.
		/// </summary>
		internal static int MixMatches3(object pp, uint matchMinPos, uint[] distances)
		{
			MixMatches3State state = default(MixMatches3State);
			state.p = pp as TElMatchFinderMt;
			state.bufBase = state.p.MatchFinder.bufferBase;
			int count = 0;
			uint[] hash = state.p.hash;
			state.cur = (int)state.p.pointerToCurPos;
			uint lzPos = state.p.lzPos;
			MixMatches3_HashCalc(ref state);
			uint curMatch2 = hash[state.h2];
			uint curMatch3 = hash[kFix3HashSize + state.h3];
			hash[state.h2] = lzPos;
			hash[kFix3HashSize + state.h3] = lzPos;
			if (curMatch2 >= matchMinPos && state.bufBase[state.cur + (int)(curMatch2 - lzPos)] == state.bufBase[state.cur])
			{
				distances[count + 1] = lzPos - curMatch2 - 1u;
				if (state.bufBase[state.cur + (int)(curMatch2 - lzPos + 2u)] == state.bufBase[state.cur + 2])
				{
					distances[count] = 3u;
					return count + 2;
				}
				distances[count] = 2u;
				count += 2;
			}
			// Otherwise a separate 3-byte candidate may follow the length-2 pair.
			if (curMatch3 >= matchMinPos && state.bufBase[state.cur + (int)(curMatch3 - lzPos)] == state.bufBase[state.cur])
			{
				distances[count] = 3u;
				count++;
				distances[count] = lzPos - curMatch3 - 1u;
				count++;
			}
			return count;
		}

		/// <summary>
		/// Copies the record at btBufPos with no mixing; len is its uint count. No block is fetched
		/// here, so GetNumAvailableBytes or a skip must have loaded it.
		/// </summary>
		internal static uint MatchFinderMt2_GetMatches(object pp, uint[] distances)
		{
			Mt2GetMatchesState state = default(Mt2GetMatchesState);
			state.p = pp as TElMatchFinderMt;
			int btPos = (int)state.p.btBuf;
			btPos += (int)state.p.btBufPos;
			uint len = state.p.hashBuf[btPos];
			btPos++;
			state.p.btBufPos = state.p.btBufPos + (1u + len);
			state.p.btNumAvailBytes = state.p.btNumAvailBytes - 1u;
			uint j = 0u;
			for (uint i = 0u; i < len; i += 2u)
			{
				distances[j] = state.p.hashBuf[btPos];
				j++;
				btPos++;
				distances[j] = state.p.hashBuf[btPos];
				j++;
				btPos++;
			}
			Mt2GetMatches_IncreaseLzPos(ref state);
			return len;
		}

		/// <summary>
		/// Reads the record at btBufPos, which must already be loaded, combines it with short
		/// candidates from MixMatchesFunc, and returns the uint count.
		/// </summary>
		internal static uint MatchFinderMt_GetMatches(object pp, uint[] distances)
		{
			MtGetMatchesState state = default(MtGetMatchesState);
			state.p = pp as TElMatchFinderMt;
			int btPos = (int)state.p.btBuf;
			btPos += (int)state.p.btBufPos;
			uint len = state.p.hashBuf[btPos];
			btPos++;
			state.p.btBufPos = state.p.btBufPos + (1u + len);
			// With no tree matches, the short candidates may come from the whole window, but only
			// when at least 4 bytes remain.
			if (len == 0u)
			{
				if (state.p.btNumAvailBytes >= 4u)
				{
					len = (uint)state.p.MixMatchesFunc(state.p, state.p.lzPos - state.p.historySize, distances);
				}
				state.p.btNumAvailBytes = state.p.btNumAvailBytes - 1u;
			}
			else
			{
				state.p.btNumAvailBytes = state.p.btNumAvailBytes - 1u;
				// The record's first distance gives matchMinPos = lzPos - (d - 1) = the shortest
				// tree match position + 1, so a short candidate is kept only if it is newer than
				// that match. Short pairs come first, followed by the tree pairs.
				int count = state.p.MixMatchesFunc(state.p, state.p.lzPos - state.p.hashBuf[btPos + 1], distances);
				do
				{
					distances[count] = state.p.hashBuf[btPos];
					count++;
					btPos++;
					distances[count] = state.p.hashBuf[btPos];
					count++;
					btPos++;
					len -= 2u;
				} while (len != 0u);
				len = (uint)count;
			}
			MtGetMatches_IncreaseLzPos(ref state);
			return len;
		}

		/// <summary>
		/// Skips num positions, which must be at least 1, fetching tree blocks as needed and
		/// passing over each record.
		/// </summary>
		internal static void MatchFinderMt0_Skip(object pp, uint num)
		{
			Mt0SkipState state = default(Mt0SkipState);
			state.num = num;
			state.p = pp as TElMatchFinderMt;
			do
			{
				Mt0Skip_SkipHeader(ref state);
				state.p.btNumAvailBytes = state.p.btNumAvailBytes - 1u;
				Mt0Skip_SkipFooter(ref state);
			} while (state.num != 0u);
		}

		/// <summary>
		/// Records each skipped position in the 2-byte table only when at least 2 bytes remain; the
		/// header leaves hash null otherwise.
		/// </summary>
		internal static void MatchFinderMt2_Skip(object pp, uint num)
		{
			Mt2SkipState state = default(Mt2SkipState);
			state.num = num;
			state.p = pp as TElMatchFinderMt;
			state.bufBase = state.p.MatchFinder.bufferBase;
			do
			{
				Mt2Skip_SkipHeader(ref state, 2u);
				if (state.hash != null)
				{
					Mt2Skip_HashCalc(ref state);
					state.hash[state.h2] = state.p.lzPos;
				}
				Mt2Skip_SkipFooter(ref state);
			} while (state.num != 0u);
		}

		/// <summary>
		/// Records each skipped position in both fixed tables when at least 3 bytes remain.
		/// </summary>
		internal static void MatchFinderMt3_Skip(object pp, uint num)
		{
			Mt3SkipState state = default(Mt3SkipState);
			state.num = num;
			state.p = pp as TElMatchFinderMt;
			state.bufBase = state.p.MatchFinder.bufferBase;
			do
			{
				Mt3Skip_SkipHeader(ref state, 3u);
				if (state.hash != null)
				{
					Mt3Skip_HashCalc(ref state);
					state.hash[kFix3HashSize + state.h3] = state.p.lzPos;
					state.hash[state.h2] = state.p.lzPos;
				}
				Mt3Skip_SkipFooter(ref state);
			} while (state.num != 0u);
		}

		/// <summary>
		/// Same counter step as MatchFinder_MovePos.
		/// </summary>
		private static void Bt3Zip_MovePos(ref Bt3ZipState state)
		{
			state.p.cyclicBufferPos = state.p.cyclicBufferPos + 1u;
			state.p.buffer = state.p.buffer + 1;
			state.p.pos = state.p.pos + 1u;
			if (state.p.pos == state.p.posLimit)
			{
				MatchFinder_CheckLimits(state.p);
			}
		}

		/// <summary>
		/// When fewer than minLen bytes may be matched, advances one position without touching any
		/// table and returns true so the caller reports nothing; otherwise it records the window
		/// index in cur.
		/// </summary>
		private static bool Bt3Zip_GetHeadCheck(ref Bt3ZipState state, uint minLen)
		{
			state.lenLimit = state.p.lenLimit;
			if (state.lenLimit < minLen)
			{
				MatchFinder_MovePos(state.p);
				return true;
			}
			state.cur = state.p.buffer;
			return false;
		}

		private static bool Bt3Zip_GetHead(ref Bt3ZipState state, uint minLen)
		{
			return Bt3Zip_GetHeadCheck(ref state, minLen);
		}

		/// <summary>
		/// Runs the tree search from the given offset and returns the new end index in distances,
		/// then advances.
		/// </summary>
		private static uint Bt3Zip_GetMatchesRet(ref Bt3ZipState state, uint offset, uint maxLen)
		{
			offset = (uint)GetMatchesSpec1(state.p, state.p.lenLimit, state.curMatch, state.p.pos, (uint)state.p.buffer, state.p.son, state.p.cyclicBufferPos, state.p.cyclicBufferSize, state.p.cutValue, state.distances, (int)offset, maxLen);
			Bt3Zip_MovePos(ref state);
			return offset;
		}

		private static void Hc3Zip_MovePos(ref Hc3ZipState state)
		{
			state.p.cyclicBufferPos = state.p.cyclicBufferPos + 1u;
			state.p.buffer = state.p.buffer + 1;
			state.p.pos = state.p.pos + 1u;
			if (state.p.pos == state.p.posLimit)
			{
				MatchFinder_CheckLimits(state.p);
			}
		}

		private static bool Hc3Zip_GetHeadCheck(ref Hc3ZipState state, uint minLen)
		{
			state.lenLimit = state.p.lenLimit;
			if (state.lenLimit < minLen)
			{
				MatchFinder_MovePos(state.p);
				return true;
			}
			state.cur = state.p.buffer;
			return false;
		}

		private static bool Hc3Zip_GetHead(ref Hc3ZipState state, uint minLen)
		{
			return Hc3Zip_GetHeadCheck(ref state, minLen);
		}

		private static void Bt3ZipSkip_MovePos(ref Bt3ZipSkipState state)
		{
			state.p.cyclicBufferPos = state.p.cyclicBufferPos + 1u;
			state.p.buffer = state.p.buffer + 1;
			state.p.pos = state.p.pos + 1u;
			if (state.p.pos == state.p.posLimit)
			{
				MatchFinder_CheckLimits(state.p);
			}
		}

		private static bool Bt3ZipSkip_GetHeadCheck(ref Bt3ZipSkipState state, uint minLen)
		{
			state.lenLimit = state.p.lenLimit;
			if (state.lenLimit < minLen)
			{
				MatchFinder_MovePos(state.p);
				return true;
			}
			state.cur = state.p.buffer;
			return false;
		}

		private static bool Bt3ZipSkip_GetHead(ref Bt3ZipSkipState state, uint minLen)
		{
			return Bt3ZipSkip_GetHeadCheck(ref state, minLen);
		}

		/// <summary>
		/// Updates the tree through SkipMatchesSpec with the search arguments but no output array,
		/// then advances.
		/// </summary>
		private static void Bt3ZipSkip_SkipFooter(ref Bt3ZipSkipState state)
		{
			SkipMatchesSpec(state.p, state.lenLimit, state.curMatch, state.p.pos, (uint)state.p.buffer, (int)state.p.son, state.p.cyclicBufferPos, state.p.cyclicBufferSize, state.p.cutValue);
			Bt3ZipSkip_MovePos(ref state);
		}

		private static void Hc3ZipSkip_MovePos(ref Hc3ZipSkipState state)
		{
			state.p.cyclicBufferPos = state.p.cyclicBufferPos + 1u;
			state.p.buffer = state.p.buffer + 1;
			state.p.pos = state.p.pos + 1u;
			if (state.p.pos == state.p.posLimit)
			{
				MatchFinder_CheckLimits(state.p);
			}
		}

		private static bool Hc3ZipSkip_GetHeadCheck(ref Hc3ZipSkipState state, uint minLen)
		{
			state.lenLimit = state.p.lenLimit;
			if (state.lenLimit < minLen)
			{
				MatchFinder_MovePos(state.p);
				return true;
			}
			state.cur = (uint)state.p.buffer;
			return false;
		}

		private static bool Hc3ZipSkip_GetHead(ref Hc3ZipSkipState state, uint minLen)
		{
			return Hc3ZipSkip_GetHeadCheck(ref state, minLen);
		}

		private static void Bt2_MovePos(ref Bt2State state)
		{
			state.p.cyclicBufferPos = state.p.cyclicBufferPos + 1u;
			state.p.buffer = state.p.buffer + 1;
			state.p.pos = state.p.pos + 1u;
			if (state.p.pos == state.p.posLimit)
			{
				MatchFinder_CheckLimits(state.p);
			}
		}

		private static bool Bt2_GetHeadCheck(ref Bt2State state, uint minLen)
		{
			state.lenLimit = state.p.lenLimit;
			if (state.lenLimit < minLen)
			{
				MatchFinder_MovePos(state.p);
				return true;
			}
			state.cur = state.p.buffer;
			return false;
		}

		private static bool Bt2_GetHead(ref Bt2State state, uint minLen)
		{
			return Bt2_GetHeadCheck(ref state, minLen);
		}

		private static uint Bt2_GetMatchesRet(ref Bt2State state, uint offset, uint maxLen)
		{
			offset = (uint)GetMatchesSpec1(state.p, state.p.lenLimit, state.curMatch, state.p.pos, (uint)state.p.buffer, state.p.son, state.p.cyclicBufferPos, state.p.cyclicBufferSize, state.p.cutValue, state.distances, (int)offset, maxLen);
			Bt2_MovePos(ref state);
			return offset;
		}

		private static void Bt3_MovePos(ref Bt3State state)
		{
			state.p.cyclicBufferPos = state.p.cyclicBufferPos + 1u;
			state.p.buffer = state.p.buffer + 1;
			state.p.pos = state.p.pos + 1u;
			if (state.p.pos == state.p.posLimit)
			{
				MatchFinder_CheckLimits(state.p);
			}
		}

		private static bool Bt3_GetHeadCheck(ref Bt3State state, uint minLen)
		{
			state.lenLimit = state.p.lenLimit;
			if (state.lenLimit < minLen)
			{
				MatchFinder_MovePos(state.p);
				return true;
			}
			state.cur = (uint)state.p.buffer;
			return false;
		}

		private static bool Bt3_GetHead(ref Bt3State state, uint minLen)
		{
			return Bt3_GetHeadCheck(ref state, minLen);
		}

		private static uint Bt3_GetMatchesRet(ref Bt3State state, uint offset, uint maxLen)
		{
			offset = (uint)GetMatchesSpec1(state.p, state.p.lenLimit, state.curMatch, state.p.pos, (uint)state.p.buffer, state.p.son, state.p.cyclicBufferPos, state.p.cyclicBufferSize, state.p.cutValue, state.distances, (int)offset, maxLen);
			Bt3_MovePos(ref state);
			return offset;
		}

		/// <summary>
		/// Extends the match with the candidate d2 bytes back, from cur + maxLen up to cur +
		/// lenLimit. For example, maxLen 2 and a mismatch at cur + 7 give maxLen 7.
		/// </summary>
		private static void Bt3_UpdateMaxLen(ref Bt3State state)
		{
			int current = (int)state.cur;
			current += (int)state.maxLen;
			int end = (int)state.cur;
			end += (int)state.lenLimit;
			for (; current != end; current++)
			{
				if (state.p.bufferBase[current - (int)state.d2] != state.p.bufferBase[current])
				{
					break;
				}
			}
			state.maxLen = (uint)current - state.cur;
		}

		private static void Bt4_MovePos(ref Bt4State state)
		{
			state.p.cyclicBufferPos = state.p.cyclicBufferPos + 1u;
			state.p.buffer = state.p.buffer + 1;
			state.p.pos = state.p.pos + 1u;
			if (state.p.pos == state.p.posLimit)
			{
				MatchFinder_CheckLimits(state.p);
			}
		}

		private static bool Bt4_GetHeadCheck(ref Bt4State state, uint minLen)
		{
			state.lenLimit = state.p.lenLimit;
			if (state.lenLimit < minLen)
			{
				MatchFinder_MovePos(state.p);
				return true;
			}
			state.cur = (uint)state.p.buffer;
			return false;
		}

		private static bool Bt4_GetHead(ref Bt4State state, uint minLen)
		{
			return Bt4_GetHeadCheck(ref state, minLen);
		}

		private static uint Bt4_GetMatchesRet(ref Bt4State state, uint offset, uint maxLen)
		{
			offset = (uint)GetMatchesSpec1(state.p, state.p.lenLimit, state.curMatch, state.p.pos, (uint)state.p.buffer, state.p.son, state.p.cyclicBufferPos, state.p.cyclicBufferSize, state.p.cutValue, state.distances, (int)offset, maxLen);
			Bt4_MovePos(ref state);
			return offset;
		}

		/// <summary>
		/// Same extension as Bt3_UpdateMaxLen, applied to whichever candidate d2 holds.
		/// </summary>
		private static void Bt4_UpdateMaxLen(ref Bt4State state)
		{
			int current = (int)state.cur;
			current += (int)state.maxLen;
			int end = (int)state.cur;
			end += (int)state.lenLimit;
			for (; current != end; current++)
			{
				if (state.p.bufferBase[current - (int)state.d2] != state.p.bufferBase[current])
				{
					break;
				}
			}
			state.maxLen = (uint)current - state.cur;
		}

		private static void Hc4_MovePos(ref Hc4State state)
		{
			state.p.cyclicBufferPos = state.p.cyclicBufferPos + 1u;
			state.p.buffer = state.p.buffer + 1;
			state.p.pos = state.p.pos + 1u;
			if (state.p.pos == state.p.posLimit)
			{
				MatchFinder_CheckLimits(state.p);
			}
		}

		private static bool Hc4_GetHeadCheck(ref Hc4State state, uint minLen)
		{
			state.lenLimit = state.p.lenLimit;
			if (state.lenLimit < minLen)
			{
				MatchFinder_MovePos(state.p);
				return true;
			}
			state.cur = (uint)state.p.buffer;
			return false;
		}

		private static bool Hc4_GetHead(ref Hc4State state, uint minLen)
		{
			return Hc4_GetHeadCheck(ref state, minLen);
		}

		/// <summary>
		/// Same extension for the hash-chain finder.
		/// </summary>
		private static void Hc4_UpdateMaxLen(ref Hc4State state)
		{
			int current = (int)state.cur;
			current += (int)state.maxLen;
			int end = (int)state.cur;
			end += (int)state.lenLimit;
			for (; current != end; current++)
			{
				if (state.p.bufferBase[current - (int)state.d2] != state.p.bufferBase[current])
				{
					break;
				}
			}
			state.maxLen = (uint)current - state.cur;
		}

		private static void Bt2Skip_MovePos(ref Bt2SkipState state)
		{
			state.p.cyclicBufferPos = state.p.cyclicBufferPos + 1u;
			state.p.buffer = state.p.buffer + 1;
			state.p.pos = state.p.pos + 1u;
			if (state.p.pos == state.p.posLimit)
			{
				MatchFinder_CheckLimits(state.p);
			}
		}

		private static bool Bt2Skip_GetHeadCheck(ref Bt2SkipState state, uint minLen)
		{
			state.lenLimit = state.p.lenLimit;
			if (state.lenLimit < minLen)
			{
				MatchFinder_MovePos(state.p);
				return true;
			}
			state.cur = state.p.buffer;
			return false;
		}

		private static bool Bt2Skip_GetHead(ref Bt2SkipState state, uint minLen)
		{
			return Bt2Skip_GetHeadCheck(ref state, minLen);
		}

		private static void Bt2Skip_SkipFooter(ref Bt2SkipState state)
		{
			SkipMatchesSpec(state.p, state.lenLimit, state.curMatch, state.p.pos, (uint)state.p.buffer, (int)state.p.son, state.p.cyclicBufferPos, state.p.cyclicBufferSize, state.p.cutValue);
			Bt2Skip_MovePos(ref state);
		}

		private static void Bt3Skip_MovePos(ref Bt3SkipState state)
		{
			state.p.cyclicBufferPos = state.p.cyclicBufferPos + 1u;
			state.p.buffer = state.p.buffer + 1;
			state.p.pos = state.p.pos + 1u;
			if (state.p.pos == state.p.posLimit)
			{
				MatchFinder_CheckLimits(state.p);
			}
		}

		private static bool Bt3Skip_GetHeadCheck(ref Bt3SkipState state, uint minLen)
		{
			state.lenLimit = state.p.lenLimit;
			if (state.lenLimit < minLen)
			{
				MatchFinder_MovePos(state.p);
				return true;
			}
			state.cur = state.p.buffer;
			return false;
		}

		private static bool Bt3Skip_GetHead(ref Bt3SkipState state, uint minLen)
		{
			return Bt3Skip_GetHeadCheck(ref state, minLen);
		}

		private static void Bt3Skip_SkipFooter(ref Bt3SkipState state)
		{
			SkipMatchesSpec(state.p, state.lenLimit, state.curMatch, state.p.pos, (uint)state.p.buffer, (int)state.p.son, state.p.cyclicBufferPos, state.p.cyclicBufferSize, state.p.cutValue);
			Bt3Skip_MovePos(ref state);
		}

		private static void Bt4Skip_MovePos(ref Bt4SkipState state)
		{
			state.p.cyclicBufferPos = state.p.cyclicBufferPos + 1u;
			state.p.buffer = state.p.buffer + 1;
			state.p.pos = state.p.pos + 1u;
			if (state.p.pos == state.p.posLimit)
			{
				MatchFinder_CheckLimits(state.p);
			}
		}

		private static bool Bt4Skip_GetHeadCheck(ref Bt4SkipState state, uint minLen)
		{
			state.lenLimit = state.p.lenLimit;
			if (state.lenLimit < minLen)
			{
				MatchFinder_MovePos(state.p);
				return true;
			}
			state.cur = state.p.buffer;
			return false;
		}

		private static bool Bt4Skip_GetHead(ref Bt4SkipState state, uint minLen)
		{
			return Bt4Skip_GetHeadCheck(ref state, minLen);
		}

		private static void Bt4Skip_SkipFooter(ref Bt4SkipState state)
		{
			SkipMatchesSpec(state.p, state.lenLimit, state.curMatch, state.p.pos, (uint)state.p.buffer, (int)state.p.son, state.p.cyclicBufferPos, state.p.cyclicBufferSize, state.p.cutValue);
			Bt4Skip_MovePos(ref state);
		}

		private static void Hc4Skip_MovePos(ref Hc4SkipState state)
		{
			state.p.cyclicBufferPos = state.p.cyclicBufferPos + 1u;
			state.p.buffer = state.p.buffer + 1;
			state.p.pos = state.p.pos + 1u;
			if (state.p.pos == state.p.posLimit)
			{
				MatchFinder_CheckLimits(state.p);
			}
		}

		private static bool Hc4Skip_GetHeadCheck(ref Hc4SkipState state, uint minLen)
		{
			state.lenLimit = state.p.lenLimit;
			if (state.lenLimit < minLen)
			{
				MatchFinder_MovePos(state.p);
				return true;
			}
			state.cur = (uint)state.p.buffer;
			return false;
		}

		private static bool Hc4Skip_GetHead(ref Hc4SkipState state, uint minLen)
		{
			return Hc4Skip_GetHeadCheck(ref state, minLen);
		}

		/// <summary>
		/// Fetches the next tree block only when the current one is used up.
		/// </summary>
		private static void MtAvail_GetNextBlockIfNeeded(ref MtAvailState state)
		{
			if (state.p.btBufPos == state.p.btBufPosLimit)
			{
				MatchFinderMt_GetNextBlock_Bt(state.p);
			}
		}

		/// <summary>
		/// h2 = crc[first byte] XOR second byte, masked to 0..1023.
		/// </summary>
		private static void MixMatches2_HashCalc(ref MixMatches2State state)
		{
			state.h2 = (state.p.crc[state.bufBase[state.cur]] ^ state.bufBase[state.cur + 1]) & (kHash2Size - 1);
		}

		/// <summary>
		/// lzPos and the window index always advance together.
		/// </summary>
		private static void Mt2GetMatches_IncreaseLzPos(ref Mt2GetMatchesState state)
		{
			state.p.lzPos = state.p.lzPos + 1u;
			state.p.pointerToCurPos = state.p.pointerToCurPos + 1u;
		}

		private static void MtGetMatches_IncreaseLzPos(ref MtGetMatchesState state)
		{
			state.p.lzPos = state.p.lzPos + 1u;
			state.p.pointerToCurPos = state.p.pointerToCurPos + 1u;
		}

		private static void Mt0Skip_GetNextBlockIfNeeded(ref Mt0SkipState state)
		{
			if (state.p.btBufPos == state.p.btBufPosLimit)
			{
				MatchFinderMt_GetNextBlock_Bt(state.p);
			}
		}

		private static void Mt0Skip_SkipHeader(ref Mt0SkipState state)
		{
			Mt0Skip_GetNextBlockIfNeeded(ref state);
		}

		private static void Mt0Skip_IncreaseLzPos(ref Mt0SkipState state)
		{
			state.p.lzPos = state.p.lzPos + 1u;
			state.p.pointerToCurPos = state.p.pointerToCurPos + 1u;
		}

		/// <summary>
		/// Passes over the record: its count slot plus that many uints.
		/// </summary>
		private static void Mt0Skip_SkipFooter(ref Mt0SkipState state)
		{
			Mt0Skip_IncreaseLzPos(ref state);
			state.p.btBufPos = state.p.btBufPos + (state.p.hashBuf[state.p.btBuf + state.p.btBufPos] + 1u);
			state.num = state.num - 1u;
		}

		private static void Mt2Skip_GetNextBlockIfNeeded(ref Mt2SkipState state)
		{
			if (state.p.btBufPos == state.p.btBufPosLimit)
			{
				MatchFinderMt_GetNextBlock_Bt(state.p);
			}
		}

		private static void Mt2Skip_SkipHeaderBase(ref Mt2SkipState state)
		{
			Mt2Skip_GetNextBlockIfNeeded(ref state);
		}

		/// <summary>
		/// A null hash tells the caller that too few bytes remain to update the table; one
		/// available byte is consumed either way.
		/// </summary>
		private static void Mt2Skip_SkipHeader(ref Mt2SkipState state, uint n)
		{
			Mt2Skip_SkipHeaderBase(ref state);
			state.hash = null;
			if (state.p.btNumAvailBytes >= n)
			{
				state.cur = (int)state.p.pointerToCurPos;
				state.hash = state.p.hash;
			}
			state.p.btNumAvailBytes = state.p.btNumAvailBytes - 1u;
		}

		private static void Mt2Skip_IncreaseLzPos(ref Mt2SkipState state)
		{
			state.p.lzPos = state.p.lzPos + 1u;
			state.p.pointerToCurPos = state.p.pointerToCurPos + 1u;
		}

		private static void Mt2Skip_SkipFooter(ref Mt2SkipState state)
		{
			Mt2Skip_IncreaseLzPos(ref state);
			state.p.btBufPos = state.p.btBufPos + (state.p.hashBuf[state.p.btBuf + state.p.btBufPos] + 1u);
			state.num = state.num - 1u;
		}

		private static void Mt2Skip_HashCalc(ref Mt2SkipState state)
		{
			state.h2 = (state.p.crc[state.bufBase[state.cur]] ^ state.bufBase[state.cur + 1]) & (kHash2Size - 1);
		}

		private static void Mt3Skip_GetNextBlockIfNeeded(ref Mt3SkipState state)
		{
			if (state.p.btBufPos == state.p.btBufPosLimit)
			{
				MatchFinderMt_GetNextBlock_Bt(state.p);
			}
		}

		private static void Mt3Skip_SkipHeaderBase(ref Mt3SkipState state)
		{
			Mt3Skip_GetNextBlockIfNeeded(ref state);
		}

		/// <summary>
		/// Same as the 2-byte header, with a minimum of 3 bytes.
		/// </summary>
		private static void Mt3Skip_SkipHeader(ref Mt3SkipState state, uint n)
		{
			Mt3Skip_SkipHeaderBase(ref state);
			state.hash = null;
			if (state.p.btNumAvailBytes >= n)
			{
				state.cur = (int)state.p.pointerToCurPos;
				state.hash = state.p.hash;
			}
			state.p.btNumAvailBytes = state.p.btNumAvailBytes - 1u;
		}

		private static void Mt3Skip_IncreaseLzPos(ref Mt3SkipState state)
		{
			state.p.lzPos = state.p.lzPos + 1u;
			state.p.pointerToCurPos = state.p.pointerToCurPos + 1u;
		}

		private static void Mt3Skip_SkipFooter(ref Mt3SkipState state)
		{
			Mt3Skip_IncreaseLzPos(ref state);
			state.p.btBufPos = state.p.btBufPos + (state.p.hashBuf[state.p.btBuf + state.p.btBufPos] + 1u);
			state.num = state.num - 1u;
		}

		/// <summary>
		/// Per-call scratch values for one finder step, passed by ref to the helpers so they share
		/// one copy.
		/// </summary>
		private struct Bt3ZipState
		{
			public TElMatchFinder p;
			public uint lenLimit;
			public int cur;
			public uint curMatch;
			public uint[] distances;
			public uint hv;
		}

		private struct Hc3ZipState
		{
			public TElMatchFinder p;
			public uint lenLimit;
			public int cur;
			public uint hv;
		}

		private struct Bt3ZipSkipState
		{
			public TElMatchFinder p;
			public uint lenLimit;
			public int cur;
			public uint curMatch;
			public uint hv;
		}

		private struct Hc3ZipSkipState
		{
			public TElMatchFinder p;
			public uint lenLimit;
			public uint cur;
			public uint hv;
		}

		private struct Bt2State
		{
			public TElMatchFinder p;
			public uint lenLimit;
			public int cur;
			public uint curMatch;
			public uint[] distances;
			public uint hv;
		}

		private struct Bt3State
		{
			public TElMatchFinder p;
			public uint lenLimit;
			public uint cur;
			public uint curMatch;
			public uint[] distances;
			public uint maxLen;
			public uint d2;
			public uint h2;
			public uint hv;
		}

		private struct Bt4State
		{
			public TElMatchFinder p;
			public uint lenLimit;
			public uint cur;
			public uint curMatch;
			public uint[] distances;
			public uint maxLen;
			public uint d2;
			public uint h2;
			public uint h3;
			public uint hv;
		}

		private struct Hc4State
		{
			public TElMatchFinder p;
			public uint lenLimit;
			public uint cur;
			public uint maxLen;
			public uint d2;
			public uint h2;
			public uint h3;
			public uint hv;
		}

		private struct Bt2SkipState
		{
			public TElMatchFinder p;
			public uint lenLimit;
			public int cur;
			public uint curMatch;
			public uint hv;
		}

		private struct Bt3SkipState
		{
			public TElMatchFinder p;
			public uint lenLimit;
			public int cur;
			public uint curMatch;
			public uint h2;
			public uint hv;
		}

		private struct Bt4SkipState
		{
			public TElMatchFinder p;
			public uint lenLimit;
			public int cur;
			public uint curMatch;
			public uint h2;
			public uint h3;
			public uint hv;
		}

		private struct Hc4SkipState
		{
			public TElMatchFinder p;
			public uint lenLimit;
			public uint cur;
			public uint h2;
			public uint h3;
			public uint hv;
		}

		/// <summary>
		/// Holds only the finder, so the shared helper forms stay uniform.
		/// </summary>
		private struct MtAvailState
		{
			public TElMatchFinderMt p;
		}

		private struct MixMatches2State
		{
			public uint h2;
			public TElMatchFinderMt p;
			public byte[] bufBase;
			public int cur;
		}

		private struct MixMatches3State
		{
			public TElMatchFinderMt p;
			public byte[] bufBase;
			public int cur;
			public uint h2;
			public uint h3;
		}

		private struct Mt2GetMatchesState
		{
			public TElMatchFinderMt p;
		}

		private struct MtGetMatchesState
		{
			public TElMatchFinderMt p;
		}

		private struct Mt0SkipState
		{
			public TElMatchFinderMt p;
			public uint num;
		}

		/// <summary>
		/// hash is left null by the header when too few bytes remain, and the caller tests it.
		/// </summary>
		private struct Mt2SkipState
		{
			public TElMatchFinderMt p;
			public int cur;
			public uint[] hash;
			public uint num;
			public uint h2;
			public byte[] bufBase;
		}

		private struct Mt3SkipState
		{
			public TElMatchFinderMt p;
			public int cur;
			public uint[] hash;
			public uint num;
			public byte[] bufBase;
			public uint h2;
			public uint h3;
		}
	}
	#pragma warning restore 219, 649

}
