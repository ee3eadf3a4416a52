using System;

namespace SecureBlackbox
{
	/// <summary>The helpers the readable CAdES verifier calls, on the glue's (sbx200jo) conversions and raisers.</summary>
	public static partial class ComponentUtils
	{
		/// <summary>True for a null or empty text (no file name given).</summary>
		public static bool IsBlank(string value)
		{
			return sbx200jo.y(value);
		}

		/// <summary>Raises the component error with its code and text.</summary>
		public static void RaiseError(int code, string message)
		{
			throw new sbx200n(code, message);
		}

		/// <summary>Releases the object (disposes it when disposable) and clears the reference.</summary>
		public static void FreeAndNil(ref object obj)
		{
			sbx200jo.a(ref obj);
		}

		/// <summary>The time as ISO 8601 (XML dateTime) text; the empty time gives "".</summary>
		public static string DateTimeToXMLString(DateTime value)
		{
			return sbx200jo.d(value);
		}

		/// <summary>The time in ISO 8601 (XML dateTime) text; "" gives the empty time.</summary>
		public static DateTime XMLStringToDateTime(string value)
		{
			return sbx200jo.w(value);
		}

		/// <summary>Upper-case hexadecimal of a byte range.</summary>
		public static string BytesToHex(byte[] data, int offset, int count)
		{
			return sbx200jo.b(data, offset, count);
		}

		public static string IntToStr(int value)
		{
			return sbx200jo.a(value);
		}

		/// <summary>Index of a text's first character (texts are 0-based here).</summary>
		public static int StringStartOffset()
		{
			return sbx200jo.k();
		}

		/// <summary>The count characters of the text from the index on (cut at its end).</summary>
		public static string ExtractFrom(string value, int index, int count)
		{
			return sbx200jo.a(value, index, count);
		}
	}
}
