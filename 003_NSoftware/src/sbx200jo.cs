using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using nsoftware.SecureBlackbox;

/// <summary>
/// Shared helpers of the glue classes: value conversions for the text-based settings, string and array
/// helpers in the library's 0-based string indexing, by-reference cells for event arguments, file helpers,
/// and the raisers every glue class uses for its errors (all raise sbx200n).
/// </summary>
public static class sbx200jo
{
	// error codes the glue raises with (the families the callers use: 0x100001 bad parameter/index,
	// 0x100003 wrong state, 0x100004 invalid value or object, 0x100008 unsupported)
	const int ErrorBadParameter = 0x100001;
	const int ErrorInvalidValue = 0x100004;
	const int ErrorUnsupported = 0x100008;

	// ---- raisers ----

	/// <summary>Raised by a base-class method that a subclass must provide (CreateNew and the like).</summary>
	public static void a()
	{
		throw new sbx200n(ErrorUnsupported, "The method is not implemented by this class");
	}

	/// <summary>Raised when a list holds an item that cannot be copied.</summary>
	public static void b()
	{
		throw new sbx200n(ErrorInvalidValue, "The list holds an item of an unsupported type");
	}

	/// <summary>Raised by Assign when the source object is of another class.</summary>
	public static void c()
	{
		throw new sbx200n(ErrorInvalidValue, "The source object is of an incompatible type");
	}

	/// <summary>Raised by operations this edition does not support.</summary>
	public static void e()
	{
		throw new sbx200n(ErrorUnsupported, "The operation is not supported");
	}

	/// <summary>Raised where an object would be loaded from a URL.</summary>
	public static void f()
	{
		throw new sbx200n(ErrorUnsupported, "Loading from a URL is not supported");
	}

	public static void a(int A_0, string A_1)
	{
		string where = string.IsNullOrEmpty(A_1) ? "" : " (" + A_1 + ")";
		throw new sbx200n(ErrorBadParameter, "Index out of bounds: " + A_0.ToString(CultureInfo.InvariantCulture) + where);
	}

	public static void b(int A_0, string A_1)
	{
		throw new sbx200n(A_0, A_1);
	}

	public static void a(int A_0, string A_1, object[] A_2)
	{
		throw new sbx200n(A_0, string.Format(CultureInfo.InvariantCulture, A_1, A_2));
	}

	public static void b(string A_0, object[] A_1)
	{
		throw new sbx200n(string.Format(CultureInfo.InvariantCulture, A_0, A_1));
	}

	public static void x(string A_0)
	{
		throw new sbx200n(A_0);
	}

	// ---- object release ----

	/// <summary>Disposes the object (when disposable) and clears the reference.</summary>
	public static void a(ref object A_0)
	{
		object o = A_0;
		A_0 = null;
		if (o is IDisposable d)
			d.Dispose();
	}

	// ---- by-reference cells (one-element arrays handed to event handlers) ----

	public static bool[] b(bool A_0) { return new bool[] { A_0 }; }
	public static int[] c(int A_0) { return new int[] { A_0 }; }
	public static long[] b(long A_0) { return new long[] { A_0 }; }
	public static string[] p(string A_0) { return new string[] { A_0 }; }
	public static bool a(bool[] A_0) { return A_0 != null && A_0.Length > 0 && A_0[0]; }
	public static int a(int[] A_0) { return A_0 != null && A_0.Length > 0 ? A_0[0] : 0; }
	public static long a(long[] A_0) { return A_0 != null && A_0.Length > 0 ? A_0[0] : 0; }
	public static string a(string[] A_0) { return A_0 != null && A_0.Length > 0 ? A_0[0] : ""; }

	// ---- values to text and back ----

	public static string a(int A_0) { return A_0.ToString(CultureInfo.InvariantCulture); }
	public static string a(long A_0) { return A_0.ToString(CultureInfo.InvariantCulture); }
	public static string a(bool A_0) { return A_0 ? "True" : "False"; }

