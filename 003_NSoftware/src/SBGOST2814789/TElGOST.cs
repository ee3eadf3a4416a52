/*
 * Runs the GOST 28147-89 cipher in ECB, OFB, CFB and CBC modes and computes its MAC, on top of
 * TElGOSTBase, which supplies the key words, the round function F and the fTail buffer. A caller
 * sets Key, IV and Mode, and then Reset loads the IV into the working register fWork_IV.
 * Encrypt_Block and Decrypt_Block choose a per-block routine for the current Mode and pass it to
 * Convert_Data, while MAC_Block passes MAC_Block_proc to Process_Data. The per-block routines
 * share fWork_IV and fGamma as chaining state, so data must be fed in order with no Reset in
 * between.
 */
using System;
using System.IO;
using SBCryptoProv;
using SBGOSTCommon;
using SBUtils;

namespace SBGOST2814789
{
	public class TElGOST : TElGOSTBase
	{
		/// <summary>
		/// Mode number matching the GOSTMode_ constants: 0 ECB, 1 OFB, 2 CFB, 3 CBC.
		/// </summary>
		protected internal int fMode;

		protected internal byte[] fIV;

		/// <summary>
		/// Running 8-byte register. It holds the ciphertext feedback in CFB and CBC, the encoded
		/// counter in OFB, and the chaining value in MAC mode, where it also ends up holding the
		/// result.
		/// </summary>
		protected internal byte[] fWork_IV;

		/// <summary>
		/// 8-byte scratch block. It holds the keystream in OFB and CFB, and the block before
		/// encryption or after decryption in CBC.
		/// </summary>
		protected internal byte[] fGamma;

		protected internal byte[] fMAC;

		/// <summary>
		/// Halves of the OFB counter, loaded by Reset and advanced by OFB_Block.
		/// </summary>
		protected internal uint fN3;

		protected internal uint fN4;

		protected internal void SetIV(byte[] V)
		{
			MetaClass.Instance.Copy_BA(V, ref fIV, 8);
		}

		/// <summary>
		/// Returns the stored array itself, so writing into it changes the IV that later Reset
		/// calls use.
		/// </summary>
		protected internal byte[] GetIV()
		{
			byte[] result = fIV;
			return result;
		}

		protected internal void ECB_Block(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx, bool IsEncrypt)
		{
			if (IsEncrypt)
			{
				int_Encrypt(InBuf, In_StartIdx, ref OutBuf, Out_StartIdx);
			}
			else
			{
				int_Decrypt(InBuf, In_StartIdx, ref OutBuf, Out_StartIdx);
			}
		}

		/// <summary>
		/// The keystream is the encryption of the previous ciphertext block, or of the IV for the
		/// first block. Both directions feed ciphertext back into fWork_IV: on encrypt it is the
		/// output byte, and on decrypt it is the input byte, which is read before the output is
		/// written. Only the cipher's encryption direction is used.
		/// </summary>
		protected internal void CFB_Block(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx, bool IsEncrypt)
		{
			int_Encrypt(fWork_IV, 0, ref fGamma, 0);
			int i = 0;
			int num = 7;
			if (i <= num)
			{
				num++;
				do
				{
					if (IsEncrypt)
					{
						byte b = (byte)((uint)InBuf[In_StartIdx + i] ^ (uint)fGamma[i]);
						fWork_IV[i] = b;
						OutBuf[Out_StartIdx + i] = b;
					}
					else
					{
						byte b2 = InBuf[In_StartIdx + i];
						fWork_IV[i] = b2;
						OutBuf[Out_StartIdx + i] = (byte)((uint)b2 ^ (uint)fGamma[i]);
					}
					i++;
				}
				while (i != num);
			}
		}

