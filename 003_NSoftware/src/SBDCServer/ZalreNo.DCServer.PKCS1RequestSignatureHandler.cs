/*
 * Checks a request's RSA signature over a precomputed hash. The signing certificate comes from a
 * hex-encoded SigningCertificate parameter or, failing that, from the OnCertificateNeeded handler.
 * ValidateSignature parses the parameters first and then verifies the signature with the
 * certificate's key material. Only after that check passes does it ask OnCertificateValidate to
 * judge the certificate, along with any OtherCertificate entries. Every rejection raises
 * EElDCServerError, and GetName reports "pkcs1".
 */
using System;
using System.Linq;

namespace SBDCServer {
	public class TElDCServerPKCS1RequestSignatureHandler : TElDCServerRequestSignatureHandler {
		/// <summary>
		/// Backing delegate for OnCertificateValidate; when it is unset, DoCertificateValidate
		/// returns false and every signature is rejected.
		/// </summary>
		protected TSBDCServerCertificateValidateEvent FOnCertificateValidate;

		/// <summary>
		/// Backing delegate for OnCertificateNeeded, consulted only when the parameters yield no
		/// loadable signing certificate.
		/// </summary>
		protected TSBDCServerCertificateNeededEvent FOnCertificateNeeded;

		/// <summary>
		/// FreeOnFinish tells ValidateSignature whether to free the returned certificate
		/// afterwards; with no handler the result is a null certificate, which ValidateSignature
		/// turns into "certificate not found".
		/// </summary>
		protected void DoCertificateNeeded(ref SBX509.TElX509Certificate Cert, ref bool FreeOnFinish) {
			if (FOnCertificateNeeded != null)
				FOnCertificateNeeded(this, null, ref Cert, ref FreeOnFinish);
			else {
				Cert = null;
				FreeOnFinish = false;
			}
		}

		protected bool DoCertificateValidate(SBX509.TElX509Certificate SigningCert, SBCustomCertStorage.TElMemoryCertStorage OtherCerts) {
			// Valid starts false, so a handler must set it to true explicitly, and without a
			// handler the certificate is treated as invalid.
			bool Valid = false;
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(this, SigningCert, OtherCerts, ref Valid);
			bool Result = Valid;
			return Result;
		}

