using System;
using System.IO;
using SBASN1Tree;

namespace SBAuthenticode
{
	public partial class TElAuthenticodeChecksum
	{
		private void AddWord(uint Word)
		{
			FCurrent += Word;
			FCurrent = (FCurrent & 0xffff) + (FCurrent >> 16);
		}

		/// <summary>
		/// Adds Size octets of Buffer to the PE image checksum: a one's-complement style sum of
		/// little-endian 16-bit words with the carry folded back; an odd last octet waits in FBuffer
		/// for the next call (Finish adds it as it stands).
		/// </summary>
		public void Update(byte[] Buffer, int Offset, int Size)
		{
			int i = Offset;
			int end = Offset + Size;
			if (FBufferUsed && i < end)
			{
				AddWord((uint)(FBuffer | (Buffer[i] << 8)));
				FBuffer = 0;
				FBufferUsed = false;
				i++;
			}
			for (; i + 1 < end; i += 2)
				AddWord((uint)(Buffer[i] | (Buffer[i + 1] << 8)));
			if (i < end)
			{
				FBuffer = Buffer[i];
				FBufferUsed = true;
			}
		}
	}

	public partial class TElAuthenticodeManager
	{
		/// <summary>Moves Stream Count octets forward without reading them.</summary>
		protected internal static void StreamSkip(Stream Stream, long Count)
		{
			Stream.Seek(Count, SeekOrigin.Current);
		}
	}

	public static partial class __Global
	{
		/// <summary>The little-endian 32-bit number at Offset (PE/WIN_CERTIFICATE fields).</summary>
		internal static uint BytesToUInt32(byte[] Buffer, int Offset)
		{
			return (uint)(Buffer[Offset] | (Buffer[Offset + 1] << 8) | (Buffer[Offset + 2] << 16) | (Buffer[Offset + 3] << 24));
		}
	}

	public partial class TElAuthenticodeSignature
	{
		/// <summary>
		/// SpcSpOpusInfo ::= SEQUENCE { programName [0] EXPLICIT SpcString OPTIONAL, moreInfo [1] EXPLICIT
		/// SpcLink OPTIONAL }: the description as unicode [0] IMPLICIT BMPString and the URL as url [0]
		/// IMPLICIT IA5String, each only when set (what LoadOpusInfo reads back).
		/// </summary>
		protected internal byte[] FormatOpusInfo()
		{
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Tag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				if (!string.IsNullOrEmpty(FDescription))
				{
					TElASN1ConstrainedTag Name = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
					Name.TagId = SBASN1Tree.__Global.SB_ASN1_A0;
					TElASN1SimpleTag Str = (TElASN1SimpleTag)Name.GetField(Name.AddField(false));
					Str.TagId = SBASN1Tree.__Global.SB_ASN1_A0_PRIMITIVE;
					Str.Content = System.Text.Encoding.BigEndianUnicode.GetBytes(FDescription);
				}
				if (!string.IsNullOrEmpty(FURL))
				{
					TElASN1ConstrainedTag Info = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
					Info.TagId = SBASN1Tree.__Global.SB_ASN1_A1;
					TElASN1SimpleTag Url = (TElASN1SimpleTag)Info.GetField(Info.AddField(false));
					Url.TagId = SBASN1Tree.__Global.SB_ASN1_A0_PRIMITIVE;
					Url.Content = SBUtils.__Global.BytesOfString(FURL);
				}
				byte[] Result = null;
				int Size = 0;
				Tag.SaveToBuffer(ref Result, ref Size);
				SBUtils.__Global.SetLength(ref Result, Size);
				Tag.SaveToBuffer(ref Result, ref Size);
				SBUtils.__Global.SetLength(ref Result, Size);
				return Result;
			}
			finally
			{
				Tag.Free();
			}
		}
	}
}
