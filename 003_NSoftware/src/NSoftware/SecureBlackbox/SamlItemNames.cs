namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The accessors the SAML item wrappers call on their glue objects (sbx200fi..sbx200fq), under the wrappers' names: each
	/// hands on to the glue object's own property; a copy is the glue object's own copy (ex: new object + j(source)).
	/// </summary>
	internal static class SamlItemNames
	{
		// SAMLAuthzDecisionQuery -> sbx200fi.
		public static sbx200fi CloneCore(this sbx200fi o) { return (sbx200fi)o.ex(); }
		public static string GetActions(this sbx200fi o) { return o.Actions; }
		public static string GetResource(this sbx200fi o) { return o.Resource; }
		public static void SetActions(this sbx200fi o, string value) { o.Actions = value; }
		public static void SetResource(this sbx200fi o, string value) { o.Resource = value; }
		// SAMLLogoutRequest -> sbx200fj.
		public static sbx200fj CloneInstance(this sbx200fj o) { return (sbx200fj)o.ex(); }
		public static string GetNameID(this sbx200fj o) { return o.NameID; }
		public static string GetNotOnOrAfter(this sbx200fj o) { return o.NotOnOrAfter; }
		public static string GetReason(this sbx200fj o) { return o.Reason; }
		public static string GetSessionIndexes(this sbx200fj o) { return o.SessionIndexes; }
		public static void SetNameID(this sbx200fj o, string value) { o.NameID = value; }
		public static void SetNotOnOrAfter(this sbx200fj o, string value) { o.NotOnOrAfter = value; }
		public static void SetReason(this sbx200fj o, string value) { o.Reason = value; }
		public static void SetSessionIndexes(this sbx200fj o, string value) { o.SessionIndexes = value; }
		// SAMLManageNameIDRequest -> sbx200fk.
		public static sbx200fk CloneInstance(this sbx200fk o) { return (sbx200fk)o.ex(); }
		public static string GetNameID(this sbx200fk o) { return o.NameID; }
		public static string GetNewEncryptedID(this sbx200fk o) { return o.NewEncryptedID; }
		public static string GetNewID(this sbx200fk o) { return o.NewID; }
		public static string GetTerminate(this sbx200fk o) { return o.Terminate; }
		public static void SetNameID(this sbx200fk o, string value) { o.NameID = value; }
		public static void SetNewEncryptedID(this sbx200fk o, string value) { o.NewEncryptedID = value; }
		public static void SetNewID(this sbx200fk o, string value) { o.NewID = value; }
		public static void SetTerminate(this sbx200fk o, string value) { o.Terminate = value; }
		// SAMLNameIDMappingRequest -> sbx200fl.
		public static sbx200fl CloneInstance(this sbx200fl o) { return (sbx200fl)o.ex(); }
		public static string GetNameID(this sbx200fl o) { return o.NameID; }
		public static bool GetNameIDPolicyAllowCreate(this sbx200fl o) { return o.NameIDPolicyAllowCreate; }
		public static string GetNameIDPolicyFormat(this sbx200fl o) { return o.NameIDPolicyFormat; }
		public static string GetNameIDPolicySPNameQualifier(this sbx200fl o) { return o.NameIDPolicySPNameQualifier; }
		public static bool GetNameIDPolicyUseAllowCreate(this sbx200fl o) { return o.NameIDPolicyUseAllowCreate; }
		public static void SetNameID(this sbx200fl o, string value) { o.NameID = value; }
		public static void SetNameIDPolicyAllowCreate(this sbx200fl o, bool value) { o.NameIDPolicyAllowCreate = value; }
		public static void SetNameIDPolicyFormat(this sbx200fl o, string value) { o.NameIDPolicyFormat = value; }
		public static void SetNameIDPolicySPNameQualifier(this sbx200fl o, string value) { o.NameIDPolicySPNameQualifier = value; }
		public static void SetNameIDPolicyUseAllowCreate(this sbx200fl o, bool value) { o.NameIDPolicyUseAllowCreate = value; }
		// SAMLAssertionInfo -> sbx200fm.
		public static sbx200fm CloneInstance(this sbx200fm o) { return (sbx200fm)o.ex(); }
		public static int GetAdviceAssertionCount(this sbx200fm o) { return o.AdviceAssertionCount; }
		public static int GetAssertionType(this sbx200fm o) { return o.AssertionType; }
		public static int GetChainValidationDetails(this sbx200fm o) { return o.ChainValidationDetails; }
		public static int GetChainValidationResult(this sbx200fm o) { return o.ChainValidationResult; }
		public static string GetConditionsNotBefore(this sbx200fm o) { return o.ConditionsNotBefore; }
		public static string GetConditionsNotOnOrAfter(this sbx200fm o) { return o.ConditionsNotOnOrAfter; }
		public static string GetEncryptedContent(this sbx200fm o) { return o.EncryptedContent; }
		public static string GetID(this sbx200fm o) { return o.ID; }
		public static string GetIDRef(this sbx200fm o) { return o.IDRef; }
		public static string GetIssueInstant(this sbx200fm o) { return o.IssueInstant; }
		public static int GetSignatureValidationResult(this sbx200fm o) { return o.SignatureValidationResult; }
		public static bool GetSigned(this sbx200fm o) { return o.Signed; }
		public static string GetURIRef(this sbx200fm o) { return o.URIRef; }
		public static string GetValidationLog(this sbx200fm o) { return o.ValidationLog; }
		public static string GetVersion(this sbx200fm o) { return o.Version; }
		public static void SetAdviceAssertionCount(this sbx200fm o, int value) { o.AdviceAssertionCount = value; }
		public static void SetAssertionType(this sbx200fm o, int value) { o.AssertionType = value; }
		public static void SetConditionsNotBefore(this sbx200fm o, string value) { o.ConditionsNotBefore = value; }
		public static void SetConditionsNotOnOrAfter(this sbx200fm o, string value) { o.ConditionsNotOnOrAfter = value; }
		public static void SetEncryptedContent(this sbx200fm o, string value) { o.EncryptedContent = value; }
		public static void SetID(this sbx200fm o, string value) { o.ID = value; }
		public static void SetIDRef(this sbx200fm o, string value) { o.IDRef = value; }
		public static void SetIssueInstant(this sbx200fm o, string value) { o.IssueInstant = value; }
		public static void SetSigned(this sbx200fm o, bool value) { o.Signed = value; }
		public static void SetURIRef(this sbx200fm o, string value) { o.URIRef = value; }
		public static void SetVersion(this sbx200fm o, string value) { o.Version = value; }
		// SAMLPOSTBinding -> sbx200fp.
		public static sbx200fp CloneInstance(this sbx200fp o) { return (sbx200fp)o.ex(); }
		public static string GetBody(this sbx200fp o) { return o.Body; }
		public static string GetFormTemplate(this sbx200fp o) { return o.FormTemplate; }
		public static int GetMode(this sbx200fp o) { return o.Mode; }
		public static string GetRelayState(this sbx200fp o) { return o.RelayState; }
		public static string GetURL(this sbx200fp o) { return o.URL; }
		public static void SetBody(this sbx200fp o, string value) { o.Body = value; }
		public static void SetFormTemplate(this sbx200fp o, string value) { o.FormTemplate = value; }
		public static void SetMode(this sbx200fp o, int value) { o.Mode = value; }
		public static void SetRelayState(this sbx200fp o, string value) { o.RelayState = value; }
		public static void SetURL(this sbx200fp o, string value) { o.URL = value; }
		// SAMLRedirectBinding -> sbx200fq.
		public static sbx200fq CloneInstance(this sbx200fq o) { return (sbx200fq)o.ex(); }
		public static string GetEncoding(this sbx200fq o) { return o.Encoding; }
		public static bool GetForceSign(this sbx200fq o) { return o.ForceSign; }
		public static string GetRelayState(this sbx200fq o) { return o.RelayState; }
		public static bool GetSign(this sbx200fq o) { return o.Sign; }
		public static string GetSignatureAlgorithm(this sbx200fq o) { return o.SignatureAlgorithm; }
		public static string GetURL(this sbx200fq o) { return o.URL; }
		public static bool GetVerifySignatures(this sbx200fq o) { return o.VerifySignatures; }
		public static void SetEncoding(this sbx200fq o, string value) { o.Encoding = value; }
		public static void SetForceSign(this sbx200fq o, bool value) { o.ForceSign = value; }
		public static void SetRelayState(this sbx200fq o, string value) { o.RelayState = value; }
		public static void SetSign(this sbx200fq o, bool value) { o.Sign = value; }
		public static void SetSignatureAlgorithm(this sbx200fq o, string value) { o.SignatureAlgorithm = value; }
		public static void SetURL(this sbx200fq o, string value) { o.URL = value; }
		public static void SetVerifySignatures(this sbx200fq o, bool value) { o.VerifySignatures = value; }
		// SAMLResponse -> sbx200fr.
		public static sbx200fr CloneCore(this sbx200fr o) { return (sbx200fr)o.ex(); }
		public static int GetResponseType(this sbx200fr o) { return o.ResponseType; }
		public static void SetResponseType(this sbx200fr o, int value) { o.ResponseType = value; }
		public static string GetNameID(this sbx200fr o) { return o.NameID; }
		public static void SetNameID(this sbx200fr o, string value) { o.NameID = value; }
		public static string GetStatusCodeSubValue(this sbx200fr o) { return o.StatusCodeSubValue; }
		public static void SetStatusCodeSubValue(this sbx200fr o, string value) { o.StatusCodeSubValue = value; }
		public static string GetOptionalElement(this sbx200fr o) { return o.OptionalElement; }
		public static void SetOptionalElement(this sbx200fr o, string value) { o.OptionalElement = value; }
		public static string GetStatusDetail(this sbx200fr o) { return o.StatusDetail; }
		public static void SetStatusDetail(this sbx200fr o, string value) { o.StatusDetail = value; }
		public static string GetStatusCodeValue(this sbx200fr o) { return o.StatusCodeValue; }
		public static void SetStatusCodeValue(this sbx200fr o, string value) { o.StatusCodeValue = value; }
		public static string GetStatusMessage(this sbx200fr o) { return o.StatusMessage; }
		public static void SetStatusMessage(this sbx200fr o, string value) { o.StatusMessage = value; }
		// SAMLArtifact, SAMLAssertionIDRequest, SAMLAuthnQuery, SAMLAuthnRequest -> the readable glue of SBSAML.cs.
		public static global::nsoftware.async.ZalreNo.SAMLArtifactInfo CloneCore(this global::nsoftware.async.ZalreNo.SAMLArtifactInfo o) { return (global::nsoftware.async.ZalreNo.SAMLArtifactInfo)o.ex(); }
		public static global::nsoftware.async.ZalreNo.SAMLAssertionIDRequestInfo CloneCore(this global::nsoftware.async.ZalreNo.SAMLAssertionIDRequestInfo o) { return (global::nsoftware.async.ZalreNo.SAMLAssertionIDRequestInfo)o.ex(); }
		public static global::nsoftware.async.ZalreNo.SAMLAuthnQueryInfo CloneCore(this global::nsoftware.async.ZalreNo.SAMLAuthnQueryInfo o) { return (global::nsoftware.async.ZalreNo.SAMLAuthnQueryInfo)o.ex(); }
		public static global::nsoftware.async.ZalreNo.SAMLAuthnRequestInfo CloneCore(this global::nsoftware.async.ZalreNo.SAMLAuthnRequestInfo o) { return (global::nsoftware.async.ZalreNo.SAMLAuthnRequestInfo)o.ex(); }
		public static int GetArtifactTypeCode(this global::nsoftware.async.ZalreNo.SAMLArtifactInfo o) { return o.GetTypeCode(); }
		public static void SetArtifactTypeCode(this global::nsoftware.async.ZalreNo.SAMLArtifactInfo o, int value) { o.SetTypeCode(value); }
	}
}
