/*
 * Models the root encryption element as three owned parts: key data, data integrity and the key
 * encryptors. The constructor creates all three, and they are exposed only through read-only
 * properties. As a result Clear and LoadFromXML reuse the same objects, and Destroy frees them.
 * LoadFromXML clears everything and then loads each part whose child element it finds in the
 * encryption namespace. SaveToXML writes keyData, then dataIntegrity when it holds data, then
 * keyEncryptors.
 */
using System;
using SBUtils;
using SBOfficeCommon;
using SBXMLCore;
using SBXMLUtils;
namespace SBOfficeXMLCore
{
public class TElOfficeXMLEncryption : TElXMLCustomElement
	{
		private TElOfficeXMLDataIntegrity FDataIntegrity;
		private TElOfficeXMLKeyData FKeyData;
		private TElOfficeXMLKeyEncryptors FKeyEncryptors;
		public TElOfficeXMLEncryption() : base()
		{
			FDataIntegrity = new TElOfficeXMLDataIntegrity();
			FKeyData = new TElOfficeXMLKeyData();
			FKeyEncryptors = new TElOfficeXMLKeyEncryptors();
		}

		public override void Destroy()
		{
			Object TempObj = FDataIntegrity;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FDataIntegrity = (TElOfficeXMLDataIntegrity)TempObj;
			TempObj = FKeyData;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FKeyData = (TElOfficeXMLKeyData)TempObj;
			TempObj = FKeyEncryptors;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FKeyEncryptors = (TElOfficeXMLKeyEncryptors)TempObj;
			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			FDataIntegrity.Clear();
			FKeyData.Clear();
			FKeyEncryptors.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMElement Child;
			// Clearing before the checks means a rejected element or an absent child leaves the
			// matching part in its cleared state.
			Clear();
			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");
			if ((!(Element is TElXMLDOMElement) || Element.LocalName != "encryption") || Element.NamespaceURI != "http://schemas.microsoft.com/office/2006/encryption")
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;
			// Each part is located with FindChildElement by local name and namespace. When none is
			// found, that part is skipped and no error is raised.
			Child = SBXMLUtils.__Global.FindChildElement(Element, "keyData", "http://schemas.microsoft.com/office/2006/encryption", "");
			if (Child != null)
				FKeyData.LoadFromXML(Child);
			Child = SBXMLUtils.__Global.FindChildElement(Element, "dataIntegrity", "http://schemas.microsoft.com/office/2006/encryption", "");
			if (Child != null)
				FDataIntegrity.LoadFromXML(Child);
			Child = SBXMLUtils.__Global.FindChildElement(Element, "keyEncryptors", "http://schemas.microsoft.com/office/2006/encryption", "");
			if (Child != null)
				FKeyEncryptors.LoadFromXML(Child);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;
			if (Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");
			Result = Document.CreateElementNS("http://schemas.microsoft.com/office/2006/encryption", "encryption");
			FXMLElement = Result;
			// Declares the prefix p for the password key encryptor namespace on the root element
			// before any child is appended.
			SBXMLUtils.__Global.AddPrefixes(Result, "p", "http://schemas.microsoft.com/office/2006/keyEncryptor/password");
			TElXMLCustomFormatter.AppendElement(Formatter, Result, FKeyData, Document);
			// dataIntegrity is written only when at least one HMAC array is non-null with a length
			// above zero. After Clear both arrays are empty, so the element is left out.
			if ((FDataIntegrity.EncryptedHmacKey != null ? ((System.Array)FDataIntegrity.EncryptedHmacKey).Length : 0) > 0 || (FDataIntegrity.EncryptedHmacValue != null ? ((System.Array)FDataIntegrity.EncryptedHmacValue).Length : 0) > 0)
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FDataIntegrity, Document);
			TElXMLCustomFormatter.AppendElement(Formatter, Result, FKeyEncryptors, Document);
			return Result;
		}

		public TElOfficeXMLDataIntegrity DataIntegrity
		{
			get
			{
				return FDataIntegrity;
			}
		}

		public TElOfficeXMLKeyData KeyData
		{
			get
			{
				return FKeyData;
			}
		}

		public TElOfficeXMLKeyEncryptors KeyEncryptors
		{
			get
			{
				return FKeyEncryptors;
			}
		}
	}

}
