/*
 * Static helpers for byte arrays, strings and digests: ordering and equality tests for byte arrays
 * and fixed-size digest structures, a lookup from numeric algorithm identifiers to digest sizes,
 * and packing and unpacking of DSA R and S values in an ASN.1 structure built with the SBASN1Tree
 * tag classes. They also convert between bytes, chars, strings and marshaled structures. No method
 * keeps state between calls, and most treat a null array as having length zero. GetDigestSizeBytes
 * builds on GetDigestSizeBits, and StringOfBytes builds on ByteArrayToCharArray.
 * DecodeDSASignature and EncodeDSASignature use a size-query protocol: when the caller's buffer is
 * too small, they report the size they need and return false.
 */
using System;
using System.Linq;

namespace SBUtils {
	public partial class __Global
	{
		/// <summary>
		/// Compares Size bytes of Mem1 starting at Offset1 with the same number of bytes of Mem2
		/// starting at Offset2. A null array counts as length zero, so any null input with Size
		/// above zero gives false.
		/// </summary>
		public static bool CompareMem(byte[] Mem1, int Offset1, byte[] Mem2, int Offset2, int Size)
		{
			int I;
			bool Result;


			// A zero Size matches before any checks run, so nulls or out-of-range offsets still
			// give true here.
			if (Size == 0)
			{
				Result = true;
				return Result;
			}
			Result = false;
			// Rejects negative offsets or Size, and any range that would run past either array.
			// Example: Mem1 has length 8, Offset1 is 5 and Size is 4; 8 - 5 = 3 is less than 4, so
			// the result is false.
			if (((((Mem1 != null) ? Mem1.Length : 0) - Offset1 < Size) || (((Mem2 != null) ? Mem2.Length : 0) - Offset2 < Size)) || (((Offset1 < 0) || (Offset2 < 0)) || (Size < 0)))
			{
				return Result;
			}
			if ((((((Mem1 != null) ? Mem1.Length : 0) > 0) && (Offset1 > (((Mem1 != null) ? Mem1.Length : 0) - 1))) ? -1 : 0) != 0)
			{
				Offset1 = ((Mem1 != null) ? Mem1.Length : 0) - 1;
			}
			if ((((((Mem2 != null) ? Mem2.Length : 0) > 0) && (Offset2 > (((Mem2 != null) ? Mem2.Length : 0) - 1))) ? -1 : 0) != 0)
			{
				Offset2 = ((Mem2 != null) ? Mem2.Length : 0) - 1;
			}
			// Walks Mem1 from Offset1 and reads Mem2 at the same relative position, returning
			// false at the first differing byte.
			for (I = Offset1; (I <= (Offset1 + Size - 1)); I++)
			{
				if (Mem1[I] != Mem2[I - Offset1 + Offset2])
				{
					return Result;
				}
			}
			Result = true;
			return Result;
		}

		/// <summary>
		/// Orders two buffers lexicographically by unsigned byte value and returns exactly -1, 0 or
		/// 1. A null buffer counts as empty.
		/// </summary>
		public static int CompareBuffers(byte[] Buf1, byte[] Buf2)
		{
			int I;
			int MinSize;
			int Result;


			MinSize = Math.Min((Buf1 != null) ? Buf1.Length : 0, (Buf2 != null) ? Buf2.Length : 0);
			Result = 0;
			// Only the common prefix is scanned, so a null buffer never gets dereferenced: MinSize
			// is 0 and the loop does not run.
			for (I = 0; I <= (MinSize - 1); I++)
			{
				if (Buf1[I] < Buf2[I])
				{
					Result = -1;
					return Result;
				}
				if (Buf2[I] < Buf1[I])
				{
					Result = 1;
					return Result;
				}
			}
			// With equal prefixes the shorter buffer sorts first. Example: {1,2} against {1,2,0}
			// gives -1.
			if (((Buf2 != null) ? Buf2.Length : 0) > ((Buf1 != null) ? Buf1.Length : 0))
			{
				Result = -1;
			} else if (((Buf1 != null) ? Buf1.Length : 0) > ((Buf2 != null) ? Buf2.Length : 0))
			{
				Result = 1;
			}
			return Result;
		}

		/// <summary>
		/// Equal only when all four words A to D match. Later fields are not read once one differs.
		/// </summary>
		public static bool CompareMD128(SBTypes.TMessageDigest128 M1, SBTypes.TMessageDigest128 M2)
		{
			bool Result;


			Result = (M1.A == M2.A) && ((M1.B == M2.B) && ((M1.C == M2.C) && (M1.D == M2.D)));
			return Result;
		}

