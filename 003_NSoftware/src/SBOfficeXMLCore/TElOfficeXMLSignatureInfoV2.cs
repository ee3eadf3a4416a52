using System.Runtime.CompilerServices;
using SBOfficeCommon;
using SBXMLCore;

namespace SBOfficeXMLCore
{
	/// <summary>
	/// Holds the two extra signer address lines of a digital signature; both start as the empty XML
	/// string and are written even when empty.
	/// </summary>
	public class TElOfficeXMLSignatureInfoV2 : TElXMLCustomElement
	{

		#region Properties

		private string _Address1;
		public string Address1
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get => _Address1;
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set => _Address1 = value;
		}
		private string _Address2;
		public string Address2
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get => _Address2;
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set => _Address2 = value;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Initializes TElOfficeXMLSignatureInfoV2 instance
		/// </summary>
		public TElOfficeXMLSignatureInfoV2()
		{
			_Address1 = SBXMLDefs.__Global.EmptyXMLString;
			_Address2 = SBXMLDefs.__Global.EmptyXMLString;
		}

		/// <summary>
		/// Frees all the used resources and deinitializes the object
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref _Address1);
			SBUtils.__Global.ReleaseString(ref _Address2);

			base.Destroy();
		}

		/// <summary>
		/// Clears the SignatureInfoV2 element
		/// </summary>
		public override void Clear()
		{
			base.Clear();

			_Address1 = SBXMLDefs.__Global.EmptyXMLString;
			_Address2 = SBXMLDefs.__Global.EmptyXMLString;
		}

		/// <summary>
		/// Loads the SignatureInfoV2 element content from a XML element
		/// </summary>
		/// <param name="Element">The XML document element</param>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			// Clearing first means a failed load leaves empty addresses rather than values from an
			// earlier load.
			Clear();

			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");
			if (!(Element is TElXMLDOMElement && !(Element.LocalName != "SignatureInfoV2") && !(Element.NamespaceURI != "http://schemas.microsoft.com/office/2006/digsig")))
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;

			// A missing Address1 or Address2 child is not an error; the field simply keeps the
			// empty value set by Clear.
			TElXMLDOMElement AElement = SBXMLUtils.__Global.FindChildElement(Element, "Address1", "http://schemas.microsoft.com/office/2006/digsig", "");
			if (AElement != null)
				_Address1 = SBXMLUtils.__Global.GetStrictTextFromXMLElement(AElement);

			AElement = SBXMLUtils.__Global.FindChildElement(Element, "Address2", "http://schemas.microsoft.com/office/2006/digsig", "");
			if (AElement != null)
				_Address2 = SBXMLUtils.__Global.GetStrictTextFromXMLElement(AElement);
		}

		/// <summary>
		/// Saves the SignatureInfoV2 element content to a XML element
		/// </summary>
		/// <param name="Document">The XML document for creating new elements</param>
		/// <param name="Formatter">The XML formatter describing formatting details for producing XML text</param>
		/// <returns>The created XML element</returns>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");
			// Both address children are always emitted, in the order Address1 then Address2,
			// whatever their content.
			TElXMLDOMElement Result = Document.CreateElementNS("http://schemas.microsoft.com/office/2006/digsig", "SignatureInfoV2");
			// The element just built becomes the one this object refers to, replacing any element
			// kept from a load.
			FXMLElement = Result;

			TElXMLDOMElement AElement = Document.CreateElementNS("http://schemas.microsoft.com/office/2006/digsig", "Address1");
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, AElement, _Address1, 0);

			AElement = Document.CreateElementNS("http://schemas.microsoft.com/office/2006/digsig", "Address2");
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, AElement, _Address2, 0);

			return Result;
		}
		#endregion
	}
}
