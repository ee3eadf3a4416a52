/*
 * Provides the plain text-valued SOAP parameter that the typed parameters derive from, plus a
 * small attribute record. TElXMLSOAPBaseParameter keeps the element's text in FStringValue.
 * LoadFromXML fills it after the base class has read the element, SaveToXML appends it as text to
 * the element the base class builds, and Clear resets it. Typed subclasses convert to and from
 * this string on demand. TElXMLSOAPParameterAttribute stores one attribute as namespace URI, local
 * name, prefix and value, taken from a DOM attribute or from a name string.
 */
using System;

namespace SBXMLSOAPClient {

using SBUtils;

using Element = SBXMLCore.TElXMLDOMElement;

using DOMDocument = SBXMLCore.TElXMLDOMDocument;

using DOMNode = SBXMLCore.TElXMLDOMNode;

using DOMAttr = SBXMLCore.TElXMLDOMAttr;

/* TElXMLSOAPBaseParameter - encapsulates the arbitrary XML parameter */

public class TElXMLSOAPBaseParameter : TElXMLSOAPCustomParameter 
{
	/// <summary>
	/// The raw text and the only value state this class and its typed subclasses keep: Clone copies
	/// it, SaveToXML writes it, and typed getters parse it.
	/// </summary>
	protected string FStringValue;

	public TElXMLSOAPBaseParameter() : base()
	{
		FStringValue = SBXMLDefs.__Global.EmptyXMLString;
	}

