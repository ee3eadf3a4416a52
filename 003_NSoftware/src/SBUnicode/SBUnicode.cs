/*
 * Converts .NET strings to and from UTF-8 and UTF-16 little-endian byte arrays. A null string maps
 * to an empty array, and null or empty bytes map to an empty string. The default charset starts as
 * "utf-8", and SetDefCharset stores any value unchanged.
 */
using System;
using System.Text;
using SBStrUtils;
using SBUtils;

namespace SBUnicode
{
	public class TElUnicodeConverter : TElStringConverter
	{
		// this class encodes data into UTF-8 and decodes data from UTF-8
		
		protected internal override void SetDefCharset(string Value)
		{
			FDefCharset = Value;
		}

		public TElUnicodeConverter()
		{
			FDefCharset = "utf-8";
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override Byte[] StrToUtf8(string Source)
		{
			Byte[] Result;
			if (Source == null)
				Result = new byte[] { };
			else
				Result = Encoding.UTF8.GetBytes(Source);
			return Result;
		} // StrToUtf8
		
		
		public override string Utf8ToStr(Byte[] Source)
		{
			string Result;
			if (Source?.Length > 0)
				Result = Encoding.UTF8.GetString(Source, 0, Source.Length);
			else
				Result = "";
			return Result;
		} // Utf8ToStr
		
		/// <summary>
		/// Encoding.Unicode gives UTF-16 little-endian without a byte order mark, so "A" becomes
		/// the bytes 0x41, 0x00.
		/// </summary>
		public override Byte[] StrToWideStr(string Source)
		{
			Byte[] Result;
			if (Source == null)
				Result = new byte[]{};
			else
				Result = Encoding.Unicode.GetBytes(Source);
			return Result;
		} // StrToWideStr
		
		
		public override string WideStrToStr(Byte[] Source)
		{
			string Result;
			if (Source?.Length > 0)
				Result = Encoding.Unicode.GetString(Source, 0, Source.Length);
			else
				Result = "";
			return Result;
		} // WideStrToStr
	} // TElUnicodeConverter

	public class Unit : __Global
	{
		public Unit()
		{
		}
	} // Unit
} // SBUnicode
