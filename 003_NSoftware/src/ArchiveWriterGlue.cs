using System;
using System.Collections;

/// <summary>PrepareFile event of the archive writer core (sbx200y): path, size, and the data source, local path and action the handler may replace.</summary>
public delegate void sbx200j6(object Sender, string Path, long Size, int[] DataSource, string[] LocalPath, int[] Action);

/// <summary>
/// BeforeCompressFile event of the archive writer core (sbx200y). The core names it sbx200j7, which is also the name of
/// the PDF encryptor core's namespace (sbx200j7/sbx200ec.cs), so the core's four uses are written sbx200j7d.
/// </summary>
public delegate void sbx200j7d(object Sender, string Path, long Size, int DataSource);

/// <summary>AfterCompressFile event of the archive writer core (sbx200y).</summary>
public delegate void sbx200j8(object Sender, string Path, long Size, int DataSource);

/// <summary>
/// Order in which the archive writer core processes its entries (sbx200hq): by archive path, ordinal, so a folder comes
/// before the entries in it; anything that is not an entry sorts first.
/// </summary>
public class sbx200kh : IComparer
{
	public int Compare(object x, object y)
	{
		sbx200hq a = x as sbx200hq;
		sbx200hq b = y as sbx200hq;
		if (a == null || b == null)
		{
			return (a == null ? 0 : 1) - (b == null ? 0 : 1);
		}
		return string.CompareOrdinal(a.Path, b.Path);
	}
}
