/*
 * Represents one WebSocket frame (header flags, opcode, optional 4-byte mask key and payload) and
 * converts it to and from its wire layout. SaveToBuffer writes two header bytes, an extended
 * length when needed, the key and the payload, masking only the output copy. LoadFromBuffer parses
 * the same layout, unmasks the payload in place and records the bytes consumed in FullSize. Both
 * directions share PerformMasking, whose XOR is its own inverse.
 */
using SBUtils;
using SBRandom;

/*
 * SecureBlackbox WebSocket Message implementation
 */

namespace SBWebSocketCommon
{
	using System;


	public class TElWebSocketMessage : SBBaseClasses.TSBDisposableBase
	{
		protected bool FFinal;
		protected bool FRSV1;
		protected bool FRSV2;
		protected bool FRSV3;
		protected byte FOpCode;
		protected bool FMask;
		protected byte[] FMaskKey;
		protected byte[] FPayloadData;
		protected int FFullSize;
		/// <summary>
		/// XORs byte i with key byte i mod 4, so byte 5 uses key byte 1. It needs at least four key
		/// bytes whenever FMask is set.
		/// </summary>
		protected void  PerformMasking(ref byte[] Buffer, int Offset, int Size)
		{
			if (FMask)
			{
				for (int i = 0; i <= (Size - 1); i++)
					Buffer[Offset + i] = (byte) ((uint) Buffer[Offset + i] ^ (uint) FMaskKey[i % 4]);
			}
		}

		protected long GetPayloadLen()
		{
			long Result = ((object) FPayloadData == null) ? 0 : ((Array) FPayloadData).Length;
			return Result;
		}

		/// <summary>
		/// True for a non-final frame, a continuation (opcode 0) or a payload over 125 bytes, so a
		/// final 200-byte text frame counts as fragmented.
		/// </summary>
		protected bool GetFragmented()
		{
			bool Result = (!FFinal || (((object) FPayloadData == null) ? 0 : ((Array) FPayloadData).Length) > 125) || 0 == FOpCode;
			return Result;
		}

		public TElWebSocketMessage() : base()
		{
			Clear();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FMaskKey, ref FPayloadData);
			base.Destroy();
		}

		/// <summary>
		/// The array fields are passed through SBCopy over their full length instead of being
		/// assigned by reference.
		/// </summary>
		public virtual TElWebSocketMessage Clone()
		{
			TElWebSocketMessage Result = new TElWebSocketMessage();
			Result.FFinal = FFinal;
			Result.FRSV1 = FRSV1;
			Result.FRSV2 = FRSV2;
			Result.FRSV3 = FRSV3;
			Result.FOpCode = FOpCode;
			Result.FMask = FMask;
			Result.FMaskKey = SBStrUtils.__Global.SBCopy(FMaskKey, 0,
				((FMaskKey == null) ? 0 : ((Array) FMaskKey).Length));
			Result.FPayloadData = SBStrUtils.__Global.SBCopy(FPayloadData, 0,
				((FPayloadData == null) ? 0 : ((Array) FPayloadData).Length));
			Result.FFullSize = FFullSize;
			return Result;
		}

		public void  Clear()
		{
			FFinal = false;
			FRSV1 = false;
			FRSV2 = false;
			FRSV3 = false;
			FOpCode = 0;
			FMask = false;
			FFullSize = 0;
			SBUtils.__Global.SetLength(ref FMaskKey, 0);
			SBUtils.__Global.SetLength(ref FPayloadData, 0);
		}

