using System;

namespace SBSSLCommon
{
	/// <summary>The TLS 1.0-1.2 pseudo-random function, shared by the client and the server.</summary>
	public partial class TElSSLClass
	{
		/// <summary>
		/// PRF(secret, label, seed) of the negotiated version, cut to Len bytes. TLS 1.0 and 1.1
		/// (RFC 2246 5, RFC 4346 5) XOR P_MD5 over the first half of the secret with P_SHA1 over
		/// the second half (an odd-length secret shares its middle byte); TLS 1.2 (RFC 5246 5)
		/// uses P_hash with the PRF hash of the cipher suite.
		/// </summary>
		/// <summary>Priorities of the cipher suites by suite index (the sort helpers read them).</summary>
		protected internal int[] CipherSuitePriorities
		{
			get { return FCipherSuitePriorities; }
		}

		protected internal byte[] TLS1PRF(byte[] Secret, byte[] Lbl, byte[] Seed, int Len)
		{
			byte[] LabelSeed = SBUtils.__Global.SBConcatArrays(Lbl ?? new byte[0], Seed ?? new byte[0]);
			if (FVersion == SBSSLConstants.__Global.sbTLS1 || FVersion == SBSSLConstants.__Global.sbTLS11)
			{
				int SecLen = (Secret != null) ? Secret.Length : 0;
				int HalfLen = (SecLen + 1) / 2;
				byte[] S1 = SBUtils.__Global.CloneArray(Secret, 0, HalfLen);
				byte[] S2 = SBUtils.__Global.CloneArray(Secret, SecLen - HalfLen, HalfLen);
				byte[] Result = TLS1PHash(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, S1, LabelSeed, Len);
				byte[] Sha = TLS1PHash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, S2, LabelSeed, Len);
				for (int i = 0; i < Len; i++)
					Result[i] ^= Sha[i];
				SBUtils.__Global.ReleaseArrays(ref S1, ref S2);
				SBUtils.__Global.ReleaseArray(ref Sha);
				return Result;
			}
			return TLS1PHash(GetTLS1PRFHashAlgorithm(), Secret, LabelSeed, Len);
		}

		/// <summary>
		/// The hash of the TLS 1.2 PRF. SHA-256 unless the cipher suite names another (RFC 5246 5:
		/// new suites use SHA-256 or a stronger hash); the client and server give their
		/// negotiated suite's hash.
		/// </summary>
		protected internal virtual int GetTLS1PRFHashAlgorithm()
		{
			return SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
		}

		/// <summary>
		/// P_hash(secret, seed) = HMAC(secret, A(1) | seed) | HMAC(secret, A(2) | seed) | ...
		/// with A(0) = seed and A(i) = HMAC(secret, A(i-1)), cut to Len bytes.
		/// </summary>
		protected internal static byte[] TLS1PHash(int HashAlg, byte[] Secret, byte[] Seed, int Len)
		{
			byte[] Result = new byte[Len];
			SBHashFunction.TElHMACKeyMaterial km = new SBHashFunction.TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			SBHashFunction.TElHashFunction func = null;
			try
			{
				km.Key = (Secret != null) ? Secret : new byte[0];
				if (!SBConstants.__Global.IsMACAlgorithm(HashAlg))
					HashAlg = SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(HashAlg);
				func = new SBHashFunction.TElHashFunction(HashAlg, km);
				byte[] A = Seed;
				int Done = 0;
				while (Done < Len)
				{
					func.Reset();
					func.Update(A);
					A = func.Finish();
					func.Reset();
					func.Update(A);
					func.Update(Seed);
					byte[] Block = func.Finish();
					int n = Math.Min(Block.Length, Len - Done);
					SBUtils.__Global.SBMove(Block, 0, Result, Done, n);
					Done += n;
				}
			}
			finally
			{
				object temp_0 = func;
				SBUtils.__Global.FreeAndNil(ref temp_0);
				temp_0 = km;
				SBUtils.__Global.FreeAndNil(ref temp_0);
			}
			return Result;
		}
	}
}
