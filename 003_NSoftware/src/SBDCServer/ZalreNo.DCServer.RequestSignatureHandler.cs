/*
 * Base class for request signature handlers; both members throw EElDCServerError unless a
 * subclass, such as the PKCS1 or PSK handler, overrides them.
 */
namespace SBDCServer {
	public class TElDCServerRequestSignatureHandler : SBBaseClasses.TSBDisposableBase {
		public virtual void ValidateSignature(byte[] Signature, byte[] Hash, int HashAlgorithm, SBStringList.TElStringList SigParams) {
			throw new EElDCServerError("Unsupported operation");
		}

		public virtual string GetName() {
			throw new EElDCServerError("Unsupported operation");
		}
	}
}
