/*
 * Holds the four parts of a SOAP fault read from an XML element: code, reason text, actor and
 * detail. LoadFromXML runs the base loader first, then fills the fields from child elements,
 * choosing between two layouts by FVersion. SaveToXML refuses to write the fault back. The nested
 * MetaClass is a single shared factory that lets code working through the base element's metaclass
 * create this type and ask for its Type.
 */
using System;

using SBStrUtils;
using SBConstants;
using SBTypes;
using SBXMLTypes;
using SBRandom;
using SBXMLDefs;
using SBUtils;
using SBXMLCore;
using SBXMLUtils;
using SBXMLWriter;
using SBXMLReader;
using SBWinsock;
using SBStringList;
using SBX509;
using SBSimpleSSL;
using SBReceiverSSLClient;
using SBWebClient;
using SBInetUtil;
using SBCustomCertStorage;
using SBCertValidation;
using SBXMLSOAPCore;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBXMLDefs.__Global;
using static SBXMLUtils.__Global;

namespace SBXMLSOAPClient
{
	public class TElXMLSOAPFault : TElXMLSOAPElement
	{
		protected string FFaultActor;
		protected string FFaultCode;
		protected string FFaultString;
		protected string FDetail;

		/// <summary>
		/// Uses "Fault" as the element name, as does the three-argument constructor with a parent
		/// element.
		/// </summary>
		public TElXMLSOAPFault(short AVersion, string ANamespaceURI)
			: this(AVersion, ANamespaceURI, "Fault")
		{
		}

		/// <summary>
		/// All four fields start as EmptyXMLString, so the getters return that value until a load
		/// or a setter changes it.
		/// </summary>
		public TElXMLSOAPFault(short AVersion, string ANamespaceURI, string AName)
			: base(AVersion, ANamespaceURI, AName)
		{
			this.FFaultActor = EmptyXMLString;
			this.FFaultCode = EmptyXMLString;
			this.FFaultString = EmptyXMLString;
			this.FDetail = EmptyXMLString;
		}

		public TElXMLSOAPFault(TElXMLDOMElement ParentElement, short AVersion, string ANamespaceURI)
			: this(ParentElement, (TElXMLDOMElement)null, AVersion, ANamespaceURI, "Fault")
		{
		}

		public TElXMLSOAPFault(TElXMLDOMElement ParentElement, TElXMLDOMElement BeforeChild, short AVersion, string ANamespaceURI, string AName)
			: base(ParentElement, BeforeChild, AVersion, ANamespaceURI, AName)
		{
			this.FFaultActor = EmptyXMLString;
			this.FFaultCode = EmptyXMLString;
			this.FFaultString = EmptyXMLString;
			this.FDetail = EmptyXMLString;
		}

		public override void Destroy()
		{
			ReleaseString(ref this.FFaultActor);
			ReleaseString(ref this.FFaultCode);
			ReleaseString(ref this.FFaultString);
			ReleaseString(ref this.FDetail);
			base.Destroy();
		}

		/// <summary>
		/// Resets only the four fault fields to EmptyXMLString.
		/// </summary>
		public override void Clear()
		{
			this.FFaultActor = EmptyXMLString;
			this.FFaultCode = EmptyXMLString;
			this.FFaultString = EmptyXMLString;
			this.FDetail = EmptyXMLString;
		}