		public static bool CompareMD160(SBTypes.TMessageDigest160 M1, SBTypes.TMessageDigest160 M2)
		{
			bool Result;


			Result = (M1.A == M2.A) && ((M1.B == M2.B) && ((M1.C == M2.C) && ((M1.D == M2.D) && (M1.E == M2.E))));
			return Result;
		}

		/// <summary>
		/// Checks the seven fields A1, B1, C1, D1, A2, B2 and C2.
		/// </summary>
		public static bool CompareMD224(SBTypes.TMessageDigest224 M1, SBTypes.TMessageDigest224 M2)
		{
			bool Result;


			Result = (((M1.A1 == M2.A1) && ((M1.B1 == M2.B1) && ((M1.C1 == M2.C1) && (M1.D1 == M2.D1)))) && (M1.A2 == M2.A2)) && (M1.B2 == M2.B2) && (M1.C2 == M2.C2);
			return Result;
		}

		public static bool CompareMD256(SBTypes.TMessageDigest256 M1, SBTypes.TMessageDigest256 M2)
		{
			bool Result;


			Result = (((M1.A1 == M2.A1) && ((M1.B1 == M2.B1) && ((M1.C1 == M2.C1) && (M1.D1 == M2.D1)))) && ((M1.A2 == M2.A2) && ((M1.B2 == M2.B2) && ((M1.C2 == M2.C2) && (M1.D2 == M2.D2)))));
			return Result;
		}

		public static bool CompareMD320(SBTypes.TMessageDigest320 M1, SBTypes.TMessageDigest320 M2)
		{
			bool Result;


			Result = (((M1.A1 == M2.A1) && ((M1.B1 == M2.B1) && ((M1.C1 == M2.C1) && ((M1.D1 == M2.D1) && (M1.E1 == M2.E1))))) && (M1.A2 == M2.A2)) && ((M1.B2 == M2.B2) && ((M1.C2 == M2.C2) && ((M1.D2 == M2.D2) && (M1.E2 == M2.E2))));
			return Result;
		}

		/// <summary>
		/// Equal only when all six fields A to F match.
		/// </summary>
		public static bool CompareMD384(SBTypes.TMessageDigest384 M1, SBTypes.TMessageDigest384 M2)
		{
			bool Result;


			Result = (((M1.A == M2.A) && (M1.B == M2.B)) && (((M1.C == M2.C) && (M1.D == M2.D)) && ((M1.E == M2.E) && (M1.F == M2.F))));
			return Result;
		}

		public static bool CompareMD512(SBTypes.TMessageDigest512 M1, SBTypes.TMessageDigest512 M2)
		{
			bool Result;


			Result = (((M1.A1 == M2.A1) && ((M1.B1 == M2.B1) && ((M1.C1 == M2.C1) && (M1.D1 == M2.D1)))) && ((M1.A2 == M2.A2) && ((M1.B2 == M2.B2) && ((M1.C2 == M2.C2) && (M1.D2 == M2.D2)))));
			return Result;
		}

		/// <summary>
		/// Passes each whole array to IntCompareHashes, with a null array given a count of zero.
		/// </summary>
		public static bool CompareHashes(byte[] Hash1, byte[] Hash2)
		{
			bool Result;


			Result = IntCompareHashes(Hash1, 0, ((Hash1 != null) ? Hash1.Length : 0), Hash2, 0, ((Hash2 != null) ? Hash2.Length : 0));
			return Result;
		}

		public static bool CompareHashes(byte[] Hash1, int StartIndex1, int Count1, byte[] Hash2, int StartIndex2, int Count2)
		{
			bool Result;


			Result = IntCompareHashes(Hash1, StartIndex1, Count1, Hash2, StartIndex2, Count2);
			return Result;
		}

		/// <summary>
		/// Clears the caller's reference before calling Dispose. That way the variable is already
		/// null even if Dispose throws, and objects that are not IDisposable are simply dropped.
		/// </summary>
		public static void FreeAndNil(ref object Obj)
		{
			object TObj = Obj;
			if (TObj == null)
			{
				return;
			}
			Obj = null;
			if (TObj is IDisposable)
			{
				((IDisposable)TObj).Dispose();
			}
			TObj = null;
		}

