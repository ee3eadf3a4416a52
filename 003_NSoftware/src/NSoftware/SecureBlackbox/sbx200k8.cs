namespace nsoftware.SecureBlackbox
{
	/// <summary>The components' environment (revocation retrievers registered once) under the verifier's names.</summary>
	public partial class sbx200k8
	{
		/// <summary>The process-wide instance.</summary>
		public static sbx200k8 Instance()
		{
			return a();
		}

		/// <summary>Registers the retrievers, once.</summary>
		public void Initialize()
		{
			j();
		}
	}
}
