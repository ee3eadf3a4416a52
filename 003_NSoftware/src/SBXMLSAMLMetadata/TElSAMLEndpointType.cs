/*
 * Maps one SAML metadata endpoint element to three strings, Binding, Location and
 * ResponseLocation, and back again. The element's local name is not fixed here: each subclass sets
 * FElementName in its constructor. LoadFromXML rejects any element whose local name differs, and
 * SaveToXML creates an element with that name in the SAML 2.0 metadata namespace. Clear and
 * Destroy both go through Cleanup. LoadFromXML calls Clear before reading, so a load replaces the
 * previous values rather than merging with them.
 */
namespace SBXMLSAMLMetadata
{
	using SBSAMLCommon = SecureBlackbox.SBSAMLCommon;

	
	
	
	
	
	
	
	public class TElSAMLEndpointType : SBXMLSAMLCore.TElSAMLElement
	{
		
		/// <summary>
		/// Each subclass constructor sets this; it is both the local name LoadFromXML requires and
		/// the name SaveToXML creates.
		/// </summary>
		protected string FElementName;
		protected string FBinding;
		protected string FLocation;
		protected string FResponseLocation;
		
		private void  Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FBinding);
			SBUtils.__Global.ReleaseString(ref FLocation);
			SBUtils.__Global.ReleaseString(ref FResponseLocation);
		}
		
		public TElSAMLEndpointType() : base()
		{
			FBinding = SBStrUtils.__Global.EmptyString;
			FLocation = SBStrUtils.__Global.EmptyString;
			FResponseLocation = SBStrUtils.__Global.EmptyString;
		}
		
		public override void  Destroy()
		{
			this.Cleanup();
			base.Destroy();
		}
		
		/// <summary>
		/// Shares Cleanup with Destroy, then lets the base element clear its own state.
		/// </summary>
		public override void  Clear()
		{
			this.Cleanup();
			base.Clear();
		}
		
		public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Element != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEndpointType", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			// A null element fails with 725003. A wrong local name fails with 725009 before any
			// state is touched. Only the local name is compared; the element's namespace is not
			// checked.
			if (Element == null)
			{
				throw (new SBXMLSAMLCore.EElSAMLError(725003, "No XML element available."));
			}
			if (Element.LocalName != FElementName)
			{
				throw (new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element."));
			}
			// Clearing happens only after the name check passes. Clear is virtual, so a subclass
			// override resets its own fields here too. A missing Binding or Location throws 725009
			// after this point, so the earlier values are already gone.
			Clear();
			FXMLElement = Element;
			SBXMLCore.TElXMLDOMNode Attrib;
			Attrib = Element.Attributes.GetNamedItem("Binding");
			if (Attrib != null)
			{
				FBinding = ((SBXMLCore.TElXMLDOMAttr) Attrib).Value;
			}
			else
			{
				throw (new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element."));
			}
			Attrib = Element.Attributes.GetNamedItem("Location");
			if (Attrib != null)
			{
				FLocation = ((SBXMLCore.TElXMLDOMAttr) Attrib).Value;
			}
			else
			{
				throw (new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element."));
			}
			// ResponseLocation is optional; when it is absent the field keeps whatever Clear left.
			Attrib = Element.Attributes.GetNamedItem("ResponseLocation");
			if (Attrib != null)
			{
				FResponseLocation = ((SBXMLCore.TElXMLDOMAttr) Attrib).Value;
			}
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEndpointType", "SaveToXML", "Document: " + Document.InnerXML);
			}
			// The output namespace is always SAML 2.0 metadata, whatever namespace the loaded
			// element had.
			SBXMLCore.TElXMLDOMElement result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", FElementName);
			// Binding and Location are written unconditionally, even when empty.
			result.SetAttribute("Binding", FBinding);
			result.SetAttribute("Location", FLocation);
			// ResponseLocation is omitted when it equals the empty string, so an element loaded
			// with ResponseLocation="" saves without the attribute.
			if (FResponseLocation != SBStrUtils.__Global.EmptyString)
			{
				result.SetAttribute("ResponseLocation", FResponseLocation);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEndpointType", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}
		
		public string Binding
		{
			get
			{
				return FBinding;
			}
			
			set
			{
				FBinding = value;
			}
			
		}
		
		public string Location
		{
			get
			{
				return FLocation;
			}
			
			set
			{
				FLocation = value;
			}
			
		}
		
		public string ResponseLocation
		{
			get
			{
				return FResponseLocation;
			}
			
			set
			{
				FResponseLocation = value;
			}
			
		}
	}
}
