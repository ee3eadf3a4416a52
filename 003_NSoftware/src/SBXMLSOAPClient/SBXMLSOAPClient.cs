/*
 * Models SOAP parameters as a tree of objects that read themselves from, and write themselves to,
 * XML DOM elements. The base parameter holds a qualified name and a list of owned attribute
 * objects. The compound parameter adds an ordered list of owned child parameters. When a compound
 * first loads, its current children are fixed as templates (FCustomParamsCount). Each incoming
 * child element is then matched against those templates, or against a clone of one already filled,
 * or else built from the global parameters-manager registry, with a generic compound as the last
 * resort. Saving creates the element, writes its attributes, then appends each child in list order
 * through the formatter.
 */
using System;
namespace SBXMLSOAPClient {
public class TElXMLSOAPCompoundParameter : TElXMLSOAPCustomParameter {
/// <summary>
/// Owned child parameters; entries are freed by ClearItems, Delete and Destroy, so an item must not
/// be shared between two compounds.
/// </summary>
private SBLists.ArrayList FItems;
/// <summary>
/// -1 until the first load. After that, it is the number of leading items treated as templates:
/// Clear resets their contents but keeps them in the list.
/// </summary>
protected internal int FCustomParamsCount;
private int GetCount() {
	int Result = FItems.Count;
	return Result;
}

/// <summary>
/// Range-checks the index itself and throws EElXMLSOAPError 724995, rather than letting the list
/// raise its own exception.
/// </summary>
private TElXMLSOAPCustomParameter GetItem(int Index) {
	TElXMLSOAPCustomParameter Result;
	if ((Index >= 0) && (Index < FItems.Count))
		Result = (TElXMLSOAPCustomParameter)(FItems[Index]);
	else
		throw new SBXMLSOAPCore.EElXMLSOAPError(724995, "Index out of bounds ({0}).", Index);
	return Result;
}

/// <summary>
/// Keeps the first KeepCount template items and calls their Clear, then frees the rest. Example: a
/// template count of 2 with 5 items clears items 0 and 1, frees items 2 to 4, and shrinks the list
/// to 2. With ClearAll, or a count still at -1, every item is freed.
/// </summary>
protected internal void ClearItems(bool ClearAll) {
	int I;
	int KeepCount;
	int tmpStop;
	KeepCount = FCustomParamsCount;
	if (ClearAll || (KeepCount < 0))
		KeepCount = 0;
	tmpStop = KeepCount - 1;
	for (I = 0; I <= tmpStop; I++)
		((TElXMLSOAPCustomParameter)(FItems[I])).Clear();
	tmpStop = FItems.Count - 1;
	for (I = KeepCount; I <= tmpStop; I++) {
		((TElXMLSOAPCustomParameter)(FItems[I])).Free();
		// The slot is nulled right after Free, so the list never references a freed object while
		// the truncation below runs.
		FItems[I] = null;
	}
	if (KeepCount == 0)
		FItems.Clear();
	else {
		// Removes from the end so the kept templates at the front never shift index.
		while (FItems.Count > KeepCount)
			FItems.RemoveAt(FItems.Count - 1);
	}
}

/// <summary>
/// Runs only while the count is unset. It records the current item count as the template count and
/// recurses into compound children, fixing nested templates in the same pass. A child whose count
/// is already set keeps it.
/// </summary>
protected internal void InitCustomParamsCount() {
	int I;
	int tmpStop;
	if (FCustomParamsCount >= 0)
		return ;
	FCustomParamsCount = FItems.Count;
	tmpStop = FCustomParamsCount - 1;
	for (I = 0; I <= tmpStop; I++) {
		if (FItems[I] is TElXMLSOAPCompoundParameter)
			((TElXMLSOAPCompoundParameter)(FItems[I])).InitCustomParamsCount();
	}
}

/// <summary>
/// For each element child, the first unfilled matching template wins. Otherwise the element is
/// loaded into a clone of a filled matching template, or into an object built from the registry, or
/// into a generic compound. Only clones and newly built objects are appended; filled templates stay
/// in place.
/// </summary>
protected internal virtual void LoadItemsFromXML(SBXMLCore.TElXMLDOMElement Element) {
	TElXMLSOAPCompoundParameter _this = this;
	TElXMLSOAPCustomParameter Item, TmpItem;
	TElXMLSOAPParametersManager Manager;
	SBXMLCore.TElXMLDOMNode Node;
	SBXMLCore.TElXMLDOMElement MyItem;
	int Cntr;
	bool Loaded;

	for (Node = Element.FirstChild; Node != null; Node = Node.NextSibling) {
		// DOM node type 1 is an element, so text, comments and other nodes are skipped.
		if (Node.NodeType != 1)
			continue;
		MyItem = Node as SBXMLCore.TElXMLDOMElement;
		Item = null;
		TmpItem = null;
		// Only template slots are searched. With a count of -1 or 0 this loop does not run and
		// every element goes to the registry path.
		for (Cntr = 0; Cntr <= FCustomParamsCount - 1; Cntr++) {
			Item = _this[Cntr];
			Loaded = false;
			if ((Item.ParameterName == MyItem.LocalName) && (Item.ParameterNamespaceURI == MyItem.NamespaceURI)) {
				// A template that already holds an element is not overwritten; it is remembered as
				// a prototype for repeated elements, and the search goes on for an unfilled one.
				if (Item.XMLElement != null)
					TmpItem = Item;
				else {
					// A template that fails to load is logged at debug level and skipped, and the
					// search continues with the next template.
					try {
						Item.LoadFromXML(MyItem);
						Loaded = true;
					}
					catch (Exception E)
					{
						if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.Disabled))
							SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "SOAPClient", "SBXMLSOAPClient", "TElXMLSOAPCompoundParameter", "LoadItemsFromXML", E);
					}
				}
			}
			if (Loaded)
				break;
			// Resetting Item means that after the loop it is non-null only if a template actually
			// loaded, which the checks below rely on.
			Item = null;
		}
		// Repeated element: TmpItem holds the last filled matching template. Its clone loads the
		// element and is appended. On failure the clone is freed and Item becomes null, so the
		// registry is tried next.
		if ((TmpItem != null) && (Item == null)) {
			Item = TmpItem.Clone();
			try {
				Item.LoadFromXML(MyItem);
				FItems.Add(Item);
			}
			catch (Exception E)
			{
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.Disabled))
					SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "SOAPClient", "SBXMLSOAPClient", "TElXMLSOAPCompoundParameter", "LoadItemsFromXML", E);
				object tmpVar0 = Item;
				SBUtils.__Global.FreeAndNil(ref tmpVar0);
				Item = (TElXMLSOAPCustomParameter)tmpVar0;
			}
		}
		// The registry is scanned from the last entry to the first, so later registrations take
		// precedence. An empty name or namespace in an entry acts as a wildcard for that part of
		// the match.
		if (Item == null) {
			Manager = __Global.SOAPParametersManager();
			for (Cntr = Manager.Count - 1; Cntr >= 0; Cntr--) {
				if ((!string.IsNullOrEmpty(Manager[Cntr]) && (Manager[Cntr] != MyItem.LocalName)) || (!string.IsNullOrEmpty(Manager.get_ParamNamespaceURIs(Cntr)) && (Manager.get_ParamNamespaceURIs(Cntr) != MyItem.NamespaceURI)))
					continue;
				// A null result means this class did not produce a parameter for the element, so
				// earlier matching entries are still tried.
				Item = Manager.get_ParamClasses(Cntr).CreateFromXML(MyItem);
				if (Item != null)
					break;
			}
			if (Item == null)
				Item = TElXMLSOAPCompoundParameter.MetaClass.Instance.CreateFromXML(MyItem);
			if (Item != null)
				FItems.Add(Item);
		}
	}
}

