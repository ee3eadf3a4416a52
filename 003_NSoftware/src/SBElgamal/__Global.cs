/*
 * Provides ElGamal arithmetic and key and signature encoding on SBMath big integers (TLInt) and
 * the SBASN1Tree DER tree. Decrypt, Sign and Verify work on caller-created TLInt values and keep
 * their own temporaries, which they create with LCreate and free with LDestroy in finally blocks.
 * The ASN.1 helpers use one buffer convention: the caller passes a capacity, and if it is too
 * small the needed size is written back and false is returned, so the caller grows the buffer and
 * calls again. External key generation is not available here; IntExternalGenerate always throws,
 * so ExternalGenerate returns false or rethrows.
 */
using System;
using SBASN1Tree;
using System.Security;
using System.Security.Cryptography;
using SBMath;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBT61Utils;
using SBBaseClasses;
using SBMessages;
using static SBMath.__Global;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBASN1Tree.__Global;
using static SBBaseClasses.__Global;

namespace SBElgamal
{
	public partial class __Global
	{
		/// <summary>
		/// Object identifier written into both key encodings and compared byte for byte by the
		/// decoders; a key carrying any other OID is rejected.
		/// </summary>
		internal const String SB_ELGAMAL_OID = "1.3.14.7.2.1.1";

		#region Auxillary methods
		
		/// <summary>
		/// Looks up a bit count for a modulus of PBits bits: the first row whose threshold is at
		/// least PBits gives its second column. For PBits = 1000 the 1024 row matches and 165 is
		/// returned; for PBits = 6000 no row matches and (6000 &gt;&gt; 3) + 200 = 950 is returned.
		/// </summary>
		internal static int WienerQBits(int PBits)
		{
			int[,] Thresholds = new int [,]
			{
				{512, 119},
				{768, 145},
				{1024, 165},
				{1280, 183},
				{1536, 198},
				{1792, 212},
				{2048, 225},
				{2304, 237},
				{2560, 249},
				{2816, 259},
				{3072, 269},
				{3328, 279},
				{3584, 288},
				{3840, 296},
				{4096, 305},
				{4352, 313},
				{4608, 320},
				{4864, 328},
				{5120, 335}
			};


			// The table has 19 rows, so NumberOfRows stops the scan after the 5120 row.
			int I = 0, NumberOfRows = 18 + 1;

			while (true)
			{
				if (PBits <= Thresholds[I, 0])
					return Thresholds[I, 1];

				if (++I >= NumberOfRows)
					break;
			}

			// Reached only for PBits above 5120.
			return (PBits >> 3) + 200;
		}



        /// <summary>
        /// Always throws, so every caller of ExternalGenerate ends in its catch block.
        /// </summary>
        internal static void IntExternalGenerate(int Bits, ref byte[] P, ref byte[] G, ref byte[] X, ref byte[] Y)
        {
            // No external generation
            throw new EElNotImplementedError("Method not implemented for the active platform: SBElgamal.IntExternalGenerate()");
        }


		/// <summary>
		/// Fills P, G, X and Y from byte arrays produced by IntExternalGenerate. P, G, X and Y must
		/// already be created TLInt values, because PointerToLInt writes into them.
		/// </summary>
		public static bool ExternalGenerate(int Bits, TLInt P, TLInt G, TLInt X,
			TLInt Y, TSBMathProgressFunc ProgressFunc = null, Object Data = null)
		{
			try
			{
				byte[] PBytes = null;
				byte[] GBytes = null;
				byte[] XBytes = null;
				byte[] YBytes = null;
        
		        // On this platform this call throws, so the conversion below is never reached.
		        IntExternalGenerate(Bits, ref PBytes, ref GBytes, ref XBytes, ref YBytes);
        
		        try
		        {
		          PointerToLInt(ref P, PBytes);
		          PointerToLInt(ref G, GBytes);
		          PointerToLInt(ref X, XBytes);
		          PointerToLInt(ref Y, YBytes);
		        }
		        finally
		        {
		          // The finally block releases the temporary byte arrays even if a conversion
		          // throws.
		          ReleaseArrays(ref PBytes, ref GBytes, ref XBytes, ref YBytes);
		        }

				return true;
			}
			catch (Exception E)
			{
			  // DefaultExceptionHandler decides whether the error goes on to the caller; otherwise
			  // failure is reported as false.
			  if (DefaultExceptionHandler(E, ""))
			    throw;
			  return false;
			}
		}

