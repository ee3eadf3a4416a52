/*
 * Downloads certificate revocation lists over HTTP or HTTPS for the certificate validation
 * framework. RegisterHTTPCRLRetrieverFactory registers one shared factory with the CRL manager.
 * For each request the factory creates a retriever that holds the caller's validator. The
 * retriever owns an HTTPS client whose server-certificate callback uses that validator. GetCRL
 * fetches the location into memory and parses the bytes first as DER, then as PEM, returning null
 * when neither succeeds.
 */
namespace SBHTTPCRL
{
	using System;
	using System.IO;
	using SBUtils;
	using SBX509;
	using SBX509Ext;
	using SBBaseClasses;
	using SBCertValidatorTypes;
	using SBCRLStorage;
	using SBHTTPSClient;
	using SBCertValidator;
	using SBStrUtils;
	using SBCRL;
	using SBTypes;
	using SysUtils = SBUtils.__Global;
	using StrUtils = SBStrUtils.__Global;
	
	public class TElHTTPCRLRetriever : TElCustomCRLRetriever
	{
		protected internal TElHTTPSClient FHTTPClient;
		protected internal TElX509CertificateValidator FValidator;
		
		/// <summary>
		/// Starts from invalid, so with no validator every server certificate is rejected. A
		/// certificate that has no chain, or is the first of its chain, gets full SSL server
		/// validation at the current UTC time. Later certificates of the same chain are marked
		/// valid here without a separate check.
		/// </summary>
		protected internal void HTTPClientCertificateValidate(object Sender, TElX509Certificate Certificate, ref TSBCertificateValidity Validity, ref int Reason)
		{
			Validity = TSBCertificateValidity.cvInvalid;
			Reason = 0;
			if (FValidator != null)
			{
				if (Certificate.Chain == null || Certificate.Chain[0].Equals(Certificate))
				{
					FValidator.ValidateForSSL(Certificate, "", "", TSBHostRole.hrServer, null, true, DateTime.UtcNow, true, ref Validity, ref Reason);
				}
				else
				{
					Validity = TSBCertificateValidity.cvOk;
				}
			}
		}
		public TElHTTPCRLRetriever() : base()
		{
			FHTTPClient = new TElHTTPSClient(null);
			FHTTPClient.SocketTimeout = 5000;
			// The callback must be attached before any Get call, or server certificates would not
			// go through HTTPClientCertificateValidate.
			FHTTPClient.OnCertificateValidate += this.HTTPClientCertificateValidate;
		}
		
		public override void Destroy()
		{
			object o;
			// FreeAndNil takes an object by reference, so the field is moved through a temporary
			// and the cleared value is written back.
			o = FHTTPClient;
			SysUtils.FreeAndNil(ref o);
			FHTTPClient = (TElHTTPSClient) o;
			base.Destroy();
		}
		