/// <summary>
/// Each child is appended in list order through the formatter's static AppendElement.
/// </summary>
protected internal virtual void SaveItemsToXML(SBXMLCore.TElXMLDOMElement Element, SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter) {
	int I;
	int tmpStop;
	tmpStop = FItems.Count - 1;
	for (I = 0; I <= tmpStop; I++)
		SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Element, (SBXMLCore.TElXMLCustomElement)(FItems[I] as TElXMLSOAPCustomParameter), Document);
}

/// <summary>
/// -1 marks the template count as not yet fixed; the first LoadFromXML fixes it.
/// </summary>
public TElXMLSOAPCompoundParameter() {
	FItems = new SBLists.ArrayList();
	FCustomParamsCount = -1;
}

/// <summary>
/// ClearItems(true) frees the templates as well, before the list itself is released.
/// </summary>
public override void Destroy() {
	TElXMLSOAPCompoundParameter _this = this;
	_this.ClearItems(true);
	object tmpVar0 = FItems;
	SBUtils.__Global.FreeAndNil(ref tmpVar0);
	FItems = (SBLists.ArrayList)tmpVar0;
	base.Destroy();
}

public static TElXMLSOAPCustomParameter CreateFromXML(SBXMLCore.TElXMLDOMElement Element) {
	return TElXMLSOAPCompoundParameter.MetaClass.Instance.CreateFromXML(Element);
}

