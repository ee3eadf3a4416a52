namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// More of the validation helper's fields under the short names the XAdES glue (sbx200kw signer settings, sbx200kz verifier
	/// settings) reads: ekd/ekf/ekh the known certificates/CRLs/OCSP responses as the component set them, ekl/ekm/ekn the library
	/// storages made of them, eko the grace period, ekq offline mode, ekr complete chain validation, ekt ignore chain errors.
	/// </summary>
	public partial class sbx200kx
	{
		protected sbx200u ekd
		{
			get { return knownCertificatesStorage; }
			set { knownCertificatesStorage = value; }
		}

		protected sbx200ac ekf
		{
			get { return knownCRLsStorage; }
			set { knownCRLsStorage = value; }
		}

		protected sbx200ad ekh
		{
			get { return knownOCSPsStorage; }
			set { knownOCSPsStorage = value; }
		}

		protected SBCustomCertStorage.TElMemoryCertStorage ekl
		{
			get { return nativeKnownCertificates; }
			set { nativeKnownCertificates = value; }
		}

		protected SBCRLStorage.TElMemoryCRLStorage ekm
		{
			get { return nativeKnownCRLs; }
			set { nativeKnownCRLs = value; }
		}

		protected SBOCSPStorage.TElOCSPResponseStorage ekn
		{
			get { return nativeKnownOCSPs; }
			set { nativeKnownOCSPs = value; }
		}

		protected int eko
		{
			get { return gracePeriod; }
			set { gracePeriod = value; }
		}

		protected bool ekq
		{
			get { return offlineMode; }
			set { offlineMode = value; }
		}

		protected bool ekr
		{
			get { return forceCompleteChainValidation; }
			set { forceCompleteChainValidation = value; }
		}

		protected bool ekt
		{
			get { return ignoreChainValidationErrors; }
			set { ignoreChainValidationErrors = value; }
		}
	}
}
