/*
 * Runs a DTLS client over a datagram socket and adapts it to blocking or non-blocking receive,
 * send and string-keyed settings. b(host, port) builds the socket and TElDTLSClient, hooks their
 * events, then pumps DataAvailable until the handshake is active; h() closes both and resets
 * state. The client pulls datagrams through Baseclient_OnReceive, which serves pendingPacket
 * first, and hands decrypted bytes to Baseclient_OnData, which appends them to host_buffer;
 * base_Recv then moves up to the requested length into receiveBuffer for o() and p(). The server
 * hello decides doneSRTP, which makes connect and ai publish exporter key material as
 * notifications.
 */
using System;
using SBDTLSClient;
using SBSocket;
using SBSSLClient;
using SBSSLCommon;
using SBUtils;

namespace SBX200B
{
	public class sbx200bp : sbx200bq
	{
		/// <summary>
		/// Baseclient_OnError stores these in errorSeverity and errorOrigin, but the public setters
		/// accept any int.
		/// </summary>
		private const int SeverityWarning = 1;
		private const int SeverityFatal = 2;
		private const int OriginLocal = 0;
		private const int OriginRemote = 1;
		/// <summary>
		/// One code covers every timeout raised here: connect, blocking receive and send.
		/// </summary>
		private const int TimeoutErrorCode = 96270;

		protected sbx200bo component;
		protected TElDTLSClient dtlsClient;
		protected TElSocket socklect;
		protected int datagramSize;
		protected int errorOrigin;
		protected int errorSeverity;
		/// <summary>
		/// Result of the last receive; cleared at the start of each base_Recv, so a call that finds
		/// no data leaves o() and p() reading null.
		/// </summary>
		protected byte[] receiveBuffer;
		protected int retransmissionInterval;
		protected bool splitLongData;
		protected bool allowPlainData;
		protected bool plainDataMode;
		protected bool doneSRTP;
		protected int srtpMasterKeyLen;
		protected int srtpMasterSaltLen;
		/// <summary>
		/// Only the first receivedSize bytes hold data; the array can be longer than that.
		/// </summary>
		protected byte[] host_buffer;
		/// <summary>
		/// Loop flag for base_Recv: set true before pumping, cleared when a socket read returns
		/// zero bytes or a non-blocking poll finds nothing.
		/// </summary>
		protected bool hasData;
		protected int receivedSize;
		/// <summary>
		/// Bytes handed to the DTLS client through OnReceive instead of a socket read; set by the
		/// NextPacket setting.
		/// </summary>
		protected byte[] pendingPacket;

		/// <summary>
		/// Called once the handshake is active; copies the connection details into bii and, when
		/// SRTP was agreed, publishes the key material.
		/// </summary>
		protected void UpdateConnectionInfo()
		{
			sbx200bp owner = this;
			bii.a(dtlsClient.ConnectionInfo);
			if (doneSRTP)
			{
				byte[] keyMaterial = owner.GetDTLSExtendedKeyMaterial();
				if (component != null)
					component.FireNotification("SRTPKeyMaterial", sbx200jo.b(keyMaterial, 0, (keyMaterial == null) ? 0 : keyMaterial.Length));
			}
		}