		protected internal void OFB_Block(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx, bool IsEncrypt)
		{
			// Counter step for OFB. N3 is advanced by C2 modulo 2^32. N4 is advanced by C1 modulo
			// 2^32 - 1: when the addition wraps, the extra increment folds the carry back in. For
			// example, if fN4 = 0xFFFFFFFF, adding 0x01010104 gives 0x01010103, which is below C1,
			// so the result becomes 0x01010104.
			fN3 += 16843009u;
			fN4 += 16843012u;
			if (fN4 < 16843012u)
			{
				fN4++;
			}
			// The counter, not the previous keystream, is encrypted to give this block's
			// keystream. Because the output is the input XOR the keystream, IsEncrypt is ignored
			// and the same call also decrypts.
			MetaClass.Instance.UInt_To_Buf(fN3, ref fWork_IV, 0);
			MetaClass.Instance.UInt_To_Buf(fN4, ref fWork_IV, 4);
			int_Encrypt(fWork_IV, 0, ref fGamma, 0);
			int i = 0;
			int num = 7;
			if (i <= num)
			{
				num++;
				do
				{
					OutBuf[Out_StartIdx + i] = (byte)((uint)fGamma[i] ^ (uint)InBuf[In_StartIdx + i]);
					i++;
				}
				while (i != num);
			}
		}

		/// <summary>
		/// On encrypt, the plaintext is XORed into the chaining value and encrypted, and the
		/// ciphertext stays in fWork_IV as the next chaining value. On decrypt, the block is
		/// decrypted and XORed with the previous ciphertext, and then the input block is stored as
		/// the next chaining value. Each byte of the old value is used before it is replaced.
		/// </summary>
		protected internal void CBC_Block(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx, bool IsEncrypt)
		{
			int i;
			int num;
			if (IsEncrypt)
			{
				num = 7;
				i = 0;
				if (i <= num)
				{
					num++;
					do
					{
						fGamma[i] = (byte)((uint)fWork_IV[i] ^ (uint)InBuf[In_StartIdx + i]);
						i++;
					}
					while (i != num);
				}
				int_Encrypt(fGamma, 0, ref fWork_IV, 0);
				num = 7;
				i = 0;
				if (i <= num)
				{
					num++;
					do
					{
						OutBuf[Out_StartIdx + i] = fWork_IV[i];
						i++;
					}
					while (i != num);
				}
				return;
			}
			int_Decrypt(InBuf, In_StartIdx, ref fGamma, 0);
			num = 7;
			i = 0;
			if (i <= num)
			{
				num++;
				do
				{
					OutBuf[Out_StartIdx + i] = (byte)((uint)fGamma[i] ^ (uint)fWork_IV[i]);
					fWork_IV[i] = InBuf[In_StartIdx + i];
					i++;
				}
				while (i != num);
			}
		}

		/// <summary>
		/// Any Mode outside 0 to 3 yields null.
		/// </summary>
		protected internal TElBlockConvert_proc Get_Block_Convertor(int Mode)
		{
			TElBlockConvert_proc result = null;
			switch (Mode)
			{
			case 0:
				result = ECB_Block;
				break;
			case 1:
				result = OFB_Block;
				break;
			case 2:
				result = CFB_Block;
				break;
			case 3:
				result = CBC_Block;
				break;
			}
			return result;
		}

		/// <summary>
		/// Absorbs one 8-byte block into the MAC by XORing it into fWork_IV and then applying 16
		/// rounds that use key words 0 to 7 twice. The rounds alternate which half they update, so
		/// no swap step is needed. The result goes back into fWork_IV for the next block or for
		/// MAC_Finalize.
		/// </summary>
		protected internal void MAC_Block_proc(byte[] InBuf, int In_StartIdx)
		{
			MacState state = default(MacState);
			state.Cipher = this;
			int num = 7;
			for (int i = 0; i <= num; i++)
			{
				fWork_IV[i] = (byte)((uint)fWork_IV[i] ^ (uint)InBuf[In_StartIdx + i]);
			}
			state.N1 = MetaClass.Instance.Buf_to_UInt(fWork_IV, 0);
			state.N2 = MetaClass.Instance.Buf_to_UInt(fWork_IV, 4);
			RoundN2(ref state, 0);
			RoundN1(ref state, 1);
			RoundN2(ref state, 2);
			RoundN1(ref state, 3);
			RoundN2(ref state, 4);
			RoundN1(ref state, 5);
			RoundN2(ref state, 6);
			RoundN1(ref state, 7);
			RoundN2(ref state, 0);
			RoundN1(ref state, 1);
			RoundN2(ref state, 2);
			RoundN1(ref state, 3);
			RoundN2(ref state, 4);
			RoundN1(ref state, 5);
			RoundN2(ref state, 6);
			RoundN1(ref state, 7);
			MetaClass.Instance.UInt_To_Buf(state.N1, ref fWork_IV, 0);
			MetaClass.Instance.UInt_To_Buf(state.N2, ref fWork_IV, 4);
		}

