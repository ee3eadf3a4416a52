using System;

namespace SBX509
{
	public partial class __Global
	{
		/// <summary>
		/// Copies Source into Dest (with its private key when CopyPrivateKey is set) and links the copy
		/// to the crypto provider manager of Source, so a key held by that manager's provider stays usable.
		/// </summary>
		public static TElX509Certificate CloneAndAdjustCertificateCPMLink(TElX509Certificate Source, bool CopyPrivateKey, TElX509Certificate Dest)
		{
			Source.Clone(Dest, CopyPrivateKey);
			if (Source.CryptoProviderManager != null)
				Dest.CryptoProviderManager = Source.CryptoProviderManager;
			return Dest;
		}
	}
}
