/*
 * Wraps one SOAP header element already held in an XML DOM and exposes its SOAP attributes as
 * string properties: actor, encodingStyle, role, mustUnderstand and relay. The block is
 * constructed with a SOAP namespace URI and must then receive an element through LoadFromXML.
 * Every attribute getter and setter checks for that element and throws error 729104 until one is
 * loaded. Reads and writes go straight to the element's attributes in the configured namespace, so
 * nothing is cached and edits land in the DOM that owns the element. Writing the block out as new
 * XML is not supported.
 */
using SBXML;
using SBXMLDefs;
using SBXMLCore;
using SBUtils;

#pragma warning disable 219

namespace SBXMLSOAPCore
{
	public class TElXMLSOAPHeaderBlock : TElXMLCustomElement
	{
		/// <summary>
		/// The namespace for every attribute lookup and write. It is set once in the constructor
		/// and never changed, so an attribute under any other namespace is invisible to this block.
		/// </summary>
		private string FSOAPNamespaceURI;

		private string GetActor()
		{
			if (FXMLElement == null)
			{
				throw new EElXMLSOAPError(729104, "Header block is not loaded");
			}
			// The raw attribute text is returned as is, with no check or default value
			// substituted.
			string Result = FXMLElement.GetAttributeNS(FSOAPNamespaceURI, "actor");
			return Result;
		}
		
		private string GetEncodingStyle()
		{
			if (FXMLElement == null)
			{
				throw new EElXMLSOAPError(729104, "Header block is not loaded");
			}
			string Result = FXMLElement.GetAttributeNS(FSOAPNamespaceURI, "encodingStyle");
			return Result;
		}
		
		private string GetMustUnderstand()
		{
			if (FXMLElement == null)
			{
				throw new EElXMLSOAPError(729104, "Header block is not loaded");
			}
			// mustUnderstand comes back as text, not a bool, so callers must interpret values such
			// as "1" or "true" themselves.
			string Result = FXMLElement.GetAttributeNS(FSOAPNamespaceURI, "mustUnderstand");
			return Result;
		}
		
		private string GetRelay()
		{
			if (FXMLElement == null)
			{
				throw new EElXMLSOAPError(729104, "Header block is not loaded");
			}
			string Result = FXMLElement.GetAttributeNS(FSOAPNamespaceURI, "relay");
			return Result;
		}
		
		private string GetRole()
		{
			if (FXMLElement == null)
			{
				throw new EElXMLSOAPError(729104, "Header block is not loaded");
			}
			string Result = FXMLElement.GetAttributeNS(FSOAPNamespaceURI, "role");
			return Result;
		}
		
		private void  SetActor(string Value)
		{
			if (FXMLElement == null)
			{
				throw new EElXMLSOAPError(729104, "Header block is not loaded");
			}
			FXMLElement.SetAttributeNS(FSOAPNamespaceURI, "actor", Value);
		}
		
		private void  SetEncodingStyle(string Value)
		{
			if (FXMLElement == null)
			{
				throw new EElXMLSOAPError(729104, "Header block is not loaded");
			}
			FXMLElement.SetAttributeNS(FSOAPNamespaceURI, "encodingStyle", Value);
		}
		
		private void  SetMustUnderstand(string Value)
		{
			if (FXMLElement == null)
			{
				throw new EElXMLSOAPError(729104, "Header block is not loaded");
			}
			FXMLElement.SetAttributeNS(FSOAPNamespaceURI, "mustUnderstand", Value);
		}
		
		private void  SetRelay(string Value)
		{
			if (FXMLElement == null)
			{
				throw new EElXMLSOAPError(729104, "Header block is not loaded");
			}
			FXMLElement.SetAttributeNS(FSOAPNamespaceURI, "relay", Value);
		}
		
		private void  SetRole(string Value)
		{
			if (FXMLElement == null)
			{
				throw new EElXMLSOAPError(729104, "Header block is not loaded");
			}
			FXMLElement.SetAttributeNS(FSOAPNamespaceURI, "role", Value);
		}
		
		public TElXMLSOAPHeaderBlock(string ASOAPNamespaceURI) : base()
		{
			FSOAPNamespaceURI = ASOAPNamespaceURI;
		}

	    public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FSOAPNamespaceURI);
			base.Destroy();
		}

	    public override void  LoadFromXML(TElXMLDOMElement Element)
		{
			// Clear runs before the null check, so it still takes effect when this load then
			// throws 725003.
			Clear();
			if (Element == null)
			{
				throw new EElXMLSOAPError(725003, "No XML element available.");
			}
			// The element itself is kept rather than values read from it, so later setter calls
			// modify this element in place.
			FXMLElement = Element;
		}
		
		public  override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			// This operation is not supported.
			throw new EElXMLSOAPError(729093, "This operation is not supported");
			
		}
		
		public string Actor 
		{  
			get { return GetActor(); }
			set {SetActor(value); } 
		}
		
		public string EncodingStyle 
		{  
			get { return GetEncodingStyle(); }
			set {SetEncodingStyle(value); } 
		}

		public string Role 
		{  
		    get { return GetRole(); }
			set {SetRole(value); } 
		}
		
		public string MustUnderstand 
		{  
		    get { return GetMustUnderstand(); }
			set {SetMustUnderstand(value); } 
		}
		
		public string Relay 
		{  
		    get { return GetRelay(); }
			set {SetRelay(value); } 
		}
		
		public string SOAPNamespaceURI
		{
			get { return FSOAPNamespaceURI; }
		}
	}
}
