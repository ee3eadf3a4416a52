/*
 * Holds the two byte values of a dataIntegrity element in the encryption namespace,
 * encryptedHmacKey and encryptedHmacValue, which are stored as base64 attributes. LoadFromXML
 * decodes them after checking the element, and SaveToXML encodes them back, so a 16-byte value
 * becomes a 24-character attribute. Clear empties both arrays. The enclosing encryption element
 * checks for that emptiness to decide whether to write this element at all.
 */
using SBUtils;
using SBOfficeCommon;
using SBXMLCore;
using SBXMLUtils;
namespace SBOfficeXMLCore
{
public class TElOfficeXMLDataIntegrity : TElXMLCustomElement
	{
		private byte[] FEncryptedHmacKey;
		private byte[] FEncryptedHmacValue;
		/// <summary>
		/// The setters store what CloneArray returns, while the getters hand out the stored array
		/// itself.
		/// </summary>
		private void SetEncryptedHmacKey(byte[] Value)
		{
			FEncryptedHmacKey = SBUtils.__Global.CloneArray(Value);
		}

		private void SetEncryptedHmacValue(byte[] Value)
		{
			FEncryptedHmacValue = SBUtils.__Global.CloneArray(Value);
		}

		public TElOfficeXMLDataIntegrity() : base()
		{
			SBUtils.__Global.SetLength(ref FEncryptedHmacKey,0);
			SBUtils.__Global.SetLength(ref FEncryptedHmacValue,0);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FEncryptedHmacKey);
			SBUtils.__Global.ReleaseArray(ref FEncryptedHmacValue);
			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			SBUtils.__Global.SetLength(ref FEncryptedHmacKey,0);
			SBUtils.__Global.SetLength(ref FEncryptedHmacValue,0);
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			// Clear runs before the checks, so even a rejected element leaves both values empty.
			Clear();
			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");
			if ((!(Element is TElXMLDOMElement) || Element.LocalName != "dataIntegrity") || Element.NamespaceURI != "http://schemas.microsoft.com/office/2006/encryption")
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;
			FEncryptedHmacKey = SBXMLUtils.__Global.ConvertFromBase64String(Element["encryptedHmacKey"]);
			FEncryptedHmacValue = SBXMLUtils.__Global.ConvertFromBase64String(Element["encryptedHmacValue"]);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;
			if (Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");
			Result = Document.CreateElementNS("http://schemas.microsoft.com/office/2006/encryption", "dataIntegrity");
			FXMLElement = Result;
			// Both attributes are always written, even when a value is empty.
			Result["encryptedHmacKey"] = SBXMLUtils.__Global.ConvertToBase64String(FEncryptedHmacKey);
			Result["encryptedHmacValue"] = SBXMLUtils.__Global.ConvertToBase64String(FEncryptedHmacValue);
			return Result;
		}

		public byte[] EncryptedHmacKey
		{
			get
			{
				return FEncryptedHmacKey;
			}
			set
			{
				SetEncryptedHmacKey(value);
			}
		}

		public byte[] EncryptedHmacValue
		{
			get
			{
				return FEncryptedHmacValue;
			}
			set
			{
				SetEncryptedHmacValue(value);
			}
		}
	}

}
