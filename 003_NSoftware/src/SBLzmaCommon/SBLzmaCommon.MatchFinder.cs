using System;

namespace SBLzmaCommon
{
	/// <summary>
	/// The match-finder pieces the unit calls but does not hold: the hash functions of each finder
	/// kind (2-byte direct, 3-byte zip, 3- and 4-byte CRC hashes), the binary-tree search and skip
	/// over the son links (which sit in <c>hash</c> from index <c>son</c> on, two links per
	/// cyclic-buffer slot), window/hash allocation and the head fillers of the threaded finder.
	/// </summary>
	public partial class __Global
	{
		private static uint HashZip(TElMatchFinder p, int cur)
		{
			byte[] b = p.bufferBase;
			return ((b[cur + 2] | ((uint)b[cur] << 8)) ^ p.crc[b[cur + 1]]) & 0xFFFFu;
		}

		private static void Bt3Zip_HashCalc(ref Bt3ZipState state) { state.hv = HashZip(state.p, state.cur); }
		private static void Hc3Zip_HashCalc(ref Hc3ZipState state) { state.hv = HashZip(state.p, state.cur); }
		private static void Bt3ZipSkip_HashCalc(ref Bt3ZipSkipState state) { state.hv = HashZip(state.p, state.cur); }
		private static void Hc3ZipSkip_HashCalc(ref Hc3ZipSkipState state) { state.hv = HashZip(state.p, (int)state.cur); }

		private static uint Hash2Direct(TElMatchFinder p, int cur)
		{
			return p.bufferBase[cur] | ((uint)p.bufferBase[cur + 1] << 8);
		}

		private static void Bt2_HashCalc(ref Bt2State state) { state.hv = Hash2Direct(state.p, state.cur); }
		private static void Bt2Skip_HashCalc(ref Bt2SkipState state) { state.hv = Hash2Direct(state.p, state.cur); }

		private static void Hash3(TElMatchFinder p, int cur, out uint h2, out uint hv)
		{
			byte[] b = p.bufferBase;
			uint temp = p.crc[b[cur]] ^ b[cur + 1];
			h2 = temp & (kHash2Size - 1);
			hv = (temp ^ ((uint)b[cur + 2] << 8)) & p.hashMask;
		}

		private static void Bt3_HashCalc(ref Bt3State state) { Hash3(state.p, (int)state.cur, out state.h2, out state.hv); }
		private static void Bt3Skip_HashCalc(ref Bt3SkipState state) { Hash3(state.p, state.cur, out state.h2, out state.hv); }

		private static void Hash4(TElMatchFinder p, int cur, out uint h2, out uint h3, out uint hv)
		{
			byte[] b = p.bufferBase;
			uint temp = p.crc[b[cur]] ^ b[cur + 1];
			h2 = temp & (kHash2Size - 1);
			temp ^= (uint)b[cur + 2] << 8;
			h3 = temp & (kHash3Size - 1);
			hv = (temp ^ (p.crc[b[cur + 3]] << 5)) & p.hashMask;
		}

		private static void Bt4_HashCalc(ref Bt4State state) { Hash4(state.p, (int)state.cur, out state.h2, out state.h3, out state.hv); }
		private static void Hc4_HashCalc(ref Hc4State state) { Hash4(state.p, (int)state.cur, out state.h2, out state.h3, out state.hv); }
		private static void Bt4Skip_HashCalc(ref Bt4SkipState state) { Hash4(state.p, state.cur, out state.h2, out state.h3, out state.hv); }
		private static void Hc4Skip_HashCalc(ref Hc4SkipState state) { Hash4(state.p, (int)state.cur, out state.h2, out state.h3, out state.hv); }

		private static void MtHash3(uint[] crc, byte[] b, int cur, out uint h2, out uint h3)
		{
			uint temp = crc[b[cur]] ^ b[cur + 1];
			h2 = temp & (kHash2Size - 1);
			h3 = (temp ^ ((uint)b[cur + 2] << 8)) & (kHash3Size - 1);
		}

		private static void MixMatches3_HashCalc(ref MixMatches3State state) { MtHash3(state.p.crc, state.bufBase, state.cur, out state.h2, out state.h3); }
		private static void Mt3Skip_HashCalc(ref Mt3SkipState state) { MtHash3(state.p.crc, state.bufBase, state.cur, out state.h2, out state.h3); }

