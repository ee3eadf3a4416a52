using System.IO;

/// <summary>Work-stream helpers of the Office cores (quick signer, verifier): the component's output from the work stream, and a work file opened in place.</summary>
public static partial class sbx200ki
{
	/// <summary>Opens an existing work file for reading and writing (the document is saved into it).</summary>
	public static Stream b(string A_0)
	{
		return new FileStream(A_0, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
	}

	/// <summary>
	/// Writes the whole work stream to the output: the output file when one is named, else the output stream
	/// when one is set (both empty results), else returns its content (the component's OutputBytes). The
	/// temporary directory is not needed for either: the work stream is complete.
	/// </summary>
	public static byte[] a(Stream A_0, string A_1, Stream A_2, string A_3)
	{
		A_0.Position = 0;
		if (!string.IsNullOrEmpty(A_1))
		{
			using (FileStream output = new FileStream(A_1, FileMode.Create, FileAccess.Write, FileShare.Read))
			{
				A_0.CopyTo(output);
			}
			return new byte[0];
		}
		if (A_2 != null)
		{
			A_0.CopyTo(A_2);
			return new byte[0];
		}
		return b(A_0);
	}
}
