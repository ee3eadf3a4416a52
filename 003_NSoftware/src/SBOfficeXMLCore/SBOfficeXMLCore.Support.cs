namespace SBOfficeXMLCore
{
	/// <summary>
	/// Other names of the relationship target modes (TSBOfficeOpenXMLTargetMode).
	/// </summary>
	public static class TSBOfficeXMLTargetMode
	{
		public const TSBOfficeOpenXMLTargetMode xtmInternal = TSBOfficeOpenXMLTargetMode.Internal;
		public const TSBOfficeOpenXMLTargetMode xtmExternal = TSBOfficeOpenXMLTargetMode.External;
	}

	public static class TSBOfficeXMLRelationshipTargetMode
	{
		public const TSBOfficeOpenXMLTargetMode Internal = TSBOfficeOpenXMLTargetMode.Internal;
		public const TSBOfficeOpenXMLTargetMode External = TSBOfficeOpenXMLTargetMode.External;
	}

	public static class TElOfficeOpenXMLRelationshipTargetMode
	{
		public const TSBOfficeOpenXMLTargetMode Internal = TSBOfficeOpenXMLTargetMode.Internal;
		public const TSBOfficeOpenXMLTargetMode External = TSBOfficeOpenXMLTargetMode.External;
	}
}

namespace SBOffice
{
	public static class TRelTargetMode
	{
		public const SBOfficeXMLCore.TSBOfficeOpenXMLTargetMode tmInternal = SBOfficeXMLCore.TSBOfficeOpenXMLTargetMode.Internal;
		public const SBOfficeXMLCore.TSBOfficeOpenXMLTargetMode tmExternal = SBOfficeXMLCore.TSBOfficeOpenXMLTargetMode.External;
	}
}

namespace SBOfficeSecurity
{
	/// <summary>
	/// Flags of the binary-document EncryptionHeader: CryptoAPI encryption (0x04), document
	/// properties left unencrypted (0x08), external provider (0x10), AES (0x20).
	/// </summary>
	public enum TEncryptionHeaderFlags : uint
	{
		efCryptoAPI = 0x04,
		efDocProps = 0x08,
		efExternal = 0x10,
		efAES = 0x20,
	}
}

namespace SBOfficeXMLCore
{
	using System;
	using SBXMLCore;

	/// <summary>
	/// Base of the Office Open XML parts mapped to DOM elements; it tracks unsaved changes.
	/// Clear resets the flag, so a freshly loaded element starts out unmodified.
	/// </summary>
	public abstract class TElOfficeOpenXMLElement : TElXMLCustomElement
	{
		protected internal bool FModified;

		protected TElOfficeOpenXMLElement() : base()
		{
			FModified = false;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		protected virtual bool GetIsModified()
		{
			return FModified;
		}

		protected virtual void SetIsModified(bool Value)
		{
			FModified = Value;
		}

		public override void Clear()
		{
			base.Clear();
			FModified = false;
		}

		public bool IsModified
		{
			get
			{
				return GetIsModified();
			}
			set
			{
				SetIsModified(value);
			}
		}
	}
}

namespace SBOfficeXMLCore
{
	public partial class __Global
	{
		/// <summary>
		/// Brings a part URI to its normal form: backslashes become '/', the name starts with one
		/// '/', empty and "." segments go, and ".." removes the segment before it, so
		/// "/word/theme/../media/a.png" gives "/word/media/a.png". Case is kept (ComparePartURI
		/// ignores it).
		/// </summary>
		public static string NormalizePartURI(string URI)
		{
			if (string.IsNullOrEmpty(URI))
				return "/";
			string[] Parts = URI.Replace('\\', '/').Split('/');
			System.Collections.Generic.List<string> Kept = new System.Collections.Generic.List<string>();
			foreach (string Part in Parts)
			{
				if (Part.Length == 0 || Part == ".")
					continue;
				if (Part == "..")
				{
					if (Kept.Count > 0)
						Kept.RemoveAt(Kept.Count - 1);
					continue;
				}
				Kept.Add(Part);
			}
			return "/" + string.Join("/", Kept);
		}
	}
}

namespace SBOfficeBinaryCore
{
	public partial class __Global
	{
		/// <summary>
		/// Time values of the signature structures keep the two 32-bit halves of the FILETIME in
		/// swapped order (high part first); swapping twice gives the value back.
		/// </summary>
		public static long SwapTimeEncoding(long Value)
		{
			ulong V = (ulong)Value;
			return (long)((V << 32) | (V >> 32));
		}

		/// <summary>
		/// Little-endian signed reads: bytes 01 00 00 00 give 1.
		/// </summary>
		public static int BufferToInt32(byte[] Buffer, int Index)
		{
			return Buffer[Index] | (Buffer[Index + 1] << 8) | (Buffer[Index + 2] << 16) | (Buffer[Index + 3] << 24);
		}