/// <summary>
/// Deep copy: attributes and children are cloned recursively. The template count is copied, so the
/// clone treats the same leading items as templates.
/// </summary>
public override TElXMLSOAPCustomParameter Clone() {
	TElXMLSOAPCompoundParameter _this = this;
	TElXMLSOAPCompoundParameter Result;
	int I;
	int tmpStop;
	Result = new TElXMLSOAPCompoundParameter();
	Result.ParameterName = FParameterName;
	Result.ParameterNamespaceURI = FParameterNamespaceURI;
	_this.CloneAttributes(Result);
	Result.FCustomParamsCount = FCustomParamsCount;
	tmpStop = FItems.Count - 1;
	for (I = 0; I <= tmpStop; I++)
		Result.Add(((TElXMLSOAPCustomParameter)(FItems[I])).Clone());
	TElXMLSOAPCustomParameter result2 = Result;
	return result2;
}

	public int Count
	{
		get {
	TElXMLSOAPCompoundParameter _this = this;
			return _this.GetCount();
		}
	}

	/// <summary>
	/// Hides the base indexer: through a compound-typed reference, [i] returns child items, while
	/// through a base-typed reference it returns attributes.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Items")]
	public new TElXMLSOAPCustomParameter this[int Index]
	{
		get {
	TElXMLSOAPCompoundParameter _this = this;
			return _this.GetItem(Index);
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public TElXMLSOAPCustomParameter get_ItemsDefault(int Index) {
	TElXMLSOAPCompoundParameter _this = this;
	return _this.GetItem(Index);
}

/// <summary>
/// Takes ownership of Param without checking its name. Items added before the first load become
/// templates once the count is fixed.
/// </summary>
public int Add(TElXMLSOAPCustomParameter Param) {
	int Result = FItems.Add(Param);
	return Result;
}

/// <summary>
/// Uses the compound's own namespace for the new child, and always normalizes line breaks.
/// </summary>
public int AddString(string ParamName, string Value) {
	TElXMLSOAPCompoundParameter _this = this;
	int Result = _this.AddString(ParamName, _this.ParameterNamespaceURI, Value, true);
	return Result;
}

public int AddString(string ParamName, string ParamNamespaceURI, string Value) {
	TElXMLSOAPCompoundParameter _this = this;
	int Result = _this.AddString(ParamName, ParamNamespaceURI, Value, true);
	return Result;
}

/// <summary>
/// With NormalizeNEL, CRLF is replaced first and lone CR second. Example: "a\r\nb\rc" becomes
/// "a\nb\nc". In the reverse order the result would be "a\n\nb\nc".
/// </summary>
public int AddString(string ParamName, string ParamNamespaceURI, string Value, bool NormalizeNEL) {
	TElXMLSOAPCompoundParameter _this = this;
	TElXMLSOAPStringParameter Item;
	// A null or empty name is rejected with EElXMLSOAPParameterError 729864 before any object is
	// created. The other Add methods below follow the same pattern.
	if ((ParamName == null) || (ParamName.Length == 0))
		throw new EElXMLSOAPParameterError(729864, "Invalid parameter name");
	Item = new TElXMLSOAPStringParameter();
	Item.ParameterName = ParamName;
	Item.ParameterNamespaceURI = ParamNamespaceURI;
	if (NormalizeNEL)
		Item.StringValue = SBStrUtils.__Global.StringReplace(SBStrUtils.__Global.StringReplace(Value, "\r\n", "\n"), "\r",
			"\n");
	else
		Item.StringValue = Value;
	int Result = _this.Add(Item);
	return Result;
}

public int AddBoolean(string ParamName, bool Value) {
	TElXMLSOAPCompoundParameter _this = this;
	int Result = _this.AddBoolean(ParamName, _this.ParameterNamespaceURI, Value);
	return Result;
}

public int AddBoolean(string ParamName, string ParamNamespaceURI, bool Value) {
	TElXMLSOAPCompoundParameter _this = this;
	TElXMLSOAPBooleanParameter Item;
	if ((ParamName == null) || (ParamName.Length == 0))
		throw new EElXMLSOAPParameterError(729864, "Invalid parameter name");
	Item = new TElXMLSOAPBooleanParameter();
	Item.ParameterName = ParamName;
	Item.ParameterNamespaceURI = ParamNamespaceURI;
	Item.Value = Value;
	int Result = _this.Add(Item);
	return Result;
}

public int AddInteger(string ParamName, int Value) {
	TElXMLSOAPCompoundParameter _this = this;
	int Result = _this.AddInteger(ParamName, _this.ParameterNamespaceURI, Value);
	return Result;
}

public int AddInteger(string ParamName, string ParamNamespaceURI, int Value) {
	TElXMLSOAPCompoundParameter _this = this;
	TElXMLSOAPIntegerParameter Item;
	if ((ParamName == null) || (ParamName.Length == 0))
		throw new EElXMLSOAPParameterError(729864, "Invalid parameter name");
	Item = new TElXMLSOAPIntegerParameter();
	Item.ParameterName = ParamName;
	Item.ParameterNamespaceURI = ParamNamespaceURI;
	Item.Value = Value;
	int Result = _this.Add(Item);
	return Result;
}

public int AddInt64(string ParamName, long Value) {
	TElXMLSOAPCompoundParameter _this = this;
	int Result = _this.AddInt64(ParamName, _this.ParameterNamespaceURI, Value);
	return Result;
}

public int AddInt64(string ParamName, string ParamNamespaceURI, long Value) {
	TElXMLSOAPCompoundParameter _this = this;
	TElXMLSOAPInt64Parameter Item;
	if ((ParamName == null) || (ParamName.Length == 0))
		throw new EElXMLSOAPParameterError(729864, "Invalid parameter name");
	Item = new TElXMLSOAPInt64Parameter();
	Item.ParameterName = ParamName;
	Item.ParameterNamespaceURI = ParamNamespaceURI;
	Item.Value = Value;
	int Result = _this.Add(Item);
	return Result;
}

public int AddDouble(string ParamName, double Value) {
	TElXMLSOAPCompoundParameter _this = this;
	int Result = _this.AddDouble(ParamName, _this.ParameterNamespaceURI, Value);
	return Result;
}

public int AddDouble(string ParamName, string ParamNamespaceURI, double Value) {
	TElXMLSOAPCompoundParameter _this = this;
	TElXMLSOAPDoubleParameter Item;
	if ((ParamName == null) || (ParamName.Length == 0))
		throw new EElXMLSOAPParameterError(729864, "Invalid parameter name");
	Item = new TElXMLSOAPDoubleParameter();
	Item.ParameterName = ParamName;
	Item.ParameterNamespaceURI = ParamNamespaceURI;
	Item.Value = Value;
	int Result = _this.Add(Item);
	return Result;
}

public int AddDateTime(string ParamName, DateTime Value) {
	TElXMLSOAPCompoundParameter _this = this;
	int Result = _this.AddDateTime(ParamName, _this.ParameterNamespaceURI, Value);
	return Result;
}

public int AddDateTime(string ParamName, string ParamNamespaceURI, DateTime Value) {
	TElXMLSOAPCompoundParameter _this = this;
	TElXMLSOAPDateTimeParameter Item;
	if ((ParamName == null) || (ParamName.Length == 0))
		throw new EElXMLSOAPParameterError(729864, "Invalid parameter name");
	Item = new TElXMLSOAPDateTimeParameter();
	Item.ParameterName = ParamName;
	Item.ParameterNamespaceURI = ParamNamespaceURI;
	Item.Value = Value;
	int Result = _this.Add(Item);
	return Result;
}

public int AddBase64Binary(string ParamName, byte[] Value) {
	TElXMLSOAPCompoundParameter _this = this;
	int Result = _this.AddBase64Binary(ParamName, _this.ParameterNamespaceURI, Value);
	return Result;
}

public int AddBase64Binary(string ParamName, string ParamNamespaceURI, byte[] Value) {
	TElXMLSOAPCompoundParameter _this = this;
	TElXMLSOAPBase64BinaryParameter Item;
	if ((ParamName == null) || (ParamName.Length == 0))
		throw new EElXMLSOAPParameterError(729864, "Invalid parameter name");
	Item = new TElXMLSOAPBase64BinaryParameter();
	Item.ParameterName = ParamName;
	Item.ParameterNamespaceURI = ParamNamespaceURI;
	Item.Value = Value;
	int Result = _this.Add(Item);
	return Result;
}

public int AddCompound(string ParamName) {
	TElXMLSOAPCompoundParameter _this = this;
	int Result = _this.AddCompound(ParamName, _this.ParameterNamespaceURI);
	return Result;
}

/// <summary>
/// Returns the index of the new child, which this[index] can reach in order to add its own
/// children.
/// </summary>
public int AddCompound(string ParamName, string ParamNamespaceURI) {
	TElXMLSOAPCompoundParameter _this = this;
	TElXMLSOAPCompoundParameter Item;
	if ((ParamName == null) || (ParamName.Length == 0))
		throw new EElXMLSOAPParameterError(729864, "Invalid parameter name");
	Item = new TElXMLSOAPCompoundParameter();
	Item.ParameterName = ParamName;
	Item.ParameterNamespaceURI = ParamNamespaceURI;
	int Result = _this.Add(Item);
	return Result;
}

/// <summary>
/// Frees and removes the item. If it lay inside the template range, the count drops by one so it
/// keeps matching the leading entries. Example: count 3, deleting index 1 gives 2. An unset count
/// of -1 is left unchanged.
/// </summary>
public void Delete(int Index) {
	if ((Index >= 0) && (Index < FItems.Count)) {
		((TElXMLSOAPCustomParameter)(FItems[Index])).Free();
		FItems.RemoveAt(Index);
		if (Index < FCustomParamsCount)
			FCustomParamsCount--;
	}
	else
		throw new SBXMLSOAPCore.EElXMLSOAPError(724995, "Index out of bounds ({0}).", Index);
}

/// <summary>
/// Passes false, so template items survive with their contents reset and only loaded extras are
/// freed.
/// </summary>
public override void Clear() {
	TElXMLSOAPCompoundParameter _this = this;
	base.Clear();
	_this.ClearItems(false);
}

/// <summary>
/// The template count must be fixed before base.LoadFromXML, because that method calls the virtual
/// Clear. With a count of -1, ClearItems would free every item, including the intended templates.
/// </summary>
public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element) {
	TElXMLSOAPCompoundParameter _this = this;
	if (FCustomParamsCount < 0)
		_this.InitCustomParamsCount();
	base.LoadFromXML(Element);
	LoadItemsFromXML(Element);
}

/// <summary>
/// The base creates the element and writes its attributes; the children are appended afterwards,
/// under it.
/// </summary>
public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter) {
	SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
	SaveItemsToXML(Result, Document, Formatter);
	return Result;
}

