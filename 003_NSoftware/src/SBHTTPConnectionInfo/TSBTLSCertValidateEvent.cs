using System;

namespace SBHTTPConnectionInfo
{
	/// <summary>
	/// Asks whether the TLS certificate a server presented is accepted: the server (or sender)
	/// name, a text description of the certificate, and a one-element array whose value the
	/// handler sets.
	/// </summary>
	public delegate void TSBTLSCertValidateEvent(string ServerName, string CertificateInfo, bool[] Accept);
}
