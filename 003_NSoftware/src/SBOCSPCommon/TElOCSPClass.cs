using SBBaseClasses;
using SBCustomCertStorage;
using SBX509;

namespace SBOCSPCommon
{
	/// <summary>
	/// What OCSP clients and servers share: the requestor name, the storage of signing
	/// certificates, whether certificates go into messages, and the certificate-needed event.
	/// </summary>
	public class TElOCSPClass : TSBComponentBase
	{
		protected internal SBX509Ext.TElGeneralName FRequestorName;
		protected internal TElCustomCertStorage FSigningCertStorage;
		protected internal bool FIncludeCertificates;
		protected internal TSBOCSPCertificateNeededEvent FOnCertificateNeeded;

		public TElOCSPClass() : base()
		{
			FRequestorName = new SBX509Ext.TElGeneralName();
		}

		public TElOCSPClass(TSBComponentBase Owner) : this()
		{
		}

		public override void Destroy()
		{
			FRequestorName.Free();
			base.Destroy();
		}

		public SBX509Ext.TElGeneralName RequestorName { get { return FRequestorName; } }
		public TElCustomCertStorage SigningCertStorage { get { return FSigningCertStorage; } set { FSigningCertStorage = value; } }
		public bool IncludeCertificates { get { return FIncludeCertificates; } set { FIncludeCertificates = value; } }

		public event TSBOCSPCertificateNeededEvent OnCertificateNeeded
		{
			add { FOnCertificateNeeded += value; }
			remove { FOnCertificateNeeded -= value; }
		}
	}
}