		/// <summary>
		/// A Count of 0 means the whole source length. Data is processed in chunks of up to 16384
		/// bytes, and the last chunk shrinks to whatever remains. For example, Count = 40000 is
		/// processed as 16384, 16384 and then 7232 bytes, ending exactly at Count.
		/// </summary>
		protected internal void ConvertStream(Stream Source, uint Count, Stream Dest, bool IsEncrypt)
		{
			byte[] array = null;
			byte[] array2 = null;
			// Resetting first makes every stream start from the IV.
			Reset();
			if (Count == 0)
			{
				Count = (uint)Source.Length;
			}
			int num = ((Count > 16384) ? 16384 : ((int)Count));
			MetaClass.Instance.SetLength_BA(ref array, num);
			MetaClass.Instance.SetLength_BA(ref array2, num);
			uint num2 = 0u;
			int Out_Len;
			while (num2 < Count)
			{
				// Reads are repeated until the full chunk length has been filled.
				SBStreams.__Global.StreamRead(Source, ref array, 0, num);
				if (IsEncrypt)
				{
					Encrypt_Block(array, 0, num, ref array2, out Out_Len, 0);
				}
				else
				{
					Decrypt_Block(array, 0, num, ref array2, out Out_Len, 0);
				}
				Dest.Write(array2, 0, Out_Len);
				num2 += (uint)num;
				if (num2 + 16384 > Count)
				{
					num = (int)(Count - num2);
				}
			}
			if (IsEncrypt)
			{
				Encrypt_Finalize(ref array2, out Out_Len, 0);
			}
			else
			{
				Decrypt_Finalize(ref array2, out Out_Len, 0);
			}
			// Both finalize calls in this class report a length of 0.
			Dest.Write(array2, 0, Out_Len);
		}

		protected internal static uint GetBlockSize()
		{
			return MetaClass.Instance.GetBlockSize();
		}

		/// <summary>
		/// Block and key sizes in bytes, 8 and 32, routed through MetaClass.
		/// </summary>
		public static int BlockSize()
		{
			return MetaClass.Instance.BlockSize();
		}

		public static int KeySize()
		{
			return MetaClass.Instance.KeySize();
		}

		public TElGOST()
		{
		}

		/// <summary>
		/// Starts in ECB mode with an 8-byte fMAC buffer, and passes the substitution table to the
		/// base class.
		/// </summary>
		public TElGOST(byte[,] SubstBlock)
			: base(SubstBlock)
		{
			fMode = 0;
			MetaClass.Instance.SetLength_BA(ref fMAC, 8);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref fIV, ref fWork_IV, ref fGamma, ref fMAC);
			base.Destroy();
		}