		/// <summary>
		/// Always false, matching IntExternalGenerate, which always throws.
		/// </summary>
		public static bool ExternalGenerationSupported()
		{
			bool Result = false;
			return Result;
		}

		#endregion Auxillary methods

		#region Encryption/decryption

		/// <summary>
		/// Recovers the message as B * A^(-X) mod P. Any input greater than P gives false with Dest
		/// untouched; a value equal to P passes the check.
		/// </summary>
		public static bool Decrypt(TLInt P, TLInt G, TLInt X, TLInt A, TLInt B, TLInt Dest)
		{
			if (LGreater(G, P) || LGreater(X, P) || LGreater(A, P) || LGreater(B, P))
				return false;

			TLInt A2, A3;
			LCreate(out A2);
			LCreate(out A3);

			try
			{
				// Calculating A^(-X) mod P.
				LGCD(A, P, ref A2, ref A3);
				// A3 holds A's inverse mod P from LGCD's fourth output (A2, the GCD output, is
				// discarded), so raising it to X gives A^(-X) mod P.
				LMModPower(A3, X, P, ref A2, null);

				// Decrypting the data.
				LMult(B, A2, ref A3);
				// Dest must be a created TLInt; the result is written into it.
				LModEx(A3, P, ref Dest);

				return true;
			}
			finally
			{
				LDestroy(ref A2);
				LDestroy(ref A3);
			}
		}
	
		/// <summary>
		/// Produces the signature pair (A, B): A = G^k mod P and B = (Src - A*X) * k^(-1) mod
		/// (P-1), with k a random value co-prime to P-1. Example with P = 23, G = 5, X = 6, k = 5
		/// and Src = 3: A = 20, A*X mod 22 = 10, Src + 22 - 10 = 15, k^(-1) mod 22 = 9, and B =
		/// 15*9 mod 22 = 3.
		/// </summary>
		public static bool Sign(TLInt Src, TLInt P, TLInt G, TLInt X, TLInt A, TLInt B)
		{
			if (LGreater(Src, P) || LGreater(G, P) || LGreater(X, P))
				return false;

			TLInt A2, A3, A4, A5, A6, One;
			LCreate(out A2);
			LCreate(out A3);
			LCreate(out A4);
			LCreate(out A5);
			LCreate(out A6);
			LCreate(out One);

			try
			{
				// A5 serves as the modulus P - 1 for every exponent operation below.
				LSub(P, One, ref A5);

				// Selecting a random integer A such that GCD(A,P-1)=1 and 0 < A < P-1.

				// To save time, we'll always generate P-bit numbers and shift A
				// right until it is less than P.
				// Since GCD(x, p-1) = GCD(x, p - 1 - 2^k * (p-1)), the changes
				// will not affect the computation result.
				// After it, we'll prohibit operating with even numbers
				// and numbers with non-one GCD, which will guarantee that A is
				// acceptable.

				do
				{
					// A2 is the random value k; it is drawn with as many digits as P.
					LGenerate(ref A2, P.Length);

					while (LGreater(A2, P))
						LShr(ref A2);

					// Forcing the low bit makes k odd, because P-1 is even and an even k could
					// never have GCD 1 with it.
					A2.Digits[0] |= 1;
					// LGCD puts the GCD into A4 and the inverse of k modulo P-1 into A3; the loop
					// repeats until the GCD is exactly 1, so A3 is valid when it exits.
					LGCD(A2, A5, ref A4, ref A3);
				}
				while (!(A4.Length == 1 && (A4.Digits[0] == 1)));


				// A is an output parameter and must be a created TLInt.
				LMModPower(G, A2, P, ref A, null); // A = g ^ A2 mod P


				// Calculating B.
				LMult(A, X, ref A4); // A4 = A * X
				LModEx(A4, A5, ref A6); // A6 = (A * X) mod (P - 1)

				// The subtraction below works on unsigned magnitudes, so when Src is not greater
				// than A6 one P-1 is added first to keep the difference non-negative; in the
				// example Src = 3 and A6 = 10 become 25 - 10 = 15.
				if (!LGreater(Src, A6))
					LAdd(Src, A5, ref A4);
				else
					LCopy(ref A4, Src);

				LSub(A4, A6, ref B); // B = (Src - A * X) mod (P - 1)

				// Multiplying by k's inverse and reducing mod P-1 completes B.
				LMult(B, A3, ref A4); // A3 == !A2 on (P - 1)
				LModEx(A4, A5, ref B);
			
				return true;
			}
			finally
			{
				LDestroy(ref A2);
				LDestroy(ref A3);
				LDestroy(ref A4);
				LDestroy(ref A5);
				LDestroy(ref A6);
				LDestroy(ref One);
			}
		}

