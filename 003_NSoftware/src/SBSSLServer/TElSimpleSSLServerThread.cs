/*
 * Runs one accepted TLS connection for the owning TElSimpleSSLServer by driving a TElSSLServer
 * over the thread's socket. The constructor calls CreateTransport, which makes the SSL server that
 * serves as both FTransport and FServer. Setup then copies the owner's settings onto it and hooks
 * its events. Those events arrive at the Do* handlers, which pass them to the owner's delegates
 * with this thread as sender so each callback knows its connection. Open and DataAvailable hand
 * work to the transport, and Close frees the transport, after which Active is false and sending
 * throws.
 */
using System;
using SBUtils;
using SBTypes;
using SBX509;
using SBCustomCertStorage;
using SBBaseClasses;
using SBSSLCommon;
using SBPublicKeyCrypto;

namespace SBSSLServer
{
	using SBTCPServer;
	
	 public class TElSimpleSSLServerThread: TElTCPServerClientThread
	{
		/// <summary>
		/// The SSL engine made by CreateTransport; in this class it is the same object as
		/// FTransport, so Close sets it to null when it frees the transport.
		/// </summary>
		private TElSSLServer FServer;
		
		protected internal TElTransportControlBase FTransport;
		
		/// <summary>
		/// Holds each client certificate seen by DoCertificateValidate during the current
		/// handshake, in the order they arrive; DoRenegotiationStart clears it and
		/// GetConnectionInfo exports it.
		/// </summary>
		protected internal TElMemoryCertStorage FClientChain;

		/// <summary>
		/// Uses an "as" cast, so an owner that is not a TElSimpleSSLServer gives null, and every
		/// handler below reads through this result.
		/// </summary>
		private TElSimpleSSLServer GetOwner()
		{
			return (object) FOwner as TElSimpleSSLServer;
		}

		/// <summary>
		/// Each Do* handler passes this thread, not the SSL server in Sender, to the owner's
		/// delegate, and does nothing when that delegate is unset.
		/// </summary>
		protected internal void  DoSSLError(object Sender, int ErrorCode, bool Fatal, bool Remote)
		{
			if (GetOwner().FOnSSLError != null)
				GetOwner().FOnSSLError(this, ErrorCode, Fatal, Remote);
        }

        protected internal void DoExtensionsReceived(object Sender, TSBSSLExtensionDisposition Disp)
        {
            if (GetOwner().FOnExtensionsReceived != null)
                GetOwner().FOnExtensionsReceived(this, Disp);
        }

        protected internal void DoExtensionsPrepared(object Sender, TSBSSLExtensionDisposition Disp)
        {
            if (GetOwner().FOnExtensionsPrepared != null)
                GetOwner().FOnExtensionsPrepared(this, Disp);
        }

        protected internal void DoRenegotiationStart(object Sender, bool Safe, ref bool Allow)
        {
            // The chain is emptied before the owner decides on renegotiation, so certificates from
            // the new handshake are not mixed with the earlier ones.
            FClientChain.Clear();
            if (GetOwner().FOnRenegotiationStart != null)
                GetOwner().FOnRenegotiationStart(this, Safe, ref Allow);
        }

		protected internal void  DoCertificateURLs(object Sender, TElClientCertURLsSSLExtension URLs, TElMemoryCertStorage Certificates)
		{
			if (GetOwner().FOnCertificateURLs != null)
				GetOwner().FOnCertificateURLs(this, URLs, Certificates);
		}
		
		protected internal void  DoCiphersNegotiated(object Sender)
		{
			if (GetOwner().FOnCiphersNegotiated != null)
				GetOwner().FOnCiphersNegotiated(this);
		}
		
		protected internal void  DoKeyNeeded(object Sender, byte[] Identity, ref byte[] Key, ref int CipherSuite)
		{
			if (GetOwner().FOnKeyNeeded != null)
				GetOwner().FOnKeyNeeded(this, Identity, ref Key, ref CipherSuite);
		}
		
		protected internal void  DoCertificateValidate(object Sender, TElX509Certificate Certificate, ref TSBCertificateValidity Validity, ref int Reason)
		{
			// The certificate starts out invalid with reason 0, so with no owner handler every
			// client certificate is rejected.
			Validity = TSBCertificateValidity.cvInvalid;
			Reason = 0;
			// It is added before the owner's handler runs, so a rejected certificate still stays
			// in ClientChain.
			FClientChain.Add(Certificate, false);
			if (GetOwner().FOnCertificateValidate != null)
				GetOwner().FOnCertificateValidate(this, Certificate, ref Validity, ref Reason);
		}

		protected internal bool DoGetSrpDb(object Sender, string UserName, ref byte[] N, 
			ref byte[] G, ref byte[] S, ref byte[] V)
		{
			// Gives false when the owner has no SRP lookup handler, which tells the SSL server
			// that no entry was found for UserName.
			return GetOwner().FSRPDbNeeded != null ? GetOwner().FSRPDbNeeded(this, UserName, ref N, ref G, ref S, ref V) : false;
		}