		/// <summary>
		/// Copies IV into fWork_IV and allocates an 8-byte fGamma. In OFB mode the IV is encrypted
		/// once, and its two 4-byte halves become the N3/N4 counter. Other modes use the IV copy
		/// directly as the first feedback or MAC chaining value. This must run after Key, IV and
		/// Mode are set.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			MetaClass.Instance.SetLength_BA(ref fGamma, 8);
			MetaClass.Instance.Copy_BA(IV, ref fWork_IV, 8);
			switch (Mode)
			{
			case 1:
				int_Encrypt(fIV, 0, ref fWork_IV, 0);
				fN3 = MetaClass.Instance.Buf_to_UInt(fWork_IV, 0);
				fN4 = MetaClass.Instance.Buf_to_UInt(fWork_IV, 4);
				return;
			}
		}

		/// <summary>
		/// Takes the TElGOST fields only when Source is a TElGOST; otherwise only the base part is
		/// taken.
		/// </summary>
		public override void Clone(TElGOSTBase Source)
		{
			base.Clone(Source);
			if (Source is TElGOST)
			{
				TElGOST obj = Source as TElGOST;
				fMode = obj.fMode;
				fIV = SBUtils.__Global.CloneArray(obj.fIV);
				fWork_IV = SBUtils.__Global.CloneArray(obj.fWork_IV);
				fGamma = SBUtils.__Global.CloneArray(obj.fGamma);
				fMAC = SBUtils.__Global.CloneArray(obj.fMAC);
				fN3 = obj.fN3;
				fN4 = obj.fN4;
			}
		}

		/// <summary>
		/// The block routine is chosen from Mode on every call, so changing Mode between calls
		/// switches routines without a Reset.
		/// </summary>
		public void Encrypt_Block(byte[] InBuf, int In_StartIdx, int In_Len, ref byte[] OutBuf, out int Out_Len, int Out_StartIdx)
		{
			Convert_Data(InBuf, In_StartIdx, In_Len, ref OutBuf, out Out_Len, Out_StartIdx, true, Get_Block_Convertor(Mode));
		}

		public void Decrypt_Block(byte[] InBuf, int In_StartIdx, int In_Len, ref byte[] OutBuf, out int Out_Len, int Out_StartIdx)
		{
			Convert_Data(InBuf, In_StartIdx, In_Len, ref OutBuf, out Out_Len, Out_StartIdx, false, Get_Block_Convertor(Mode));
		}

		/// <summary>
		/// Produces no output in any mode.
		/// </summary>
		public void Encrypt_Finalize(ref byte[] OutBuf, out int Out_Len, int Out_StartIdx)
		{
			Out_Len = 0;
		}

		public void Decrypt_Finalize(ref byte[] OutBuf, out int Out_Len, int Out_StartIdx)
		{
			Out_Len = 0;
		}

		/// <summary>
		/// Calls Reset first, so each one-shot call starts from the IV no matter what earlier calls
		/// did.
		/// </summary>
		public void EncryptBuf(byte[] InBuf, int In_StartIdx, int In_Len, ref byte[] OutBuf, out int Out_Len, int Out_StartIdx)
		{
			Reset();
			Encrypt_Block(InBuf, In_StartIdx, In_Len, ref OutBuf, out Out_Len, Out_StartIdx);
			Encrypt_Finalize(ref OutBuf, out Out_Len, Out_StartIdx);
		}

		public void EncryptBuf(byte[] InBuf, ref byte[] OutBuf)
		{
			int Out_Len;
			EncryptBuf(InBuf, 0, (InBuf != null) ? InBuf.Length : 0, ref OutBuf, out Out_Len, 0);
		}

		public void DecryptBuf(byte[] InBuf, int In_StartIdx, int In_Len, ref byte[] OutBuf, out int Out_Len, int Out_StartIdx)
		{
			Reset();
			Decrypt_Block(InBuf, In_StartIdx, In_Len, ref OutBuf, out Out_Len, Out_StartIdx);
			Decrypt_Finalize(ref OutBuf, out Out_Len, Out_StartIdx);
		}

		public void DecryptBuf(byte[] InBuf, ref byte[] OutBuf)
		{
			int Out_Len;
			DecryptBuf(InBuf, 0, (InBuf != null) ? InBuf.Length : 0, ref OutBuf, out Out_Len, 0);
		}

		public void EncryptStream(Stream Source, uint Count, Stream Dest)
		{
			ConvertStream(Source, Count, Dest, IsEncrypt: true);
		}

		public void DecryptStream(Stream Source, uint Count, Stream Dest)
		{
			ConvertStream(Source, Count, Dest, IsEncrypt: false);
		}

		/// <summary>
		/// Runs MAC_Block_proc over the input through the base Process_Data. Reset must have loaded
		/// fWork_IV beforehand.
		/// </summary>
		public void MAC_Block(byte[] InBuf, int In_StartIdx, int In_Len)
		{
			Process_Data(InBuf, In_StartIdx, In_Len, MAC_Block_proc);
		}

		/// <summary>
		/// Pads a pending partial block with zero bytes through MAC_Block, then returns the first
		/// Qnt_Bits / 8 bytes of fWork_IV, up to 8. For example, Qnt_Bits 32 gives 4 bytes and 100
		/// gives all 8. Below 64 bits, if Qnt_Bits is not a multiple of 8, the last returned byte
		/// keeps only its top Qnt_Bits &amp; 7 bits.
		/// </summary>
		public void MAC_Finalize(int Qnt_Bits, out byte[] MAC)
		{
			int num;
			int num2;
			int num3;
			if (fTailLen > 0)
			{
				num2 = 7;
				for (num = fTailLen; num <= num2; num++)
				{
					fTail[num] = 0;
				}
				MAC_Block(fTail, fTailLen, 8 - fTailLen);
			}
			num = Qnt_Bits >> 3;
			if (num >= 8)
			{
				num = 8;
				num3 = 0;
			}
			else
			{
				num3 = Qnt_Bits & 7;
			}
			MAC = null;
			MetaClass.Instance.SetLength_BA(ref MAC, num);
			num2 = num - 1;
			for (int i = 0; i <= num2; i++)
			{
				MAC[i] = fWork_IV[i];
			}
			if (num3 > 0)
			{
				num3 = 8 - num3;
				MAC[num - 1] = (byte)((uint)(MAC[num - 1] >> num3) << num3);
			}
		}

		/// <summary>
		/// Uses the same chunking as ConvertStream, with a Reset first and MAC_Finalize at the end.
		/// </summary>
		public void MAC_Stream(Stream Source, uint Count, int Qnt_Bits, out byte[] MAC)
		{
			byte[] array = null;
			Reset();
			if (Count == 0)
			{
				Count = (uint)Source.Length;
			}
			uint num = ((Count > 16384) ? 16384u : Count);
			MetaClass.Instance.SetLength_BA(ref array, (int)num);
			uint num2 = 0u;
			while (num2 < Count)
			{
				SBStreams.__Global.StreamRead(Source, ref array, 0, (int)num);
				MAC_Block(array, 0, (int)num);
				num2 += num;
				if (num2 + 16384 > Count)
				{
					num = Count - num2;
				}
			}
			MAC_Finalize(Qnt_Bits, out MAC);
		}

		public byte[] Key
		{
			get
			{
				return GetKey();
			}
			set
			{
				SetKey(value);
			}
		}

		public byte[] IV
		{
			get
			{
				return GetIV();
			}
			set
			{
				SetIV(value);
			}
		}

		/// <summary>
		/// The value is not validated. A new value takes effect in Reset and on the next block
		/// call.
		/// </summary>
		public int Mode
		{
			get
			{
				return fMode;
			}
			set
			{
				fMode = value;
			}
		}

		public override TElGOSTBase.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		protected internal static uint GetBlockSizeValue(TElGOSTBase.MetaClass metaClass)
		{
			uint result = 8u;
			return result;
		}

		public static int BlockSizeValue(TElGOST.MetaClass metaClass)
		{
			int result = 8;
			return result;
		}

		public static int KeySizeValue(TElGOST.MetaClass metaClass)
		{
			int result = 32;
			return result;
		}

		/// <summary>
		/// One half-round: adds key word Idx to the other half modulo 2^32, passes the sum through
		/// F and XORs the result into this half.
		/// </summary>
		private static void RoundN1(ref MacState state, int Idx)
		{
			state.N1 = state.N1 ^ state.Cipher.F(state.N2 + state.Cipher.fKey[Idx]);
		}

		private static void RoundN2(ref MacState state, int Idx)
		{
			state.N2 = state.N2 ^ state.Cipher.F(state.N1 + state.Cipher.fKey[Idx]);
		}

		/// <summary>
		/// Singleton metadata and factory for TElGOST, created once in the static constructor.
		/// </summary>
		public class MetaClass : TElGOSTBase.MetaClass
		{
			public static readonly MetaClass Instance;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElGOST);
			}

			protected internal override uint GetBlockSize()
			{
				return GetBlockSizeValue(this);
			}

			public virtual int BlockSize()
			{
				return BlockSizeValue(this);
			}

			public virtual int KeySize()
			{
				return KeySizeValue(this);
			}

			public object @new()
			{
				return new TElGOST();
			}

			public object @new(byte[,] SubstBlock)
			{
				return new TElGOST(SubstBlock);
			}
		}

		/// <summary>
		/// Holds both halves and the cipher so that the static round helpers can update them in
		/// place by ref.
		/// </summary>
		private struct MacState
		{
			public uint N1;

			public TElGOST Cipher;

			public uint N2;
		}
	}
}
