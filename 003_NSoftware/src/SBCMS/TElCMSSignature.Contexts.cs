namespace SBCMS
{
	public partial class TElCMSSignature
	{
		/// <summary>
		/// State shared by the certificate chain checks of an advanced signature validation: the
		/// signature, the validation option flags, the handlers asked for missing certificates,
		/// CRLs and OCSP responses, and an optional external validator.
		/// </summary>
		internal struct ValidationContext
		{
			public TElCMSSignature Owner;
			public int Options;
			public SBCMSUtils.TSBCMSCertificateNeededEvent CertNeededHandler;
			public TSBCMSCertificateTrustedEvent CertTrustHandler;
			public TSBCMSCRLNeededEvent CRLNeededHandler;
			public TSBCMSOCSPResponseNeededEvent OCSPResponseNeededHandler;
			public SBCertValidator.TElX509CertificateValidator Validator;
			public TSBCMSItemValidatedEvent ItemValidatedHandler;
		}

		/// <summary>
		/// State of the attribute hashing for archive timestamps: the attributes being hashed,
		/// the hash algorithm and function, and the second function fed for the compatibility
		/// value when CalcBuggyValue is set.
		/// </summary>
		internal struct HashContext
		{
			public TElCMSSignature Owner;
			public SBPKCS7Utils.TElPKCS7Attributes TmpAttrs;
			public int HashAlgorithm;
			public SBHashFunction.TElHashFunction Func;
			public bool CalcBuggyValue;
			public SBHashFunction.TElHashFunction BuggyFunc;
		}
	}
}
