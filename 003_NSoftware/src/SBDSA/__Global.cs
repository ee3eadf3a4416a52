using System;
using System.Data.Common;
using System.IO.Compression;
using System.Linq;

namespace SBDSA
{
	public partial class __Global
	{
		/// <summary>Generates DSA parameters and keys.</summary>
		/// <param name="Bits">
		/// <para>The required size of the group order, in bits. Valid values range from 512 to 1024 and must be multiples of 64.</para>
		/// </param>
		/// <param name="P">
		/// <para>The large prime which specifies the size of the group. Must be at least Bits&gt;&gt;3 bytes long on input.</para>
		/// </param>
		/// <param name="PSize">
		/// <para>The size of P, in bytes.</para>
		/// </param>
		/// <param name="Q">
		/// <para>The subgroup order. 160 bit size.</para>
		/// </param>
		/// <param name="QSize">
		/// <para>The size of Q, in bytes.</para>
		/// </param>
		/// <param name="G">
		/// <para>The group order modifier. Must be at least Bits&gt;&gt;3 bytes long on input.</para>
		/// </param>
		/// <param name="GSize">
		/// <para>The size of G, in bytes.</para>
		/// </param>
		/// <param name="Y">
		/// <para>The public key.</para>
		/// </param>
		/// <param name="YSize">
		/// <para>The size of Y, in bytes.</para>
		/// </param>
		/// <param name="X">
		/// <para>The private key.</para>
		/// </param>
		/// <param name="XSize">
		/// <para>The size of X, in bytes.</para>
		/// </param>
		/// <returns>
		/// <para>True on success; false on failure.</para>
		/// </returns>
		public static bool ExternalGenerate(int Bits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize)
		{
			byte[] LP = null;
			byte[] LQ = null;
			byte[] LG = null;
			byte[] LY = null;
			byte[] LX = null;
			try
			{
				// Q is fixed at 160 bits, which is 20 bytes. Every other part needs Bits>>3 bytes;
				// for example, Bits = 1024 needs 128 bytes.
				if ((PSize < (Bits >> 3)) || (YSize < (Bits >> 3)) || (GSize < (Bits >> 3)) || (XSize < (Bits >> 3)) || (QSize < 20))
				{
					// On a short buffer, the minimum sizes are reported back so the caller can
					// resize and retry. No generation takes place.
					PSize = (Bits >> 3);
					YSize = PSize;
					GSize = PSize;
					XSize = PSize;
					QSize = 20;
					return false;
				}
				// IntExternalGenerate always throws, so this path always ends in the catch block.
				IntExternalGenerate(Bits, 160, ref LP, ref LQ, ref LG, ref LY, ref LX);
				// Sizes are set from the generated arrays, so each one is 0 if that part came back
				// null.
				PSize = (LP == null) ? 0 : LP.Length;
				QSize = (LQ == null) ? 0 : LQ.Length;
				GSize = (LG == null) ? 0 : LG.Length;
				YSize = (LY == null) ? 0 : LY.Length;
				XSize = (LX == null) ? 0 : LX.Length;
				SBStrUtils.__Global.CopyOrCloneArray(LP, 0, (LP == null) ? 0 : LP.Length, ref P);
				SBStrUtils.__Global.CopyOrCloneArray(LQ, 0, (LQ == null) ? 0 : LQ.Length, ref Q);
				SBStrUtils.__Global.CopyOrCloneArray(LG, 0, (LG == null) ? 0 : LG.Length, ref G);
				SBStrUtils.__Global.CopyOrCloneArray(LY, 0, (LY == null) ? 0 : LY.Length, ref Y);
				SBStrUtils.__Global.CopyOrCloneArray(LX, 0, (LX == null) ? 0 : LX.Length, ref X);
				return true;
			}
			catch(Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				return false;
			}
			finally
			{
				// The local copies of the key material are released on every exit path, including
				// exceptions.
				SBUtils.__Global.ReleaseArrays(ref LP, ref LQ, ref LG, ref LY, ref LX);
			}
		}
	
