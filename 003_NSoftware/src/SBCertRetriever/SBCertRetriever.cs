using System;
using SBTypes;
using SBBaseClasses;
using SBUtils;
using SBX509;
using SBX509Ext;
using SBLists;

namespace SBCertRetriever
{

	[PopulateAsyncMethods(true)]
	public abstract class TElCustomCertificateRetriever : TSBControlBase
	{
		public TElCustomCertificateRetriever(TSBComponentBase Owner) : base()
		{
			
			}

		public TElCustomCertificateRetriever() : this(null)
		{
		}

		public override void Destroy()
		{
			
			base.Destroy();
		}

		/// <summary>
		/// Verifies that the protocol used in the URL is supported.
		/// </summary>
		/// <param name="NameType"> The type of the URL. </param>
		/// <param name="URI"> The URL. </param>
		/// <returns> True if the protocol is supported. </returns>
		public abstract bool SupportsLocation(TSBGeneralName NameType, string URI);

		/// <summary>
		/// Retrieves the certificate from the given URL.
		/// </summary>
		/// <param name="Certificate"> The certificate whose fields contain the URL. </param>
		/// <param name="NameType"> The type of the URL. </param>
		/// <param name="URL"> The URL to retrieve the certificate from. </param>
		/// <returns> The retrieved certificate. </returns>
		public abstract TElX509Certificate RetrieveCertificate(TElX509Certificate Certificate, TSBGeneralName NameType, string URL);
	}

	/// <summary>
	/// Holds the registered retriever factories in registration order. Lookup returns a retriever
	/// from the first factory that accepts the address, so earlier registrations take priority.
	/// </summary>
	public class TElCertificateRetrieverManager : TSBDisposableBase
	{
		public TElCertificateRetrieverManager() : base()
		{
			
			FFactoryList = new ArrayList();
			}

		public override void Destroy()
		{
			//
			object __tmpFFactoryList = FFactoryList;
			SBUtils.__Global.FreeAndNil(ref  __tmpFFactoryList);
			FFactoryList = (ArrayList)__tmpFFactoryList;
			//
			base.Destroy();
		}
		
		/// <summary>
		/// List of the registered certificate retrievers.
		/// </summary>
		private ArrayList FFactoryList;

