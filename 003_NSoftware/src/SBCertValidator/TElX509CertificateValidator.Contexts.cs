/*
 * Gathers candidate issuer certificates and judges a CA certificate at one step of a chain for the
 * certificate validator, and also holds the add/remove accessors of its public events. Three small
 * context structs carry the validator, the growing TElX509CACertificateList and per-step state
 * into the static helpers. The helpers take these structs by ref, so updates such as the last
 * search index or the chosen alternative names stay visible to the caller. LoadSystemStore copies
 * certificates from a current-user system store into a storage. IsCAAcceptable writes the reason
 * for each rejection to the validator's default logger.
 */
using System;

using System. Text;

namespace SBCertValidator {
	public partial class TElX509CertificateValidator: SBBaseClasses.TSBControlBase{
		/// <summary>
		/// SearchResult keeps the last FindFirst/FindNext index between calls, and -1 marks that no
		/// further match exists.
		/// </summary>
		struct LookupContext{public int SearchResult;public SBCustomCertStorage. TElCertificateLookup Lookup;public TElX509CACertificateList Res;public TElX509CertificateValidator Validator;};
		
		struct IssuerSearchContext{public SBX509. TElX509Certificate Certificate;public TElX509CertificateValidator Validator;public TElX509CACertificateList Res;};
		
		/// <summary>
		/// CurrPathLen is compared against a CA's path length limit, and AltName receives the
		/// subject alternative names used in the name-constraint check.
		/// </summary>
		struct ChainContext{public SBX509. TElX509Certificate CurrentCertificate;public TElX509CertificateValidator Validator;public int CurrPathLen;public SBX509Ext. TElGeneralNames AltName;};
		/// <summary>
		/// Collects storage matches for the lookup. With csvsOptimistic it stops after the first
		/// match, so later cross-certified issuers are never offered.
		/// </summary>
		private static void AddLookupMatches(ref LookupContext Context, SBCustomCertStorage. TElCustomCertStorage Storage, bool Trusted){
			// Each match is added with the given Trusted flag, and the loop ends once the storage
			// reports -1.
			Context.SearchResult = Storage.FindFirst(Context.Lookup);
			while (Context.SearchResult != -1){
				Context.Res.Add(Storage[Context.SearchResult], Trusted, true);
				if (Context.Validator.FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic){
					return;
				}
				Context.SearchResult = Storage.FindNext(Context.Lookup);
			}
		}
		
		private static void AddCertificatesFromList(ref IssuerSearchContext Context, SBLists. ArrayList Src, TElX509CACertificateList Dest, bool Trusted){
			int I;var Bound = Src.Count - 1;
			I = 0;
			if (I <= Bound){
				Bound++;
				do{
					Dest.Add(Src[I] as SBX509. TElX509Certificate, Trusted, true);
					I++;
				}while(!(I == Bound));
			}
		}
		
		private static void AddIssuersFromStorage(ref IssuerSearchContext Context, SBCustomCertStorage. TElCustomCertStorage Storage, bool Trusted){
			if (Storage == null){
				return;
			}
			// A self-signed certificate is its own issuer, so nothing is searched for it.
			if (Context.Certificate.SelfSigned){
				return;
			}
			int I;var Bound = Storage.Count - 1;
			I = 0;
			if (I <= Bound){
				Bound++;
				do{
					// The last argument asks for key identifier matching unless
					// FIgnoreCertIssuerKeyID is set, and every matching entry is added, not only
					// the first.
					if (SBCustomCertStorage.__Global.IsIssuerCertificate(Context.Certificate, Storage[I], !Context.Validator.FIgnoreCertIssuerKeyID)){
						Context.Res.Add(Storage[I], Trusted, true);
					}
					I++;
				}while(!(I == Bound));
			}
		}
		
		private static bool HasWeakSignatureHash(ref ChainContext Context, SBX509. TElX509Certificate Cert){
			// The hash algorithm is read from Context.CurrentCertificate and compared with each of
			// the 20 listed values. The first equal value returns true, and otherwise the result
			// is false.
			int I;uint[] WeakOIDs = {28932, 28933, 28934, 28935, 28943, 28946, 28944, 28945, 28947, 28948, 28949, 28950, 28951, 28952, 28953, 28954, 28955, 28956, 28957, 28958};
			int hash;
			bool Result;
			hash = Context.CurrentCertificate.SignatureAlgorithmIdentifier.SignatureHashAlgorithm;
			Result = false;
			for (I = 0; I <= 19; I++){
				if (hash == (int)WeakOIDs[I] && hash >= 0){
					Result = true;
					return Result;
				}
			}
			return Result;
		}
		
