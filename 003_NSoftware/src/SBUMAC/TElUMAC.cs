namespace SBUMAC
{
	using System;
	
	using SBUtils;
	using SBConstants;
	using SBBaseClasses;
	
	using SBAES;

	/// <summary>
	/// UMAC tag generator. Input is split into 1024-byte blocks hashed by NH and combined by
	/// Poly_Hash; inputs of at most 1024 bytes skip the polynomial stage and go straight to
	/// IP_Short.
	/// </summary>
	public class TElUMAC : TSBDisposableBase
	{
		protected internal TUHASHContext fHash;
		protected internal TPDFContext fPDF;
		protected internal int fOutputLen;
		protected internal int fStreams;

		/// <summary>
		/// Validates the tag length before any state is allocated, so a bad size throws without
		/// leaving half-built arrays.
		/// </summary>
		protected internal void Initialize_UMAC(byte[] Key, int TagLen)
		{
			byte[] keyex = new byte[16];
			uint[] exkey = null;
			int i = 0;
			int keyLen = 0;
			int b = TagLen;

			switch (b)
			{
				case 4:
				case 8:
				case 12:
				case 16:
					break;
				
				default:
					throw new EElBasicCryptoError("Invalid UMAC tag size");
			}

			this.fOutputLen = TagLen;
			// One 32-bit stream per 4 tag bytes: a 12-byte tag gives 3 streams, each with its own
			// keys and accumulator.
			this.fStreams = this.fOutputLen >> 2;

			// Init members
			this.Init_Members();

			// expanding the key
			for (i = 0; i <= 16 - (1); i++)
			{
				keyex[i] = 0;
			}

			if (Key == null)
			{
				keyLen = 0;
			}
			else if (Key.Length > 16)
			{
				keyLen = 16;
			}
			else
			{
				keyLen = Key.Length;
			}

			for (i = 0; i <= keyLen - (1); i++)
			{
				keyex[i] = Key[i];
			}

			// converting into PRF key
			SBAES.__Global.ExpandKeyForEncryption128(keyex, out exkey);

			// initializing Pad Derivation Function
			__Global.PDF_Init(ref this.fPDF, exkey);

			// init hash part
			this.UHASH_Init(exkey);
		}
		
		/// <summary>
		/// Derives the NH, POLY and inner-product keys from the AES key (KDF indexes 1 to 4).
		/// </summary>
		protected internal void UHASH_Init(uint[] PRFKey)
		{
			byte[] nhKey = __Global.KDF(PRFKey, 1, this.fHash.Hash.NH_Key.Length);
			Array.Copy(nhKey, this.fHash.Hash.NH_Key, nhKey.Length);
			byte[] buf = __Global.KDF(PRFKey, 2, (8 * this.fStreams + 4) * 8);
			for (int i = 0; i < this.fStreams; i++)
			{
				ulong k = 0;
				for (int j = 0; j < 8; j++)
					k = (k << 8) | buf[24 * i + j];
				this.fHash.Poly_Key_8[i] = k & 0x01FFFFFF01FFFFFFUL;
				this.fHash.Poly_Accum[i] = 1;
			}
			buf = __Global.KDF(PRFKey, 3, (8 * this.fStreams + 4) * 8);
			for (int i = 0; i < this.fStreams; i++)
				for (int j = 0; j < 4; j++)
				{
					ulong k = 0;
					for (int b = 0; b < 8; b++)
						k = (k << 8) | buf[(8 * i + 4) * 8 + 8 * j + b];
					this.fHash.IP_Keys[4 * i + j] = k % 0x0000000FFFFFFFFBUL;
				}
			byte[] trans = __Global.KDF(PRFKey, 4, this.fStreams * 4);
			Array.Copy(trans, this.fHash.IP_Trans, trans.Length);
		}

		protected internal void Init_Members()
		{
			this.fHash = new TUHASHContext();
			this.fPDF = new TPDFContext();

			// UHASH part
			this.fHash.Poly_Key_8 = new ulong[this.fStreams];
			this.fHash.Poly_Accum = new ulong[this.fStreams];
			this.fHash.IP_Keys = new ulong[this.fStreams * 4];
			this.fHash.IP_Trans = new Byte[this.fStreams * 4];

			// Each extra stream reuses the NH key shifted by 16 bytes, so 4 streams need 1024 + 48
			// = 1072 key bytes.
			this.fHash.Hash.NH_Key = new Byte[1024 + 16 * (this.fStreams - 1)];
			this.fHash.Hash.Data = new Byte[64];
			this.fHash.Hash.State = new ulong[this.fStreams];

			// PDF part
			this.fPDF.Cache = new Byte[16];
			this.fPDF.Nonce = new Byte[16];

			this.fHash.Msg_Len = 0;
			this.fHash.Hash.Next_Data_Empty = 0;
			this.fHash.Hash.Bytes_Hashed = 0;
		}

		protected internal TElUMAC()
		{
		}

		public TElUMAC(byte[] Key, int TagLen)
		{
			this.Initialize_UMAC(Key, TagLen);
		}

		/// <summary>
		/// Each character is cut to its low byte, so text outside Latin-1 loses information; only
		/// the first 16 characters count.
		/// </summary>
		public TElUMAC(string Key, int TagLen)
		{
			int i = 0;
			int keyLen = 0;
			byte[] FKey = null;

			if (Key == null)
			{
				keyLen = 0;
			}
			else if (Key.Length > 16)
			{
				keyLen = 16;
			}
			else
			{
				keyLen = Key.Length;
			}

			SBUtils.__Global.SetLength(ref FKey, keyLen);
			__Global.Clear_Array(ref FKey);
			
			for (i = 0; i <= keyLen - (1); i++)
			{
				FKey[i] = (Byte)Key[i];
			}
			this.Initialize_UMAC(FKey, TagLen);
			FKey = null;
		}

		public override void Destroy()
		{
			fHash.Release();
			base.Destroy();
		}

		/// <summary>
		/// Builds a fresh instance and copies every array, so hashing on the clone never disturbs
		/// this instance's partial message.
		/// </summary>
		public TElUMAC Clone()
		{
			int i = 0;
			TElUMAC Result = new TElUMAC();

			Result.Init_Members();

			// copying variables and pads
			
			Result.fOutputLen = this.fOutputLen;
			Result.fStreams = this.fStreams;

			// PDF part
			
			for (i = 0; i <= 16 - (1); i++)
			{
				Result.fPDF.Cache[i] = this.fPDF.Cache[i];
			}
			
			for (i = 0; i <= 16 - (1); i++)
			{
				Result.fPDF.Nonce[i] = this.fPDF.Nonce[i];
			}
			
			Result.fPDF.PRF_Key = new uint[this.fPDF.PRF_Key.Length];
			
			for (i = 0; i <= this.fPDF.PRF_Key.Length - (1); i++)
			{
				Result.fPDF.PRF_Key[i] = this.fPDF.PRF_Key[i];
			}

			
			// UHASH part
			
			Result.fHash.Msg_Len = this.fHash.Msg_Len;
			Result.fHash.Hash.Next_Data_Empty = this.fHash.Hash.Next_Data_Empty;
			Result.fHash.Hash.Bytes_Hashed = this.fHash.Hash.Bytes_Hashed;
			
			__Global.Copy_Array(ref Result.fHash.Hash.NH_Key, this.fHash.Hash.NH_Key);
			__Global.Copy_Array(ref Result.fHash.Hash.Data, this.fHash.Hash.Data);
			__Global.Copy_Array(ref Result.fHash.Hash.State, this.fHash.Hash.State);
			__Global.Copy_Array(ref Result.fHash.Poly_Key_8, this.fHash.Poly_Key_8);
			__Global.Copy_Array(ref Result.fHash.Poly_Accum, this.fHash.Poly_Accum);
			__Global.Copy_Array(ref Result.fHash.IP_Keys, this.fHash.IP_Keys);
			__Global.Copy_Array(ref Result.fHash.IP_Trans, this.fHash.IP_Trans);

			return Result;
		}

		/// <summary>
		/// Poly accumulators restart at 1, not 0, the starting value Poly_Hash expects for a new
		/// message.
		/// </summary>
		public void Reset()
		{
			int i = 0;

			__Global.NH_Reset(ref this.fHash.Hash);
			this.fHash.Msg_Len = 0;
			for (i = 0; i <= this.fHash.Poly_Accum.Length - (1); i++)
			{
				this.fHash.Poly_Accum[i] = 1;
			}
		}

		public void Update(byte[] In_Buf, uint StartIndex,
			                 uint Len)
		{
			/* The calculator for the current segment. */

			byte[] nh_result = null;

			SBUtils.__Global.SetLength(ref nh_result, this.fStreams * 8);

			// While the whole message still fits in one 1024-byte block, data is only buffered;
			// the polynomial stage starts once the message grows past one block.
			if ((this.fHash.Msg_Len + Len) <= 1024)
			{
				__Global.NH_Update(ref this.fHash.Hash, In_Buf, StartIndex, Len, (UInt32)this.fOutputLen);
				this.fHash.Msg_Len = this.fHash.Msg_Len + Len;
			}
			else
			{
				uint Offset = 0; /* Current offset into buffer */
				uint mode;
				
				/* Try to fill partial data block */
				mode = (uint)(this.fHash.Msg_Len % 1024);
				// At exactly 1024 buffered bytes the remainder is 0, but the buffer is full and
				// must be flushed, so mode is forced to 1024.
				if (this.fHash.Msg_Len == 1024)	/* Seems to be the same but... */
				{
				    mode = 1024;  /* Full block in NH_Updated */
				}
				
				// Reached only when the total passes 1024. If the old bytes plus Len fill a block,
				// the buffered block is completed and flushed first, then whole blocks are hashed
				// straight from In_Buf.
				if ((mode + Len) >= 1024)
				{
				    
				    /* If there is data to process in the buffer... */
				    if (mode > 0)
				    {
						UInt32 Bytes_To_Copy;
						// With mode = 1024 this is 0: NH_Final just flushes the already-full
						// buffer.
						Bytes_To_Copy = 1024 - mode;
						__Global.NH_Update(ref this.fHash.Hash, In_Buf, StartIndex + 0, Bytes_To_Copy, (UInt32)this.fOutputLen); /* Fill the remaining NH buffer */
						this.fHash.Msg_Len = this.fHash.Msg_Len + Bytes_To_Copy;
				        __Global.NH_Final(ref this.fHash.Hash, ref nh_result, this.fOutputLen); /* Perform the NH on the fullbuffer */
				        __Global.Poly_Hash(ref this.fHash, ref nh_result, this.fStreams);
				        Len = Len - Bytes_To_Copy; 	/* Update remaining input */
				        Offset = Offset + Bytes_To_Copy;    /* Update pointer into user buffer */
				    }
				    
				    /* Hash directly from the data stream if we have complete blocks */
				    while (Len >= 1024)
				    {
				        __Global.NH(ref this.fHash.Hash, In_Buf, StartIndex + Offset, 1024, 1024,
				                 ref nh_result, this.fOutputLen); /* Perform the NH on the block */
				        __Global.Poly_Hash(ref this.fHash, ref nh_result, this.fStreams);
				        Len = Len - 1024;
				        Offset = Offset + 1024;
				        this.fHash.Msg_Len = this.fHash.Msg_Len + 1024;
				    }
				}
				
				/* Handle leftover data */
				if (Len > 0)
				{
				    __Global.NH_Update(ref this.fHash.Hash, In_Buf, StartIndex + Offset, Len, (UInt32)this.fOutputLen);
				    this.fHash.Msg_Len = this.fHash.Msg_Len + Len;
				}
			}

			SBUtils.__Global.ReleaseArray(ref nh_result);
		}
		
		/*****************************
		 * Synopsis: This function finishes the UMAC computation from the current state.
		 * Pattern: Update* ; Final_
		 * Notes:
		 * - The "Nonce" is combined with the hash result through the pad
		 *   derivation function. The same "Nonce" should NOT be used to
		 *   generate different tags.
		 * - The UMAC state is reset at the end of this function. A call to
		 *   Reset is not required to reuse the state for another message.
		*****************************/
		
		public void Final_(byte[] Nonce,
			                 out byte[] Tag)
		{
			byte[] tmp_output = null;
			
			Tag = null;
			SBUtils.__Global.SetLength(ref Tag, this.fOutputLen);
			SBUtils.__Global.SetLength(ref tmp_output, this.fStreams * 8);
				
			/* If message part empty, handle  in UHASHUpdate */
			
			if (this.fHash.Msg_Len > 1024)
			{
			    if (this.fHash.Msg_Len % 1024 != 0)
				{
				     __Global.NH_Final(ref this.fHash.Hash, ref tmp_output, this.fOutputLen);
				     __Global.Poly_Hash(ref this.fHash, ref tmp_output, this.fStreams);
				}
			   
				__Global.IP_Long(ref this.fHash, ref Tag, this.fStreams);
			}
			else
			{
				__Global.NH_Final(ref this.fHash.Hash, ref tmp_output, this.fOutputLen);
				__Global.IP_Short(ref this.fHash, tmp_output, ref Tag, this.fOutputLen);
			}

			// The nonce-derived pad is XORed into the tag, so reusing a nonce with the same key
			// exposes the XOR of two hashes.
			__Global.PDF_gen_XOR(ref this.fPDF, Nonce, ref Tag, this.fOutputLen);
			this.Reset();
			SBUtils.__Global.ReleaseArray(ref tmp_output);
		}
		
		public void Calculate(byte[] In_Buf, uint StartIndex, uint Len,
							 byte[] Nonce, out byte[] Tag)
		{
			/* The calculator for the whole message. */
			uint Offset = 0; /* Current offset into buffer */
			uint Padded_Len;
			byte[] nh_result = null;
			byte[] padded = null;

			// Reset first so earlier Update calls do not leak into this one-shot result.
			this.Reset();

			Tag = null;
			SBUtils.__Global.SetLength(ref Tag, this.fOutputLen);

			SBUtils.__Global.SetLength(ref padded, 1024);
			SBUtils.__Global.SetLength(ref nh_result, this.fStreams * 8);

			/* Just zero-pad short inputs */
			if (Len <= 1024)
			{
				// An empty message still hashes one 32-byte block of zeros; NH receives the true
				// length 0 separately.
				if (Len == 0)
				{
				    Padded_Len = 32;
				}
				else
				{
				    // Rounds up to a multiple of 32: 33 bytes becomes 64.
				    Padded_Len = ((Len + (32 - 1)) & ~(UInt32)(32 - 1));
				}

				int padLen = (int)(Padded_Len - Len);
				__Global.Copy_Array(ref padded, 0, In_Buf, (int)StartIndex, (int)Len);
				__Global.Clear_Array(ref padded, (int)Len, padLen);
				__Global.NH(ref fHash.Hash, padded, 0, Padded_Len, Len, ref nh_result, fOutputLen);
				__Global.IP_Short(ref fHash, nh_result, ref Tag, fOutputLen);
			}
			else
			{ /* Hash the data in HASH_BUF_BYTES increments using NH. */
				while (Len >= 1024)
				{
					__Global.NH(ref fHash.Hash, In_Buf, StartIndex + Offset, 1024, 1024,
				                 ref nh_result, fOutputLen);
				    __Global.Poly_Hash(ref this.fHash, ref nh_result, this.fStreams);
				    Len = Len - 1024;
				    Offset = Offset + 1024;
				}

				/* Hash the remaining data rounded up to multiples of 32 bytes. */
				if (Len > 0)
				{
				    Padded_Len = ((Len + (32 - 1)) & ~(UInt32)(32 - 1));
					int padLen = (int)(Padded_Len - Len);
					__Global.Copy_Array(ref padded, 0, In_Buf, (int)(StartIndex + Offset), (int)Len);
					__Global.Clear_Array(ref padded, (int)Len, padLen);
				    __Global.NH(ref this.fHash.Hash, padded, 0, (UInt32)Padded_Len, Len,
				                 ref nh_result, this.fOutputLen);
				    __Global.Poly_Hash(ref this.fHash, ref  nh_result, this.fStreams);
				}
				__Global.IP_Long(ref this.fHash, ref Tag, this.fStreams);
			}
			__Global.PDF_gen_XOR(ref this.fPDF, Nonce, ref Tag, this.fOutputLen);
			this.Reset();

			SBUtils.__Global.ReleaseArrays(ref padded, ref nh_result);
		}
     

	}
}
