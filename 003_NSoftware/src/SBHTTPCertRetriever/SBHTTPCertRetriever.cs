using System;
using System.IO;
using SBTypes;
using SBBaseClasses;
using SBUtils;
using SBX509;
using SBX509Ext;
using SBHTTPSClient;
using SBCertRetriever;
using SBStrUtils;
using SBCertValidator;
using SBDumper;

namespace SBHTTPCertRetriever
{

	public class TElHTTPCertificateRetriever : TElCustomCertificateRetriever
	{
		public TElHTTPCertificateRetriever(TSBComponentBase Owner) : base(Owner)
		{
			
			}

		public TElHTTPCertificateRetriever() : base()
		{
		}
		
		/// <summary>
		/// The HTTP client used for the HTTP(S) connections.
		/// </summary>
		protected TElHTTPSClient FHTTPClient;

		/// <summary>
		/// Indicates the HTTP client object to use for HTTP(S) connections.
		/// </summary>
		public TElHTTPSClient HTTPClient
		{
			get
			{
				return FHTTPClient;
			}
			set
			{
		        SetHTTPClient(value);
			}
		}

		protected void  SetHTTPClient(TElHTTPSClient Value)
		{
			
			// The client is only referenced, not owned. Destroy drops the reference without
			// freeing it.
			if (FHTTPClient != Value)
			{
				FHTTPClient = Value;
			}
    	}

		public override void Destroy()
		{
			FHTTPClient = null;
			base.Destroy();
		}

		/// <summary>
		/// Verifies that the protocol used in the URL is supported.
		/// </summary>
		/// <param name="NameType"> The type of the URL. </param>
		/// <param name="URI"> The URL. </param>
		/// <returns> True if the protocol is supported. </returns>
		public override bool SupportsLocation(TSBGeneralName NameType, string URI)
		{
			// The scheme is matched without regard to letter case.
			bool Result = SBStrUtils.__Global.StringStartsWith(URI, "http://", true) || SBStrUtils.__Global.StringStartsWith(URI, "https://", true);
			return Result;
		}

