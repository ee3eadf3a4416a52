using SBXMLCore;
using SBXMLAdES;

/// <summary>
/// The XML helper of the XML/XAdES/SOAP signer, verifier and encryptor cores under its short names. Its readable twin is the
/// root XmlSignatureUtils: each overload hands on to the member that does the same work (the overloads are told apart by
/// their parameter types, as the callers use them). Written here: the key-wrap method names (the component names of
/// SBXMLSec's xwm* codes, SBXMLTools.XMLUtils) and the prefix rule ("#default" = no prefix).
/// </summary>
public static class sbx200ky
{
	// --- code <-> int/text conversions ---------------------------------------------------------------------------------

	/// <summary>Canonicalization method code -> component value.</summary>
	public static int j(short method) { return XmlSignatureUtils.CanonicalizationToInt(method); }

	/// <summary>Component canonicalization value -> method code (out of range: error 1048580).</summary>
	public static short f(int value) { return XmlSignatureUtils.CanonicalizationFromInt(value); }

	/// <summary>XAdES version code -> component value.</summary>
	public static int h(short version) { return XmlSignatureUtils.XAdESVersionToInt(version); }

	/// <summary>Component XAdES version -> version code.</summary>
	public static short d(int version) { return XmlSignatureUtils.XAdESVersionFromInt(version); }

	/// <summary>XAdES form code -> component value.</summary>
	public static int g(short form) { return XmlSignatureUtils.XAdESFormToInt(form); }

	/// <summary>Component XAdES form -> form code.</summary>
	public static short c(int form) { return XmlSignatureUtils.XAdESFormFromInt(form); }

	/// <summary>XAdES time-stamp kind of the verifier's events -> the components' tst* code.</summary>
	public static int b(int timestampType) { return XmlSignatureUtils.MapFormCode(timestampType); }

	/// <summary>Key-info X509Data flags -> their comma list.</summary>
	public static string f(short flags) { return XmlSignatureUtils.X509DataFlagsToString(flags); }

	/// <summary>Comma list -> key-info X509Data flags (unknown item: the default).</summary>
	public static short e(string value, short defaultValue) { return XmlSignatureUtils.ParseX509DataFlags(value, defaultValue); }

	/// <summary>Refs time-stamp mode -> text.</summary>
	public static string d(short mode) { return XmlSignatureUtils.SigAndRefsModeToString(mode); }

	public static short d(string value, short defaultValue) { return XmlSignatureUtils.ParseSigAndRefsMode(value, defaultValue); }

	/// <summary>Validation data refs details flags -> text.</summary>
	public static string c(short flags) { return XmlSignatureUtils.RefsDetailsToString(flags); }

	public static short c(string value, short defaultValue) { return XmlSignatureUtils.ParseRefsDetails(value, defaultValue); }

	/// <summary>Validation data values details flags -> text.</summary>
	public static string b(short flags) { return XmlSignatureUtils.ValuesDetailsToString(flags); }

	public static short b(string value, short defaultValue) { return XmlSignatureUtils.ParseValuesDetails(value, defaultValue); }

	/// <summary>Timestamp validation data details flags -> text.</summary>
	public static string a(short flags) { return XmlSignatureUtils.ValidationDataDetailsToString(flags); }

	public static short a(string value, short defaultValue) { return XmlSignatureUtils.ParseValidationDataDetails(value, defaultValue); }

	/// <summary>Key-wrap method code (SBXMLSec xwm*) -> the component's name ("" for none known).</summary>
	public static string k(short method) { return SBXMLTools.XMLUtils.GetKeyWrapMethodName(method); }

	/// <summary>Key-wrap method name (case-insensitive) -> SBXMLSec xwm* code; an unknown name gives 3DES (code 0).</summary>
	public static int f(string name)
	{
		for (short code = SBXMLSec.__Global.xwm3DES; code <= SBXMLSec.__Global.xwmSEED; code++)
		{
			if (SBStrUtils.__Global.StringEquals(name, SBXMLTools.XMLUtils.GetKeyWrapMethodName(code), true))
				return code;
		}
		return SBXMLSec.__Global.xwm3DES;
	}

	/// <summary>A prefix setting as the library takes it: "#default" (the default namespace) is no prefix.</summary>
	public static string a(string prefix)
	{
		if (SBStrUtils.__Global.StringEquals(prefix, "#default", true))
			return "";
		return prefix;
	}

