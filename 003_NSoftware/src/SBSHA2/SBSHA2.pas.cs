/*
 * Computes SHA-2 family digests over byte ranges, either streamed or in one call. Each variant
 * runs an Initialize, any number of Hash calls that feed bytes into a context struct, then a
 * Finalize; the one-shot overloads do all three on a fresh context. SHA-224 shares the 32-bit
 * context and block routine with SHA-256, and SHA-384 shares the 64-bit ones with SHA-512. Within
 * each pair, the variants differ only in their starting words and in how much of the final digest
 * is kept. Hash calls hold partial blocks in the context, so input can arrive in pieces of any
 * size.
 */
using System;
using SBUtils;


namespace SBSHA2
{
	public partial class __Global
	{
		
		/// <summary>
		/// Resets a 32-bit context with the SHA-224 starting words. Buffer is zeroed and reused if
		/// it is already 64 bytes, otherwise replaced, so a fresh struct with a null Buffer works.
		/// </summary>
		public static void InitializeSHA224(ref SBSHA2.TSHA256Context Context)
		{
			Context.Size = 0;
			if (((Context.Buffer == null) ? 0 : Context.Buffer.Length) != (int)(64))
				Context.Buffer = new byte[64];
			else
				SBUtils.__Global.ZeroMemory(Context.Buffer, 0, (Context.Buffer == null) ? 0 : Context.Buffer.Length);
			Context.BufSize = 0;
			Context.A = (uint)3238371032u;
			Context.B = (uint)914150663u;
			Context.C = (uint)812702999u;
			Context.D = (uint)4144912697u;
			Context.E = (uint)4290775857u;
			Context.F = (uint)1750603025u;
			Context.G = (uint)1694076839u;
			Context.H = (uint)3204075428u;
		}
		
		/// <summary>
		/// Identical to HashSHA256; only the starting words from InitializeSHA224 and the
		/// truncation in FinalizeSHA224 make the result SHA-224.
		/// </summary>
		public static void HashSHA224(ref SBSHA2.TSHA256Context Context, byte[] Chunk, int StartIndex, uint Size)
		{
			HashSHA256(ref Context, Chunk, StartIndex, Size);
		}
		
		/// <summary>
		/// A new context has a null Buffer, which InitializeSHA224 replaces with a 64-byte array
		/// before hashing.
		/// </summary>
		public static SBTypes.TMessageDigest224 HashSHA224(byte[] Buffer, int StartIndex, uint Size)
		{
			SBTypes.TMessageDigest224 result;
			SBSHA2.TSHA256Context Context = new SBSHA2.TSHA256Context();
			InitializeSHA224(ref Context);
			HashSHA224(ref Context, Buffer, StartIndex, Size);
			result = SBSHA2.__Global.FinalizeSHA224(ref Context);
			return result;
		}
		
		/// <summary>
		/// Finishes exactly as SHA-256, then keeps only the seven words SHADigest256To224 copies.
		/// </summary>
		public static SBTypes.TMessageDigest224 FinalizeSHA224(ref SBSHA2.TSHA256Context Context)
		{
			SBTypes.TMessageDigest224 result;
			result = SBSHA2.__Global.SHADigest256To224(SBSHA2.__Global.FinalizeSHA256(ref Context));
			return result;
		}
		
		/// <summary>
		/// Same reset as InitializeSHA224 with different starting words; needed before the first
		/// HashSHA256 on a context.
		/// </summary>
		public static void InitializeSHA256(ref SBSHA2.TSHA256Context Context)
		{
			Context.Size = 0;
			if (((Context.Buffer == null) ? 0 : Context.Buffer.Length) != (int)(64))
				Context.Buffer = new byte[64];
			else
				SBUtils.__Global.ZeroMemory(Context.Buffer, 0, (Context.Buffer == null) ? 0 : Context.Buffer.Length);
			Context.BufSize = 0;
			Context.A = (uint)1779033703u;
			Context.B = (uint)3144134277u;
			Context.C = (uint)1013904242u;
			Context.D = (uint)2773480762u;
			Context.E = (uint)1359893119u;
			Context.F = (uint)2600822924u;
			Context.G = (uint)528734635u;
			Context.H = (uint)1541459225u;
		}
		
