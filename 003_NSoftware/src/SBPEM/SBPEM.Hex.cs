namespace SBPEM
{
	public partial class __Global
	{
		/// <summary>
		/// Hex text (as in a PEM DEK-Info IV) to its bytes. Reading stops at the first character
		/// that is not a hex digit; an odd trailing digit is ignored.
		/// </summary>
		internal static byte[] HexBufferToBuffer(byte[] Buffer)
		{
			int Len = 0;
			while (Buffer != null && Len < Buffer.Length && System.Uri.IsHexDigit((char)Buffer[Len]))
				Len++;
			byte[] Result = new byte[Len / 2];
			for (int i = 0; i < Result.Length; i++)
				Result[i] = (byte)((System.Uri.FromHex((char)Buffer[2 * i]) << 4) | System.Uri.FromHex((char)Buffer[2 * i + 1]));
			return Result;
		}
	}
}