		/// <summary>
		/// Maps a numeric algorithm identifier to its digest length in bits. Several identifiers
		/// share a size, and some entries use the named constants instead of literals. Unknown
		/// identifiers give -1, which callers must check for.
		/// </summary>
		public static int GetDigestSizeBits(int Algorithm)
		{
			int Result;


			switch (Algorithm)
			{
				case 28929:
					Result = 160;
					break;
				case 28930:
					Result = SB_SWS_VF_BAD_EXECUTABLES;
					break;
				case 28931:
					Result = SB_SWS_VF_BAD_EXECUTABLES;
					break;
				case 28935:
					Result = 224;
					break;
				case 28932:
					Result = 256;
					break;
				case 28933:
					Result = 384;
					break;
				case 28934:
					Result = ERROR_FACILITY_CRYPTO_BASE;
					break;
				case 28937:
					Result = 160;
					break;
				case 28938:
					Result = 32;
					break;
				case 28959:
					Result = 32;
					break;
				case 28943:
					Result = 224;
					break;
				case 28946:
					Result = 256;
					break;
				case 28944:
					Result = 384;
					break;
				case 28945:
					Result = ERROR_FACILITY_CRYPTO_BASE;
					break;
				case 28947:
					Result = SB_SWS_VF_BAD_EXECUTABLES;
					break;
				case 28948:
					Result = 160;
					break;
				case 28949:
					Result = 224;
					break;
				case 28950:
					Result = 256;
					break;
				case 28951:
					Result = 160;
					break;
				case 28952:
					Result = 256;
					break;
				case 28953:
					Result = 384;
					break;
				case 28954:
					Result = ERROR_FACILITY_CRYPTO_BASE;
					break;
				case 28955:
					Result = 256;
					break;
				case 28956:
					Result = ERROR_FACILITY_CRYPTO_BASE;
					break;
				case 28957:
					Result = 256;
					break;
				case 28958:
					Result = ERROR_FACILITY_CRYPTO_BASE;
					break;
				case 29446:
					Result = SB_SWS_VF_BAD_EXECUTABLES;
					break;
				case 29441:
					Result = 160;
					break;
				case 29442:
					Result = 224;
					break;
				case 29443:
					Result = 256;
					break;
				case 29444:
					Result = 384;
					break;
				case 29445:
					Result = ERROR_FACILITY_CRYPTO_BASE;
					break;
				case 29463:
					Result = 224;
					break;
				case 29464:
					Result = 256;
					break;
				case 29465:
					Result = 384;
					break;
				case 29466:
					Result = ERROR_FACILITY_CRYPTO_BASE;
					break;
				case 29467:
					Result = SB_SWS_VF_BAD_EXECUTABLES;
					break;
				case 29468:
					Result = 160;
					break;
				case 29469:
					Result = 224;
					break;
				case 29470:
					Result = 256;
					break;
				case 29471:
					Result = 160;
					break;
				case 29472:
					Result = 256;
					break;
				case 29473:
					Result = 384;
					break;
				case 29474:
					Result = ERROR_FACILITY_CRYPTO_BASE;
					break;
				case 29447:
					Result = 160;
					break;
				case 29456:
					Result = 32;
					break;
				case 29457:
					Result = 64;
					break;
				case 29458:
					Result = 96;
					break;
				case 29459:
					Result = SB_SWS_VF_BAD_EXECUTABLES;
					break;
				case 28939:
					Result = 288;
					break;
				case 29460:
					Result = 64;
					break;
				case 28940:
					Result = 256;
					break;
				case 28941:
					Result = ERROR_FACILITY_CRYPTO_BASE;
					break;
				case 29462:
					Result = SB_SWS_VF_BAD_EXECUTABLES;
					break;
				case 29182:
					Result = 81920;
					break;
				default:
					Result = -1;
					break;
			}
			return Result;
		}

		/// <summary>
		/// Converts the bit size to bytes with a right shift by 3. Example: 160 becomes 20, and 288
		/// becomes 36. The -1 for an unknown identifier is passed through unchanged instead of
		/// being shifted.
		/// </summary>
		public static int GetDigestSizeBytes(int Algorithm)
		{
			int Result;


			Result = GetDigestSizeBits(Algorithm);
			if (Result != -1)
			{
				Result >>= 3;
			}
			return Result;
		}