		/// <summary>
		/// Streams bytes into the context. On return BufSize is below 64 and Buffer holds that many
		/// unprocessed bytes, while Size counts every byte accepted across calls.
		/// </summary>
		public static void HashSHA256(ref SBSHA2.TSHA256Context Context, byte[] Chunk, int StartIndex, uint Size)
		{
			uint RCount;
			// Schedule scratch of 64 words, allocated per call and reused for every block this
			// call compresses; its length matches SHA256K.
			uint[] W = new uint[64];
			// A zero-length call returns before touching Chunk or the context.
			if (Size == (int)(0))
				return;
			Context.Size = Context.Size + Size;
			if (Context.BufSize > (int)(0))
			{
				// RCount is the room left in the partial block: with 10 bytes buffered it is 54.
				RCount = (uint)(64 - Context.BufSize);
				// Input that cannot fill the partial block is only appended; BufSize 10 plus Size
				// 20 leaves BufSize 30 and compresses nothing.
				if (RCount > Size)
				{
					SBUtils.__Global.SBMove(Chunk, StartIndex, Context.Buffer, (int)(Context.BufSize), (int)(Size));
					Context.BufSize = Context.BufSize + Size;
					return;
				}
				else
				{
					// With BufSize 10 and Size 100, 54 bytes complete Buffer, it is compressed,
					// and the remaining 46 bytes continue from StartIndex+54.
					SBUtils.__Global.SBMove(Chunk, StartIndex, Context.Buffer, (int)(Context.BufSize), (int)(RCount));
					
					SBSHA2.__Global.BlockSHA256(Context.Buffer, 0, ref Context, ref W);
					Context.BufSize = 0;
					StartIndex += (int)(RCount);
					Size = Size - RCount;
				}
			}
			// Whole 64-byte blocks are compressed straight from Chunk without copying; 150 bytes
			// into an empty buffer give two blocks and 22 leftover bytes.
			while (Size >= 64)
			{
				SBSHA2.__Global.BlockSHA256(Chunk, StartIndex, ref Context, ref W);
				StartIndex += 64;
				Size = Size - 64;
			}
			// The leftover 0 to 63 bytes always land at Buffer index 0, because any earlier
			// partial block was completed above or the call already returned.
			Context.BufSize = Size;
			SBUtils.__Global.SBMove(Chunk, StartIndex, Context.Buffer, 0, (int)(Size));
		}
		
		/// <summary>
		/// One-shot SHA-256 of Size bytes starting at StartIndex, on a fresh context.
		/// </summary>
		public static SBTypes.TMessageDigest256 HashSHA256(byte[] Buffer, int StartIndex, uint Size)
		{
			SBTypes.TMessageDigest256 result;
			SBSHA2.TSHA256Context Context = new SBSHA2.TSHA256Context();
			InitializeSHA256(ref Context);
			HashSHA256(ref Context, Buffer, StartIndex, Size);
			result = SBSHA2.__Global.FinalizeSHA256(ref Context);
			return result;
		}
		
		/// <summary>
		/// 64-bit counterpart of the reset: a 128-byte Buffer and the SHA-384 starting words.
		/// </summary>
		public static void InitializeSHA384(ref SBSHA2.TSHA512Context Context)
		{
			Context.Size = 0;
			if (((Context.Buffer == null) ? 0 : Context.Buffer.Length) != (int)(128))
				Context.Buffer = new byte[128];
			else
				SBUtils.__Global.ZeroMemory(Context.Buffer, 0, (Context.Buffer == null) ? 0 : Context.Buffer.Length);
			Context.BufSize = 0;
			Context.A = (ulong)14680500436340154072uL;
			Context.B = (ulong)7105036623409894663uL;
			Context.C = (ulong)10473403895298186519uL;
			Context.D = (ulong)1526699215303891257uL;
			Context.E = (ulong)7436329637833083697uL;
			Context.F = (ulong)10282925794625328401uL;
			Context.G = (ulong)15784041429090275239uL;
			Context.H = (ulong)5167115440072839076uL;
		}
		
		/// <summary>
		/// Delegates to HashSHA512; the variant is set only by InitializeSHA384 and FinalizeSHA384.
		/// </summary>
		public static void HashSHA384(ref SBSHA2.TSHA512Context Context, byte[] Chunk, int StartIndex, uint Size)
		{
			HashSHA512(ref Context, Chunk, StartIndex, Size);
		}
		
