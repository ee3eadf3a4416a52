/*
 * Wraps a TElSimpleWebDAVServer created in an and forwards its quota, authentication and
 * before-request events to the subscriber held in bre. By-reference arguments go to the subscriber
 * as arrays, and the values left in those arrays are copied back. The constructor creates
 * userList, points users at it and subscribes to the server events, so webDavServer must already
 * have been set by an. DocumentRoot, MetadataRoot and the authentication options pass straight
 * through to the wrapped server. Starting replaces the wrapped server's users with the entries of
 * userList, and stopping flushes metadata before the base stop logic runs.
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
using System.IO;

namespace SecureBlackbox
{
	// TWebDAVServer
	public partial class WebDAVServerImpl: sbx200cc
	{
		/// <summary>
		/// Typed reference to the same object that an returns as the base server, so
		/// WebDAV-specific members can be reached without casting.
		/// </summary>
		protected SBWebDAVServer.TElSimpleWebDAVServer webDavServer;
		/// <summary>
		/// userList is the list this object owns and copies into the server on each start. users is
		/// what GetUsers returns and is either userList or null.
		/// </summary>
		protected sbx200ap userList;
		protected sbx200ap users;
		
		protected override SBSSLServer.TElSimpleSSLServer an() /* function CreateServer: TElSimpleSSLServer; */
		{
			SBSSLServer.TElSimpleSSLServer server = new SBWebDAVServer.TElSimpleWebDAVServer();
			// Set here so that every server created by an already has DeleteWithProperties on
			// before any request is served.
			webDavServer = (object)server as SBWebDAVServer.TElSimpleWebDAVServer;
			webDavServer.DeleteWithProperties = true;
			return server;
		}
		
		protected override void ao(object subscriber, object relay) /* procedure SetNotificationRelay(Subscriber: TObject; Relay: TObject); */
		{
			// Subscribers of any other type are ignored, leaving bre unchanged; the relay argument
			// is not used.
			if (subscriber is sbx200g1)
			{
				bre = (sbx200g1)subscriber;
			}
		}
		
		/// <summary>
		/// Runs from the constructor and dereferences webDavServer, so an must already have
		/// assigned it. Each handler is added once per instance.
		/// </summary>
		protected virtual void InternalInitialize() /* procedure InternalInitialize; */
		{
			webDavServer.OnQueryQuota += new SBWebDAVServer.TSBSimpleWebDAVQueryQuotaEvent(this.FireQueryQuota);
			webDavServer.OnAuthAttempt += new SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent(this.FireAuthAttempt);
			webDavServer.OnBeforeRequest += new SBWebDAVServer.TSBSimpleWebDAVBeforeRequestEvent(this.FireBeforeRequest);
		}
		
		protected virtual void FireAuthAttempt(object sender, long connectionID, string username, string password, ref bool accept) /* procedure FireAuthAttempt(sender: TObject; ConnectionID: int64; var Username: string; var Password: string; var Accept: boolean); */
		{
			// accept travels to the relay inside acceptRef and is read back from it afterwards.
			// With no relay, the incoming value is returned unchanged.
			bool[] acceptRef = sbx200jo.b(accept);
			if (bre != null)
			{
				((object)bre as sbx200g1).FireAuthAttempt(connectionID, username, password, acceptRef);
			}
			accept = sbx200jo.a(acceptRef);
		}
		
		protected virtual void FireQueryQuota(object sender, long connectionID, string path, ref long totalSpace, ref long freeSpace) /* procedure FireQueryQuota(sender: TObject; ConnectionID: int64; Path: string; var TotalSpace: int64; var FreeSpace: int64); */
		{
			// With no relay, totalSpace and freeSpace keep the values the server passed in.
			if (bre != null)
			{
				long[] totalSpaceRef = sbx200jo.b(totalSpace);
				long[] freeSpaceRef = sbx200jo.b(freeSpace);
				((object)bre as sbx200g1).FireQueryQuota(connectionID, path, totalSpaceRef, freeSpaceRef);
				totalSpace = sbx200jo.a(totalSpaceRef);
				freeSpace = sbx200jo.a(freeSpaceRef);
			}
		}
		
		protected void FireBeforeRequest(object sender, long connectionID, SBHTTPSServer.TElHTTPServerRequestParams requestParams, ref bool accept, ref int statusCode, ref string statusDescription) /* procedure FireBeforeRequest(sender: TObject; ConnectionID: int64; Params: TElHTTPServerRequestParams; var Accept: boolean; var StatusCode: integer; var StatusDescription: string); */
		{
			bool[] acceptRef;
			// method stays null for any Method value not listed below. For hmCustom it takes the
			// request's own CustomMethod text.
			string method = null;
			if (bre != null)
			{
				acceptRef = sbx200jo.b(accept);
				switch (requestParams.Method)
				{
					case SBHTTPSCommon.TSBHTTPMethod.hmGet:
						method = "GET";
						break;
					case SBHTTPSCommon.TSBHTTPMethod.hmPost:
						method = "POST";
						break;
					case SBHTTPSCommon.TSBHTTPMethod.hmHead:
						method = "HEAD";
						break;
					case SBHTTPSCommon.TSBHTTPMethod.hmOptions:
						method = "OPTIONS";
						break;
					case SBHTTPSCommon.TSBHTTPMethod.hmDelete:
						method = "DELETE";
						break;
					case SBHTTPSCommon.TSBHTTPMethod.hmTrace:
						method = "TRACE";
						break;
					case SBHTTPSCommon.TSBHTTPMethod.hmPut:
						method = "PUT";
						break;
					case SBHTTPSCommon.TSBHTTPMethod.hmConnect:
						method = "CONNECT";
						break;
					case SBHTTPSCommon.TSBHTTPMethod.hmCustom:
						method = requestParams.CustomMethod;
						break;
				}
				((object)bre as sbx200g1).FireBeforeRequest(connectionID, method, requestParams.URL, acceptRef);
				// A rejection by the relay becomes 405 Method Not Allowed. When the relay accepts,
				// statusCode and statusDescription are left as the server set them.
				accept = sbx200jo.a(acceptRef);
				if (!accept)
				{
					statusCode = 405;
					statusDescription = "Method Not Allowed";
				}
			}
		}
		
		public sbx200ap GetUsers() /* getter Users*/
		{
			sbx200ap result = users;
			return result;
		}
		
		public void SetUsers(sbx200ap value) /* setter Users*/
		{
			// Assigning the current value again does nothing. A non-null value is passed to
			// userList.c and users then points at userList, so the object keeps its own list
			// rather than the one given. Null empties userList and makes GetUsers return null.
			if (value != users)
			{
				if (value != null)
				{
					userList.c(value);
					users = userList;
				}
				else 
				{
					userList.Clear();
					users = null;
				}
			}
		}
		
		public string GetDocumentRoot() /* getter DocumentRoot*/
		{
			string result = webDavServer.DocumentRoot;
			return result;
		}

		public void SetDocumentRoot(string value) /* setter DocumentRoot*/
		{
			webDavServer.DocumentRoot = value;
		}

		public string GetMetadataRoot() /* getter MetadataRoot*/
		{
			string result = webDavServer.MetadataRoot;
			return result;
		}

		public void SetMetadataRoot(string value) /* setter MetadataRoot*/
		{
			webDavServer.MetadataRoot = value;
		}

		public string GetAuthRealm() /* getter AuthRealm*/
		{
			string result = webDavServer.AuthRealm;
			return result;
		}

		public void SetAuthRealm(string value) /* setter AuthRealm*/
		{
			webDavServer.AuthRealm = value;
		}

		public bool GetAuthBasic() /* getter AuthBasic*/
		{
			bool result = webDavServer.AuthBasic;
			return result;
		}

		public void SetAuthBasic(bool value) /* setter AuthBasic*/
		{
			webDavServer.AuthBasic = value;
		}

		public bool GetAuthDigest() /* getter AuthDigest*/
		{
			bool result = webDavServer.AuthDigest;
			return result;
		}

		public void SetAuthDigest(bool value) /* setter AuthDigest*/
		{
			webDavServer.AuthDigest = value;
		}

		public int GetAuthDigestExpire() /* getter AuthDigestExpire*/
		{
			int result = webDavServer.AuthDigestExpire;
			return result;
		}

		public void SetAuthDigestExpire(int value) /* setter AuthDigestExpire*/
		{
			webDavServer.AuthDigestExpire = value;
		}

		public int GetMetadataFlushTimeout() /* getter MetadataFlushTimeout*/
		{
			// The wrapped value is divided by 1000 using integer division. A stored 2500 reads
			// back as 2, and SetMetadataFlushTimeout(2) then stores 2000, not 2500.
			int result = webDavServer.MetadataFlushTimeout / 1000;
			return result;
		}

		public void SetMetadataFlushTimeout(int value) /* setter MetadataFlushTimeout*/
		{
			webDavServer.MetadataFlushTimeout = value * 1000;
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

		public WebDAVServerImpl(object owner, object notificationRelay) : base(owner, notificationRelay)
		{
			// userList must exist before any start, because ap reads userList.Count.
			userList = new sbx200ap();
			users = userList;
			InternalInitialize();
		}

		public override void cj() /* procedure Destroy*/
		{
			object list = userList;
			sbx200jo.a(ref list);
			userList = (sbx200ap)list;
			base.cj();
		}
		
		public static void Register() /* class procedure Register*/
		{
			RegisterInstance((sbx200t.lj)WebDAVServerImpl.Registration.Instance);
		}
		
		public static void Unregister() /* class procedure Unregister*/
		{
			UnregisterInstance((sbx200t.lj)WebDAVServerImpl.Registration.Instance);
		}

		public override void ap() /* procedure InternalStartServer;*/
		{
			WebDAVServerImpl server = this;
			// The server's users are cleared and refilled from userList on every start, so changes
			// to Users only take effect at the next start. With three entries, last goes from 2 to
			// 3 and indexes 0, 1 and 2 are added. An empty list gives last = -1, and the loop is
			// skipped.
			webDavServer.Users.Clear();
			int index;
			int last = userList.Count - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do {
					webDavServer.Users.AddUniversalUser(userList.a(index).NativeUser);
					index++;
				}
				while(index != last);
			}
			// The notification and the user copy both come before base.ap, so the server starts
			// with its final user set.
			server.a(0, "CWebDAVServer.BeforeStartServer.WebDAVServer", (object)brc);
			base.ap();
		}
		
		public override void aq() /* procedure InternalStopServer;*/
		{
			WebDAVServerImpl server = this;
			server.a(0, "CWebDAVServer.BeforeStopServer.WebDAVServer", (object)brc);
			// Flushing before base.aq writes pending metadata before the base stop logic runs.
			webDavServer.FlushMetadata();
			base.aq();
		}
		
		public sbx200ap Users 
		{
			get 
			{
				WebDAVServerImpl server = this;
				return server.GetUsers();
			}
			set 
			{
				WebDAVServerImpl server = this;
				server.SetUsers(value);
			}
		}
        
		public override sbx200t.lj cd() /* function GetRegistration: TElClassRegistration; */
		{
			return WebDAVServerImpl.Registration.Instance;
		}
		
		public static void RegisterInstance(sbx200t.lj registration) /* class procedure RegisterInstance(Registration: TElClassRegistration); */
		{
			sbx200cc.b(registration);
		}
		
		public static void UnregisterInstance(sbx200t.lj registration) /* class procedure UnregisterInstance(Registration: TElClassRegistration); */
		{
			sbx200cc.a(registration);
		}
		
		// TWebDAVServerRegistration
		public class Registration: sbx200cc.mv
		{
			/// <summary>
			/// Created once by the static constructor. Register, Unregister and cd all use this
			/// same object.
			/// </summary>
			public static readonly WebDAVServerImpl.Registration Instance;
			
			protected Registration() : base()
			{
			}
			
			static Registration()
			{
				Instance = new WebDAVServerImpl.Registration();
			}
			
			public override System.Type ce() /* function InstanceClass: TElClass; */
			{
				return typeof(WebDAVServerImpl);
			}
			
			/// <summary>
			/// Each call builds a new WebDAVServerImpl with the given owner and relay.
			/// </summary>
			public override object cf(object owner, object notificationRelay) /* function Instantiate(Owner: TObject; NotificationRelay: TObject): TObject; */
			{
				return new WebDAVServerImpl(owner, notificationRelay);
			}
			
			public override void cg() /* procedure RegisterInstance; */
			{
				WebDAVServerImpl.RegisterInstance((sbx200t.lj)this);
			}
			
			public override void ch() /* procedure UnregisterInstance; */
			{
				WebDAVServerImpl.UnregisterInstance((sbx200t.lj)this);
			}
		}
	}
}