		protected void host_socklect_connect(string host, int port)
		{
			sbx200bp owner = this;

			// Per-connection state is reset before the client exists, because its OnData event
			// writes into host_buffer and receivedSize from the first DataAvailable.
			host_buffer = null;
			hasData = false;
			receivedSize = 0;
			doneSRTP = false;

			socklect = new TElSocket();
			socklect.SocketType = (int)TSBSocketType.stDatagram;
			socklect.Address = host;
			socklect.Port = port;

			dtlsClient = new TElDTLSClient();
			dtlsClient.AutoAdjustTimerValue = false;
			dtlsClient.DatagramSize = datagramSize;
			dtlsClient.SplitLongData = splitLongData;
			dtlsClient.AllowPlainData = allowPlainData;
			// An interval of 0 turns the retransmission timer off; any other value becomes
			// TimerValue.
			if (retransmissionInterval == 0)
				dtlsClient.UseRetransmissionTimer = false;
			else
			{
				dtlsClient.TimerValue = retransmissionInterval;
				dtlsClient.UseRetransmissionTimer = true;
			}
			base.a(dtlsClient);

			dtlsClient.OnData += new TSBDataEvent(this.Baseclient_OnData);
			dtlsClient.OnPlainData += new TSBPlainDataEvent(this.DoPlainData);
			dtlsClient.OnError += new TSBErrorEvent(this.Baseclient_OnError);
			dtlsClient.OnReceive += new TSBReceiveEvent(this.Baseclient_OnReceive);
			dtlsClient.OnSend += new TSBSendEvent(this.Baseclient_OnSend);

			owner.a(dtlsClient, socklect);

			owner.ds();
		}

		protected void CheckConnectivity()
		{
			// Precondition for receive, send and keep-alive; a null client counts as not
			// connected, so calls before b(host, port) or after h() reach the not-connected error.
			if (dtlsClient == null ? true : !dtlsClient.Active)
				sbx200jo.b(1048579, "The client is not connected");
		}

		/// <summary>
		/// Shared teardown for h() and a failed connect; it resets every per-connection field so
		/// the next connect starts with an empty buffer and doneSRTP false.
		/// </summary>
		protected void unhost_host_socklect_disconnect()
		{
			sbx200bp owner = this;
			receiveBuffer = null;
			host_buffer = null;
			hasData = false;
			receivedSize = 0;
			doneSRTP = false;
			big.Clear();
			bii.ah();
			owner.dr();
			object tmpVar = dtlsClient;
			sbx200jo.a(ref tmpVar);
			dtlsClient = (TElDTLSClient)tmpVar;
			tmpVar = socklect;
			sbx200jo.a(ref tmpVar);
			socklect = (TElSocket)tmpVar;
		}

		protected byte[] GetDTLSExtendedKeyMaterial()
		{
			// The exporter output holds client and server keys and salts, so the length is twice
			// their sum: with the defaults, (16 + 14) * 2 = 60 bytes.
			int keyMaterialSize = (srtpMasterKeyLen + srtpMasterSaltLen) * 2;

			// The label and empty context are the exporter inputs; both peers must use the same
			// label or they derive different keys.
			byte[] label = SBStrUtils.__Global.StrToUTF8("EXTRACTOR-dtls_srtp");
			byte[] material = dtlsClient.GenerateExporter(label, SBUtils.__Global.EmptyArray(), keyMaterialSize);
			return material;
		}

		protected void doISkipPendingData(string data)
		{
			// The setting value becomes pendingPacket, and each DataAvailable pulls from it
			// through OnReceive until it is empty.
			pendingPacket = sbx200jo.e(data);
			while ((pendingPacket == null ? 0 : pendingPacket.Length) > 0 && dtlsClient != null)
			{
				// save length
				int savedLength = pendingPacket == null ? 0 : pendingPacket.Length;
				dtlsClient.DataAvailable();
				// A pass that consumes nothing would repeat forever, which is why the remainder is
				// discarded.
				if ((pendingPacket == null ? 0 : pendingPacket.Length) == savedLength)
				{
					// nothing was consumed, so drop the packet
					pendingPacket = sbx200jo.h();
					break;
				}
			}
		}

		protected override void ae(string Sender, bool[] CheckResults)
		{
			if (component != null)
				component.FireCertificateValidate(Sender, CheckResults);
		}

		protected override void af(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData)
		{
			if (component != null)
				component.FireExternalSign(OperationId, HashAlgorithm, Pars, Data, SignedData);
		}

		protected override void ag(string EventId, string EventParam)
		{
			if (component != null)
				component.FireNotification(EventId, EventParam);
		}