public override TElXMLSOAPCustomParameter.MetaClass GetMetaClass() {
	return TElXMLSOAPCompoundParameter.MetaClass.Instance;
}
/// <summary>
/// Singleton class reference for compounds; CreateFromXML on it routes to the static factory below.
/// </summary>
public new class MetaClass : TElXMLSOAPCustomParameter.MetaClass {
	public static new readonly MetaClass Instance = null;

	protected MetaClass() : base() { }
	static MetaClass() {
		Instance = new MetaClass();
	}

	public override Type ActualType() {
		return typeof(TElXMLSOAPCompoundParameter);
	}

	public new object @new() {
		return new TElXMLSOAPCompoundParameter();
	}

	public override TElXMLSOAPCustomParameter CreateFromXML(SBXMLCore.TElXMLDOMElement Element) {
		return TElXMLSOAPCompoundParameter.CreateFromXML(this, Element);
	}

}

/// <summary>
/// Builds a fresh compound and loads it. On an exception, DefaultExceptionHandler decides whether
/// to rethrow. Otherwise the half-built object is freed and null is returned.
/// </summary>
public static TElXMLSOAPCustomParameter CreateFromXML(TElXMLSOAPCustomParameter.MetaClass AMetaClass, SBXMLCore.TElXMLDOMElement Element) {
	TElXMLSOAPCompoundParameter p;
	TElXMLSOAPCustomParameter Result = null;
	p = new TElXMLSOAPCompoundParameter();
		try {
			p.LoadFromXML(Element);
			Result = p;
		}
		catch (Exception E)
		{
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) throw;
			object tmpVar0 = p;
			SBUtils.__Global.FreeAndNil(ref tmpVar0);
			p = (TElXMLSOAPCompoundParameter)tmpVar0;
		}
	return Result;
}

}