		public static long BufferToInt64(byte[] Buffer, int Index)
		{
			return (long)(uint)BufferToInt32(Buffer, Index) | ((long)BufferToInt32(Buffer, Index + 4) << 32);
		}
	}
}

namespace SBOfficeBinaryCore
{
/// <summary>
/// Stream reads of the binary structures, the counterparts of the writes in
/// SBOfficeBinaryCore.net.cs: little-endian integers, the version pair, and length-prefixed or
/// zero-terminated UTF-16 strings. A short read raises EElOfficeReadError.
/// </summary>
public abstract partial class TElOfficeBinaryObject
{
	private byte[] ReadExact(System.IO.Stream Stream, int Count)
	{
		byte[] Buf = new byte[Count];
		int Total = 0;
		while (Total < Count)
		{
			int N = Stream.Read(Buf, Total, Count - Total);
			if (N <= 0)
				throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
			Total += N;
		}
		return Buf;
	}

	protected ushort ReadUInt16(System.IO.Stream Stream)
	{
		byte[] B = ReadExact(Stream, 2);
		return (ushort)(B[0] | (B[1] << 8));
	}

	protected uint ReadUInt32(System.IO.Stream Stream)
	{
		byte[] B = ReadExact(Stream, 4);
		return (uint)(B[0] | (B[1] << 8) | (B[2] << 16) | (B[3] << 24));
	}

	protected int ReadInt32(System.IO.Stream Stream)
	{
		return (int)ReadUInt32(Stream);
	}

	protected long ReadInt64(System.IO.Stream Stream)
	{
		uint Lo = ReadUInt32(Stream);
		uint Hi = ReadUInt32(Stream);
		return (long)(((ulong)Hi << 32) | Lo);
	}

	protected SBOfficeCommon.TSBOfficeVersion ReadVersion(System.IO.Stream Stream)
	{
		SBOfficeCommon.TSBOfficeVersion Result;
		Result.Major = ReadUInt16(Stream);
		Result.Minor = ReadUInt16(Stream);
		return Result;
	}

	/// <summary>
	/// Reads UTF-16 characters up to a zero character (as WriteUnicodeStringPtr writes them).
	/// </summary>
	protected string ReadUnicodeStringPtr(System.IO.Stream Stream)
	{
		System.Text.StringBuilder Sb = new System.Text.StringBuilder();
		ushort C;
		while ((C = ReadUInt16(Stream)) != 0)
			Sb.Append((char)C);
		return Sb.ToString();
	}

	/// <summary>
	/// The counterpart of ReadUnicodeString: the byte length, the UTF-16 bytes, then two zero
	/// bytes when needed to end on a 4-byte boundary.
	/// </summary>
	protected void WriteUnicodeString(System.IO.Stream Stream, string Value)
	{
		byte[] Buf = System.Text.Encoding.Unicode.GetBytes(Value ?? "");
		WriteInt32(Stream, Buf.Length);
		Stream.Write(Buf, 0, Buf.Length);
		if ((Buf.Length & 2) > 0)
			GetBytes16(Stream, 0);
	}
}
}

namespace SBOffice
{
	using System;
	using SBXMLCore;

	/// <summary>
	/// The Dublin Core date element (dc:date) of document signatures. Value holds the text as
	/// read or set; ValueUTC converts it from and to a date-time written in DateTimeFormat, with
	/// a "Z" zone when IncludeTimeZone is set and no zone otherwise.
	/// </summary>
	public class TElOfficeXMLDCDate : SBOfficeXMLCore.TElOfficeOpenXMLElement
	{
		private const string DCNamespace = "http://purl.org/dc/elements/1.1/";
		private string FValue;
		private SBXMLUtils.TSBXMLDateTimeFormat FDateTimeFormat;
		private bool FIncludeTimeZone;

		public TElOfficeXMLDCDate() : base()
		{
			FValue = SBXMLDefs.__Global.EmptyXMLString;
			FDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;
			FIncludeTimeZone = true;
		}

		public override void Clear()
		{
			base.Clear();
			FValue = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();
			if (Element == null)
				throw new SBOfficeCommon.EElOfficeXMLParseError(734211, "No XML element available");
			if (Element.LocalName != "date" || Element.NamespaceURI != DCNamespace)
				throw new SBOfficeCommon.EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;
			FValue = SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
				throw new SBOfficeCommon.EElOfficeXMLError(734212, "No XML document available");
			TElXMLDOMElement Result = Document.CreateElementNS(DCNamespace, "date");
			FXMLElement = Result;
			TElXMLCustomFormatter.AppendText(Formatter, Result, FValue, 0);
			return Result;
		}