		/// <summary>
		/// Each field is written only when its element is found, and its text is trimmed first; a
		/// missing element leaves that field as it was before this call.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			
			// With FVersion 2, the children follow the SOAP 1.2 layout: code and reason sit one
			// level down, in Value and Text, and are looked up in the element's own namespace.
			if (FVersion == 2) 
			{
				TElXMLDOMElement code = FindChildElement(Element, "Code", FNamespaceURI, "");
				if (code != null) {
					TElXMLDOMElement value = FindChildElement(code, "Value", FNamespaceURI, "");
					if (value != null)
						FFaultCode = StringTrim(GetTextFromXMLElement(value));
				}
				TElXMLDOMElement reason = FindChildElement(Element, "Reason", FNamespaceURI, "");
				if (reason != null) {
					TElXMLDOMElement text = FindChildElement(reason, "Text", FNamespaceURI, "");
					if (text != null)
						FFaultString = StringTrim(GetTextFromXMLElement(text));
				}
				TElXMLDOMElement detail = FindChildElement(Element, "Detail", FNamespaceURI, "");
				if (detail != null) {
					// For version 2, the detail is read from a Text child of Detail when present,
					// otherwise from Detail itself. FaultActor is never filled for this version.
					TElXMLDOMElement text = FindChildElement(detail, "Text", FNamespaceURI, "");
					if (text != null)
						FDetail = StringTrim(GetTextFromXMLElement(text));
					else
						FDetail = StringTrim(GetTextFromXMLElement(detail));
				}
			}
			else 
			{
				// Any other version reads the SOAP 1.1 names faultcode, faultstring, faultactor
				// and detail, looked up with empty namespace arguments rather than FNamespaceURI.
				TElXMLDOMElement el = FindChildElement(Element, "faultcode", "", "");
				if (el != null) 
					FFaultCode = StringTrim(GetTextFromXMLElement(el));
				
				el = FindChildElement(Element, "faultstring", "", "");
				if (el != null) 
					FFaultString = StringTrim(GetTextFromXMLElement(el));
				
				el = FindChildElement(Element, "faultactor", "", "");
				if (el != null) 
					FFaultActor = StringTrim(GetTextFromXMLElement(el));
				
				el = FindChildElement(Element, "detail", "", "");
				if (el != null) 
					FDetail = StringTrim(GetTextFromXMLElement(el));
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			// Faults can only be loaded; saving raises EElXMLSOAPError whatever the arguments.
			throw new EElXMLSOAPError(729093, "This operation is not supported");
		}

		public string FaultActor
		{
			get { return this.FFaultActor; }
			set { this.FFaultActor = value; }
		}

		public string FaultCode
		{
			get { return this.FFaultCode; }
			set { this.FFaultCode = value; }
		}

		public string FaultString
		{
			get { return this.FFaultString; }
			set { this.FFaultString = value; }
		}

		public string Detail
		{
			get { return this.FDetail; }
			set { this.FDetail = value; }
		}

		public override TElXMLSOAPElement.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// The static constructor builds the one Instance, and the protected constructor blocks
		/// creation from outside derived classes.
		/// </summary>
		public class MetaClass : TElXMLSOAPElement.MetaClass
		{
			public static readonly MetaClass Instance;

			protected MetaClass() : base() {}
			static MetaClass() { Instance = new MetaClass(); }

			public override Type ActualType() { return typeof(TElXMLSOAPFault); }

			/// <summary>
			/// Overloads without AName go to constructors that use the name "Fault".
			/// </summary>
			public object @new(short AVersion, string ANamespaceURI)
			{
				return new TElXMLSOAPFault(AVersion, ANamespaceURI);
			}

			/// <summary>
			/// These override the base factory, so a call through the TElXMLSOAPElement.MetaClass
			/// reference that GetMetaClass returns creates a TElXMLSOAPFault.
			/// </summary>
			public override object @new(short AVersion, string ANamespaceURI, string AName)
			{
				return new TElXMLSOAPFault(AVersion, ANamespaceURI, AName);
			}

			public object @new(TElXMLDOMElement ParentElement, short AVersion, string ANamespaceURI)
			{
				return new TElXMLSOAPFault(ParentElement, AVersion, ANamespaceURI);
			}
			
			public override object @new(TElXMLDOMElement ParentElement, TElXMLDOMElement BeforeChild, short AVersion, string ANamespaceURI, string AName)
			{
				return new TElXMLSOAPFault(ParentElement, BeforeChild, AVersion, ANamespaceURI, AName);
			}
		}
	}
}