	/// <summary>Upper-case hexadecimal of the value, at least A_1 digits.</summary>
	public static string a(int A_0, int A_1)
	{
		return A_0.ToString("X" + Math.Max(A_1, 1).ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
	}

	public static string c(double A_0) { return A_0.ToString("R", CultureInfo.InvariantCulture); }

	public static double g(string A_0) { return double.Parse(A_0 ?? "", NumberStyles.Float, CultureInfo.InvariantCulture); }

	public static int i(string A_0) { return int.Parse((A_0 ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture); }

	public static long h(string A_0) { return long.Parse((A_0 ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture); }

	/// <summary>The number in the text, or the default when it holds none.</summary>
	public static long a(string A_0, long A_1)
	{
		long r;
		return long.TryParse((A_0 ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : A_1;
	}

	/// <summary>Upper-case hexadecimal of a byte range.</summary>
	public static string b(byte[] A_0, int A_1, int A_2)
	{
		if (A_0 == null || A_2 <= 0) return "";
		StringBuilder sb = new StringBuilder(A_2 * 2);
		for (int k = A_1; k < A_1 + A_2; k++)
			sb.Append(A_0[k].ToString("X2", CultureInfo.InvariantCulture));
		return sb.ToString();
	}

	/// <summary>Bytes of hexadecimal text (white space allowed between digits); other text raises.</summary>
	public static byte[] e(string A_0)
	{
		string s = A_0 ?? "";
		StringBuilder hex = new StringBuilder(s.Length);
		foreach (char c in s)
		{
			if (char.IsWhiteSpace(c)) continue;
			if (!Uri.IsHexDigit(c)) throw new sbx200n(ErrorInvalidValue, "Invalid hexadecimal string");
			hex.Append(c);
		}
		if (hex.Length % 2 != 0) throw new sbx200n(ErrorInvalidValue, "Invalid hexadecimal string");
		byte[] r = new byte[hex.Length / 2];
		for (int k = 0; k < r.Length; k++)
			r[k] = byte.Parse(hex.ToString(2 * k, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		return r;
	}

	public static DateTime g() { return global::SBUtils.__Global.EmptyDateTime(); }

	public static bool e(DateTime A_0) { return A_0 == global::SBUtils.__Global.EmptyDateTime(); }

	/// <summary>ISO 8601 text of the time; the empty time gives "".</summary>
	public static string d(DateTime A_0)
	{
		if (e(A_0)) return "";
		return global::SBUtils.__Global.DateTimeToISO8601Time(A_0, false);
	}

	/// <summary>The time in ISO 8601 text; "" gives the empty time.</summary>
	public static DateTime w(string A_0)
	{
		if (string.IsNullOrWhiteSpace(A_0)) return g();
		return global::SBUtils.__Global.ISO8601TimeToDateTime(A_0);
	}

	// ---- strings (0-based) ----

	public static int k() { return 0; }
	public static int j() { return 1; }
	public static string i() { return ""; }
	public static byte[] h() { return new byte[0]; }
	public static bool y(string A_0) { return string.IsNullOrEmpty(A_0); }
	public static string v(string A_0) { return A_0 == null ? "" : A_0.Trim(); }
	public static string f(string A_0) { return A_0 == null ? "" : A_0.ToLowerInvariant(); }

	/// <summary>Index of A_1 in A_0 (ordinal), -1 when absent.</summary>
	public static int a(string A_0, string A_1)
	{
		if (A_0 == null || A_1 == null) return -1;
		return A_0.IndexOf(A_1, StringComparison.Ordinal);
	}

	public static string a(string A_0, int A_1)
	{
		if (A_0 == null || A_1 >= A_0.Length) return "";
		return A_0.Substring(Math.Max(A_1, 0));
	}

	public static string a(string A_0, int A_1, int A_2)
	{
		if (A_0 == null) return "";
		int start = Math.Max(A_1, 0);
		if (start >= A_0.Length || A_2 <= 0) return "";
		return A_0.Substring(start, Math.Min(A_2, A_0.Length - start));
	}

	/// <summary>Splits at the separator; with A_2 the parts are trimmed and empty ones dropped.</summary>
	public static string[] a(string A_0, char A_1, bool A_2)
	{
		if (string.IsNullOrEmpty(A_0)) return new string[0];
		string[] parts = A_0.Split(A_1);
		if (!A_2) return parts;
		List<string> r = new List<string>(parts.Length);
		foreach (string p in parts)
		{
			string t = p.Trim();
			if (t.Length > 0) r.Add(t);
		}
		return r.ToArray();
	}

	public static string a(string[] A_0, char A_1) { return a(A_0, A_1, 0); }

	/// <summary>Joins the items from index A_2 on with the separator.</summary>
	public static string a(string[] A_0, char A_1, int A_2)
	{
		if (A_0 == null || A_2 >= A_0.Length) return "";
		return string.Join(A_1.ToString(), A_0, Math.Max(A_2, 0), A_0.Length - Math.Max(A_2, 0));
	}

	/// <summary>True for an indexed name such as "Header[2]".</summary>
	public static bool q(string A_0)
	{
		return t(A_0).Length == 2;
	}

	/// <summary>The name part of an indexed name ("Header[2]" gives "Header").</summary>
	public static string s(string A_0)
	{
		string[] p = t(A_0);
		return p.Length == 2 ? p[0] : A_0;
	}

	/// <summary>The index of an indexed name ("Header[2]" gives 2); raises when the index is not a number.</summary>
	public static int r(string A_0)
	{
		string[] p = t(A_0);
		if (p.Length != 2) throw new sbx200n(ErrorBadParameter, "Invalid indexed property name: " + A_0);
		int n;
		if (!int.TryParse(p[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
			throw new sbx200n(ErrorBadParameter, "Invalid property index: " + A_0);
		return n;
	}

	/// <summary>Splits "Name[Index]" into { "Name", "Index" }; a name without a trailing bracket pair gives { name }.</summary>
	public static string[] t(string A_0)
	{
		if (A_0 == null) return new string[0];
		int open = A_0.IndexOf('[');
		if (open > 0 && A_0.Length > open + 1 && A_0[A_0.Length - 1] == ']')
			return new string[] { A_0.Substring(0, open), A_0.Substring(open + 1, A_0.Length - open - 2) };
		return new string[] { A_0 };
	}

	/// <summary>Reads a page list such as "0,2,4-6" into its indexes, in the order given; items that are not numbers are skipped.</summary>
	public static int[] u(string A_0)
	{
		List<int> r = new List<int>();
		foreach (string item in a(A_0 ?? "", ',', true))
		{
			int dash = item.IndexOf('-', 1);
			int from, to;
			if (dash > 0)
			{
				if (int.TryParse(item.Substring(0, dash).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out from)
					&& int.TryParse(item.Substring(dash + 1).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out to))
				{
					for (int n = from; n <= to; n++) r.Add(n);
				}
			}
			else if (int.TryParse(item, NumberStyles.Integer, CultureInfo.InvariantCulture, out from))
				r.Add(from);
		}
		return r.ToArray();
	}

	// ---- arrays ----

	public static byte[] a(byte[] A_0) { return A_0 == null ? null : (byte[])A_0.Clone(); }

	public static byte[] a(byte[] A_0, int A_1, int A_2)
	{
		if (A_0 == null) return new byte[0];
		byte[] r = new byte[Math.Max(A_2, 0)];
		Array.Copy(A_0, A_1, r, 0, r.Length);
		return r;
	}

	public static void a(byte[] A_0, int A_1, byte[] A_2, int A_3, int A_4)
	{
		if (A_4 > 0) Buffer.BlockCopy(A_0, A_1, A_2, A_3, A_4);
	}

	/// <summary>The array resized to A_1 items (kept from the start, new items zero); a null array counts as empty.</summary>
	public static byte[] a(byte[] A_0, int A_1) { return Resize(A_0, A_1); }
	public static int[] a(int[] A_0, int A_1) { return Resize(A_0, A_1); }
	public static string[] a(string[] A_0, int A_1) { return Resize(A_0, A_1); }

	static T[] Resize<T>(T[] A_0, int A_1)
	{
		T[] r = new T[Math.Max(A_1, 0)];
		if (A_0 != null) Array.Copy(A_0, r, Math.Min(A_0.Length, r.Length));
		return r;
	}

	// ---- files ----

	/// <summary>The file name part of a path.</summary>
	public static string k(string A_0) { return Path.GetFileName(A_0 ?? ""); }

	public static bool m(string A_0) { return !string.IsNullOrEmpty(A_0) && File.Exists(A_0); }

	/// <summary>Deletes the file when it is there.</summary>
	public static void l(string A_0)
	{
		if (m(A_0)) File.Delete(A_0);
	}

	/// <summary>Opens the file for reading.</summary>
	public static Stream n(string A_0) { return new FileStream(A_0, FileMode.Open, FileAccess.Read, FileShare.Read); }

	/// <summary>Creates (or empties) the file for writing.</summary>
	public static Stream o(string A_0) { return new FileStream(A_0, FileMode.Create, FileAccess.ReadWrite, FileShare.Read); }
}
