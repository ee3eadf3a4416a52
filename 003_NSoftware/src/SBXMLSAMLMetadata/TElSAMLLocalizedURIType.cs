/*
 * Holds a metadata element with a required xml:lang attribute and text content, under the tag name
 * in FElementName. LoadFromXML reads the language and text, and SaveToXML writes them back in the
 * metadata namespace. This class has no public property for FElementName, so a subclass, typically
 * in its constructor, has to set it before loading or saving.
 */
using SBXMLSAMLCore;
namespace SBXMLSAMLMetadata
{
  	public class TElSAMLLocalizedURIType : TElSAMLElement
	{
		/// <summary>
		/// Clear resets only Lang and Value. The element name is kept and is released only in
		/// Destroy.
		/// </summary>
		private void  Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FLang);
			SBUtils.__Global.ReleaseString(ref FValue);
		}
		
		public TElSAMLLocalizedURIType():base()
		{
			FLang = SBStrUtils.__Global.EmptyString;
			FValue = SBStrUtils.__Global.EmptyString;
		}
    
		public override void Destroy()
		{
			Cleanup();
      SBUtils.__Global.ReleaseString(ref FElementName);
			base.Destroy();
		}
		
		public override void  Clear()
		{
			Cleanup();
      base.Clear();
		}
		
		public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0) && (Element != null))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLLocalizedURIType", "LoadFromXML", "Element: " + Element.InnerXML);

      if (Element == null)
        throw new SBXMLSAMLCore.EElSAMLError(725003, "No XML element available.");

      // The element is accepted only when its local name equals FElementName. Otherwise 725009 is
      // raised before anything is cleared.
      if (Element.LocalName != FElementName)
			  throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");

			Clear();

			FXMLElement = Element;
		
			SBXMLCore.TElXMLDOMNode	Attr;
			
			// xml:lang is found by the XML namespace URI. If it is missing, 725009 is raised after
			// the object has already been cleared.
			Attr = Element.Attributes.GetNamedItemNS("http://www.w3.org/XML/1998/namespace", "lang");
			if (Attr != null)
				FLang = (Attr as SBXMLCore.TElXMLDOMAttr).Value;
      else
          throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
			// Value takes the element's whole text content.
			FValue = Element.TextContent;
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, 
  			SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0) && (Document != null))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLLocalizedURIType", "SaveToXML", "Document: " + Document.InnerXML);

			SBXMLCore.TElXMLDOMElement Result;

			Result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", FElementName);
		
			// xml:lang is always written, even when FLang is empty.
			Result.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "xml:lang", FLang);
			Result.TextContent = FValue;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0) && (Result != null))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLLocalizedURIType", "SaveToXML", "Result: " + Result.InnerXML);
			return Result;
		}
		
		// Properties
		public string Lang
		{
			get { return FLang;  }
			set { FLang = value; }
		}
		
		public string Value
		{
			get { return FValue;  }
			set { FValue = value; }
		}
		
		// Fields
		protected string FElementName;
		protected string FLang;
		protected string FValue;
	}
}
