/*
 * Runs a 64-bit block cipher whose key is eight 32-bit words and whose substitution step is a
 * table of eight rows of sixteen nibbles. Init expands that table into four byte-indexed lookup
 * tables that F combines. EncryptBlock, DecryptBlock and Process_Block then run 32 keyed
 * half-rounds over two 32-bit halves. Convert_Data and Process_Data keep partial blocks in fTail
 * between calls through Check_Tail, so Reset must have allocated fTail first. The static helpers
 * route through the MetaClass singleton, whose virtual methods call the matching static *Impl
 * methods.
 */
using System;
using SBBaseClasses;
using SBGOSTConstants;
using SBUtils;
namespace SBGOSTCommon
{
	public partial class TElGOSTBase : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Eight round-key words, sized in the constructors and filled by int_SetKey.
		/// </summary>
		protected internal uint[] fKey;
		/// <summary>
		/// K87, K65, K43 and K21 are 256-entry lookup tables built by Init. Each is indexed by one
		/// byte of the word that F transforms.
		/// </summary>
		protected internal uint[] K87;
		protected internal uint[] K65;
		protected internal uint[] K43;
		protected internal uint[] K21;
		/// <summary>
		/// Holds input bytes that have not yet filled a block; fTailLen counts how many are valid.
		/// </summary>
		protected internal byte[] fTail;
		protected internal int fTailLen;
		/// <summary>
		/// Carries both halves of the block, plus the owning instance, so the static round helpers
		/// can reach F and fKey.
		/// </summary>
		private struct BlockState { public uint N1; public TElGOSTBase Owner; public uint N2; }
		private struct TableState { public uint X; }
		protected internal static void SetLength_BA(ref byte[] Arr, int Size)
		{
			SetLengthImpl(TElGOSTBase.MetaClass.Instance, ref Arr, Size);
		}
		
		protected internal static void Copy_BA(byte[] Src, ref byte[] Dst, int DstSize)
		{
			CopyImpl(TElGOSTBase.MetaClass.Instance, Src, ref Dst, DstSize);
		}
		
		protected internal static uint Buf_to_UInt(byte[] InBuf, int In_StartIdx)
		{
			return hvj(TElGOSTBase.MetaClass.Instance, InBuf, In_StartIdx);
		}
		
		protected internal static void UInt_To_Buf(uint V, ref byte[] OutBuf, int Out_StartIdx)
		{
			UIntToBufImpl(TElGOSTBase.MetaClass.Instance, V, ref OutBuf, Out_StartIdx);
		}
		
		protected internal static void FillArray(ref byte[] Arr, byte V)
		{
			FillArrayImpl(TElGOSTBase.MetaClass.Instance, ref Arr, V);
		}
		
		protected internal static void ArrayCopy(byte[] Src, int Src_Idx, ref byte[] Dst, int Dst_Idx, int Count)
		{
			ArrayCopyImpl(TElGOSTBase.MetaClass.Instance, Src, Src_Idx, ref Dst, Dst_Idx, Count);
		}
		
		/// <summary>
		/// Splits V into four bytes and looks each one up in its own table, with the top byte going
		/// to K87 and the bottom byte to K21. It ORs the four results, which Init builds from the
		/// substitution rows for each byte position.
		/// </summary>
		protected internal uint F(uint V)
		{
			uint Result = 0;
			Result = K87[(int)(V >> 24) & 255] | K65[(int)(V >> 16) & 255] | K43[(int)(V >> 8) & 255] | K21[(int)V & 255];
			return Result;
		}
		