		/// <summary>
		/// Only the server hello is inspected. SRTP counts as agreed only when both sides enabled
		/// it and the server listed at least one profile; the first profile name is reported, with
		/// ':' and the MKI appended when the server sent one. Any other server hello clears
		/// doneSRTP.
		/// </summary>
		protected override void ah(object sender, SBSSLCommon.TSBSSLExtensionDisposition Disposition)
		{
			if (Disposition == SBSSLCommon.TSBSSLExtensionDisposition.tedServerHello)
			{
				string psKIdentityHint = dtlsClient.PeerExtensions.PSKIdentityHint;
				if (!sbx200jo.y(psKIdentityHint))
				{
					bii.PreSharedIdentityHint = psKIdentityHint;
					if (component != null)
						component.FireNotification("TLSExtensions.PreSharedIdentityHint", psKIdentityHint);
				}

				if (dtlsClient.Extensions.UseSRTP.Enabled && dtlsClient.PeerExtensions.UseSRTP.Enabled && (dtlsClient.PeerExtensions.UseSRTP.SrtpProtectionProfiles == null ? 0 : dtlsClient.PeerExtensions.UseSRTP.SrtpProtectionProfiles.Length) > 0)
				{
					doneSRTP = true;
					psKIdentityHint = SBSSLCommon.__Global.GetSRTPProfileNameByID(dtlsClient.PeerExtensions.UseSRTP.SrtpProtectionProfiles[0]);
					if ((dtlsClient.PeerExtensions.UseSRTP.SrtpMKI == null ? 0 : dtlsClient.PeerExtensions.UseSRTP.SrtpMKI.Length) > 0)
					{
						psKIdentityHint = psKIdentityHint + ":" + SBUtils.__Global.BinaryToString(dtlsClient.PeerExtensions.UseSRTP.SrtpMKI, 0, (dtlsClient.PeerExtensions.UseSRTP.SrtpMKI == null) ? 0 : dtlsClient.PeerExtensions.UseSRTP.SrtpMKI.Length);
					}
					if (component != null)
						component.FireNotification("TLSExtensions.SRTP", psKIdentityHint);
				}
				else
					doneSRTP = false;
			}
		}

		/// <summary>
		/// Publishes the same SRTP key material notification as UpdateConnectionInfo, and only when
		/// doneSRTP is set.
		/// </summary>
		protected override void ai(object sender)
		{
			if (doneSRTP)
			{
				byte[] keyMaterial = this.GetDTLSExtendedKeyMaterial();
				if (component != null)
					component.FireNotification("SRTPKeyMaterial", sbx200jo.b(keyMaterial, 0, (keyMaterial == null) ? 0 : keyMaterial.Length));
			}
		}

		/// <summary>
		/// Registered on bii in the constructor; reads the live client counter, so it needs
		/// dtlsClient to be set.
		/// </summary>
		protected long Baseclient_OnRefreshBytesReceived(object sender)
		{
			long result = dtlsClient.TotalBytesReceived;
			return result;
		}

		protected long Baseclient_OnRefreshBytesSent(object sender)
		{
			long result = dtlsClient.TotalBytesSent;
			return result;
		}

