using System;

/// <summary>
/// Events of Dtlsserver its core (sbx200bt) raises: the members are the Fire* methods sbx200bt calls, with the
/// signatures the component declares. The core takes its owner as the sink when the owner implements this interface.
/// </summary>
public interface sbx200bs {
	void FireAccept(string remoteAddress, int remotePort, bool[] accept);
	void FireCertificateValidate(long connectionID, bool[] accept);
	void FireData(long connectionID, byte[] buffer);
	void FireError(long connectionID, int errorCode, string description);
	void FireNotification(string eventID, string eventParam);
	void FireTLSEstablished(long connectionID);
	void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite);
	void FireTLSShutdown(long connectionID);
}