		/// <summary>
		/// Parses Blob as one ASN.1 element and copies its two integer contents into R and S. RSize
		/// and SSize are in/out: on entry they give the room available, and on exit they give the
		/// actual or required lengths.
		/// </summary>
		public static bool DecodeDSASignature(byte[] Blob, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			SBASN1Tree.TElASN1ConstrainedTag T;
			SBASN1Tree.TElASN1ConstrainedTag SignValue;
			byte[] Rv;
			byte[] Sv;
			int PrefixLen;
			int Len;
			bool Result;


			Result = false;
			Rv = EmptyArray();
			Sv = EmptyArray();
			// A single leading zero byte is skipped before parsing, so blobs with that extra
			// prefix are accepted.
			if ((((Blob != null) ? Blob.Length : 0) > 0) && (Blob[0] == 0))
			{
				PrefixLen = 1;
				Len = ((Blob != null) ? Blob.Length : 0) - 1;
			} else
			{
				PrefixLen = 0;
				Len = (Blob != null) ? Blob.Length : 0;
			}
			T = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// If parsing fails, the method returns false and leaves RSize and SSize as they
				// were.
				if (T.LoadFromBufferSingle(Blob, PrefixLen, Len, true) > 0)
				{
					// The parsed tree must be constrained and hold exactly one child. That child
					// must have TagId 48 and hold exactly two primitive children with TagId 2.
					if ((!T.IsConstrained) || (T.Count != 1))
					{
						return Result;
					}
					SignValue = (SBASN1Tree.TElASN1ConstrainedTag)T.GetField(0);
					if (SignValue.TagId != 48)
					{
						return Result;
					}
					if ((SignValue.Count != 2) || (SignValue.GetField(0).IsConstrained || SignValue.GetField(1).IsConstrained) || (SignValue.GetField(0).TagId != 2) || (SignValue.GetField(1).TagId != 2))
					{
						return Result;
					}
					Rv = ((SBASN1Tree.TElASN1SimpleTag)SignValue.GetField(0)).Content;
					Sv = ((SBASN1Tree.TElASN1SimpleTag)SignValue.GetField(1)).Content;
					// If either value is too large for the caller's buffer, the needed lengths are
					// reported and false is returned without copying anything, so the caller can
					// enlarge R and S and call again.
					if ((((Rv != null) ? Rv.Length : 0) > RSize) || (((Sv != null) ? Sv.Length : 0) > SSize))
					{
						RSize = ((Rv != null) ? Rv.Length : 0);
						SSize = ((Sv != null) ? Sv.Length : 0);
						return Result;
					}
					SBMove(Rv, 0, R, 0, (Rv != null) ? Rv.Length : 0);
					RSize = (Rv != null) ? Rv.Length : 0;
					SBMove(Sv, 0, S, 0, (Sv != null) ? Sv.Length : 0);
					SSize = (Sv != null) ? Sv.Length : 0;
					Result = true;
				}
			} finally
			{
				// The tag tree is released through FreeAndNil on every path, including the early
				// returns inside the try block.
				object o = T;
				FreeAndNil(ref o);
				T = (SBASN1Tree.TElASN1ConstrainedTag)o;
			}
			return Result;
		}