		protected internal void Process_Block(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx, bool IsEncrypt)
		{
			// Both halves are read from the input before any rounds run, so InBuf and OutBuf may
			// be the same array.
			BlockState r = new BlockState();
			r.Owner = this;
			r.N1 = TElGOSTBase.MetaClass.Instance.Buf_to_UInt(InBuf, In_StartIdx);
			r.N2 = TElGOSTBase.MetaClass.Instance.Buf_to_UInt(InBuf, In_StartIdx + 4);
			// Encryption applies key words 0..7 three times and then 7..0 once, for 32
			// half-rounds. Decryption applies 0..7 once and then 7..0 three times, which undoes
			// that order.
			if (IsEncrypt)
			{
				KeyRoundsForward(ref r);
				KeyRoundsForward(ref r);
				KeyRoundsForward(ref r);
				KeyRoundsBackward(ref r);
			}
			else
			{
				KeyRoundsForward(ref r);
				KeyRoundsBackward(ref r);
				KeyRoundsBackward(ref r);
				KeyRoundsBackward(ref r);
			}
			// The halves are written in swapped order: N2 goes first and N1 second.
			TElGOSTBase.MetaClass.Instance.UInt_To_Buf(r.N2, ref OutBuf, Out_StartIdx);
			TElGOSTBase.MetaClass.Instance.UInt_To_Buf(r.N1, ref OutBuf, Out_StartIdx + 4);
		}
		
		/// <summary>
		/// Reads two words from the 8 bytes at In_StartIdx, runs EncryptBlock on them and writes
		/// the result back in the order EncryptBlock returns it.
		/// </summary>
		protected internal void int_Encrypt(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx)
		{
			uint A, B;
			
			A = TElGOSTBase.MetaClass.Instance.Buf_to_UInt(InBuf, In_StartIdx);
			B = TElGOSTBase.MetaClass.Instance.Buf_to_UInt(InBuf, In_StartIdx + 4);
			EncryptBlock(ref A, ref B);
			TElGOSTBase.MetaClass.Instance.UInt_To_Buf(A, ref OutBuf, Out_StartIdx);
			TElGOSTBase.MetaClass.Instance.UInt_To_Buf(B, ref OutBuf, Out_StartIdx + 4);
		}
		
		protected internal void int_Decrypt(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx)
		{
			uint A, B;
			
			A = TElGOSTBase.MetaClass.Instance.Buf_to_UInt(InBuf, In_StartIdx);
			B = TElGOSTBase.MetaClass.Instance.Buf_to_UInt(InBuf, In_StartIdx + 4);
			DecryptBlock(ref A, ref B);
			TElGOSTBase.MetaClass.Instance.UInt_To_Buf(A, ref OutBuf, Out_StartIdx);
			TElGOSTBase.MetaClass.Instance.UInt_To_Buf(B, ref OutBuf, Out_StartIdx + 4);
		}
		
		/// <summary>
		/// Reads one word per key slot at 4-byte steps, so V must hold at least 4 * fKey.Length
		/// bytes, which is 32 for the 8-word key.
		/// </summary>
		protected internal void int_SetKey(byte[] V)
		{
			TElGOSTBase Self = this;
			int I;int FOR1 = 0;
			int Cur = 0;
			for (I = FOR1; I <= ((Self.fKey!=null)?(Self.fKey.Length):0) - 1; I++)
			{
				Self.fKey[I] = TElGOSTBase.MetaClass.Instance.Buf_to_UInt(V, Cur);
				Cur += 4;
			}
		}
		
		protected internal void SetKey(byte[] V)
		{
			TElGOSTBase Self = this;
			byte[] TK = null;
			
			// Copies V into a 32-byte buffer, truncating longer keys and zero-padding shorter
			// ones. A 16-byte key therefore fills key words 0..3, and words 4..7 become zero.
			TElGOSTBase.MetaClass.Instance.Copy_BA(V, ref TK, 32);
			Self.int_SetKey(TK);
			SBUtils.__Global.ReleaseArray(ref TK, true);
		}
		
		protected internal byte[] GetKey()
		{
			int I;
			byte[] Result = default(byte[]);
			
			// Always returns 32 bytes. Each key word is written low byte first at offsets 0, 4,
			// ..., 28.
			TElGOSTBase.MetaClass.Instance.SetLength_BA(ref Result, 32);
			int Cur = 0;
			for (I = 0; I <= ((fKey!=null)?(fKey.Length):0) - 1; I++)
			{
				TElGOSTBase.MetaClass.Instance.UInt_To_Buf(fKey[I], ref Result, Cur);
				Cur += 4;
			}
			return Result;
		}
		