        /// <summary>
        /// Both owner events fire for each block, first the plain one and then the one that also
        /// carries ThreadId.
        /// </summary>
        protected internal virtual void DoData(object Sender, byte[] Buffer)
        {
            if (GetOwner().FOnData != null)
                GetOwner().FOnData(this, Buffer);
            if (GetOwner().FOnDataFromClient != null)
                GetOwner().FOnDataFromClient(this, ThreadId, Buffer);
        }
			
		protected internal void  DoRemoteSign(object Sender, TElPublicKeyMaterial KeyMaterial, TElPublicKeyCrypto Crypto, 
			byte[] Hash, ref byte[] SignedHash)
		{
			if (GetOwner().FOnRemoteSign != null)
				GetOwner().FOnRemoteSign(this, ThreadId, KeyMaterial, Crypto, Hash, ref SignedHash);
		}

		protected internal void  DoRemoteDecrypt(object Sender, TElPublicKeyMaterial KeyMaterial, TElPublicKeyCrypto Crypto, 
			byte[] Data, ref byte[] DecryptedData)
		{
			if (GetOwner().FOnRemoteDecrypt != null)
				GetOwner().FOnRemoteDecrypt(this, ThreadId, KeyMaterial, Crypto, Data, ref DecryptedData);
		}

		/// <summary>
		/// The constructor calls this virtual method, so an override runs before the derived
		/// constructor body and must set FServer itself if it uses a different engine.
		/// </summary>
		protected internal virtual TElTransportControlBase CreateTransport()
		{
			FServer = new TElSSLServer();
			return FServer;
		}
		
		protected internal virtual TElSSLServer GetSSLServer()
		{
			return FServer;
		}
		
		protected internal override void  Open()
		{
			FTransport.Open();
		}
		
		protected internal override void  DataAvailable()
		{
			FTransport.DataAvailable();
		}
		
		/// <summary>
		/// Runs after the TCP server has set Owner, Socket and timeouts and before it resumes the
		/// thread, so the engine is fully configured before any traffic flows.
		/// </summary>
		protected internal override void  Setup()
		{
			
			
			FServer.Enabled = GetOwner().UseTLS;
			FServer.CertStorage = GetOwner().CertStorage;
			
			FServer.Configure(GetOwner().FConfiguration);
			
			FServer.Versions = GetOwner().Versions;
			FServer.Options = GetOwner().Options;
            FServer.RenegotiationAttackPreventionMode = GetOwner().RenegotiationAttackPreventionMode;
			FServer.ClientAuthentication = GetOwner().ClientAuthentication;
			FServer.AuthenticationLevel = GetOwner().AuthenticationLevel;
			FServer.ForceCertificateChain = GetOwner().ForceCertificateChain;
			FServer.IgnoreServerNameExtension = GetOwner().IgnoreServerNameExtension;
			FServer.AllowPSKOnly = GetOwner().AllowPSKOnly;
			FServer.ForceFullAuthWithPSK = GetOwner().ForceFullAuthWithPSK;
			FServer.SessionTicketLifetime = GetOwner().SessionTicketLifetime;
			FServer.KeyStorage = GetOwner().KeyStorage;
			FServer.SessionPool = GetOwner().SessionPool;
			FServer.ClientCertStorage = GetOwner().ClientCertStorage;
			FServer.OnlyWithExtendedMasterSecret = GetOwner().OnlyWithExtendedMasterSecret;
			
			FServer.Extensions.Assign(GetOwner().Extensions);
			
			int i;
			int _to;

			// Copies the owner's short-indexed flags for indices 0 through 241, which is 242
			// entries.
			_to = 241;
			for (i = 0; i <= _to; i++)
				FServer[(short)i] = GetOwner()[(short)i];
			
			// Copies the owner's get_ECCurves values for indices 1 through 30 into the server's
			// int indexer.
			_to = 30;
			for (i = 1; i <= _to; i++)
				FServer[i] = GetOwner().get_ECCurves(i);

			for (i = 0; i <= 2; i++)
				FServer.set_ECPoints(i, GetOwner().get_ECPoints(i));

			FServer.ECCurveType = GetOwner().ECCurveType;
			// These two writes come after the loop above, so they override whatever the owner had
			// for indices 29 and 30.
			FServer[29] = false;
			FServer[30] = false;
			
			FServer.SRPCredentialStore = GetOwner().SRPCredentialStore;
			FServer.OnGetSrpDb += DoGetSrpDb;
			FServer.OnSend += DoSrvSend;
            FServer.OnReceive += DoSrvReceive;
			FServer.OnOpenConnection += DoSrvOpen;
			FServer.OnCloseConnection += DoSrvClose;
			FServer.OnData += DoData;
			FServer.OnError += DoSSLError;
			FServer.OnCertificateValidate += DoCertificateValidate;
			FServer.OnCiphersNegotiated += DoCiphersNegotiated;
            FServer.OnExtensionsReceived += DoExtensionsReceived;
            FServer.OnExtensionsPrepared += DoExtensionsPrepared;
			FServer.OnKeyNeeded += DoKeyNeeded;
			FServer.OnRenegotiationStart += DoRenegotiationStart;
			FServer.OnCertificateURLs += DoCertificateURLs;
			// Remote sign and decrypt are hooked together, and only when a certificate index is
			// set and the owner has a sign handler; without a sign handler the decrypt handler is
			// never wired.
			if (GetOwner().RemoteSigningParams.CertificateIndex >= 0 && 
				GetOwner().FOnRemoteSign != null)
			{
				FServer.RemoteSigningParams.Assign(GetOwner().RemoteSigningParams);
				FServer.OnRemoteSign += DoRemoteSign;
				FServer.OnRemoteDecrypt += DoRemoteDecrypt;
			}
		}
		
