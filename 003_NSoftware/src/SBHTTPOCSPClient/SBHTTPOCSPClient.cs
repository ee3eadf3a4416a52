/*
 * Sends OCSP requests over HTTP or HTTPS and hands the reply to the inherited OCSP processing.
 * PerformRequest builds the request with CreateRequest and posts it through the HTTPS client in
 * FHTTPClient into a memory stream. It then checks the status and content type and passes the body
 * to ProcessReply. The public client uses an HTTPS client assigned from outside. The internal
 * subclass made by the factory creates, configures and frees its own client, and checks server
 * certificates with the validator given to the factory.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBStrUtils;
using SBX509;
using SBUtils;
using SBCertValidator;
using SBPKCS10;
using SBOCSPCommon;
using SBOCSPSRVConnection;
using SBSocket;
using SBHTTPSClient;
using SBHTTPCommon;
using SBHTTPSConnection;
using SBConstants;
using SBRandom;
using SBHashFunction;
using SBAlgorithm;
using SBTypes;
using SBOCSPClient;
using SBDumper;

namespace SBHTTPOCSPClient
{
	[PopulateAsyncMethods(false)]
	internal class TElHTTPOCSPIntClient : TElHTTPOCSPClient
	{
		protected internal TElX509CertificateValidator FValidator;

		/// <summary>
		/// Starts from cvInvalid with reason 0, so without a validator every server certificate is
		/// rejected. Only a certificate with no chain, or the first certificate of its chain, goes
		/// through ValidateForSSL at the current UTC time. Any other member of a chain is reported
		/// as cvOk here.
		/// </summary>
		protected internal void HTTPClientCertificateValidate(object Sender, TElX509Certificate Certificate, ref TSBCertificateValidity Validity, ref int Reason)
		{
			Validity = TSBCertificateValidity.cvInvalid;
			Reason = 0;
			if (FValidator != null)
			{
				if ((Certificate.Chain == null) || (Certificate.Chain[0].Equals(Certificate)))
					FValidator.ValidateForSSL(Certificate, "", "", TSBHostRole.hrServer, null, true,
						DateTime.UtcNow, true, ref Validity, ref Reason);
				else
					Validity = TSBCertificateValidity.cvOk;
			}
		}

		public TElHTTPOCSPIntClient()
		{
			// This instance creates and owns its HTTPS client, with a socket timeout of 5000 and
			// the validation handler attached; Destroy frees it.
			FHTTPClient = new TElHTTPSClient(null);
			FHTTPClient.SocketTimeout = 5000;
			FHTTPClient.OnCertificateValidate += HTTPClientCertificateValidate;
		}

		public override void Destroy()
		{
			// The owned client must be freed before base.Destroy, because base.Destroy only sets
			// FHTTPClient to null.
			object LObj = FHTTPClient;
			SBUtils.__Global.FreeAndNil(ref LObj);
			FHTTPClient = (TElHTTPSClient)LObj;
			base.Destroy();
		}
	}

	public class TElHTTPOCSPClient : TElOCSPClient
	{
		protected TElHTTPSClient FHTTPClient;

		/// <summary>
		/// Only stores the reference; neither this setter nor Destroy frees the client, so its
		/// lifetime stays with whoever assigned it.
		/// </summary>
		protected void SetHTTPClient(TElHTTPSClient Value)
		{
			if (FHTTPClient != Value)
				FHTTPClient = Value;
		}

		public override void Destroy()
		{
			FHTTPClient = null;
			base.Destroy();
		}

		
		public override bool SupportsLocation(string URI)
		{
			// Trims and lower-cases the location before testing for an http or https scheme; the
			// factory's check tests the URI as given.
			string LUri = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(URI));
			bool Result = SBStrUtils.__Global.StringStartsWith(LUri, "http://", true) || SBStrUtils.__Global.StringStartsWith(LUri, "https://", true);
			return Result;
		}
		
		public override int PerformRequest(ref short ServerResult, ref byte[] Reply)
		{
			byte[] LRequest = null;
			int LResult;
			MemoryStream LStream;
			string LContentType;
			int LHTTPResult;
			try
			{
				// Fails with 79877 before building a request when no URL is set or no HTTP client
				// is attached.
				if (URL == null || URL.Length == 0 || FHTTPClient == null)
				{
					LResult = 79877;
					return LResult;
				}
				LResult = this.CreateRequest(ref LRequest);
				if (LResult != 0)
					return LResult;
				LStream = new MemoryStream();
				try
				{
					FHTTPClient.RequestParameters.ContentType = "application/ocsp-request";
					// The reply body is written into LStream; the finally block detaches it so the
					// client keeps no reference to the freed stream.
					FHTTPClient.OutputStream = LStream;
					try
					{
						LHTTPResult = FHTTPClient.Post(FURL, LRequest);
					}
					catch (EElHTTPSConnectionShutdownError X)
					{
						if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
							SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
								"HTTPClient", "SBHTTPOCSPClient", "TElHTTPOCSPClient", "PerformRequest", X);
						// A connection shutdown during the post is logged when dumping is on and
						// mapped to 79878; other exceptions propagate.
						LResult = 79878;
						return LResult;
					}
					if (LHTTPResult != 200)
					{
						LResult = 79882;
						return LResult;
					}
					LContentType = FHTTPClient.GetHeaderByName(FHTTPClient.ResponseHeaders, "Content-Type");
					// A missing Content-Type header is accepted; a present one must equal one of
					// the two OCSP types after upper-casing, else 79875.
					if (LContentType != null && !LContentType.ToUpper().Equals("APPLICATION/OCSP-REPLY") && !LContentType.ToUpper().Equals("APPLICATION/OCSP-RESPONSE"))
					{
						LResult = 79875;
						return LResult;
					}
					// The buffer is sized to the whole body and an empty body also gives 79875;
					// the stream is rewound before reading because the post left its position at
					// the end.
					SBUtils.__Global.SetLength(ref Reply, (int)LStream.Length);
					if (Reply == null || Reply.Length == 0)
					{
						LResult = 79875;
						return LResult;
					}
					LStream.Position = 0;
					LStream.Read(Reply, 0, Reply.Length);
					LResult = ProcessReply(Reply, ref ServerResult);
				}
				finally
				{
					object LObj = LStream;
					SBUtils.__Global.FreeAndNil(ref LObj);
					LStream = (MemoryStream)LObj;
					FHTTPClient.OutputStream = null;
				}
			}
			finally
			{
				// Runs on every exit, including the early returns, to release the request buffer.
				SBUtils.__Global.ReleaseArray(ref LRequest);
				LContentType = "";
			}
			return LResult;
		}

		public TElHTTPOCSPClient(TSBComponentBase Owner) : base(Owner)
		{

		}
		
		public TElHTTPOCSPClient()
		{

		}
		
		public TElHTTPSClient HTTPClient
		{
			get
			{
				return FHTTPClient;
			}
			set
			{
				this.SetHTTPClient(value);
			}
		}
	}

	public class __Global
	{
		internal const string sOCSPReply = "APPLICATION/OCSP-REPLY";

		internal const string sOCSPResponse = "APPLICATION/OCSP-RESPONSE";
		internal static TElHTTPOCSPClientFactory G_Factory = null;
		
		public static void RegisterHTTPOCSPClientFactory()
		{
			TElHTTPOCSPClientFactory Factory = DefaultHTTPOCSPClientFactory();
			SBOCSPClient.__Global.OCSPClientManagerAddRef().RegisterOCSPClientFactory(Factory);
		}
		
		internal static TElHTTPOCSPClientFactory DefaultHTTPOCSPClientFactory()
		{
			// Double-checked creation: the unlocked test skips the global lock once the factory
			// exists, and the retest under the lock stops two threads from both creating one.
			if (G_Factory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_Factory == null)
					{
						G_Factory = new TElHTTPOCSPClientFactory();
						SBUtils.__Global.RegisterGlobalObject(G_Factory);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			return G_Factory;
		}
	}

	public class TElHTTPOCSPClientFactory : TElCustomOCSPClientFactory
	{
		public override bool SupportsLocation(string URI)
		{
			bool Result = SBStrUtils.__Global.StringStartsWith(URI, "http://", true) || SBStrUtils.__Global.StringStartsWith(URI, "https://", true);
			return Result;
		}
		
		public override TElOCSPClient GetClientInstance(object Validator)
		{
			// Each call returns a new internal client that owns its HTTPS client. A Validator that
			// is not a TElX509CertificateValidator leaves FValidator null, and server certificates
			// are then rejected.
			TElOCSPClient Result = new TElHTTPOCSPIntClient();
			(Result as TElHTTPOCSPIntClient).FValidator = Validator as TElX509CertificateValidator;
			return Result;
		}
	}

	public class Unit : __Global
	{
	}
}
