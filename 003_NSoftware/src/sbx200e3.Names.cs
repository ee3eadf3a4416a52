using System.IO;

/// <summary>
/// The REST server core as Restserver calls it beyond its base (sbx200cb): the listener's keep-alive, compression,
/// chunking, document root and temporary directory, and the request/response operations of a connection.
/// </summary>
public partial class sbx200e3
{
	public bool ac() { return bqz.AllowKeepAlive; }
	public new void a(bool value) { bqz.AllowKeepAlive = value; }
	public int ai() { return bqz.CompressionLevel; }
	public void d(int value) { bqz.CompressionLevel = value; }
	public string z() { return bqz.DocumentRoot; }
	public void i(string value) { bqz.DocumentRoot = value; }
	public string aa() { return bqz.TempDir; }
	public void j(string value) { bqz.TempDir = value; }
	public bool af() { return bqz.UseChunkedTransfer; }
	public void d(bool value) { bqz.UseChunkedTransfer = value; }
	public bool ag() { return bqz.UseCompression; }
	public void e(bool value) { bqz.UseCompression = value; }

	public void a(long connectionId, Stream output) { HTTPServerCoreHelpers.a(bqz, connectionId, output); }
	public string d(long connectionId) { return bqz.GetRequestString(connectionId); }
	public void c(long connectionId, string fileName, string contentType) { bqz.SetResponseFile(connectionId, fileName, contentType); }
	public bool a(long connectionId, string headerName, string value) { return bqz.SetResponseHeader(connectionId, headerName, value); }
}