		/// <summary>
		/// Accepts the signature when G^Src equals Y^A * A^B mod P. With the Sign example (Y = 5^6
		/// mod 23 = 8, A = 20, B = 3), the left side is 8^20 * 20^3 mod 23 = 9 * 19 mod 23 = 10,
		/// and G^Src = 5^3 mod 23 = 10.
		/// </summary>
		public static bool Verify(TLInt Src, TLInt P, TLInt G, TLInt Y, TLInt A, TLInt B)
		{
			// Returns false without any arithmetic if any input is greater than P.
			if (LGreater(Src, P) || LGreater(G, P) || LGreater(Y, P) || LGreater(A, P) || LGreater(B, P))
				return false;

			TLInt L, R, A1;
			LCreate(out L);
			LCreate(out R);
			LCreate(out A1);

			try
			{
				LMModPower(Y, A, P, ref L, null); // L = Y ^ A mod P
				LMModPower(A, B, P, ref R, null); // R = A ^ B mod P

				LMult(L, R, ref A1);
				LModEx(A1, P, ref L); // L = Y ^ A * A ^ B mod P

				LMModPower(G, Src, P, ref R, null); // R = G ^ Src mod P

				return LEqual(R, L);
			}
			finally
			{
				LDestroy(ref L);
				LDestroy(ref R);
				LDestroy(ref A1);
			}
		}

		#endregion Encryption/decryption
	
		#region ASN.1 support
        
        /// <summary>
        /// DER-encodes the pair as SEQUENCE { INTEGER R, INTEGER S }. Both arrays are big-endian
        /// magnitudes and are read without a null check once the size test passes.
        /// </summary>
        public static bool EncodeResult(byte[] R, byte[] S, ref byte[] Blob, ref int BlobSize)
		{
			int TotalLen = 0;
			byte[] R2 = null, S2 = null;

			int SLen = (int)(S != null ? S.Length : 0);

			int RLen = (int)(R != null ? R.Length : 0);
			// RLen + SLen + 16 is a bound on the encoded length that leaves room for the tag and
			// length bytes and the possible zero prefixes; a smaller BlobSize is answered with
			// this bound.
			TotalLen = RLen + SLen + 16;

			if (BlobSize < TotalLen)
			{
				BlobSize = TotalLen;
				return false;
			}
			// An INTEGER whose first byte has the high bit set would read as negative, so a zero
			// byte is put in front. For R = {0x80, 0x01}, R2 becomes {0x00, 0x80, 0x01}.
			if (R[0] >= 128)
			{
				SetLength(ref R2, (int)(RLen + 1));
				SBMove(R, 0, R2, 1, RLen);
				R2[0] = 0;
			}
			else
			{
				SetLength(ref R2, RLen);
				SBMove(R, 0, R2, 0, RLen);
			}

			if (S[0] >= 128)
			{
				SetLength(ref S2, (int)(SLen + 1));
				SBMove(S, 0, S2, 1, SLen);
				S2[0] = 0;
			}
			else
			{
				SetLength(ref S2, SLen);
				SBMove(S, 0, S2, 0, SLen);
			}

			bool Result;
			TElASN1ConstrainedTag AsnR = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				AsnR.TagId = 0x30;
				TElASN1SimpleTag AsnT1 = (TElASN1SimpleTag)(AsnR.GetField(AsnR.AddField(false)));
				AsnT1.TagId = ((Byte)SB_ASN1_INTEGER);
				AsnT1.Content = R2;
                
				AsnT1 = (TElASN1SimpleTag)(AsnR.GetField(AsnR.AddField(false)));
				AsnT1.TagId = ((Byte)SB_ASN1_INTEGER);
				AsnT1.Content = S2;
                
				// SaveToBuffer decides the final result and the size written back.
				Result = AsnR.SaveToBuffer(ref Blob, ref BlobSize);
			}
			finally
			{
				// FreeAndNil works through an object reference, so the tag is boxed into TempObj
				// and the nulled value is copied back.
				object TempObj = AsnR;
				FreeAndNil(ref TempObj);
				AsnR = (TElASN1ConstrainedTag)(TempObj);
			}
			ReleaseArray(ref R2);
			ReleaseArray(ref S2);

