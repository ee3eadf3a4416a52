using System;
using SBBLAKE2;

namespace SBArgon2
{
	/// <summary>
	/// Argon2d/i/id (RFC 9106). Argon2Hash fills the memory segment by segment with FillSegment and
	/// returns the tag; Type is 0 (d), 1 (i) or 2 (id), Version 0x10 or 0x13.
	/// </summary>
	public class __Global
	{
		const int SyncPoints = 4;
		const int QWords = 128;

		static byte[] Blake2b(int OutLen, params byte[][] Parts)
		{
			TBlake2BContext ctx = new TBlake2BContext();
			SBBLAKE2.__Global.InitializeBlake2B(ref ctx, OutLen, new byte[0]);
			foreach (byte[] p in Parts)
				if (p.Length > 0)
					SBBLAKE2.__Global.HashBlake2B(ref ctx, p, 0, (ulong)p.Length);
			return SBBLAKE2.__Global.FinalizeBlake2B(ref ctx);
		}

		static byte[] LE32(uint V)
		{
			return BitConverter.GetBytes(V);
		}

		/// <summary>
		/// The variable-length hash H'.
		/// </summary>
		static byte[] HPrime(int T, byte[] X)
		{
			if (T <= 64)
				return Blake2b(T, LE32((uint)T), X);
			byte[] result = new byte[T];
			int r = (T + 31) / 32 - 2;
			byte[] v = Blake2b(64, LE32((uint)T), X);
			Array.Copy(v, 0, result, 0, 32);
			for (int i = 1; i < r; i++)
			{
				v = Blake2b(64, v);
				Array.Copy(v, 0, result, 32 * i, 32);
			}
			byte[] last = Blake2b(T - 32 * r, v);
			Array.Copy(last, 0, result, 32 * r, last.Length);
			return result;
		}

		static ulong BlaMka(ulong X, ulong Y)
		{
			return X + Y + 2 * (X & 0xFFFFFFFF) * (Y & 0xFFFFFFFF);
		}

		static ulong Ror(ulong X, int N)
		{
			return (X >> N) | (X << (64 - N));
		}

		static void GB(ulong[] V, int A, int B, int C, int D)
		{
			V[A] = BlaMka(V[A], V[B]); V[D] = Ror(V[D] ^ V[A], 32);
			V[C] = BlaMka(V[C], V[D]); V[B] = Ror(V[B] ^ V[C], 24);
			V[A] = BlaMka(V[A], V[B]); V[D] = Ror(V[D] ^ V[A], 16);
			V[C] = BlaMka(V[C], V[D]); V[B] = Ror(V[B] ^ V[C], 63);
		}

		static void Round(ulong[] V, int[] I)
		{
			GB(V, I[0], I[4], I[8], I[12]); GB(V, I[1], I[5], I[9], I[13]);
			GB(V, I[2], I[6], I[10], I[14]); GB(V, I[3], I[7], I[11], I[15]);
			GB(V, I[0], I[5], I[10], I[15]); GB(V, I[1], I[6], I[11], I[12]);
			GB(V, I[2], I[7], I[8], I[13]); GB(V, I[3], I[4], I[9], I[14]);
		}

		/// <summary>
		/// Next = G(Prev, Ref), or G(Prev, Ref) xor Next when WithXor.
		/// </summary>
		static void FillBlock(ulong[] Mem, int Prev, ulong[] RefMem, int Ref, ulong[] NextMem, int Next, bool WithXor)
		{
			ulong[] r = new ulong[QWords], t = new ulong[QWords];
			for (int i = 0; i < QWords; i++)
			{
				r[i] = RefMem[Ref + i] ^ Mem[Prev + i];
				t[i] = WithXor ? r[i] ^ NextMem[Next + i] : r[i];
			}
			int[] idx = new int[16];
			for (int i = 0; i < 8; i++)
			{
				for (int j = 0; j < 16; j++) idx[j] = 16 * i + j;
				Round(r, idx);
			}
			for (int i = 0; i < 8; i++)
			{
				for (int j = 0; j < 8; j++)
				{
					idx[2 * j] = 2 * i + 16 * j;
					idx[2 * j + 1] = 2 * i + 16 * j + 1;
				}
				Round(r, idx);
			}
			for (int i = 0; i < QWords; i++)
				NextMem[Next + i] = t[i] ^ r[i];
		}

		static uint IndexAlpha(TSBArgon2Instance Inst, TSBArgon2Position Pos, uint PseudoRand, bool SameLane)
		{
			long area;
			if (Pos.Pass == 0)
			{
				if (Pos.Slice == 0)
					area = Pos.Index - 1;
				else if (SameLane)
					area = Pos.Slice * Inst.SegmentLength + Pos.Index - 1;
				else
					area = Pos.Slice * Inst.SegmentLength + (Pos.Index == 0 ? -1 : 0);
			}
			else
			{
				if (SameLane)
					area = Inst.LaneLength - Inst.SegmentLength + Pos.Index - 1;
				else
					area = Inst.LaneLength - Inst.SegmentLength + (Pos.Index == 0 ? -1 : 0);
			}
			ulong rel = PseudoRand;
			rel = rel * rel >> 32;
			rel = (ulong)area - 1 - ((ulong)area * rel >> 32);
			ulong start = 0;
			if (Pos.Pass != 0)
				start = Pos.Slice == SyncPoints - 1 ? 0 : (ulong)(Pos.Slice + 1) * Inst.SegmentLength;
			return (uint)((start + rel) % Inst.LaneLength);
		}

