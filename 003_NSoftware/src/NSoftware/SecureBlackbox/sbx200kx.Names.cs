namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The validation helper's fields under the short names its users read and write (CertificateChainValidator here,
	/// the glue's sbx200kz): elg the validator tuner, elh/eli the chain validation result/details, elj the log.
	/// </summary>
	public partial class sbx200kx
	{
		protected sbx200k1 elg
		{
			get { return certValidatorTuner; }
			set { certValidatorTuner = value; }
		}

		protected int elh
		{
			get { return chainValidationResult; }
			set { chainValidationResult = value; }
		}

		protected int eli
		{
			get { return chainValidationDetails; }
			set { chainValidationDetails = value; }
		}

		protected string elj
		{
			get { return validationLog; }
			set { validationLog = value; }
		}
	}
}
