/*
 * Adds the required index attribute and the optional isDefault attribute to the endpoint mapping.
 * LoadFromXML first lets the base validate the element and read Binding and Location, then reads
 * index. SaveToXML extends the base element with the same attributes. UseDefault records whether
 * isDefault was present, so saving writes it back only in that case. ExplicitIndex is never set by
 * loading; it tells TElSAMLSSODescriptorType not to overwrite the index when it numbers endpoints.
 */
namespace SBXMLSAMLMetadata
{
	using SBSAMLCommon = SecureBlackbox.SBSAMLCommon;
	
	
	
	
	
	
	
	
	public class TElSAMLIndexedEndpointType : TElSAMLEndpointType
	{
		
		protected int FIndex;
		protected bool FIsDefault;
		protected bool FUseDefault;
		protected bool FExplicitIndex;
		
		public TElSAMLIndexedEndpointType() : base()
		{
			FIndex = -1;
			FIsDefault = false;
			FUseDefault = false;
			FExplicitIndex = false;
		}
		
		public override void  Destroy()
		{
			base.Destroy();
		}
		
		/// <summary>
		/// Resets the index fields to their constructor values. LoadFromXML reaches this through
		/// the base class's call to Clear.
		/// </summary>
		public override void  Clear()
		{
			FIndex = -1;
			FIsDefault = false;
			FUseDefault = false;
			FExplicitIndex = false;
			base.Clear();
		}
		
		public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			// Element is known to be non-null here, because the base call throws on null.
			SBXMLCore.TElXMLDOMNode Attrib = Element.Attributes.GetNamedItem("index");
			if (Attrib != null)
			{
				// index is required and parsed with StrToInt; a missing index throws 725009.
				FIndex = SBStrUtils.__Global.StrToInt(((SBXMLCore.TElXMLDOMAttr) Attrib).Value);
			}
			else
			{
				throw (new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element."));
			}
			Attrib = Element.Attributes.GetNamedItem("isDefault");
			if (Attrib != null)
			{
				FIsDefault = SBXMLSAMLCore.__Global.XMLStrToBool(((SBXMLCore.TElXMLDOMAttr) Attrib).Value);
				// UseDefault becomes true only when the attribute is present, so isDefault="false"
				// still round-trips.
				FUseDefault = true;
			}
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
			// index is always written, so an endpoint that was never given an index saves as
			// index="-1".
			result.SetAttribute("index", SBStrUtils.__Global.IntToStr(FIndex));
			if (FUseDefault)
			{
				result.SetAttribute("isDefault", SBXMLSAMLCore.__Global.BoolToXMLStr(FIsDefault));
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLIndexedEndpointType", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}
		
		public int _Index
		{
			get
			{
				return FIndex;
			}
			
			set
			{
				FIndex = value;
			}
			
		}
		
		public bool IsDefault
		{
			get
			{
				return FIsDefault;
			}
			
			set
			{
				FIsDefault = value;
			}
			
		}
		
		public bool UseDefault
		{
			get
			{
				return FUseDefault;
			}
			
			set
			{
				FUseDefault = value;
			}
			
		}
		
		public bool ExplicitIndex
		{
			get
			{
				return FExplicitIndex;
			}
			
			set
			{
				FExplicitIndex = value;
			}
			
		}
	}
}
