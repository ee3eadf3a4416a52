using System;
using SBX509;

namespace SBCertValidator
{
	public partial class TElX509CertificateValidator
	{
		protected internal bool fxg;

		private static ChainContext ChainContextOf(PathEntry Entry)
		{
			ChainContext Context = new ChainContext();
			Context.CurrentCertificate = Entry.CurrentCertificate;
			Context.Validator = Entry.Validator;
			Context.CurrPathLen = Entry.CurrPathLen;
			Context.AltName = null;
			return Context;
		}

		/// <summary>
		/// True when the certificate is signed with a hash of the table kept by HasWeakSignatureHash
		/// (the SHA-2, SHA-3 and BLAKE2 digests); any other hash (MD5, SHA-1 ...) counts as weak.
		/// </summary>
		protected internal bool IsCertificateKeyAlgorithmStrongEnough(ref PathEntry Entry, TElX509Certificate Certificate)
		{
			ChainContext Context = ChainContextOf(Entry);
			Context.CurrentCertificate = Certificate;
			return HasWeakSignatureHash(ref Context, Certificate);
		}

		/// <summary>
		/// The CA checks (basic constraints with the path length reached, name constraints, key usage)
		/// CACertificate must pass to have signed Certificate.
		/// </summary>
		protected internal bool IsCertificateAllowedForSigningChildCertificates(ref PathEntry Entry, TElX509Certificate Certificate, TElX509Certificate CACertificate)
		{
			ChainContext Context = ChainContextOf(Entry);
			return IsCAAcceptable(ref Context, Certificate, CACertificate);
		}
	}
}