		/// <summary>
		/// Moves input into fTail until the tail holds a full block or the input runs out,
		/// advancing In_StartIdx and reducing In_Len by the bytes taken. It returns true only when
		/// a full tail or a full block of remaining input is ready.
		/// </summary>
		protected internal bool Check_Tail(byte[] InBuf, ref int In_StartIdx, ref int In_Len)
		{
			int I;
			int ToCopy;
			int Max;
			bool Result = false;
			
			if (In_Len > 0)
			{
				Max = (int)TElGOSTBase.MetaClass.Instance.GetBlockSize();
				if (fTailLen > 0)
				{
					// With Max = 8, fTailLen = 3 and In_Len = 10, ToCopy is 5. That leaves
					// fTailLen = 8 and In_Len = 5, so the method returns true.
					if (fTailLen + In_Len >= Max)
					{
						ToCopy = Max - fTailLen;
					}
					else
					{
						ToCopy = In_Len;
					}
				}
				else if (In_Len < Max)
				{
					// With an empty tail and less than a block of input, all of it is buffered and
					// the method returns false.
					ToCopy = In_Len;
				}
				else
				{
					// With an empty tail and at least a block of input, nothing is buffered and
					// the whole blocks are processed straight from InBuf.
					ToCopy = 0;
				}
				if (ToCopy > 0)
				{
					int FOR2 = 0;
					for (I = FOR2; I <= ToCopy - 1; I++)
					{
						fTail[fTailLen + I] = InBuf[In_StartIdx + I];
					}
					fTailLen += ToCopy;
					In_StartIdx = In_StartIdx + ToCopy;
					In_Len = In_Len - ToCopy;
				}
				Result = fTailLen == Max || In_Len >= Max;
			}
			else
			{
				Result = false;
			}
			return Result;
		}
		
		protected internal void Convert_Data(byte[] InBuf, int In_StartIdx, int In_Len, ref byte[] OutBuf, out int Out_Len, int Out_StartIdx, bool Flag, TElBlockConvert_proc Cnv_proc)
		{
			TElGOSTBase Self = this;
			
			Out_Len = 0;
			// When Check_Tail returns false, any input has been buffered in fTail and Out_Len
			// stays 0.
			if (Cnv_proc == null || !Self.Check_Tail(InBuf, ref In_StartIdx, ref In_Len))
			{
				return;
			}
			int I;
			int Len;
			
			Len = (int)TElGOSTBase.MetaClass.Instance.GetBlockSize();
			// Only whole blocks are output. A full tail of 8 plus 5 bytes left gives (8 + 5) / 8 *
			// 8 = 8 with Len = 8, and the 5 bytes go back into fTail.
			Out_Len = (fTailLen + In_Len) / Len * Len;
			TElGOSTBase.MetaClass.Instance.SetLength_BA(ref OutBuf, Out_StartIdx + Out_Len);
			// The buffered block is converted first so that output keeps the input order.
			if (fTailLen > 0)
			{
				Cnv_proc(fTail, 0, ref OutBuf, Out_StartIdx, Flag);
				Out_StartIdx += Len;
				fTailLen = 0;
			}
			I = 0;
			while (In_Len >= Len)
			{
				Cnv_proc(InBuf, In_StartIdx, ref OutBuf, Out_StartIdx + I, Flag);
				I += Len;
				In_StartIdx += Len;
				In_Len -= Len;
			}
			// The remainder is shorter than a block, so it fits in fTail, which starts again at
			// index 0.
			if (In_Len > 0)
			{
				fTailLen = In_Len;
				int FOR3 = 0;
				for (I = FOR3; I <= In_Len - 1; I++)
				{
					fTail[I] = InBuf[In_StartIdx + I];
				}
			}
		}
		
