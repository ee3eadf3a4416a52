using System.IO;

/// <summary>
/// Core of the Messagedecompressor component (its CoreImpl): the glue's readable decompressor core
/// (SecureBlackbox.MessageDecompressorImpl, over TElMessageDecompressor) under the short member names the component calls.
/// The input/output settings and Decompress are the readable core's own; this class only names them.
/// </summary>
public class sbx200c1 : SecureBlackbox.MessageDecompressorImpl
{
	public sbx200c1(object ownerObject, object context)
		: base(ownerObject, context)
	{
	}

	/// <summary>InputBytes (get).</summary>
	public byte[] p()
	{
		return GetInputBytes();
	}

	/// <summary>InputBytes (set).</summary>
	public void a(byte[] value)
	{
		SetInputBytes(value);
	}

	/// <summary>InputFile (get).</summary>
	public string k()
	{
		return GetInputFile();
	}

	/// <summary>InputFile (set).</summary>
	public void c(string value)
	{
		SetInputFile(value);
	}

	/// <summary>InputStream (get).</summary>
	public Stream n()
	{
		return GetInputStream();
	}

	/// <summary>InputStream (set).</summary>
	public void a(Stream value)
	{
		SetInputStream(value);
	}

	/// <summary>OutputBytes (get).</summary>
	public byte[] r()
	{
		return GetOutputBytes();
	}

	/// <summary>OutputFile (get).</summary>
	public string m()
	{
		return GetOutputFile();
	}

	/// <summary>OutputFile (set).</summary>
	public void d(string value)
	{
		SetOutputFile(value);
	}

	/// <summary>OutputStream (get).</summary>
	public Stream o()
	{
		return GetOutputStream();
	}

	/// <summary>OutputStream (set).</summary>
	public void b(Stream value)
	{
		SetOutputStream(value);
	}

	/// <summary>Decompress.</summary>
	public void s()
	{
		Decompress();
	}
}
