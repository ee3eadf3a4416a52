using System;

namespace SBXMLCharsets
{
	/// <summary>
	/// Output side of the string codec: written chars go into the string buffer at the current
	/// position (the buffer grows as needed) instead of through a byte charset, so Data reads back
	/// exactly what the writer produced.
	/// </summary>
	public partial class TElXMLStringCodec
	{
		private void PutChar(char c)
		{
			int len = (fBuffer == null ? 0 : fBuffer.Length);
			if (fPosition >= len)
			{
				int newLen = (len < 16 ? 16 : len * 2);
				while (newLen <= fPosition)
					newLen *= 2;
				Array.Resize(ref fBuffer, newLen);
			}
			fBuffer[fPosition] = c;
			fPosition++;
			if (fPosition > fSize)
				fSize = fPosition;
		}

		public override void WriteChar(char c)
		{
			PutChar(c);
		}

		/// <summary>
		/// A text element is one code point, given as one char or as a surrogate pair.
		/// </summary>
		public override void WriteTextElement(string s)
		{
			if (s == null)
				return;
			for (int i = 0; i < s.Length; i++)
				PutChar(s[i]);
		}
	}
}