/// <summary>
/// Base SOAP parameter: a namespace-qualified name plus attributes, bound to a DOM element on load
/// and on save.
/// </summary>
public class TElXMLSOAPCustomParameter : SBXMLCore.TElXMLCustomElement {
protected internal string FParameterName;
protected internal string FParameterNamespaceURI;
/// <summary>
/// Owned attribute objects. Namespace declarations are never stored here (see
/// LoadAttributesFromXML).
/// </summary>
protected internal SBLists.ArrayList FAttributes;
/// <summary>
/// Tolerates a null list, and frees each attribute before clearing.
/// </summary>
protected internal void ClearAttributes() {
	int I;
	int tmpStop;
	if (FAttributes == null)
		return ;
	tmpStop = FAttributes.Count - 1;
	for (I = 0; I <= tmpStop; I++) {
		((TElXMLSOAPParameterAttribute)(FAttributes[I])).Free();
		FAttributes[I] = null;
	}
	FAttributes.Clear();
}

/// <summary>
/// Replaces Dest's attributes with independent clones of this object's attributes. A null Dest is
/// ignored.
/// </summary>
protected internal void CloneAttributes(TElXMLSOAPCustomParameter Dest) {
	TElXMLSOAPParameterAttribute Attr;
	int I;
	int tmpStop;
	if (Dest == null)
		return ;
	Dest.ClearAttributes();
	tmpStop = FAttributes.Count - 1;
	for (I = 0; I <= tmpStop; I++) {
		Attr = (TElXMLSOAPParameterAttribute)(FAttributes[I]);
		Dest.FAttributes.Add(Attr.Clone());
	}
}

/// <summary>
/// Skips both the default xmlns declaration and prefixed xmlns:p declarations. It appends without
/// clearing, relying on the Clear at the start of LoadFromXML.
/// </summary>
protected internal void LoadAttributesFromXML(SBXMLCore.TElXMLDOMElement Element) {
	TElXMLSOAPParameterAttribute Attr;
	SBXMLCore.TElXMLDOMAttr MyAttr;
	int I;
	int tmpStop;
	tmpStop = Element.Attributes.Count - 1;
	for (I = 0; I <= tmpStop; I++) {
		MyAttr = Element.Attributes.get_ItemDefault(I) as SBXMLCore.TElXMLDOMAttr;
		if ((MyAttr.NodeName != "xmlns") && (MyAttr.Prefix != "xmlns")) {
			Attr = new TElXMLSOAPParameterAttribute(MyAttr);
			FAttributes.Add(Attr);
		}
	}
}

/// <summary>
/// Rebuilds the qualified name as prefix:name when a prefix exists, and writes the attribute with
/// its namespace URI.
/// </summary>
protected internal void SaveAttributesToXML(SBXMLCore.TElXMLDOMElement Element) {
	TElXMLSOAPParameterAttribute Attr;
	string ATag;
	int I;
	int tmpStop;
	tmpStop = FAttributes.Count - 1;
	for (I = 0; I <= tmpStop; I++) {
		Attr = (TElXMLSOAPParameterAttribute)(FAttributes[I]);
		if ((Attr.Prefix == null) || (Attr.Prefix.Length == 0))
			ATag = Attr.Name;
		else
			ATag = Attr.Prefix + ":" + Attr.Name;
		Element.SetAttributeNS(Attr.NamespaceURI, ATag, Attr.Value);
	}
}

protected internal int GetAttributeCount() {
	int Result = FAttributes.Count;
	return Result;
}

protected internal TElXMLSOAPParameterAttribute GetAttributeByIndex(int Index) {
	TElXMLSOAPParameterAttribute Result;
	if ((Index >= 0) && (Index < FAttributes.Count))
		Result = (TElXMLSOAPParameterAttribute)(FAttributes[Index]);
	else
		throw new EElXMLSOAPParameterError(724995, "Index out of bounds ({0}).", Index);
	return Result;
}

/// <summary>
/// Matches on prefix and local name, ignoring the namespace URI; the first match wins. Example:
/// "a:b" matches an attribute with prefix "a" and name "b".
/// </summary>
protected internal int FindAttribute(string AName) {
	string LocalName, Prefix;
	TElXMLSOAPParameterAttribute Attr;
	int I;
	int tmpStop;
	int result2;
	LocalName = SBXMLCore.__Global.XMLGetLocalName(AName);
	Prefix = SBXMLCore.__Global.XMLGetPrefix(AName);
	tmpStop = FAttributes.Count - 1;
	for (I = 0; I <= tmpStop; I++) {
		Attr = (TElXMLSOAPParameterAttribute)(FAttributes[I]);
		if ((Attr.Prefix == Prefix) && (Attr.Name == LocalName)) {
			result2 = I;
			return result2;
		}
	}
	result2 = -1;
	return result2;
}

/// <summary>
/// Matches on namespace URI and local name; any prefix inside AName is ignored.
/// </summary>
protected internal int FindAttributeNS(string ANSURI, string AName) {
	string LocalName;
	TElXMLSOAPParameterAttribute Attr;
	int I;
	int tmpStop;
	int result2;
	LocalName = SBXMLCore.__Global.XMLGetLocalName(AName);
	tmpStop = FAttributes.Count - 1;
	for (I = 0; I <= tmpStop; I++) {
		Attr = (TElXMLSOAPParameterAttribute)(FAttributes[I]);
		if ((Attr.NamespaceURI == ANSURI) && (Attr.Name == LocalName)) {
			result2 = I;
			return result2;
		}
	}
	result2 = -1;
	return result2;
}

public TElXMLSOAPCustomParameter() {
	FAttributes = new SBLists.ArrayList();
	FParameterName = SBXMLDefs.__Global.EmptyXMLString;
	FParameterNamespaceURI = SBXMLDefs.__Global.EmptyXMLString;
}

public override void Destroy() {
	TElXMLSOAPCustomParameter _this = this;
	_this.ClearAttributes();
	object tmpVar0 = FAttributes;
	SBUtils.__Global.FreeAndNil(ref tmpVar0);
	FAttributes = (SBLists.ArrayList)tmpVar0;
	SBUtils.__Global.ReleaseString(ref FParameterNamespaceURI);
	SBUtils.__Global.ReleaseString(ref FParameterName);
	base.Destroy();
}

public static TElXMLSOAPCustomParameter CreateFromXML(SBXMLCore.TElXMLDOMElement Element) {
	return TElXMLSOAPCustomParameter.MetaClass.Instance.CreateFromXML(Element);
}

/// <summary>
/// The base returns null; the compound overrides this with a deep copy.
/// </summary>
public virtual TElXMLSOAPCustomParameter Clone() {
	TElXMLSOAPCustomParameter Result = null;
	return Result;
}

public override void Clear() {
	TElXMLSOAPCustomParameter _this = this;
	base.Clear();
	_this.ClearAttributes();
}

/// <summary>
/// Clears first, then rejects a null element (725003). If a name is already set, the element must
/// match both the name and the namespace (725009). Otherwise the parameter adopts the element's
/// name and namespace.
/// </summary>
public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element) {
	TElXMLSOAPCustomParameter _this = this;
	Clear();
	if (Element == null)
		throw new EElXMLSOAPParameterError(725003, "No XML element available.");
	if (((FParameterName != null) && (FParameterName.Length > 0)) && ((Element.LocalName != FParameterName) ||
		(Element.NamespaceURI != FParameterNamespaceURI)))
		throw new EElXMLSOAPParameterError(725009, "Invalid XML element.");
	FXMLElement = Element;
	if ((FParameterName == null) || (FParameterName.Length == 0)) {
		FParameterName = Element.LocalName;
		FParameterNamespaceURI = Element.NamespaceURI;
	}
	_this.LoadAttributesFromXML(Element);
}

