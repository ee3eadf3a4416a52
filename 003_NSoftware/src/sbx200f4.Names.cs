using System;

/// <summary>
/// The SSH client entry glue object (one connection of the SSH/SFTP servers, filled from the simple server's connection
/// info) under the names the SSHClientEntry wrapper reads (SSHClientEntryCore). As a(connection info) stores it, the
/// client's software name stands in the connection info's server software slot.
/// </summary>
public partial class sbx200f4
{
	public string GetAddress() { return c(); }
	public int GetPort() { return f(); }
	public long GetID() { return e(); }
	public string GetEncryptionAlgorithmOutbound() { return g(); }
	public string GetEncryptionAlgorithmInbound() { return h(); }
	public int GetOutboundEncryptionKeyBits() { return j(); }
	public int GetInboundEncryptionKeyBits() { return k(); }
	public string GetMacAlgorithmOutbound() { return m(); }
	public string GetMacAlgorithmInbound() { return n(); }
	public string GetServerKeyFingerprint() { return o(); }
	public string GetClientKeyFingerprint() { return p(); }
	public string GetClientKeyAlgorithm() { return r(); }
	public int GetClientKeyBits() { return s(); }
	public string GetKexAlgorithm() { return t(); }
	public int GetKexBits() { return u(); }
	public string GetPublicKeyAlgorithm() { return v(); }
	public int GetServerKeyBits() { return w(); }
	public string GetCompressionAlgorithmOutbound() { return x(); }
	public string GetCompressionAlgorithmInbound() { return y(); }
	public int GetVersion() { return z(); }
	public string GetClientSoftwareName() { return aa(); }
	public long GetTotalBytesSent() { return ab(); }
	public long GetTotalBytesReceived() { return ac(); }
	public string GetKexLines() { return ad(); }
	public string GetCloseReason() { return ae(); }

	/// <summary>A copy of this entry (the wrapper's Clone).</summary>
	public sbx200hl CloneCore() { return ex(); }
}