		/// <summary>
		/// Binary-tree search: walks the tree of earlier positions with the same hash, writes
		/// (length, distance - 1) pairs of strictly growing length from <paramref name="offset"/>
		/// on and re-links the tree so the current position becomes its root. Returns the index
		/// just past the last pair.
		/// </summary>
		internal static int GetMatchesSpec1(TElMatchFinder p, uint lenLimit, uint curMatch, uint pos, uint cur, uint son, uint _cyclicBufferPos, uint _cyclicBufferSize, uint cutValue, uint[] distances, int offset, uint maxLen)
		{
			uint[] refs = p.hash;
			byte[] b = p.bufferBase;
			uint ptr0 = son + (_cyclicBufferPos << 1) + 1u;
			uint ptr1 = son + (_cyclicBufferPos << 1);
			uint len0 = 0u, len1 = 0u;
			int count = offset;
			for (;;)
			{
				uint delta = pos - curMatch;
				if (cutValue-- == 0u || delta >= _cyclicBufferSize)
				{
					refs[ptr0] = kEmptyHashValue;
					refs[ptr1] = kEmptyHashValue;
					return count;
				}
				uint pair = son + ((_cyclicBufferPos - delta + ((delta > _cyclicBufferPos) ? _cyclicBufferSize : 0u)) << 1);
				uint pb = cur - delta;
				uint len = len0 < len1 ? len0 : len1;
				if (b[pb + len] == b[cur + len])
				{
					while (++len != lenLimit)
					{
						if (b[pb + len] != b[cur + len])
						{
							break;
						}
					}
					if (maxLen < len)
					{
						maxLen = len;
						distances[count++] = len;
						distances[count++] = delta - 1u;
						if (len == lenLimit)
						{
							refs[ptr1] = refs[pair];
							refs[ptr0] = refs[pair + 1u];
							return count;
						}
					}
				}
				if (b[pb + len] < b[cur + len])
				{
					refs[ptr1] = curMatch;
					ptr1 = pair + 1u;
					curMatch = refs[ptr1];
					len1 = len;
				}
				else
				{
					refs[ptr0] = curMatch;
					ptr0 = pair;
					curMatch = refs[ptr0];
					len0 = len;
				}
			}
		}

		/// <summary>
		/// The tree update of <see cref="GetMatchesSpec1"/> without reporting matches.
		/// </summary>
		internal static void SkipMatchesSpec(TElMatchFinder p, uint lenLimit, uint curMatch, uint pos, uint cur, int son, uint _cyclicBufferPos, uint _cyclicBufferSize, uint cutValue)
		{
			uint[] refs = p.hash;
			byte[] b = p.bufferBase;
			uint sonPos = (uint)son;
			uint ptr0 = sonPos + (_cyclicBufferPos << 1) + 1u;
			uint ptr1 = sonPos + (_cyclicBufferPos << 1);
			uint len0 = 0u, len1 = 0u;
			for (;;)
			{
				uint delta = pos - curMatch;
				if (cutValue-- == 0u || delta >= _cyclicBufferSize)
				{
					refs[ptr0] = kEmptyHashValue;
					refs[ptr1] = kEmptyHashValue;
					return;
				}
				uint pair = sonPos + ((_cyclicBufferPos - delta + ((delta > _cyclicBufferPos) ? _cyclicBufferSize : 0u)) << 1);
				uint pb = cur - delta;
				uint len = len0 < len1 ? len0 : len1;
				if (b[pb + len] == b[cur + len])
				{
					while (++len != lenLimit)
					{
						if (b[pb + len] != b[cur + len])
						{
							break;
						}
					}
					if (len == lenLimit)
					{
						refs[ptr1] = refs[pair];
						refs[ptr0] = refs[pair + 1u];
						return;
					}
				}
				if (b[pb + len] < b[cur + len])
				{
					refs[ptr1] = curMatch;
					ptr1 = pair + 1u;
					curMatch = refs[ptr1];
					len1 = len;
				}
				else
				{
					refs[ptr0] = curMatch;
					ptr0 = pair;
					curMatch = refs[ptr0];
					len0 = len;
				}
			}
		}