		public static SBTypes.TMessageDigest384 HashSHA384(byte[] Buffer, int StartIndex, uint Size)
		{
			SBTypes.TMessageDigest384 result;
			SBSHA2.TSHA512Context Context = new SBSHA2.TSHA512Context();
			InitializeSHA384(ref Context);
			HashSHA384(ref Context, Buffer, StartIndex, Size);
			result = SBSHA2.__Global.FinalizeSHA384(ref Context);
			return result;
		}
		
		/// <summary>
		/// Runs the full SHA-512 finalization and keeps six 64-bit words: A1, B1, C1, D1, A2 and B2
		/// become A through F.
		/// </summary>
		public static SBTypes.TMessageDigest384 FinalizeSHA384(ref SBSHA2.TSHA512Context Context)
		{
			SBTypes.TMessageDigest384 result;
			SBTypes.TMessageDigest512 Digest = new SBTypes.TMessageDigest512();
			Digest = SBSHA2.__Global.FinalizeSHA512(ref Context);
			result.A = Digest.A1;
			result.B = Digest.B1;
			result.C = Digest.C1;
			result.D = Digest.D1;
			result.E = Digest.A2;
			result.F = Digest.B2;
			return result;
		}
		
		/// <summary>
		/// Resets a 64-bit context with the SHA-512 starting words, using the same Buffer reuse
		/// rule as the 32-bit resets but with 128 bytes.
		/// </summary>
		public static void InitializeSHA512(ref SBSHA2.TSHA512Context Context)
		{
			Context.Size = 0;
			if (((Context.Buffer == null) ? 0 : Context.Buffer.Length) != (int)(128))
				Context.Buffer = new byte[128];
			else
				SBUtils.__Global.ZeroMemory(Context.Buffer, 0, (Context.Buffer == null) ? 0 : Context.Buffer.Length);
			Context.BufSize = 0;
			Context.A = (ulong)7640891576956012808uL;
			Context.B = (ulong)13503953896175478587uL;
			Context.C = (ulong)4354685564936845355uL;
			Context.D = (ulong)11912009170470909681uL;
			Context.E = (ulong)5840696475078001361uL;
			Context.F = (ulong)11170449401992604703uL;
			Context.G = (ulong)2270897969802886507uL;
			Context.H = (ulong)6620516959819538809uL;
		}
		
		/// <summary>
		/// Same buffering scheme as HashSHA256, with 128-byte blocks and an 80-word schedule; on
		/// return BufSize is below 128.
		/// </summary>
		public static void HashSHA512(ref SBSHA2.TSHA512Context Context, byte[] Chunk, int StartIndex, uint Size)
		{
			uint RCount;
			ulong[] W = new ulong[80];
			if (Size == (int)(0))
				return;
			// Size is a long byte count, so the uint chunk length is widened before adding.
			Context.Size = (long)(Context.Size + Size);
			if (Context.BufSize > (int)(0))
			{
				// With 100 bytes buffered RCount is 28, so a 30-byte call completes and compresses
				// Buffer and leaves 2 bytes for the tail.
				RCount = (uint)(128 - Context.BufSize);
				if (RCount > Size)
				{
					SBUtils.__Global.SBMove(Chunk, StartIndex, Context.Buffer, (int)(Context.BufSize), (int)(Size));
					Context.BufSize = Context.BufSize + Size;
					return;
				}
				else
				{
					SBUtils.__Global.SBMove(Chunk, StartIndex, Context.Buffer, (int)(Context.BufSize), (int)(RCount));
					
					SBSHA2.__Global.BlockSHA512(Context.Buffer, 0, ref Context, ref W);
					Context.BufSize = 0;
					StartIndex += (int)(RCount);
					Size = Size - RCount;
				}
			}
			// Each pass compresses one 128-byte block in place from Chunk.
			while (Size >= 128)
			{
				SBSHA2.__Global.BlockSHA512(Chunk, StartIndex, ref Context, ref W);
				StartIndex += 128;
				Size = Size - 128;
			}
			Context.BufSize = Size;
			SBUtils.__Global.SBMove(Chunk, StartIndex, Context.Buffer, 0, (int)(Size));
		}
		
