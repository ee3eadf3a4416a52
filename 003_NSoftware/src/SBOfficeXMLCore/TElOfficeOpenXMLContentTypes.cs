/*
 * Models the root Types element of a package content-types part. It holds a list of Default
 * entries, each pairing a file extension with a content type, and a list of Override entries, each
 * pairing a part name with a content type. LoadFromXML clears both lists, walks the root's direct
 * children and hands each Default or Override element to a new item's own loader. SaveToXML
 * rebuilds the element from the lists, writing every default before every override, so any
 * interleaving in the source is not kept. The modified state is gathered from both lists on read,
 * and a reset to false is pushed down to every item.
 */
using System;
using SBUtils;
using SBOfficeCommon;
using SBXMLCore;
namespace SBOfficeXMLCore {
public class TElOfficeOpenXMLContentTypes : TElOfficeOpenXMLElement {
private TElOfficeOpenXMLDefaultList FDefaults;
private TElOfficeOpenXMLOverrideList FOverrides;
/// <summary>
/// Reports true if this element's own flag is set or any Default or Override item is modified,
/// stopping at the first hit.
/// </summary>
protected override Boolean GetIsModified() {
	Boolean Result;
	int i;
	Result = base.GetIsModified();
	if (Result)
	return Result;
	{
		// With an empty list stop is -1, so the guard skips the do-while; with 3 items stop is 2
		// and i runs 0, 1, 2.
		int stop = FDefaults.Count - 1;
		i = 0;
		if (i <= stop)
		do {
			if (FDefaults[i].IsModified) {
				Result = true;
				return Result;
			}
i++;
		} while (i != stop + 1);
	}
	{
		int stop = FOverrides.Count - 1;
		i = 0;
		if (i <= stop)
		do {
			if (FOverrides[i].IsModified) {
				Result = true;
				break;
			}
i++;
		} while (i != stop + 1);
	}
	return Result;
}

protected override void SetIsModified(Boolean Value) {
	int i;
	base.SetIsModified(Value);
	// Setting true marks only this element and leaves the items untouched; only a reset to false
	// reaches every item.
	if (Value)
	return;
	{
		int stop = FDefaults.Count - 1;
		i = 0;
		if (i <= stop)
		do {
			FDefaults[i].IsModified = false;
i++;
		} while (i != stop + 1);
	}
	{
		int stop = FOverrides.Count - 1;
		i = 0;
		if (i <= stop)
		do {
			FOverrides[i].IsModified = false;
i++;
		} while (i != stop + 1);
	}
}

public TElOfficeOpenXMLContentTypes() : base()
{
	FDefaults = new TElOfficeOpenXMLDefaultList();
	FOverrides = new TElOfficeOpenXMLOverrideList();
}

public override void Destroy() {
	Object TempObj;
	TempObj = FDefaults;
	SBUtils.__Global.FreeAndNil(ref TempObj);
	FDefaults = (TElOfficeOpenXMLDefaultList)TempObj;
	TempObj = FOverrides;
	SBUtils.__Global.FreeAndNil(ref TempObj);
	FOverrides = (TElOfficeOpenXMLOverrideList)TempObj;
	base.Destroy();
}

public override void Clear() {
	base.Clear();
	FDefaults.Clear();
	FOverrides.Clear();
}

public override void LoadFromXML(TElXMLDOMElement Element) {
	TElXMLDOMNode Child;
	TElOfficeOpenXMLDefault NewDefault;
	TElOfficeOpenXMLOverride NewOverride;
	Object TempObj;
	Clear();
	if (Element == null)
	throw new EElOfficeXMLParseError(734211, "No XML element available");
	if ((!(Element is TElXMLDOMElement) || Element.LocalName != "Types") || Element.NamespaceURI != "http://schemas.openxmlformats.org/package/2006/content-types")
	throw new EElOfficeXMLParseError(734210, "Invalid XML element");
	FXMLElement = Element;
	Child = Element.FirstChild;
	while (Child != null) {
		// Only element children named Default or Override are taken, and text, comments and other
		// elements are skipped. The child's namespace is checked by the item's own loader, which
		// throws on a mismatch and so aborts the whole load.
		if (Child.NodeType == TXMLDOMNodeType.ELEMENT_NODE && Child.LocalName == "Default") {
			NewDefault = new TElOfficeOpenXMLDefault();
			try {
				NewDefault.LoadFromXML(Child as TElXMLDOMElement);
				FDefaults.Add(NewDefault);
			} catch {
				TempObj = NewDefault;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				NewDefault = (TElOfficeOpenXMLDefault)TempObj;
				throw;
			}
		}
		else
		  if (Child.NodeType == TXMLDOMNodeType.ELEMENT_NODE && Child.LocalName == "Override") {
			NewOverride = new TElOfficeOpenXMLOverride();
			try {
				NewOverride.LoadFromXML(Child as TElXMLDOMElement);
				FOverrides.Add(NewOverride);
			} catch {
				TempObj = NewOverride;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				NewOverride = (TElOfficeOpenXMLOverride)TempObj;
				throw;
			}
		}
		Child = Child.NextSibling;
	}
}

public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) {
	TElXMLDOMElement Result;
	int i;
	if (Document == null)
	throw new EElOfficeXMLError(734212, "No XML document available");
	Result = Document.CreateElementNS("http://schemas.openxmlformats.org/package/2006/content-types", "Types");
	// The new element replaces any loaded element as this object's XML element.
	FXMLElement = Result;
	{
		int stop = FDefaults.Count - 1;
		i = 0;
		if (i <= stop)
		do {
			TElXMLCustomFormatter.AppendElement(Formatter, Result, FDefaults[i], Document);
i++;
		} while (i != stop + 1);
	}
	{
		int stop = FOverrides.Count - 1;
		i = 0;
		if (i <= stop)
		do {
			TElXMLCustomFormatter.AppendElement(Formatter, Result, FOverrides[i], Document);
i++;
		} while (i != stop + 1);
	}
	return Result;
}

public TElOfficeOpenXMLDefaultList Defaults {
	get {
		return FDefaults;
	}
}

public TElOfficeOpenXMLOverrideList Overrides {
	get {
		return FOverrides;
	}
}

}
}
