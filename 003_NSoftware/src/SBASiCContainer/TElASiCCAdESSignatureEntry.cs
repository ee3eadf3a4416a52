/*
 * Holds the per-signer settings for one signature inside a CAdES message: the signing certificate
 * and optional chain, whether signing is local or goes through a remote callback with its
 * parameter, and the CMS signature object with its index in the owning message. The owning
 * TElASiCCAdESSignature fills these fields when it adds an entry.
 */
using SBX509;
using SBCMS;
using SBBaseClasses;
using SBCustomCertStorage;

#pragma warning disable 1573
#pragma warning disable 1591

namespace SBASiCContainer
{
	public class TElASiCCAdESSignatureEntry : TSBDisposableBase
	{
		protected internal TElX509Certificate FSigningCertificate;

		protected internal TElCustomCertStorage FSigningCertificateChain;

		protected internal TSBCMSRemoteSignCallback FRemoteSignCallback;

		protected internal object FRemoteSignParam;

		protected internal bool FRemoteSign;

		/// <summary>
		/// Points into the owning signature's CMS message; it is not created or freed by this
		/// entry.
		/// </summary>
		protected internal TElCMSSignature FSignature;

		/// <summary>
		/// Index of this signer in the CMS message, as returned by AddSignature.
		/// </summary>
		protected internal int FSignatureIdx;

		/// <summary>
		/// Starts as asvUnknown and is read-only through the public property.
		/// </summary>
		protected internal TSBASiCSignatureValidity FValidity;

		public TElASiCCAdESSignatureEntry() : base()
		{
			FSigningCertificate = null;
			FSigningCertificateChain = null;
			FRemoteSignCallback = null;
			FRemoteSignParam = null;
			FRemoteSign = false;
			FSignature = null;
			FValidity = TSBASiCSignatureValidity.asvUnknown;
		}

		/// <summary>
		/// Frees nothing of its own: the certificate, chain, callback parameter and CMS signature
		/// stay untouched.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}

		public TElX509Certificate SigningCertificate
		{
			get { return FSigningCertificate;}
			set { FSigningCertificate = value;}
		}

		public TElCustomCertStorage SigningCertificateChain
		{
			get { return FSigningCertificateChain;}
			set { FSigningCertificateChain = value;}
		}

		public TSBCMSRemoteSignCallback RemoteSignCallback
		{
			get { return FRemoteSignCallback;}
			set { FRemoteSignCallback = value;}
		}

		public object RemoteSignParam
		{
			get { return FRemoteSignParam;}
			set { FRemoteSignParam = value;}
		}

		public bool RemoteSign
		{
			get { return FRemoteSign;}
			set { FRemoteSign = value;}
		}

		public TElCMSSignature Signature
		{
			get { return FSignature;}
			set { FSignature = value;}
		}

		public TSBASiCSignatureValidity Validity { get { return FValidity;} }
	}

}
