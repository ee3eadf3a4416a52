using System;
using System.IO;

/// <summary>
/// Stream and error helpers of the glue classes: file streams for input (e), output (d) and read/write work
/// files (c), memory streams over byte arrays and back, and the wrappers that turn any failure into the core
/// exception (sbx200n), keeping a library error's code.
/// </summary>
public static partial class sbx200ki
{
	// ---- errors ----

	/// <summary>Raises the failure as the core exception: a core exception as it is, any other wrapped with its message.</summary>
	public static void a(Exception A_0)
	{
		if (A_0 is nsoftware.SecureBlackbox.sbx200n) throw A_0;
		throw new nsoftware.SecureBlackbox.sbx200n(A_0);
	}

	/// <summary>Raises the failure as the core exception with the context text before its message.</summary>
	public static void a(Exception A_0, string A_1)
	{
		int code = -1;
		if (A_0 is nsoftware.SecureBlackbox.sbx200n n) code = n.a();
		else if (A_0 is global::SBBaseClasses.ESecureBlackboxError se) code = se.ErrorCode;
		string message = A_0 == null ? A_1 : A_1 + ": " + A_0.Message;
		throw new nsoftware.SecureBlackbox.sbx200n(A_0, code, message);
	}

	/// <summary>Raises the core exception with the given code and text, the failure as its inner exception.</summary>
	public static void a(Exception A_0, int A_1, string A_2)
	{
		throw new nsoftware.SecureBlackbox.sbx200n(A_0, A_1, A_2);
	}

	// ---- streams ----

	/// <summary>Creates (or empties) a work file for reading and writing.</summary>
	public static Stream c(string A_0)
	{
		return new FileStream(A_0, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
	}

	/// <summary>Creates (or empties) an output file.</summary>
	public static Stream d(string A_0)
	{
		return new FileStream(A_0, FileMode.Create, FileAccess.Write, FileShare.Read);
	}

	/// <summary>Opens an input file for reading.</summary>
	public static Stream e(string A_0)
	{
		return new FileStream(A_0, FileMode.Open, FileAccess.Read, FileShare.Read);
	}

	/// <summary>
	/// A memory stream holding a copy of the bytes (null reads as empty), writable and growable: the Office cores open
	/// a document on it as their work stream and save the document back into it.
	/// </summary>
	public static Stream b(byte[] A_0)
	{
		MemoryStream result = new MemoryStream();
		if (A_0 != null)
			result.Write(A_0, 0, A_0.Length);
		result.Position = 0;
		return result;
	}

	/// <summary>A memory stream over the bytes (null reads as empty).</summary>
	public static Stream a(byte[] A_0)
	{
		return new MemoryStream(A_0 ?? new byte[0], false);
	}

	/// <summary>The whole content of the stream (from its start when it can seek).</summary>
	public static byte[] b(Stream A_0)
	{
		if (A_0 == null) return new byte[0];
		if (A_0 is MemoryStream ms) return ms.ToArray();
		if (A_0.CanSeek) A_0.Position = 0;
		MemoryStream copy = new MemoryStream();
		A_0.CopyTo(copy);
		return copy.ToArray();
	}

	public static byte[] a(Stream A_0)
	{
		return b(A_0);
	}

	/// <summary>The content of the file.</summary>
	public static byte[] a(string A_0)
	{
		return File.ReadAllBytes(A_0);
	}
}
