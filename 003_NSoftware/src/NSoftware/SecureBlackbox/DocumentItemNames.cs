namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The accessors the document-side item wrappers (SignatureAttribute, OfficeSignature, ASiCSignature) call on their glue
	/// objects, under the wrappers' names: each hands on to the glue object's own accessor.
	/// </summary>
	internal static class DocumentItemNames
	{
		// SignatureAttribute -> SBUserStorage.sbx200hy (OID c/a, value e/a; the value setter copies the array).
		public static string GetOID(this SBUserStorage.sbx200hy attr) { return attr.c(); }
		public static void SetOID(this SBUserStorage.sbx200hy attr, string value) { attr.a(value); }
		public static byte[] GetValue(this SBUserStorage.sbx200hy attr) { return attr.e(); }
		public static void SetValue(this SBUserStorage.sbx200hy attr, byte[] value) { attr.a(value); }
		public static sbx200hl Duplicate(this SBUserStorage.sbx200hy attr) { return attr.ex(); }

		// OfficeSignature -> sbx200dx.
		public static int GetSignatureType(this sbx200dx sig) { return sig.e(); }
		public static string GetSignatureTime(this sbx200dx sig) { return sig.f(); }
		public static string GetHashAlgorithm(this sbx200dx sig) { return sig.g(); }
		public static bool GetDocumentSigned(this sbx200dx sig) { return sig.h(); }
		public static bool GetSignatureOriginSigned(this sbx200dx sig) { return sig.j(); }
		public static bool GetCorePropertiesSigned(this sbx200dx sig) { return sig.k(); }
		public static bool GetSignatureInfoIncluded(this sbx200dx sig) { return sig.m(); }
		public static string GetSignatureInfoText(this sbx200dx sig) { return sig.n(); }
		public static string GetSignatureInfoComments(this sbx200dx sig) { return sig.o(); }
		public static string GetSignTime(this sbx200dx sig) { return sig.p(); }
		public static string GetExpireTime(this sbx200dx sig) { return sig.r(); }
		public static string GetSubjectRDN(this sbx200dx sig) { return sig.s(); }
		public static int GetSignatureValidationResult(this sbx200dx sig) { return sig.t(); }
		public static int GetChainValidationResult(this sbx200dx sig) { return sig.u(); }
		public static int GetChainValidationDetails(this sbx200dx sig) { return sig.v(); }
		public static string GetValidationLog(this sbx200dx sig) { return sig.w(); }
		public static int GetQualified(this sbx200dx sig) { return sig.x(); }

		// ASiCSignature -> the glue ASiCSignature (sbx200ak.cs), whose accessors are spelt getXxx.
		public static int GetSignatureType(this global::ASiCSignature sig) { return sig.getSignatureType(); }
		public static byte[] GetContents(this global::ASiCSignature sig) { return sig.getContents(); }
		public static string GetFileName(this global::ASiCSignature sig) { return sig.getFileName(); }
		public static string GetSignedFiles(this global::ASiCSignature sig) { return sig.getSignedFiles(); }
		public static string GetIssuerRDN(this global::ASiCSignature sig) { return sig.getIssuerRDN(); }
		public static byte[] GetSerialNumber(this global::ASiCSignature sig) { return sig.getSerialNumber(); }
		public static byte[] GetSubjectKeyID(this global::ASiCSignature sig) { return sig.getSubjectKeyID(); }
		public static string GetTime(this global::ASiCSignature sig) { return sig.getTime(); }
		public static int GetQualified(this global::ASiCSignature sig) { return sig.getQualified(); }
		public static int GetSignatureValidationResult(this global::ASiCSignature sig) { return sig.getSignatureValidationResult(); }
		public static string GetValidationLog(this global::ASiCSignature sig) { return sig.getValidationLog(); }
		public static int GetChainValidationResult(this global::ASiCSignature sig) { return sig.getChainValidationResult(); }
		public static int GetChainValidationDetails(this global::ASiCSignature sig) { return sig.getChainValidationDetails(); }
	}
}
