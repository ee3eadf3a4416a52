/*
 * Holds one Diffie-Hellman key for the built-in provider: group prime P, generator G, private
 * exponent X, public value Y and a peer value, which Generate reads and writes as unsigned
 * big-endian byte arrays. Generate picks or keeps a group, draws X and computes Y = G^X mod P. The
 * import and export methods move the same fields as an ASN.1 SEQUENCE of version 0, a nested
 * SEQUENCE of P and G, and then Y or X; secrets also have a raw X form. SetKeyProp recomputes the
 * public and secret flags after every write. Reset clears everything, while ResetPartial keeps the
 * group for the next Generate.
 */
using System;

using SBCryptoProv;
using SBConstants;
using SBCryptoProvBuiltIn;
using SBRDN;
using SBX509;
using SBSharedResource;
using SBASN1Tree;
using SBCryptoProvUtils;
using SBTypes;
using SBUtils;
using SBBaseClasses;

namespace SBCryptoProvBuiltInPKI
{
	public class TElBuiltInDHCryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
	{
		protected internal override int GetBits()
		{
			// Size comes from the bytes of P only; with no group set, the length passed is zero.
			return SBUtils.__Global.BufferBitCount(FP, 0, (FP == null) ? 0 : FP.Length);
		}

		protected internal override bool GetIsPublic()
		{
			bool Result;
			// Mirrors FPublicKey, which Generate, ImportPublic and SetKeyProp set.
			Result = FPublicKey;
            return Result;
		}
		
		protected internal override bool GetIsSecret()
		{
			bool Result;
			// Mirrors FSecretKey, which Generate, ImportSecret, SetKeyProp and ClearSecret set.
			Result = FSecretKey;
            return Result;
		}
		
		protected internal override bool GetIsExportable()
		{
			bool Result;
			Result = true;
            return Result;
		}
		
		protected internal override bool GetIsPersistent()
		{
			bool Result;
			Result = false;
            return Result;
		}
		
		protected internal override bool GetIsValid()
		{
			bool Result;
			Result = true;
            return Result;
		}
		
		protected internal override int GetAlgorithm()
		{
			int Result;
			// Equals and Matches compare this value against the other key's Algorithm before
			// looking at any field.
			Result = 29703;
            return Result;
		}
		
		protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			// No container backs this key; all state lives in the fields below.
			TElCustomCryptoKeyContainer Result = null;
			return Result;
		}
		
		protected internal void ExternalGenerate(int Bits, ref byte[] P, ref byte[] G, ref byte[] X, ref byte[] Y)
		{
			// ExternalGenerationSupported returns false, which matches this throwing body.
			throw new ESecureBlackboxError(88068, "Method not implemented for the active platform: TElBuiltInDHCryptoKey.ExternalGenerate()");
		}
		
		protected internal bool ExternalGenerationSupported()
		{
			bool Result;
			Result = false;
            return Result;
		}
		
		/// <summary>
		/// Group prime P. Its byte length also sets the length of the random buffer used for X.
		/// </summary>
		internal byte[] FP;
		/// <summary>
		/// Generator G; Generate sets it to the single byte 2 whenever it builds a new group.
		/// </summary>
		internal byte[] FG;
		/// <summary>
		/// Private exponent X, in [2, P-2] when generated; it is empty while the key holds only
		/// public data.
		/// </summary>
		internal byte[] FX;
		/// <summary>
		/// Public value Y = G^X mod P after Generate, or the value read by ImportPublic.
		/// </summary>
		internal byte[] FY;
		/// <summary>
		/// Value stored under the DH_PEER_Y property; Generate empties it, and SetKeyProp counts it
		/// toward both flags.
		/// </summary>
		internal byte[] FPeerY;
		internal bool FSecretKey;
		internal bool FPublicKey;
		/// <summary>
		/// When this is set and P and G are both non-empty, Generate keeps the group and only draws
		/// a new X and Y.
		/// </summary>
		internal bool FPreserveGroupParams;
		