		/// <summary>Generates DSA parameters and keys.</summary>
		/// <param name="Bits">
		/// <para>The required size of the group order, in bits. Valid values range from 512 to 1024 and must be multiples of 64.</para>
		/// </param>
		/// <param name="P">
		/// <para>The large prime which specifies the size of the group. Must be at least Bits&gt;&gt;3 bytes long on input.</para>
		/// </param>
		/// <param name="PSize">
		/// <para>The size of P, in bytes.</para>
		/// </param>
		/// <param name="Q">
		/// <para>The subgroup order. 160 bit size.</para>
		/// </param>
		/// <param name="QSize">
		/// <para>The size of Q, in bytes.</para>
		/// </param>
		/// <param name="G">
		/// <para>The group order modifier. Must be at least Bits&gt;&gt;3 bytes long on input.</para>
		/// </param>
		/// <param name="GSize">
		/// <para>The size of G, in bytes.</para>
		/// </param>
		/// <param name="Y">
		/// <para>The public key.</para>
		/// </param>
		/// <param name="YSize">
		/// <para>The size of Y, in bytes.</para>
		/// </param>
		/// <param name="X">
		/// <para>The private key.</para>
		/// </param>
		/// <param name="XSize">
		/// <para>The size of X, in bytes.</para>
		/// </param>
		/// <param name="PrivateKeyBlob">
		/// <para>The private key blob.</para>
		/// </param>
		/// <param name="PrivateKeyBlobSize">
		/// <para>The size of PrivateKeyBlob, in bytes.</para>
		/// </param>
		/// <param name="ProgressFunc">
		/// <para>The optional callback function.</para>
		/// </param>
		/// <param name="Data">
		/// <para>The custom data.</para>
		/// </param>
		/// <returns>
		/// <para>True on success; false on failure.</para>
		/// </returns>
		public static bool ExternalGenerate(int Bits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize, ref byte[] PrivateKeyBlob, ref int PrivateKeyBlobSize, SBMath.TSBMathProgressFunc ProgressFunc = null, System.Object Data = null)
		{
			// The private key blob gets a separate size estimate on top of the five parts. For
			// Bits = 1024, LKeyLen = 128 and LBlobLen = 128*4 + 21 + 64 = 597 bytes.
			int LKeyLen, LBlobLen;
			byte[] LP = null;
			byte[] LQ = null;
			byte[] LG = null;
			byte[] LY = null;
			byte[] LX = null;
			LKeyLen = (Bits >> 3);
			LBlobLen = ((LKeyLen << 2) + 21) + 64;
			try
			{
				// This is a size probe. All outputs, including the blob, must meet their minimum
				// size. Otherwise the minimum sizes are written back and false is returned without
				// generating anything.
				if ((PSize < LKeyLen) || (YSize < LKeyLen) || (GSize < LKeyLen) || (XSize < LKeyLen) || (QSize < 20) || (PrivateKeyBlobSize < LBlobLen))
				{
					PSize = (Bits >> 3);
					YSize = PSize;
					GSize = PSize;
					XSize = PSize;
					QSize = 20;
					PrivateKeyBlobSize = LBlobLen;
					return false;
				}
				// IntExternalGenerate always throws, so control always moves to the catch block.
				// The call returns false unless DefaultExceptionHandler asks for a rethrow.
				IntExternalGenerate(Bits, 160, ref LP, ref LQ, ref LG, ref LY, ref LX);
				PSize = (LP == null) ? 0 : LP.Length;
				QSize = (LQ == null) ? 0 : LQ.Length;
				GSize = (LG == null) ? 0 : LG.Length;
				YSize = (LY == null) ? 0 : LY.Length;
				XSize = (LX == null) ? 0 : LX.Length;
				SBStrUtils.__Global.CopyOrCloneArray(LP, 0, (LP == null) ? 0 : LP.Length, ref P);
				SBStrUtils.__Global.CopyOrCloneArray(LQ, 0, (LQ == null) ? 0 : LQ.Length, ref Q);
				SBStrUtils.__Global.CopyOrCloneArray(LG, 0, (LG == null) ? 0 : LG.Length, ref G);
				SBStrUtils.__Global.CopyOrCloneArray(LY, 0, (LY == null) ? 0 : LY.Length, ref Y);
				SBStrUtils.__Global.CopyOrCloneArray(LX, 0, (LX == null) ? 0 : LX.Length, ref X);
				// The blob is built from the local copies, which the finally block releases right
				// after.
				EncodePrivateKey(LP, LQ, LG, LY, LX, ref PrivateKeyBlob, ref PrivateKeyBlobSize);
				return true;
			}
			catch(Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				return false;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref LP, ref LQ, ref LG, ref LY, ref LX);
			}
		}
	
