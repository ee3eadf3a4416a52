using System.IO;

/// <summary>
/// What the HTTP-based server components (Restserver, Tspserver, Ocspserver, Websocketserver) call on their cores'
/// common base: the listener's authentication settings, the user-account list (kept on the listener, also when the
/// list changes), the request of a connection and the response bodies.
/// </summary>
public partial class sbx200cb
{
	private sbx200ap httpUsers = new sbx200ap();
	private sbx200ap httpUsersSet;
	private bool httpUsersHooked;

	private sbx200ap HttpUsers
	{
		get
		{
			if (!httpUsersHooked)
			{
				httpUsersHooked = true;
				httpUsersSet = httpUsers;
				httpUsers.UseChangedEvent = true;
				httpUsers.OnChanged += new sbx200ov(this.HttpUsersChanged);
			}
			return httpUsers;
		}
	}

	private void HttpUsersChanged(object sender, int index, string name, int kind)
	{
		// kind 2: reported before the account leaves the list
		HTTPServerCoreHelpers.a(bqz.Users, httpUsersSet, kind == 2 ? name : null);
	}

	/// <summary>Users (null once set to null).</summary>
	public sbx200ap y()
	{
		sbx200ap list = HttpUsers;
		return httpUsersSet != null ? list : null;
	}

	/// <summary>Users: the given list is copied into the core's own (null empties it and reports null).</summary>
	public void a(sbx200ap value)
	{
		sbx200ap list = HttpUsers;
		if (value == list)
		{
			return;
		}
		httpUsersSet = value != null ? list : null;
		if (value != null)
		{
			list.c(value);
		}
		else
		{
			list.Clear();
		}
		HTTPServerCoreHelpers.a(bqz.Users, httpUsersSet, null);
	}

	public bool ad() { return bqz.AuthBasic; }
	public void b(bool value) { bqz.AuthBasic = value; }
	public bool ae() { return bqz.AuthDigest; }
	public void c(bool value) { bqz.AuthDigest = value; }
	public int ah() { return bqz.AuthDigestExpire; }
	public void c(int value) { bqz.AuthDigestExpire = value; }
	public string ab() { return bqz.AuthRealm; }
	public void k(string value) { bqz.AuthRealm = value; }
	/// <summary>Port (the base member; declared here so that e(long) does not take int arguments).</summary>
	public new void e(int value) { base.e(value); }

	/// <summary>The request body of the connection as bytes.</summary>
	public byte[] c(long connectionId) { return bqz.GetRequestBytes(connectionId); }
	public string c(long connectionId, string headerName) { return bqz.GetRequestHeader(connectionId, headerName); }
	public string e(long connectionId) { return bqz.GetRequestUsername(connectionId); }
	public void a(long connectionId, byte[] bytes, string contentType) { bqz.SetResponseBytes(connectionId, bytes, contentType); }
	public void a(long connectionId, Stream data, bool closeStream, string contentType) { bqz.SetResponseStream(connectionId, data, closeStream, contentType); }
	public void a(long connectionId, int statusCode) { bqz.SetResponseStatus(connectionId, statusCode); }
}
