/*
 * Runs a WebSocket client on top of the HTTPS client in bpj and forwards its events to a
 * subscriber of type sbx200g3 stored in relay. ak makes bpj follow every redirection. It also
 * makes each TElWebSocketClient that bpj is about to use route its pong, text and binary events to
 * relay. Connect performs the upgrade through bpj.StartWS, keeps the resulting wsClient and
 * socket, and starts an sbx200we worker over them. SendText, SendData and Ping treat that worker's
 * presence as being connected. InternalDisconnect, used by Disconnect, by Destroy and on a failed
 * Connect, terminates the worker and drops it.
 */
using SBSocket;
using SBSSLCommon;
using SBHTTPSCommon;
using SBHTTPSClient;
using SBHTTPSServer;
using SBWebSocketCommon;
using SBWebSocketClient;
using SBWebSocketServer;
using SBWebDAVCommon;
using SBWebDAVClient;
using SBWebDAVServer;
using SBWebSocketExtensionCommon;
using SBWebSocketPerMessageCompressionCommon;

using System;

namespace SecureBlackbox
{
	// TWebSocketClient
	public class WebSocketClientImpl: sbx200b4
	{
		/// <summary>
		/// Set only by aj. Every forwarding method checks it for null, so events are dropped while
		/// no subscriber is set.
		/// </summary>
		private sbx200g3 relay;
		protected SBWebSocketClient.TElWebSocketClient wsClient;
		protected SBSocket.TElSocket socket;
		/// <summary>
		/// Non-null only between a successful Connect and the next InternalDisconnect; wsClient and
		/// socket are not cleared along with it.
		/// </summary>
		protected sbx200we worker;
		
		protected override void ae(string certificate, bool[] valid) /* procedure FireCertificateValidate(const Certificate: Classes.TBytes; var Valid: boolean); */
		{
			if (relay != null)
			{
				relay.FireCertificateValidate(certificate, valid);
			}
		}
		
		protected override void af(string certificateContent, string hashAlgorithm, string hashValue, string signature, string[] algorithms) /* procedure FireExternalSign(const CertificateContent: Classes.TBytes; var HashAlgorithm: String; var HashValue: Classes.TBytes; var Signature: Classes.TBytes; var Algorithms: ArrayOfString); */
		{
			if (relay != null)
			{
				relay.FireExternalSign(certificateContent, hashAlgorithm, hashValue, signature, algorithms);
			}
		}
		
		protected void KeepAliveResponse(object sender) /* procedure KeepAliveResponse(Sender: TObject); */
		{
			if (relay != null)
			{
				relay.FireKeepAliveResponse();
			}
		}
		
		protected void TextData(object sender, string data, bool isFinal) /* procedure TextData(Sender: TObject; Data: string; isFinal: boolean); */
		{
			if (relay != null)
			{
				relay.FireTextData(data, isFinal);
			}
		}
		
		protected void BinaryData(object sender, byte[] data, bool isFinal) /* procedure BinaryData(Sender: TObject; const Data: Classes.TBytes; isFinal: boolean); */
		{
			if (relay != null)
			{
				relay.FireBinaryData(data, isFinal);
			}
		}
		
		protected void DoBeforeWebSocketClientUsage(object sender, SBWebSocketClient.TElWebSocketClient webSocketClient, SBHTTPSClient.TElHTTPSClient httpsClient) /* procedure DoBeforeWebSocketClientUsage(sender: TObject; WebSocketClient: TElWebSocketClient; HTTPSClient: TElHTTPSClient); */
		{
			// Runs each time bpj raises OnBeforeWebSocketClientUsed, so every client it hands over
			// gets the same routing to relay.
			webSocketClient.OnPong += new SBWebSocketCommon.TSBWSPongEvent(this.KeepAliveResponse);
			webSocketClient.OnTextData += new SBWebSocketCommon.TSBWSTextDataEvent(this.TextData);
			webSocketClient.OnBinaryData += new SBWebSocketCommon.TSBWSBinaryDataEvent(this.BinaryData);
		}
		
		protected override void bp(object sender, string redirectionLocation, ref string newRedirectionLocation, ref bool process) /* procedure RedirectionHandler(Sender: TObject; RedirectionLocation: string; var NewRedirectionLocation: string; var Process: boolean); */
		{
			// Every redirect is followed, and newRedirectionLocation is left as given.
			process = true;
		}
		
		protected void InternalDisconnect() /* procedure InternalDisconnect; */
		{
			// Once worker is null, further calls do nothing.
			if (worker != null)
			{
				worker.Terminate();
				worker = null;
			}
		}
		
		protected override void aj(object subscriber, object notificationRelay) /* procedure SetNotificationRelay(Subscriber: TObject; Relay: TObject); */
		{
			if (subscriber is sbx200g3)
			{
				relay = (sbx200g3)subscriber;
			}
		}
		
