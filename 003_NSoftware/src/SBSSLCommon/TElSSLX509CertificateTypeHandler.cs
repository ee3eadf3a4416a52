/*
 * Certificate type handler for X.509 certificates. It reports ctX509 as its type, while its key,
 * validation and remote-data overrides each raise EElNotImplementedError, so the type query is the
 * only member that returns.
 */
using SBUtils;
using SBSSLCipherSuite;
using SBCustomCrypto;

namespace SBSSLCommon
{
	public class TElSSLX509CertificateTypeHandler : TElSSLCertificateTypeHandler
	{

		protected internal override int GetKeyCount()
		{
			throw new SBBaseClasses.EElNotImplementedError("Not implemented");
		}

		public override SBSSLConstants.TElSSLCertificateType GetCertificateType()
		{
			// Returning ctX509 is the only difference from the raw key handler, which has the same
			// set of members.
			SBSSLConstants.TElSSLCertificateType ksvResult = SBSSLConstants.TElSSLCertificateType.ctX509;
			return ksvResult;
		}

		public override int GetDataForRemote(int CipherSuite, TSBKeyExchangeAlgorithm KeyExchange, ref byte[] Data, int Optional)
		{
			throw new SBBaseClasses.EElNotImplementedError("Not implemented");
		}

		public override bool ValidateRemoteCert(byte[] Data, int Optional)
		{
			throw new SBBaseClasses.EElNotImplementedError("Not implemented");
		}

		public override void GetRemoteKeyMaterial(byte[] Data, int KeyType, ref int PKType, ref int KeyAlgorithm, ref TElKeyMaterial KeyMaterial)
		{
			throw new SBBaseClasses.EElNotImplementedError("Not implemented");
		}

		public override TElKeyMaterial GetKeyMaterial()
		{
			throw new SBBaseClasses.EElNotImplementedError("Not implemented");
		}

		public override int GetPublicKeySize()
		{
			throw new SBBaseClasses.EElNotImplementedError("Not implemented");
		}

		public override int GetPublicKeyAlgorithm()
		{
			throw new SBBaseClasses.EElNotImplementedError("Not implemented");
		}

		public TElSSLX509CertificateTypeHandler() : base()
		{
		}

		/// <summary>
		/// Passes rtk unchanged to the base constructor and sets nothing else.
		/// </summary>
		public TElSSLX509CertificateTypeHandler(string rtk) : base(rtk)
		{
		}
	}
}
