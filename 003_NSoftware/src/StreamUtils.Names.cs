using System.IO;

/// <summary>The stream helpers under the names the readable CAdES verifier calls.</summary>
public partial class StreamUtils
{
	/// <summary>Opens an existing file for reading.</summary>
	public static Stream OpenFileStream(string path)
	{
		return openRead(path);
	}

	/// <summary>Creates (or truncates) a file for writing.</summary>
	public static Stream CreateFileStream(string path)
	{
		return createWrite(path);
	}

	/// <summary>A stream over a copy of the bytes, at its start.</summary>
	public static Stream BytesToStream(byte[] data)
	{
		return byteStream(data);
	}

	/// <summary>The whole content of a seekable stream (from its start).</summary>
	public static byte[] StreamToBytes(Stream stream)
	{
		return readAll(stream);
	}
}
