/*
 * Computes keyed MACs over MD5, SHA-1, SHA-224, SHA-256, SHA-384 and SHA-512 in the HMAC layout. A
 * key up to the block size is zero-padded to it, a longer key is replaced by its digest, and XOR
 * with 0x36 and 0x5c yields the inner and outer pads. Each Initialize method builds the pads and
 * feeds the inner pad into the hash state held in the context struct, and the Hash methods then
 * stream message bytes into that same state. The SHA-2 Finalize methods close the inner hash, then
 * hash the outer pad plus the inner digest in a fresh context.
 */
using System;
using SBTypes;
using SBUtils;
using SBSHA;
using SBSHA2;
using SBMD;
namespace SBHMAC
{
	/// <summary>
	/// State for a streaming MD5 MAC: A to D are the running chaining words, Buffer holds up to 63
	/// bytes that do not yet form a full block (BufSize counts them), and Size totals the message
	/// bytes hashed so far.
	/// </summary>
	public struct TMACMD5Context
	{
		public byte[] NKey;
		public byte[] iKey;
		public byte[] oKey;
		public uint Size;
		public byte[] Buffer;
		public uint BufSize;
		public uint A;
		public uint B;
		public uint C;
		public uint D;
		/// <summary>
		/// Allocates the arrays at the sizes InitializeMACMD5 expects; InitializeMACMD5 also
		/// allocates any array that is null or wrongly sized, so calling this first is optional.
		/// </summary>
		public void Initialize()
		{
			NKey = new byte[64];
			iKey = new byte[64];
			oKey = new byte[80];
			Buffer = new byte[64];
		}
	}
	
	/// <summary>
	/// Same layout as the MD5 context with a fifth chaining word E, since the SHA-1 state has five
	/// words.
	/// </summary>
	public struct TMACSHA1Context
	{
		public byte[] NKey;
		public byte[] iKey;
		public byte[] oKey;
		public uint Size;
		public byte[] Buffer;
		public uint BufSize;
		public uint A;
		public uint B;
		public uint C;
		public uint D;
		public uint E;
		public void Initialize()
		{
			NKey = new byte[64];
			iKey = new byte[64];
			oKey = new byte[84];
			Buffer = new byte[64];
		}
	}
	/// <summary>
	/// Holds the library SHA-256 inner-hash state plus the 64-byte outer pad kept for finalization;
	/// the SHA-224 functions also use it, since they share the 64-byte block.
	/// </summary>
	public struct TMACSHA256Context
	{
		public byte[] oKey;
		public TSHA256Context Ctx;
		public void Initialize()
		{
			oKey = new byte[64];
			Ctx.Initialize();
		}
	}
	/// <summary>
	/// Holds the library SHA-512 inner-hash state plus the 128-byte outer pad; the SHA-384
	/// functions also use it.
	/// </summary>
	public struct TMACSHA512Context
	{
		public byte[] oKey;
		public TSHA512Context Ctx;
		public void Initialize()
		{
			oKey = new byte[128];
			Ctx.Initialize();
		}
	}
	
	
	
	public partial class __Global
	{
		
