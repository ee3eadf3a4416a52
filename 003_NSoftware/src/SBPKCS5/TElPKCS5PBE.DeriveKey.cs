using System.Security.Cryptography;

namespace SBPKCS5
{
	public partial class TElPKCS5PBE
	{
		/// <summary>
		/// PBKDF2 over raw secret bytes (XML encryption's PBKDF2 key derivation feeds it the
		/// agreed secret, not a text password), with the PRF, salt and iteration count set.
		/// </summary>
		public byte[] DeriveKey(byte[] Password, int Bits)
		{
			return Rfc2898DeriveBytes.Pbkdf2(Password ?? new byte[0], FSalt ?? new byte[0], FIterationCount, PRFName(FHashAlgorithm), Bits / 8);
		}
	}
}
