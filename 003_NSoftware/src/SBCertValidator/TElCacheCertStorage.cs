using System;
using SBX509;

namespace SBCertValidator
{
    using SBCustomCertStorage;
    using SBCryptoProv;

    /// <summary>
    /// Memory storage that holds validated certificates together with the validity, reason and
    /// moment recorded when each was added.
    /// </summary>
    public class TElCacheCertStorage : TElMemoryCertStorage
    {
        /// <summary>
        /// Factory that creates TElCacheCertStorage instances for code that works through the base
        /// storage meta class.
        /// </summary>
        public class MetaClass : TElMemoryCertStorage.MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();
            protected MetaClass() : base() { }

            public override Type ActualType()
            {
                return typeof(TElCacheCertStorage);
            }

            new public Object @new(SBBaseClasses.Component Owner) { return new TElCacheCertStorage(Owner); }
            new public Object @new() { return new TElCacheCertStorage(); }
        }

        /// <summary>
        /// False by default, so added certificates are cloned through the shared adjust routine
        /// instead of a plain clone.
        /// </summary>
        protected bool FPreserveOriginalCryptoProvider;

		/// <summary>
		/// Creates an instance of TElCacheCertStorage with the specified parameters.
		/// </summary>
		/// <param name="Owner"></param>
		public TElCacheCertStorage(SBBaseClasses.Component Owner) 
			: base (Owner)
        {
            FPreserveOriginalCryptoProvider = false;
        }

		/// <summary>
		/// Creates an instance of TElCacheCertStorage with the specified parameters.
		/// </summary>
		public TElCacheCertStorage()
            : this(null) { }

        /// <summary>
        /// Locks the storage for writing by other threads.
        /// </summary>
        public void BeginWrite()
        {
            FSharedResource.WaitToWrite();
        }

        /// <summary>
        /// Unlocks the storage and allows other threads to write to it.
        /// </summary>
        public void EndWrite()
        {
            FSharedResource.Done();
        }

        /// <summary>
        /// Adds a new certificate to the cache.
        /// </summary>
        /// <param name="X509Certificate">Certificate to add.</param>
        /// <param name="ValidityMoment">UTC time used to evaluate the validity.</param>
        /// <param name="Validity">Certificate's validity.</param>
        /// <param name="Reason">Certificate validation reason.</param>
        /// <param name="Validator">Certificate validator used to validate the certificate.</param>
        public void Add(TElX509Certificate X509Certificate, System.DateTime ValidityMoment,
            TSBCertificateValidity Validity, Int32 Reason,
            TElX509CertificateValidator Validator)
        {
            // A null certificate is ignored silently rather than raising an error.
            if (X509Certificate == null)
                return;
            // Set before taking the lock so any chain built from the old list is rebuilt once this
            // certificate is present.
            FRebuildChains = true;

            FSharedResource.WaitToWrite();
            try
            {
                TElX509CachedCertificate cachedCert;
                // When preserving, the clone keeps the source certificate's provider link unless
                // this storage has its own provider manager.
                if (FPreserveOriginalCryptoProvider)
                {
                    cachedCert = new TElX509CachedCertificate(null);
                    X509Certificate.Clone(cachedCert, false);
                    if (FCryptoProviderManager != null)
                        cachedCert.CryptoProviderManager = FCryptoProviderManager;
                }
                else
                {
                    cachedCert = (TElX509CachedCertificate)SBX509.__Global.CloneAndAdjustCertificateCPMLink(X509Certificate, false, new TElX509CachedCertificate(null));
                }

                // Each entry gets a fresh result bound to the validator that produced it; the
                // caller's certificate is never stored, only the clone.
                TElX509CertificateValidationResult result = new TElX509CertificateValidationResult(Validator);

                result.LastValidatedTime = ValidityMoment;
                result.Validity = Validity;
                result.Reason = Reason;

                // The clone is stored without a chain, so it never keeps a reference to the source
                // certificate's chain.
                cachedCert.Chain = null;
                cachedCert.AddValidationResult(result);

                // No duplicate check is made, so adding the same certificate twice stores two
                // entries.
                FCertificateList.Add(cachedCert);
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// Specifies if the original Crypto provider should be preserved.
        /// </summary>
        public bool PreserveOriginalCryptoProvider
        {
            get { return FPreserveOriginalCryptoProvider; }
            set { FPreserveOriginalCryptoProvider = value; }
        }

        public override SBCustomCertStorage.TElCustomCertStorage.MetaClass GetMetaClass()
        {
            return TElCacheCertStorage.MetaClass.Instance;
        }
    }
}