		protected internal override void  Cleanup()
		{
			// Closes first only if still active, then frees the transport and the chain before the
			// base cleanup runs.
			if (Active())
				Close(false);
			
            object __tempobj = FTransport;
            SBUtils.__Global.FreeAndNil(ref __tempobj);
            FTransport = (TElTransportControlBase)__tempobj;
            __tempobj = FClientChain;
            SBUtils.__Global.FreeAndNil(ref __tempobj);
            FClientChain = (TElMemoryCertStorage)__tempobj;
            base.Cleanup();
        }
		
		public TElSimpleSSLServerThread()
		{
			// The transport is made here rather than in Setup, so FServer already exists when
			// Setup sets its properties.
			FTransport = CreateTransport();
			FClientChain = new TElMemoryCertStorage();
		}
		
		public void  SendText(string Text)
		{
			byte[] buf;

			// Text is sent as UTF-8, and the temporary buffer is released after sending.
			buf = SBStrUtils.__Global.StrToUTF8(Text);
			SendData(buf);
            SBUtils.__Global.ReleaseArray(ref buf);
		}
		
		public void  SendData(byte[] Buffer)
		{
			// A null buffer is sent with size 0.
			SendData(Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
		}
		
		public void  SendData(byte[] Buffer, int StartIndex, int Size)
		{
			// Throws once Close has freed the transport or the connection has gone inactive.
			if (!Active())
				throw new EElSimpleSSLServerError("Can not send or receive data on closed connection");
			
			FServer.SendData(Buffer, StartIndex, Size);
		}
		
		public bool SendKeepAlive()
		{
			if (!Active())
				throw new EElSimpleSSLServerError("Can not send or receive data on closed connection");

            bool result = FServer.SendKeepAlive();
			
			return result;
		}
		
		public void  GetConnectionInfo(TElSimpleSSLServerConnectionInfo Info, TElMemoryCertStorage CertChain)
		{
			Info.Address = this.Address;
			Info.Port = this.Port;
			TElSSLServer server = GetSSLServer();
			// After Close the SSL server is null, so only Address and Port are filled in; the
			// client chain is still exported.
			if (server != null)
				Info.ConnectionInfo.Assign(server.ConnectionInfo);
			
			if (CertChain != null)
				ClientChain.ExportTo(CertChain);
		}
		
		public override void  Close(bool Silent)
		{
			// A second call returns at once because the first one set FTransport to null.
			if (FTransport == null)
				return;
			try
            {
                FTransport.Close(Silent);
            }
            finally
            {
                // The SSL server reference is cleared in the finally block, so it never points to
                // the freed transport, even when Close throws.
                if ((object)FServer == (object)FTransport)
                    FServer = null;
                object __tempobj = FTransport;
                SBUtils.__Global.FreeAndNil(ref __tempobj);
                FTransport = (TElTransportControlBase)__tempobj;
            }
        }
		
		public override bool Active()
		{
			bool result = FTransport != null && FTransport.GetActive();
			return result;
		}
		
		public TElSSLServer Server
		{
			get
			{ return FServer; }
		}
		
		public TElMemoryCertStorage ClientChain
		{
			get
			{ return FClientChain; }
		}
		
		public TElSSLServer SSLServer
		{
			get
			{ return GetSSLServer(); }
		}

		#region MetaClass

		/// <summary>
		/// Gives code that holds only a thread metaclass a way to learn the concrete type and build
		/// a new instance; GetMetaClass returns its single shared instance.
		/// </summary>
		public class MetaClass : TElTCPServerClientThread.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected MetaClass()
            {
            }

            public override Type ActualType()
			{
				return typeof(TElSimpleSSLServerThread);
			}

			public  object @new()
			{
				return new TElSimpleSSLServerThread();
			}
		}

		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return TElSimpleSSLServerThread.MetaClass.Instance;
		}

		#endregion //MetaClass
	}
}
