// The PDF signature glue object (sbx200.sbx200ef, "PDFSignature" 2049) under the name the PDFSignature wrapper gives it.
global using PDFSignatureImpl = global::sbx200.sbx200ef;
// The glue names it unqualified outside its namespace (PDF signer/verifier cores, the glue PDF signature list).
global using sbx200ef = global::sbx200.sbx200ef;
// The glue PDF signature list (items sbx200ef), declared under the wrapper's name in PDFSignatureList.cs (namespace GlueObjects).
global using sbx200ei = global::nsoftware.SecureBlackbox.GlueObjects.PDFSignatureList;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The PDFSignature wrapper's GetXxx/SetXxx on the glue signature object: each is the glue's own short-named accessor
	/// (of its TElPDFSignature and widget, or of the fields the signer/verifier cores fill: validation results and log,
	/// subject, time-stamp flag, hash algorithm, qualified status, page placement, font); CloneObject is its copy.
	/// </summary>
	public static class PDFSignatureImplNames
	{
		public static object CloneObject(this sbx200.sbx200ef o) { return o.ex(); }
		public static string GetAlgorithmCaption(this sbx200.sbx200ef o) { return o.cb(); }
		public static void SetAlgorithmCaption(this sbx200.sbx200ef o, string value) { o.v(value); }
		public static string GetAlgorithmInfo(this sbx200.sbx200ef o) { return o.ah(); }
		public static void SetAlgorithmInfo(this sbx200.sbx200ef o, string value) { o.l(value); }
		public static int GetAllowedChanges(this sbx200.sbx200ef o) { return o.o(); }
		public static void SetAllowedChanges(this sbx200.sbx200ef o, int value) { o.b(value); }
		public static string GetAuthorName(this sbx200.sbx200ef o) { return o.c(); }
		public static void SetAuthorName(this sbx200.sbx200ef o, string value) { o.a(value); }
		public static bool GetAutoFontSize(this sbx200.sbx200ef o) { return o.aj(); }
		public static void SetAutoFontSize(this sbx200.sbx200ef o, bool value) { o.e(value); }
		public static bool GetAutoPos(this sbx200.sbx200ef o) { return o.am(); }
		public static void SetAutoPos(this sbx200.sbx200ef o, bool value) { o.g(value); }
		public static bool GetAutoSize(this sbx200.sbx200ef o) { return o.al(); }
		public static void SetAutoSize(this sbx200.sbx200ef o, bool value) { o.f(value); }
		public static bool GetAutoStretchBackground(this sbx200.sbx200ef o) { return o.ao(); }
		public static void SetAutoStretchBackground(this sbx200.sbx200ef o, bool value) { o.h(value); }
		public static bool GetAutoText(this sbx200.sbx200ef o) { return o.ai(); }
		public static void SetAutoText(this sbx200.sbx200ef o, bool value) { o.d(value); }
		public static byte[] GetBackgroundData(this sbx200.sbx200ef o) { return o.bq(); }
		public static void SetBackgroundData(this sbx200.sbx200ef o, byte[] value) { o.c(value); }
		public static int GetBackgroundHeight(this sbx200.sbx200ef o) { return o.bs(); }
		public static void SetBackgroundHeight(this sbx200.sbx200ef o, int value) { o.k(value); }
		public static int GetBackgroundImageType(this sbx200.sbx200ef o) { return o.bg(); }
		public static void SetBackgroundImageType(this sbx200.sbx200ef o, int value) { o.i(value); }
		public static byte[] GetBackgroundMask(this sbx200.sbx200ef o) { return o.bo(); }
		public static void SetBackgroundMask(this sbx200.sbx200ef o, byte[] value) { o.b(value); }
		public static int GetBackgroundStyle(this sbx200.sbx200ef o) { return o.bt(); }
		public static void SetBackgroundStyle(this sbx200.sbx200ef o, int value) { o.l(value); }
		public static int GetBackgroundWidth(this sbx200.sbx200ef o) { return o.br(); }
		public static void SetBackgroundWidth(this sbx200.sbx200ef o, int value) { o.j(value); }
		public static bool GetCertification(this sbx200.sbx200ef o) { return o.t(); }
		public static void SetCertification(this sbx200.sbx200ef o, bool value) { o.c(value); }
		public static int GetChainValidationDetails(this sbx200.sbx200ef o) { return o.ad(); }
		public static int GetChainValidationResult(this sbx200.sbx200ef o) { return o.ae(); }
		public static string GetClaimedSigningTime(this sbx200.sbx200ef o) { return o.z(); }
		public static void SetClaimedSigningTime(this sbx200.sbx200ef o, string value) { o.j(value); }
		public static bool GetCompressWidgetData(this sbx200.sbx200ef o) { return o.cg(); }
		public static void SetCompressWidgetData(this sbx200.sbx200ef o, bool value) { o.t(value); }
		public static string GetContactInfo(this sbx200.sbx200ef o) { return o.n(); }
		public static void SetContactInfo(this sbx200.sbx200ef o, string value) { o.f(value); }
		public static int GetCoverageEndsAt(this sbx200.sbx200ef o) { return o.x(); }
		public static byte[] GetCustomAppearance(this sbx200.sbx200ef o) { return o.ce(); }
		public static void SetCustomAppearance(this sbx200.sbx200ef o, byte[] value) { o.d(value); }
		public static string GetCustomBackgroundContentStream(this sbx200.sbx200ef o) { return o.ch(); }
		public static void SetCustomBackgroundContentStream(this sbx200.sbx200ef o, string value) { o.y(value); }
		public static byte[] GetCustomData(this sbx200.sbx200ef o) { return o.s(); }
		public static void SetCustomData(this sbx200.sbx200ef o, byte[] value) { o.a(value); }
		public static string GetCustomVisualStatusMatrix(this sbx200.sbx200ef o) { return o.ck(); }
		public static void SetCustomVisualStatusMatrix(this sbx200.sbx200ef o, string value) { o.z(value); }
		public static string GetDateCaptionFormat(this sbx200.sbx200ef o) { return o.cc(); }
		public static void SetDateCaptionFormat(this sbx200.sbx200ef o, string value) { o.x(value); }
		public static bool GetEmptyField(this sbx200.sbx200ef o) { return o.r(); }
		public static void SetEmptyField(this sbx200.sbx200ef o, bool value) { o.b(value); }
		public static string GetFilterName(this sbx200.sbx200ef o) { return o.h(); }
		public static void SetFilterName(this sbx200.sbx200ef o, string value) { o.d(value); }
		public static string GetFullSignatureName(this sbx200.sbx200ef o) { return o.k(); }
		public static string GetHashAlgorithm(this sbx200.sbx200ef o) { return o.ac(); }
		public static void SetHashAlgorithm(this sbx200.sbx200ef o, string value) { o.k(value); }
		public static string GetHeader(this sbx200.sbx200ef o) { return o.@as(); }
		public static void SetHeader(this sbx200.sbx200ef o, string value) { o.m(value); }
		public static int GetHeight(this sbx200.sbx200ef o) { return o.at(); }
		public static void SetHeight(this sbx200.sbx200ef o, int value) { o.d(value); }
		public static bool GetHideDefaultText(this sbx200.sbx200ef o) { return o.cf(); }
		public static void SetHideDefaultText(this sbx200.sbx200ef o, bool value) { o.s(value); }
		public static bool GetIgnoreExistingAppearance(this sbx200.sbx200ef o) { return o.cl(); }
		public static void SetIgnoreExistingAppearance(this sbx200.sbx200ef o, bool value) { o.v(value); }
		public static bool GetInvertMask(this sbx200.sbx200ef o) { return o.bp(); }
		public static void SetInvertMask(this sbx200.sbx200ef o, bool value) { o.r(value); }
		public static bool GetInvisible(this sbx200.sbx200ef o) { return o.e(); }
		public static void SetInvisible(this sbx200.sbx200ef o, bool value) { o.a(value); }
		public static int GetLevel(this sbx200.sbx200ef o) { return o.m(); }
		public static void SetLevel(this sbx200.sbx200ef o, int value) { o.a(value); }
		public static string GetLocation(this sbx200.sbx200ef o) { return o.f(); }
		public static void SetLocation(this sbx200.sbx200ef o, string value) { o.b(value); }
		public static bool GetLocked(this sbx200.sbx200ef o) { return o.av(); }
		public static void SetLocked(this sbx200.sbx200ef o, bool value) { o.i(value); }
		public static bool GetLockedContents(this sbx200.sbx200ef o) { return o.aw(); }
		public static void SetLockedContents(this sbx200.sbx200ef o, bool value) { o.j(value); }
		public static bool GetNoRotate(this sbx200.sbx200ef o) { return o.ax(); }
		public static void SetNoRotate(this sbx200.sbx200ef o, bool value) { o.k(value); }
		public static bool GetNoView(this sbx200.sbx200ef o) { return o.ay(); }
		public static void SetNoView(this sbx200.sbx200ef o, bool value) { o.l(value); }
		public static bool GetNoZoom(this sbx200.sbx200ef o) { return o.az(); }
		public static void SetNoZoom(this sbx200.sbx200ef o, bool value) { o.m(value); }
		public static int GetOffsetX(this sbx200.sbx200ef o) { return o.a7(); }
		public static void SetOffsetX(this sbx200.sbx200ef o, int value) { o.f(value); }
		public static int GetOffsetY(this sbx200.sbx200ef o) { return o.a9(); }
		public static void SetOffsetY(this sbx200.sbx200ef o, int value) { o.g(value); }
		public static int GetPage(this sbx200.sbx200ef o) { return o.p(); }
		public static void SetPage(this sbx200.sbx200ef o, int value) { o.c(value); }
		public static string GetPagesToPlaceOn(this sbx200.sbx200ef o) { return o.co(); }
		public static void SetPagesToPlaceOn(this sbx200.sbx200ef o, string value) { o.aa(value); }
		public static string GetPolicyHash(this sbx200.sbx200ef o) { return o.w(); }
		public static void SetPolicyHash(this sbx200.sbx200ef o, string value) { o.i(value); }
		public static string GetPolicyHashAlgorithm(this sbx200.sbx200ef o) { return o.v(); }
		public static void SetPolicyHashAlgorithm(this sbx200.sbx200ef o, string value) { o.h(value); }
		public static string GetPolicyID(this sbx200.sbx200ef o) { return o.u(); }
		public static void SetPolicyID(this sbx200.sbx200ef o, string value) { o.g(value); }
		public static bool GetPrint(this sbx200.sbx200ef o) { return o.a0(); }
		public static void SetPrint(this sbx200.sbx200ef o, bool value) { o.n(value); }
		public static int GetQualified(this sbx200.sbx200ef o) { return o.cq(); }
		public static bool GetReadOnly(this sbx200.sbx200ef o) { return o.a1(); }
		public static void SetReadOnly(this sbx200.sbx200ef o, bool value) { o.o(value); }
		public static string GetReason(this sbx200.sbx200ef o) { return o.g(); }
		public static void SetReason(this sbx200.sbx200ef o, string value) { o.c(value); }
		public static int GetRotate(this sbx200.sbx200ef o) { return o.b8(); }
		public static void SetRotate(this sbx200.sbx200ef o, int value) { o.m(value); }
		public static string GetSectionTextFontSize(this sbx200.sbx200ef o) { return o.be(); }
		public static void SetSectionTextFontSize(this sbx200.sbx200ef o, string value) { o.r(value); }
		public static string GetSectionTitleFontSize(this sbx200.sbx200ef o) { return o.bd(); }
		public static void SetSectionTitleFontSize(this sbx200.sbx200ef o, string value) { o.q(value); }
		public static bool GetShowOnAllPages(this sbx200.sbx200ef o) { return o.cm(); }
		public static void SetShowOnAllPages(this sbx200.sbx200ef o, bool value) { o.w(value); }
		public static bool GetShowTimestamp(this sbx200.sbx200ef o) { return o.a3(); }
		public static void SetShowTimestamp(this sbx200.sbx200ef o, bool value) { o.q(value); }
		public static bool GetShowVisualStatus(this sbx200.sbx200ef o) { return o.ci(); }
		public static void SetShowVisualStatus(this sbx200.sbx200ef o, bool value) { o.u(value); }
		public static string GetSignatureName(this sbx200.sbx200ef o) { return o.j(); }
		public static void SetSignatureName(this sbx200.sbx200ef o, string value) { o.e(value); }
		public static int GetSignatureValidationResult(this sbx200.sbx200ef o) { return o.af(); }
		public static string GetSignerCaption(this sbx200.sbx200ef o) { return o.ca(); }
		public static void SetSignerCaption(this sbx200.sbx200ef o, string value) { o.u(value); }
		public static string GetSignerInfo(this sbx200.sbx200ef o) { return o.a6(); }
		public static void SetSignerInfo(this sbx200.sbx200ef o, string value) { o.n(value); }
		public static string GetSimpleFontName(this sbx200.sbx200ef o) { return o.cp(); }
		public static void SetSimpleFontName(this sbx200.sbx200ef o, string value) { o.ab(value); }
		public static string GetStretchX(this sbx200.sbx200ef o) { return o.bw(); }
		public static void SetStretchX(this sbx200.sbx200ef o, string value) { o.s(value); }
		public static string GetStretchY(this sbx200.sbx200ef o) { return o.b1(); }
		public static void SetStretchY(this sbx200.sbx200ef o, string value) { o.t(value); }
		public static string GetSubjectRDN(this sbx200.sbx200ef o) { return o.y(); }
		public static string GetTimestampFontSize(this sbx200.sbx200ef o) { return o.bc(); }
		public static void SetTimestampFontSize(this sbx200.sbx200ef o, string value) { o.p(value); }
		public static bool GetTimestamped(this sbx200.sbx200ef o) { return o.ab(); }
		public static string GetTitleFontSize(this sbx200.sbx200ef o) { return o.bb(); }
		public static void SetTitleFontSize(this sbx200.sbx200ef o, string value) { o.o(value); }
		public static bool GetToggleNoView(this sbx200.sbx200ef o) { return o.a2(); }
		public static void SetToggleNoView(this sbx200.sbx200ef o, bool value) { o.p(value); }
		public static string GetValidatedSigningTime(this sbx200.sbx200ef o) { return o.aa(); }
		public static string GetValidationLog(this sbx200.sbx200ef o) { return o.ag(); }
		public static int GetWidth(this sbx200.sbx200ef o) { return o.au(); }
		public static void SetWidth(this sbx200.sbx200ef o, int value) { o.e(value); }
	}
}
