/*
 * Represents a CardDAV param-filter as a tree node that round-trips through an XML element: a
 * required name attribute plus either an is-not-defined marker or a nested text-match filter.
 * LoadFromXML fills the fields from an element and SaveToXML writes them back, with is-not-defined
 * taking precedence over text-match in both directions. OwnTextMatch decides whether Destroy frees
 * the nested filter.
 */
using System;
using SBUtils;
using SBXMLCore;
using SBXMLUtils;
using SBStrUtils;
using SBDumper;
using SBDiskFSAdapter;
using SBCustomFSAdapter;
using SBTypes;
using SBTimer;
using SBTCPServer;
using SBHTTPSServer;
using SBSSLServer;
using SBLists;
using SBWebDAVCommon;

namespace SBWebDAVCommon{
public class TElCardDavParamFilter : TElWebDAVFilter
{
	protected internal bool FIsNotDefined;
	protected internal TElCardDavTextMatchFilter FTextMatch;
	protected internal bool FOwnTextMatch;
	/// <summary>
	/// Empty only when neither condition is set, so a filter that has just a name counts as empty.
	/// </summary>
	protected internal override bool IsEmpty()
	{
		bool result = !(FIsNotDefined) && FTextMatch == null;
		return result;
	}
	/// <summary>
	/// The filter starts with no condition and owns any text-match filter it later receives.
	/// </summary>
	public TElCardDavParamFilter(TElWebDAVFilter Parent) : base(Parent)
	{
		FTextMatch = null;
		FIsNotDefined = false;
		FOwnTextMatch = true;
	}	// Create
	
	/// <summary>
	/// The nested filter is freed only when owned; otherwise it is left for whoever holds it.
	/// </summary>
	public override void  Destroy()
	{
		if (FOwnTextMatch)
		{
			object t_Object = FTextMatch;
			SBUtils.__Global.FreeAndNil(ref t_Object);
			FTextMatch = (TElCardDavTextMatchFilter) t_Object;
		}
		base.Destroy();
	}	// Destroy
	
	public override bool LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
	{
		bool result = false;
		SBXMLCore.TElXMLDOMAttr Att;
		SBXMLCore.TElXMLDOMElement Tmp;
		TElCardDavParamFilter _self = this;
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, _self.InternalObjectID, "DAVCommon", "SBWebDAVCommon", "TElCardDavParamFilter", "LoadFromXML", "Element: " + Element.InnerXML);
		// A wrong element name or a missing name attribute returns false before any condition is
		// read.
		if (!SBStrUtils.__Global.StringEquals(Element.LocalName, "param-filter"))
		{
			return result;
		}

		Att = Element.GetAttributeNode("name");
		if (Att != null)
		{
			FName = Att.Value;
		}
		else
		{
			return result;
		}

		// When is-not-defined is present, any text-match child is ignored; with neither child the
		// result stays false even though the name was stored.
		if (SBXMLUtils.__Global.FindElementByName(Element, "is-not-defined", "urn:ietf:params:xml:ns:carddav") != null)
		{
			FIsNotDefined = true;
			result = true;
		}
		else
		{
			Tmp = SBXMLUtils.__Global.FindElementByName(Element, "text-match", "urn:ietf:params:xml:ns:carddav");
			if (Tmp != null)
			{
				FTextMatch = new TElCardDavTextMatchFilter(this);
				try
				{
					result = FTextMatch.LoadFromXML(Tmp);
					// A failed or throwing child load leaves FTextMatch null and the result false,
					// so no half-loaded filter survives.
					if (!result)
					{
						object t_Object = FTextMatch;
						SBUtils.__Global.FreeAndNil(ref t_Object);
						FTextMatch = (TElCardDavTextMatchFilter) t_Object;
					}
				}
				catch (Exception E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVCommon", "SBWebDAVCommon", "TElCardDavParamFilter", "LoadFromXML", E);
					object t_Object = FTextMatch;
					SBUtils.__Global.FreeAndNil(ref t_Object);
					FTextMatch = (TElCardDavTextMatchFilter) t_Object;
				}
			}

		}

		return result;
	}	// LoadFromXML
	
	public override void  SaveToXML(SBXMLCore.TElXMLDOMElement Element)
	{
		SBXMLCore.TElXMLDOMDocument Doc;
		SBXMLCore.TElXMLDOMElement Child;
		TElCardDavParamFilter _self = this;
		Doc = Element.OwnerDocument;
		Element.SetAttribute("name", FName);
		// The same precedence as loading applies; with neither condition only the name attribute
		// is written.
		if (FIsNotDefined)
		{
			Element.AppendChild((SBXMLCore.TElXMLDOMNode) Doc.CreateElementNS("urn:ietf:params:xml:ns:carddav", "is-not-defined"));
		}
		else if (FTextMatch != null)
		{
			Child = Doc.CreateElementNS("urn:ietf:params:xml:ns:carddav", "text-match");
			FTextMatch.SaveToXML(Child);
			Element.AppendChild((SBXMLCore.TElXMLDOMNode) Child);
		}
		// The trace runs after the children are appended, so it shows the finished element.
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, _self.InternalObjectID, "DAVCommon", "SBWebDAVCommon", "TElCardDavParamFilter", "SaveToXML", "Element: " + Element.InnerXML);
	}	// SaveToXML
	
	public TElCardDavTextMatchFilter TextMatch
	{
		get
		{
			return FTextMatch;
		}
		
		// Assigning does not free the previous filter.
		set
		{
			FTextMatch = value;
		}
		
	}
	
	public bool OwnTextMatch
	{
		get
		{
			return FOwnTextMatch;
		}

		set
		{
			FOwnTextMatch = value;
		}

	}

	public bool IsNotDefined
	{
		get
		{
			return FIsNotDefined;
		}
		
		set
		{
			FIsNotDefined = value;
		}
		
	}

}	// TElCardDavParamFilter

}