		/// <summary>
		/// Pumps the client until length bytes are buffered, then moves up to length bytes into
		/// receiveBuffer. A blocking wait uses bib.Timeout, with 0 meaning no limit (-1). A
		/// non-blocking call polls with 0 and stops once any data is buffered or a poll finds
		/// nothing.
		/// </summary>
		protected void base_Recv(int length, bool block)
		{
			CheckConnectivity();

			receiveBuffer = null;
			try
			{
				hasData = true;
				int recvTimeout;
				if (block)
				{
					if (bib.Timeout == 0)
						recvTimeout = -1; //INFINITE
					else
						recvTimeout = bib.Timeout;
				}
				else
					recvTimeout = 0;

				while ((length > receivedSize && hasData) && dtlsClient != null)
				{
					if ((!block) && (receivedSize > 0))
						break;
					if (socklect.CanReceive(recvTimeout))
						dtlsClient.DataAvailable();
					else
					{
						// Inside the loop receivedSize is always below length, so an expired
						// blocking wait always throws, while a non-blocking miss sets hasData
						// false and ends the loop.
						if ((block) && (receivedSize < length))
							throw new EElSocketError(TimeoutErrorCode, "Connection timeout");
						hasData = block;
					}
				}
				if (receivedSize == 0) return; //no data available

				// Example: 100 bytes buffered with length 30 gives 30 bytes out, shifts the other
				// 70 to the front and leaves receivedSize 70. With length 200, all 100 go out and
				// receivedSize becomes 0.
				int toRead = (int)SBUtils.__Global.Min((long)length, (long)receivedSize);
				receiveBuffer = SBStrUtils.__Global.SBCopy(host_buffer, 0, toRead);
				if (toRead == receivedSize)
					receivedSize = 0;
				else
				{
					// This branch only runs when toRead equals length, so receivedSize - length is
					// the count of bytes left over.
					SBUtils.__Global.SBMove(host_buffer, toRead, host_buffer, 0, receivedSize - length);
					receivedSize = receivedSize - length;
				}
			}
			catch (System.Exception E)
			{
				sbx200ki.a(E, "Failed to receive data");
			}
		}

		/// <summary>
		/// errorSeverity later chooses the argument passed to both Close calls in h().
		/// </summary>
		protected void Baseclient_OnError(object Sender, int ErrorCode, bool Fatal, bool Remote)
		{
			if (Fatal)
				errorSeverity = SeverityFatal;
			else
				errorSeverity = SeverityWarning;
			if (Remote)
				errorOrigin = OriginRemote;
			else
				errorOrigin = OriginLocal;
			if (component != null)
				component.FireError(ErrorCode, "");
		}

		protected void Baseclient_OnData(object Sender, byte[] Buffer)
		{
			int size = (Buffer == null) ? 0 : Buffer.Length;
			// When space runs short, the new length asked of sbx200jo.a is receivedSize plus twice
			// the incoming size. Example: 10 bytes buffered in a 12-byte array with 4 arriving: 12
			// < 14, so 10 + 8 = 18 is requested.
			if (((host_buffer == null) ? 0 : host_buffer.Length) < receivedSize + size)
				host_buffer = sbx200jo.a(host_buffer, receivedSize + size * 2);
			SBUtils.__Global.SBMove(Buffer, 0, host_buffer, receivedSize, size);
			receivedSize += size;
		}

		/// <summary>
		/// pendingPacket is served first, in pieces no larger than MaxSize; a real datagram read
		/// happens only once it is empty.
		/// </summary>
		protected void Baseclient_OnReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			if ((pendingPacket == null ? 0 : pendingPacket.Length) > 0)
			{
				Written = (int)SBUtils.__Global.Min((long)MaxSize, (long)pendingPacket.Length);
				if (Written > 0)
				{
					SBUtils.__Global.SBMove(pendingPacket, 0, Buffer, 0, Written);
					this.pendingPacket = sbx200jo.a(pendingPacket, Written, pendingPacket.Length - Written);
				}
				return;
			}

			Written = 0;
			try
			{
				int hostResult;
				string keep = "";
				ushort port = 0;

				hostResult = this.socklect.ReceiveFrom(ref Buffer, MaxSize, ref Written, ref keep, ref port);
				if (hostResult != 0)
					throw new EElSocketError(hostResult, "Failed to receive data");

				// A zero-byte read clears hasData, so base_Recv stops pumping.
				this.hasData = Written != 0;
			}
			catch (System.Exception ex)
			{
				sbx200ki.a(ex);
			}
		}

