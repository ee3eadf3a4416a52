/*
 * Models a wsse KeyIdentifier element as four strings: its Id, EncodingType and ValueType
 * attributes and its text value. LoadFromXML fills the strings from a DOM element and SaveToXML
 * builds a fresh element from them, so edits made through the properties reach XML only on the
 * next save. Data and SetCertificate store binary content Base64-encoded in the value, and
 * ExtractCertificates reverses this for X.509 v3 identifiers, loading the decoded bytes into a
 * certificate storage.
 */
using System;

namespace SBXMLWSSCore
{
	public class TElXMLWSSEKeyIdentifier : SBXMLCore.TElXMLCustomElement
	{
		protected internal string FValue;

		protected internal string FID;

		protected internal string FEncodingType;

		protected internal string FValueType;

		/// <summary>
		/// Decodes FValue as Base64 on every read; nothing is cached.
		/// </summary>
		protected internal byte[] GetData()
		{
			byte[] Result = SBXMLUtils.__Global.ConvertFromBase64String(FValue);
			return Result;
		}

		/// <summary>
		/// Sets EncodingType to Base64Binary but leaves ValueType unchanged.
		/// </summary>
		protected internal void SetData(byte[] AValue)
		{
			FValue = SBXMLUtils.__Global.ConvertToBase64String(AValue);
			FEncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FValueType);
			SBUtils.__Global.ReleaseString(ref FEncodingType);
			SBUtils.__Global.ReleaseString(ref FValue);
			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FValueType = SBXMLDefs.__Global.EmptyXMLString;
			FEncodingType = SBXMLDefs.__Global.EmptyXMLString;
			FValue = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			Clear();
			if (Element == null)
				throw new EElXMLWSSError(725003, "No XML element available.");
			if ((Element.LocalName != "KeyIdentifier") ||
				(Element.NamespaceURI != "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"))
				throw new EElXMLWSSError(725009, "Invalid XML element.");
			FXMLElement = Element;
			FID = __Global.WSUGetElementId(FXMLElement);
			FEncodingType = FXMLElement["EncodingType"];
			FValueType = FXMLElement["ValueType"];
			// Whitespace around the element text is trimmed before it is kept, so Data decodes
			// only the Base64 payload.
			FValue = SBStrUtils.__Global.StringTrim(
				SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element));
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
				throw new EElXMLWSSError(725002, "No XML document available.");
			SBXMLCore.TElXMLDOMElement Result = Document.CreateElementNS("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "KeyIdentifier");
			// The new element also becomes the bound element, replacing any element that was
			// loaded before.
			FXMLElement = Result;
			// Null or empty fields are omitted, so a freshly cleared identifier saves as a bare
			// KeyIdentifier element with no attributes or text.
			if ((FID != null ? FID.Length : 0) > 0)
				__Global.WSUSetElementId(FXMLElement, FID);
			if ((FEncodingType != null ? FEncodingType.Length : 0) > 0)
				FXMLElement["EncodingType"] = FEncodingType;
			if ((FValueType != null ? FValueType.Length : 0) > 0)
				FXMLElement["ValueType"] = FValueType;
			if ((FValue != null ? FValue.Length : 0) > 0)
				SBXMLCore.TElXMLCustomFormatter.AppendText(Formatter, Result, FValue, 1);
			return Result;
		}

		public void ExtractCertificates(SBCustomCertStorage.TElCustomCertStorage CertStorage)
		{
			byte[] Data;

			// Only an X.509 v3 value type with Base64Binary encoding is handled; any other
			// combination returns without touching the storage, and so does an empty decoded
			// value.
			if ((FValueType == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3") &&
				(FEncodingType == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary"))
			{
				Data = this.Data;
				if ((Data != null ? Data.Length : 0) == 0)
					return;
				// The local certificate is freed in the finally block whether loading or adding
				// succeeds or fails, and the decoded bytes are released with it.
				SBX509.TElX509Certificate Cert = new SBX509.TElX509Certificate(null);
				try
				{
					Cert.LoadFromBuffer(Data, 0, Data != null ? Data.Length : 0);
					CertStorage.Add(Cert, true);
				}
				finally
				{
					object stub0 = Cert;
					SBUtils.__Global.FreeAndNil(ref stub0);
					Cert = (SBX509.TElX509Certificate)stub0;
					SBUtils.__Global.ReleaseArray(ref Data);
				}
			}
		}

		public void SetCertificate(SBX509.TElX509Certificate Cert)
		{
			byte[] tmpData = null;

			// Copies exactly CertificateSize bytes of the certificate's binary form before
			// encoding them, and sets both type URIs so that ExtractCertificates accepts the
			// result.
			SBUtils.__Global.SetLength(ref tmpData, Cert.CertificateSize);
			SBUtils.__Global.SBMove(Cert.CertificateBinary, 0, tmpData, 0,
				Cert.CertificateSize);
			FValue = SBXMLUtils.__Global.ConvertToBase64String(tmpData);
			SBUtils.__Global.ReleaseArray(ref tmpData);
			FValueType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
			FEncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
		}

		public byte[] Data { get { byte[] Result = GetData(); return Result; } set { SetData(value); } }
		
		public string Value { get {return FValue;} set { FValue = value; } }
			
		public string ID { get {return FID;} set { FID = value; } }

		public string ValueType { get {return FValueType;} set { FValueType = value; } }

		public string EncodingType { get {return FEncodingType;} set { FEncodingType = value; } }
	}
} // namespace SBXMLWSSCore
