using System;
using System.Numerics;
using System.Security.Cryptography;
using SBHashFunction;
using SBPGPExceptions;

namespace SBPGPKeys
{
	// Signature check and session key encryption with the public values of the key packet (RFC
	// 4880, 5.2.2 PKCS#1 v1.5 signatures, DSA; 5.1 and 13.1 EME-PKCS1-v1_5 for RSA and Elgamal).
	public partial class TElPGPCustomPublicKey
	{
		private static readonly byte[] PrefixMD5 = { 0x30, 0x20, 0x30, 0x0C, 0x06, 0x08, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x05, 0x05, 0x00, 0x04, 0x10 };
		private static readonly byte[] PrefixRIPEMD160 = { 0x30, 0x21, 0x30, 0x09, 0x06, 0x05, 0x2B, 0x24, 0x03, 0x02, 0x01, 0x05, 0x00, 0x04, 0x14 };
		private static readonly byte[] PrefixSHA1 = { 0x30, 0x21, 0x30, 0x09, 0x06, 0x05, 0x2B, 0x0E, 0x03, 0x02, 0x1A, 0x05, 0x00, 0x04, 0x14 };
		private static readonly byte[] PrefixSHA224 = { 0x30, 0x2D, 0x30, 0x0D, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x04, 0x05, 0x00, 0x04, 0x1C };
		private static readonly byte[] PrefixSHA256 = { 0x30, 0x31, 0x30, 0x0D, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x01, 0x05, 0x00, 0x04, 0x20 };
		private static readonly byte[] PrefixSHA384 = { 0x30, 0x41, 0x30, 0x0D, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x02, 0x05, 0x00, 0x04, 0x30 };
		private static readonly byte[] PrefixSHA512 = { 0x30, 0x51, 0x30, 0x0D, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x03, 0x05, 0x00, 0x04, 0x40 };

		/// <summary>EMSA-PKCS1-v1_5 block of Length octets for an OpenPGP hash id and digest.</summary>
		internal static byte[] EMSAPKCS1(int HashAlgorithm, byte[] Digest, int Length)
		{
			byte[] Prefix;
			switch (HashAlgorithm)
			{
				case 1: Prefix = PrefixMD5; break;
				case 2: Prefix = PrefixSHA1; break;
				case 3: Prefix = PrefixRIPEMD160; break;
				case 8: Prefix = PrefixSHA256; break;
				case 9: Prefix = PrefixSHA384; break;
				case 10: Prefix = PrefixSHA512; break;
				case 11: Prefix = PrefixSHA224; break;
				default: throw new EElPGPUnsupportedAlgorithmException("Unsupported hash algorithm");
			}
			int T = Prefix.Length + Digest.Length;
			if (Length < T + 11)
				throw new EElPGPInvalidKeyException("Key too short for the hash algorithm");
			byte[] EM = new byte[Length];
			EM[1] = 1;
			for (int i = 2; i < Length - T - 1; i++)
				EM[i] = 0xFF;
			Array.Copy(Prefix, 0, EM, Length - T, Prefix.Length);
			Array.Copy(Digest, 0, EM, Length - Digest.Length, Digest.Length);
			return EM;
		}

		/// <summary>The leftmost bits of a digest as a DSA number modulo the group order Q.</summary>
		internal static BigInteger DSAHashValue(byte[] Digest, BigInteger Q)
		{
			int QBytes = TElPGPCustomSecretKey.ModulusLength(Q);
			byte[] Z = Digest.Length > QBytes ? SBUtils.__Global.CloneArray(Digest, 0, QBytes) : Digest;
			BigInteger V = TElPGPCustomSecretKey.Unsigned(Z);
			int Excess = Z.Length * 8 - (int)Q.GetBitLength();
			if (Excess > 0)
				V >>= Excess;
			return V;
		}