			return Result;
		}
        
        /// <summary>
        /// Reverses EncodeResult. R and S receive the INTEGER contents exactly as stored, including
        /// any zero prefix. RSize and SSize give the capacities on input and the content lengths on
        /// output.
        /// </summary>
        public static bool DecodeResult(byte[] Blob, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			TElASN1ConstrainedTag Asn1Tree = TElASN1ConstrainedTag.CreateInstance();
			TElASN1ConstrainedTag AsnR;
			byte[] RBuf = null;
			byte[] SBuf = null;
                                    
			bool Result = false;
			try
			{        
				if (Asn1Tree.LoadFromBuffer(Blob))
				{
					// The loaded tree must hold exactly one top element, and that element must be
					// the SEQUENCE.
					if (!Asn1Tree.IsConstrained || Asn1Tree.Count != 1)
						return false;
					AsnR = (TElASN1ConstrainedTag)(Asn1Tree.GetField(0));
					if (AsnR.TagId != 0x30)
						return false;
					if (AsnR.Count != 2)
						return false;
					if (AsnR.GetField(0).IsConstrained || AsnR.GetField(1).IsConstrained
                      || (AsnR.GetField(0).TagId != ((Byte)SB_ASN1_INTEGER))
                      || (AsnR.GetField(1).TagId != ((Byte)SB_ASN1_INTEGER)))
						return false;

					RBuf = ((TElASN1SimpleTag)(AsnR.GetField(0))).Content;
					SBuf = ((TElASN1SimpleTag)(AsnR.GetField(1))).Content;

					// If either capacity is too small, both needed lengths are reported and
					// nothing is copied.
					if (RBuf.Length > RSize || SBuf.Length > SSize)
					{
						RSize = RBuf.Length;
						SSize = SBuf.Length;
						return false;
					}


					SBMove(((TElASN1SimpleTag)(AsnR.GetField(0))).Content, 0, R, 0, RBuf.Length);
					RSize = RBuf.Length;
					SBMove(((TElASN1SimpleTag)(AsnR.GetField(1))).Content, 0, S, 0, SBuf.Length);
					SSize = SBuf.Length;
					Result = true;
				}
			}
			finally
			{
				object TempObj = Asn1Tree;
				FreeAndNil(ref TempObj);
				Asn1Tree = (TElASN1ConstrainedTag)(TempObj);
				ReleaseArray(ref RBuf);
				ReleaseArray(ref SBuf);
			}
            
			return Result;
		}
        