		/// <summary>
		/// Builds an ASN.1 element with TagId 48 that holds R and S as two children with TagId 2,
		/// and saves it into Blob. BlobSize is the room available on entry and is updated by
		/// SaveToBuffer.
		/// </summary>
		public static bool EncodeDSASignature(byte[] R, byte[] S, ref byte[] Blob, ref int BlobSize)
		{
			int MaxSize;
			byte[] Rv;
			byte[] Sv;
			SBASN1Tree.TElASN1ConstrainedTag SignValue;
			SBASN1Tree.TElASN1SimpleTag IntTag;
			bool Result;


			// An empty R or S cannot be encoded, so BlobSize is zeroed and false is returned.
			if (((((S != null) ? S.Length : 0) < 1) || (((R != null) ? R.Length : 0) < 1)))
			{
				BlobSize = 0;
				Result = false;
				return Result;
			}
			// Uses the combined length plus 16 bytes of headroom as the upper bound for the
			// output. Example: with 20-byte R and S the caller must offer at least 56 bytes;
			// otherwise BlobSize is set to 56 and false is returned.
			MaxSize = (((R != null) ? R.Length : 0) + ((S != null) ? S.Length : 0) + 16);
			if (BlobSize < MaxSize)
			{
				BlobSize = MaxSize;
				Result = false;
				return Result;
			}
			// A first byte of 128 or more would make the integer read as negative in two's
			// complement. A zero byte is therefore prepended: a 20-byte R starting with 0x9A
			// becomes 21 bytes starting with 0x00.
			if (R[0] >= 128)
			{
				Rv = new byte[(((R != null) ? R.Length : 0) + 1)];
				SBMove(R, 0, Rv, 1, (R != null) ? R.Length : 0);
				Rv[0] = 0;
			} else
			{
				Rv = new byte[((R != null) ? R.Length : 0)];
				SBMove(R, 0, Rv, 0, (R != null) ? R.Length : 0);
			}
			if (S[0] >= 128)
			{
				Sv = new byte[(((S != null) ? S.Length : 0) + 1)];
				SBMove(S, 0, Sv, 1, (S != null) ? S.Length : 0);
				Sv[0] = 0;
			} else
			{
				Sv = new byte[((S != null) ? S.Length : 0)];
				SBMove(S, 0, Sv, 0, (S != null) ? S.Length : 0);
			}
			SignValue = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			SignValue.TagId = 48;
			// AddField(false) adds a primitive child, and its returned index is used to fetch that
			// child. This is why the cast to TElASN1SimpleTag holds.
			IntTag = (SBASN1Tree.TElASN1SimpleTag)SignValue.GetField(SignValue.AddField(false));
			IntTag.TagId = 2;
			IntTag.Content = Rv;
			IntTag = (SBASN1Tree.TElASN1SimpleTag)SignValue.GetField(SignValue.AddField(false));
			IntTag.TagId = 2;
			IntTag.Content = Sv;
			try
			{
				Result = SignValue.SaveToBuffer(ref Blob, ref BlobSize);
			} finally
			{
				// The constructed element is released whatever SaveToBuffer does.
				object o = SignValue;
				FreeAndNil(ref o);
				SignValue = (SBASN1Tree.TElASN1ConstrainedTag)o;
			}
			return Result;
		}

		/// <summary>
		/// Delegates to the two-argument CompareMem overload.
		/// </summary>
		public static bool CompareAnsiStr(byte[] Content, byte[] OID)
		{
			bool Result;


			Result = CompareMem(Content, OID);
			return Result;
		}

		/// <summary>
		/// Parses a decimal integer into V and reports failure through Code. Code stays 0 on
		/// success; otherwise V is 0 and Code is the 1-based position of the bad character,
		/// counting a sign. Example: "12a" gives Code 3.
		/// </summary>
		public static void Val(string S, ref int V, ref int Code)
		{
			int I;
			int Digit;
			int Sign;
			int Limit;
			int LimitLastDigit;
			int StrPtr = 0;
			int StrStart = 0;


			V = 0;
			Code = 0;
			// An empty string, or a string with only a sign, fails with Code 1.
			if (S.Length == 0)
			{
				Code = 1;
				return;
			}
			Sign = 1;
			// Before each multiply-and-add, V is compared with Limit and LimitLastDigit, so the
			// next step cannot exceed the int range. Example: V at 214748364 accepts only a final
			// digit up to 7 for positive input.
			Limit = int.MaxValue/10;
			LimitLastDigit = int.MaxValue%10;
			if ((S[StrPtr] == '+') || (S[StrPtr] == '-'))
			{
				if (S.Length == 1)
				{
					Code = 1;
					return;
				}
				if (S[StrPtr] == '-')
				{
					Sign = -(Sign);
					Limit = int.MaxValue/10;
					// A negative result may reach one further in magnitude than a positive one, so
					// the allowed last digit rises by one.
					LimitLastDigit = int.MaxValue%10 + 1;
				}
				StrPtr++;
			}
			for (I = StrPtr; I <= (S.Length - 1); I++)
			{
				// Subtracting 48 turns '0' to '9' into 0 to 9. Any other character falls outside
				// that range and stops the parse.
				Digit = S[I] - 48;
				if (((Digit < 0) || (Digit > 9)) || ((V > Limit) || ((V == Limit) && (Digit > LimitLastDigit))))
				{
					V = 0;
					Code = I - StrStart + 1;
					return;
				}
				V = V*10 + Digit;
			}
			V = Sign*V;
		}

