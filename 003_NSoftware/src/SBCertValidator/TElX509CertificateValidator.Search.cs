using SBX509;
using SBCustomCertStorage;

namespace SBCertValidator
{
	/// <summary>
	/// State of a certificate search by lookup (FindCertificates).
	/// </summary>
	public struct TFindCertificatesContext
	{
		public TElCertificateLookup Lookup;
		public TElX509CACertificateList Res;
		public TElX509CertificateValidator Validator;
		public int SearchResult;
	}

	/// <summary>
	/// State of a search for the issuers of Certificate (FindCA).
	/// </summary>
	public struct TFindCAContext
	{
		public TElX509Certificate Certificate;
		public TElX509CACertificateList Res;
		public TElX509CertificateValidator Validator;
	}

	/// <summary>
	/// One step of chain building: the certificate reached and the path length so far.
	/// </summary>
	public class PathEntry
	{
		public TElX509CertificateValidator Validator;
		public TElX509Certificate CurrentCertificate;
		public int CurrPathLen;

		public PathEntry(TElX509CertificateValidator Validator)
		{
			this.Validator = Validator;
		}
	}

	public partial class TElX509CertificateValidator
	{
		/// <summary>
		/// Copies the certificates of the system store Name (current user and local machine) into
		/// Storage.
		/// </summary>
		protected internal void gcc(TElCustomCertStorage Storage, System.Security.Cryptography.X509Certificates.StoreName Name)
		{
			foreach (System.Security.Cryptography.X509Certificates.StoreLocation Location in new[] {
				System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser,
				System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine })
			{
				try
				{
					using (System.Security.Cryptography.X509Certificates.X509Store Store = new System.Security.Cryptography.X509Certificates.X509Store(Name, Location))
					{
						Store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly | System.Security.Cryptography.X509Certificates.OpenFlags.OpenExistingOnly);
						foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 C in Store.Certificates)
						{
							TElX509Certificate Cert = new TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
							try
							{
								Cert.LoadFromBuffer(C.RawData);
								Storage.Add(Cert, false);
							}
							catch (System.Exception E)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
									throw;
							}
							finally
							{
								Cert.Free();
							}
						}
					}
				}
				catch (System.Security.Cryptography.CryptographicException)
				{
					// A store that does not exist for this location holds nothing to copy.
				}
			}
		}

		/// <summary>
		/// Adds the certificates of Storage that match the context's lookup to its result list,
		/// marked Trusted or not; a certificate already listed is not added again.
		/// </summary>
		protected internal void AddCertificatesToStoreLocal(ref TFindCertificatesContext Context, TElCustomCertStorage Storage, bool Trusted)
		{
			if (Storage == null)
				return;
			Context.SearchResult = Storage.FindFirst(Context.Lookup);
			while (Context.SearchResult != -1)
			{
				Context.Res.Add(Storage[Context.SearchResult], Trusted, true);
				Context.SearchResult = Storage.FindNext(Context.Lookup);
			}
		}

		/// <summary>
		/// Adds the issuers of the context's certificate found in Storage to its result list,
		/// marked Trusted or not; a certificate already listed is not added again.
		/// </summary>
		protected internal void AddCertificatesToStoreLocal(ref TFindCAContext Context, TElCustomCertStorage Storage, bool Trusted)
		{
			if (Storage == null)
				return;
			SBLists.ArrayList Issuers = new SBLists.ArrayList();
			Storage.GetIssuerCertificates(Context.Certificate, Issuers, true);
			for (int i = 0; i < Issuers.Count; i++)
				Context.Res.Add(Issuers[i] as TElX509Certificate, Trusted, true);
		}
	}
}