	// --- signature method / hash ----------------------------------------------------------------------------------------

	public static short a(SBCustomCertStorage.TElCustomCertStorage storage, int hashAlgorithm, bool usePss, bool useFirst)
	{
		return XmlSignatureUtils.GetSignatureMethod(storage, hashAlgorithm, usePss, useFirst);
	}

	public static int a(short signatureMethod, SBX509.TElX509Certificate certificate)
	{
		return XmlSignatureUtils.GetHashAlgorithm(signatureMethod, certificate);
	}

	// --- references ----------------------------------------------------------------------------------------------------

	public static void a(SBXMLSec.TElXMLReferenceList source, sbx200gd target, bool clear)
	{
		XmlSignatureUtils.CopyReferences(source, target, clear);
	}

	public static void a(sbx200gd references, SBXMLSec.TElXMLReferenceList referenceList, TElXMLDOMDocument document, byte[] data, sbx200ge namespaces, string idAttribute, string idNamespace, string baseUri)
	{
		XmlSignatureUtils.ResolveReferences(references, referenceList, document, data, namespaces, idAttribute, idNamespace, baseUri);
	}

	// --- document look-ups ---------------------------------------------------------------------------------------------

	/// <summary>The (first) signature element of the document.</summary>
	public static TElXMLDOMElement a(TElXMLDOMDocument document) { return XmlSignatureUtils.FindSignatureElement(document); }

	/// <summary>The signature nodes of the document.</summary>
	public static TElXMLNodeSet b(TElXMLDOMDocument document) { return XmlSignatureUtils.FindSignatureNodes(document); }

	public static TElXMLNodeSet a(TElXMLDOMDocument document, string path, sbx200ge namespaces) { return XmlSignatureUtils.FindNodes(document, path, namespaces); }

	public static TElXMLDOMNode b(TElXMLDOMDocument document, string path, sbx200ge namespaces) { return XmlSignatureUtils.FindNode(document, path, namespaces); }

	public static TElXMLDOMElement c(TElXMLDOMDocument document, string path, sbx200ge namespaces) { return XmlSignatureUtils.FindElement(document, path, namespaces); }

	public static TElXMLNamespaceMap a(sbx200ge namespaces) { return XmlSignatureUtils.CreateNamespaceMap(namespaces); }

	public static bool a(TElXMLDOMElement element) { return XmlSignatureUtils.HasChildElements(element); }

	public static void a(TElXMLDOMElement signatureElement, string xml) { XmlSignatureUtils.SetKeyInfoXml(signatureElement, xml); }

	// --- XAdES property lists by setting name ----------------------------------------------------------------------------

	public static bool d(string name) { return XmlSignatureUtils.IsDataObjectFormatProperty(name); }

	public static bool c(string name) { return XmlSignatureUtils.IsCommitmentTypeIndicationProperty(name); }

	public static bool b(string name) { return XmlSignatureUtils.IsObjectProperty(name); }

	public static string a(TElXMLDataObjectFormatList list, string name) { return XmlSignatureUtils.GetDataObjectFormatProperty(list, name); }

	public static void a(TElXMLDataObjectFormatList list, string name, string value) { XmlSignatureUtils.SetDataObjectFormatProperty(list, name, value); }

	public static string a(TElXMLCommitmentTypeIndicationList list, string name) { return XmlSignatureUtils.GetCommitmentTypeIndicationProperty(list, name); }

	public static void a(TElXMLCommitmentTypeIndicationList list, TElXMLDOMDocument document, string name, string value)
	{
		XmlSignatureUtils.SetCommitmentTypeIndicationProperty(list, document, name, value);
	}

	public static string a(SBXMLSig.TElXMLObjectList objects, string name) { return XmlSignatureUtils.GetObjectProperty(objects, name); }

	public static string a(TElXMLAnyTypeList list) { return XmlSignatureUtils.AnyTypeListToXml(list); }

	public static void a(string xml, TElXMLDOMDocument document, TElXMLAnyTypeList list, TElXMLAnyType template, string elementName)
	{
		XmlSignatureUtils.AnyTypeListFromXml(xml, document, list, template, elementName);
	}
}