/// <summary>
/// Requires a document (725002). It creates the element with the stored name and namespace,
/// remembers it, and writes the attributes onto it.
/// </summary>
public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter) {
	TElXMLSOAPCustomParameter _this = this;
	SBXMLCore.TElXMLDOMElement Result;
	if (Document == null)
		throw new EElXMLSOAPParameterError(725002, "No XML document available.");
	Result = Document.CreateElementNS(FParameterNamespaceURI, FParameterName);
	FXMLElement = Result;
	_this.SaveAttributesToXML(Result);
	return Result;
}

/// <summary>
/// A missing attribute returns EmptyXMLString, so it cannot be told apart from an attribute whose
/// value is empty.
/// </summary>
public string GetAttribute(string AName) {
	TElXMLSOAPCustomParameter _this = this;
	int Index;
	string Result;
	Index = _this.FindAttribute(AName);
	if (Index >= 0)
		Result = ((TElXMLSOAPParameterAttribute)(FAttributes[Index])).Value;
	else
		Result = SBXMLDefs.__Global.EmptyXMLString;
	return Result;
}

/// <summary>
/// Updates the first attribute found by prefix and name, or appends a new one.
/// </summary>
public void SetAttribute(string AName, string aValue) {
	TElXMLSOAPCustomParameter _this = this;
	TElXMLSOAPParameterAttribute Attr;
	int Index;
	Index = _this.FindAttribute(AName);
	if (Index >= 0)
		((TElXMLSOAPParameterAttribute)(FAttributes[Index])).Value = aValue;
	else {
		Attr = new TElXMLSOAPParameterAttribute(AName, aValue);
		FAttributes.Add(Attr);
	}
}