		private static bool IsCAAcceptable(ref ChainContext Context, SBX509. TElX509Certificate Cert, SBX509. TElX509Certificate CACert){
			bool Result;
			// Starts by accepting. Each of the three checks below can only clear Result, so one
			// failed check rejects the CA even if later checks pass.
			Result = true;
			// root or next in chain is not CA certificate
			if (!Context.Validator.IgnoreCABasicConstraints && CACert.Version >= 3){
				// Rejects when the 256 bit is missing from Included or the CA flag is off. A
				// PathLenConstraint of -1 means no limit; with a limit of 0, CurrPathLen 1 is
				// rejected and CurrPathLen 0 passes.
				if ((256 & CACert.Extensions.Included) != 256 || (!CACert.Extensions.BasicConstraints.CA)){
					Result = false;
				}
				else if (CACert.Extensions.BasicConstraints.PathLenConstraint != -1 && Context.CurrPathLen > CACert.Extensions.BasicConstraints.PathLenConstraint){
					Result = false;
				}
				// Result was still true before this block, so this entry is logged only for a
				// basic-constraint failure.
				if (!Result){
					Context.Validator.GetDefaultLogger().AddLogEntry("Basic constraints are violated");
				}
			}
			if (!Context.Validator.FIgnoreCANameConstraints && CACert.Version >= 3 && (512 & CACert.Extensions.Included) == 512){
				// AltName is stored in the context, so after the call it still holds the names of
				// the last checked certificate, or null when that certificate has none.
				if ((64 & Cert.Extensions.Included) == 64){
					Context.AltName = Cert.Extensions.SubjectAlternativeName.Content;
				}
				else{
					Context.AltName = null;
				}
				if (!CACert.Extensions.NameConstraints.AreNamesAcceptable(Cert.SubjectRDN, Context.AltName)){
					Result = false;
					Context.Validator.GetDefaultLogger().AddLogEntry("Name constraints are violated");
				}
			}
			// A CA without the 4 bit in Included passes. Only a CA that has the bit but lacks
			// KeyCertSign is rejected.
			if (!Context.Validator.IgnoreCAKeyUsage && CACert.Version >= 3 && (4 & CACert.Extensions.Included) == 4 && !(CACert.Extensions.KeyUsage.KeyCertSign)){
				Result = false;
				Context.Validator.GetDefaultLogger().AddLogEntry("Key usage is violated");
			}
			return Result;
		}
		
		private static void LoadSystemStore(SBCustomCertStorage. TElCustomCertStorage Storage, System.Security.Cryptography.X509Certificates. StoreName NetStdStoreName){
			try{
				// Only the current user's store is read, and OpenExistingOnly does not create a
				// missing store. The outer catch swallows any failure and leaves whatever was
				// added so far in Storage.
				System.Security.Cryptography.X509Certificates. X509Store StoreObj;StoreObj = new System.Security.Cryptography.X509Certificates. X509Store(NetStdStoreName, System.Security.Cryptography.X509Certificates. StoreLocation.CurrentUser);
				StoreObj.Open(System.Security.Cryptography.X509Certificates. OpenFlags.OpenExistingOnly);
				try{
					int I;var Bound = StoreObj.Certificates.Count - 1;
					I = 0;
					if (I <= Bound){
						Bound++;
						do{
							SBX509. TElX509Certificate Cert;Cert = new SBX509. TElX509Certificate();
							// A certificate whose raw data fails to load or add is freed and
							// skipped, so one bad entry does not stop the rest.
							try{
								Cert.LoadFromBuffer(StoreObj.Certificates[I].RawData);
								Storage.Add(Cert, false);
							}
							catch{
								object CertObject = Cert;
								SBUtils.__Global.FreeAndNil(ref CertObject);
								Cert = (SBX509. TElX509Certificate)CertObject;
							}
							I++;
						}while(!(I == Bound));
					}
				}
				finally{
					// Closing in finally releases the store even when copying throws.
					StoreObj.Close();
				}
			}
			catch (Exception){
			}
		}
		
		public event TSBOCSPResponseSignerValidEvent OnOCSPResponseSignerValid{
			add{
				// Delegate.Combine appends the handler. In the remove accessor, Delegate.Remove
				// drops the last occurrence of the handler, leaves the field unchanged when that
				// handler was never added, and sets the field to null once the last handler is
				// gone.
				FOnOCSPResponseSignerValid = System.Delegate.Combine(FOnOCSPResponseSignerValid, value) as TSBOCSPResponseSignerValidEvent;
			}
			remove{
				FOnOCSPResponseSignerValid = System.Delegate.Remove(FOnOCSPResponseSignerValid, value) as TSBOCSPResponseSignerValidEvent;
			}
		}
		
		public event TSBCertificateRevocationInfoEvent OnCertificateRevocationInfo{
			add{
				FOnCertificateRevocationInfo = System.Delegate.Combine(FOnCertificateRevocationInfo, value) as TSBCertificateRevocationInfoEvent;
			}
			remove{
				FOnCertificateRevocationInfo = System.Delegate.Remove(FOnCertificateRevocationInfo, value) as TSBCertificateRevocationInfoEvent;
			}
		}
		
		
		public event TSBCertificateValidatorCRLErrorEvent OnCRLError{
			add{
				FOnCRLError = System.Delegate.Combine(FOnCRLError, value) as TSBCertificateValidatorCRLErrorEvent;
			}
			remove{
				FOnCRLError = System.Delegate.Remove(FOnCRLError, value) as TSBCertificateValidatorCRLErrorEvent;
			}
		}
		
		public event TSBCertificateValidatorOCSPErrorEvent OnOCSPError{
			add{
				FOnOCSPError = System.Delegate.Combine(FOnOCSPError, value) as TSBCertificateValidatorOCSPErrorEvent;
			}
			remove{
				FOnOCSPError = System.Delegate.Remove(FOnOCSPError, value) as TSBCertificateValidatorOCSPErrorEvent;
			}
		}
		
		public event TSBCertificateFoundInCacheEvent OnCertificateFoundInCache{
			add{
				FOnCertificateFoundInCache = System.Delegate.Combine(FOnCertificateFoundInCache, value) as TSBCertificateFoundInCacheEvent;
			}
			remove{
				FOnCertificateFoundInCache = System.Delegate.Remove(FOnCertificateFoundInCache, value) as TSBCertificateFoundInCacheEvent;
			}
		}
	}
}
