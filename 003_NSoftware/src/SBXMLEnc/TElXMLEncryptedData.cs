/*
 * Represents an XML Encryption EncryptedData element, extending the shared encrypted-type model
 * with an optional EncryptedKey and two namespace prefixes applied on save. Loading lets the base
 * class read the common parts, then takes an EncryptedKey out of KeyInfo or, failing that, from a
 * direct child. Saving lets the base class build the element, then places the EncryptedKey inside
 * KeyInfo, creating KeyInfo ahead of CipherData if needed. The EncryptedKey is created lazily and
 * freed by Clear and Destroy.
 */
using System;
using SBUtils;
using SBBaseClasses;
using SBConstants;
using SBAEAD;
using SBBlockCiphers;
using SBCustomCertStorage;
using SBRSACommon;
using SBSharedResource;
using SBRandom;
using SBDLDBSSR;
using SBASN1Tree;
using SBASN1;
using SBHMAC;
using SBHashFunction;
using SBSCEP;
using SBSSLCommon;
using SBX509;
using SBKeyStorage;
using SBXMLCore;
using SBXMLDefs;
using SBBlowfish;
using SBPKCS8;
using SBCrypto;
using SBXMLSec;
using SBCMS;
using SBCAST128;
using SBCipher;
using SBStrUtils;
using SBAlgorithmIdentifier;
using SBCryptoProv;
using SBCustomCrypto;
using SBHMACAS;
using SBTwofish;
using SBXMLUtils;

/* TElXMLEncryptedData class implementation */

namespace SBXMLEnc
{
	public class TElXMLEncryptedData : TElXMLEncryptedType
	{

		// public
		protected internal TElXMLEncryptedKey FEncryptedKey;
		protected internal string FEncryptionPrefix;
		protected internal string FSignaturePrefix;

		/// <summary>
		/// The new key gets the provider manager current at creation time.
		/// </summary>
		protected internal TElXMLEncryptedKey GetEncryptedKey()
		{
			if (FEncryptedKey == null)
			{
				FEncryptedKey = new TElXMLEncryptedKey();
				FEncryptedKey.CryptoProviderManager = FCryptoProviderManager;
			}
			TElXMLEncryptedKey result = FEncryptedKey;
			return result;
		}

		// constructor and destructor

		public TElXMLEncryptedData() : base()
		{
			FName = "EncryptedData";
			// These prefix strings are passed unchanged to AddPrefixes in SaveToXML, one for the
			// encryption namespace and one for the signature namespace.
			FEncryptionPrefix = "#default xenc";
			FSignaturePrefix = "ds";
			FEncryptedKey = null;
		}

		public override void Destroy()
		{
			object tempobj;
			tempobj = FEncryptedKey;
			SBUtils.__Global.FreeAndNil(ref tempobj);
			FEncryptedKey = (TElXMLEncryptedKey)tempobj;
			SBUtils.__Global.ReleaseString(ref FEncryptionPrefix);
			SBUtils.__Global.ReleaseString(ref FSignaturePrefix);
			base.Destroy();
		}

		/* !!! public: !!! */

		public override void Clear()
		{
			object tempobj;
			base.Clear();
			tempobj = FEncryptedKey;
			SBUtils.__Global.FreeAndNil(ref tempobj);
			FEncryptedKey = (TElXMLEncryptedKey)tempobj;
		}

