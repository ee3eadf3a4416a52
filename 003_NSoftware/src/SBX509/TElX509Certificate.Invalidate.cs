namespace SBX509
{
	public partial class TElX509Certificate
	{
		/// <summary>
		/// Drops what the certificate holds of a key container: its key material is told to
		/// invalidate itself (the provider key behind it is released), as the universal key storage
		/// does for its own key contexts. The certificate data stays.
		/// </summary>
		public void Invalidate()
		{
			if (FKeyMaterial != null)
				FKeyMaterial.Invalidate();
		}
	}
}