		public string Value
		{
			get { return FValue; }
			set
			{
				FValue = value;
				FModified = true;
			}
		}

		public DateTime ValueUTC
		{
			get { return SBXMLUtils.__Global.XMLStringToDateTime(FValue); }
			set
			{
				FValue = SBXMLUtils.__Global.DateTimeToXMLString(value, FDateTimeFormat, FIncludeTimeZone ? 0 : SBXMLUtils.__Global.SB_XML_DATETIME_SKIP_TIMEZONE);
				FModified = true;
			}
		}

		public SBXMLUtils.TSBXMLDateTimeFormat DateTimeFormat
		{
			get { return FDateTimeFormat; }
			set { FDateTimeFormat = value; }
		}

		public bool IncludeTimeZone
		{
			get { return FIncludeTimeZone; }
			set { FIncludeTimeZone = value; }
		}
	}
}

namespace SBOfficeBinaryCore
{
	public partial class TElOfficePowerPointRecordHeader
	{
		/// <summary>
		/// Writes the header as LoadFromStream reads it: version in the low 4 bits and instance in
		/// the high 12 bits of the first 16-bit value, then the type and the length.
		/// </summary>
		public override void SaveToStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeWriteError(733956, "No Stream Available");
			GetBytes16(Stream, (ushort)((FRecordInstance << 4) | (FRecordVersion & 15)));
			GetBytes16(Stream, FRecordType);
			GetBytes32(Stream, FRecordLength);
		}
	}
}

namespace SBOfficeXMLCore
{
	public partial class __Global
	{
		/// <summary>
		/// The reverse of EncodeXMLNameSimple: every "_xHHHH_" (or "_xHHHHHHHH_" for a surrogate
		/// pair) becomes the UTF-16 units it holds, so "a_x0020_b" gives "a b". Other text is
		/// kept as it is.
		/// </summary>
		public static string DecodeXMLName(string Str)
		{
			if (string.IsNullOrEmpty(Str))
				return Str ?? "";
			System.Text.StringBuilder Builder = new System.Text.StringBuilder(Str.Length);
			int i = 0;
			while (i < Str.Length)
			{
				if (Str[i] == '_' && i + 1 < Str.Length && Str[i + 1] == 'x')
				{
					int End = Str.IndexOf('_', i + 2);
					int Digits = End - i - 2;
					if (End > 0 && (Digits == 4 || Digits == 8) && IsHex(Str, i + 2, Digits))
					{
						for (int k = 0; k < Digits; k += 4)
							Builder.Append((char)System.Convert.ToUInt16(Str.Substring(i + 2 + k, 4), 16));
						i = End + 1;
						continue;
					}
				}
				Builder.Append(Str[i]);
				i++;
			}
			return Builder.ToString();
		}

		private static bool IsHex(string Str, int Start, int Count)
		{
			for (int k = Start; k < Start + Count; k++)
				if (!System.Uri.IsHexDigit(Str[k]))
					return false;
			return true;
		}
	}
}

namespace SBXMLUtils
{
	public partial class __Global
	{
		/// <summary>
		/// The reverse of ConvertIRIToURI: runs of "%HH" escapes that form UTF-8 become the
		/// characters they encode, so "%C3%A9" gives "é"; escapes that are not valid UTF-8, and
		/// the rest of the text, are kept as they are.
		/// </summary>
		public static string ConvertURIToIRI(string URI)
		{
			if (string.IsNullOrEmpty(URI) || URI.IndexOf('%') < 0)
				return URI ?? "";
			System.Text.StringBuilder Builder = new System.Text.StringBuilder(URI.Length);
			System.Text.Encoding Strict = new System.Text.UTF8Encoding(false, true);
			int i = 0;
			while (i < URI.Length)
			{
				if (URI[i] == '%')
				{
					int j = i;
					System.Collections.Generic.List<byte> Bytes = new System.Collections.Generic.List<byte>();
					while (j + 2 < URI.Length && URI[j] == '%' && System.Uri.IsHexDigit(URI[j + 1]) && System.Uri.IsHexDigit(URI[j + 2]))
					{
						Bytes.Add(System.Convert.ToByte(URI.Substring(j + 1, 2), 16));
						j += 3;
					}
					if (Bytes.Count > 0)
					{
						try
						{
							string Decoded = Strict.GetString(Bytes.ToArray());
							bool Printable = true;
							foreach (char C in Decoded)
								if (C < 128)
									Printable = false;
							if (Printable)
							{
								Builder.Append(Decoded);
								i = j;
								continue;
							}
						}
						catch (System.ArgumentException)
						{
						}
						Builder.Append(URI, i, j - i);
						i = j;
						continue;
					}
				}
				Builder.Append(URI[i]);
				i++;
			}
			return Builder.ToString();
		}
	}
}
