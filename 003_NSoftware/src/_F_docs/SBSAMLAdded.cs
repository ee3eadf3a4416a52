namespace SBXMLSAMLMetadata
{
	/// <summary>
	/// Key-use names of the service provider code: encryption, signing, and both (a key
	/// descriptor without a use attribute).
	/// </summary>
	public static class Const
	{
		public const TSBSAMLKeyUse ktEncryption = TSBSAMLKeyUse.skuEncryption;
		public const TSBSAMLKeyUse ktSigning = TSBSAMLKeyUse.skuSigning;
		public const TSBSAMLKeyUse ktBoth = TSBSAMLKeyUse.skuNone;
	}
}

namespace SBSAMLServiceProvider
{
	/// <summary>
	/// SP-to-IdP bindings as the service provider compares them: 8 redirect, 16 POST,
	/// 32 artifact.
	/// </summary>
	public static class TSBSAMLBinding
	{
		public const short sbHTTPRedirectBinding = SBXMLSAMLCore.__Global.csbtRedirect;
		public const short sbHTTPPostBinding = SBXMLSAMLCore.__Global.csbtPOST;
		public const short sbHTTPArtifactBinding = SBXMLSAMLCore.__Global.csbtArtifact;
	}
}
