/*
 * Base class for metadata elements that carry an xml:lang attribute and text content, under a tag
 * name held in FElementName. LoadFromXML accepts only an element whose local name equals
 * FElementName and that has xml:lang, then stores the language and the text. SaveToXML writes both
 * back into a new element of that name in the metadata namespace. FElementName must be set, by a
 * subclass constructor or the ElementName property, before either method is used.
 */
using SBXMLSAMLCore;
namespace SBXMLSAMLMetadata
{
	public class TElSAMLLocalizedNameType : TElSAMLElement
	{
		/// <summary>
		/// Resets only language and text. FElementName survives Clear so the object can be
		/// reloaded, and only Destroy releases it.
		/// </summary>
		private void  Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FLang);
			SBUtils.__Global.ReleaseString(ref FValue);
		}

      public TElSAMLLocalizedNameType():base()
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
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLLocalizedNameType", "LoadFromXML", "Element: " + Element.InnerXML);

         if (Element == null)
           throw new SBXMLSAMLCore.EElSAMLError(725003, "No XML element available.");

         // The comparison is against FElementName, so a subclass that sets OrganizationDisplayName
         // rejects any other tag with 725009.
         if (Element.LocalName != FElementName)
			   throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");

			Clear();

			FXMLElement = Element;
		
			SBXMLCore.TElXMLDOMNode	Attr;

			// xml:lang is looked up by the XML namespace URI rather than by prefix, and it is
			// required.
			Attr = Element.Attributes.GetNamedItemNS("http://www.w3.org/XML/1998/namespace", "lang");
         if (Attr != null)
  				FLang = (Attr as SBXMLCore.TElXMLDOMAttr).Value;
         else
			   throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");

			// FXMLElement was just set to Element, so the text is read from the same node.
			FValue = FXMLElement.TextContent;
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, 
  			 SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0) && (Document != null))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLLocalizedNameType", "SaveToXML", "Document: " + Document.InnerXML);


			SBXMLCore.TElXMLDOMElement Result;

			Result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", FElementName);
		
			// xml:lang is always written, even when FLang is empty.
			Result.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "xml:lang", FLang);
			Result.TextContent = FValue;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0) && (Result != null))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLLocalizedNameType", "SaveToXML", "Result: " + Result.InnerXML);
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

		public string ElementName
		{
			get { return FElementName;  }
			set { FElementName = value; }
		}
		
		// Fields
 		protected string FElementName;
		protected string FLang;
  		protected string FValue;
	}
}
