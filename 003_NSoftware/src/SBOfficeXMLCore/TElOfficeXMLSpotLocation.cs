/*
 * Holds a SpotLocation element from the signature definitions namespace: a PageURI string plus
 * StartX and StartY coordinates. Coordinates are read and written with '.' as the decimal mark
 * whatever the current culture is, and values that fail to parse fall back to 0.0.
 */
using System;
using System.Globalization;
using SBUtils;
using SBOfficeCommon;
using SBXMLCore;
using SBXMLDefs;
namespace SBOfficeXMLCore {
public class TElOfficeXMLSpotLocation : TElXMLCustomElement {
private double FStartY;
private double FStartX;
private String FPageURI;
public TElOfficeXMLSpotLocation() : base()
{
	FPageURI = SBXMLDefs.__Global.EmptyXMLString;
	FStartX = 0.0;
	FStartY = 0.0;
}

public override void Destroy() {
	SBUtils.__Global.ReleaseString(ref FPageURI);
	base.Destroy();
}

public override void Clear() {
	base.Clear();
	FPageURI = SBXMLDefs.__Global.EmptyXMLString;
	FStartX = 0.0;
	FStartY = 0.0;
}

public override void LoadFromXML(TElXMLDOMElement Element) {
	double Temp;
	NumberFormatInfo FormatInfo;
	Clear();
	if (Element == null)
	throw new EElOfficeXMLParseError(734211, "No XML element available");
	// Loading compares the namespace through IsEqual on oxpsSignatureDefinitionsNamespace, while
	// saving writes that object's DefaultVersion.
	if ((!(Element is TElXMLDOMElement) || Element.LocalName != "SpotLocation") || !__Global.oxpsSignatureDefinitionsNamespace.IsEqual(Element.NamespaceURI))
	throw new EElOfficeXMLParseError(734210, "Invalid XML element");
	FXMLElement = Element;
	FPageURI = Element["PageURI"];
	// A new NumberFormatInfo carries culture-independent defaults, with '.' set explicitly as the
	// decimal mark, so "12.5" parses as 12.5. Because AllowThousands is set, the default ',' group
	// mark is also accepted, so "1,200.5" gives 1200.5.
	FormatInfo = new NumberFormatInfo();
	FormatInfo.NumberDecimalSeparator = ".";
	// When TryParse fails, as for empty or non-numeric text, the coordinate is set to 0.0 and no
	// error is raised; StartY below follows the same rule.
	if (!Double.TryParse(Element["StartX"], NumberStyles.AllowExponent | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands, FormatInfo, out Temp))
	FStartX = 0.0;
	else
	FStartX = Temp;
	if (!Double.TryParse(Element["StartY"], NumberStyles.AllowExponent | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands, FormatInfo, out Temp))
	FStartY = 0.0;
	else
	FStartY = Temp;
}

public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) {
	TElXMLDOMElement Result;
	NumberFormatInfo FormatInfo;
	if (Document == null)
	throw new EElOfficeXMLError(734212, "No XML document available");
	Result = Document.CreateElementNS(__Global.oxpsSignatureDefinitionsNamespace.DefaultVersion, "SpotLocation");
	FXMLElement = Result;
	Result["PageURI"] = FPageURI;
	FormatInfo = new NumberFormatInfo();
	FormatInfo.NumberDecimalSeparator = ".";
	// The G format with this format info writes with '.', so 12.5 becomes "12.5" regardless of the
	// machine culture.
	Result["StartX"] = String.Format(FormatInfo, "{0:G}", FStartX);
	Result["StartY"] = String.Format(FormatInfo, "{0:G}", FStartY);
	return Result;
}

public String PageURI {
	get {
		return FPageURI;
	}
	set {
		FPageURI = value;
	}
}

public double StartX {
	get {
		return FStartX;
	}
	set {
		FStartX = value;
	}
}

public double StartY {
	get {
		return FStartY;
	}
	set {
		FStartY = value;
	}
}

}
}