		protected internal void Process_Data(byte[] InBuf, int In_StartIdx, int In_Len, TElBlockProcess_proc Process_proc)
		{
			TElGOSTBase Self = this;
			
			if (Process_proc == null || !Self.Check_Tail(InBuf, ref In_StartIdx, ref In_Len))
			{
				return;
			}
			int I;
			int Len;
			int Cnt;
			
			Len = (int)TElGOSTBase.MetaClass.Instance.GetBlockSize();
			if (fTailLen > 0)
			{
				Process_proc(fTail, 0);
				fTailLen = 0;
			}
			// Cnt is one less than the number of whole blocks, so the inclusive loop runs In_Len /
			// Len times, and zero times when less than a block remains.
			Cnt = In_Len / Len - 1;
			int FOR4 = 0;
			for (I = FOR4; I <= Cnt; I++)
			{
				Process_proc(InBuf, In_StartIdx);
				In_StartIdx += Len;
				In_Len -= Len;
			}
			if (In_Len > 0)
			{
				fTailLen = In_Len;
				int FOR5 = 0;
				for (I = FOR5; I <= In_Len - 1; I++)
				{
					fTail[I] = InBuf[In_StartIdx + I];
				}
			}
		}
		
		protected internal static uint GetBlockSize()
		{
			return GetBlockSizeImpl(TElGOSTBase.MetaClass.Instance);
		}
		
		/// <summary>
		/// Sets K87[0] and K87[1] equal so that a later Reset sees matching entries and loads the
		/// built-in substitution table. This constructor does not call Reset itself.
		/// </summary>
		public TElGOSTBase() 
		{
			SBUtils.__Global.SetLength(ref fKey, 8);
			SBUtils.__Global.SetLength(ref K87, 256);
			SBUtils.__Global.SetLength(ref K65, 256);
			SBUtils.__Global.SetLength(ref K43, 256);
			SBUtils.__Global.SetLength(ref K21, 256);
			K87[0] = 0;
			K87[1] = 0;
		}
		
		public TElGOSTBase(byte[,] SubstBlock) 
		{
			TElGOSTBase Self = this;
			SBUtils.__Global.SetLength(ref fKey, 8);
			SBUtils.__Global.SetLength(ref K87, 256);
			SBUtils.__Global.SetLength(ref K65, 256);
			SBUtils.__Global.SetLength(ref K43, 256);
			SBUtils.__Global.SetLength(ref K21, 256);
			Self.Init(SubstBlock);
		}
		
