using System;

/// <summary>Reads a byte count (sent or received) of the connection a ConnectionInfo describes, on demand.</summary>
public delegate long sbx200mk(object A_0);

/// <summary>
/// ConnectionInfo is the glue's TLS connection summary; its callers in the components name it sbx200br (the
/// ConnectionInfoList's item factory makes sbx200br items) and call its loader, reset and client-auth flag by these names.
/// </summary>
public partial class ConnectionInfo
{
	/// <summary>Fills the summary from the TLS layer's connection info (LoadFrom).</summary>
	public void a(SBSSLCommon.TElSSLConnectionInfo A_0)
	{
		LoadFrom(A_0);
	}

	/// <summary>Back to the fresh state (Reset).</summary>
	public void ah()
	{
		Reset();
	}

	/// <summary>Whether the server asked for a client certificate.</summary>
	public bool bjj
	{
		get { return clientAuthRequested; }
		set { clientAuthRequested = value; }
	}
}
