/*
 * Converts between comma-separated option names and integer bit masks for PDF document, signature
 * and PAdES options, and between names and extension identifier modes. Each StrTo method walks its
 * input piece by piece at commas and ORs in one bit per recognised name. Each ToStr method
 * rebuilds the text from the set bits in a fixed order. The methods share no state.
 */
#pragma warning disable 1591

using System.Runtime.CompilerServices;

namespace SBPDF
{
	public class PDFOptionStrings
	{
		/// <summary>
		/// Builds the mask by ORing 1 for AcrobatFriendlyAcroForm and 2 for AdjustTimesToUTC.
		/// Repeating a name sets the same bit again, so the repeat has no effect. The first
		/// unrecognised name throws sbx200n with code 1048580, so no partial mask is ever returned.
		/// </summary>
		public static int StrToDocumentOptions(string A_0)
		{
			string str = sbx200jo.f(sbx200jo.v(A_0));
			// Input equal to "none", or input that passes the sbx200jo.y test, yields 0 without
			// entering the loop.
			if (((sbx200jo.y(str) ? true : SBStrUtils.__Global.StringEquals(str, "none", true)) ? true : false)) {
				return 0;
			}
			int num = 0;
			while (!sbx200jo.y(str))
			{
				int num1 = sbx200jo.a(str, ",");
				string str1 = "";
				// When a comma is found, the text before it becomes the current name, and the text
				// after it stays in str for the next pass.
				if (num1 >= sbx200jo.k()) {
					str1 = sbx200jo.v(sbx200jo.a(str, sbx200jo.k(), num1 - sbx200jo.k()));
					str = sbx200jo.v(sbx200jo.a(str, num1 + 1));
				}
				else
				{
					// With no comma left, the remaining text is the last name, and emptying str
					// ends the loop.
					str1 = str;
					str = "";
				}
				if (SBStrUtils.__Global.StringEquals(str1, "AcrobatFriendlyAcroForm", true)) {
					num |= 1;
				}
				else if (!SBStrUtils.__Global.StringEquals(str1, "AdjustTimesToUTC", true)) {
					// Any name that matches neither option reaches this throw.
					throw new sbx200n(1048580, "Invalid value");
				}
				else {
					num |= 2;
				}
			}
			return num;
		}

		/// <summary>
		/// Appends names in bit order and puts a comma only between two names. For example, 3 gives
		/// "AcrobatFriendlyAcroForm,AdjustTimesToUTC".
		/// </summary>
		public static string DocumentOptionsToStr(int A_0)
		{
			string str = "";
			// Bits other than 1 and 2 are ignored, and 0 gives an empty string rather than "none".
			if ((1 & A_0) > 0) {
				str = "AcrobatFriendlyAcroForm";
			}
			if ((2 & A_0) > 0) {
				if (!sbx200jo.y(str)) {
					str = string.Concat(str, ",");
				}
				str = string.Concat(str, "AdjustTimesToUTC");
			}
			return str;
		}

		/// <summary>
		/// Uses the same parsing as the document options: SuppressEmptyAuthorName is 1 and
		/// AddAnnotationForInvisibleSignature is 2. For example,
		/// "AddAnnotationForInvisibleSignature" gives 2.
		/// </summary>
		public static int StrToSignatureOptions(string A_0)
		{
			string str = sbx200jo.f(sbx200jo.v(A_0));
			if (((sbx200jo.y(str) ? true : SBStrUtils.__Global.StringEquals(str, "none", true)) ? true : false)) {
				return 0;
			}
			int num = 0;
			while (!sbx200jo.y(str))
			{
				int num1 = sbx200jo.a(str, ",");
				string str1 = "";
				if (num1 >= sbx200jo.k()) {
					str1 = sbx200jo.v(sbx200jo.a(str, sbx200jo.k(), num1 - sbx200jo.k()));
					str = sbx200jo.v(sbx200jo.a(str, num1 + 1));
				}
				else
				{
					str1 = str;
					str = "";
				}
				if (SBStrUtils.__Global.StringEquals(str1, "SuppressEmptyAuthorName", true)) {
					num |= 1;
				}
				else if (!SBStrUtils.__Global.StringEquals(str1, "AddAnnotationForInvisibleSignature", true)) {
					throw new sbx200n(1048580, "Invalid value");
				}
				else {
					num |= 2;
				}
			}
			return num;
		}

		public static string SignatureOptionsToStr(int A_0)
		{
			string str = "";
			if ((1 & A_0) > 0) {
				str = "SuppressEmptyAuthorName";
			}
			if ((2 & A_0) > 0) {
				if (!sbx200jo.y(str)) {
					str = string.Concat(str, ",");
				}
				str = string.Concat(str, "AddAnnotationForInvisibleSignature");
			}
			return str;
		}