		/// <summary>Generates DSA parameters and keys.</summary>
		/// <param name="PBits">
		/// <para>The required size of the group order, in bits. Must be a multiple of 32.</para>
		/// </param>
		/// <param name="QBits">
		/// <para>The required size of subgroup order, in bits. Must be a multiple of 8 and between 512 and 160.</para>
		/// </param>
		/// <param name="P">
		/// <para>The large prime which specifies the size of the group. PSize is the EXPECTED length of this item on input.</para>
		/// </param>
		/// <param name="PSize">
		/// <para>The size of P.</para>
		/// </param>
		/// <param name="Q">
		/// <para>The subgroup order (random prime). QSize is the EXPECTED length of this item on input.</para>
		/// </param>
		/// <param name="QSize">
		/// <para>The size of Q.</para>
		/// </param>
		/// <param name="G">
		/// <para>The group order modifier. GSize is the EXPECTED length of this item on input.</para>
		/// </param>
		/// <param name="GSize">
		/// <para>The size of G.</para>
		/// </param>
		/// <param name="Y">
		/// <para>The public key. YSize is the EXPECTED length of this item on input.</para>
		/// </param>
		/// <param name="YSize">
		/// <para>The size of Y.</para>
		/// </param>
		/// <param name="X">
		/// <para>The private key. XSize is the EXPECTED length of this item on input.</para>
		/// </param>
		/// <param name="XSize">
		/// <para>The size of X.</para>
		/// </param>
		/// <param name="ProgressFunc">
		/// <para>The optional callback function.</para>
		/// </param>
		/// <param name="Data">
		/// <para>The custom data.</para>
		/// </param>
		/// <returns>
		/// <para>True on success; false on failure.</para>
		/// </returns>
		public static bool ExternalGenerateEx(int PBits, int QBits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize, SBMath.TSBMathProgressFunc ProgressFunc = null, System.Object Data = null)
		{
			byte[] LP = null;
			byte[] LQ = null;
			byte[] LG = null;
			byte[] LY = null;
			byte[] LX = null;
			try
			{
				// Parameters are checked before the sizes. On invalid bit counts false is returned
				// and the sizes are left untouched, so a caller cannot tell this case from a plain
				// failure by the sizes alone.
				if ((QBits > 512) || (QBits < 160) || (((PBits & 31) != 0)) || (((QBits & 7) != 0)))
				{
					return false;
				}
				// Here X is sized by QBits, not PBits, because the private key is smaller than Q.
				if ((PSize < (PBits >> 3)) || (YSize < (PBits >> 3)) || (GSize < (PBits >> 3)) || (XSize < (QBits >> 3)) || (QSize < (QBits >> 3)))
				{
					PSize = (PBits >> 3);
					QSize = (QBits >> 3);
					YSize = PSize;
					GSize = PSize;
					XSize = QSize;
					return false;
				}
				IntExternalGenerate(PBits, QBits, ref LP, ref LQ, ref LG, ref LY, ref LX);
				PSize = (LP == null) ? 0 : LP.Length;
				QSize = (LQ == null) ? 0 : LQ.Length;
				GSize = (LG == null) ? 0 : LG.Length;
				YSize = (LY == null) ? 0 : LY.Length;
				XSize = (LX == null) ? 0 : LX.Length;
				SBStrUtils.__Global.CopyOrCloneArray(LP, 0, (LP == null) ? 0 : LP.Length, ref P);
				SBStrUtils.__Global.CopyOrCloneArray(LQ, 0, (LQ == null) ? 0 : LQ.Length, ref Q);
				SBStrUtils.__Global.CopyOrCloneArray(LG, 0, (LG == null) ? 0 : LG.Length, ref G);
				SBStrUtils.__Global.CopyOrCloneArray(LY, 0, (LY == null) ? 0 : LY.Length, ref Y);
				SBStrUtils.__Global.CopyOrCloneArray(LX, 0, (LX == null) ? 0 : LX.Length, ref X);
				return true;
			}
			catch(Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				return false;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref LP, ref LQ, ref LG, ref LY, ref LX);
			}
		}
	
		/// <summary>Signs a hash with DSA.</summary>
		/// <param name="Hash">
		/// <para>The 160-bit hash as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="P">
		/// <para>The large prime which specifies the size of the group. P is represented as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="PSize">
		/// <para>The size of P, in bytes.</para>
		/// </param>
		/// <param name="Q">
		/// <para>The subgroup order. A 160-bit integer encoded as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="QSize">
		/// <para>The size of Q, in bytes.</para>
		/// </param>
		/// <param name="G">
		/// <para>The group order modifier. G is represented as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="GSize">
		/// <para>The size of G, in bytes.</para>
		/// </param>
		/// <param name="X">
		/// <para>The private key. X is a Big Endian unsigned integer less than Q, which is the private key associated with the sender.</para>
		/// </param>
		/// <param name="XSize">
		/// <para>The size of X, in bytes.</para>
		/// </param>
		/// <param name="R">
		/// <para>The first 160-bit integer of the DSA signature encoded as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="RSize">
		/// <para>The size of R, in bytes.</para>
		/// </param>
		/// <param name="S">
		/// <para>The second 160-bit integer of the DSA signature encoded as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="SSize">
		/// <para>The size of S, in bytes.</para>
		/// </param>
		/// <returns>
		/// <para>True on success; false on failure.</para>
		/// </returns>
		public static bool Sign(byte[] Hash, byte[] P, int PSize, byte[] Q, int QSize, byte[] G, int GSize, byte[] X, int XSize, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			SBMath.TLInt MRND = new SBMath.TLInt();
			SBMath.TLInt MR = new SBMath.TLInt();
			SBMath.TLInt MS = new SBMath.TLInt();
			SBMath.TLInt T = new SBMath.TLInt();
			SBMath.TLInt LTHash = new SBMath.TLInt();
			SBMath.TLInt TSum = new SBMath.TLInt();
			SBMath.TLInt TP = new SBMath.TLInt();
			SBMath.TLInt TG = new SBMath.TLInt();
			SBMath.TLInt TQ = new SBMath.TLInt();
			SBMath.TLInt TX = new SBMath.TLInt();
			// This is a size probe. If either output is too small, both sizes are set to the 20
			// bytes required and false is returned, so the caller can allocate and call again.
			if ((RSize < 20) || (SSize < 20))
			{
				RSize = 20;
				SSize = 20;
				return false;
			}
			// The TLInt objects made by the initializers above are replaced here. Every value
			// created from this point on is released in the finally block.
			SBMath.__Global.LCreate(out MRND);
			SBMath.__Global.LCreate(out MR);
			SBMath.__Global.LCreate(out MS);
			SBMath.__Global.LCreate(out T);
			SBMath.__Global.LCreate(out LTHash);
			SBMath.__Global.LCreate(out TSum);
			SBMath.__Global.LCreate(out TP);
			SBMath.__Global.LCreate(out TQ);
			SBMath.__Global.LCreate(out TG);
			SBMath.__Global.LCreate(out TX);
			try
			{
				SBUtils.__Global.PointerToLInt(ref TP, P, (P == null) ? 0 : ((Array)P).Length);
				SBUtils.__Global.PointerToLInt(ref TG, G, (G == null) ? 0 : ((Array)G).Length);
				SBUtils.__Global.PointerToLInt(ref TQ, Q, (Q == null) ? 0 : ((Array)Q).Length);
				SBUtils.__Global.PointerToLInt(ref TX, X, (X == null) ? 0 : ((Array)X).Length);
				// P, Q and X are only compared against P here, and the hash is not checked at all.
				// Any such value that fits in fewer bits than P passes this check.
				if ((SBMath.__Global.LGreater(TG, TP)) || (SBMath.__Global.LGreater(TQ, TP)) || (SBMath.__Global.LGreater(TX, TP)))
				{
					return false;
				}
				// The nonce is drawn 8 bytes longer than Q and then reduced mod Q, so the result
				// is spread almost evenly over the range. For a 160-bit Q that is (160+7)>>3 + 8 =
				// 28 random bytes.
				SBRandom.__Global.SBRndGenerateLInt(T, (int)((SBMath.__Global.LBitCount(TQ) + 7) >> 3) + 8);
				SBMath.__Global.LMod(T, TQ, ref MRND);
				// r = (G^k mod P) mod Q, where k is MRND. T is reused as a scratch value for each
				// intermediate result.
				SBMath.__Global.LMModPower(TG, MRND, TP, ref T, null, null, false);
				SBMath.__Global.LMod(T, TQ, ref MR);
				// T = X*r. Hash is loaded into LTHash only after this, because LTHash is
				// overwritten again two lines later.
				SBMath.__Global.LMult(TX, MR, ref T);
				SBUtils.__Global.PointerToLInt(ref LTHash, Hash, (Hash == null) ? 0 : ((Array)Hash).Length);
				SBMath.__Global.LAdd(T, LTHash, ref TSum);
				// The fourth output of LGCD is used as the inverse of k modulo Q. It replaces the
				// hash value, which is already folded into TSum.
				SBMath.__Global.LGCD(MRND, TQ, ref T, ref LTHash);
				// s = k^-1 * (H + X*r) mod Q, which is the standard DSA signing equation.
				SBMath.__Global.LMult(LTHash, TSum, ref T);
				SBMath.__Global.LMod(T, TQ, ref MS);
				// Sizes are reset to 20 before encoding. LIntToPointer uses them as capacity on
				// input and writes back the written length.
				RSize = 20;
				SSize = 20;
				SBUtils.__Global.LIntToPointer(MR, ref R, ref RSize);
				SBUtils.__Global.LIntToPointer(MS, ref S, ref SSize);
				return true;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref TSum);
				SBMath.__Global.LDestroy(ref LTHash);
				SBMath.__Global.LDestroy(ref T);
				SBMath.__Global.LDestroy(ref MRND);
				SBMath.__Global.LDestroy(ref MR);
				SBMath.__Global.LDestroy(ref MS);
				SBMath.__Global.LDestroy(ref TP);
				SBMath.__Global.LDestroy(ref TQ);
				SBMath.__Global.LDestroy(ref TG);
				SBMath.__Global.LDestroy(ref TX);
			}
		}
	
		/// <summary>Signs a hash with DSA.</summary>
		/// <param name="Hash">
		/// <para>The 160-bit hash as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="P">
		/// <para>The large prime which specifies the size of the group. P is represented as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="Q">
		/// <para>The subgroup order. A 160-bit integer encoded as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="G">
		/// <para>The group order modifier. G is represented as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="X">
		/// <para>The private key. X is a Big Endian unsigned integer less than Q, which is the private key associated with the sender.</para>
		/// </param>
		/// <param name="R">
		/// <para>The first 160-bit integer of the DSA signature encoded as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="RSize">
		/// <para>The size of R, in bytes.</para>
		/// </param>
		/// <param name="S">
		/// <para>The second 160-bit integer of the DSA signature encoded as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="SSize">
		/// <para>The size of S, in bytes.</para>
		/// </param>
		/// <returns>
		/// <para>True on success; false on failure.</para>
		/// </returns>
		public static bool Sign(byte[] Hash, byte[] P, byte[] Q, byte[] G, byte[] X, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			bool Result = SBDSA.__Global.Sign(Hash, P, (P == null) ? 0 : ((Array)P).Length, Q, (Q == null) ? 0 : ((Array)Q).Length, G, (G == null) ? 0 : ((Array)G).Length, X, (X == null) ? 0 : ((Array)X).Length, ref R, ref RSize, ref S, ref SSize);
			return Result;
		}
	
		/// <summary>Decodes a DSA key blob in any known format.</summary>
		/// <param name="Buffer">
		/// <para>The encoded key.</para>
		/// </param>
		/// <param name="P">
		/// <para>The group specification. P is a prime and is represented as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="PSize">
		/// <para>The size of P, in bytes.</para>
		/// </param>
		/// <param name="Q">
		/// <para>The subgroup order. A Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="QSize">
		/// <para>The size of Q, in bytes.</para>
		/// </param>
		/// <param name="G">
		/// <para>The group order modifier. G is represented as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="GSize">
		/// <para>The size of G, in bytes.</para>
		/// </param>
		/// <param name="Y">
		/// <para>The public key. Y is a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="YSize">
		/// <para>The size of Y, in bytes.</para>
		/// </param>
		/// <param name="X">
		/// <para>The private key. X is a Big Endian unsigned integer less than Q, which is the private key associated with the sender. Note that you always need to call this method with this property set when decoding private key blobs.</para>
		/// </param>
		/// <param name="XSize">
		/// <para>The size of X, in bytes.</para>
		/// </param>
		/// <returns>
		/// <para>True on success; false on failure.</para>
		/// </returns>
		public static bool DecodePrivateKey(byte[] Buffer, byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize)
		{
			bool Result = false;
			try
			{
				// The classic ASN.1 layout is tried first. Any exception from it, unless
				// DefaultExceptionHandler asks for a rethrow, falls through to the JKS decoder.
				Result = SBDSA.__Global.DecodePrivateKeyClassic(Buffer, P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize, ref X, ref XSize);
			}
			catch (Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				try
				{
					Result = SBDSA.__Global.DecodePrivateKeyJKS(Buffer, P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize, ref X, ref XSize);
				}
				catch (Exception exc)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(exc, ""))
					{
						throw;
					}
					// Both formats failed, so all sizes are zeroed to show that nothing was
					// decoded.
					Result = false;
					PSize = 0;
					QSize = 0;
					GSize = 0;
					YSize = 0;
					XSize = 0;
				}
			}
			return Result;
		}
	
		/// <summary>Encodes a DSA key blob in the classic PKCS  format.</summary>
		/// <param name="P">
		/// <para>The group specification. P is a prime and is represented as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="Q">
		/// <para>The subgroup order. A Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="G">
		/// <para>The group order modifier. G is represented as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="Y">
		/// <para>The public key. Y is a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="X">
		/// <para>The private key. X is a Big Endian unsigned integer less than Q, which is the private key associated with the sender. Note that you always need to call this method with this property set when decoding private key blobs.</para>
		/// </param>
		/// <param name="OutBuffer">
		/// <para>The resulting blob.</para>
		/// </param>
		/// <param name="OutSize">
		/// <para>The size of the resulting blob.</para>
		/// </param>
		/// <returns>
		/// <para>True on success; false on failure.</para>
		/// </returns>
		public static bool EncodePrivateKey(byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] X, ref byte[] OutBuffer, ref int OutSize)
		{
			// This writes the same SEQUENCE layout that DecodePrivateKeyClassic reads: version 0
			// followed by P, Q, G, Y, X, in that order.
			SBASN1Tree.TElASN1ConstrainedTag Buf = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			Buf.TagId = 48;
			SBASN1Tree.TElASN1SimpleTag Tag = (SBASN1Tree.TElASN1SimpleTag)Buf.GetField(Buf.AddField(false));
			Tag.TagId = 2;
			Tag.Content = SBUtils.__Global.GetByteArrayFromByte((Byte)0);
			try
			{
				Tag = (SBASN1Tree.TElASN1SimpleTag)Buf.GetField(Buf.AddField(false));
				SBASN1Tree.__Global.asymWriteInteger(Tag, P);
				Tag = (SBASN1Tree.TElASN1SimpleTag)Buf.GetField(Buf.AddField(false));
				SBASN1Tree.__Global.asymWriteInteger(Tag, Q);
				Tag = (SBASN1Tree.TElASN1SimpleTag)Buf.GetField(Buf.AddField(false));
				SBASN1Tree.__Global.asymWriteInteger(Tag, G);
				Tag = (SBASN1Tree.TElASN1SimpleTag)Buf.GetField(Buf.AddField(false));
				SBASN1Tree.__Global.asymWriteInteger(Tag, Y);
				Tag = (SBASN1Tree.TElASN1SimpleTag)Buf.GetField(Buf.AddField(false));
				SBASN1Tree.__Global.asymWriteInteger(Tag, X);
				return Buf.SaveToBuffer(ref OutBuffer, ref OutSize);
			}
			finally
			{
				// FreeAndNil works on an object reference, so Buf goes through a temporary and is
				// restored from it as null.
				object tmpObject = Buf;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				Buf = (SBASN1Tree.TElASN1ConstrainedTag)tmpObject;
			}
		}
	
		/// <summary>Decodes a DSA signature (from the DER/BER format) into individual components.</summary>
		/// <param name="Blob">
		/// <para>The encoded signature.</para>
		/// </param>
		/// <param name="R">
		/// <para>The first 160-bit integer of the DSA signature encoded as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="RSize">
		/// <para>The size of R, in bytes.</para>
		/// </param>
		/// <param name="S">
		/// <para>The second 160-bit integer of the DSA signature encoded as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="SSize">
		/// <para>The size of S, in bytes.</para>
		/// </param>
		/// <returns>
		/// <para>True on success; false on failure.</para>
		/// </returns>
		public static bool DecodeSignature(byte[] Blob, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			bool Result = SBUtils.__Global.DecodeDSASignature(Blob, ref R, ref RSize, ref S, ref SSize);
			return Result;
		}
	
		/// <summary>Encodes individual components of DSA signature into a signature blob.</summary>
		/// <param name="R">
		/// <para>The first 160-bit integer of the DSA signature encoded as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="S">
		/// <para>The second 160-bit integer of the DSA signature encoded as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="Blob">
		/// <para>The encoded signature.</para>
		/// </param>
		/// <param name="BlobSize">
		/// <para>The size of the resulting signature blob.</para>
		/// </param>
		/// <returns>
		/// <para>True on success; false on failure.</para>
		/// </returns>
		public static bool EncodeSignature(byte[] R, byte[] S, ref byte[] Blob, ref int BlobSize)
		{
			bool Result = SBUtils.__Global.EncodeDSASignature(R, S, ref Blob, ref BlobSize);
			return Result;
		}
	
		/// <summary>Checks the DSA key for validity.</summary>
		/// <param name="P">
		/// <para>The group specification. P is a prime and is represented as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="Q">
		/// <para>The subgroup order. A Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="G">
		/// <para>The group order modifier. G is represented as a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="Y">
		/// <para>The public key. Y is a Big Endian unsigned integer.</para>
		/// </param>
		/// <param name="X">
		/// <para>The private key. X is a Big Endian unsigned integer less than Q, which is the private key associated with the sender. Note that you always need to call this method with this property set when decoding private key blobs.</para>
		/// </param>
		/// <param name="Secret">
		/// <para>Always set this property to false when checking a detached key. This will prevent the component from trying to verify the private key components (if valid) with their public counterparts. To indicate that X is an active element of the key, set this property to true.</para>
		/// </param>
		/// <param name="StrictMode">
		/// <para>Strict check for DSA public parameters.</para>
		/// </param>
		/// <returns>
		/// <para>True on success; false on failure.</para>
		/// </returns>
		public static bool IsValidKey(byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] X, bool Secret, bool StrictMode = false)
		{
			SBMath.TLInt LP = new SBMath.TLInt();
			SBMath.TLInt LQ = new SBMath.TLInt();
			SBMath.TLInt LG = new SBMath.TLInt();
			SBMath.TLInt LY = new SBMath.TLInt();
			SBMath.TLInt LX = new SBMath.TLInt();
			SBMath.TLInt T = new SBMath.TLInt();
			uint TBits;
			bool Result = false;
			SBMath.__Global.LCreate(out LP);
			SBMath.__Global.LCreate(out LQ);
			SBMath.__Global.LCreate(out LG);
			SBMath.__Global.LCreate(out LY);
			SBMath.__Global.LCreate(out LX);
			SBMath.__Global.LCreate(out T);
			try
			{
				SBUtils.__Global.PointerToLInt(ref LP, P);
				SBUtils.__Global.PointerToLInt(ref LQ, Q);
				// The primality tests are the costliest checks, so they only run in strict mode.
				if (StrictMode)
				{
					if (!SBMath.__Global.LIsPrime(LP, null, null, false) || !SBMath.__Global.LIsPrime(LQ, null, null, false))
					{
						return false;
					}
				}
				// Q must be a whole number of bytes in bit length. For example, 160 bits passes
				// and 161 bits fails.
				if ((SBMath.__Global.LBitCount(LQ) & 7) != 0)
				{
					return false;
				}
				TBits = (uint)SBMath.__Global.LBitCount(LP);
				// P must be at least 512 bits and a multiple of 64 bits. For example, 1024 passes
				// and 1000 fails.
				if ((TBits < 512) || ((TBits & 63) != 0))
				{
					return false;
				}
				// P mod Q must equal exactly 1, which means Q divides P - 1.
				SBMath.__Global.LMod(LP, LQ, ref T);
				if ((T.Length != 1) || (T.Digits[0] != 1))
				{
					return false;
				}
				SBUtils.__Global.PointerToLInt(ref LG, G);
				if (!SBMath.__Global.LGreater(LP, LG))
				{
					return false;
				}
				if (StrictMode)
				{
					// In strict mode G must have order Q: G^Q mod P must equal 1.
					SBMath.__Global.LMModPower(LG, LQ, LP, ref T, null, null, false);
					if ((T.Length > 1) || (T.Digits[0] != 1))
					{
						return false;
					}
				}
				SBUtils.__Global.PointerToLInt(ref LY, Y);
				if (!SBMath.__Global.LGreater(LP, LY))
				{
					return false;
				}
				if (Secret)
				{
					SBUtils.__Global.PointerToLInt(ref LX, X);
					// X must be strictly below Q. X is only read when Secret is true, so X may be
					// null otherwise.
					if (!SBMath.__Global.LGreater(LQ, LX))
					{
						return false;
					}
					if (StrictMode)
					{
						// In strict mode the public key must match the private one: Y must equal
						// G^X mod P.
						SBMath.__Global.LMModPower(LG, LX, LP, ref T, null, null, false);
						if (!SBMath.__Global.LEqual(T, LY))
						{
							return false;
						}
					}
				}
				Result = true;
				return Result;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref LP);
				SBMath.__Global.LDestroy(ref LQ);
				SBMath.__Global.LDestroy(ref LG);
				SBMath.__Global.LDestroy(ref LY);
				SBMath.__Global.LDestroy(ref LX);
				SBMath.__Global.LDestroy(ref T);
			}
		}
	
		/// <summary>The method returns True if external generation of DSA parameters is supported on the platform, and False on all other platforms. External generation is not supported on mobile and some embedded platforms.</summary>
		/// <returns>
		/// <para>True on success; false on failure.</para>
		/// </returns>
		public static bool ExternalGenerationSupported()
		{
			// This always returns false, which matches IntExternalGenerate always throwing.
			bool Result = false;
			return Result;
		}
	
		/// <summary>
		/// Q is built as SHA-1(seed) XOR SHA-1(seed+1) over a 25-byte random seed. Seed must hold
		/// at least 25 bytes, because the seed is copied back out for later checks.
		/// </summary>
		internal static void GenerateDSAQ(ref SBMath.TLInt Q, ref byte[] Seed)
		{
			byte[] TSeed = new byte[25];
			byte[] HD = new byte[20];
			SBTypes.TMessageDigest160 S, T;
			byte[] A, B;
			SBRandom.__Global.SBRndSeedTime();
			for(int I = 0; I <= 24; I++)
			{
				TSeed[I] = (Byte)SBRandom.__Global.SBRndGenerate(256);
			}
			S = SBSHA.__Global.HashSHA1(TSeed, 25);
			// Only the last byte is incremented, and it wraps from 255 to 0 with no carry into
			// earlier bytes.
			TSeed[24] = (Byte)(TSeed[24] + 1);
			T = SBSHA.__Global.HashSHA1(TSeed, 25);
			A = SBUtils.__Global.DigestToByteArray160(S);
			B = SBUtils.__Global.DigestToByteArray160(T);
			try
			{
				for(int I = 0; I <= 19; I++)
				{
					HD[I] = (Byte)((A[I]) ^ (B[I]));
				}
				// Setting the top bit makes Q exactly 160 bits long. Setting the lowest bit makes
				// Q odd.
				HD[0] = (Byte)(HD[0] | 128);
				HD[19] = (Byte)(HD[19] | 1);
				SBUtils.__Global.PointerToLInt(ref Q, HD, 20);
				SBUtils.__Global.SBMove(TSeed, 0, Seed, 0, 25);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref A, ref B);
			}
		}
	
		/// <summary>
		/// P is built as Q*B + 1, so Q always divides P - 1. B gets (Bits-160)&gt;&gt;3 random
		/// bytes; for Bits = 1024 that is 108 bytes.
		/// </summary>
		internal static void GenerateDSAP(ref SBMath.TLInt P, SBMath.TLInt Q, ref SBMath.TLInt B, int Bits)
		{
			SBMath.TLInt TP = new SBMath.TLInt();
			SBMath.__Global.LCreate(out TP);
			SBMath.TLInt ONE = new SBMath.TLInt();
			SBMath.__Global.LCreate(out ONE);
			SBRandom.__Global.SBRndGenerateLInt(B, (Bits - 160) >> 3);
			// Clearing bit 0 makes B even. With an odd Q, Q*B + 1 is then odd.
			B.Digits[0] = (UInt32)((UInt32)(B.Digits[0]) & 4294967294u);
			SBMath.__Global.LMult(Q, B, ref TP);
			// ONE comes from LCreate with no value set, so this sum relies on LCreate starting new
			// values at 1.
			SBMath.__Global.LAdd(TP, ONE, ref P);
			SBMath.__Global.LDestroy(ref TP);
			SBMath.__Global.LDestroy(ref ONE);
		}
	
		internal static void IntExternalGenerate(int PBits, int QBits, ref byte[] P, ref byte[] Q, ref byte[] G, ref byte[] Y, ref byte[] X)
		{
			// Error code 513 is what the ExternalGenerate overloads receive through their catch
			// blocks.
			throw new SBBaseClasses.ESecureBlackboxError(513, "Method not implemented for the active platform: SBDSA.IntExternalGenerate()");
		}
	
		internal static bool DecodePrivateKeyClassic(byte[] Buffer, byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize)
		{
			SBASN1Tree.TElASN1ConstrainedTag BUF;
			SBASN1Tree.TElASN1ConstrainedTag VAL;
			int i, brp, brq, brg, bry, brx;
			byte[] Zero;
			bool Result;
			Zero = SBUtils.__Global.EmptyArray();
			Result = false;
			BUF = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!BUF.LoadFromBuffer(Buffer))
				{
					throw new SBBaseClasses.ESecureBlackboxError(515, "");
				}
				// The blob must be a SEQUENCE (tag 48) of exactly six INTEGERs (tag 2): version,
				// P, Q, G, Y, X.
				if ((BUF.Count < 1) || (BUF.GetField(0).TagId != 48) || !BUF.GetField(0).IsConstrained)
				{
					throw new SBBaseClasses.ESecureBlackboxError(516, "");
				}
				VAL = (SBASN1Tree.TElASN1ConstrainedTag)BUF.GetField(0);
				if (VAL.Count != 6)
				{
					throw new SBBaseClasses.ESecureBlackboxError(516, "");
				}
				for(i = 0; i <= 5; i++)
				{
					if ((VAL.GetField(i).TagId != 2) || VAL.GetField(i).IsConstrained)
					{
						throw new SBBaseClasses.ESecureBlackboxError(516, "");
					}
				}
				// The first INTEGER is the version, and it must be the single byte 0.
				Zero = ((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(0)).Content;
				if (((Zero == null) ? 0 : ((Array)Zero).Length) != 1 || (Zero[0] != 0))
				{
					throw new SBBaseClasses.ESecureBlackboxError(516, "");
				}
				// Each output must hold the DER content minus one byte, which allows for a
				// possible leading sign byte.
				if ((PSize < ((((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(1)).Content == null) ? 0 : ((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(1)).Content.Length) - 1) || (QSize < ((((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(2)).Content == null) ? 0 : ((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(2)).Content.Length) - 1) || (GSize < ((((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(3)).Content == null) ? 0 : ((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(3)).Content.Length) - 1) || (YSize < ((((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(4)).Content == null) ? 0 : ((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(4)).Content.Length) - 1) || (XSize < ((((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(5)).Content == null) ? 0 : ((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(5)).Content.Length) - 1))
				{
					Result = false;
				}
				else
				{
					Result = true;
				}
				// Sizes are written back even when the result is false, so the caller learns the
				// required capacity.
				PSize = (((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(1)).Content) == null ? 0 : ((Array)(((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(1)).Content)).Length;
				QSize = (((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(2)).Content) == null ? 0 : ((Array)(((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(2)).Content)).Length;
				GSize = (((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(3)).Content) == null ? 0 : ((Array)(((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(3)).Content)).Length;
				YSize = (((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(4)).Content) == null ? 0 : ((Array)(((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(4)).Content)).Length;
				XSize = (((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(5)).Content) == null ? 0 : ((Array)(((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(5)).Content)).Length;
				// A leading 0x00 is the DER sign byte for a value whose top bit is set. It is
				// skipped and not counted in the size.
				if (((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(1)).Content[0] == 0)
				{
					brp = 1;
					PSize--;
				}
				else
				{
					brp = 0;
				}
				if (((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(2)).Content[0] == 0)
				{
					brq = 1;
					QSize--;
				}
				else
				{
					brq = 0;
				}
				if (((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(3)).Content[0] == 0)
				{
					brg = 1;
					GSize--;
				}
				else
				{
					brg = 0;
				}
				if (((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(4)).Content[0] == 0)
				{
					bry = 1;
					YSize--;
				}
				else
				{
					bry = 0;
				}
				if (((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(5)).Content[0] == 0)
				{
					brx = 1;
					XSize--;
				}
				else
				{
					brx = 0;
				}
				// Data is copied only when every output passed the capacity check, so on false the
				// output buffers are left unchanged.
				if (Result)
				{
					SBUtils.__Global.SBMove(((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(1)).Content, brp, P, 0, PSize);
					SBUtils.__Global.SBMove(((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(2)).Content, brq, Q, 0, QSize);
					SBUtils.__Global.SBMove(((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(3)).Content, brg, G, 0, GSize);
					SBUtils.__Global.SBMove(((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(4)).Content, bry, Y, 0, YSize);
					SBUtils.__Global.SBMove(((SBASN1Tree.TElASN1SimpleTag)VAL.GetField(5)).Content, brx, X, 0, XSize);
				}
				return Result;
			}
			finally
			{
				object tmpObject = BUF;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				BUF = (SBASN1Tree.TElASN1ConstrainedTag)tmpObject;
			}
		}
	}
}
