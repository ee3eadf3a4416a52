using System;
using System.Security.Cryptography;

namespace SBStrUtils
{
	// The PDF security unit names this class in a "using static" line and uses none of its
	// members; the class stands here so that the line binds.
	public static class StringExtension
	{
	}
}

namespace SBPDFSecurity
{
	public partial class EElPDFPublicKeySecurityHandlerPKCS7Error
	{
		// Thrown when the CMS signer fails: the message format takes the signer's result code
		// and its error text, which is kept as ErrorInfo.
		public EElPDFPublicKeySecurityHandlerPKCS7Error(string AMessageFormat, int Param1, string Param2) : base(string.Format(AMessageFormat, Param1, Param2))
		{
			FErrorInfo = Param2;
		}
	}

	public partial class TElPDFPasswordSecurityHandler
	{
		// Revision 6 password hash (ISO 32000-2, algorithm 2.B): SHA-256 over password, 8 salt
		// bytes and the 48-byte user entry (owner passwords only), then at least 64 rounds in which
		// the password, the running hash and the user entry, repeated 64 times, are AES-128-CBC
		// encrypted with the hash's first 16 bytes as key and the next 16 as IV; the sum of the
		// first 16 encrypted bytes modulo 3 picks SHA-256, SHA-384 or SHA-512 for the next hash.
		// The loop ends once 64 rounds are done and the last encrypted byte is not above
		// round - 32. The first 32 bytes of the last hash are the result.
		protected internal byte[] HashPasswordRev6(byte[] EncodedPassword, byte[] Salt, int SaltIndex, byte[] UserInfo)
		{
			int PwdLen = EncodedPassword != null ? EncodedPassword.Length : 0;
			int UserLen = UserInfo != null ? UserInfo.Length : 0;
			if ((Salt != null ? Salt.Length : 0) < SaltIndex + 8 || (UserLen > 0 && UserLen < 48))
			{
				throw new EElPDFPasswordSecurityHandlerError(721192, "Invalid password info");
			}
			if (UserLen > 0)
			{
				UserLen = 48;
			}
			byte[] Input = new byte[PwdLen + 8 + UserLen];
			if (PwdLen > 0)
			{
				Buffer.BlockCopy(EncodedPassword, 0, Input, 0, PwdLen);
			}
			Buffer.BlockCopy(Salt, SaltIndex, Input, PwdLen, 8);
			if (UserLen > 0)
			{
				Buffer.BlockCopy(UserInfo, 0, Input, PwdLen + 8, UserLen);
			}
			byte[] K = SHA256.HashData(Input);
			byte[] Key = new byte[16];
			byte[] IV = new byte[16];
			using (Aes Cipher = Aes.Create())
			{
				int Round = 0;
				while (true)
				{
					int SeqLen = PwdLen + K.Length + UserLen;
					byte[] K1 = new byte[SeqLen * 64];
					for (int I = 0; I < 64; I++)
					{
						int Off = I * SeqLen;
						if (PwdLen > 0)
						{
							Buffer.BlockCopy(EncodedPassword, 0, K1, Off, PwdLen);
						}
						Buffer.BlockCopy(K, 0, K1, Off + PwdLen, K.Length);
						if (UserLen > 0)
						{
							Buffer.BlockCopy(UserInfo, 0, K1, Off + PwdLen + K.Length, UserLen);
						}
					}
					Buffer.BlockCopy(K, 0, Key, 0, 16);
					Buffer.BlockCopy(K, 16, IV, 0, 16);
					Cipher.Key = Key;
					byte[] E = Cipher.EncryptCbc(K1, IV, PaddingMode.None);
					int Sum = 0;
					for (int I = 0; I < 16; I++)
					{
						Sum += E[I];
					}
					switch (Sum % 3)
					{
						case 0:
							K = SHA256.HashData(E);
							break;
						case 1:
							K = SHA384.HashData(E);
							break;
						default:
							K = SHA512.HashData(E);
							break;
					}
					Round++;
					if (Round >= 64 && E[E.Length - 1] <= Round - 32)
					{
						break;
					}
				}
			}
			byte[] Result = new byte[32];
			Buffer.BlockCopy(K, 0, Result, 0, 32);
			return Result;
		}
	}
}