		/// <summary>
		/// When Size is smaller than the frame, it is set to the needed length and false is
		/// returned without writing, so the caller can allocate and retry. For example, 200 masked
		/// bytes need 2 + 2 + 4 + 200 = 208.
		/// </summary>
		public virtual bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			byte[] temp;
			byte b, f;
			ushort usLen;
			long ulLen;
			bool result = false;
			int len;
			int frameLen;
			int i;
			b = 0;
			f = 0;
			usLen = 0;
			ulLen = 0;
			if ((FPayloadData == null))
				len = 0;
			else
				len = ((Array) FPayloadData).Length;
			frameLen = 2 + len;
			if (FFinal)
				b = (byte) (b | __Global.FIN_FLAG);
			if (FRSV1)
				b = (byte) (b | __Global.RSV1_FLAG);
			if (FRSV2)
				b = (byte) (b | __Global.RSV2_FLAG);
			if (FRSV3)
				b = (byte) (b | __Global.RSV3_FLAG);
			b = (byte) (b | FOpCode);
			if (FMask)
			{
				f = (byte) (f | __Global.MASK_FLAG);
				frameLen = frameLen + 4;
			}
			// Lengths up to 125 go directly into the second byte; 126 marks a 16-bit length field
			// and 127 a 64-bit one.
			if (len <= 125)
				i = len;
			else if (len > 125 && len <= 65535)
			{
				i = 126;
				usLen = (ushort) len;
				frameLen = frameLen + 2;
			}
			else
			{
				i = 127;
				ulLen = len;
				frameLen = frameLen + 8;
			}
			if (frameLen > Size)
			{
				Size = frameLen;
				return result;
			}
			f = (byte) (f | i);
			// The key is generated only after the size check and kept in FMaskKey, so later saves
			// of this message reuse it.
			if ((FMask && ((FMaskKey == null) || (((Array) FMaskKey).Length == 0))))
			{
				SBUtils.__Global.SetLength(ref FMaskKey, 4);
				SBRandom.__Global.SBRndGenerate(ref FMaskKey, ((Array) FMaskKey).Length);
			}
			Buffer[0] = b;
			Buffer[1] = f;
			var Offset = 2;
			if (i == 126)
			{
				SBUtils.__Global.SwapUInt16(usLen, ref Buffer, ref Offset);
				Offset = 4;
			}
			else if (i == 127)
			{
				ulLen = SBUtils.__Global.SwapInt64(ulLen);
				temp = BitConverter.GetBytes(ulLen);
				SBUtils.__Global.SBMove(temp, 0, Buffer, 2, ((Array) temp).Length);
				Offset = 10;
			}
			if (FMask)
			{
				SBUtils.__Global.SBMove(FMaskKey, 0, Buffer, Offset, ((Array) FMaskKey).Length);
				Offset = Offset + ((Array) FMaskKey).Length;
			}
			SBUtils.__Global.SBMove(FPayloadData, 0, Buffer, Offset, len);
			PerformMasking(ref Buffer, Offset, len);
			Size = frameLen;
			result = true;
			return result;
		}

		/// <summary>
		/// Size counts the bytes available from Offset. On false, the flag fields may already be
		/// overwritten. For example, 0x81 0x05 plus five bytes loads a final opcode-1 frame with
		/// FullSize 7.
		/// </summary>
		public virtual bool LoadFromBuffer(byte[] Buffer, int Offset, int Size)
		{
			uint uiLen;
			long ulLen;
			int len;
			byte[] temp = null;
			bool result = false;
			if (Size < 2)
				return result;
			FFinal = !((Buffer[Offset] & __Global.FIN_FLAG) == 0);
			FRSV1 = !((Buffer[Offset] & __Global.RSV1_FLAG) == 0);
			FRSV2 = !((Buffer[Offset] & __Global.RSV2_FLAG) == 0);
			FRSV3 = !((Buffer[Offset] & __Global.RSV3_FLAG) == 0);
			FOpCode = (byte) (Buffer[Offset] & 0x0F);
			FMask = !((Buffer[Offset + 1] & __Global.MASK_FLAG) == 0);
			uiLen = (uint) (Buffer[Offset + 1] & 0x7F);
			len = 2;
			// An extended length is read only when its field fits before Size. A 64-bit length
			// with its top bit set comes out negative and is rejected below.
			if (uiLen <= 125)
			{
                ulLen = uiLen;
			}
			else if (uiLen == 126 && len + 2 < Size)
			{
				ushort usLen = SBUtils.__Global.SwapUInt16(Buffer, (uint) (Offset + 2));
                ulLen = usLen;
				len = 4;
			}
			else if (uiLen == 127 && len + 8 < Size)
			{
				SBUtils.__Global.SetLength(ref temp, 8);
				SBUtils.__Global.SBMove(Buffer, Offset + 2, temp, 0, 8);
				ulong tuiLen = System.BitConverter.ToUInt64(temp, 0);
                ulLen = SBUtils.__Global.SwapInt64((long)tuiLen);
				len = 10;
			}
			else
				return result;
			if (FMask)
			{
				if ((len + 4) > Size)
					return result;
				SBUtils.__Global.SetLength(ref FMaskKey, 4);
				SBUtils.__Global.SBMove(Buffer, Offset + len, FMaskKey, 0, ((Array) FMaskKey).Length);
				len = len + ((Array) FMaskKey).Length;
			}
			if (ulLen < 0 || ulLen > (long) Size - len)
				return result;
			SBUtils.__Global.SetLength(ref FPayloadData, (int) ulLen);
			SBUtils.__Global.SBMove(Buffer, Offset + len, FPayloadData, 0, (int) ulLen);
			PerformMasking(ref FPayloadData, 0, (int) ulLen);
			// Header plus payload bytes consumed, so the caller can advance Offset to the next
			// frame.
			FFullSize = (int) (len + ulLen);
			result = true;
			return result;
		}

		public bool IsFinal
		{
			get
			{
				return FFinal;
			}

			set
			{
				FFinal = value;
			}
		}

		public bool RSV1
		{
			get
			{
				return FRSV1;
			}

			set
			{
				FRSV1 = value;
			}
		}

		public bool RSV2
		{
			get
			{
				return FRSV2;
			}

			set
			{
				FRSV2 = value;
			}
		}

		public bool RSV3
		{
			get
			{
				return FRSV3;
			}

			set
			{
				FRSV3 = value;
			}
		}

		public byte OpCode
		{
			get
			{
				return FOpCode;
			}

			set
			{
				FOpCode = value;
			}
		}

		public bool Mask
		{
			get
			{
				return FMask;
			}

			set
			{
				FMask = value;
			}
		}

		public long PayloadLen
		{
			get
			{
				long Result = GetPayloadLen();
				return Result;
			}
		}

		public bool Fragmented
		{
			get
			{
				bool Result = GetFragmented();
				return Result;
			}
		}

		public byte[] MaskKey
		{
			get
			{
				return FMaskKey;
			}

			set
			{
				FMaskKey = value;
			}
		}

		public byte[] PayloadData
		{
			get
			{
				return FPayloadData;
			}

			// Stores the caller's array reference; PayloadLen and Fragmented are derived from it.
			set
			{
				FPayloadData = value;
			}
		}

		public int FullSize
		{
			get
			{
				return FFullSize;
			}
		}
	}
}