		internal static void FillSegment(TSBArgon2Instance Inst, ref TSBArgon2Position Pos)
		{
			bool independent = Inst.Argon2Type == 1 || (Inst.Argon2Type == 2 && Pos.Pass == 0 && Pos.Slice < SyncPoints / 2);
			ulong[] zero = new ulong[QWords], input = new ulong[QWords], address = new ulong[QWords];
			if (independent)
			{
				input[0] = Pos.Pass; input[1] = Pos.Lane; input[2] = Pos.Slice;
				input[3] = Inst.MemoryBlocks; input[4] = Inst.Passes; input[5] = Inst.Argon2Type;
			}
			uint startIndex = 0;
			if (Pos.Pass == 0 && Pos.Slice == 0)
			{
				startIndex = 2;
				if (independent)
					NextAddresses(address, input, zero);
			}
			long cur = (long)Pos.Lane * Inst.LaneLength + (long)Pos.Slice * Inst.SegmentLength + startIndex;
			long prev = cur % Inst.LaneLength == 0 ? cur + Inst.LaneLength - 1 : cur - 1;
			for (uint i = startIndex; i < Inst.SegmentLength; i++, cur++, prev++)
			{
				if (cur % Inst.LaneLength == 1)
					prev = cur - 1;
				ulong pseudo;
				if (independent)
				{
					if (i % QWords == 0)
						NextAddresses(address, input, zero);
					pseudo = address[i % QWords];
				}
				else
					pseudo = Inst.Memory[prev * QWords];
				ulong refLane = (pseudo >> 32) % Inst.Lanes;
				if (Pos.Pass == 0 && Pos.Slice == 0)
					refLane = Pos.Lane;
				Pos.Index = i;
				uint refIndex = IndexAlpha(Inst, Pos, (uint)pseudo, refLane == Pos.Lane);
				long refBlock = (long)Inst.LaneLength * (long)refLane + refIndex;
				bool withXor = Inst.Version != 0x10 && Pos.Pass != 0;
				FillBlock(Inst.Memory, (int)(prev * QWords), Inst.Memory, (int)(refBlock * QWords), Inst.Memory, (int)(cur * QWords), withXor);
			}
		}

		static void NextAddresses(ulong[] Address, ulong[] Input, ulong[] Zero)
		{
			Input[6]++;
			FillBlock(Zero, 0, Input, 0, Address, 0, false);
			FillBlock(Zero, 0, Address, 0, Address, 0, false);
		}

		static byte[] BlockBytes(ulong[] Mem, long Block)
		{
			byte[] b = new byte[QWords * 8];
			for (int i = 0; i < QWords; i++)
				BitConverter.GetBytes(Mem[Block * QWords + i]).CopyTo(b, 8 * i);
			return b;
		}

		public static byte[] Argon2Hash(uint TimeCost, uint MemoryCost, uint Parallelism, byte[] Password, byte[] Salt, uint TagLength, uint Type, uint Version)
		{
			byte[] pwd = Password ?? new byte[0], salt = Salt ?? new byte[0];
			byte[] h0 = Blake2b(64, LE32(Parallelism), LE32(TagLength), LE32(MemoryCost), LE32(TimeCost), LE32(Version), LE32(Type),
				LE32((uint)pwd.Length), pwd, LE32((uint)salt.Length), salt, LE32(0), LE32(0));
			uint blocks = Math.Max(MemoryCost, 8 * Parallelism);
			blocks = blocks / (SyncPoints * Parallelism) * (SyncPoints * Parallelism);
			TSBArgon2Instance inst = new TSBArgon2Instance();
			inst.Version = Version;
			inst.Passes = TimeCost;
			inst.MemoryBlocks = blocks;
			inst.Lanes = Parallelism;
			inst.Threads = 1;
			inst.LaneLength = blocks / Parallelism;
			inst.SegmentLength = inst.LaneLength / SyncPoints;
			inst.Argon2Type = Type;
			inst.Memory = new ulong[(long)blocks * QWords];
			byte[] seed = new byte[72];
			Array.Copy(h0, seed, 64);
			for (uint l = 0; l < Parallelism; l++)
				for (uint j = 0; j < 2; j++)
				{
					LE32(j).CopyTo(seed, 64);
					LE32(l).CopyTo(seed, 68);
					byte[] b = HPrime(1024, seed);
					long off = ((long)l * inst.LaneLength + j) * QWords;
					for (int i = 0; i < QWords; i++)
						inst.Memory[off + i] = BitConverter.ToUInt64(b, 8 * i);
				}
			for (uint pass = 0; pass < TimeCost; pass++)
				for (byte slice = 0; slice < SyncPoints; slice++)
					for (uint lane = 0; lane < Parallelism; lane++)
					{
						TSBArgon2Position pos = new TSBArgon2Position();
						pos.Pass = pass;
						pos.Lane = lane;
						pos.Slice = slice;
						FillSegment(inst, ref pos);
					}
			ulong[] c = new ulong[QWords];
			for (uint l = 0; l < Parallelism; l++)
			{
				long last = ((long)l * inst.LaneLength + inst.LaneLength - 1) * QWords;
				for (int i = 0; i < QWords; i++)
					c[i] ^= inst.Memory[last + i];
			}
			byte[] result = HPrime((int)TagLength, BlockBytes(c, 0));
			inst.Destroy();
			return result;
		}
	}
}
