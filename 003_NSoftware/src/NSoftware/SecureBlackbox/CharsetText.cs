// InternalError: one more of the component files' names of the core exception (sshclient_ex.cs), as in CoreException.cs.
global using InternalError = nsoftware.SecureBlackbox.sbx200n;

using System;
using System.Text;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The text form of an event argument's byte field (HashB, SignatureB, TextB ...) in the component's Charset: the core
	/// hands its Charset setting to every event args object (sbx200t.ar(), "" unless set). "" or null reads the bytes as
	/// UTF-8; a name the runtime does not know reads them as UTF-8 too, as the library's DecodeStr falls back when its
	/// exception handler swallows the error; null bytes give "".
	/// </summary>
	internal static class CharsetText
	{
		public static string Decode(byte[] data, string charset)
		{
			if (data == null || data.Length == 0)
			{
				return "";
			}
			Encoding enc = Encoding.UTF8;
			if (!string.IsNullOrEmpty(charset))
			{
				try
				{
					enc = Encoding.GetEncoding(charset);
				}
				catch (ArgumentException)
				{
					enc = Encoding.UTF8;
				}
			}
			return enc.GetString(data);
		}
	}

	/// <summary>Name of CharsetText the Dcauthwebserver event args call.</summary>
	internal static class CharsetHelper
	{
		public static string BytesToString(byte[] data, string charset)
		{
			return CharsetText.Decode(data, charset);
		}
	}

	/// <summary>Name of CharsetText the Sshclient event args call.</summary>
	internal static class CharsetDecoder
	{
		public static string GetString(byte[] data, string charset)
		{
			return CharsetText.Decode(data, charset);
		}
	}
}

/// <summary>Name of CharsetText the Dcauth event args call (a(bytes, charset)).</summary>
public static class sbx200e
{
	public static string a(byte[] data, string charset)
	{
		return nsoftware.SecureBlackbox.CharsetText.Decode(data, charset);
	}
}