		public override bool Supports(TSBGeneralName NameType, string Location)
		{
			bool result = false;
			result = (NameType == TSBGeneralName.gnUniformResourceIdentifier) && (StrUtils.StringStartsWith(Location, "http://", true) || StrUtils.StringStartsWith(Location, "https://", true));
			return result;
		}
		public TElHTTPSClient HTTPClient
		{
			get
			{
				return FHTTPClient;
			}
		}
		public override TElAbstractCRL GetCRL(TElX509Certificate Certificate, TElX509Certificate CACertificate, TSBGeneralName NameType, string Location)
		{
			MemoryStream strm = null;
			int res = 0;
			byte[] CRLBuf = null;
			int CRLCode = 0;
			object Obj = null;
			TElAbstractCRL result = null;
			result = null;
			if ((NameType == TSBGeneralName.gnUniformResourceIdentifier) && (!StrUtils.StringIsEmpty(Location)) && (FHTTPClient != null))
			{
				try
				{
					strm = new MemoryStream();
					try
					{
						FHTTPClient.OutputStream = strm;
						res = FHTTPClient.Get(Location);
						// Any status below 400 is treated as a usable response body.
						if (res < 400)
						{
							strm.Position = 0;
							result = new TElCertificateRevocationList();
							try
							{
								SysUtils.SetLength(ref CRLBuf, (int) (strm.Length));
								strm.Read(CRLBuf, 0, (CRLBuf != null ? CRLBuf.Length : 0));
								// A return of 0 means the buffer parsed. A nonzero code triggers a
								// second attempt as PEM with an empty passphrase. If both fail,
								// the object is freed and null is returned.
								CRLCode = result.LoadFromBuffer(CRLBuf, 0, (CRLBuf != null ? CRLBuf.Length : 0));
								if (CRLCode != 0)
								{
									CRLCode = result.LoadFromBufferPEM(CRLBuf, "");
									if (CRLCode != 0)
									{
										Obj = result;
										SysUtils.FreeAndNil(ref Obj);
										result = (TElAbstractCRL) Obj;
									}
								}
								SysUtils.ReleaseArray(ref CRLBuf);
							}
							catch (Exception E)
							{
								// The shared handler decides whether to rethrow. If it does not,
								// the half-built CRL is freed so the caller gets null, not a
								// partial list.
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
								{
									throw;
								}
								Obj = result;
								SysUtils.FreeAndNil(ref Obj);
								result = (TElAbstractCRL) Obj;
							}
						}
					}
					finally
					{
						Obj = strm;
						SysUtils.FreeAndNil(ref Obj);
						strm = (MemoryStream) Obj;
					}
				}
				catch (Exception E)
				{
					// Errors from the download itself land here and leave the result null unless
					// the handler rethrows.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
				}
			}
			return result;
		}
	} // class TElHTTPCRLRetriever
	
	public class __Global
	{
		internal static TElHTTPCRLRetrieverFactory G_Factory;
		
		/// <summary>
		/// Lazily creates the single factory with a double-checked test. The second null check
		/// inside the global lock stops two threads from both creating and registering an instance.
		/// </summary>
		internal static TElHTTPCRLRetrieverFactory DefaultHTTPCRLRetrieverFactory()
		{
			TElHTTPCRLRetrieverFactory result = null;
			if (G_Factory == null)
			{
				SysUtils.AcquireGlobalLock();
				try
				{
					if (G_Factory == null)
					{
						G_Factory = new TElHTTPCRLRetrieverFactory();
						SysUtils.RegisterGlobalObject(G_Factory);
					}
				}
				finally
				{
					SysUtils.ReleaseGlobalLock();
				}
			}
			result = G_Factory;
			return result;
		}
		
		public static void RegisterHTTPCRLRetrieverFactory()
		{
			TElHTTPCRLRetrieverFactory factory;
			factory = DefaultHTTPCRLRetrieverFactory();
			// Each call registers the same shared factory instance with the CRL manager.
			SBCRLStorage.__Global.CRLManagerAddRef().RegisterCRLRetrieverFactory(factory);
		}
	} // class __Global
	
	public class TElHTTPCRLRetrieverFactory : TElCustomCRLRetrieverFactory
	{
		public override bool Supports(TSBGeneralName NameType, string Location)
		{
			bool result = false;
			result = (NameType == TSBGeneralName.gnUniformResourceIdentifier) && (StrUtils.StringStartsWith(Location, "http://", true) || StrUtils.StringStartsWith(Location, "https://", true));
			return result;
		}
		
		
		public override TElCustomCRLRetriever GetRetrieverInstance(object Validator)
		{
			TElCustomCRLRetriever result = null;
			result = new TElHTTPCRLRetriever();
			((result) as TElHTTPCRLRetriever).FValidator = ((Validator) as TElX509CertificateValidator);
			return result;
		}
	} // class TElHTTPCRLRetrieverFactory
	
	public class Unit : __Global
	{
	} // class Unit
} // namespace SBHTTPCRL
