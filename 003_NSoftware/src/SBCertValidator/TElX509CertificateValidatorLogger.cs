/*
 * Builds an indented text trace of a certificate validation run in an in-memory string list. Each
 * Begin method writes its entry at the current depth and then raises FCurrentIndent. Each matching
 * End method lowers the depth before writing, so a Begin/End pair lands on the same depth and
 * everything logged between them sits one level deeper. All entries pass through
 * LowLevelAddLogEntry, which prefixes the output of GenerateSpaces. GetValidityString and
 * GetValidityReasonString turn validity and reason values into readable words.
 */
using System;

using System. Text;

namespace SBCertValidator {
	public class TElX509CertificateValidatorLogger: SBBaseClasses.TSBDisposableBase{
		/// <summary>
		/// Holds the nesting depth of the next entry. An End call without its Begin can drive it
		/// below zero, which GenerateSpaces then treats as no indent.
		/// </summary>
		protected internal int FCurrentIndent;
		protected internal SBStringList. TElStringList FLog;
		/// <summary>
		/// Returns two spaces per level, so Cnt 3 gives six spaces, and zero or a negative Cnt
		/// gives an empty string.
		/// </summary>
		protected internal string GenerateSpaces(int Cnt){
			string Result;
			int I;var Bound = Cnt - 1;
			Result = "";
			I = 0;
			if (I <= Bound){
				Bound++;
				do{
					Result = Result + "  ";
					I++;
				}while(!(I == Bound));
			}
			return Result;
		}
		