		public override void ValidateSignature(byte[] Signature, byte[] Hash, int HashAlgorithm, SBStringList.TElStringList SigParams) {

			// Trace output is written only when a global dumper exists and its level is above
			// ddlNone; verification below does not depend on it.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerPKCS1RequestSignatureHandler", "ValidateSignature", "Signature:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCServerPKCS1RequestSignatureHandler", "ValidateSignature", Signature, 0, (Signature != null ? Signature.Length : 0));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerPKCS1RequestSignatureHandler", "ValidateSignature", "Hash:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCServerPKCS1RequestSignatureHandler", "ValidateSignature", Hash, 0, (Hash != null ? Hash.Length : 0));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerPKCS1RequestSignatureHandler", "ValidateSignature", "HashAlgorithm: " + SBStrUtils.__Global.IntToStr(HashAlgorithm));
				if (SigParams != null) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerPKCS1RequestSignatureHandler", "ValidateSignature", "SigParams: " + SBStrUtils.__Global.IntToStr(SigParams.Count));
					for (int SBDump_I = 0; SBDump_I <= SigParams.Count - 1; SBDump_I++) {
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerPKCS1RequestSignatureHandler", "ValidateSignature", SigParams[SBDump_I]);
					}
				}
			}
			SBX509.TElX509Certificate SigningCert = null;
			// A certificate loaded from the parameters is owned here, so FreeOnFinish starts true;
			// DoCertificateNeeded may set it to false for a certificate the handler keeps.
			bool FreeOnFinish = true;
			var OtherCerts = new SBCustomCertStorage.TElMemoryCertStorage(null);
			// A single certificate object serves as the load target for every OtherCertificate
			// entry.
			SBX509.TElX509Certificate OtherCert = new SBX509.TElX509Certificate(null);
			try {
				for (int i = 0; i <= SigParams.Count - 1; i++) {
					// The SigningCert == null test keeps the first certificate that loads; a
					// failed load resets it to null, so a later SigningCertificate entry still
					// gets a chance.
					if (SBStrUtils.__Global.StringEquals(SigParams.Name(i), "SigningCertificate") && (SigningCert == null)) {
						// Certificate values in the parameters are hex (Base16) text, decoded here
						// to BER bytes.
						byte[] BER = SBEncoding.__Global.Base16DecodeString(SigParams.Value(i));
						SigningCert = new SBX509.TElX509Certificate(null);
						try {
							SigningCert.LoadFromBuffer(BER, 0, (BER != null ? BER.Length : 0));
						} catch (Exception) {
							// A certificate that fails to parse is freed and set to null rather
							// than aborting validation.
							object TempObj = SigningCert; SBUtils.__Global.FreeAndNil(ref TempObj); SigningCert = (SBX509.TElX509Certificate) TempObj;
						}
					} else if (SBStrUtils.__Global.StringEquals(SigParams.Name(i), "OtherCertificate")) {
						byte[] BER = SBEncoding.__Global.Base16DecodeString(SigParams.Value(i));
						// OtherCertificate entries that fail to parse are skipped without error.
						try {
							OtherCert.LoadFromBuffer(BER, 0, (BER != null ? BER.Length : 0));
							OtherCerts.Add(OtherCert, true);
						} catch (Exception) {
						}
					}
				}
				if (SigningCert == null) {
					DoCertificateNeeded(ref SigningCert, ref FreeOnFinish);
				}
				if (SigningCert == null) {
					throw new EElDCServerError("Originator's certificate not found");
				}
				var obj = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
				SBPublicKeyCrypto.TElRSAPublicKeyCrypto crypto = null;
				try {
					crypto = obj;
					// InputIsHash makes the RSA object treat Hash as an existing digest of the
					// given HashAlgorithm instead of hashing it again.
					crypto.InputIsHash = true;
					crypto.HashAlgorithm = HashAlgorithm;
					crypto.KeyMaterial = SigningCert.KeyMaterial;
					SBPublicKeyCrypto.TSBPublicKeyVerificationResult SBVarTemp1 = crypto.VerifyDetached(Hash, 0, (Hash != null ? Hash.Length : 0), Signature, 0, (Signature != null ? Signature.Length : 0));
					// Any verification result other than pkvrSuccess is treated as a bad
					// signature.
					if ((SBVarTemp1) != SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess) {
						throw new EElDCServerError("Invalid originator's signature");
					}
				} finally {
					// The crypto object is freed whether verification passed or threw.
					object TempObj = crypto; SBUtils.__Global.FreeAndNil(ref TempObj); crypto = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto) TempObj;
				}

				// Trust in the certificate is asked only after the signature matched its key, so
				// the handler never sees certificates whose signature already failed.
				if (!DoCertificateValidate(SigningCert, OtherCerts)) {
					throw new EElDCServerError("Originator's certificate is not valid");
				}

			} finally {
				object TempObj = OtherCerts; SBUtils.__Global.FreeAndNil(ref TempObj); OtherCerts = (SBCustomCertStorage.TElMemoryCertStorage) TempObj;
				TempObj = OtherCert; SBUtils.__Global.FreeAndNil(ref TempObj); OtherCert = (SBX509.TElX509Certificate) TempObj;
				// A certificate the handler supplied with FreeOnFinish false is left for the
				// handler to free.
				if (FreeOnFinish) {
					TempObj = SigningCert; SBUtils.__Global.FreeAndNil(ref TempObj); SigningCert = (SBX509.TElX509Certificate) TempObj;
				}
			}
		}

		public override string GetName() {
			string Result = "pkcs1";
			return Result;
		}

		public event TSBDCServerCertificateValidateEvent OnCertificateValidate {
			add { FOnCertificateValidate = Delegate.Combine(FOnCertificateValidate, value) as TSBDCServerCertificateValidateEvent; }
			remove { FOnCertificateValidate = Delegate.Remove(FOnCertificateValidate, value) as TSBDCServerCertificateValidateEvent; }
		}

		public event TSBDCServerCertificateNeededEvent OnCertificateNeeded {
			add { FOnCertificateNeeded = Delegate.Combine(FOnCertificateNeeded, value) as TSBDCServerCertificateNeededEvent; }
			remove { FOnCertificateNeeded = Delegate.Remove(FOnCertificateNeeded, value) as TSBDCServerCertificateNeededEvent; }
		}
	}
}
