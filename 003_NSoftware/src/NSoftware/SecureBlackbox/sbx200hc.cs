// The XML verifier core (sbx200he.cs, global namespace) raises Xmlverifier's events through sbx200hc; Xmlverifier.cs
// names it nsoftware.SecureBlackbox.sbx200hc (as IComponentEventTarget), so it stands there with a global alias.
global using sbx200hc = global::nsoftware.SecureBlackbox.sbx200hc;

namespace nsoftware.SecureBlackbox
{
	/// <summary>Events of Xmlverifier the core raises (signatures as the component declares them).</summary>
	public partial interface sbx200hc
	{
		void FireReferenceValidated(string ID, string URI, string refType, int referenceIndex, bool digestValid);
		void FireResolveReference(string URI, int referenceIndex);
		void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain);
		void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult);
	}
}
