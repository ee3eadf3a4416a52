/*
 * Holds the results for one Authenticode signature as plain fields that the public getters return.
 * LoadFrom fills the fields that come straight from a library signature object. The
 * chain-validation fields, the validated signing time and the validation log are written
 * afterwards by the verifier that owns the instance. Reset gives the defaults, both on
 * construction and when j receives null. j copies every field from another instance of the same
 * type.
 */
using System;

namespace Nsoftware.DNSSDK200
{
	public class AuthenticodeSignatureInfo : sbx200hl {
		/// <summary>
		/// The chain fields, validatedSigningTime and validationLog are protected internal so that
		/// the verifier can set them directly after LoadFrom, which leaves them untouched.
		/// </summary>
		protected internal int chainValidationDetails;
		protected internal int chainValidationResult;
		protected internal System.DateTime claimedSigningTime;
		protected internal string description;
		protected internal int errorCode;
		protected internal string errorMessage;
		protected internal string fileHashAlgorithm;
		protected internal string hashAlgorithm;
		protected internal int signatureValidationResult;
		protected internal int statementType;
		protected internal string url;
		protected internal System.DateTime validatedSigningTime;
		protected internal string validationLog;
		
		/// <summary>
		/// Copies only signature-level data, so a second call overwrites these fields but keeps any
		/// chain results already stored. Both digest algorithms become strings through sbx200kj.d;
		/// the file digest is first mapped with GetDigestAlgorithm.
		/// </summary>
		protected internal void LoadFrom(SBAuthenticode.TElAuthenticodeSignature signature) {
			claimedSigningTime = SBUtils.__Global.DateTimeClone(signature.SigningTime);
			description = signature.Description;
			errorCode = signature.ErrorCode;
			errorMessage = signature.ErrorMessage;
			fileHashAlgorithm = sbx200kj.d(SBAuthenticode.__Global.GetDigestAlgorithm(signature.FileDigestAlgorithm));
			hashAlgorithm = sbx200kj.d(signature.SignatureDigestAlgorithm);
			// The validity is mapped with sbx200me.a, the same mapping the verifier uses for its
			// own SignatureValidationResult, so both values agree for the same signature.
			signatureValidationResult = sbx200me.a(signature.Validity);
			statementType = (int)(signature.StatementType);
			url = signature.URL;
		} 
		
		/// <summary>
		/// Sets all thirteen fields. A freshly constructed instance and one reset through j(null)
		/// therefore show the same defaults: 0 for codes and details, 3 for the chain result and 1
		/// for the signature result.
		/// </summary>
		protected internal void Reset() {
			chainValidationDetails = 0;
			chainValidationResult = 3;
			validationLog = "";
			claimedSigningTime = sbx200jo.g();
			description = sbx200jo.i();
			errorCode = 0;
			errorMessage = sbx200jo.i();
			fileHashAlgorithm = sbx200jo.i();
			hashAlgorithm = sbx200jo.i();
			signatureValidationResult = 1;
			statementType = 0;
			url = sbx200jo.i();
			validatedSigningTime = sbx200jo.g();
			validationLog = sbx200jo.i();
		} 
		
		/// <summary>
		/// A null source resets this instance instead of copying. base.j runs before these fields
		/// are copied. Date fields go through DateTimeClone, while strings and integers are
		/// assigned directly.
		/// </summary>
		public override void j(sbx200hl other) {
			AuthenticodeSignatureInfo self = this;
			if (other == null) {
				self.Reset();
				return;
			} 
			if (!(other is AuthenticodeSignatureInfo)) {
				sbx200jo.c();
			} 
			base.j(other);
			chainValidationDetails = (other as AuthenticodeSignatureInfo).chainValidationDetails;
			chainValidationResult = (other as AuthenticodeSignatureInfo).chainValidationResult;
			claimedSigningTime = SBUtils.__Global.DateTimeClone((other as AuthenticodeSignatureInfo).claimedSigningTime);
			description = (other as AuthenticodeSignatureInfo).description;
			errorCode = (other as AuthenticodeSignatureInfo).errorCode;
			errorMessage = (other as AuthenticodeSignatureInfo).errorMessage;
			fileHashAlgorithm = (other as AuthenticodeSignatureInfo).fileHashAlgorithm;
			hashAlgorithm = (other as AuthenticodeSignatureInfo).hashAlgorithm;
			signatureValidationResult = (other as AuthenticodeSignatureInfo).signatureValidationResult;
			statementType = (other as AuthenticodeSignatureInfo).statementType;
			url = (other as AuthenticodeSignatureInfo).url;
			validatedSigningTime = SBUtils.__Global.DateTimeClone((other as AuthenticodeSignatureInfo).validatedSigningTime);
			validationLog = (other as AuthenticodeSignatureInfo).validationLog;
		} 
		
		/// <summary>
		/// Returns a new instance in its reset state, not a copy of this one.
		/// </summary>
		public override sbx200hl i() {
			sbx200hl result = new AuthenticodeSignatureInfo();
			return result;
		} 
		
		public AuthenticodeSignatureInfo() : base () {
			AuthenticodeSignatureInfo self = this;
			self.Reset();
		} 
		
		public override void cj() {
			base.cj();
		} 
		
		public int GetChainValidationDetails() {
			int result = chainValidationDetails;
			return result;
		} 
		
		public int GetChainValidationResult() {
			int result = chainValidationResult;
			return result;
		} 
		
		public string GetClaimedSigningTime() {
			string result = sbx200jo.d(claimedSigningTime);
			return result;
		} 
		
		public string GetDescription() {
			string result = description;
			return result;
		} 
		
		public int GetErrorCode() {
			int result = errorCode;
			return result;
		} 
		
		public string GetErrorMessage() {
			string result = errorMessage;
			return result;
		} 
		
		public string GetFileHashAlgorithm() {
			string result = fileHashAlgorithm;
			return result;
		} 
		
		public string GetHashAlgorithm() {
			string result = hashAlgorithm;
			return result;
		} 
		
		public int GetSignatureValidationResult() {
			int result = signatureValidationResult;
			return result;
		} 
		
		public int GetStatementType() {
			int result = statementType;
			return result;
		} 
		
		public string GetURL() {
			string result = url;
			return result;
		} 
		
		public string GetValidatedSigningTime() {
			string result = sbx200jo.d(validatedSigningTime);
			return result;
		} 
		
		public string GetValidationLog() {
			string result = validationLog;
			return result;
		} 
	} 
}