		public void Init(byte[,] SubstBlock)
		{
			TableState TV = new TableState();
			int I;
			int Idx0;
			int Idx1;
			
			int FOR6 = 255;
			for (I = 0; I <= FOR6; I++)
			{
				Idx0 = I >> 4;
				Idx1 = I & 15;
				K87[I] = hvt(ref TV, SubstBlock[7, Idx0], SubstBlock[6, Idx1], 24);
				K65[I] = hvt(ref TV, SubstBlock[5, Idx0], SubstBlock[4, Idx1], 16);
				K43[I] = hvt(ref TV, SubstBlock[3, Idx0], SubstBlock[2, Idx1], 8);
				K21[I] = hvt(ref TV, SubstBlock[1, Idx0], SubstBlock[0, Idx1], 0);
			}
			// Calling Reset here also clears any buffered tail and sizes fTail.
			Reset();
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref fKey);
			SBUtils.__Global.ReleaseArray(ref K87);
			SBUtils.__Global.ReleaseArray(ref K65);
			SBUtils.__Global.ReleaseArray(ref K43);
			SBUtils.__Global.ReleaseArray(ref K21);
			SBUtils.__Global.ReleaseArray(ref fTail);
			base.Destroy();
		}
		
		/// <summary>
		/// Discards buffered input and resizes fTail to the block size. If the first two K87
		/// entries are equal, it rebuilds the tables from the built-in hex table.
		/// </summary>
		public virtual void Reset()
		{
			TElGOSTBase Self = this;
			fTailLen = 0;
			TElGOSTBase.MetaClass.Instance.SetLength_BA(ref fTail, (int)TElGOSTBase.MetaClass.Instance.GetBlockSize());
			if (K87[0] == K87[1])
			{
				Self.Init(TElGOSTBase.MetaClass.Instance.MakeSubstBlock("93EEB31B67475ADA3E6A1D2F292C9C9588BD8170BA31D2AC1FD3F06E70890B08A5C0E78642F245C2E65B2943FCA43459CB0FC8F104787F37DD15AEBD519666E4"));
			}
		}
		
		/// <summary>
		/// Copies element-wise into this instance's existing arrays, using this instance's lengths.
		/// Source arrays must therefore be at least as long. fTail gets its own copy.
		/// </summary>
		public virtual void Clone(TElGOSTBase Source)
		{
			int I;
			
			int FOR7 = ((fKey!=null)?(fKey.Length):0) - 1;
			for (I = 0; I <= FOR7; I++)
			{
				fKey[I] = Source.fKey[I];
			}
			int FOR8 = ((K87!=null)?(K87.Length):0) - 1;
			for (I = 0; I <= FOR8; I++)
			{
				K87[I] = Source.K87[I];
				K65[I] = Source.K65[I];
				K43[I] = Source.K43[I];
				K21[I] = Source.K21[I];
			}
			fTail = SBUtils.__Global.CloneArray(Source.fTail);
			fTailLen = Source.fTailLen;
		}
		
		public void EncryptBlock(ref uint B0, ref uint B1)
		{
			uint N1;
			uint N2;
			int Round;
			
			N1 = B0;
			N2 = B1;
			// Round & 7 cycles key indices 0..7 three times across rounds 0..23. Additions wrap
			// modulo 2^32 in the default unchecked context.
			for (Round = 0; Round < 24; Round += 2)
			{
				N2 = N2 ^ F(N1 + fKey[Round & 7]);
				N1 = N1 ^ F(N2 + fKey[(Round + 1) & 7]);
			}
			// The last eight half-rounds use key words 7 down to 0.
			for (Round = 7; Round > 0; Round -= 2)
			{
				N2 = N2 ^ F(N1 + fKey[Round]);
				N1 = N1 ^ F(N2 + fKey[Round - 1]);
			}
			// The halves are swapped on output.
			B0 = N2;
			B1 = N1;
		}
		
		public void DecryptBlock(ref uint B0, ref uint B1)
		{
			uint N1;
			uint N2;
			int Round;
			
			N1 = B0;
			N2 = B1;
			// Decryption first uses key words 0..7 once. Then, for Round 31 down to 8, Round & 7
			// walks 7..0 three times.
			for (Round = 0; Round < 8; Round += 2)
			{
				N2 = N2 ^ F(N1 + fKey[Round]);
				N1 = N1 ^ F(N2 + fKey[Round + 1]);
			}
			for (Round = 31; Round > 7; Round -= 2)
			{
				N2 = N2 ^ F(N1 + fKey[Round & 7]);
				N1 = N1 ^ F(N2 + fKey[(Round - 1) & 7]);
			}
			B0 = N2;
			B1 = N1;
		}
		
		public static byte[,] MakeSubstBlock(string GostSubstBlockHex)
		{
			return hvo(TElGOSTBase.MetaClass.Instance, GostSubstBlockHex);
		}
		
		public virtual TElGOSTBase.MetaClass GetMetaClass()
		{
			return TElGOSTBase.MetaClass.Instance;
		}
		
		protected internal static void SetLengthImpl(TElGOSTBase.MetaClass Meta, ref byte[] Arr, int Size)
		{
			// Does nothing when the length already matches. A null array is allocated fresh, and
			// an existing one is resized through SBUtils.
			if ((((Arr)!=null)?(Arr.Length):0) != Size)
			{
				if (Arr == null)
					Arr = new byte[Size];
				else
					SBUtils.__Global.SetLength(ref Arr, Size);
			}
		}
		
		/// <summary>
		/// Dst always ends up DstSize long. With Src of 20 bytes and DstSize 32, it copies 20 bytes
		/// and zero-fills 12. A null Src gives all zeros.
		/// </summary>
		protected internal static void CopyImpl(TElGOSTBase.MetaClass Meta, byte[] Src, ref byte[] Dst, int DstSize)
		{
			int I = 0;
			int SrcSize = 0;
			
			Meta.SetLength_BA(ref Dst, DstSize);
			SrcSize = ((Src)!=null)?(Src.Length):0;
			if (SrcSize > DstSize)
			{
				SrcSize = DstSize;
			}
			int FOR9 = SrcSize - 1;
			for (I = 0; I <= FOR9; I++)
			{
				Dst[I] = Src[I];
			}
			if (SrcSize < DstSize)
			{
				int FOR10 = DstSize - 1;
				for (I = SrcSize; I <= FOR10; I++)
				{
					Dst[I] = 0;
				}
			}
		}
		
		/// <summary>
		/// Writes V in little-endian order, low byte first, into four bytes that must already exist
		/// from Out_StartIdx on.
		/// </summary>
		protected internal static void UIntToBufImpl(TElGOSTBase.MetaClass Meta, uint V, ref byte[] OutBuf, int Out_StartIdx)
		{
			OutBuf[Out_StartIdx] = (byte)(V & 255);
			OutBuf[Out_StartIdx + 1] = (byte)((V >> 8) & 255);
			OutBuf[Out_StartIdx + 2] = (byte)((V >> 16) & 255);
			OutBuf[Out_StartIdx + 3] = (byte)((V >> 24) & 255);
		}
		
		protected internal static void FillArrayImpl(TElGOSTBase.MetaClass Meta, ref byte[] Arr, byte V)
		{
			if (Arr != null)
			{
				for (int I = 0; I < Arr.Length; I++)
				{
					Arr[I] = V;
				}
			}
		}
		
		protected internal static void ArrayCopyImpl(TElGOSTBase.MetaClass Meta, byte[] Src, int Src_Idx, ref byte[] Dst, int Dst_Idx, int Count)
		{
			int I;
			
			for (I = 0; I <= Count - 1; I++)
			{
				Dst[Dst_Idx + I] = Src[Src_Idx + I];
			}
		}
		
		protected internal static uint GetBlockSizeImpl(TElGOSTBase.MetaClass Meta)
		{
			uint Result = 0;
			
			Result = 0;
			return Result;
		}
		
		/// <summary>
		/// Needs exactly 128 characters, which decode to 64 bytes. Each byte supplies two nibbles,
		/// high to row H-1 and low to row H, in one column L.
		/// </summary>
		public static byte[,] hvo(TElGOSTBase.MetaClass Meta, string GostSubstBlockHex)
		{
			byte[] Key;
			int S;
			int H;
			int L;
			int I;
			byte[,] Result = new byte[8, 16];
			
			Key = null;
			if (((GostSubstBlockHex!=null)?(GostSubstBlockHex.Length):0) != 128)
			{
				throw new SBBaseClasses.EElBasicCryptoError("Invalid parameter length. 128 bytes is expected ");
			}
			S = 64;
			Meta.SetLength_BA(ref Key, S);
			SBUtils.__Global.StringToBinary(GostSubstBlockHex, ref Key, ref S);
			H = 1;
			L = 0;
			int FOR11 = 63;
			// H steps 1, 3, 5, 7 and then wraps, with L advancing after every fourth byte. Byte 5
			// therefore fills rows 2 and 3 of column 1, and the 64 bytes fill all 8x16 entries.
			for (I = 0; I <= FOR11; I++)
			{
				Result[H - 1, L] = (byte)((Key[I] >> 4) & 15);
				Result[H + 1 - 1, L] = (byte)(Key[I] & 15);
				H = H + 2;
				if (H > 8)
				{
					H = 1;
					L = L + 1;
				}
			}
			SBUtils.__Global.ReleaseArray(ref Key);
			return Result;
		}
		/// <summary>
		/// Does one half-round: N1 is XORed with F of N2 plus key word Idx. XorN2 does the same
		/// with the roles of the halves reversed.
		/// </summary>
		private static void XorN1(ref BlockState State, int Idx)
		{
			State.N1 = State.N1 ^ State.Owner.F(State.N2 + State.Owner.fKey[Idx]);
		}
		
		private static void XorN2(ref BlockState State, int Idx)
		{
			State.N2 = State.N2 ^ State.Owner.F(State.N1 + State.Owner.fKey[Idx]);
		}
		
		/// <summary>
		/// Runs eight half-rounds using key words 0 to 7 in order, alternating which half changes.
		/// KeyRoundsBackward uses 7 to 0.
		/// </summary>
		private static void KeyRoundsForward(ref BlockState State)
		{
			XorN2(ref State, 0);
			XorN1(ref State, 1);
			XorN2(ref State, 2);
			XorN1(ref State, 3);
			XorN2(ref State, 4);
			XorN1(ref State, 5);
			XorN2(ref State, 6);
			XorN1(ref State, 7);
		}
		
		private static void KeyRoundsBackward(ref BlockState State)
		{
			XorN2(ref State, 7);
			XorN1(ref State, 6);
			XorN2(ref State, 5);
			XorN1(ref State, 4);
			XorN2(ref State, 3);
			XorN1(ref State, 2);
			XorN2(ref State, 1);
			XorN1(ref State, 0);
		}
		/// <summary>
		/// Holds the class-level methods as virtual instance methods on a single shared Instance
		/// created in the static constructor. Each one passes itself to the matching static *Impl
		/// method of TElGOSTBase.
		/// </summary>
		public class MetaClass
		{
			public static readonly TElGOSTBase.MetaClass Instance;
			
			protected MetaClass() 
			{
			}
			static MetaClass() 
			{
				Instance = new TElGOSTBase.MetaClass();
			}
			public virtual Type ActualType()
			{
				return typeof(TElGOSTBase);
			}
			
			protected internal virtual void SetLength_BA(ref byte[] Arr, int Size)
			{
				TElGOSTBase.SetLengthImpl(this, ref Arr, Size);
			}
			
			protected internal virtual void Copy_BA(byte[] Src, ref byte[] Dst, int DstSize)
			{
				TElGOSTBase.CopyImpl(this, Src, ref Dst, DstSize);
			}
			
			protected internal virtual uint Buf_to_UInt(byte[] InBuf, int In_StartIdx)
			{
				return TElGOSTBase.hvj(this, InBuf, In_StartIdx);
			}
			
			protected internal virtual void UInt_To_Buf(uint V, ref byte[] OutBuf, int Out_StartIdx)
			{
				TElGOSTBase.UIntToBufImpl(this, V, ref OutBuf, Out_StartIdx);
			}
			
			protected internal virtual void FillArray(ref byte[] Arr, byte V)
			{
				TElGOSTBase.FillArrayImpl(this, ref Arr, V);
			}
			
			protected internal virtual void ArrayCopy(byte[] Src, int Src_Idx, ref byte[] Dst, int Dst_Idx, int Count)
			{
				TElGOSTBase.ArrayCopyImpl(this, Src, Src_Idx, ref Dst, Dst_Idx, Count);
			}
			
			protected internal virtual uint GetBlockSize()
			{
				return TElGOSTBase.GetBlockSizeImpl(this);
			}
			
			public object @new()
			{
				return new TElGOSTBase();
			}
			
			public object @new(byte[,] SubstBlock)
			{
				return new TElGOSTBase(SubstBlock);
			}
			
			public virtual byte[,] MakeSubstBlock(string GostSubstBlockHex)
			{
				return TElGOSTBase.hvo(this, GostSubstBlockHex);
			}
		}
	}
}
