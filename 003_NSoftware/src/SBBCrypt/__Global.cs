namespace SBBCrypt
{
	/// <summary>
	/// Unit globals of SBBCrypt: bcrypt's radix-64 ("./A-Za-z0-9" alphabet, no padding), used
	/// for the salt (16 bytes, 22 characters) and the hash (23 bytes, 31 characters).
	/// </summary>
	public class __Global
	{
		const string Alphabet = "./ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

		public static string Base64Encode(byte[] Data)
		{
			int len = Data == null ? 0 : Data.Length;
			System.Text.StringBuilder sb = new System.Text.StringBuilder((len * 4 + 2) / 3);
			for (int i = 0; i < len; i += 3)
			{
				int c1 = Data[i];
				sb.Append(Alphabet[c1 >> 2]);
				c1 = (c1 & 0x03) << 4;
				if (i + 1 >= len)
				{
					sb.Append(Alphabet[c1]);
					break;
				}
				int c2 = Data[i + 1];
				sb.Append(Alphabet[c1 | (c2 >> 4)]);
				c1 = (c2 & 0x0F) << 2;
				if (i + 2 >= len)
				{
					sb.Append(Alphabet[c1]);
					break;
				}
				c2 = Data[i + 2];
				sb.Append(Alphabet[c1 | (c2 >> 6)]);
				sb.Append(Alphabet[c2 & 0x3F]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Decodes up to the first character outside the alphabet; 22 characters give the
		/// 16-byte salt.
		/// </summary>
		public static byte[] Base64Decode(string Text)
		{
			System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();
			int len = Text == null ? 0 : Text.Length;
			int bits = 0, acc = 0;
			for (int i = 0; i < len; i++)
			{
				int v = Alphabet.IndexOf(Text[i]);
				if (v < 0)
					break;
				acc = (acc << 6) | v;
				bits += 6;
				if (bits >= 8)
				{
					bits -= 8;
					result.Add((byte)(acc >> bits));
					acc &= (1 << bits) - 1;
				}
			}
			// bcrypt carries a 16-byte salt in 22 characters (132 bits), so trailing bits are dropped.
			return result.ToArray();
		}
	}
}
