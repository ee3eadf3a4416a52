/*
 * Converts strings to bytes and back through .NET's System.Text.Encoding, replacing the base
 * converter's conversion methods, which all throw. StrToUtf8 and Utf8ToStr use UTF-8, StrToWideStr
 * and WideStrToStr use UTF-16, and null or empty input gives an empty array or string. EncodeStr
 * and DecodeStr choose an encoding by name, with UTF-8 as the fallback.
 */
using System;
using SBBaseClasses;
using SBUtils;

namespace SBStrUtils
{
	public class Unit : __Global
	{
	}

	public class TElPlatformStringConverter : TElStringConverter
	{
    
    /// <summary>
    /// Unlike the base version, which throws, this only stores the name for DefCharset to return;
    /// it is not checked against known encodings.
    /// </summary>
    protected internal override void SetDefCharset(string Value)
    {
      FDefCharset = Value;
    }

		public TElPlatformStringConverter() : base()
		{
		}

		public override byte[] StrToUtf8(string Source)
		{
      if (!((Source != null) && (Source != "")))
      {
        return SBUtils.Unit.EmptyArray();
      }
      return System.Text.Encoding.UTF8.GetBytes(Source);
		}

		public override string Utf8ToStr(byte[] Source)
		{
      if (!((Source != null) && (Source.Length > 0)))
      {
        return "";
      }
      return System.Text.Encoding.UTF8.GetString(Source, 0, Source.Length);
		}

		/// <summary>
		/// Encoding.Unicode writes two bytes per char, low byte first and with no byte-order mark,
		/// so "AB" becomes the four bytes 41 00 42 00.
		/// </summary>
		public override byte[] StrToWideStr(string Source)
		{
      if (!((Source != null) && (Source.Length > 0)))
      {
        return SBUtils.Unit.EmptyArray();
      }
      return System.Text.Encoding.Unicode.GetBytes(Source);
		}

		public override string WideStrToStr(byte[] Source)
		{
      if (!((Source != null) && (Source.Length > 0)))
      {
        return "";
      }
      return System.Text.Encoding.Unicode.GetString(Source, 0, Source.Length);
		}
    
    public byte[] EncodeStr(string Source, string Encoding)
    {
      var enc = default(System.Text.Encoding);
      // An empty name means UTF-8 without a lookup.
      if (Encoding == "")
      {
        enc = System.Text.Encoding.UTF8;
      }
      else
      {
        try
        {
          enc = System.Text.Encoding.GetEncoding(Encoding);
        }
        catch (Exception E)
        {
          if (SBBaseClasses.Unit.DefaultExceptionHandler(E, InternalObjectID))
            throw;
          enc = System.Text.Encoding.UTF8;
        }
      }
      return Source != null ? enc.GetBytes(Source) : SBUtils.Unit.EmptyArray();
    }
   
    public string DecodeStr(byte[] Source, string Encoding)
    {
      var enc = default(System.Text.Encoding);
      if (Encoding == "")
      {
        enc = System.Text.Encoding.UTF8;
      }
      else
      {
        try
        {
          // This uses the same lookup and fallback as EncodeStr, so an unknown name either throws
          // or decodes the bytes as UTF-8.
          enc = System.Text.Encoding.GetEncoding(Encoding);
        }
        catch (Exception E)
        {
          if (SBBaseClasses.Unit.DefaultExceptionHandler(E, InternalObjectID))
            throw;
          enc = System.Text.Encoding.UTF8;
        }
      }
      // A null Source gives an empty string.
      return Source != null ? enc.GetString(Source, 0, Source.Length) : "";
    }
    
	}

}