	/// <summary>
	/// Releases the text before the base class tears down its own state.
	/// </summary>
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FStringValue);
		base.Destroy();
	}

	/* TElXMLSOAPBaseParameter : TElXMLSOAPCustomParameter */

	public static new TElXMLSOAPCustomParameter CreateFromXML(Element Element)
	{
		return CreateParameterFromXML(TElXMLSOAPBaseParameter.MetaClass.Instance, Element);
	}

	/// <summary>
	/// Text-only parse: any element child (DOM node type 1) makes it return null without building
	/// anything; otherwise it loads the element and returns the new instance. Nothing here checks
	/// the text itself.
	/// </summary>
	public static TElXMLSOAPCustomParameter CreateParameterFromXML(TElXMLSOAPCustomParameter.MetaClass ParameterClass, Element Element)
	{
		{
			TElXMLSOAPCustomParameter result = null;
			DOMNode i;
			result = null;
			for (i = Element.FirstChild; i != null; i = i.NextSibling)
			{
				if (i.NodeType == 1)
					return result;
			}
			TElXMLSOAPBaseParameter param = new TElXMLSOAPBaseParameter();
			try
			{
				param.LoadFromXML(Element);
				result = param;
			}
			catch (Exception E0)
			{
				// An exception from LoadFromXML is rethrown only when the default handler says so;
				// otherwise the instance is freed and null is returned.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E0, ""))
				{
					{
						;
						throw;
					}
				}
				else
				{
					{
						object TempObject = param;
						SBUtils.__Global.FreeAndNil(ref TempObject);
						param = (TElXMLSOAPBaseParameter)TempObject;
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Copies name, namespace URI, attributes through CloneAttributes, and the text into a fresh
	/// instance; each subclass repeats this pattern so the copy has its own type.
	/// </summary>
	public override TElXMLSOAPCustomParameter Clone()
	{
		TElXMLSOAPCustomParameter result = null;
		TElXMLSOAPBaseParameter tempvar = new TElXMLSOAPBaseParameter();
		tempvar.ParameterName = FParameterName;
		tempvar.ParameterNamespaceURI = FParameterNamespaceURI;
		CloneAttributes(tempvar);
		tempvar.StringValue = FStringValue;
		result = tempvar;
		return result;
	}

	public override void Clear()
	{
		// Base state is cleared first, then the text is reset to the empty XML string.
		base.Clear();
		FStringValue = SBXMLDefs.__Global.EmptyXMLString;
	}

	public override void LoadFromXML(Element Element)
	{
		// The base reads the element first, then the text is taken from the same element;
		// subclasses that trim call this before trimming, so they work on the text read here.
		base.LoadFromXML(Element);
		FStringValue = SBXMLUtils.__Global.GetTextFromXMLElement(Element);
	}

	public override Element SaveToXML(DOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		Element result;
		// The base creates the element, and the stored text is then appended to it as content
		// through the formatter.
		result = base.SaveToXML(Document,Formatter);
		SBXMLCore.TElXMLCustomFormatter.AppendText(Formatter,result, FStringValue, 0);
		return result;
	}

	/* TElXMLSOAPBaseParameter Properties */
	public string StringValue 
	{
		// Gives direct access to the raw text with no checking; typed Value getters in subclasses
		// parse whatever is set here.
		get { return FStringValue; }
		set { FStringValue = value; }
	}

	public override TElXMLSOAPCustomParameter.MetaClass GetMetaClass()
	{
		return TElXMLSOAPBaseParameter.MetaClass.Instance;
	}

	/// <summary>
	/// The singleton class reference for this type; the typed parameters' MetaClass types derive
	/// from it.
	/// </summary>
	public class MetaClass : TElXMLSOAPCustomParameter.MetaClass
	{
		new public static readonly MetaClass Instance;

		protected MetaClass() : base()
		{
		}

		static MetaClass()
		{
			Instance = new MetaClass();
		}

		public override System.Type ActualType()
		{
			return typeof(TElXMLSOAPBaseParameter);
		}

		public override object @new()
		{
			return new TElXMLSOAPBaseParameter();
		}

		public override TElXMLSOAPCustomParameter CreateFromXML(Element Element)
		{
			return TElXMLSOAPBaseParameter.CreateParameterFromXML(this, Element);
		}
	}

}

/// <summary>
/// One attribute carried by a parameter, kept as separate namespace URI, local name, prefix and
/// value strings.
/// </summary>
public class TElXMLSOAPParameterAttribute : SBBaseClasses.TSBDisposableBase
{
	private string FName;
	private string FValue;
	private string FNamespaceURI;
	private string FPrefix;

	public TElXMLSOAPParameterAttribute() : base()
	{
		// Every part starts as the empty XML string.
		FNamespaceURI = SBXMLDefs.__Global.EmptyXMLString;
		FName = SBXMLDefs.__Global.EmptyXMLString;
		FPrefix = SBXMLDefs.__Global.EmptyXMLString;
		FValue = SBXMLDefs.__Global.EmptyXMLString;
	}

	public TElXMLSOAPParameterAttribute(DOMAttr Attr) : base()
	{
		// Copies the four parts straight from the DOM attribute.
		FNamespaceURI = Attr.NamespaceURI;
		FName = Attr.LocalName;
		FPrefix = Attr.Prefix;
		FValue = Attr.NodeValue;
	}

	public TElXMLSOAPParameterAttribute(string AName, string AValue) : base()
	{
		FNamespaceURI = SBXMLDefs.__Global.EmptyXMLString;
		// Local name and prefix both come from AName through the XML core helpers; the namespace
		// URI stays empty.
		FName = SBXMLCore.__Global.XMLGetLocalName(AName);
		FPrefix = SBXMLCore.__Global.XMLGetPrefix(AName);
		FValue = AValue;
	}

	public TElXMLSOAPParameterAttribute(string ANSURI, string AName, string AValue) : base()
	{
		// Same as the two-argument form, except that the namespace URI is given explicitly.
		FNamespaceURI = ANSURI;
		FName = SBXMLCore.__Global.XMLGetLocalName(AName);
		FPrefix = SBXMLCore.__Global.XMLGetPrefix(AName);
		FValue = AValue;
	}

	public override void Destroy()
	{
		// Releases all four strings before the base teardown.
		SBUtils.__Global.ReleaseString(ref FNamespaceURI);
		SBUtils.__Global.ReleaseString(ref FName);
		SBUtils.__Global.ReleaseString(ref FPrefix);
		SBUtils.__Global.ReleaseString(ref FValue);
		base.Destroy();
	}

	public TElXMLSOAPParameterAttribute Clone()
	{
		TElXMLSOAPParameterAttribute result;
		// A field-by-field copy into a new attribute that shares no state with this one.
		TElXMLSOAPParameterAttribute tempvar = new TElXMLSOAPParameterAttribute();
		tempvar.NamespaceURI = FNamespaceURI;
		tempvar.Name = FName;
		tempvar.Prefix = FPrefix;
		tempvar.Value = FValue;
		result = tempvar;
		return result;
	}

	public string Name 
	{
		get { return FName; }
		set { FName = value; }
	}

	public string Value 
	{
		get { return FValue; }
		set { FValue = value; }
	}

	public string NamespaceURI 
	{
		get { return FNamespaceURI; }
		set { FNamespaceURI = value; }
	}

	public string Prefix 
	{
		get { return FPrefix; }
		set { FPrefix = value; }
	}
}

}