		public static void InitializeMACMD5(ref SBHMAC.TMACMD5Context Context, byte[] Key)
		{
			// Resetting Size and BufSize lets a context be reused for a new key without leftovers
			// from an earlier message.
			Context.Size = 0;
			if ((Context.iKey == null) || (Context.iKey.Length != 64))
				Context.iKey = new byte[64];
			if ((Context.oKey == null) || (Context.oKey.Length != 80))
				Context.oKey = new byte[80];
			if ((Context.Buffer == null) || (Context.Buffer.Length != 64))
				Context.Buffer = new byte[64];
			else
				SBUtils.__Global.ZeroMemory(Context.Buffer, 0, Context.Buffer.Length);
			Context.BufSize = 0;
			// NKey must be all zero before the key is copied in, because the bytes past the key's
			// length act as the padding that the pad loop XORs.
			if ((Context.NKey == null) || (Context.NKey.Length != 64))
				Context.NKey = new byte[64];
			else
				SBUtils.__Global.ZeroMemory(Context.NKey, 0, Context.NKey.Length);
			uint K;
			// Only keys longer than 64 bytes are hashed; a 64-byte key is used as is. A 100-byte
			// key becomes its 16-byte MD5 digest followed by 48 zero bytes, and a null key leaves
			// NKey all zero.
			if ((Key == null ? 0 : Key.Length) > 64)
			{
				 byte[] D; 
				SBTypes.TMessageDigest128 Digest = SBMD.__Global.HashMD5(Key, (Key == null) ? 0 : ((uint)Key.Length));
				D = SBUtils.__Global.DigestToByteArray128(Digest);
				SBUtils.__Global.SBMove(D, 0, Context.NKey, 0, D.Length);
				SBUtils.__Global.ReleaseArray(ref D); 
				
			}
			else
				SBUtils.__Global.SBMove(Key, 0, Context.NKey, 0, (Key == null) ? 0 : Key.Length);
			// Runs over all 64 NKey bytes, so iKey is fully rewritten (hence it is not zeroed
			// above), while only the first 64 of oKey's 80 bytes are set here.
			for (K = 0; K <= (uint)(Context.NKey.Length - 1); K++)
			{
				Context.iKey[K] = (byte)(Context.NKey[K] ^ 0x36);
				Context.oKey[K] = (byte)(Context.NKey[K] ^ 0x5c);
			}
			// These are the starting chaining values for the inner hash, which immediately absorbs
			// the inner pad as its first block.
			Context.A = 1732584193u;
			Context.B = 4023233417u;
			Context.C = 2562383102u;
			Context.D = 271733878u;
			uint[] MBlock;
			MBlock = new uint[16];
			// The 64-byte inner pad is copied into sixteen 32-bit words, the form InternalMD5
			// takes.
			SBUtils.__Global.SBMove(Context.iKey, 0, MBlock, 0, 64);
			SBMD.__Global.InternalMD5(MBlock, ref Context.A, ref Context.B, ref Context.C, ref Context.D);
			SBUtils.__Global.ReleaseArray(ref MBlock);
		}
		
