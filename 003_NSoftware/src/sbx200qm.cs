/// <summary>
/// The PDF signer's option sets as their setting text and back (AssemblyOptions, SignatureOptions, PAdESOptions,
/// ExtensionIdentifierMode), under the short names its core (sbx200ee) calls: handed to the library's
/// SBPDF.PDFOptionStrings, which holds the same conversions under readable names.
/// </summary>
public static class sbx200qm
{
	public static string a(int padesOptions) { return SBPDF.PDFOptionStrings.PAdESOptionsToStr(padesOptions); }
	public static int b(string padesOptions) { return SBPDF.PDFOptionStrings.StrToPAdESOptions(padesOptions); }
	public static string b(int signatureOptions) { return SBPDF.PDFOptionStrings.SignatureOptionsToStr(signatureOptions); }
	public static int c(string signatureOptions) { return SBPDF.PDFOptionStrings.StrToSignatureOptions(signatureOptions); }
	public static string c(int assemblyOptions) { return SBPDF.PDFOptionStrings.DocumentOptionsToStr(assemblyOptions); }
	public static int d(string assemblyOptions) { return SBPDF.PDFOptionStrings.StrToDocumentOptions(assemblyOptions); }
	public static string a(SBPAdES.TSBPAdESExtensionIdentifierMode mode) { return SBPDF.PDFOptionStrings.ExtensionIdentifierModeToStr(mode); }
	public static SBPAdES.TSBPAdESExtensionIdentifierMode a(string mode) { return SBPDF.PDFOptionStrings.StrToExtensionIdentifierMode(mode); }
}
