/*
 * Declares DTLS server events and internal protocol constants.
 */
using System;
using SBDTLS;
namespace SBDTLSServer
{
	public delegate void TSBDTLSSendEvent(object Sender, byte[] Buffer, byte[] ClientID);
	public delegate void TSBDTLSServerCreatedEvent(object Sender, TElDTLSServer Server, byte[] ClientID);

	public static class __Global 	{
		internal const int DTLS_COOKIE_SALT_EXPIRATION_PERIOD = 300000;
		/// <summary>
		/// 22, 1 and 3 are the standard TLS/DTLS values for the handshake content type, ClientHello
		/// and HelloVerifyRequest. The pair 254, 255 is the DTLS 1.0 version byte pair.
		/// </summary>
		internal const int SSL3_CT_HANDSHAKE = 22;
		internal const int SSL3_HT_CLIENT_HELLO = 1;
		internal const int SSL3_HT_HELLO_VERIFY_REQUEST = 3;
		internal const int DTLS_VERSION_HIGH_GOOD = 254;
		internal const int DTLS_VERSION_LOW_GOOD = 255;
		internal const int DTLS_VERSION_HIGH_OPENSSL = 1;
		internal const int DTLS_VERSION_LOW_OPENSSL = 0;

	}
}
