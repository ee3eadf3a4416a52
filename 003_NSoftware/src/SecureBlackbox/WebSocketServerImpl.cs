/*
 * Extends the HTTPS server base with WebSocket support: an turns on AllowWebSockets for bqz, and
 * a8 routes bqz's pong, text, binary, authentication and request events to a subscriber of type
 * sbx200g5 kept in bre. Requests reach the subscriber only when they are GET, and then only with
 * their URL; any other method gets status 405. bq, br and bs send text, binary data or a ping to
 * one connection chosen by ID. Each of them first calls al and passes send failures to sbx200ki.a.
 * Start and stop send a named notification with brc before the base logic runs.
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
	// TWebSocketServer
	public class WebSocketServerImpl: sbx200cb
	{
		protected void FirePong(object sender, long connectionID) /* procedure FirePong(sender: TObject; ConnectionID: int64); */
		{
			// Events are dropped while no subscriber is set. connectionID tells the subscriber
			// which client the event came from.
			if (bre != null)
			{
				((object)bre as sbx200g5).FireKeepAliveResponse(connectionID);
			}
		}
		
		protected void FireTextData(object sender, long connectionID, string data, bool isFinal) /* procedure FireTextData(sender: TObject; ConnectionID: int64; Data: string; isFinal: boolean); */
		{
			if (bre != null)
			{
				((object)bre as sbx200g5).FireTextData(connectionID, data, isFinal);
			}
		}
		
		protected void FireBinaryData(object sender, long connectionID, byte[] data, bool isFinal) /* procedure FireBinaryData(sender: TObject; ConnectionID: int64; const Data: Classes.TBytes; isFinal: boolean); */
		{
			if (bre != null)
			{
				((object)bre as sbx200g5).FireBinaryData(connectionID, data, isFinal);
			}
		}
		
		protected override SBSSLServer.TElSimpleSSLServer an() /* function CreateServer: TElSimpleSSLServer; */
		{
			SBSSLServer.TElSimpleSSLServer server = base.an();
			// AllowWebSockets is turned on right after base.an returns, before the server object
			// is handed back.
			bqz.AllowWebSockets = true;
			return server;
		}
		
		protected override void ao(object subscriber, object relay) /* procedure SetNotificationRelay(Subscriber: TObject; Relay: TObject); */
		{
			// Other subscriber types are ignored, and bre keeps its previous value.
			if (subscriber is sbx200g5)
			{
				bre = (sbx200g5)subscriber;
			}
		}
		
		protected override void a8() /* procedure InternalInitialize; */
		{
			bqz.OnWebSocketPong += new SBHTTPSServer.TSBSimpleHTTPSWSPongEvent(this.FirePong);
			bqz.OnWebSocketTextData += new SBHTTPSServer.TSBSimpleHTTPSWSTextDataEvent(this.FireTextData);
			bqz.OnWebSocketBinaryData += new SBHTTPSServer.TSBSimpleHTTPSWSBinaryDataEvent(this.FireBinaryData);
			// a1 and a2 are overridable, so a subclass changes their behaviour by overriding them
			// rather than subscribing again.
			bqz.OnAuthAttempt += new SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent(a1);
			bqz.OnRequest += new SBHTTPSServer.TSBSimpleHTTPSServerRequestEvent(a2);
		}
		
		protected override void a1(object sender, long connectionID, string username, string password, ref bool accept) /* procedure FireAuthAttempt(sender: TObject; ConnectionID: int64; var Username: string; var Password: string; var Accept: boolean); */
		{
			// accept reaches the subscriber through acceptRef and is read back afterwards. With no
			// subscriber, the server's value stands.
			bool[] acceptRef = sbx200jo.b(accept);
			if (bre != null)
			{
				((object)bre as sbx200g5).FireAuthAttempt(connectionID, username, password, acceptRef);
			}
			accept = sbx200jo.a(acceptRef);
		}
		
		protected override void a2(object sender, long connectionID, SBHTTPSServer.TElHTTPServerRequestParams requestParams, SBHTTPSServer.TElHTTPServerResponseParams response, ref bool accept) /* procedure FireGetRequest(sender: TObject; ConnectionID: int64; Params: TElHTTPServerRequestParams; Response: TElHTTPServerResponseParams; var Accept: boolean); */
		{
			bool[] acceptRef = sbx200jo.b(accept);
			if (bre != null)
			{
				// Only GET is forwarded, and only with its URL. For POST, PUT or any other method,
				// the response gets status 405 and accept is forced to true without asking the
				// subscriber.
				if (requestParams.Method == SBHTTPSCommon.TSBHTTPMethod.hmGet)
				{
					((object)bre as sbx200g5).FireGetRequest(connectionID, requestParams.URL, acceptRef);
				}
				else 
				{
					response.StatusCode = 405;
					acceptRef = sbx200jo.b(true);
				}
			}
			// With no subscriber neither branch runs, whatever the method. accept keeps its
			// incoming value and the status code is not touched.
			accept = sbx200jo.a(acceptRef);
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

		public WebSocketServerImpl(object owner, object notificationRelay) : base(owner, notificationRelay)
		{
		}

		public override void cj() /* procedure Destroy*/
		{
			base.cj();
		}
		
		public static void Register() /* class procedure Register*/
		{
			RegisterInstance(WebSocketServerImpl.Registration.Instance);
		}
		
		public static void Unregister() /* class procedure Unregister*/
		{
			UnregisterInstance((sbx200t.lj)WebSocketServerImpl.Registration.Instance);
		}

		public override void ap() /* procedure InternalStartServer;*/
		{
			WebSocketServerImpl server = this;
			server.a(0, "CWebSocketServer.BeforeStartServer.HTTPSServer", (object)brc);
			base.ap();
		}
		
		public override void aq() /* procedure InternalStopServer;*/
		{
			WebSocketServerImpl server = this;
			server.a(0, "CWebSocketServer.BeforeStopServer.HTTPSServer", (object)brc);
			base.aq();
		}
		
		public override void bq(long connectionID, string data) /* procedure SendWSText(ConnectionID: int64; Data: string); */
		{
			WebSocketServerImpl server = this;
			// al runs before every send and outside the try block, so anything it raises is not
			// wrapped as a send failure.
			server.al();
			try
			{
				bqz.SendWSText(connectionID, data);
			}
			catch (System.Exception error)
			{
				sbx200ki.a(error, "Failed to send data");
			}
		}
		
		public override void br(long connectionID, byte[] data) /* procedure SendWSData(ConnectionID: int64; Data: TBytes); */
		{
			WebSocketServerImpl server = this;
			server.al();
			try
			{
				bqz.SendWSData(connectionID, data);
			}
			catch (System.Exception error)
			{
				sbx200ki.a(error, "Failed to send data");
			}
		}

		public override bool bs(long connectionID) /* function SendWSPing(ConnectionID: int64): bool; */
		{
			WebSocketServerImpl server = this;
			server.al();
			bool result;
			try
			{
				bqz.SendWSPing(connectionID);
				// Returns true only when SendWSPing returns without throwing. The reply is
				// reported later through FirePong.
				result = true;
			}
			catch (System.Exception error)
			{
				// result is set to false before the error is handed to sbx200ki.a.
				result = false;
				sbx200ki.a(error, "Failed to send data");
			}
			return result;
		}
		
		public override sbx200t.lj cd() /* function GetRegistration: TElClassRegistration; */
		{
			return WebSocketServerImpl.Registration.Instance;
		}
		
		public static void RegisterInstance(sbx200t.lj registration) /* class procedure RegisterInstance(Registration: TElClassRegistration); */
		{
			sbx200cb.b(registration);
		}
		
		public static void UnregisterInstance(sbx200t.lj registration) /* class procedure UnregisterInstance(Registration: TElClassRegistration); */
		{
			sbx200cb.a(registration);
		}
		
		// TWebSocketServerRegistration
		public class Registration: sbx200cb.mu
		{
			/// <summary>
			/// Built once by the static constructor. Register and Unregister both reach this same
			/// object.
			/// </summary>
			public static readonly WebSocketServerImpl.Registration Instance;
			
			protected Registration() : base()
			{
			}
			
			static Registration()
			{
				Instance = new WebSocketServerImpl.Registration();
			}
			
			public override System.Type ce() /* function InstanceClass: TElClass; */
			{
				return typeof(WebSocketServerImpl);
			}
			
			public override object cf(object owner, object notificationRelay) /* function Instantiate(Owner: TObject; NotificationRelay: TObject): TObject; */
			{
				return new WebSocketServerImpl(owner, notificationRelay);
			}
			
			public override void cg() /* procedure RegisterInstance; */
			{
				WebSocketServerImpl.RegisterInstance(this);
			}
			
			public override void ch() /* procedure UnregisterInstance; */
			{
				WebSocketServerImpl.UnregisterInstance((sbx200t.lj)this);
			}
		}
	}
}
