/*
 * Carries the keyData element of the encryption namespace: four integer sizes (hash, key bits,
 * salt, block), three algorithm name strings and a salt byte array. LoadFromXML parses the
 * integers with a 0 fallback, takes the strings as they stand and decodes the salt from base64.
 * SaveToXML writes every attribute back, including zeros and empty values. Values are stored as
 * given with no cross-checking, so saltSize need not match the length of SaltValue.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBOfficeCommon;
using SBXMLCore;
using SBXMLDefs;
using SBXMLUtils;
namespace SBOfficeXMLCore
{
public class TElOfficeXMLKeyData : TElXMLCustomElement
	{
		private byte[] FSaltValue;
		private int FHashSize;
		private int FKeyBits;
		private int FSaltSize;
		private int FBlockSize;
		private String FHashAlgorithm;
		private String FCipherAlgorithm;
		private String FCipherChaining;
		/// <summary>
		/// SaltValue goes through CloneArray on set, while the getter returns the stored array
		/// itself.
		/// </summary>
		private void SetSaltValue(byte[] Value)
		{
			FSaltValue = SBUtils.__Global.CloneArray(Value);
		}

		public TElOfficeXMLKeyData() : base()
		{
			SBUtils.__Global.SetLength(ref FSaltValue,0);
			FHashSize = 0;
			FKeyBits = 0;
			FSaltSize = 0;
			FBlockSize = 0;
			FHashAlgorithm = SBXMLDefs.__Global.EmptyXMLString;
			FCipherAlgorithm = SBXMLDefs.__Global.EmptyXMLString;
			FCipherChaining = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FSaltValue);
			SBUtils.__Global.ReleaseString(ref FHashAlgorithm);
			SBUtils.__Global.ReleaseString(ref FCipherAlgorithm);
			SBUtils.__Global.ReleaseString(ref FCipherChaining);
			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			SBUtils.__Global.SetLength(ref FSaltValue,0);
			FHashSize = 0;
			FKeyBits = 0;
			FSaltSize = 0;
			FBlockSize = 0;
			FHashAlgorithm = SBXMLDefs.__Global.EmptyXMLString;
			FCipherAlgorithm = SBXMLDefs.__Global.EmptyXMLString;
			FCipherChaining = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			// Clear runs before the checks, so a rejected element still leaves every field reset.
			Clear();
			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");
			if ((!(Element is TElXMLDOMElement) || Element.LocalName != "keyData") || Element.NamespaceURI != "http://schemas.microsoft.com/office/2006/encryption")
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;
			// StrToIntDef falls back to 0 for text that is not an integer, so hashSize="20" gives
			// 20 while hashSize="abc" gives 0. The other three sizes follow the same rule.
			FHashSize = SBStrUtils.__Global.StrToIntDef(Element["hashSize"], 0);
			FKeyBits = SBStrUtils.__Global.StrToIntDef(Element["keyBits"], 0);
			FSaltSize = SBStrUtils.__Global.StrToIntDef(Element["saltSize"], 0);
			FBlockSize = SBStrUtils.__Global.StrToIntDef(Element["blockSize"], 0);
			FHashAlgorithm = Element["hashAlgorithm"];
			FCipherAlgorithm = Element["cipherAlgorithm"];
			FCipherChaining = Element["cipherChaining"];
			// The salt is decoded on its own, without comparing its length to saltSize.
			FSaltValue = SBXMLUtils.__Global.ConvertFromBase64String(Element["saltValue"]);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;
			if (Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");
			Result = Document.CreateElementNS("http://schemas.microsoft.com/office/2006/encryption", "keyData");
			FXMLElement = Result;
			// IntToStr writes plain decimal, so a KeyBits of 256 becomes "256" and a cleared size
			// is written as "0".
			Result["hashSize"] = SBStrUtils.__Global.IntToStr(FHashSize);
			Result["keyBits"] = SBStrUtils.__Global.IntToStr(FKeyBits);
			Result["saltSize"] = SBStrUtils.__Global.IntToStr(FSaltSize);
			Result["blockSize"] = SBStrUtils.__Global.IntToStr(FBlockSize);
			Result["hashAlgorithm"] = FHashAlgorithm;
			Result["cipherAlgorithm"] = FCipherAlgorithm;
			Result["cipherChaining"] = FCipherChaining;
			// The salt is base64-encoded, so a 16-byte salt is written as 24 characters.
			Result["saltValue"] = SBXMLUtils.__Global.ConvertToBase64String(FSaltValue);
			return Result;
		}

		/// <summary>
		/// The size, algorithm and chaining setters store values directly, with no validation and
		/// no modified flag.
		/// </summary>
		public int SaltSize
		{
			get
			{
				return FSaltSize;
			}
			set
			{
				FSaltSize = value;
			}
		}

		public int BlockSize
		{
			get
			{
				return FBlockSize;
			}
			set
			{
				FBlockSize = value;
			}
		}

		public int KeyBits
		{
			get
			{
				return FKeyBits;
			}
			set
			{
				FKeyBits = value;
			}
		}

		public int HashSize
		{
			get
			{
				return FHashSize;
			}
			set
			{
				FHashSize = value;
			}
		}

		public String CipherAlgorithm
		{
			get
			{
				return FCipherAlgorithm;
			}
			set
			{
				FCipherAlgorithm = value;
			}
		}

		public String CipherChaining
		{
			get
			{
				return FCipherChaining;
			}
			set
			{
				FCipherChaining = value;
			}
		}

		public String HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}

		public byte[] SaltValue
		{
			get
			{
				return FSaltValue;
			}
			set
			{
				SetSaltValue(value);
			}
		}
	}

}
