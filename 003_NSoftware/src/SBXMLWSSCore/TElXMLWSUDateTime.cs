using System;

using SBSimpleSerial;
using SBPEM;
using SBX509;
using SBASN1Tree;
using SBASN1;
using SBBlowfish;
using SBTwofish;
using SBCustomCertStorage;
using SBRDN;
using SBEncryptedPK;
using SBPKCS12;
using SBPublicKeyCert;
using SBAES;
using SBHMAC;
using SBRSA;
using SBUtils;
using SBConstants;
using SBRijndael;
using SBPGPKeys;
using SBPGPKR;
using SBPGPKeyHkp;

using SBMD;

using SBSHA;
using SBPK11897;
using SBDSA;
using SBPGPKeyB64;

using SBNameSpaceManager;

using SBRandomBase;

using SBCRC;

using SBECC;

using SBSSLCommon;

using SBASN1Template;

using SBDHKR;

using SBALKHelpers;

using SBDSACommon;

using SBXMLAHelpers;

using SBTimestampAPI;

using SBXMLBase;

using SBXMLUtils;

using SBXMLDefs;

using SBXMLEnc;

using SBXMLCore;

using SBXMLWSSEHelpers;
namespace SBXMLWSSCore
{
	/// <summary>
	/// Wraps one WS-Security utility date-time element, such as Created or Expires. Every accessor
	/// needs FXMLElement, so an instance only works once it is bound to a DOM element, either by
	/// the (ParentElement, AName) constructor or by LoadFromXML.
	/// </summary>
	public class TElXMLWSUDateTime : TElXMLWSSEElement
	{
		/// <summary>
		/// Returns the "human-readable" portion of Date-Time element
		/// </summary>
		/// <returns></returns>
		protected internal string GetValue()
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729356, "DateTime is not loaded");
			}
			// Returns the element's text content as it stands, without parsing, so any text the
			// document holds is passed through.
			string a = SBXMLUtils.__Global.GetTextFromXMLElement(FXMLElement);
			return a;
		}

		/// <summary>
		/// Returns the form of date-time value if the "machine-readable" portion of the Date-Time element
		/// </summary>
		/// <returns></returns>
		protected internal string GetValueType()
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729356, "DateTime is not loaded");
			}
			// A missing ValueType attribute is not checked for here; what comes back in that case
			// depends on the DOM indexer.
			string a = FXMLElement["ValueType"];
			return a;
		}

		/// <summary>
		/// Parses the Date-value of the element and returns it as a .NET DateTime object.
		/// </summary>
		/// <returns></returns>
		protected internal DateTime GetValueUTC()
		{
			TElXMLWSUDateTime b = this;
			// Goes through the Value property, so an unloaded element raises the same "not loaded"
			// error before any parsing happens.
			DateTime a = SBXMLUtils.__Global.XMLStringToDateTime(b.Value);
			return a;
		}

		/// <summary>
		/// Sets the value of the date-time element
		/// </summary>
		/// <param name="AValue"></param>
		protected internal void SetValue(string AValue)
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729356, "DateTime is not loaded");
			}
			FXMLElement.TextContent = AValue;
		}

		/// <summary>
		/// Sets the 'machine-readable' form of date-time value.
		/// This property is optional and is not usually set.
		/// </summary>
		/// <param name="AValue"></param>
		protected internal void SetValueType(string AValue)
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729356, "DateTime is not loaded");
			}
			string a = AValue;
			int b;
			// Null and "" are treated alike, and both remove the attribute instead of writing an
			// empty ValueType.
			if (AValue != null)
				b = a.Length;
			else
				b = 0;
			if (b > 0)
			{
				FXMLElement["ValueType"] = AValue;
			}
			else
			{
				FXMLElement.RemoveAttribute("ValueType");
			}
		}

		/// <summary>
		/// Sets the value of the date-time element to a UTC time stamp.
		/// </summary>
		/// <param name="AValue"></param>
		protected internal void SetValueUTC(DateTime AValue)
		{
			TElXMLWSUDateTime a = this;
			a.Value = SBXMLUtils.__Global.DateTimeToXMLString(AValue);
			// Clearing ValueType drops the attribute, so a UTC value is never left carrying an
			// older value-type marker.
			a.ValueType = "";
		}

		/// <summary>
		/// Creates the DateTime Element
		/// </summary>
		public TElXMLWSUDateTime() : this(SBXMLDefs.__Global.EmptyXMLString)
		{
		}

		public TElXMLWSUDateTime(string AName) : base(AName)
		{
			// Fixes the namespace to the WS-Security utility schema; the (ParentElement, AName)
			// constructor uses it when it creates the element.
			FNamespaceURI = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
		}

		public TElXMLWSUDateTime(SBXMLCore.TElXMLDOMElement ParentElement) : base(ParentElement)
		{
			// Building from a bare parent element is rejected on purpose; callers must supply a
			// name through the two-argument constructor.
			throw new EElXMLWSSError(729093, "This operation is not supported");
		}

		/// <summary>
		/// Creates the "Datetime"	 Element inside the XML Document where the ParentElement is linked to.
		/// The Element created is a XML WSU Datetime Element.
		/// </summary>
		public TElXMLWSUDateTime(SBXMLCore.TElXMLDOMElement ParentElement, string AName) : this(AName)
		{
			if (ParentElement == null)
			{
				throw new EElXMLWSSError(725003, "No XML element available.");
			}
			// The new element is created in the parent's owner document and appended last, so it
			// follows any siblings already present.
			FXMLElement = ParentElement.OwnerDocument.CreateElementNS(FNamespaceURI, FName);
			ParentElement.AppendChild(FXMLElement);
		}

		public string Value
		{
			get
			{
				TElXMLWSUDateTime a = this;
				return a.GetValue();
			}
			set
			{
				TElXMLWSUDateTime a = this;
				a.SetValue(value);
			}
		}

		public string ValueType
		{
			get
			{
				TElXMLWSUDateTime a = this;
				return a.GetValueType();
			}
			set
			{
				TElXMLWSUDateTime a = this;
				a.SetValueType(value);
			}
		}

		public DateTime ValueUTC
		{
			get
			{
				TElXMLWSUDateTime a = this;
				return a.GetValueUTC();
			}
			set
			{
				TElXMLWSUDateTime a = this;
				a.SetValueUTC(value);
			}
		}
		public new class MetaClass : TElXMLWSSEElement.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected MetaClass()
			{
			}
			public override Type ActualType()
			{
				return typeof(TElXMLWSUDateTime);
			}
			public object @new()
			{
				return new TElXMLWSUDateTime();
			}
			public override object @new(string AName)
			{
				return new TElXMLWSUDateTime(AName);
			}
			public object @new(SBXMLCore.TElXMLDOMElement ParentElement)
			{
				// This factory always throws, because the single-argument constructor it calls is
				// unsupported.
				return new TElXMLWSUDateTime(ParentElement);
			}
			public override object @new(SBXMLCore.TElXMLDOMElement ParentElement, string AName)
			{
				return new TElXMLWSUDateTime(ParentElement, AName);
			}
		}

		public override TElXMLWSSEElement.MetaClass GetMetaClass()
		{
			return TElXMLWSUDateTime.MetaClass.Instance;
		}
	}
}