		public static SBTypes.TMessageDigest512 HashSHA512(byte[] Buffer, int StartIndex, uint Size)
		{
			SBTypes.TMessageDigest512 result;
			SBSHA2.TSHA512Context Context = new SBSHA2.TSHA512Context();
			InitializeSHA512(ref Context);
			HashSHA512(ref Context, Buffer, StartIndex, Size);
			result = SBSHA2.__Global.FinalizeSHA512(ref Context);
			return result;
		}
		
		/// <summary>
		/// A null Buffer hashes as empty input, because Size 0 makes HashSHA512 return before
		/// reading it.
		/// </summary>
		public static SBTypes.TMessageDigest512 HashSHA512(byte[] Buffer)
		{
			SBTypes.TMessageDigest512 result;
			result = SBSHA2.__Global.HashSHA512(Buffer, 0, (Buffer == null) ? 0 : (uint)(Buffer).Length);
			return result;
		}
		/// <summary>
		/// 64 constant words, as many as the schedule array in HashSHA256 holds.
		/// </summary>
		internal static readonly uint[] SHA256K =
		{
			(uint)1116352408, (uint)1899447441, (uint)3049323471, (uint)3921009573, (uint)961987163, (uint)1508970993,
			(uint)2453635748, (uint)2870763221, (uint)3624381080, (uint)310598401, (uint)607225278, (uint)1426881987,
			(uint)1925078388, (uint)2162078206, (uint)2614888103, (uint)3248222580, (uint)3835390401, (uint)4022224774,
			(uint)264347078, (uint)604807628, (uint)770255983, (uint)1249150122, (uint)1555081692, (uint)1996064986,
			(uint)2554220882, (uint)2821834349, (uint)2952996808, (uint)3210313671, (uint)3336571891, (uint)3584528711,
			(uint)113926993, (uint)338241895, (uint)666307205, (uint)773529912, (uint)1294757372, (uint)1396182291,
			(uint)1695183700, (uint)1986661051, (uint)2177026350, (uint)2456956037, (uint)2730485921, (uint)2820302411,
			(uint)3259730800, (uint)3345764771, (uint)3516065817, (uint)3600352804, (uint)4094571909, (uint)275423344,
			(uint)430227734, (uint)506948616, (uint)659060556, (uint)883997877, (uint)958139571, (uint)1322822218,
			(uint)1537002063, (uint)1747873779, (uint)1955562222, (uint)2024104815, (uint)2227730452, (uint)2361852424,
			(uint)2428436474, (uint)2756734187, (uint)3204031479, (uint)3329325298
		};
		/// <summary>
		/// 80 constant words, matching the 80-entry schedule array in HashSHA512.
		/// </summary>
		internal static readonly ulong[] SHA512K =
		{
			(ulong)4794697086780616226uL, (ulong)8158064640168781261uL, (ulong)13096744586834688815uL, (ulong)16840607885511220156uL,
			(ulong)4131703408338449720uL, (ulong)6480981068601479193uL, (ulong)10538285296894168987uL, (ulong)12329834152419229976uL,
			(ulong)15566598209576043074uL, (ulong)1334009975649890238uL, (ulong)2608012711638119052uL, (ulong)6128411473006802146uL,
			(ulong)8268148722764581231uL, (ulong)9286055187155687089uL, (ulong)11230858885718282805uL, (ulong)13951009754708518548uL,
			(ulong)16472876342353939154uL, (ulong)17275323862435702243uL, (ulong)1135362057144423861uL, (ulong)2597628984639134821uL,
			(ulong)3308224258029322869uL, (ulong)5365058923640841347uL, (ulong)6679025012923562964uL, (ulong)8573033837759648693uL,
			(ulong)10970295158949994411uL, (ulong)12119686244451234320uL, (ulong)12683024718118986047uL, (ulong)13788192230050041572uL,
			(ulong)14330467153632333762uL, (ulong)15395433587784984357uL, (ulong)489312712824947311uL, (ulong)1452737877330783856uL,
			(ulong)2861767655752347644uL, (ulong)3322285676063803686uL, (ulong)5560940570517711597uL, (ulong)5996557281743188959uL,
			(ulong)7280758554555802590uL, (ulong)8532644243296465576uL, (ulong)9350256976987008742uL, (ulong)10552545826968843579uL,
			(ulong)11727347734174303076uL, (ulong)12113106623233404929uL, (ulong)14000437183269869457uL, (ulong)14369950271660146224uL,
			(ulong)15101387698204529176uL, (ulong)15463397548674623760uL, (ulong)17586052441742319658uL, (ulong)1182934255886127544uL,
			(ulong)1847814050463011016uL, (ulong)2177327727835720531uL, (ulong)2830643537854262169uL, (ulong)3796741975233480872uL,
			(ulong)4115178125766777443uL, (ulong)5681478168544905931uL, (ulong)6601373596472566643uL, (ulong)7507060721942968483uL,
			(ulong)8399075790359081724uL, (ulong)8693463985226723168uL, (ulong)9568029438360202098uL, (ulong)10144078919501101548uL,
			(ulong)10430055236837252648uL, (ulong)11840083180663258601uL, (ulong)13761210420658862357uL, (ulong)14299343276471374635uL,
			(ulong)14566680578165727644uL, (ulong)15097957966210449927uL, (ulong)16922976911328602910uL, (ulong)17689382322260857208uL,
			(ulong)500013540394364858uL, (ulong)748580250866718886uL, (ulong)1242879168328830382uL, (ulong)1977374033974150939uL,
			(ulong)2944078676154940804uL, (ulong)3659926193048069267uL, (ulong)4368137639120453308uL, (ulong)4836135668995329356uL,
			(ulong)5532061633213252278uL, (ulong)6448918945643986474uL, (ulong)6902733635092675308uL, (ulong)7801388544844847127uL
		};
		