		/// <summary>
		/// Retrieves the certificate from the given URL.
		/// </summary>
		/// <param name="Certificate"> The certificate whose fields contain the URL. </param>
		/// <param name="NameType"> The type of the URL. </param>
		/// <param name="URL"> The URL to retrieve the certificate from. </param>
		/// <returns> The retrieved certificate. </returns>
		public override TElX509Certificate RetrieveCertificate(TElX509Certificate Certificate, TSBGeneralName NameType, string URL)
		{
		    TElHTTPCertificateRetriever self = this;
			MemoryStream MS;
			int HTTPResult;
			TElX509Certificate Result;
			// Without an address or a client, null is returned without any network access.
			if ((URL == null) || (URL.Length == 0) || (FHTTPClient == null))
			{
				Result = null;
				return Result;
			}
			MS = new MemoryStream();
			try
			{
				// The response body is captured in memory and parsed after the request completes.
				FHTTPClient.OutputStream = MS;
			    try
			    {
				   HTTPResult = FHTTPClient.Get(URL);
			    }
			    catch (EElHTTPSConnectionShutdownError E)
			    {
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlError)
					{
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPClient", "SBHTTPCertRetriever", "TElHTTPCertificateRetriever", "RetrieveCertificate", E);
					}
			        Result = null;
			        return Result;
			    }
			    // Any status other than 200, redirects included, yields null.
			    if (HTTPResult != 200)
			    {
			        Result = null;
			        return Result;
			    }
				Result = new TElX509Certificate(null);
			    try
			    {
				    // The stream is rewound because the client leaves it positioned at the end of
				    // the written body.
				    MS.Position = 0;
				    Result.LoadFromStreamAuto(MS, "", 0);
			    }
			    catch (Exception E)
			    {
			        // If the default handler asks for a rethrow, the exception propagates.
			        // Otherwise the partly loaded certificate is freed and null is returned.
			        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
					{
						throw;
					}
					object __tmpResult = Result;
			        SBUtils.__Global.FreeAndNil(ref  __tmpResult);
					Result = (TElX509Certificate)__tmpResult;
			    }
			}
			finally
			{
				{
					object __tmpMS = MS;
					SBUtils.__Global.FreeAndNil(ref  __tmpMS);
					MS = (MemoryStream)__tmpMS;
				}
			}
			return Result;
		}
	}

	public class __Global
	{
		internal static TElHTTPCertificateRetrieverFactory G_Factory;
		
		/// <summary>
		/// Registers the default HTTP(S) certificate retriever.
		/// </summary>
		public static void RegisterHTTPCertificateRetrieverFactory()
		{
			
			// The default factory is shared, so repeated registration adds it to the manager only
			// once.
			TElHTTPCertificateRetrieverFactory Fact = DefaultHTTPCertificateRetrieverFactory();
			SBCertRetriever.__Global.CertificateRetrieverManagerAddRef().RegisterCertificateRetrieverFactory(Fact);
		}

		internal static TElHTTPCertificateRetrieverFactory DefaultHTTPCertificateRetrieverFactory()
		{
			// Double-checked creation under the global lock, as for the manager.
			if (G_Factory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_Factory == null)
					{
						G_Factory = new TElHTTPCertificateRetrieverFactory();
						SBUtils.__Global.RegisterGlobalObject(G_Factory);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElHTTPCertificateRetrieverFactory Result = G_Factory;
			return Result;
		}
	}

	/// <summary>
	/// Contains a default implementation of a certificate retriever factory.
	/// </summary>
	public class TElHTTPCertificateRetrieverFactory : TElCustomCertificateRetrieverFactory
	{
		/// <summary>
		/// Verifies that the protocol used in the URL is supported.
		/// </summary>
		/// <param name="NameType"> The type of the URL. </param>
		/// <param name="URI"> The URL. </param>
		/// <returns> True if the protocol is supported. </returns>
		public override bool SupportsLocation(TSBGeneralName NameType, string URI)
		{
			bool Result = SBStrUtils.__Global.StringStartsWith(URI, "http://", true) || SBStrUtils.__Global.StringStartsWith(URI, "https://", true);
			return Result;
		}

		/// <summary>
		/// Creates an instance of the certificate retriever.
		/// </summary>
		/// <param name="Validator"> The optional certificate validator object, used by secure connections (HTTPS/LDAPS). </param>
		/// <returns> The certificate retriever instance. </returns>
		public override TElCustomCertificateRetriever GetClientInstance(object Validator)
		{
			// The validator is used only if it is a certificate validator. Any other object leaves
			// it null.
			TElCustomCertificateRetriever Result = new TElHTTPIntCertificateRetriever();
			(Result as TElHTTPIntCertificateRetriever).FValidator = Validator as TElX509CertificateValidator;
			return Result;
		}
	}

	public class Unit : __Global {}

	[PopulateAsyncMethods(false)]
	internal class TElHTTPIntCertificateRetriever : TElHTTPCertificateRetriever
	{
		protected internal TElX509CertificateValidator FValidator;
		
		protected internal void  HTTPClientCertificateValidate(object Sender, TElX509Certificate Certificate, ref TSBCertificateValidity Validity, ref int Reason)
		{
			// Certificates start as invalid, so with no validator every HTTPS server certificate
			// is rejected.
			Validity = TSBCertificateValidity.cvInvalid;
			Reason = 0;
			if (FValidator != null)
			{
				// Only the leaf certificate, either alone or first in its chain, is fully
				// validated. Other chain members are accepted here.
				if ((Certificate.Chain == null || Certificate.Chain[0].Equals(Certificate)))
				{
					FValidator.ValidateForSSL(Certificate, "", "", TSBHostRole.hrServer, null, true, DateTime.UtcNow, true, ref Validity, ref Reason);
				}
				else
				{
					Validity = TSBCertificateValidity.cvOk;
				}
			}
		}

		public TElHTTPIntCertificateRetriever() : base()
		{
			
			// This retriever owns its HTTP client, with a 5000 ms socket timeout, and frees it in
			// Destroy.
			FHTTPClient = new TElHTTPSClient(null);
			FHTTPClient.SocketTimeout = 5000;
			FHTTPClient.OnCertificateValidate += new TSBCertificateValidateEvent(HTTPClientCertificateValidate);
		}

		public override void Destroy()
		{
			//
			object __tmpFHTTPClient = FHTTPClient;
			SBUtils.__Global.FreeAndNil(ref  __tmpFHTTPClient);
			FHTTPClient = (TElHTTPSClient)__tmpFHTTPClient;
			FValidator = null;
			//
			base.Destroy();
		}
	}
}