		protected override void ak() /* procedure InternalInitialize; */
		{
			WebSocketClientImpl client = this;
			((sbx200bq)client).b(bpj);
			bpj.OnRedirection += new SBHTTPSClient.TSBHTTPRedirectionEvent(bp);
			bpj.OnBeforeWebSocketClientUsed += new SBHTTPSClient.TSBHTTPBeforeWebSocketClientUsedEvent(this.DoBeforeWebSocketClientUsage);
		}
		
		public bool GetConnected() /* function Get_Connected: bool; */
		{
			// All three conditions are needed. A worker may still exist while wsClient has gone
			// inactive, and wsClient can remain set after InternalDisconnect.
			bool result = worker != null && wsClient != null && wsClient.Active;
			return result;
		}

		protected override string cb(string name) /* Get */
		{
			string result = base.cb(name);
			return result;
		}

		protected override void cc(string name, string value) /* Set */
		{
			base.cc(name, value);
		}

		public WebSocketClientImpl(object owner, object notificationRelay) : base(owner, notificationRelay)
		{
		}

		public override void cj() /* procedure Destroy*/
		{
			WebSocketClientImpl client = this;
			client.InternalDisconnect();
			base.cj();
		}
		
		public void Connect(string target) /* procedure Connect(Target: string); */
		{
			WebSocketClientImpl client = this;
			// A target rejected by this check raises error 1048577 before anything else is done.
			if (sbx200jo.y(target))
			{
				sbx200jo.b(1048577, "No address specified");
			}
			client.ca();
			try
			{
				client.a(0, "CWebSocketClient.BeforeConnect.HTTPSClient", (object)bpj);
				// StartWS returns the HTTP status of the upgrade. Only 101 Switching Protocols
				// continues; any other code, such as 403, is raised with that code and the text
				// Connection failed.
				int statusCode = bpj.StartWS(target, out wsClient, out socket);
				if (statusCode != 101)
				{
					sbx200jo.b(statusCode, "Connection failed");
				}
				worker = new sbx200we(wsClient, socket);
				worker.Resume();
			}
			catch (sbx200n)
			{
				// sbx200n errors are rethrown unchanged after cleanup. This catch must stay ahead
				// of the general one below, which takes every other exception.
				client.InternalDisconnect();
				throw ;
			}
			catch (System.Exception error)
			{
				// Any other exception is handed to sbx200ki.a with the text Connection failed,
				// after the worker has been cleaned up.
				client.InternalDisconnect();
				sbx200ki.a(error, "Connection failed");
			}
		}
		
		public void Disconnect() /* procedure Disconnect; */
		{
			WebSocketClientImpl client = this;
			client.a(0, "CWebSocketClient.BeforeDisconnect.HTTPSClient", (object)bpj);
			client.InternalDisconnect();
		}
		
		public void SendText(string data) /* procedure SendText(Data: string); */
		{
            // Sending requires a worker, which only a successful Connect creates; otherwise error
            // 1048579 is raised.
            if (worker == null)
            {
                sbx200jo.b(1048579, "The client is not connected");
            }
            try
			{
				wsClient.SendText(data);
			}
			catch (System.Exception error)
			{
				// Failures raised by wsClient are handed to sbx200ki.a with a fixed message.
				sbx200ki.a(error, "Failed to send data");
			}
		}
		
		public void SendData(byte[] data) /* procedure SendData(Data: TBytes); */
		{
			if (worker == null)
			{
				sbx200jo.b(1048579, "The client is not connected");
			}
			try
			{
				wsClient.SendData(data);
			}
			catch (System.Exception error)
			{
				sbx200ki.a(error, "Failed to send data");
			}
		}
		
		public bool Ping() /* function Ping: bool; */
		{
			if (worker == null)
			{
				sbx200jo.b(1048579, "The client is not connected");
			}
			bool result;
			try
			{
				// Returns true only when wsClient.Ping returns without throwing. The reply itself
				// arrives later through KeepAliveResponse.
				wsClient.Ping();
				result = true;
			}
			catch (System.Exception error)
			{
				result = false;
				sbx200ki.a(error, "Failed to send data");
			}
			return result;
		}
		
		public override sbx200t.lj cd() /* function GetRegistration: TElClassRegistration; */
		{
			return WebSocketClientImpl.Registration.Instance;
		}
		
		// TWebSocketClientRegistration
		public class Registration: sbx200b4.mr
		{
			public static readonly WebSocketClientImpl.Registration Instance;
			
			protected Registration() : base()
			{
			}
			
			static Registration()
			{
				Instance = new WebSocketClientImpl.Registration();
			}
			
			public override System.Type ce() /* function InstanceClass: TElClass; */
			{
				return typeof(WebSocketClientImpl);
			}
			
			public override object cf(object owner, object notificationRelay) /* function Instantiate(Owner: TObject; NotificationRelay: TObject): TObject; */
			{
				return new WebSocketClientImpl(owner, notificationRelay);
			}
		}
	}
}
