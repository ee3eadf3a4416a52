using SBHTTPSServer;

/// <summary>
/// Helpers of the HTTP-based server cores: the listener's user list kept equal to the core's user-account list.
/// </summary>
internal static class HTTPServerCoreHelpers
{
	/// <summary>
	/// Fills the listener's users from the account list (all of them replaced; null leaves none). The account named
	/// <paramref name="leaving"/> (case-insensitive; null for none) is one the list is about to remove: left out.
	/// </summary>
	public static void a(TElHTTPSUsers target, sbx200ap accounts, string leaving)
	{
		target.Clear();
		if (accounts == null)
		{
			return;
		}
		bool skipped = false;
		for (int i = 0; i < accounts.Count; i++)
		{
			sbx200hx account = accounts.a(i);
			if (!skipped && leaving != null && SBStrUtils.__Global.StringEquals(account.Username, leaving, true))
			{
				skipped = true;
				continue;
			}
			target.AddUniversalUser(account.NativeUser);
		}
	}

	/// <summary>Copies the request body of a connection into the stream (the whole body, or the selected part).</summary>
	public static void a(TElSimpleHTTPSServer server, long connectionId, System.IO.Stream output)
	{
		long position = 0;
		long size = -1;
		System.IO.Stream body = server.GetRequestStream(connectionId, ref position, ref size);
		if (body == null)
		{
			return;
		}
		body.Position = position;
		long left = size < 0 ? body.Length - position : size;
		byte[] buffer = new byte[65536];
		while (left > 0)
		{
			int read = body.Read(buffer, 0, (int)System.Math.Min(buffer.Length, left));
			if (read <= 0)
			{
				break;
			}
			output.Write(buffer, 0, read);
			left -= read;
		}
	}
}
