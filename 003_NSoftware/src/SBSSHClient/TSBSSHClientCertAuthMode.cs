/*
 * SSH client certificate auth modes and client handshake states.
 */
namespace SBSSHClient
{
    public enum TSBSSHCertAuthMode { camAuto, camStandard, camTectia, camRawPublicKey }
    public enum TSSHClientState { csBefore, csIdentificationLineReceived, csIdentificationLineSent }
}