		/// <summary>
		/// Checks Signature over the data fed to HashFunction (its trailer is added and the hash
		/// finished here). False for a wrong digest or signature value.
		/// </summary>
		public bool Verify(TElHashFunction HashFunction, TElPGPSignature Signature)
		{
			if (HashFunction == null)
				throw new EElPGPUnsupportedAlgorithmException("Unsupported hash algorithm");
			SBPGPEntities.TElPGPSignatureEntity E = Signature.FSignature;
			byte[] Trailer = E.GetHashTrailer();
			HashFunction.Update(Trailer, 0, Trailer.Length);
			TElHashFunction HF = HashFunction;
			byte[] Digest = SBPGPMD.__Global.MDFinalize(ref HF);
			bool Result;
			if ((Digest == null) || (Digest.Length < 2) || (E.FLeftBits != (ushort)((Digest[0] << 8) | Digest[1])))
				Result = false;
			else
			{
				switch (E.PublicKeyAlgorithm)
				{
					case 1: case 3:
					{
						BigInteger N = TElPGPCustomSecretKey.MPIValue(FKey.RSAPublicModulus);
						BigInteger M = BigInteger.ModPow(TElPGPCustomSecretKey.MPIValue(E.FSignatureMaterial.Value0), TElPGPCustomSecretKey.MPIValue(FKey.RSAPublicExponent), N);
						byte[] Expected = EMSAPKCS1(E.HashAlgorithm, Digest, TElPGPCustomSecretKey.ModulusLength(N));
						Result = SBUtils.__Global.CompareMem(TElPGPCustomSecretKey.FixedLength(M, Expected.Length), Expected);
						break;
					}
					case 17:
					{
						BigInteger P = TElPGPCustomSecretKey.MPIValue(FKey.DSAPublicPrime), Q = TElPGPCustomSecretKey.MPIValue(FKey.DSAPublicGroupOrder);
						BigInteger G = TElPGPCustomSecretKey.MPIValue(FKey.DSAPublicGroupGenerator), Y = TElPGPCustomSecretKey.MPIValue(FKey.DSAPublicKeyValue);
						BigInteger R = TElPGPCustomSecretKey.MPIValue(E.FSignatureMaterial.Value0), S = TElPGPCustomSecretKey.MPIValue(E.FSignatureMaterial.Value1);
						if (R.IsZero || S.IsZero || (R >= Q) || (S >= Q))
						{
							Result = false;
							break;
						}
						BigInteger W = BigInteger.ModPow(S, Q - 2, Q);
						BigInteger U1 = (DSAHashValue(Digest, Q) * W) % Q, U2 = (R * W) % Q;
						BigInteger V = ((BigInteger.ModPow(G, U1, P) * BigInteger.ModPow(Y, U2, P)) % P) % Q;
						Result = V == R;
						break;
					}
					default:
						throw new EElPGPUnsupportedAlgorithmException("Unsupported public key algorithm");
				}
			}
			Signature.FValidated = true;
			Signature.FStrictlyValid = Result;
			return Result;
		}

		/// <summary>
		/// Encrypts a session key block (algorithm octet, key, checksum) to this key: EME-PKCS1-v1_5
		/// then RSA or Elgamal (RFC 4880, 5.1).
		/// </summary>
		public SBPGPUtils.TSBPGPEncryptedSymmetricKey Encrypt(byte[] SessionKey)
		{
			SBPGPUtils.TSBPGPEncryptedSymmetricKey Result = default(SBPGPUtils.TSBPGPEncryptedSymmetricKey);
			BigInteger Mod;
			switch (PublicKeyAlgorithm)
			{
				case 1: case 2: Mod = TElPGPCustomSecretKey.MPIValue(FKey.RSAPublicModulus); break;
				case 16: case 20: Mod = TElPGPCustomSecretKey.MPIValue(FKey.ElGamalPrime); break;
				default: throw new EElPGPUnsupportedAlgorithmException("Unsupported public key algorithm");
			}
			int K = TElPGPCustomSecretKey.ModulusLength(Mod);
			int MLen = SessionKey == null ? 0 : SessionKey.Length;
			if (MLen > K - 11)
				throw new EElPGPInvalidKeyException("Key too short for the session key");
			byte[] EM = new byte[K];
			EM[1] = 2;
			byte[] PS = new byte[K - MLen - 3];
			for (int i = 0; i < PS.Length; i++)
			{
				byte[] B = new byte[1];
				do RandomNumberGenerator.Fill(B); while (B[0] == 0);
				PS[i] = B[0];
			}
			Array.Copy(PS, 0, EM, 2, PS.Length);
			if (MLen > 0)
				Array.Copy(SessionKey, 0, EM, K - MLen, MLen);
			BigInteger M = TElPGPCustomSecretKey.Unsigned(EM);
			if (PublicKeyAlgorithm <= 2)
				Result.Value0 = SBPGPUtils.__Global.WriteMPInt(TElPGPCustomSecretKey.Bytes(BigInteger.ModPow(M, TElPGPCustomSecretKey.MPIValue(FKey.RSAPublicExponent), Mod)));
			else
			{
				BigInteger G = TElPGPCustomSecretKey.MPIValue(FKey.ElGamalGroupGenerator), Y = TElPGPCustomSecretKey.MPIValue(FKey.ElGamalPublicKeyValue);
				BigInteger Kx = TElPGPCustomSecretKey.RandomBelow(Mod - 1);
				Result.Value0 = SBPGPUtils.__Global.WriteMPInt(TElPGPCustomSecretKey.Bytes(BigInteger.ModPow(G, Kx, Mod)));
				Result.Value1 = SBPGPUtils.__Global.WriteMPInt(TElPGPCustomSecretKey.Bytes((M * BigInteger.ModPow(Y, Kx, Mod)) % Mod));
			}
			return Result;
		}
	}
}