		/// <summary>
		/// Feeds message bytes into the inner hash. It first completes any buffered partial block,
		/// then hashes whole 64-byte blocks straight from Chunk, and keeps the tail in Buffer.
		/// Example: with BufSize 10 and a 100-byte chunk, 54 bytes fill the buffer, which is
		/// hashed; the remaining 46 bytes are too few for a block, so they are copied from offset
		/// 54 into Buffer and BufSize becomes 46.
		/// </summary>
		public static void HashMACMD5(ref SBHMAC.TMACMD5Context Context, byte[] Chunk)
		{
			uint Size = (uint)((Chunk == null) ? 0 : Chunk.Length);
			// A null or empty chunk changes nothing, not even Size.
			if (Size == 0)
				return;
			Context.Size += Size;
			 uint RestSize; 
			uint Done = 0; 
			uint[] MBlock;
			MBlock = new uint[16];
			if (Context.BufSize > 0)
			{
				RestSize = 64 - Context.BufSize;
				// When the chunk cannot complete the buffer, it is only appended; Size was already
				// counted above.
				if (RestSize > Size)
				{
					SBUtils.__Global.SBMove(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)Size);
					Context.BufSize += Size;
					return;
				}
				else
				{
					SBUtils.__Global.SBMove(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)RestSize);
					Done += RestSize;
					Size -= RestSize;
					SBUtils.__Global.SBMove(Context.Buffer, 0, MBlock, 0, 64);
					SBMD.__Global.InternalMD5(MBlock, ref Context.A, ref Context.B, ref Context.C, ref Context.D);
					Context.BufSize = 0;
				}
				
			}
			// From here on, RestSize serves as the offset within the part of Chunk after Done.
			RestSize = 0;
			while (Size >= 64)
			{
				SBUtils.__Global.SBMove(Chunk, (int)(RestSize + Done), MBlock, 0, 64);
				SBMD.__Global.InternalMD5(MBlock, ref Context.A, ref Context.B, ref Context.C, ref Context.D);
				RestSize += 64;
				Size -= 64;
			}
			if (Size > 0)
			{
				SBUtils.__Global.SBMove(Chunk, (int)(RestSize + Done), Context.Buffer, 0, (int)Size);
				Context.BufSize = Size;
			}
			
		}
		
		/// <summary>
		/// Copies Count bytes from Offset into a temporary array, so the whole-array overload can
		/// process them from index 0.
		/// </summary>
		public static void HashMACMD5(ref SBHMAC.TMACMD5Context Context, byte[] Chunk, int Offset, int Count)
		{
			byte[] A;
			A = null;
			SBUtils.__Global.SetLength(ref A, Count);
			SBUtils.__Global.SBMove(Chunk, Offset, A, 0, Count);
            SBHMAC.__Global.HashMACMD5(ref Context, A);
			SBUtils.__Global.ReleaseArray(ref A);
		}
		
		public static void InitializeMACSHA1(ref SBHMAC.TMACSHA1Context Context, byte[] Key)
		{
			Context.Size = 0;
			if ((Context.Buffer == null) || (Context.Buffer.Length != 64))
				Context.Buffer = new byte[64];
			else
				SBUtils.__Global.ZeroMemory(Context.Buffer, 0, Context.Buffer.Length);
			if ((Context.NKey == null) || (Context.NKey.Length != 64))
				Context.NKey = new byte[64];
			else
				SBUtils.__Global.ZeroMemory(Context.NKey, 0, Context.NKey.Length);
			if ((Context.iKey == null) || (Context.iKey.Length != 64))
				Context.iKey = new byte[64];
			if ((Context.oKey == null) || (Context.oKey.Length != 84))
				Context.oKey = new byte[84];
			Context.BufSize = 0;
			uint T;
			// As with MD5, only keys over 64 bytes are hashed, here to a 20-byte SHA-1 digest that
			// is padded with zeros to 64 bytes.
			if ((Key == null ? 0 : Key.Length) > 64)
			{
				 byte[] Q; 
				SBTypes.TMessageDigest160 Digest = SBSHA.__Global.HashSHA1(Key, (Key == null) ? 0 : ((uint)Key.Length));
				Q = SBUtils.__Global.DigestToByteArray160(Digest);
				SBUtils.__Global.SBMove(Q, 0, Context.NKey, 0, Q.Length);
				SBUtils.__Global.ReleaseArray(ref Q); 
				
			}
			else
				SBUtils.__Global.SBMove(Key, 0, Context.NKey, 0, (Key == null) ? 0 : Key.Length);
			for (T = 0; T <= (uint)(Context.NKey.Length - 1); T++)
			{
				Context.iKey[T] = (byte)(Context.NKey[T] ^ 0x36);
				Context.oKey[T] = (byte)(Context.NKey[T] ^ 0x5c);
			}
			Context.A = 1732584193u;
			Context.B = 4023233417u;
			Context.C = 2562383102u;
			Context.D = 271733878u;
			// After the five chaining words are set, BlockMACSHA1 processes iKey as the first
			// block.
			Context.E = 3285377520u;
			SBHMAC.__Global.BlockMACSHA1(Context.iKey, ref Context);
		}
		
		/// <summary>
		/// Uses the same buffering scheme as HashMACMD5, but the caller supplies Size, and bytes
		/// are read from Chunk starting at index 0.
		/// </summary>
		public static void HashMACSHA1(ref SBHMAC.TMACSHA1Context Context, byte[] Chunk, uint Size)
		{
			uint Length;
			byte[] MBlock;
			uint Done = 0;
			if (Size == 0)
				return;
			Context.Size += Size;
			if (Context.BufSize > 0)
			{
				Length = 64 - Context.BufSize;
				if (Length > Size)
				{
					SBUtils.__Global.SBMove(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)Size);
					Context.BufSize += Size;
					return;
				}
				else
				{
					SBUtils.__Global.SBMove(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)Length);
					Done += Length;
					Size -= Length;
					SBHMAC.__Global.BlockMACSHA1(Context.Buffer, ref Context);
					Context.BufSize = 0;
				}
				
			}
			uint K = 0;
			MBlock = null;
			// One 64-byte scratch block is reused for every full block copied from Chunk.
			SBUtils.__Global.SetLength(ref MBlock, 64);
			while (Size >= 64)
			{
				SBUtils.__Global.SBMove(Chunk, (int)(Done + K), MBlock, 0, 64);
				SBHMAC.__Global.BlockMACSHA1(MBlock, ref Context);
				K += 64;
				Size -= 64;
			}
			SBUtils.__Global.ReleaseArray(ref MBlock); 
			if (Size > 0)
			{
				SBUtils.__Global.SBMove(Chunk, (int)(Done + K), Context.Buffer, 0, (int)Size);
				Context.BufSize = Size;
			}
			
		}
		
		/// <summary>
		/// Copies the Offset/Count slice with CloneArray and passes its length as Size.
		/// </summary>
		public static void HashMACSHA1(ref SBHMAC.TMACSHA1Context Context, System.Byte[] Chunk, int Offset, int Count)
		{
			byte[] A;
			A = SBUtils.__Global.CloneArray(Chunk, Offset, Count);
			SBHMAC.__Global.HashMACSHA1(ref Context, A, (uint)((A == null) ? 0 : A.Length));
			SBUtils.__Global.ReleaseArray(ref A);
		}
		
		/// <summary>
		/// Unlike MD5 and SHA-1, this keeps the pads in local arrays and hands the inner pad to the
		/// library SHA-256 context; only the outer pad is stored, for FinalizeMACSHA256.
		/// </summary>
		public static void InitializeMACSHA256(ref SBHMAC.TMACSHA256Context Context, byte[] Key)
		{
			SBTypes.TMessageDigest256 DgstK; 
			uint N;
			byte[] Kx = new byte[64];
			 byte[] Kx2 = new byte[64]; 
			Context.Ctx.Initialize();
			if ((Context.oKey == null) || (Context.oKey.Length != 64))
				Context.oKey = new byte[64];
			SBUtils.__Global.ZeroMemory(Kx, 0, Kx.Length);
			// Keys over 64 bytes are replaced by their 32-byte SHA-256 digest, which leaves the
			// other 32 bytes of Kx zero.
			if ((Key == null ? 0 : Key.Length) > 64)
			{
				DgstK = SBSHA2.__Global.HashSHA256(Key, 0, (Key == null) ? 0 : ((uint)Key.Length));
				byte[] dgsk = SBUtils.__Global.DigestToByteArray256(DgstK);
				SBUtils.__Global.SBMove(dgsk, 0, Kx, 0, dgsk.Length);
				SBUtils.__Global.ReleaseArray(ref dgsk); 
				
			}
			else
				SBUtils.__Global.SBMove(Key, 0, Kx, 0, (Key == null) ? 0 : Key.Length);
			for (N = 0; N <= 63; N++)
			{
				Kx2[N] = (byte)(Kx[N] ^ 0x36);
				Context.oKey[N] = (byte)(Kx[N] ^ 0x5c);
			}
			// The context is reset before the 64-byte inner pad is hashed, so each call starts a
			// fresh MAC.
			SBSHA2.__Global.InitializeSHA256(ref Context.Ctx);
			SBSHA2.__Global.HashSHA256(ref Context.Ctx, Kx2, 0, (Kx2 == null) ? 0 : ((uint)Kx2.Length));
		}
		
		/// <summary>
		/// Completes the inner hash, then hashes oKey followed by the 32-byte inner digest in a
		/// separate context, and returns that outer digest as the MAC.
		/// </summary>
		public static TMessageDigest256 FinalizeMACSHA256(ref SBHMAC.TMACSHA256Context Context)
		{
			TMessageDigest256 Result; 
			var TempCtx = new TSHA256Context();
			TempCtx = default(TSHA256Context); 
			Result = SBSHA2.__Global.FinalizeSHA256(ref Context.Ctx);
			SBSHA2.__Global.InitializeSHA256(ref TempCtx);
			SBSHA2.__Global.HashSHA256(ref TempCtx, Context.oKey, 0, (Context.oKey == null) ? 0 : ((uint)Context.oKey.Length));
			SBSHA2.__Global.HashSHA256(ref TempCtx, SBUtils.__Global.DigestToByteArray256(Result), 0, 32);
			Result = SBSHA2.__Global.FinalizeSHA256(ref TempCtx);
			return Result;
		}
		
		/// <summary>
		/// Passes the slice straight to the inner hash. Size is cast to uint, so it is expected to
		/// be non-negative.
		/// </summary>
		public static void HashMACSHA256(ref SBHMAC.TMACSHA256Context Context, byte[] Chunk, int StartIndex, int Size)
		{
			SBSHA2.__Global.HashSHA256(ref Context.Ctx, Chunk, StartIndex, (uint)Size);
		}
		
		/// <summary>
		/// Same steps as the SHA-256 setup but with a 128-byte block: a key over 128 bytes becomes
		/// its 64-byte SHA-512 digest plus 64 zero bytes.
		/// </summary>
		public static void InitializeMACSHA512(ref SBHMAC.TMACSHA512Context Context, byte[] Key)
		{
			SBTypes.TMessageDigest512 DgstK; 
			uint N;
			byte[] Kx = new byte[128];
			 byte[] Kx2 = new byte[128]; 
			Context.Ctx.Initialize();
			if ((Context.oKey == null) || (Context.oKey.Length != 128))
				Context.oKey = new byte[128];
			SBUtils.__Global.ZeroMemory(Kx, 0, Kx.Length);
			if ((Key == null ? 0 : Key.Length) > 128)
			{
				DgstK = SBSHA2.__Global.HashSHA512(Key, 0, (Key == null) ? 0 : ((uint)Key.Length));
				byte[] dgsk = SBUtils.__Global.DigestToByteArray512(DgstK);
				SBUtils.__Global.SBMove(dgsk, 0, Kx, 0, dgsk.Length);
				SBUtils.__Global.ReleaseArray(ref dgsk); 
				
			}
			else
				SBUtils.__Global.SBMove(Key, 0, Kx, 0, (Key == null) ? 0 : Key.Length);
			for (N = 0; N <= 127; N++)
			{
				Kx2[N] = (byte)(Kx[N] ^ 0x36);
				Context.oKey[N] = (byte)(Kx[N] ^ 0x5c);
			}
			SBSHA2.__Global.InitializeSHA512(ref Context.Ctx);
			SBSHA2.__Global.HashSHA512(ref Context.Ctx, Kx2, 0, (Kx2 == null) ? 0 : ((uint)Kx2.Length));
		}
		
		/// <summary>
		/// Runs the outer step as in FinalizeMACSHA256, feeding the 128-byte outer pad and then the
		/// 64-byte inner digest.
		/// </summary>
		public static TMessageDigest512 FinalizeMACSHA512(ref SBHMAC.TMACSHA512Context Context)
		{
			TMessageDigest512 Result; 
			var TempCtx = new TSHA512Context();
			TempCtx = default(TSHA512Context); 
			Result = SBSHA2.__Global.FinalizeSHA512(ref Context.Ctx);
			SBSHA2.__Global.InitializeSHA512(ref TempCtx);
			SBSHA2.__Global.HashSHA512(ref TempCtx, Context.oKey, 0, (Context.oKey == null) ? 0 : ((uint)Context.oKey.Length));
			SBSHA2.__Global.HashSHA512(ref TempCtx, SBUtils.__Global.DigestToByteArray512(Result), 0, 64);
			Result = SBSHA2.__Global.FinalizeSHA512(ref TempCtx);
			return Result;
		}
		
		public static void HashMACSHA512(ref SBHMAC.TMACSHA512Context Context, byte[] Chunk, int StartIndex, int Size)
		{
			SBSHA2.__Global.HashSHA512(ref Context.Ctx, Chunk, StartIndex, (uint)Size);
		}
		
		/// <summary>
		/// Uses the SHA-256 context and its 64-byte block but SHA-224 hashing; a key over 64 bytes
		/// becomes its 28-byte digest plus 36 zero bytes.
		/// </summary>
		public static void InitializeMACSHA224(ref SBHMAC.TMACSHA256Context Context, byte[] Key)
		{
			SBTypes.TMessageDigest224 DgstK; 
			uint N;
			byte[] Kx = new byte[64];
			 byte[] Kx2 = new byte[64]; 
			Context.Ctx.Initialize();
			if ((Context.oKey == null) || (Context.oKey.Length != 64))
				Context.oKey = new byte[64];
			SBUtils.__Global.ZeroMemory(Kx, 0, Kx.Length);
			if ((Key == null ? 0 : Key.Length) > 64)
			{
				DgstK = SBSHA2.__Global.HashSHA224(Key, 0, (Key == null) ? 0 : ((uint)Key.Length));
				byte[] dgsk = SBUtils.__Global.DigestToByteArray224(DgstK);
				SBUtils.__Global.SBMove(dgsk, 0, Kx, 0, dgsk.Length);
				SBUtils.__Global.ReleaseArray(ref dgsk); 
				
			}
			else
				SBUtils.__Global.SBMove(Key, 0, Kx, 0, (Key == null) ? 0 : Key.Length);
			for (N = 0; N <= 63; N++)
			{
				Kx2[N] = (byte)(Kx[N] ^ 0x36);
				Context.oKey[N] = (byte)(Kx[N] ^ 0x5c);
			}
			SBSHA2.__Global.InitializeSHA224(ref Context.Ctx);
			SBSHA2.__Global.HashSHA224(ref Context.Ctx, Kx2, 0, (Kx2 == null) ? 0 : ((uint)Kx2.Length));
		}
		
		/// <summary>
		/// The inner digest fed to the outer hash is 28 bytes, the SHA-224 digest length.
		/// </summary>
		public static TMessageDigest224 FinalizeMACSHA224(ref SBHMAC.TMACSHA256Context Context)
		{
			TMessageDigest224 Result; 
			var TempCtx = new TSHA256Context();
			TempCtx = default(TSHA256Context); 
			Result = SBSHA2.__Global.FinalizeSHA224(ref Context.Ctx);
			SBSHA2.__Global.InitializeSHA224(ref TempCtx);
			SBSHA2.__Global.HashSHA224(ref TempCtx, Context.oKey, 0, (Context.oKey == null) ? 0 : ((uint)Context.oKey.Length));
			SBSHA2.__Global.HashSHA224(ref TempCtx, SBUtils.__Global.DigestToByteArray224(Result), 0, 28);
			Result = SBSHA2.__Global.FinalizeSHA224(ref TempCtx);
			return Result;
		}
		
		public static void HashMACSHA224(ref SBHMAC.TMACSHA256Context Context, byte[] Chunk, int StartIndex, int Size)
		{
			SBSHA2.__Global.HashSHA224(ref Context.Ctx, Chunk, StartIndex, (uint)Size);
		}
		
		/// <summary>
		/// SHA-384 runs on the SHA-512 context with its 128-byte block; a longer key becomes a
		/// 48-byte digest padded with 80 zero bytes.
		/// </summary>
		public static void InitializeMACSHA384(ref SBHMAC.TMACSHA512Context Context, byte[] Key)
		{
			SBTypes.TMessageDigest384 DgstK; 
			uint N;
			byte[] Kx = new byte[128];
			 byte[] Kx2 = new byte[128]; 
			Context.Ctx.Initialize();
			if ((Context.oKey == null) || (Context.oKey.Length != 128))
				Context.oKey = new byte[128];
			SBUtils.__Global.ZeroMemory(Kx, 0, Kx.Length);
			if ((Key == null ? 0 : Key.Length) > 128)
			{
				DgstK = SBSHA2.__Global.HashSHA384(Key, 0, (Key == null) ? 0 : ((uint)Key.Length));
				byte[] dgsk = SBUtils.__Global.DigestToByteArray384(DgstK);
				SBUtils.__Global.SBMove(dgsk, 0, Kx, 0, dgsk.Length);
				SBUtils.__Global.ReleaseArray(ref dgsk); 
				
			}
			else
				SBUtils.__Global.SBMove(Key, 0, Kx, 0, (Key == null) ? 0 : Key.Length);
			for (N = 0; N <= 127; N++)
			{
				Kx2[N] = (byte)(Kx[N] ^ 0x36);
				Context.oKey[N] = (byte)(Kx[N] ^ 0x5c);
			}
			SBSHA2.__Global.InitializeSHA384(ref Context.Ctx);
			SBSHA2.__Global.HashSHA384(ref Context.Ctx, Kx2, 0, (Kx2 == null) ? 0 : ((uint)Kx2.Length));
		}
		
		/// <summary>
		/// The outer hash takes the 128-byte outer pad and the 48-byte inner digest.
		/// </summary>
		public static TMessageDigest384 FinalizeMACSHA384(ref SBHMAC.TMACSHA512Context Context)
		{
			TMessageDigest384 Result; 
			var TempCtx = new TSHA512Context();
			TempCtx = default(TSHA512Context); 
			Result = SBSHA2.__Global.FinalizeSHA384(ref Context.Ctx);
			SBSHA2.__Global.InitializeSHA384(ref TempCtx);
			SBSHA2.__Global.HashSHA384(ref TempCtx, Context.oKey, 0, (Context.oKey == null) ? 0 : ((uint)Context.oKey.Length));
			SBSHA2.__Global.HashSHA384(ref TempCtx, SBUtils.__Global.DigestToByteArray384(Result), 0, 48);
			Result = SBSHA2.__Global.FinalizeSHA384(ref TempCtx);
			return Result;
		}
		
		public static void HashMACSHA384(ref SBHMAC.TMACSHA512Context Context, byte[] Chunk, int StartIndex, int Size)
		{
			SBSHA2.__Global.HashSHA384(ref Context.Ctx, Chunk, StartIndex, (uint)Size);
		}
	}
	
	/// <summary>
	/// Adds no members; because it derives from __Global, the static MAC functions can also be
	/// called through Unit.
	/// </summary>
	public class Unit : __Global
	{
	}
}