		/// <summary>
		/// Copies seven fields of a 256-bit digest, A1 to D1 and A2 to C2, into a 224-bit one.
		/// </summary>
		internal static SBTypes.TMessageDigest224 SHADigest256To224(SBTypes.TMessageDigest256 Digest)
		{
			SBTypes.TMessageDigest224 result;
			result.A1 = Digest.A1;
			result.B1 = Digest.B1;
			result.C1 = Digest.C1;
			result.D1 = Digest.D1;
			result.A2 = Digest.A2;
			result.B2 = Digest.B2;
			result.C2 = Digest.C2;
			return result;
		}
	}
	
	
	/// <summary>
	/// Holds SHA-224/256 state: Size is the total bytes accepted, Buffer holds a pending partial
	/// block of BufSize bytes, and A to H are the chaining words. Because this is a struct it is
	/// passed by ref, and a copy shares the same Buffer array, so hashing through two copies mixes
	/// their pending bytes.
	/// </summary>
	public struct TSHA256Context
	{
		public long Size;
		public byte[] Buffer;
		public uint BufSize;
		public uint A;
		public uint B;
		public uint C;
		public uint D;
		public uint E;
		public uint F;
		public uint G;
		public uint H;

		/// <summary>
		/// Allocates Buffer only; the chaining words and counters still need InitializeSHA224 or
		/// InitializeSHA256.
		/// </summary>
		public void Initialize()
		{
			Buffer = new byte[64];
		}
	};

	/// <summary>
	/// Same layout for SHA-384/512, with 64-bit chaining words and a 128-byte block buffer.
	/// </summary>
	public struct TSHA512Context
	{
		public long Size;
		public byte[] Buffer;
		public uint BufSize;
		public ulong A;
		public ulong B;
		public ulong C;
		public ulong D;
		public ulong E;
		public ulong F;
		public ulong G;
		public ulong H;

		/// <summary>
		/// Allocates Buffer only; InitializeSHA384 or InitializeSHA512 still sets the counters and
		/// chaining words.
		/// </summary>
		public void Initialize()
		{
			Buffer = new byte[128];
		}
	};

	/// <summary>
	/// Empty subclass that exposes __Global's members under the name Unit.
	/// </summary>
	public class Unit : __Global
	{
	}

	/// <summary>
	/// Holds one TSHA512Context in a static field, so whatever is stored in Value is shared by all
	/// code in the process.
	/// </summary>
	internal static class TSHA384Context
	{
		public static SBSHA2.TSHA512Context Value;
	}
}