		public TElBuiltInDHCryptoKey(TElCustomCryptoProvider CryptoProvider)
			: base(CryptoProvider)
		{
			// Starts from empty arrays and cleared flags, so a fresh key has no group and Generate
			// will build one.
			Reset();
		}
		
		/// <summary>
		/// Makes a new key pair. The group comes from Params (SB_KEYPROP_DH_P/G) or the current P
		/// and G when group parameters are preserved; otherwise Bits picks the MODP group of that
		/// size (RFC 2409 group 2, RFC 3526) or, for other sizes, a freshly searched safe prime,
		/// with generator 2. X is random in [2, P-2] and Y = G^X mod P.
		/// </summary>
		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			// Properties are applied before the group check, so P and G passed in Params count as
			// an existing group.
			if (Params != null)
			{
				for (int i = 0; i < Params.Count; i++)
					SetKeyProp(Params.get_OIDs(i), Params[i]);
			}
			// A group counts as present only when both P and G are non-empty.
			bool haveGroup = (FP != null && FP.Length > 0) && (FG != null && FG.Length > 0);
			// A new group is built unless the preserve flag or Params supplied an existing one.
			// For example, Bits 2048 with nothing set takes the fixed prime, and Bits 512 runs the
			// safe-prime search.
			if (!(FPreserveGroupParams && haveGroup) && !(Params != null && haveGroup))
			{
				if (Bits < 256)
					throw new EElBuiltInCryptoProviderError(88095, "Unsupported key size");
				// Sizes listed in StandardGroupPrime map to a fixed prime; any other size of 256
				// or more falls back to the search, which loops until it finds a prime.
				FP = StandardGroupPrime(Bits) ?? SearchSafePrime(Bits);
				FG = new byte[] { 2 };
			}
			// Both are parsed as unsigned big-endian, the same layout that ToByteArray(true, true)
			// writes back below.
			System.Numerics.BigInteger p = new System.Numerics.BigInteger(FP, true, true);
			System.Numerics.BigInteger g = new System.Numerics.BigInteger(FG, true, true);
			// Rejects groups too small for the X range below and generators outside [2, P-1]. This
			// also covers groups that came from import or SetKeyProp.
			if (p < 7 || g < 2 || g >= p)
				throw new EElBuiltInCryptoProviderError(88095, "Invalid group parameters");
			System.Numerics.BigInteger x;
			byte[] buf = new byte[FP.Length];
			do
			{
				SBRandom.__Global.SBRndGenerate(buf, 0, buf.Length);
				// Reduces modulo P-3 and adds 2, giving X in [2, P-2]. With P = 23, a random value
				// of 40 gives 40 mod 20 + 2 = 2.
				x = new System.Numerics.BigInteger(buf, true, true) % (p - 3) + 2;
			}
			while (x < 2);
			FX = x.ToByteArray(true, true);
			FY = System.Numerics.BigInteger.ModPow(g, x, p).ToByteArray(true, true);
			// The peer value is emptied so it does not carry over to the new pair.
			SBUtils.__Global.SetLength(ref FPeerY, 0);
			// Both flags are set directly here rather than through SetKeyProp.
			FPublicKey = true;
			FSecretKey = true;
		}

		/// <summary>
		/// Maps a bit size to a fixed prime from SBSRP and returns null for any other size, so
		/// Generate falls back to SearchSafePrime.
		/// </summary>
		static byte[] StandardGroupPrime(int Bits)
		{
			switch (Bits)
			{
				case 1024: return SBSRP.__Global.ModpPrime(1024, 129093);
				case 1536: return SBSRP.__Global.ModpPrime(1536, 741804);
				case 2048: return SBSRP.__Global.ModpPrime(2048, 124476);
				case 3072: return SBSRP.__Global.ModpPrime(3072, 1690314);
				case 4096: return SBSRP.__Global.ModpPrime(4096, 240904);
				case 6144: return SBSRP.__Global.ModpPrime(6144, 929484);
				case 8192: return SBSRP.__Global.ModpPrime(8192, 4743158);
				default: return null;
			}
		}

		/// <summary>
		/// Miller-Rabin test: trial division by the twelve primes up to 37, then 40 rounds with
		/// random bases. It returns false at the first base that shows N composite.
		/// </summary>
		static bool ProbablePrime(System.Numerics.BigInteger N)
		{
			if (N < 2) return false;
			int[] small = { 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37 };
			foreach (int sp in small)
			{
				if (N == sp) return true;
				if (N % sp == 0) return false;
			}
			// Writes N-1 as d·2^r with d odd; for N = 41, N-1 = 40 gives d = 5 and r = 3.
			System.Numerics.BigInteger d = N - 1;
			int r = 0;
			while (d.IsEven) { d >>= 1; r++; }
			byte[] buf = new byte[N.GetByteCount(true)];
			for (int round = 0; round < 40; round++)
			{
				SBRandom.__Global.SBRndGenerate(buf, 0, buf.Length);
				// N is above 37 here, so N-3 is positive and the base lies in [2, N-2].
				System.Numerics.BigInteger a = new System.Numerics.BigInteger(buf, true, true) % (N - 3) + 2;
				System.Numerics.BigInteger y = System.Numerics.BigInteger.ModPow(a, d, N);
				// A base passes at once when a^d is 1 or N-1.
				if (y.IsOne || y == N - 1) continue;
				bool composite = true;
				// Squares up to r-1 more times looking for N-1; if it never appears, N is
				// composite.
				for (int j = 1; j < r && composite; j++)
				{
					y = System.Numerics.BigInteger.ModPow(y, 2, N);
					if (y == N - 1) composite = false;
				}
				if (composite) return false;
			}
			return true;
		}

		/// <summary>
		/// Draws random odd candidates q of Bits-1 bits, tests both q and 2q+1, and returns 2q+1 as
		/// unsigned big-endian bytes. The outer loop has no limit and runs until such a pair is
		/// found.
		/// </summary>
		static byte[] SearchSafePrime(int Bits)
		{
			byte[] buf = new byte[(Bits + 7) / 8];
			while (true)
			{
				SBRandom.__Global.SBRndGenerate(buf, 0, buf.Length);
				System.Numerics.BigInteger q = new System.Numerics.BigInteger(buf, true, true);
				// Keeps only the low Bits-1 bits and sets the top one, so q has exactly Bits-1
				// bits and 2q+1 has Bits bits; with Bits = 256, q has 255 bits.
				q &= (System.Numerics.BigInteger.One << (Bits - 1)) - 1;
				q |= System.Numerics.BigInteger.One << (Bits - 2);
				// Because q is odd, q mod 12 is odd, so the adjustment below adds an even amount
				// from 0 to 10; for q mod 12 = 5 it adds 6.
				q |= 1;
				// p = 2q + 1 with q prime; p = 23 mod 24 keeps 2 a quadratic residue, so g = 2
				// generates the subgroup of order q.
				q += (11 - q % 12 + 12) % 12;
				// Stepping by 12 keeps q at 11 mod 12. A run stops after 4096 candidates or once q
				// exceeds Bits-1 bits, and then a fresh random start is drawn.
				for (int k = 0; k < 4096 && q.GetBitLength() <= Bits - 1; k++, q += 12)
				{
					if (ProbablePrime(q) && ProbablePrime(2 * q + 1))
						return (2 * q + 1).ToByteArray(true, true);
				}
			}
		}

		public override void  Destroy()
		{
			// Releases G, X, Y and the peer value before the base class tears down.
			SBUtils.__Global.ReleaseArray(ref FG);
			SBUtils.__Global.ReleaseArray(ref FX);
			SBUtils.__Global.ReleaseArray(ref FY);
			SBUtils.__Global.ReleaseArray(ref FPeerY);
			base.Destroy();
		}
		
		public override void  Reset()
		{
			// Base state is reset first; then every array is emptied and all three flags are
			// cleared, including the preserve flag.
			base.Reset();
			SBUtils.__Global.SetLength(ref FP, 0);
			SBUtils.__Global.SetLength(ref FG, 0);
			SBUtils.__Global.SetLength(ref FY, 0);
			SBUtils.__Global.SetLength(ref FPeerY, 0);
			SBUtils.__Global.SetLength(ref FX, 0);
			FPublicKey = false;
			FSecretKey = false;
			FPreserveGroupParams = false;
		}

		public void ResetPartial()
		{
			// Keeps P, G and the preserve flag, so a later Generate with the flag set reuses the
			// same group.
			SBUtils.__Global.SetLength(ref FY, 0);
			SBUtils.__Global.SetLength(ref FPeerY, 0);
			SBUtils.__Global.SetLength(ref FX, 0);
			FPublicKey = false;
			FSecretKey = false;
		}

		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			TElASN1ConstrainedTag tag = null;
			try
			{
				tag = new TElASN1ConstrainedTag();
				// Accepts only SEQUENCE { INTEGER 0, SEQUENCE { INTEGER P, INTEGER G }, INTEGER Y
				// }, where tag 48 is SEQUENCE and 2 is INTEGER. Any other layout or a non-zero
				// version throws the same invalid key material error.
				if (tag.LoadFromBuffer(Buffer, StartIndex, Size))
				{
					if ((tag.Count == 1) && (tag.GetField(0).CheckType(48, true)) && (((SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(0))).GetField(0).CheckType(2, false)) && (((SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(0))).GetField(1).CheckType(48, true)) && (((SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(0))).GetField(2).CheckType(2, false)))
					{
						if ((SBASN1Tree.__Global.ASN1ReadInteger(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(0))).GetField(0))))) != 0)
						{
							throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
						}

						TElASN1ConstrainedTag dt = ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(0))).GetField(1)));
						if ((dt.Count != 2) || (!dt.GetField(0).CheckType(2, false)) || (!dt.GetField(1).CheckType(2, false)))
						{
							throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
						}

						FP = ((SBASN1Tree.TElASN1SimpleTag)(dt.GetField(0))).Content;
						FG = ((SBASN1Tree.TElASN1SimpleTag)(dt.GetField(1))).Content;

						FY = ((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(0))).GetField(2))).Content;
						// Only the public flag is set; X and the secret flag keep whatever they
						// held before.
						FPublicKey = true;
					}
					else
					{
						throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
					}
				}
				else
				{
					throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
				}
			}
			finally
			{
				{
					// The parser tree is freed whether parsing succeeded or threw.
					object tempObj = tag;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					tag = (TElASN1ConstrainedTag) tempObj;
				}
			}
		}
		
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			// With SB_KEYPROP_STD_FORMAT true, the input is parsed in the ImportPublic layout with
			// X in place of Y; otherwise the whole input is raw X.
			if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			{
				TElASN1ConstrainedTag tag = null;
				try
				{
					tag = new TElASN1ConstrainedTag();
					if (tag.LoadFromBuffer(Buffer, StartIndex, Size))
					{
						if ((tag.Count == 1) && (tag.GetField(0).CheckType(48, true)) && (((SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(0))).GetField(0).CheckType(2, false)) && (((SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(0))).GetField(1).CheckType(48, true)) && (((SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(0))).GetField(2).CheckType(2, false)))
						{
							if ((SBASN1Tree.__Global.ASN1ReadInteger(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(0))).GetField(0))))) != 0)
							{
								throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
							}

							TElASN1ConstrainedTag dt = ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(0))).GetField(1)));
							if ((dt.Count != 2) || (!dt.GetField(0).CheckType(2, false)) || (!dt.GetField(1).CheckType(2, false)))
							{
								throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
							}

							FP = ((SBASN1Tree.TElASN1SimpleTag)(dt.GetField(0))).Content;
							FG = ((SBASN1Tree.TElASN1SimpleTag)(dt.GetField(1))).Content;
							FX = ((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(0))).GetField(2))).Content;

							// Sets the secret flag but leaves FPublicKey as it was.
							FSecretKey = true;
						}
						else
						{
							throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
						}
					}
					else
					{
						throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
					}
				}
				finally
				{
					{
						object tempObj2 = tag;
						SBUtils.__Global.FreeAndNil(ref tempObj2);
						tag = (TElASN1ConstrainedTag) tempObj2;
					}
				}
			}
			else
			{
				// Raw form: exactly Size bytes from StartIndex become X, with no check of their
				// value.
				SBUtils.__Global.SetLength(ref FX, Size);
				SBUtils.__Global.SBMove(Buffer, StartIndex, FX, 0, (FX == null ? 0 : FX.Length));
				FSecretKey = true;
			}
		}
		
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			// Size 0 is a length query that returns the lengths of P, G and Y plus 48. For a
			// 2048-bit prime with G = 2 and a 256-byte Y, that is 256 + 1 + 256 + 48 = 561.
			if (Size == 0)
			{
				Size = ((FP == null ? 0 : FP.Length) + (FG == null ? 0 : FG.Length) + (FY == null ? 0 : FY.Length) + 48);
				return ;
			}

			TElASN1ConstrainedTag seq = null;
			try
			{
				// Builds the same layout that ImportPublic accepts, so an export can be read back.
				seq = new TElASN1ConstrainedTag();
				seq.TagId = 48;
				TElASN1SimpleTag tag = ((SBASN1Tree.TElASN1SimpleTag)(seq.GetField(seq.AddField(false))));
				tag.Content = SBUtils.__Global.GetByteArrayFromByte(0);
				tag.TagId = 2;
				TElASN1ConstrainedTag seq2 = ((SBASN1Tree.TElASN1ConstrainedTag)(seq.GetField(seq.AddField(true))));
				seq2.TagId = 48;

				tag = ((SBASN1Tree.TElASN1SimpleTag)(seq2.GetField(seq2.AddField(false))));
				tag.Content = FP;
				tag.TagId = 2;

				tag = ((SBASN1Tree.TElASN1SimpleTag)(seq2.GetField(seq2.AddField(false))));
				tag.Content = FG;
				tag.TagId = 2;

				tag = ((SBASN1Tree.TElASN1SimpleTag)(seq.GetField(seq.AddField(false))));
				tag.Content = FY;
				tag.TagId = 2;

				seq.SaveToBuffer(ref Buffer, ref Size);
			}
			finally
			{
				{
					object tempObj3 = seq;
					SBUtils.__Global.FreeAndNil(ref tempObj3);
					seq = (TElASN1ConstrainedTag) tempObj3;
				}
			}
		}
		
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			// The standard form mirrors ExportPublic with X instead of Y, including the Size 0
			// length query; otherwise X is copied out raw.
			if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			{
				if (Size == 0)
				{
					Size = ((FP == null ? 0 : FP.Length) + (FG == null ? 0 : FG.Length) + (FX == null ? 0 : FX.Length) + 48);
					return ;
				}

				TElASN1ConstrainedTag seq = null;
				try
				{
					seq = new TElASN1ConstrainedTag();
					seq.TagId = 48;
					TElASN1SimpleTag tag = ((SBASN1Tree.TElASN1SimpleTag)(seq.GetField(seq.AddField(false))));
					tag.Content = SBUtils.__Global.GetByteArrayFromByte(0);
					tag.TagId = 2;
					TElASN1ConstrainedTag seq2 = ((SBASN1Tree.TElASN1ConstrainedTag)(seq.GetField(seq.AddField(true))));
					seq2.TagId = 48;

					tag = ((SBASN1Tree.TElASN1SimpleTag)(seq2.GetField(seq2.AddField(false))));
					tag.Content = FP;
					tag.TagId = 2;

					tag = ((SBASN1Tree.TElASN1SimpleTag)(seq2.GetField(seq2.AddField(false))));
					tag.Content = FG;
					tag.TagId = 2;

					tag = ((SBASN1Tree.TElASN1SimpleTag)(seq.GetField(seq.AddField(false))));
					tag.Content = FX;
					tag.TagId = 2;

					seq.SaveToBuffer(ref Buffer, ref Size);
				}
				finally
				{
					{
						object tempObj4 = seq;
						SBUtils.__Global.FreeAndNil(ref tempObj4);
						seq = (TElASN1ConstrainedTag) tempObj4;
					}
				}
			}
			else
			{
				// Raw form: Size 0 asks for the length of X, and a smaller non-zero Size throws.
				// On success, Size becomes the number of bytes written at StartIndex.
				if (Size == 0)
				{
					Size = (FX == null ? 0 : FX.Length);
				}
				else
				{
					if (Size < (FX == null ? 0 : FX.Length))
					{
						throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
					}

					Size = (FX == null ? 0 : FX.Length);
					SBUtils.__Global.SBMove(FX, 0, Buffer, StartIndex, Size);
				}
			}
		}
		
		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElBuiltInDHCryptoKey Result;
			// Builds a new key on the same provider, takes every array through CloneArray and
			// copies all three flags.
			Result = new TElBuiltInDHCryptoKey(FCryptoProvider);
			Result.FP = SBUtils.__Global.CloneArray(FP);
			Result.FG = SBUtils.__Global.CloneArray(FG);
			Result.FX = SBUtils.__Global.CloneArray(FX);
			Result.FY = SBUtils.__Global.CloneArray(FY);
			Result.FPeerY = SBUtils.__Global.CloneArray(FPeerY);
			Result.FPublicKey = FPublicKey;
			Result.FSecretKey = FSecretKey;
			Result.FPreserveGroupParams = FPreserveGroupParams;
			return Result;
		}
		
		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElBuiltInDHCryptoKey Result;
			// Starts from a full clone, then drops X and the secret flag; the peer value stays.
			Result = (TElBuiltInDHCryptoKey) (Clone(Params));
			Result.FX = SBUtils.__Global.EmptyArray();
			Result.FSecretKey = false;
			return Result;
		}
		
		public override void  ClearPublic()
		{
			// Public data includes the group, so everything is cleared, X and the preserve flag
			// included.
			Reset();
		}
		
		public override void  ClearSecret()
		{
			// Keeps P, G, Y and the peer value; only X and its flag are removed.
			FX = SBUtils.__Global.EmptyArray();
			FSecretKey = false;
		}
		
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			byte[] Result;
			// Each DH property returns CloneArray of its field, and the preserve flag is turned
			// into a buffer. Any other ID goes to the base class with Default.
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_P))
			{
				Result = SBUtils.__Global.CloneArray(FP);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_G))
			{
				Result = SBUtils.__Global.CloneArray(FG);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_X))
			{
				Result = SBUtils.__Global.CloneArray(FX);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_Y))
			{
				Result = SBUtils.__Global.CloneArray(FY);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y))
			{
				Result = SBUtils.__Global.CloneArray(FPeerY);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_PRESERVE_GROUP_PARAMS))
			{
				Result = SBCryptoProvUtils.__Global.GetBufferFromBool(FPreserveGroupParams);
			}
			else
			{
				Result = base.GetKeyProp(PropID, Default);
			}
			return Result;
		}
		
		public override void  SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_P))
			{
				FP = SBUtils.__Global.CloneArray(Value);
			}
			else
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_G))
				{
					FG = SBUtils.__Global.CloneArray(Value);
				}
				else
				{
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_X))
					{
						FX = SBUtils.__Global.CloneArray(Value);
					}
					else
					{
						if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_Y))
						{
							FY = SBUtils.__Global.CloneArray(Value);
						}
						else
						{
							if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y))
							{
								FPeerY = SBUtils.__Global.CloneArray(Value);
							}
							else
							{
								if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_PRESERVE_GROUP_PARAMS))
								{
									// The buffer is read as a boolean, with false passed as the
									// default.
									FPreserveGroupParams = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
								}
								else
								{
									base.SetKeyProp(PropID, Value);
								}
							}
						}
					}
				}
			}
			// Flags are recomputed after every write: public needs non-empty P and G plus Y or the
			// peer value, and secret needs public plus X or the peer value. Setting only X on an
			// empty key therefore leaves both flags false.
			FPublicKey = (((FP == null ? 0 : FP.Length) > 0) && ((FG == null ? 0 : FG.Length) > 0) && (((FY == null ? 0 : FY.Length) > 0) || ((FPeerY == null ? 0 : FPeerY.Length) > 0)));
			FSecretKey = (FPublicKey && (((FX == null ? 0 : FX.Length) > 0) || ((FPeerY == null ? 0 : FPeerY.Length) > 0)));
		}
		
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			byte[] Param = null;
			bool Result = false;
			try
			{
				Result = false;
				// Keys of different algorithms are never equal. Otherwise P, G and Y must match in
				// length and bytes, and X is not compared.
				if (Algorithm != Source.Algorithm)
				{
					return Result;
				}

				Result = true;
				Param = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_P);
				// The length test comes first, so CompareMem is only reached when both arrays have
				// the same length.
				Result = ((Result) && ((FP == null ? 0 : FP.Length) == (Param == null ? 0 : Param.Length)) && (SBUtils.__Global.CompareMem(FP, 0, Param, 0, (FP == null ? 0 : FP.Length))));

				Param = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_G);
				Result = ((Result) && ((FG == null ? 0 : FG.Length) == (Param == null ? 0 : Param.Length)) && (SBUtils.__Global.CompareMem(FG, 0, Param, 0, (FG == null ? 0 : FG.Length))));

				Param = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_Y);
				Result = ((Result) && ((FY == null ? 0 : FY.Length) == (Param == null ? 0 : Param.Length)) && (SBUtils.__Global.CompareMem(FY, 0, Param, 0, (FY == null ? 0 : FY.Length))));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Param);
			}
			return Result;
		}
		
		/// <summary>
		/// Checks whether this key has the same DH group parameters (P and G)
		///             as another key of the same algorithm.
		/// </summary>
		/// <param name="Source">The source <c>TElCustomCryptoKey</c> instance.</param>
		/// <param name="Params">Not used.</param>
		public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
		{
			byte[] Param = null;
			bool Result = false;
			try
			{
				Result = false;
				if (Algorithm != Source.Algorithm)
				{
					return Result;
				}

				Result = true;
				Param = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_P);
				// P is checked before G is fetched, so a mismatch in P skips the G lookup.
				if ((Result) && ((FP == null ? 0 : FP.Length) == (Param == null ? 0 : Param.Length)) && (SBUtils.__Global.CompareMem(FP, 0, Param, 0, (FP == null ? 0 : FP.Length))))
				{
					Param = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_G);
					if ((Result) && ((FG == null ? 0 : FG.Length) == (Param == null ? 0 : Param.Length)) && (SBUtils.__Global.CompareMem(FG, 0, Param, 0, (FG == null ? 0 : FG.Length))))
					{
						;
					}
					else
					{
						Result = false;
					}
				}
				else
				{
					Result = false;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Param);
			}
			return Result;
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			// Returns the shared instance built in the static constructor.
			return TElBuiltInDHCryptoKey.MetaClass.Instance;
		}

		public class MetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
		{
			protected MetaClass()
			{
			}

            static MetaClass()
            {
				TElBuiltInDHCryptoKey.MetaClass.Instance = new TElBuiltInDHCryptoKey.MetaClass();
            }

			public static readonly TElBuiltInDHCryptoKey.MetaClass Instance;

			public override Type ActualType()
			{
				return typeof(TElBuiltInDHCryptoKey);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				// Builds an empty key for the given provider, the same as the public constructor.
				return new TElBuiltInDHCryptoKey(CryptoProvider);
			}
		}
	}
}
