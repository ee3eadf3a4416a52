/*
 * Models a WS-Security Reference element. Unlike the token classes, it keeps URI and ValueType in
 * its own fields and copies them to and from XML only in LoadFromXML and SaveToXML. So setting a
 * property changes nothing in a document until the next save. Loading checks the element's local
 * name and namespace before anything is read.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBConstants;
using SBUtils;
using SBXMLUtils;
using SBASN1;
using SBASN1Tree;
using SBBaseClasses;
using SBCustomCertStorage;
using SBMessages;
using SBPKCS7;
using SBSettings;
using SBX509;
using SBXMLCore;
using SBXMLDefs;
using SBXMLEC;
using SBXMLSec;

namespace SBXMLWSSCore
{
	#nullable disable
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public class TElXMLWSSEReference : TElXMLCustomElement
	{
      	/// <summary>
      	/// Holds the cached attribute values; they are released in Destroy and reset in Clear.
      	/// </summary>
      	protected internal string FURI;
		protected internal string FValueType;
		
		[DebuggerNonUserCode]
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FURI);
			SBUtils.__Global.ReleaseString(ref FValueType);
			base.Destroy();
		}
		
		public override void Clear()
		{
			base.Clear();
			FURI = SBXMLDefs.__Global.EmptyXMLString;
			FValueType = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		/// <summary>
		/// Clear runs before the checks, so a null or wrong element still leaves both fields reset
		/// before the error is thrown.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();
			if (Element == null)
			{
				throw new EElXMLWSSError(725003, "No XML element available.");
			}
			if (Element.LocalName !=  "Reference" || Element.NamespaceURI !=  "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd")
			{
				throw new EElXMLWSSError(725009, "Invalid XML element.");
			}
			FXMLElement = Element;
			FURI = FXMLElement["URI"];
			FValueType = FXMLElement["ValueType"];
		}

		
		/// <summary>
		/// Creates a new element on every call and rebinds FXMLElement to it. Each attribute is
		/// written only when its cached value is non-empty, so an empty URI produces no URI
		/// attribute at all.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
			{
				throw new EElXMLWSSError(725002, "No XML document available.");
			}
			TElXMLDOMElement Elem = Document.CreateElementNS("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "Reference");
			FXMLElement = Elem;
			string S = FURI;
			int tempLength_S = S == null ? 0 : ((string)S).Length;
			if (tempLength_S > 0)
			{
				FXMLElement["URI"] = FURI;
			}
			string ValueTypeS = FValueType;
			int tempLength_ValueTypeS = ValueTypeS == null ? 0 : ((string)ValueTypeS).Length;
			if (tempLength_ValueTypeS > 0)
			{
				FXMLElement["ValueType"] = FValueType;
			}
			return Elem;
		}
		
		
		/// <summary>
		/// Changes only the cached field; the XML follows on the next SaveToXML.
		/// </summary>
		[Description("URI attribute value")]
		public string URI
		{
			get
			{
				return FURI;
			}
			set
			{
				FURI = value;
			}
		}
		
		
		[Description("ValueType attribute value")]
		public string ValueType
		{
			get
			{
				return FValueType;
			}
			set
			{
				FValueType = value;
			}
		}
		
		
		public TElXMLWSSEReference()
		{
		}
	}
}