		/// <summary>
		/// Sends until the whole buffer is written, starting each try at offset Length - toSend.
		/// Example: 100 bytes with 60 written first leaves toSend 40 at offset 60. With a positive
		/// bib.Timeout, each try first waits for the socket to be writable.
		/// </summary>
		protected void Baseclient_OnSend(object Sender, byte[] Buffer)
		{
			int iolength = 0;
			int toSend = Buffer == null ? 0 : Buffer.Length;
			int ioresult;
			while (toSend > 0)
			{
				try
				{
					if ((bib.Timeout > 0))
					{
						if (!socklect.CanSend(bib.Timeout))
							throw new EElSocketError(TimeoutErrorCode, "Connection timeout");
					}
					ioresult = socklect.SendTo(Buffer, Buffer.Length - toSend, toSend, ref iolength, socklect.Address, (ushort)socklect.Port, bib.Timeout);
					if (ioresult != 0)
						throw new EElSocketError(ioresult, "Failed to send data");

					toSend = toSend - iolength;
				}
				catch (System.Exception E)
				{
					sbx200ki.a(E);
				}
			}
		}

		/// <summary>
		/// Unencrypted datagrams reach the component only when allowPlainData is set.
		/// </summary>
		protected void DoPlainData(object Sender, byte[] Buffer)
		{
			if (allowPlainData && component != null)
				component.FireNotification("PlainData", SBUtils.__Global.BinaryToString(Buffer));
		}