		/// <summary>
		/// Maps seven names to the bits 1 through 64 in declaration order. For example,
		/// "CompressDSS,UseUndefBEREncoding" gives 32 | 8 = 40.
		/// </summary>
		public static int StrToPAdESOptions(string A_0)
		{
			string str = sbx200jo.f(sbx200jo.v(A_0));
			if (((sbx200jo.y(str) ? true : SBStrUtils.__Global.StringEquals(str, "none", true)) ? true : false)) {
				return 0;
			}
			int num = 0;
			while (!sbx200jo.y(str))
			{
				int num1 = sbx200jo.a(str, ",");
				string str1 = "";
				if (num1 >= sbx200jo.k()) {
					str1 = sbx200jo.v(sbx200jo.a(str, sbx200jo.k(), num1 - sbx200jo.k()));
					str = sbx200jo.v(sbx200jo.a(str, num1 + 1));
				}
				else
				{
					str1 = str;
					str = "";
				}
				if (SBStrUtils.__Global.StringEquals(str1, "UseSigningCertificateV2", true)) {
					num |= 1;
				}
				else if (SBStrUtils.__Global.StringEquals(str1, "IncludeAllRevInfoToDSS", true)) {
					num |= 2;
				}
				else if (SBStrUtils.__Global.StringEquals(str1, "CreateVRIDictionaries", true)) {
					num |= 4;
				}
				else if (SBStrUtils.__Global.StringEquals(str1, "UseUndefBEREncoding", true)) {
					num |= 8;
				}
				else if (SBStrUtils.__Global.StringEquals(str1, "TolerateMissingSigningCertificate", true)) {
					num |= 16;
				}
				else if (SBStrUtils.__Global.StringEquals(str1, "CompressDSS", true)) {
					num |= 32;
				}
				else if (!SBStrUtils.__Global.StringEquals(str1, "CreatePBADCompatibleSignature", true)) {
					throw new sbx200n(1048580, "Invalid value");
				}
				else {
					num |= 64;
				}
			}
			return num;
		}

		/// <summary>
		/// Output follows bit order, not the order of the original text. For example, 40 gives
		/// "UseUndefBEREncoding,CompressDSS". Bits above 64 are dropped.
		/// </summary>
		public static string PAdESOptionsToStr(int A_0)
		{
			string str = "";
			if ((1 & A_0) > 0) {
				str = "UseSigningCertificateV2";
			}
			if ((2 & A_0) > 0) {
				if (!sbx200jo.y(str)) {
					str = string.Concat(str, ",");
				}
				str = string.Concat(str, "IncludeAllRevInfoToDSS");
			}
			if ((4 & A_0) > 0) {
				if (!sbx200jo.y(str)) {
					str = string.Concat(str, ",");
				}
				str = string.Concat(str, "CreateVRIDictionaries");
			}
			if ((8 & A_0) > 0) {
				if (!sbx200jo.y(str)) {
					str = string.Concat(str, ",");
				}
				str = string.Concat(str, "UseUndefBEREncoding");
			}
			if ((16 & A_0) > 0) {
				if (!sbx200jo.y(str)) {
					str = string.Concat(str, ",");
				}
				str = string.Concat(str, "TolerateMissingSigningCertificate");
			}
			if ((32 & A_0) > 0) {
				if (!sbx200jo.y(str)) {
					str = string.Concat(str, ",");
				}
				str = string.Concat(str, "CompressDSS");
			}
			if ((64 & A_0) > 0) {
				if (!sbx200jo.y(str)) {
					str = string.Concat(str, ",");
				}
				str = string.Concat(str, "CreatePBADCompatibleSignature");
			}
			return str;
		}

		/// <summary>
		/// Reads a single mode, not a list, and compares A_0 without the sbx200jo.f and sbx200jo.v
		/// calls that the flag parsers apply. "none", "NoExtensionIdentifier" and input passing
		/// sbx200jo.y all select peimNoExtensionIdentifier.
		/// </summary>
		public static SBPAdES.TSBPAdESExtensionIdentifierMode StrToExtensionIdentifierMode(string A_0)
		{
			if (((sbx200jo.y(A_0) ? true : SBStrUtils.__Global.StringEquals(A_0, "none", true)) ? true : SBStrUtils.__Global.StringEquals(A_0, "NoExtensionIdentifier", true)))
			{
				return SBPAdES.TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
			}
			if (SBStrUtils.__Global.StringEquals(A_0, "ESIC", true)) {
				return SBPAdES.TSBPAdESExtensionIdentifierMode.peimESIC;
			}
			if (SBStrUtils.__Global.StringEquals(A_0, "ADBE", true)) {
				return SBPAdES.TSBPAdESExtensionIdentifierMode.peimADBE;
			}
			if (SBStrUtils.__Global.StringEquals(A_0, "ADBEIfNotPresent", true)) {
				return SBPAdES.TSBPAdESExtensionIdentifierMode.peimADBEIfNotPresent;
			}
			// Any other value throws sbx200n with the same code as the flag parsers use.
			if (!SBStrUtils.__Global.StringEquals(A_0, "Both", true)) {
				throw new sbx200n(1048580, "Invalid value");
			}
			return SBPAdES.TSBPAdESExtensionIdentifierMode.peimBoth;
		}

		public static string ExtensionIdentifierModeToStr(SBPAdES.TSBPAdESExtensionIdentifierMode A_0)
		{
			if (A_0 == SBPAdES.TSBPAdESExtensionIdentifierMode.peimESIC) {
				return "ESIC";
			}
			if (A_0 == SBPAdES.TSBPAdESExtensionIdentifierMode.peimADBE) {
				return "ADBE";
			}
			if (A_0 == SBPAdES.TSBPAdESExtensionIdentifierMode.peimADBEIfNotPresent) {
				return "ADBEIfNotPresent";
			}
			if (A_0 == SBPAdES.TSBPAdESExtensionIdentifierMode.peimBoth) {
				return "Both";
			}
			// peimNoExtensionIdentifier and any unlisted value become "none", which
			// StrToExtensionIdentifierMode maps back to peimNoExtensionIdentifier.
			return "none";
		}
	}
}