		/// <summary>
		/// Finds a certificate retriever which supports retrieval from the given URL.
		/// The certificate retriever MUST be freed by the caller!
		/// </summary>
		/// <param name="NameType"> The type of the name referred by the URL. </param>
		/// <param name="Location"> The URL to retrieve a certificate from. </param>
		/// <param name="Validator"> Optional certificate validator to pass to secure LDAPS/HTTPS connections with. </param>
		/// <returns> The certificate retriever instance, or null if no retrievers support the given URL. </returns>
		public TElCustomCertificateRetriever FindCertificateRetrieverByLocation(TSBGeneralName NameType, string Location, object Validator)
		{
			int I;
			TElCustomCertificateRetrieverFactory Fact;
			TElCustomCertificateRetriever Result = null;
			for (I = 0; I <= FFactoryList.Count - 1; I++)
			{
				Fact = FFactoryList[I] as TElCustomCertificateRetrieverFactory;
				// Entries are cast without a null check. Only factories may be placed in this
				// list.
				if (Fact.SupportsLocation(NameType, Location))
				{
					// A new retriever is created on each call, and the caller must free it.
					Result = Fact.GetClientInstance(Validator);
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// Registers a certificate retriever factory.
		/// </summary>
		/// <param name="Factory"> The factory to register. </param>
		public void  RegisterCertificateRetrieverFactory(TElCustomCertificateRetrieverFactory Factory)
		{
			
			// Registering the same factory twice has no effect.
			if (FFactoryList.IndexOf(Factory) < 0)
			{
				FFactoryList.Add(Factory);
			}
		}

		/// <summary>
		/// Unregisters a certificate retriever factory.
		/// </summary>
		/// <param name="Factory"> The factory to unregister. </param>
		public void  UnregisterCertificateRetrieverFactory(TElCustomCertificateRetrieverFactory Factory)
		{
			
			// Removing a factory that is not registered is a no-op.
			FFactoryList.Remove(Factory);
		}
	}

	public class __Global
	{
		/// <summary>
		/// Base value for certificate retriever error codes.
		/// </summary>
        public const int ERROR_FACILITY_CERT_RETRIEVER = 0x0001B000;
		/// <summary>
		/// Combine this value with individual errors to make those errors apply only to certificate retriever components and units.
		/// </summary>
		public const int ERROR_CERT_RETRIEVER_ERROR_FLAG = 0x00000800;
        /// <summary>
        /// Codes combine the facility base, the retriever flag and an index. For example, 0x1B000 +
        /// 0x800 + 5 = 0x1B805.
        /// </summary>
        public const int SB_CERT_RETRIEVER_ERROR_NO_PARAMETERS = ERROR_FACILITY_CERT_RETRIEVER + ERROR_CERT_RETRIEVER_ERROR_FLAG + 5;
        public const int SB_CERT_RETRIEVER_ERROR_NO_REPLY = ERROR_FACILITY_CERT_RETRIEVER + ERROR_CERT_RETRIEVER_ERROR_FLAG + 6;

		static internal TElCertificateRetrieverManager G_CertificateRetrieverManager = null;

		public static TElCertificateRetrieverManager CertificateRetrieverManagerAddRef()
		{
			// Double-checked creation: the outer test skips the lock once the instance exists, and
			// the inner test stops two threads that both passed the outer test from creating it
			// twice.
			if (G_CertificateRetrieverManager == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_CertificateRetrieverManager == null)
					{
						G_CertificateRetrieverManager = new TElCertificateRetrieverManager();
						// The shared instance is handed to the global object registry rather than
						// freed by the Release call.
						SBUtils.__Global.RegisterGlobalObject(G_CertificateRetrieverManager);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElCertificateRetrieverManager Result = G_CertificateRetrieverManager;
			return Result;
		}

		public static void CertificateRetrieverManagerRelease()
		{
		}
	}

	/// <summary>
	/// Contains a default implementation of a certificate retriever factory.
	/// </summary>
	public abstract class TElCustomCertificateRetrieverFactory
	{
		/// <summary>
		/// Verifies that the protocol used in the URL is supported.
		/// </summary>
		/// <param name="NameType"> The type of the URL. </param>
		/// <param name="URI"> The URL. </param>
		/// <returns> True if the protocol is supported. </returns>
		public abstract bool SupportsLocation(TSBGeneralName NameType, string URI);

		/// <summary>
		/// Creates an instance of the certificate retriever.
		/// </summary>
		/// <param name="Validator"> The optional certificate validator object, used by secure connections (HTTPS/LDAPS). </param>
		/// <returns> The certificate retriever instance. </returns>
		public abstract TElCustomCertificateRetriever GetClientInstance(object Validator);
	}

	/// <summary>
	/// Component which allows the user to retrieve certificate from files
	/// which is made available via the OnCertificateNeeded event.
	/// Customers can implement thier own retrieval mechanisms by descending
	/// from TElCustomCertificateRetriever and registering with the general
	/// certificate retriever.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElFileCertificateRetriever : TElCustomCertificateRetriever
	{
		/// <summary>
		/// Indicates that a certificate is needed to be retrieved from the specified URL.
		/// Use this event to retrieve certificate from URL.
		/// </summary>
		public event TSBCertificateRetrievalEvent OnCertificateNeeded
		{
			add
			{
				FOnCertificateNeeded = System.Delegate.Combine(FOnCertificateNeeded, value) as TSBCertificateRetrievalEvent;
			}
    
			remove
			{
				FOnCertificateNeeded = System.Delegate.Remove(FOnCertificateNeeded, value) as TSBCertificateRetrievalEvent;
			}
		}

		protected TSBCertificateRetrievalEvent FOnCertificateNeeded;

		public TElFileCertificateRetriever(TSBComponentBase Owner) : base(Owner)
		{
			
			}

		public TElFileCertificateRetriever() : base()
		{
		}

		public override TElX509Certificate RetrieveCertificate(TElX509Certificate Certificate, TSBGeneralName NameType, string URL)
		{
			TElX509Certificate Result = default(TElX509Certificate);
			if (FOnCertificateNeeded == null)
			{
				Result = null;
				return Result;
			}
			// Result starts as null and is passed by reference, so a handler that does not set it
			// yields null.
			FOnCertificateNeeded(this, Certificate, NameType, URL, ref Result);
			return Result;
		}

		public override bool SupportsLocation(TSBGeneralName NameType, string URI)
		{
			// This retriever accepts every address, so it claims all locations it is asked about.
			bool Result = true;
			return Result;
		}
	}

	public class Unit : __Global {}
}
