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

namespace SBSAMLServiceProvider
{
	/// <summary>
	/// Base of the assertion replay caches: the service provider looks an assertion up with Find
	/// and records it with Add, so an assertion marked for one-time use is accepted once.
	/// Lock/Unlock guard a cache shared between sessions; FLocked tells whether it is held.
	/// </summary>
	public abstract class TElSAMLCustomOneTimeUseCache : SBBaseClasses.TSBDisposableBase
	{
		protected bool FLocked;

		protected TElSAMLCustomOneTimeUseCache() : base()
		{
			FLocked = false;
		}

		public abstract void Lock();

		public abstract void Unlock();

		public abstract void Clear();

		/// <summary>
		/// Records the assertion; returns its index in the cache.
		/// </summary>
		public abstract int Add(SBXMLSAMLCore.TElSAMLAssertionElement Assertion);

		/// <summary>
		/// True when the assertion was recorded before.
		/// </summary>
		public abstract bool Find(SBXMLSAMLCore.TElSAMLAssertionElement Assertion);
	}
}
