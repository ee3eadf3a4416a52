using System;
using System.Collections.Generic;

/// <summary>
/// Byte buffers kept per connection and name (the FTP server core's read/write blocks: the host fills or reads the
/// connection's buffer inside its ReadFile/WriteFile handler). Connection handlers run on the sessions' threads, so
/// every access is locked. A stored buffer is the core's own copy.
/// </summary>
public class sbx200mh : IDisposable
{
	private readonly Dictionary<KeyValuePair<long, string>, byte[]> buffers = new Dictionary<KeyValuePair<long, string>, byte[]>();

	private static KeyValuePair<long, string> Key(long connectionId, string name)
	{
		return new KeyValuePair<long, string>(connectionId, name ?? "");
	}

	/// <summary>The connection's buffer of that name, null if none.</summary>
	public byte[] a(long connectionId, string name)
	{
		lock (buffers)
		{
			byte[] data;
			return buffers.TryGetValue(Key(connectionId, name), out data) ? data : null;
		}
	}

	/// <summary>Stores a copy of the data (null removes the buffer).</summary>
	public void a(long connectionId, string name, byte[] data)
	{
		a(connectionId, name, data, 0, data != null ? data.Length : 0);
	}

	/// <summary>Stores a copy of count bytes of the data from offset (null data removes the buffer).</summary>
	public void a(long connectionId, string name, byte[] data, int offset, int count)
	{
		if (data == null)
		{
			b(connectionId, name);
			return;
		}
		byte[] copy = new byte[count];
		Buffer.BlockCopy(data, offset, copy, 0, count);
		lock (buffers)
		{
			buffers[Key(connectionId, name)] = copy;
		}
	}

	/// <summary>Drops the connection's buffer of that name.</summary>
	public void b(long connectionId, string name)
	{
		lock (buffers)
		{
			buffers.Remove(Key(connectionId, name));
		}
	}

	public void Dispose()
	{
		lock (buffers)
		{
			buffers.Clear();
		}
	}
}
