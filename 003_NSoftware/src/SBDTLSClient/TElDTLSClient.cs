using System;

namespace SBDTLSClient
{
	/// <summary>
	/// DTLS client: the library's TLS client in its datagram mode, as TElDTLSServer is the TLS server's (same three
	/// settings at construction: the DTLS flag, the DTLS version mask, no cipher suites DTLS cannot use). Written here
	/// because only the glue's DTLS client core (sbx200bp) names it. AllowPlainData lets datagrams that are not DTLS
	/// records go to OnPlainData (the client's receive path checks the flag); SendPlainData sends bytes as they are,
	/// through the send handler, outside the record layer.
	/// </summary>
	public class TElDTLSClient : SBSSLClient.TElSSLClient
	{
		public TElDTLSClient(SBBaseClasses.Component Owner) : base(Owner)
		{
			FUseDTLS = true;
			FVersions = 12;
			DisableNonDTLSCipherSuites();
		}

		public TElDTLSClient() : this((SBBaseClasses.Component)null)
		{
		}

		/// <summary>Datagrams are retransmitted by flight, so the client always needs the timer.</summary>
		protected internal override bool RetransmissionTimerNeeded()
		{
			return true;
		}

		/// <summary>Sends the bytes unprotected, as one datagram, through the send handler.</summary>
		public void SendPlainData(byte[] Buffer, int StartIndex, int Count)
		{
			DoSend(Buffer, StartIndex, Count);
		}

		public bool AllowPlainData
		{
			get { return FAllowPlainData; }
			set { FAllowPlainData = value; }
		}
	}
}