		/// <summary>
		/// Sizes the input window (history + look-ahead + reserve) and one array holding the hash
		/// heads followed by the son links (two per slot in tree mode, one in hash-chain mode).
		/// Returns false, with everything freed, when the history is too large or memory fails.
		/// </summary>
		public static bool MatchFinder_Create(TElMatchFinder p, uint historySize, uint keepAddBufferBefore, uint matchMaxLen, uint keepAddBufferAfter, ref ISzAlloc alloc)
		{
			if (historySize > kMaxHistorySize)
			{
				MatchFinder_Free(p, ref alloc);
				return false;
			}
			uint sizeReserv = historySize >> 1;
			if (historySize >= (3u << 30))
			{
				sizeReserv = historySize >> 3;
			}
			else if (historySize >= (2u << 30))
			{
				sizeReserv = historySize >> 2;
			}
			sizeReserv += (keepAddBufferBefore + matchMaxLen + keepAddBufferAfter) / 2u + (1u << 19);
			p.keepSizeBefore = historySize + keepAddBufferBefore + 1u;
			p.keepSizeAfter = matchMaxLen + keepAddBufferAfter;
			if (LzInWindow_Create(p, sizeReserv, ref alloc) != 0)
			{
				uint newCyclicBufferSize = historySize + 1u;
				uint hs;
				p.matchMaxLen = matchMaxLen;
				p.fixedHashSize = 0u;
				if (p.numHashBytes == 2u)
				{
					hs = (1u << 16) - 1u;
				}
				else
				{
					hs = historySize - 1u;
					hs |= hs >> 1;
					hs |= hs >> 2;
					hs |= hs >> 4;
					hs |= hs >> 8;
					hs >>= 1;
					hs |= 0xFFFFu;
					if (hs > (1u << 24))
					{
						if (p.numHashBytes == 3u)
						{
							hs = (1u << 24) - 1u;
						}
						else
						{
							hs >>= 1;
						}
					}
				}
				p.hashMask = hs;
				hs++;
				if (p.numHashBytes > 2u) p.fixedHashSize += kHash2Size;
				if (p.numHashBytes > 3u) p.fixedHashSize += kHash3Size;
				if (p.numHashBytes > 4u) p.fixedHashSize += kHash4Size;
				hs += p.fixedHashSize;
				uint prevSize = p.numRefs;
				p.historySize = historySize;
				p.hashSizeSum = hs;
				p.cyclicBufferSize = newCyclicBufferSize;
				uint numSons = newCyclicBufferSize;
				if (p.btMode)
				{
					numSons <<= 1;
				}
				uint newSize = hs + numSons;
				if (p.hash != null && p.hash.Length != 0 && prevSize == newSize)
				{
					p.son = p.hashSizeSum;
					return true;
				}
				MatchFinder_FreeThisClassMemory(p, ref alloc);
				p.hash = AllocRefs(newSize, ref alloc);
				if (p.hash != null)
				{
					p.numRefs = newSize;
					p.son = p.hashSizeSum;
					return true;
				}
			}
			MatchFinder_Free(p, ref alloc);
			return false;
		}

		/// <summary>
		/// Head fillers of the threaded finder: for each of <paramref name="numHeads"/> positions
		/// store the distance to the previous position with the same hash and make the current
		/// position the new head.
		/// </summary>
		internal static void GetHeads2(byte[] bufBase, int p, uint pos, uint[] hash, uint hashPos, uint hashMask, uint[] heads, int headsPos, uint numHeads, uint[] crc)
		{
			for (; numHeads != 0u; numHeads--)
			{
				uint value = bufBase[p] | ((uint)bufBase[p + 1] << 8);
				heads[headsPos++] = pos - hash[hashPos + value];
				hash[hashPos + value] = pos++;
				p++;
			}
		}

		internal static void GetHeads3(byte[] bufBase, int p, uint pos, uint[] hash, uint hashPos, uint hashMask, uint[] heads, int headsPos, uint numHeads, uint[] crc)
		{
			for (; numHeads != 0u; numHeads--)
			{
				uint value = (crc[bufBase[p]] ^ bufBase[p + 1] ^ ((uint)bufBase[p + 2] << 8)) & hashMask;
				heads[headsPos++] = pos - hash[hashPos + value];
				hash[hashPos + value] = pos++;
				p++;
			}
		}

		internal static void GetHeads4(byte[] bufBase, int p, uint pos, uint[] hash, uint hashPos, uint hashMask, uint[] heads, int headsPos, uint numHeads, uint[] crc)
		{
			for (; numHeads != 0u; numHeads--)
			{
				uint value = (crc[bufBase[p]] ^ bufBase[p + 1] ^ ((uint)bufBase[p + 2] << 8) ^ (crc[bufBase[p + 3]] << 5)) & hashMask;
				heads[headsPos++] = pos - hash[hashPos + value];
				hash[hashPos + value] = pos++;
				p++;
			}
		}

		internal static void GetHeads4b(byte[] bufBase, int p, uint pos, uint[] hash, uint hashPos, uint hashMask, uint[] heads, int headsPos, uint numHeads, uint[] crc)
		{
			for (; numHeads != 0u; numHeads--)
			{
				uint value = (crc[bufBase[p]] ^ bufBase[p + 1] ^ ((uint)bufBase[p + 2] << 8) ^ ((uint)bufBase[p + 3] << 16)) & hashMask;
				heads[headsPos++] = pos - hash[hashPos + value];
				hash[hashPos + value] = pos++;
				p++;
			}
		}
	}
}
