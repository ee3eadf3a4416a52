namespace SBTSPClient
{
	public partial class TElClientTSPInfo
	{
		/// <summary>
		/// The certificate of the token signer among the given certificates (when the token carries none), or null.
		/// </summary>
		public SBX509.TElX509Certificate GetSignerCertificate(SBCustomCertStorage.TElCustomCertStorage storage)
		{
			if (storage == null)
				return null;
			for (int i = 0; i < storage.Count; i++)
				if (SBMessages.__Global.CertCorrespondsToIssuer(storage[i], FSignerID))
					return storage[i];
			return null;
		}
	}
}