public string GetAttributeNS(string ANSURI, string AName) {
	TElXMLSOAPCustomParameter _this = this;
	int Index;
	string Result;
	Index = _this.FindAttributeNS(ANSURI, AName);
	if (Index >= 0)
		Result = ((TElXMLSOAPParameterAttribute)(FAttributes[Index])).Value;
	else
		Result = SBXMLDefs.__Global.EmptyXMLString;
	return Result;
}

/// <summary>
/// Looks up by namespace and local name, so an existing attribute with a different prefix is
/// updated in place.
/// </summary>
public void SetAttributeNS(string ANSURI, string AName, string aValue) {
	TElXMLSOAPCustomParameter _this = this;
	TElXMLSOAPParameterAttribute Attr;
	int Index;
	Index = _this.FindAttributeNS(ANSURI, AName);
	if (Index >= 0)
		((TElXMLSOAPParameterAttribute)(FAttributes[Index])).Value = aValue;
	else {
		Attr = new TElXMLSOAPParameterAttribute(ANSURI, AName, aValue);
		FAttributes.Add(Attr);
	}
}

/// <summary>
/// Only the first match is freed and removed.
/// </summary>
public void RemoveAttribute(string AName) {
	TElXMLSOAPCustomParameter _this = this;
	int Index;
	Index = _this.FindAttribute(AName);
	if (Index >= 0) {
		((TElXMLSOAPParameterAttribute)(FAttributes[Index])).Free();
		FAttributes[Index] = null;
		FAttributes.RemoveAt(Index);
	}
}

