namespace SBOfficeXMLCore
{
	using System;
	using SBXMLCore;
	using SBXMLUtils;
	using SBOfficeCommon;
	
	
	///<summary>
	///The time record for signature.
	///</summary>
	///<threadsafety static="true" instance="partial"/>
	public class TElOfficeXMLSignatureTime : SBXMLCore.TElXMLCustomElement
	{
		private const String XML_DOCPROPPART_NAMESPACE_DSIG = "http://schemas.openxmlformats.org/package/2006/digital-signature";
		private String FValue;
		private String FFormat;
		private System.DateTime GetValueUTC()
		{
			// Parsing uses the stored string, so a Value set directly in another format may not
			// round-trip.
			System.DateTime result = SBXMLUtils.__Global.XMLStringToDateTime(FValue);
			return result;
		}
		
		private void SetValueUTC(System.DateTime AValue)
		{
			// Setting the time also rewrites Format so the two elements stay consistent.
			FFormat = SBXMLUtils.__Global.DateTimeFormatToString(TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction);
			FValue = SBXMLUtils.__Global.DateTimeToXMLString(AValue, TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction);
		}
		
		///<summary>
		///Creates a TElOfficeXMLSignatureTime instance.
		///</summary>
		public TElOfficeXMLSignatureTime() : base()
		{
			FValue = SBXMLDefs.__Global.EmptyXMLString;
			FFormat = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FValue);
			SBUtils.__Global.ReleaseString(ref FFormat);
			base.Destroy();
		}
		
		///<summary>
		///Resets the object.
		///</summary>
		public override void Clear()
		{
			base.Clear();
			FValue = SBXMLDefs.__Global.EmptyXMLString;
			FFormat = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		///<summary>
		///Loads this object from an XML element.
		///</summary>
		///<param name="Element">The XML element to load</param>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			// Clear runs before validation, so a failed load leaves the object empty rather than
			// partly loaded.
			Clear();
			if (Element == null)
			{
				throw new EElOfficeXMLParseError(734211, "No XML element available");
			}
			if (((Element as SBXMLCore.TElXMLDOMElement) == null) || (Element.LocalName != "SignatureTime") || (Element.NamespaceURI != XML_DOCPROPPART_NAMESPACE_DSIG))
			{
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			}
			FXMLElement = Element;
			// Missing Format or Value children are tolerated and leave the field empty.
			SBXMLCore.TElXMLDOMElement childElement = SBXMLUtils.__Global.FindChildElement(Element, "Format", XML_DOCPROPPART_NAMESPACE_DSIG, "");
			if (childElement != null)
			{
				FFormat = SBXMLUtils.__Global.GetStrictTextFromXMLElement(childElement);
			}
			childElement = SBXMLUtils.__Global.FindChildElement(Element, "Value", XML_DOCPROPPART_NAMESPACE_DSIG, "");
			if (childElement != null)
			{
				FValue = SBXMLUtils.__Global.GetStrictTextFromXMLElement(childElement);
			}
		}
		
		///<summary>
		///Creates an XML element from this object.
		///</summary>
		///<param name="Document">Owner XML document.</param>
		///<param name="Formatter">Custom formatter</param>
		///<returns>
		///XML element. This element can be added to the specified document.
		///</returns>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement element;
			if (Document == null)
			{
				throw new EElOfficeXMLError(734212, "No XML document available");
			}
			// Format is always written before Value, even when either is empty.
			SBXMLCore.TElXMLDOMElement result = Document.CreateElementNS(XML_DOCPROPPART_NAMESPACE_DSIG, "SignatureTime");
			FXMLElement = result;
			element = Document.CreateElementNS(XML_DOCPROPPART_NAMESPACE_DSIG, "Format");
			TElXMLCustomFormatter.AppendElementWithText(Formatter, result, element, FFormat, 0);
			element = Document.CreateElementNS(XML_DOCPROPPART_NAMESPACE_DSIG, "Value");
			TElXMLCustomFormatter.AppendElementWithText(Formatter, result, element, FValue, 0);
			return result;
		}
		
		///<summary>
		///Specifies the time record format.
		///</summary>
		///<returns>
		///The current record format in string form.
		///</returns>
		/// <remarks>Use this property to read or set the time record format.</remarks>
		public string Format
		{
			get
			{
				return FFormat;
			}
			set
			{
				FFormat = value;
			}
		}
		
		///<summary>
		///Holds the string form of the time record value.
		///</summary>
		///<remarks>Use this property to read or set the time record value in string form.</remarks>
		///<threadsafety static="true" instance="true"/>
		public string Value
		{
			get
			{
				return FValue;
			}
			set
			{
				FValue = value;
			}
		}
		
		///<summary>
		///Holds the UTC value.
		///</summary>
		///<remarks>Use this property to read or set the time record in UTC.</remarks>
		///<threadsafety static="true" instance="false"/>
		public System.DateTime ValueUTC
		{
			get
			{
				var object__ = this;
				
				return object__.GetValueUTC();
			}
			set
			{
				var object__ = this;
				
				object__.SetValueUTC(value);
			}
		}
	}
	
}