		/// <summary>
		/// Returns a copy ready to use as DER INTEGER content. Empty or null input gives the
		/// one-byte array built from 0, and a first byte of 128 or more gets a zero byte in front
		/// so the value stays positive.
		/// </summary>
		internal static byte[] FormatIntegerValue(byte[] Buffer)
		{
			int Size = (int)(Buffer != null ? Buffer.Length : 0);
			byte[] Result = default(byte[]);
			if (Size == 0)
				Result = GetByteArrayFromByte(0);
			else if (Buffer[0] >= 128)
			{
				SetLength(ref Result, Size + 1);
				SBMove(Buffer, 0, Result, 1, Size);
				Result[0] = 0;
			}
			else
			{
				SetLength(ref Result, Size);
				SBMove(Buffer, 0, Result, 0, Size);
			}
			return Result;
		}

        
        /// <summary>
        /// Builds SEQUENCE { SEQUENCE { OID, SEQUENCE { INTEGER P, INTEGER G } }, BIT STRING },
        /// where the bit string wraps a complete DER INTEGER holding Y.
        /// </summary>
        public static bool EncodePublicKey(byte[] P, byte[] G, byte[] Y, ref byte[] OutBuffer, ref int OutSize)
		{
			TElASN1ConstrainedTag ASN = TElASN1ConstrainedTag.CreateInstance();
			TElASN1ConstrainedTag Tag2;
			TElASN1SimpleTag Tag3;
			byte[] Tmp2 = null;
			int TmpSize; 
            
			bool Result = false;
			try
			{
				ASN.TagId = SB_ASN1_SEQUENCE;
				Tag2 = (TElASN1ConstrainedTag)(ASN.GetField(ASN.AddField(true)));
				Tag2.TagId = SB_ASN1_SEQUENCE;
                
				Tag3 = (TElASN1SimpleTag)(Tag2.GetField(Tag2.AddField(false)));
				Tag3.TagId = ((Byte)SBASN1Tree.__Global.SB_ASN1_OBJECT);
				Tag3.Content = StrToOID(SB_ELGAMAL_OID);

				// Tag2 now points to the inner parameter SEQUENCE nested inside the algorithm
				// SEQUENCE.
				Tag2 = (TElASN1ConstrainedTag)(Tag2.GetField(Tag2.AddField(true)));
				Tag2.TagId = SB_ASN1_SEQUENCE;
                
				Tag3 = (TElASN1SimpleTag)(Tag2.GetField(Tag2.AddField(false)));
				Tag3.TagId = ((Byte)SB_ASN1_INTEGER);
				Tag3.Content = FormatIntegerValue(P);

				Tag3 = (TElASN1SimpleTag)(Tag2.GetField(Tag2.AddField(false)));
				Tag3.TagId = ((Byte)SB_ASN1_INTEGER);
				Tag3.Content = FormatIntegerValue(G);
                
				//Write the public key value
				Tag3 = TElASN1SimpleTag.CreateInstance();
				try
				{
					Tag3.TagId = ((Byte)SB_ASN1_INTEGER);
					Tag3.Content = FormatIntegerValue(Y);
					TmpSize = 0;
					// The first save with TmpSize 0 only reports the needed size; the array is
					// then sized and the second save fills it.
					Tag3.SaveToBuffer(ref Tmp2, ref TmpSize);
					SetLength(ref Tmp2, TmpSize);
					Tag3.SaveToBuffer(ref Tmp2, ref TmpSize);
					SetLength(ref Tmp2, TmpSize);
				}
				finally
				{
					object TempObj = Tag3;
					FreeAndNil(ref TempObj);
					Tag3 = (TElASN1SimpleTag)(TempObj);
				}
				Tag3 = (TElASN1SimpleTag)(ASN.GetField(ASN.AddField(false)));
				Tag3.TagId = ((Byte)SB_ASN1_BIT_STRING);
				// The leading zero byte is the BIT STRING's count of unused bits, followed by the
				// encoded INTEGER.
				Tag3.Content = SBConcatArrays((Byte)0, Tmp2);
				Result = ASN.SaveToBuffer(ref OutBuffer, ref OutSize);
			}
			finally
			{
				object TempObj = ASN;
				FreeAndNil(ref TempObj);
				ASN = (TElASN1ConstrainedTag)(TempObj);
                ReleaseArray(ref Tmp2);
			}
            
			return Result;
		}
        
		/// <summary>
		/// Reverses EncodePublicKey. P and G receive their INTEGER contents as stored. Y is
		/// unwrapped from the bit string, so it lacks the tag and length bytes.
		/// </summary>
		public static bool DecodePublicKey(byte[] Buffer, ref byte[] P, ref int PSize, ref byte[] G, ref int GSize,
			ref byte[] Y, ref int YSize)
		{
			TElASN1ConstrainedTag TempTag1, TempTag2;
			TElASN1SimpleTag SimpleTag;
			bool AreOidsEqual;
			bool SizesExceeded;
			byte[] Content;
			int Index = 0;
 
			bool Result = false;
			int SLen = (int)(Buffer != null ? Buffer.Length : 0);

			// Every capacity must be at least the whole input length; if one is smaller, all three
			// are set to that length and false is returned, so a retry with those sizes gets past
			// this check.
			if (PSize < SLen || GSize < SLen || YSize < SLen)
			{
				PSize = SLen;
				GSize = SLen;
				YSize = SLen;
				return Result;
			}
			TempTag1 = new TElASN1ConstrainedTag();
			try
			{
				if (!TempTag1.LoadFromBuffer(Buffer))
					return Result;
				// Requires one top SEQUENCE holding exactly an algorithm SEQUENCE and a primitive
				// BIT STRING, in that order.
				if (((TempTag1.Count == 1 && TempTag1.GetField(0).CheckType(SB_ASN1_SEQUENCE, isConstrained : true))
                  && (((TElASN1ConstrainedTag)(TempTag1.GetField(0))).Count == 2))
                  && (((TElASN1CustomTag)(((TElASN1ConstrainedTag)(TempTag1.GetField(0)))
						.GetField(0))).CheckType(SB_ASN1_SEQUENCE, isConstrained : true)
                  && ((TElASN1ConstrainedTag)(TempTag1.GetField(0))).GetField(1).CheckType(SB_ASN1_BIT_STRING, isConstrained : false)))
				{
					TempTag2 = (TElASN1ConstrainedTag)(((TElASN1CustomTag)(((TElASN1ConstrainedTag)(TempTag1.GetField(0))).GetField(0))));
                    
					if (TempTag2.Count == 2	&& (TempTag2.GetField(0).CheckType(SB_ASN1_OID, isConstrained : false))
                      && (TempTag2.GetField(1).CheckType(SB_ASN1_SEQUENCE, isConstrained : true)))
					{
						SimpleTag = (TElASN1SimpleTag)(TempTag2.GetField(0));
						AreOidsEqual = CompareContent(SimpleTag.Content, StrToOID(SB_ELGAMAL_OID));
						if (!AreOidsEqual)
							return Result;
						TempTag2 = (TElASN1ConstrainedTag)(TempTag2.GetField(1));

						if (TempTag2.Count != 2 || (!TempTag2.GetField(0).CheckType(SB_ASN1_INTEGER, isConstrained : false)
                                                    || !TempTag2.GetField(1).CheckType(SB_ASN1_INTEGER, isConstrained : false)))
							return Result;

						// The test runs before the sizes are overwritten, so the caller still
						// learns the real lengths when a buffer is short. The Y test uses the full
						// bit-string length, which is never less than the value finally copied.
						SizesExceeded = (((TElASN1SimpleTag)(TempTag2.GetField(0))).Content.Length > PSize)
							|| (((TElASN1SimpleTag)(TempTag2.GetField(1))).Content.Length > GSize)
							|| (((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(TempTag1.GetField(0)))
                            .GetField(1))).Content.Length > YSize);

						PSize = ((TElASN1SimpleTag)(TempTag2.GetField(0))).Content.Length;
						GSize = ((TElASN1SimpleTag)(TempTag2.GetField(1))).Content.Length;
						YSize = ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(TempTag1
							.GetField(0))).GetField(1))).Content.Length;

