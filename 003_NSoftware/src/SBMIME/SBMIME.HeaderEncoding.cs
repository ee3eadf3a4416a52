using System;

namespace SBMIME
{
	public partial class __Global
	{
		/// <summary>True when S has the addr-spec shape local@domain (something on both sides of one '@').</summary>
		public static bool IsEmail(string S)
		{
			if (string.IsNullOrEmpty(S))
				return false;
			int at = S.LastIndexOf('@');
			return at > 0 && at < S.Length - 1;
		}

		/// <summary>
		/// Writes header text as RFC 2047 encoded words ("=?charset?B?...?=" or "=?charset?Q?...?="),
		/// each at most 75 characters and split only between characters, folded with CRLF and a
		/// space unless long lines are allowed. Base64 unless quoted-printable is asked for; with
		/// automatic choice, text that needs no encoding goes out as it is (Encode8bit). The text is
		/// converted to Charset one character at a time by Conv; a character that cannot be
		/// converted becomes '?' and makes the result 1.
		/// </summary>
		internal static int Encode(ref byte[] sResult, SBMIMEStream.TWideStringMIMEStream smWideStr, string Charset, TElConverter Conv, TElHeaderEncoding Encoding, bool AllowLongHeaderLines)
		{
			if ((Encoding == TElHeaderEncoding.heAutoDetect) && !IsEncodingRequired(smWideStr.WideData))
				return Encode8bit(ref sResult, smWideStr, Charset, Conv, AllowLongHeaderLines);
			bool q = Encoding == TElHeaderEncoding.heQuotedPrintable;
			string head = "=?" + Charset + (q ? "?Q?" : "?B?");
			int room = 75 - head.Length - 2;
			int result = 0;
			System.Collections.Generic.List<byte[]> words = new System.Collections.Generic.List<byte[]>();
			System.IO.MemoryStream raw = new System.IO.MemoryStream();
			int used = 0;
			SBMIMEStream.TAnsiStringMIMEStream asAnsiStr = new SBMIMEStream.TAnsiStringMIMEStream(1);
			try
			{
				while (smWideStr.SizePos() > 0)
				{
					byte[] chBytes;
					asAnsiStr.Clear(asAnsiStr.Size);
					if (Conv.Convert(smWideStr, asAnsiStr, 4, 1))
						chBytes = asAnsiStr.AnsiData ?? SBUtils.__Global.EmptyArray();
					else
					{
						result = 1;
						chBytes = new byte[] { 63 };
					}
					int cost = q ? QEncodedLength(chBytes) : 0;
					int total = q ? used + cost : ((int)raw.Length + chBytes.Length + 2) / 3 * 4;
					if (total > room && raw.Length > 0)
					{
						words.Add(EncodedWord(head, raw.ToArray(), q));
						raw.SetLength(0);
						used = 0;
					}
					raw.Write(chBytes, 0, chBytes.Length);
					used += cost;
				}
				if (raw.Length > 0)
					words.Add(EncodedWord(head, raw.ToArray(), q));
			}
			finally
			{
				object ObjToFree = asAnsiStr;
				SBUtils.__Global.FreeAndNil(ref ObjToFree);
			}
			for (int i = 0; i < words.Count; i++)
			{
				if (i > 0)
					sResult = SBStrUtils.__Global.SBConcatAnsiStrings(sResult, AllowLongHeaderLines ? new byte[] { 32 } : SBConstants.__Global.CRLFSPACEByteArray);
				sResult = SBStrUtils.__Global.SBConcatAnsiStrings(sResult, words[i]);
			}
			return result;
		}

		private static bool IsQPlain(byte b)
		{
			// RFC 2047 5(3): letters, digits and "!*+-/" stand for themselves in a phrase.
			return (b >= 48 && b <= 57) || (b >= 65 && b <= 90) || (b >= 97 && b <= 122) || b == 33 || b == 42 || b == 43 || b == 45 || b == 47;
		}

		private static int QEncodedLength(byte[] Data)
		{
			int n = 0;
			foreach (byte b in Data)
				n += (IsQPlain(b) || b == 32) ? 1 : 3;
			return n;
		}

		private static byte[] EncodedWord(string Head, byte[] Data, bool Q)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(Head);
			if (Q)
			{
				foreach (byte b in Data)
				{
					if (b == 32)
						sb.Append('_');
					else if (IsQPlain(b))
						sb.Append((char)b);
					else
						sb.Append('=').Append(b.ToString("X2"));
				}
			}
			else
				sb.Append(System.Convert.ToBase64String(Data));
			sb.Append("?=");
			return SBUtils.__Global.BytesOfString(sb.ToString());
		}

		/// <summary>S put in double quotes (with '"' and '\' escaped) when it holds characters a header atom cannot carry; otherwise S itself.</summary>
		public static string Enquote(string S)
		{
			string Result = S;
			SetInQuotationMarks(ref Result);
			return Result;
		}
	}

	/// <summary>Field index values for TElMessageHeader.GetField: hfkCustom picks the first field of the name.</summary>
	public static class TElHeaderFieldKind
	{
		public const int hfkCustom = 0;
	}

	/// <summary>Result codes of the message-part handlers.</summary>
	public static class CONST_SBMIMEERR
	{
		public const int SBMIMEERR_OK = __Global.EL_OK;
	}
}

namespace SBBeansUtils
{
	public class __Global
	{
		/// <summary>True for the characters an unquoted local part may hold: RFC 5322 atext and the '.' between atoms.</summary>
		public static bool IsValidForAtom(char C)
		{
			return (C >= 'a' && C <= 'z') || (C >= 'A' && C <= 'Z') || (C >= '0' && C <= '9')
				|| "!#$%&'*+-/=?^_`{|}~.".IndexOf(C) >= 0;
		}
	}
}

namespace SBChSConv
{
	public partial class TPlConverter
	{
		/// <summary>A converter between the charsets named (as CreateCharset knows them).</summary>
		public TPlConverter(string SrcCharset, string DstCharset) : this(__Global.CreateCharset(SrcCharset), __Global.CreateCharset(DstCharset))
		{
		}
	}

	public partial class __Global
	{
		private static TPlAnsiStringStreamPool G_AnsiStringStreamPool;
		private static TPlWideStringStreamPool G_WideStringStreamPool;
		private static readonly object G_StringStreamPoolLock = new object();

		/// <summary>The shared pool of Ansi string streams the converters borrow from (made on first use).</summary>
		internal static TPlAnsiStringStreamPool GetAnsiStringStreamPool()
		{
			lock (G_StringStreamPoolLock)
			{
				if (G_AnsiStringStreamPool == null)
					G_AnsiStringStreamPool = new TPlAnsiStringStreamPool();
				return G_AnsiStringStreamPool;
			}
		}

		/// <summary>The shared pool of wide string streams the converters borrow from (made on first use).</summary>
		internal static TPlWideStringStreamPool GetWideStringStreamPool()
		{
			lock (G_StringStreamPoolLock)
			{
				if (G_WideStringStreamPool == null)
					G_WideStringStreamPool = new TPlWideStringStreamPool();
				return G_WideStringStreamPool;
			}
		}
	}
}
