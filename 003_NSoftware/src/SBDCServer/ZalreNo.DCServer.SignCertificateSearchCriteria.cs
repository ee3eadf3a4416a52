/*
 * Holds four string criteria for picking a signing certificate: common name, key ID, fingerprint
 * and key usage. All four start empty, and Empty returns true only while every one of them is
 * still empty. The fields are protected internal, so code in the same assembly can read them
 * without going through the properties. Destroy releases each string before the base cleanup.
 */
namespace SBDCServer {
	public class TElDCSignCertificateSearchCriteria : SBBaseClasses.TSBDisposableBase {
		protected internal string FCommonName;

		protected internal string FKeyID;

		protected internal string FFingerprint;

		protected internal string FKeyUsage;

		public TElDCSignCertificateSearchCriteria() : base() {
			FCommonName = SBStrUtils.__Global.EmptyString;
			FKeyID = SBStrUtils.__Global.EmptyString;
			FFingerprint = SBStrUtils.__Global.EmptyString;
			// Set through the KeyUsage property, whose setter only stores the value, so the effect
			// is the same as assigning the field.
			KeyUsage = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy() {
			SBUtils.__Global.ReleaseString(ref FCommonName);
			SBUtils.__Global.ReleaseString(ref FKeyID);
			SBUtils.__Global.ReleaseString(ref FKeyUsage);
			SBUtils.__Global.ReleaseString(ref FFingerprint);
			base.Destroy();
		}

		public bool Empty() {
			bool Result = SBStrUtils.__Global.StringIsEmpty(FCommonName) && SBStrUtils.__Global.StringIsEmpty(FKeyID) && SBStrUtils.__Global.StringIsEmpty(FKeyUsage) && SBStrUtils.__Global.StringIsEmpty(FFingerprint);
			return Result;
		}

		public string CommonName
		{
			get { return FCommonName; }
			set { FCommonName = value; }
		}
		
		public string KeyID
		{
			get { return FKeyID; }
			set { FKeyID = value; }
		}
		
		public string KeyUsage
		{
			get { return FKeyUsage; }
			set { FKeyUsage = value; }
		}
		
		public string Fingerprint
		{
			get { return FFingerprint; }
			set { FFingerprint = value; }
		}
	}
}