		/// <summary>
		/// Returns a new array with the bytes in reverse order, for example {1,2,3} becomes
		/// {3,2,1}. For a null input BufLen is 0, so the loop never touches it.
		/// </summary>
		public static byte[] ChangeByteOrder(byte[] Buffer)
		{
			int BufLen;
			int I;
			int MaxIdx;
			byte[] Result = new byte[0];



			BufLen = (Buffer != null) ? Buffer.Length : 0;
			SetLength(ref Result, BufLen);
			MaxIdx = BufLen - 1;
			for (I = 0; I <= MaxIdx; I++)
			{
				Result[BufLen - I - 1] = Buffer[I];
			}
			return Result;
		}

		/// <summary>
		/// Copies Src byte by byte into a fresh array of the same length. A null Src yields the
		/// length-zero result of SetLength.
		/// </summary>
		public static byte[] AnsiStringOfBytes(byte[] Src)
		{
			int I;
			byte[] Result = new byte[0];



			SetLength(ref Result, (Src != null) ? Src.Length : 0);
			if (Src != null)
			{
				for (I = 0; I < Src.Length; I++)
				{
					Result[I + 0] = Src[I];
				}
			}
			return Result;
		}

		/// <summary>
		/// True when P begins with all of SubP. It is false if either array is null or SubP is
		/// longer than P, and an empty SubP matches any non-null P.
		/// </summary>
		public static bool ArrayStartsWith(byte[] SubP, byte[] P)
		{
			int I;
			bool Result;


			if ((((SubP != null) ? SubP.Length : 0) > ((P != null) ? P.Length : 0)) || (SubP == null) || (P == null))
			{
				Result = false;
			} else
			{
				Result = true;
				if (SubP != null)
				{
					for (I = 0; I < SubP.Length; I++)
					{
						if (P[I] != SubP[I])
						{
							Result = false;
							return Result;
						}
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Same ordering as CompareBuffers: unsigned bytes, shorter-prefix first, null counted as
		/// empty, and results of exactly -1, 0 or 1.
		/// </summary>
		public static int CompareArrays(byte[] Buf1, byte[] Buf2)
		{
			int I;
			int MinRelPos;
			int Result;


			MinRelPos = Math.Min((Buf1 != null) ? Buf1.Length : 0, (Buf2 != null) ? Buf2.Length : 0);
			Result = 0;
			for (I = 0; I < MinRelPos; I++)
			{
				if (Buf1[I] < Buf2[I])
				{
					Result = -1;
					return Result;
				}
				if (Buf2[I] < Buf1[I])
				{
					Result = 1;
					return Result;
				}
			}
			if (((Buf2 != null) ? Buf2.Length : 0) > ((Buf1 != null) ? Buf1.Length : 0))
			{
				Result = -1;
			} else if (((Buf1 != null) ? Buf1.Length : 0) > ((Buf2 != null) ? Buf2.Length : 0))
			{
				Result = 1;
			}
			return Result;
		}

		/// <summary>
		/// Widens each byte to the char with the same code, 0 to 255. The temporary char array is
		/// then handed to ReleaseArray once the string has been built.
		/// </summary>
		public static string StringOfBytes(byte[] ASrc)
		{
			char[] Str = null;
			string Result;


			Str = ByteArrayToCharArray(ASrc);
			Result = new string(Str);
			ReleaseArray(ref Str);
			return Result;
		}

		public static string StringOfBytes(byte[] ASrc, int ALow, int ALen)
		{
			char[] Str = null;
			string Result;


			Str = ByteArrayToCharArray(ASrc, ALow, ALen);
			Result = new string(Str);
			ReleaseArray(ref Str);
			return Result;
		}

		/// <summary>
		/// The byte cast keeps no more than the low eight bits of each char, so only characters up
		/// to 255 survive a round trip through StringOfBytes.
		/// </summary>
		public static byte[] BytesOfString(string AStr)
		{
			int I;
			byte[] Result = new byte[0];



			SetLength(ref Result, (AStr != null) ? AStr.Length : 0);
			for (I = 0; I <= (((Result != null) ? Result.Length : 0) - 1); I++)
			{
				Result[I] = (byte)AStr[I];
			}
			return Result;
		}

		/// <summary>
		/// Marshals the object into a fresh unmanaged buffer of its marshaled size and copies that
		/// buffer out as bytes. The buffer is freed in the finally block even if marshaling throws.
		/// </summary>
		public static byte[] StructureToByteArray(object Struct)
		{
			IntPtr PtrStruct;
			byte[] Result = new byte[0];



			PtrStruct = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(Struct.GetType()));
			try
			{
				// Passing false for fDeleteOld fits here because the buffer was just allocated and
				// holds no earlier structure to clean up.
				System.Runtime.InteropServices.Marshal.StructureToPtr(Struct, PtrStruct, false);
				SetLength(ref Result, System.Runtime.InteropServices.Marshal.SizeOf(Struct.GetType()));
				System.Runtime.InteropServices.Marshal.Copy(PtrStruct, Result, 0, (Result != null) ? Result.Length : 0);
			} finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(PtrStruct);
			}
			return Result;
		}

		public static object ByteArrayToStructure(byte[] Bytes, Type AType)
		{
			int Size;
			object Result;
			IntPtr PtrStructure;


			// Bytes must hold at least the marshaled size of AType, because Marshal.Copy reads
			// exactly Size bytes from offset 0.
			Size = System.Runtime.InteropServices.Marshal.SizeOf(AType);
			PtrStructure = System.Runtime.InteropServices.Marshal.AllocHGlobal(Size);
			try
			{
				System.Runtime.InteropServices.Marshal.Copy(Bytes, 0, PtrStructure, Size);
				Result = System.Runtime.InteropServices.Marshal.PtrToStructure(PtrStructure, AType);
			} finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(PtrStructure);
			}
			return Result;
		}

		public static char[] ByteArrayToCharArray(byte[] B)
		{
			int I;
			int MaxIdx;
			char[] Result = new char[0];



			SetLength(ref Result, (B != null) ? B.Length : 0);
			MaxIdx = ((Result != null) ? Result.Length : 0) - 1;
			for (I = 0; I <= MaxIdx; I++)
			{
				Result[I] = (char)B[I];
			}
			return Result;
		}

		/// <summary>
		/// Widens Count bytes of B, starting at StartIndex, to chars. The range is checked first.
		/// Example: with a 10-byte B, StartIndex 8 and Count 3 give 11, which exceeds 10 and throws
		/// EElOutOfBoundsError.
		/// </summary>
		public static char[] ByteArrayToCharArray(byte[] B, int StartIndex, int Count)
		{
			int I;
			int MaxIdx;
			char[] Result = new char[0];



			if (StartIndex < 0)
			{
				throw new SBBaseClasses.EElOutOfBoundsError(0, SArrayStartOutOfBounds, StartIndex, ((B != null) ? B.Length : 0) - 1);
			}
			if ((StartIndex + Count) > ((B != null) ? B.Length : 0))
			{
				throw new SBBaseClasses.EElOutOfBoundsError(0, SArrayRangeOutOfBounds, StartIndex, StartIndex + Count - 1, ((B != null) ? B.Length : 0) - 1);
			}
			SetLength(ref Result, Count);
			MaxIdx = ((Result != null) ? Result.Length : 0) - 1;
			for (I = 0; I <= MaxIdx; I++)
			{
				Result[I] = (char)B[StartIndex + I];
			}
			return Result;
		}

		/// <summary>
		/// Ordinal comparison by UTF-16 code unit. Only the sign of the result is meaningful,
		/// unlike the byte comparers here, which return exactly -1, 0 or 1.
		/// </summary>
		public static int CompareStr(string S1, string S2)
		{
			int Result;


			Result = string.Compare(S1, S2, StringComparison.Ordinal);
			return Result;
		}

		/// <summary>
		/// Byte-array ordering identical to CompareBuffers and CompareArrays, with null counted as
		/// empty.
		/// </summary>
		public static int CompareArr(byte[] S1, byte[] S2)
		{
			int I;
			int MinRelPos;
			int Result;


			MinRelPos = Math.Min((S1 != null) ? S1.Length : 0, (S2 != null) ? S2.Length : 0);
			Result = 0;
			for (I = 0; I < MinRelPos; I++)
			{
				if (S1[I] < S2[I])
				{
					Result = -1;
					return Result;
				}
				if (S2[I] < S1[I])
				{
					Result = 1;
					return Result;
				}
			}
			if (((S2 != null) ? S2.Length : 0) > ((S1 != null) ? S1.Length : 0))
			{
				Result = -1;
			} else if (((S1 != null) ? S1.Length : 0) > ((S2 != null) ? S2.Length : 0))
			{
				Result = 1;
			}
			return Result;
		}
	}
}