public void RemoveAttributeNS(string ANSURI, string AName) {
	TElXMLSOAPCustomParameter _this = this;
	int Index;
	Index = _this.FindAttributeNS(ANSURI, AName);
	if (Index >= 0) {
		((TElXMLSOAPParameterAttribute)(FAttributes[Index])).Free();
		FAttributes[Index] = null;
		FAttributes.RemoveAt(Index);
	}
}

	public string ParameterName
	{
		get {
			return FParameterName;
		}
		set {
			FParameterName = value;
		}
	}

	public string ParameterNamespaceURI
	{
		get {
			return FParameterNamespaceURI;
		}
		set {
			FParameterNamespaceURI = value;
		}
	}

	public int AttributeCount
	{
		get {
	TElXMLSOAPCustomParameter _this = this;
			return _this.GetAttributeCount();
		}
	}

	/// <summary>
	/// Read-only access by position; out-of-range indexes throw 724995.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Attributes")]
	public TElXMLSOAPParameterAttribute this[int Index]
	{
		get {
	TElXMLSOAPCustomParameter _this = this;
			return _this.GetAttributeByIndex(Index);
		}
	}

	/// <summary>
	/// Named-property style accessors that map onto GetAttribute and SetAttribute.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public string get_AttribStrings(string Name) {
	TElXMLSOAPCustomParameter _this = this;
	return _this.GetAttribute(Name);
}

[System.Runtime.CompilerServices.SpecialName]
public void set_AttribStrings(string Name, string value) {
	TElXMLSOAPCustomParameter _this = this;
	_this.SetAttribute(Name, value);
}

/// <summary>
/// Virtual, so callers holding a base reference get the subclass's singleton.
/// </summary>
public virtual MetaClass GetMetaClass() {
	return MetaClass.Instance;
}
public class MetaClass {
	public static readonly MetaClass Instance = null;

	protected MetaClass() : base() { }
	static MetaClass() {
		Instance = new MetaClass();
	}
	public virtual Type ActualType() {
		return typeof(TElXMLSOAPCustomParameter);
	}

	public virtual object @new() {
		return new TElXMLSOAPCustomParameter();
	}

	public virtual TElXMLSOAPCustomParameter CreateFromXML(SBXMLCore.TElXMLDOMElement Element) {
		return TElXMLSOAPCustomParameter.CreateFromXML(this, Element);
	}

}

/// <summary>
/// The base factory always returns null; the compound provides a working version.
/// </summary>
public static TElXMLSOAPCustomParameter CreateFromXML(TElXMLSOAPCustomParameter.MetaClass AMetaClass, SBXMLCore.TElXMLDOMElement Element) {
	TElXMLSOAPCustomParameter Result = null;
	return Result;
}

}
}
