/*
 * Certificate type handler for raw keys. It reports ctRawKey as its type, while its key,
 * validation and remote-data overrides each raise EElNotImplementedError, so the type query is the
 * only member that returns.
 */
using SBUtils;
using SBSSLCipherSuite;
using SBCustomCrypto;

namespace SBSSLCommon
{
	public class TElSSLRawKeyCertificateTypeHandler : TElSSLCertificateTypeHandler
	{

		protected internal override int GetKeyCount()
		{
			throw new SBBaseClasses.EElNotImplementedError("Not implemented");
		}

		public override SBSSLConstants.TElSSLCertificateType GetCertificateType()
		{
			// This is the only override that returns a value, and this constant is the only thing
			// that sets it apart from the X.509 handler.
			SBSSLConstants.TElSSLCertificateType ksvResult = SBSSLConstants.TElSSLCertificateType.ctRawKey;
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

		public TElSSLRawKeyCertificateTypeHandler() : base()
		{
		}

		/// <summary>
		/// Passes rtk unchanged to the base constructor and sets nothing else.
		/// </summary>
		public TElSSLRawKeyCertificateTypeHandler(string rtk) : base(rtk)
		{
		}
	}
}