		protected internal virtual void CertificateProcessingBegin(SBX509. TElX509Certificate Cert, SBX509. TSBCertificateValidity Validity, int Reason){
			// The certificate identifier comes from GetCertIdentifierForLogger with true, while
			// the validation entries pass false.
			LowLevelAddLogEntry(FCurrentIndent, "Starting certificate processing (" + SBCertValidator.__Global.GetCertIdentifierForLogger(Cert, true) + ")");
			FCurrentIndent++;
		}
		protected internal virtual void CertificateProcessingEnd(SBX509. TElX509Certificate Cert, SBX509. TSBCertificateValidity Validity, int Reason){
			FCurrentIndent--;
			LowLevelAddLogEntry(FCurrentIndent, "Certificate processing finished (" + SBCertValidator.__Global.GetCertIdentifierForLogger(Cert, true) + "), general validity: " + GetValidityString(Validity) + ", general reason: " + GetValidityReasonString(Reason));
		}
		protected internal virtual void CertificateValidationBegin(SBX509. TElX509Certificate Cert, SBX509. TElX509Certificate CACert, SBX509. TSBCertificateValidity Validity, int Reason){
			LowLevelAddLogEntry(FCurrentIndent, "Starting validation of certificate (" + SBCertValidator.__Global.GetCertIdentifierForLogger(Cert, false) + ") with CA certificate (" + SBCertValidator.__Global.GetCertIdentifierForLogger(CACert, false) + "), starting validity: " + GetValidityString(Validity) + ", starting reason: " + GetValidityReasonString(Reason));
			FCurrentIndent++;
		}
		protected internal virtual void CertificateValidationEnd(SBX509. TElX509Certificate Cert, SBX509. TElX509Certificate CACert, SBX509. TSBCertificateValidity Validity, int Reason){
			FCurrentIndent--;
			LowLevelAddLogEntry(FCurrentIndent, "Certificate validation finished (" + SBCertValidator.__Global.GetCertIdentifierForLogger(Cert, false) + ") with CA certificate (" + SBCertValidator.__Global.GetCertIdentifierForLogger(CACert, false) + "), general validity: " + GetValidityString(Validity) + ", general reason: " + GetValidityReasonString(Reason));
		}
		protected internal virtual void CertificateOCSPRevocationCheckBegin(SBX509. TElX509Certificate Cert, DateTime ValidityMoment){
			// Revocation entries name the certificate only by its subject common name, followed by
			// the checked moment formatted with DateTimeToStr.
			LowLevelAddLogEntry(FCurrentIndent, "Starting certificate OCSP check (CN=" + Cert. SubjectName.CommonName + ") (at " + SBCertValidator.__Global.DateTimeToStr(ValidityMoment) + ")");
			FCurrentIndent++;
		}
		protected internal virtual void CertificateOCSPRevocationCheckEnd(SBX509. TElX509Certificate Cert, SBX509. TSBCertificateValidity Validity, int Reason, bool OCSPExists){
			FCurrentIndent--;
			LowLevelAddLogEntry(FCurrentIndent, "OCSP check completed for certificate (CN=" + Cert. SubjectName.CommonName + "), general validity: " + GetValidityString(Validity) + ", general reason: " + GetValidityReasonString(Reason) + ", OCSP exists: " + SBCertValidator.__Global.BoolToStr(OCSPExists, true));
		}
		protected internal virtual void CertificateCRLRevocationCheckBegin(SBX509. TElX509Certificate Cert, DateTime ValidityMoment){
			LowLevelAddLogEntry(FCurrentIndent, "Starting certificate CRL check (CN=" + Cert. SubjectName.CommonName + ") (at " + SBCertValidator.__Global.DateTimeToStr(ValidityMoment) + ")");
			FCurrentIndent++;
		}
		protected internal virtual void CertificateCRLRevocationCheckEnd(SBX509. TElX509Certificate Cert, SBX509. TSBCertificateValidity Validity, int Reason, bool CRLExists){
			FCurrentIndent--;
			LowLevelAddLogEntry(FCurrentIndent, "CRL check completed for certificate (CN=" + Cert. SubjectName.CommonName + "), general validity: " + GetValidityString(Validity) + ", general reason: " + GetValidityReasonString(Reason) + ", CRL exists: " + SBCertValidator.__Global.BoolToStr(CRLExists, true));
		}
		protected internal virtual void CRLValidationBegin(SBCRL. TElAbstractCRL Crl, DateTime ValidationMoment){
			// The CRL is named by the first common-name value of its issuer, and its this-update
			// and next-update times are logged alongside the validation moment.
			string crlIssuerName;crlIssuerName = Crl.Issuer.GetFirstStringValueByOID(SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
			LowLevelAddLogEntry(FCurrentIndent, "Starting CRL validation (CN=" + crlIssuerName + ", this update=" + SBCertValidator.__Global.DateTimeToStr(Crl.ThisUpdate) + ", next update: " + SBCertValidator.__Global.DateTimeToStr(Crl.NextUpdate) + ") (at " + SBCertValidator.__Global.DateTimeToStr(ValidationMoment) + ")");
			FCurrentIndent++;
		}
		protected internal virtual void CRLValidationEnd(SBCRL. TElAbstractCRL Crl, bool ValidationResult, int Reason){
			FCurrentIndent--;
			LowLevelAddLogEntry(FCurrentIndent, "CRL validation finished, result: " + SBCertValidator.__Global.BoolToStr(ValidationResult, true) + ", general reason: " + GetValidityReasonString(Reason));
		}
		protected internal virtual void OCSPValidationBegin(SBOCSPClient. TElOCSPResponse Ocsp, DateTime ValidationMoment){
			// The response is named by the first common-name value of its responder ID.
			string ocspResponseID;ocspResponseID = Ocsp.ResponderID.Name.GetFirstStringValueByOID(SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
			LowLevelAddLogEntry(FCurrentIndent, "Starting OCSP validation (CN=" + ocspResponseID + ", produced at=" + SBCertValidator.__Global.DateTimeToStr(Ocsp.ProducedAt) + ") (at " + SBCertValidator.__Global.DateTimeToStr(ValidationMoment) + ")");
			FCurrentIndent++;
		}
		protected internal virtual void OCSPValidationEnd(SBOCSPClient. TElOCSPResponse Ocsp, bool ValidationResult, SBX509. TSBCertificateValidity Validity, int Reason){
			FCurrentIndent--;
			LowLevelAddLogEntry(FCurrentIndent, "OCSP validation finished, result: " + SBCertValidator.__Global.BoolToStr(ValidationResult, true) + ", general validity: " + GetValidityString(Validity) + ", general reason: " + GetValidityReasonString(Reason));
		}
		/// <summary>
		/// Writes at the current depth without changing it, so it is used for entries between a
		/// Begin and an End.
		/// </summary>
		protected internal virtual void AddLogEntry(string S){
			LowLevelAddLogEntry(FCurrentIndent, S);
		}
		protected internal virtual void LowLevelAddLogEntry(int Indent, string S){
			// Every entry passes through here, so overriding this method redirects all logger
			// output.
			FLog.Add(GenerateSpaces(Indent) + S);
		}
		protected internal virtual string GetValidityString(SBX509. TSBCertificateValidity Validity){
			string Result;
			var ValidityValue = Validity;
			// Values are tested in a fixed order, and any value not listed here yields UNKNOWN.
			if (ValidityValue.Equals(SBX509. TSBCertificateValidity.cvOk)){
				Result = "VALID";
			}
			else if (ValidityValue.Equals(SBX509. TSBCertificateValidity.cvInvalid)){
				Result = "INVALID";
			}
			else if (ValidityValue.Equals(SBX509. TSBCertificateValidity.cvSelfSigned)){
				Result = "SELF-SIGNED";
			}
			else if (ValidityValue.Equals(SBX509. TSBCertificateValidity.cvStorageError)){
				Result = "STORAGE ERROR";
			}
			else if (ValidityValue.Equals(SBX509. TSBCertificateValidity.cvChainUnvalidated)){
				Result = "CHAIN UNVALIDATED";
			}
			else{
				Result = "UNKNOWN";
			}
			return Result;
		}
		/// <summary>
		/// Treats ValidityReason as bit flags and appends one phrase plus a comma and space for
		/// each set bit, in ascending bit order. For example, 24 (8 plus 16) gives "expired,
		/// invalid signature, ", which is trimmed to "expired, invalid signature". Bits above 8192
		/// add nothing.
		/// </summary>
		protected internal virtual string GetValidityReasonString(int ValidityReason){
			string Result;
			Result = "";
			if ((1 & ValidityReason) == 1){
				Result = Result + "bad data, ";
			}
			if ((2 & ValidityReason) == 2){
				Result = Result + "revoked, ";
			}
			if ((4 & ValidityReason) == 4){
				Result = Result + "not yet valid, ";
			}
			if ((8 & ValidityReason) == 8){
				Result = Result + "expired, ";
			}
			if ((16 & ValidityReason) == 16){
				Result = Result + "invalid signature, ";
			}
			if ((32 & ValidityReason) == 32){
				Result = Result + "unknown CA, ";
			}
			if ((64 & ValidityReason) == 64){
				Result = Result + "CA unauthorized, ";
			}
			if ((128 & ValidityReason) == 128){
				Result = Result + "CRL not verified, ";
			}
			if ((256 & ValidityReason) == 256){
				Result = Result + "OCSP not verified, ";
			}
			if ((512 & ValidityReason) == 512){
				Result = Result + "identity mismatch, ";
			}
			if ((1024 & ValidityReason) == 1024){
				Result = Result + "no key usage, ";
			}
			if ((2048 & ValidityReason) == 2048){
				Result = Result + " blocked, ";
			}
			if ((4096 & ValidityReason) == 4096){
				Result = Result + " failure, ";
			}
			if ((8192 & ValidityReason) == 8192){
				Result = Result + " chain loop, ";
			}
			// Drops the final comma and space left by the last phrase.
			if (Result.Length > 0){
				Result = Result.Substring(0, Result.Length - 2);
			}
			// When no listed bit is set, including when the value is 0, the result is NIL.
			if (Result.Length == 0){
				Result = "NIL";
			}
			return Result;
		}
		public TElX509CertificateValidatorLogger(){
			FLog = new SBStringList. TElStringList();
			FCurrentIndent = 0;
		}
		/// <summary>
		/// Frees the list and sets FLog to null, so the logger must not be used afterwards. Log
		/// then returns null, and Reset or any entry method would touch a null list.
		/// </summary>
		public override void Destroy(){
			object LogObject = FLog;
			SBUtils.__Global.FreeAndNil(ref LogObject);
			FLog = (SBStringList. TElStringList)LogObject;
			base.Destroy();
		}
		/// <summary>
		/// Resets the depth as well as the text, so a run left unbalanced by an exception does not
		/// shift the indentation of the next run.
		/// </summary>
		public virtual void Reset(){
			FCurrentIndent = 0;
			FLog.Clear();
		}
		/// <summary>
		/// Returns the live list rather than a copy, so later entries appear in it and Reset
		/// empties it.
		/// </summary>
		public SBStringList. TElStringList Log{
			 get{
				return FLog;
			}

		}
	}
}
