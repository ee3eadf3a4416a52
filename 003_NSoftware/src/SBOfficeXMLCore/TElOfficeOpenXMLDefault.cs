/*
 * Holds one Default entry of the content-types part, pairing an Extension attribute with a
 * ContentType attribute and reading or writing them on a Default element in the content-types
 * namespace.
 */
using System;
using SBUtils;
using SBOfficeCommon;
using SBXMLCore;
using SBXMLDefs;
namespace SBOfficeXMLCore {
public class TElOfficeOpenXMLDefault : TElOfficeOpenXMLElement {
private String FContentType;
private String FExtension;
/// <summary>
/// Both setters set FModified. LoadFromXML assigns the fields directly and so does not go through
/// them.
/// </summary>
private void SetContentType(String Value) {
	FContentType = Value;
	FModified = true;
}

private void SetExtension(String Value) {
	FExtension = Value;
	FModified = true;
}

public TElOfficeOpenXMLDefault() : base()
{
	FExtension = SBXMLDefs.__Global.EmptyXMLString;
	FContentType = SBXMLDefs.__Global.EmptyXMLString;
}

public override void Destroy() {
	SBUtils.__Global.ReleaseString(ref FExtension);
	SBUtils.__Global.ReleaseString(ref FContentType);
	base.Destroy();
}

public override void Clear() {
	base.Clear();
	FExtension = SBXMLDefs.__Global.EmptyXMLString;
	FContentType = SBXMLDefs.__Global.EmptyXMLString;
}

/// <summary>
/// Clears first, then rejects a null element or one whose local name or namespace differs, and only
/// then takes both attributes as they stand.
/// </summary>
public override void LoadFromXML(TElXMLDOMElement Element) {
	Clear();
	if (Element == null)
	throw new EElOfficeXMLParseError(734211, "No XML element available");
	if ((!(Element is TElXMLDOMElement) || Element.LocalName != "Default") || Element.NamespaceURI != "http://schemas.openxmlformats.org/package/2006/content-types")
	throw new EElOfficeXMLParseError(734210, "Invalid XML element");
	FXMLElement = Element;
	FExtension = Element["Extension"];
	FContentType = Element["ContentType"];
}

public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) {
	TElXMLDOMElement Result;
	if (Document == null)
	throw new EElOfficeXMLError(734212, "No XML document available");
	Result = Document.CreateElementNS("http://schemas.openxmlformats.org/package/2006/content-types", "Default");
	// The new element is remembered as this item's XML element, replacing any element it was
	// loaded from.
	FXMLElement = Result;
	Result["Extension"] = FExtension;
	Result["ContentType"] = FContentType;
	return Result;
}

public String ContentType {
	get {
		return FContentType;
	}
	set {
		SetContentType(value);
	}
}

public String Extension {
	get {
		return FExtension;
	}
	set {
		SetExtension(value);
	}
}

}
}