						if (SizesExceeded)
							return Result;

						SBMove(((TElASN1SimpleTag)(TempTag2.GetField(0))).Content, 0, P, 0, PSize);
						SBMove(((TElASN1SimpleTag)(TempTag2.GetField(1))).Content, 0, G, 0, GSize);
						Content = ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(TempTag1
							.GetField(0))).GetField(1))).Content;
						// Drops the unused-bits byte so that ASN1ReadSimpleValue reads the nested
						// INTEGER from offset 0.
						if (((Content != null ? Content.Length : 0)> 0) && Content[0] == 0)
							Content = CloneArray(Content, 1, (Content != null ? Content.Length : 0)- 1);
						Content = ASN1ReadSimpleValue(Content, ref Index);
						// YSize is reset to the unwrapped value's length, which is shorter than
						// the length reported above.
						YSize = (int)(Content != null ? Content.Length : 0);

						SBMove(Content, 0, Y, 0, YSize);

						Result = true;
					}
				}
			}
			finally
			{
				object TempObj = TempTag1;
				FreeAndNil(ref TempObj);
				TempTag1 = (TElASN1ConstrainedTag)(TempObj);
			}
            
			return Result;
		}

        
        /// <summary>
        /// Same layout as EncodePublicKey, with an INTEGER version 0 put before the algorithm
        /// SEQUENCE and X in the bit string in place of Y.
        /// </summary>
        public static bool EncodePrivateKey(byte[] P, byte[] G, byte[] X, ref byte[] OutBuffer, ref int OutSize)
		{
			TElASN1ConstrainedTag ASN = TElASN1ConstrainedTag.CreateInstance();
			TElASN1ConstrainedTag Tag2;
			TElASN1SimpleTag Tag3;
			byte[] Tmp2 = null;
			int TmpSize;
            
			bool Result = false;
			try
			{
				ASN.TagId = SB_ASN1_SEQUENCE;
				//Write version number
				Tag3 = (TElASN1SimpleTag)(ASN.GetField(ASN.AddField(false)));
				Tag3.TagId = ((Byte)SB_ASN1_INTEGER);
				ASN1WriteInteger(Tag3, 0);
                
				Tag2 = (TElASN1ConstrainedTag)(ASN.GetField(ASN.AddField(true)));
				Tag2.TagId = SB_ASN1_SEQUENCE;
                
				Tag3 = (TElASN1SimpleTag)(Tag2.GetField(Tag2.AddField(false)));
				Tag3.TagId = ((Byte)SBASN1Tree.__Global.SB_ASN1_OBJECT);
				Tag3.Content = StrToOID(SB_ELGAMAL_OID);

				Tag2 = (TElASN1ConstrainedTag)(Tag2.GetField(Tag2.AddField(true)));
				Tag2.TagId = SB_ASN1_SEQUENCE;
                
				Tag3 = (TElASN1SimpleTag)(Tag2.GetField(Tag2.AddField(false)));
				Tag3.TagId = ((Byte)SB_ASN1_INTEGER);
				Tag3.Content = FormatIntegerValue(P);

				Tag3 = (TElASN1SimpleTag)(Tag2.GetField(Tag2.AddField(false)));
				Tag3.TagId = ((Byte)SB_ASN1_INTEGER);
				Tag3.Content = FormatIntegerValue(G);
                
				//Write the private key value
				Tag3 = TElASN1SimpleTag.CreateInstance();
				try
				{
					Tag3.TagId = ((Byte)SB_ASN1_INTEGER);
					Tag3.Content = FormatIntegerValue(X);
					TmpSize = 0;
					Tag3.SaveToBuffer(ref Tmp2, ref TmpSize);
					SetLength(ref Tmp2, TmpSize);
					Tag3.SaveToBuffer(ref Tmp2, ref TmpSize);
					SetLength(ref Tmp2, TmpSize);
				}
				finally
				{
					object TempObj = Tag3;
					FreeAndNil(ref TempObj);
					Tag3 = (TElASN1SimpleTag)(TempObj);
				}
				Tag3 = (TElASN1SimpleTag)(ASN.GetField(ASN.AddField(false)));
				Tag3.TagId = ((Byte)SB_ASN1_BIT_STRING);
				Tag3.Content = SBConcatArrays((Byte)0, Tmp2);
				Result = ASN.SaveToBuffer(ref OutBuffer, ref OutSize);
			}
			finally
			{
				object TempObj = ASN;
				FreeAndNil(ref TempObj);
				ASN = (TElASN1ConstrainedTag)(TempObj);
                ReleaseArray(ref Tmp2);
			}
            
			return Result;
		}

		/// <summary>
		/// Reverses EncodePrivateKey, with the same capacity rules and unwrapping as
		/// DecodePublicKey.
		/// </summary>
		public static bool DecodePrivateKey(byte[] Buffer, ref byte[] P, ref int PSize, ref byte[] G, ref int GSize,
			ref byte[] X, ref int XSize)
		{
			TElASN1ConstrainedTag TempTag1, TempTag2;
			TElASN1SimpleTag SimpleTag;
			bool AreOidsEqual;
			bool SizesExceeded;
			byte[] Content;
			int Index = 0;
            
			bool Result = false;
			int SLen = (int)(Buffer != null ? Buffer.Length : 0);

			if (PSize < SLen || GSize < SLen || XSize < SLen)
			{
				PSize = SLen;
				GSize = SLen;
				XSize = SLen;
				return Result;
			}
			TempTag1 = new TElASN1ConstrainedTag();
			try
			{
				if (!TempTag1.LoadFromBuffer(Buffer))
					return Result;
                
				// Requires one top SEQUENCE of exactly three fields: a primitive INTEGER, a
				// SEQUENCE and a primitive BIT STRING.
				if ((((TempTag1.Count == 1) && (TempTag1.GetField(0).CheckType(SB_ASN1_SEQUENCE, isConstrained : true)) && (((TElASN1ConstrainedTag)(TempTag1
					.GetField(0))).Count == 3)) && (((TElASN1CustomTag)(((TElASN1ConstrainedTag)(TempTag1
					.GetField(0))).GetField(0))).CheckType(SB_ASN1_INTEGER, isConstrained : false) &&
                  ((TElASN1ConstrainedTag)(TempTag1.GetField(0))).GetField(1).CheckType(SB_ASN1_SEQUENCE, isConstrained : true))
                  && ((TElASN1ConstrainedTag)(TempTag1.GetField(0))).GetField(2).CheckType(SB_ASN1_BIT_STRING, isConstrained : false)))
				{
					// Only version 0 is accepted.
					if (0 != ASN1ReadInteger(((TElASN1CustomTag)(((TElASN1ConstrainedTag)(TempTag1.GetField(0)))
						.GetField(0)))))
						return Result;
                        
					if ((((TempTag2 = (TElASN1ConstrainedTag)(((TElASN1CustomTag)(((TElASN1ConstrainedTag)(TempTag1
						.GetField(0))).GetField(1))))).Count == 2) && (((TElASN1CustomTag)(TempTag2.GetField(0)))
						.CheckType(SB_ASN1_OID, isConstrained : false)) && ((TElASN1CustomTag)(TempTag2
						.GetField(1))).CheckType(SB_ASN1_SEQUENCE, isConstrained : true)))
					{
						SimpleTag = (TElASN1SimpleTag)(TempTag2.GetField(0));
						AreOidsEqual = CompareContent(SimpleTag.Content, StrToOID(SB_ELGAMAL_OID));
						if (!AreOidsEqual)
							return Result;

						TempTag2 = (TElASN1ConstrainedTag)(((TElASN1CustomTag)(TempTag2.GetField(1))));

						if (TempTag2.Count != 2 || (!TempTag2.GetField(0).CheckType(SB_ASN1_INTEGER, isConstrained : false)
							|| !TempTag2.GetField(1).CheckType(SB_ASN1_INTEGER, isConstrained : false)))
							return Result;

						// As in DecodePublicKey, the sizes are compared first and then updated, so
						// a short buffer still gets the needed lengths.
						SizesExceeded = (((TElASN1SimpleTag)(TempTag2.GetField(0))).Content.Length > PSize)
							|| (((TElASN1SimpleTag)(TempTag2.GetField(1))).Content.Length > GSize)
							|| (((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(TempTag1
							.GetField(0))).GetField(2))).Content.Length > XSize);

						PSize = ((TElASN1SimpleTag)(TempTag2.GetField(0))).Content.Length;
						GSize = ((TElASN1SimpleTag)(TempTag2.GetField(1))).Content.Length;
						XSize = ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(TempTag1
							.GetField(0))).GetField(2))).Content.Length;

						if (SizesExceeded)
							return Result;

						SBMove(((TElASN1SimpleTag)(TempTag2.GetField(0))).Content, 0, P, 0, PSize);
						SBMove(((TElASN1SimpleTag)(TempTag2.GetField(1))).Content, 0, G, 0, GSize);

						Content = ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(TempTag1
							.GetField(0))).GetField(2))).Content;
						// Drops the unused-bits byte before the nested INTEGER holding X is read.
						if (((Content != null ? Content.Length : 0)> 0) && Content[0] == 0)
							Content = CloneArray(Content, 1, (Content != null ? Content.Length : 0)- 1);
						Content = ASN1ReadSimpleValue(Content, ref Index);
						XSize = (int)(Content != null ? Content.Length : 0);

						SBMove(Content, 0, X, 0, XSize);

						Result = true;
					}
				}
			}
			finally
			{
				object TempObj = TempTag1;
				FreeAndNil(ref TempObj);
				TempTag1 = (TElASN1ConstrainedTag)(TempObj);
			}
            
			return Result;
        }
        
		#endregion ASN.1 support

		/// <summary>
		/// Skips leading zero bytes, then measures the following run of nonzero bytes; EndingZeroes
		/// ends up as that run's length. It returns false when the data is empty, all zero, or when
		/// the run reaches the last byte. Otherwise, for {0,0,5,6,7,0}: byte 5 becomes 7, then 5
		/// and 6 move to the front, then indexes 2 to 4 are zeroed, giving {5,6,0,0,0,7}.
		/// </summary>
		private static bool ShiftNonZeroRun(ref byte[] Data)
		{
			int LastByte = (Data != null ? Data.Length : 0), BeginningZeroes = 0, EndingZeroes = 0, J2;

			while (BeginningZeroes < LastByte && Data[BeginningZeroes] == 0)
				BeginningZeroes++;

			int I1 = BeginningZeroes;

			while (I1 < LastByte && Data[I1] != 0)
			{
				EndingZeroes++;
				I1++;	
			}

			// With no zero after the run there is no slot for its last byte, so the array is left
			// as it is.
			if (I1 >= LastByte)
				return false;

			// Copies the run's last byte into the first zero after the run before the moves below
			// overwrite the run.
			Data[I1] = Data[I1 - 1];

			for (J2 = 0; J2 <= (EndingZeroes - 2); J2++)
				Data[J2] = Data[J2 + BeginningZeroes];	

			// Clears everything from the end of the moved prefix up to the slot filled above.
			for (J2 = EndingZeroes - 1; J2 <= (I1 - 1); J2++)
				Data[J2] = 0;

			return true;			
		}

	}
}