		public override bool IsEmpty()
		{
			bool result;
			result = base.IsEmpty();
			// A missing EncryptedKey counts as empty, so only a present, non-empty key makes the
			// whole object non-empty.
			result = result && (FEncryptedKey != null ? FEncryptedKey.IsEmpty() : true);
			return result;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			TElXMLEncryptedData _this = this;
			int I;
			SBXMLCore.TElXMLDOMNode Child;
			SBXMLCore.TElXMLDOMElement El;
			// The base load calls Clear, which this class overrides to free FEncryptedKey, so the
			// field is null when the checks below run.
			base.LoadFromXML(Element);
			if (FKeyInfo != null)
			{
				for (I = 0; I <= FKeyInfo.Count - 1; I++)
				{
					if (FKeyInfo[I] is SBXMLSec.TElXMLKeyInfoNode)
					{
						Child = (FKeyInfo[I] as SBXMLSec.TElXMLKeyInfoNode).Value;
						// Node type 1 is an element; either the xmlenc namespace URI or the xenc
						// prefix is accepted. The node is deleted from KeyInfo so it is held only
						// as EncryptedKey, and the loop stops at once because Delete shifts later
						// indices.
						if (Child.NodeType == 1 && Child.LocalName == "EncryptedKey" && (Child.NamespaceURI == "http://www.w3.org/2001/04/xmlenc#" || Child.Prefix == "xenc"))
						{
							_this.EncryptedKey.LoadFromXML(Child as SBXMLCore.TElXMLDOMElement);
							FKeyInfo.Delete(I);
							break;
						}
					}
				}
			}
			// Fallback for an EncryptedKey placed directly under the element rather than inside
			// KeyInfo.
			if (FEncryptedKey == null)
			{
				El = SBXMLSec.__Global.FindChildElementEnc(Element, "EncryptedKey");
				if (El != null)
				{
					_this.EncryptedKey.LoadFromXML(El);
				}
			}
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			TElXMLEncryptedData _this = this;
			SBXMLCore.TElXMLDOMElement El;
			SBXMLCore.TElXMLDOMNode KeyCipherData;
			SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
			SBXMLUtils.__Global.AddPrefixes(result, FEncryptionPrefix, "http://www.w3.org/2001/04/xmlenc#");
			SBXMLUtils.__Global.AddPrefixes(result, FSignaturePrefix, "http://www.w3.org/2000/09/xmldsig#");
			// note that this action follows from the W3C spec.
			// the EncryptedKey will be serialized as a child element of the KeyInfo element
			if (FEncryptedKey != null)
			{
				try
				{
					El = SBXMLSec.__Global.FindChildElementSig(result, "KeyInfo");
					// No KeyInfo child exists when the base save skipped a missing or empty
					// KeyInfo; one is built here through the lazy getter and the EncryptedKey
					// appended into it.
					if (El == null)
					{
						KeyCipherData = SBXMLSec.__Global.FindChildElementEnc(result, "CipherData");
						if (KeyCipherData != null)
						{
							// If CipherData is preceded by a whitespace-only text node (type 3),
							// KeyInfo is inserted before that node, keeping the indentation
							// directly in front of CipherData.
							if (KeyCipherData.PreviousSibling != null && KeyCipherData.PreviousSibling.NodeType == 3 && SBStrUtils.__Global.StringIsEmpty(SBStrUtils.__Global.StringTrim(KeyCipherData.PreviousSibling.NodeValue)))
							{
								KeyCipherData = KeyCipherData.PreviousSibling;
							}
						}
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, result);
						El = _this.KeyInfo.SaveToXML(Document, Formatter);
						SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, El, FEncryptedKey, Document);
						SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
						if (KeyCipherData != null)
							SBXMLCore.TElXMLCustomFormatter.InsertBefore(Formatter, result, KeyCipherData, El);
						else
							SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, El);
					}
					else
					{
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, result);
						SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, El, FEncryptedKey, Document);
						SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
					}
				}
				catch (System.Exception)
				{
					// A failure frees the partly built element before the exception is passed on.
					object tempobj;
					tempobj = result;
					SBUtils.__Global.FreeAndNil(ref tempobj);
					result = (SBXMLCore.TElXMLDOMElement)tempobj;
					throw;
				}
			}
			return result;
		}

		public string EncryptionPrefix
		{
			get
			{
				return FEncryptionPrefix;
			}
			set
			{
				FEncryptionPrefix = value;
			}
		}

		public string SignaturePrefix
		{
			get
			{
				return FSignaturePrefix;
			}
			set
			{
				FSignaturePrefix = value;
			}
		}
		
		public TElXMLEncryptedKey EncryptedKey
		{
			get
			{
				TElXMLEncryptedData _this = this;
				return _this.GetEncryptedKey();
			}
			set
			{
				FEncryptedKey = value;
			}
		}
	}

}
