using System;

namespace SBPGPUtils
{
	public partial class __Global
	{
		/// <summary>
		/// Passphrase octets for S2K hashing: UTF-8 (RFC 4880, 3.7 and 13.3.1); null gives none.
		/// </summary>
		public static byte[] EncodePassword(string Passphrase)
		{
			if (Passphrase == null)
				return new byte[0];
			return System.Text.Encoding.UTF8.GetBytes(Passphrase);
		}
	}
}

namespace SBPGPUtils
{
	public partial class __Global
	{
		/// <summary>
		/// Cipher block size in octets of an OpenPGP symmetric algorithm id (RFC 4880, 9.2; RFC 5581
		/// Camellia); 0 for plaintext and unknown ids.
		/// </summary>
		public static int SKGetBlockSize(int Algorithm)
		{
			switch (Algorithm)
			{
				case 1: case 2: case 3: case 4:
					return 8;
				case 7: case 8: case 9: case 10: case 11: case 12: case 13:
					return 16;
				default:
					return 0;
			}
		}
	}
}