		/// <summary>
		/// Names match case-insensitively; MaxDataSize reports 0 while no client exists, and
		/// unknown names go to the base class.
		/// </summary>
		protected override string cb(string name)
		{
			string result;
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "DatagramSize"))
				result = ((sbx200bq.ml)mk.a).a((long)datagramSize);
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "MaxDataSize"))
			{
				if (dtlsClient == null)
					result = ((sbx200bq.ml)mk.a).a(0L);
				else
					result = ((sbx200bq.ml)mk.a).a((long)dtlsClient.MaxDataSize);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SplitLongData"))
				result = ((sbx200bq.ml)mk.a).a(splitLongData);
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RetransmissionInterval"))
				result = ((sbx200bq.ml)mk.a).a((long)retransmissionInterval);
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AllowPlainData"))
				result = ((sbx200bq.ml)mk.a).a(allowPlainData);
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PlainDataMode"))
				result = ((sbx200bq.ml)mk.a).a(plainDataMode);
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SrtpMasterKeyLen"))
				result = ((sbx200bq.ml)mk.a).a((long)srtpMasterKeyLen);
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SrtpMasterSaltLen"))
				result = ((sbx200bq.ml)mk.a).a((long)srtpMasterSaltLen);
			else
				result = base.cb(name);
			return result;
		}

		/// <summary>
		/// Settings that mirror client properties are also pushed to a live client at once.
		/// PlainDataMode and the SRTP lengths are only read later, on send and at the next key
		/// export. NextPacket is not stored but fed straight into the client.
		/// </summary>
		protected override void cc(string name, string value)
		{
			sbx200bp owner = this;
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "DatagramSize"))
			{
				datagramSize = ((sbx200bq.ml)mk.a).a(value, datagramSize);
				if (dtlsClient != null)
					dtlsClient.DatagramSize = datagramSize;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SplitLongData"))
			{
				splitLongData = ((sbx200bq.ml)mk.a).a(value, splitLongData);
				if (dtlsClient != null)
					dtlsClient.SplitLongData = splitLongData;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RetransmissionInterval"))
			{
				retransmissionInterval = ((sbx200bq.ml)mk.a).a(value, retransmissionInterval);
				if (dtlsClient != null)
				{
					if (retransmissionInterval == 0)
						dtlsClient.UseRetransmissionTimer = false;
					else
					{
						dtlsClient.TimerValue = retransmissionInterval;
						dtlsClient.UseRetransmissionTimer = true;
					}
				}
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AllowPlainData"))
			{
				allowPlainData = ((sbx200bq.ml)mk.a).a(value, allowPlainData);
				if (dtlsClient != null)
					dtlsClient.AllowPlainData = allowPlainData;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PlainDataMode"))
				plainDataMode = ((sbx200bq.ml)mk.a).a(value, plainDataMode);
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SrtpMasterKeyLen"))
				srtpMasterKeyLen = ((sbx200bq.ml)mk.a).a(value, srtpMasterKeyLen);
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SrtpMasterSaltLen"))
				srtpMasterSaltLen = ((sbx200bq.ml)mk.a).a(value, srtpMasterSaltLen);
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NextPacket"))
				owner.doISkipPendingData(mk.a.b(value));
			else
				base.cc(name, value);
		}

		/// <summary>
		/// component is set only when the owner is an sbx200bo, which is why every notification
		/// path checks it for null.
		/// </summary>
		public sbx200bp(object owner, object settings) : base(owner, settings)
		{
			if (owner is sbx200bo)
				component = (sbx200bo)owner;
			bic.Versions = 4;
			bib.Timeout = 10000;
			dtlsClient = null;
			datagramSize = 1500;
			errorOrigin = OriginLocal;
			errorSeverity = SeverityWarning;
			retransmissionInterval = 0;
			splitLongData = true;
			allowPlainData = false;
			plainDataMode = false;
			doneSRTP = false;
			srtpMasterKeyLen = 16;
			srtpMasterSaltLen = 14;
			bii.OnRefreshBytesSent += new sbx200mk(this.Baseclient_OnRefreshBytesSent);
			bii.OnRefreshBytesReceived += new sbx200mk(this.Baseclient_OnRefreshBytesReceived);
		}

		/// <summary>
		/// The finally block runs the base cleanup even if disconnecting throws.
		/// </summary>
		public override void cj()
		{
			sbx200bp owner = this;
			try
			{
				owner.h();
			}
			finally
			{
				base.cj();
			}
		}

		/// <summary>
		/// Needs a host and no existing client. The handshake waits up to bib.Timeout for each
		/// datagram, with 0 meaning no limit, so the whole handshake can take longer than one
		/// timeout.
		/// </summary>
		public void b(string host, int port)
		{
			sbx200bp owner = this;
			if (sbx200jo.y(host))
				sbx200jo.b(1048577, "No address specified");
			if (dtlsClient != null)
				sbx200jo.b(1048579, "The component is already connected");
			owner.host_socklect_connect(host, port);

			// TLSMode 0 or 3 enables the client; any other value disables it.
			dtlsClient.Enabled = bic.TLSMode != 0 ? bic.TLSMode == 3 : true;
			owner.a(0, "DTLSClient.BeforeConnect.Socket", (object)socklect);
			owner.a(0, "DTLSClient.BeforeConnect.Client", (object)dtlsClient);
			try
			{
				socklect.Bind(true);

				int recvTimeout;
				if (bib.Timeout == 0)
					recvTimeout = -1; //INFINITE
				else
					recvTimeout = bib.Timeout;

				// Resumption is tried only when it is configured and the client reports a session
				// it can resume; otherwise a full handshake starts.
				if (bic.UseSessionResumption && dtlsClient.CanResume)
					dtlsClient.Resume();
				else
					dtlsClient.Open();
				while (!dtlsClient.Active)
				{
					if (!(socklect.CanReceive(recvTimeout)))
						throw new EElSocketError(TimeoutErrorCode, "Connection timeout");
					dtlsClient.DataAvailable();
				}

				owner.UpdateConnectionInfo();

				owner.a(0, "DTLSClient.AfterConnect.Socket", (object)socklect);
				owner.a(0, "DTLSClient.AfterConnect.Client", (object)dtlsClient);
			}
			catch (System.Exception E)
			{
				// On failure both objects are closed and all state reset before the error is
				// reported, so a later connect does not hit the already-connected check.
				dtlsClient.Close(true);
				socklect.Close(true);
				owner.unhost_host_socklect_disconnect();
				sbx200ki.a(E, "Connection failed");
			}
		}

		/// <summary>
		/// Does nothing when not connected. Close errors are reported inside, and the teardown in
		/// finally runs either way.
		/// </summary>
		public void h()
		{
			sbx200bp owner = this;
			if (dtlsClient == null)
				return;
			try
			{
				try
				{
					dtlsClient.Close(errorSeverity == SeverityFatal);
					socklect.Close(errorSeverity == SeverityFatal);
				}
				catch (System.Exception E)
				{
					sbx200ki.a(E);
				}
			}
			finally
			{
				owner.unhost_host_socklect_disconnect();
			}
		}

		public void a(int length)
		{
			this.base_Recv(length, false);
		}

		public void b(int length)
		{
			this.base_Recv(length, true);
		}

		/// <summary>
		/// The text is sent as UTF-8; plainDataMode picks unencrypted sending instead of DTLS
		/// records.
		/// </summary>
		public void b(string data)
		{
			this.CheckConnectivity();

			try
			{
				byte[] Buffer = SBStrUtils.__Global.StrToUTF8(data);
				if (!plainDataMode)
				{
					dtlsClient.SendData(Buffer, 0, (Buffer == null) ? 0 : Buffer.Length);
				}
				else
				{
					dtlsClient.SendPlainData(Buffer, 0, (Buffer == null) ? 0 : Buffer.Length);
				}
			}
			catch (System.Exception E)
			{
				sbx200ki.a(E, "Failed to send data");
			}
		}

		public void a(byte[] data)
		{
			this.CheckConnectivity();

			try
			{
				if (!plainDataMode)
				{
					dtlsClient.SendData(data, 0, (data == null) ? 0 : data.Length);
				}
				else
				{
					dtlsClient.SendPlainData(data, 0, (data == null) ? 0 : data.Length);
				}
			}
			catch (System.Exception E)
			{
				sbx200ki.a(E, "Failed to send data");
			}
		}

		public bool j()
		{
			bool result;

			this.CheckConnectivity();

			try
			{
				// On the exception path result is set to false before the error is reported.
				result = dtlsClient.SendKeepAlive();
			}
			catch (System.Exception E)
			{
				result = false;
				sbx200ki.a(E, "Operation failed");
			}

			return result;
		}

		public bool k()
		{
			bool result = dtlsClient != null && dtlsClient.Active;
			return result;
		}

		public int m()
		{
			int result = errorOrigin;
			return result;
		}

		public int n()
		{
			int result = errorSeverity;
			return result;
		}

		public byte[] o()
		{
			byte[] result = SBUtils.__Global.CloneArray(receiveBuffer);
			return result;
		}

		public string p()
		{
			string result = SBUtils.__Global.StringOfBytes(receiveBuffer);
			return result;
		}

		public void c(int value)
		{
			errorOrigin = value;
		}

		public void d(int value)
		{
			errorSeverity = value;
		}

		public bool Connected
		{
			get
			{
				sbx200bp owner = this;
				return owner.k();
			}
		}

		public int ErrorOrigin
		{
			get
			{
				sbx200bp owner = this;
				return owner.m();
			}
			set
			{
				sbx200bp owner = this;
				owner.c(value);
			}
		}

		public int ErrorSeverity
		{
			get
			{
				sbx200bp owner = this;
				return owner.n();
			}
			set
			{
				sbx200bp owner = this;
				owner.d(value);
			}
		}

		public override sbx200t.lj cd()
		{
			return mk.a;
		}

		public class mk : sbx200bq.ml
		{
			public static readonly mk a;

			protected mk()
			{
			}

			static mk()
			{
				a = new mk();
			}

			public override System.Type ce()
			{
				return typeof(sbx200bp);
			}

			public override object cf(object owner, object settings)
			{
				return new sbx200bp(owner, settings);
			}
		}
	}
}
