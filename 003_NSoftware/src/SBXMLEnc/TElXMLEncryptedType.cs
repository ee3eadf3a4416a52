/*
 * Models the parts common to XML Encryption elements: an element named FName in the xmlenc
 * namespace with Id, Type, MimeType and Encoding attributes and optional EncryptionMethod,
 * KeyInfo, CipherData and EncryptionProperties children. Child objects are created on first access
 * through the property getters and are freed by Clear and Destroy. LoadFromXML clears all state,
 * checks the element, then reads attributes and children. SaveToXML writes them back in a fixed
 * child order, leaving out anything empty. Subclasses supply FName, used both by the load check
 * and as the saved element name.
 */
using System;
using System.Text;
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

/* TElXMLEncryptedType class implementation */

namespace SBXMLEnc
{
	public class TElXMLEncryptedType : SBXMLCore.TElXMLCustomElement
	{


		// public 

		// protected
		protected internal string FName;
		protected internal TElXMLEncryptionMethodType FEncryptionMethod;
		protected internal TElXMLCipherData FCipherData;
		protected internal SBXMLSec.TElXMLKeyInfo FKeyInfo;
		protected internal TElXMLEncryptionProperties FEncryptionProperties;
		protected internal string FID;
		protected internal string FMimeType;
		protected internal string FType;
		protected internal string FEncoding;
		/// <summary>
		/// Passed only to KeyInfo when it is created; the other children never receive it.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;


		/* !!! protected: !!! */

		protected internal TElXMLCipherData GetCipherData()
		{
			if (FCipherData == null)
			{
				FCipherData = new TElXMLCipherData();
			}
			TElXMLCipherData result = FCipherData;
			return result;
		}

		protected internal TElXMLEncryptionMethodType GetEncryptionMethod()
		{
			if (FEncryptionMethod == null)
			{
				FEncryptionMethod = new TElXMLEncryptionMethodType();
			}
			TElXMLEncryptionMethodType result = FEncryptionMethod;
			return result;
		}

		protected internal TElXMLEncryptionProperties GetEncryptionProperties()
		{
			if (FEncryptionProperties == null)
			{
				FEncryptionProperties = new TElXMLEncryptionProperties();
			}
			TElXMLEncryptionProperties result = FEncryptionProperties;
			return result;
		}

		/// <summary>
		/// Only this getter forwards the provider manager, and only at creation, so a KeyInfo made
		/// before CryptoProviderManager is set keeps the earlier value.
		/// </summary>
		protected internal SBXMLSec.TElXMLKeyInfo GetKeyInfo()
		{
			if (FKeyInfo == null)
			{
				FKeyInfo = new SBXMLSec.TElXMLKeyInfo();
				FKeyInfo.CryptoProviderManager = FCryptoProviderManager;
			}
			SBXMLSec.TElXMLKeyInfo result = FKeyInfo;
			return result;
		}

		// constructor and destructor

		public TElXMLEncryptedType() : base()
		{
			FName = SBXMLDefs.__Global.EmptyXMLString;
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FMimeType = SBXMLDefs.__Global.EmptyXMLString;
			FType = SBXMLDefs.__Global.EmptyXMLString;
			FEncoding = SBXMLDefs.__Global.EmptyXMLString;
			FEncryptionMethod = null;
			FCipherData = null;
			FKeyInfo = null;
			FEncryptionProperties = null;
			FCryptoProviderManager = null;
		}

		public override void Destroy()
		{
			object tempobj;
			tempobj = FEncryptionMethod;
			SBUtils.__Global.FreeAndNil(ref tempobj);
			FEncryptionMethod = (TElXMLEncryptionMethodType)tempobj;
			tempobj = FCipherData;
			SBUtils.__Global.FreeAndNil(ref tempobj);
			FCipherData = (TElXMLCipherData)tempobj;
			tempobj = FKeyInfo;
			SBUtils.__Global.FreeAndNil(ref tempobj);
			FKeyInfo = (SBXMLSec.TElXMLKeyInfo)tempobj;
			tempobj = FEncryptionProperties;
			SBUtils.__Global.FreeAndNil(ref tempobj);
			FEncryptionProperties = (TElXMLEncryptionProperties)tempobj;
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FMimeType);
			SBUtils.__Global.ReleaseString(ref FType);
			SBUtils.__Global.ReleaseString(ref FEncoding);
			base.Destroy();
		}


		/* !!! public: !!! */

		public override void Clear()
		{
			// Resets the attributes and frees every child but keeps FName and the provider
			// manager, so the object can be reloaded as the same element kind.
			object tempobj;
			base.Clear();
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FMimeType = SBXMLDefs.__Global.EmptyXMLString;
			FType = SBXMLDefs.__Global.EmptyXMLString;
			FEncoding = SBXMLDefs.__Global.EmptyXMLString;
			tempobj = FEncryptionMethod;
			SBUtils.__Global.FreeAndNil(ref tempobj);
			FEncryptionMethod = (TElXMLEncryptionMethodType)tempobj;
			tempobj = FCipherData;
			SBUtils.__Global.FreeAndNil(ref tempobj);
			FCipherData = (TElXMLCipherData)tempobj;
			tempobj = FKeyInfo;
			SBUtils.__Global.FreeAndNil(ref tempobj);
			FKeyInfo = (SBXMLSec.TElXMLKeyInfo)tempobj;
			tempobj = FEncryptionProperties;
			SBUtils.__Global.FreeAndNil(ref tempobj);
			FEncryptionProperties = (TElXMLEncryptionProperties)tempobj;
		}


		public virtual bool IsEmpty()
		{
			bool result;
			// Attributes count as empty when null or empty, and a child never created counts as
			// empty; a child created only by reading its property and left unfilled still reports
			// empty.
			result = string.IsNullOrEmpty(FID) &&
				string.IsNullOrEmpty(FType) &&
				string.IsNullOrEmpty(FMimeType) &&
				string.IsNullOrEmpty(FEncoding) &&
				(FEncryptionMethod != null ? FEncryptionMethod.IsEmpty() : true) &&
				(FCipherData != null ? FCipherData.IsEmpty() : true) &&
				(FKeyInfo != null ? FKeyInfo.IsEmpty() : true) &&
				(FEncryptionProperties != null ? FEncryptionProperties.IsEmpty() : true);
			return result;
		}


		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			TElXMLEncryptedType _this = this;
			SBXMLCore.TElXMLDOMElement El;
			// Clearing first means nothing from an earlier load survives when the new element
			// lacks it.
			Clear();
			if (Element == null)
				throw new SBXMLDefs.EElXMLEncryptedDataStructureError(725003, "No XML element available.");
			// && binds tighter than ||: the element is rejected if its local name differs from
			// FName, or if its namespace is not xmlenc and its prefix is not xenc either. For
			// example, a matching name with prefix xenc passes under any namespace.
			if (Element.LocalName != FName || Element.NamespaceURI != "http://www.w3.org/2001/04/xmlenc#" && Element.Prefix != "xenc")
				throw new SBXMLDefs.EElXMLEncryptedDataStructureError(725009, "Invalid XML element.");
			FXMLElement = Element;
			FID = Element["Id"];
			FType = Element["Type"];
			FMimeType = Element["MimeType"];
			FEncoding = Element["Encoding"];
			// Each child is optional and found by name under the element; a found child fills the
			// lazily created object, while an absent one leaves the field null after Clear.
			El = SBXMLSec.__Global.FindChildElementEnc(Element, "EncryptionMethod");
			if (El != null)
			{
				_this.EncryptionMethod.LoadFromXML(El);
			}
			El = SBXMLSec.__Global.FindChildElementSig(Element, "KeyInfo");
			if (El != null)
			{
				_this.KeyInfo.LoadFromXML(El);
			}
			El = SBXMLSec.__Global.FindChildElementEnc(Element, "CipherData");
			if (El != null)
			{
				_this.CipherData.LoadFromXML(El);
			}
			// EncryptionProperties is loaded through its TElXMLProperties base type.
			El = SBXMLSec.__Global.FindChildElementEnc(Element, "EncryptionProperties");
			if (El != null)
			{
				((SBXMLSec.TElXMLProperties)_this.EncryptionProperties).LoadFromXML(El);
			}
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement result;
			object tempobj;
			if (Document == null)
				throw new SBXMLDefs.EElXMLEncryptionError(725002, "No XML document available.");
			// The element is created in the xmlenc namespace under FName and recorded as this
			// object's current XML element.
			result = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", FName);
			FXMLElement = result;
			// Attributes are written only when they hold text, so an empty value is omitted rather
			// than saved as an empty attribute.
			if (!string.IsNullOrEmpty(FID))
				result["Id"] = FID;
			if (!string.IsNullOrEmpty(FType))
				result["Type"] = FType;
			if (!string.IsNullOrEmpty(FMimeType))
				result["MimeType"] = FMimeType;
			if (!string.IsNullOrEmpty(FEncoding))
				result["Encoding"] = FEncoding;
			try
			{
				// Children are appended in the order EncryptionMethod, KeyInfo, CipherData,
				// EncryptionProperties, and a null or empty child is skipped; TElXMLEncryptedData
				// relies on this when it looks for a missing KeyInfo.
				if (FEncryptionMethod != null && !FEncryptionMethod.IsEmpty())
					SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FEncryptionMethod, Document);
				if (FKeyInfo != null && !FKeyInfo.IsEmpty())
					SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FKeyInfo, Document);
				if (FCipherData != null && !FCipherData.IsEmpty())
					SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FCipherData, Document);
				if (FEncryptionProperties != null && !FEncryptionProperties.IsEmpty())
					SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FEncryptionProperties, Document);
			}
			catch (System.Exception)
			{
				// On any failure the new element is freed and the exception rethrown.
				tempobj = result;
				SBUtils.__Global.FreeAndNil(ref tempobj);
				result = (SBXMLCore.TElXMLDOMElement)tempobj;
				throw;
			}
			return result;
		}

		/// <summary>
		/// As with the other child properties, reading creates the child if absent, and assigning
		/// replaces the reference without freeing the previous child.
		/// </summary>
		public TElXMLEncryptionMethodType EncryptionMethod
		{
			get
			{
				TElXMLEncryptedType _this = this;
				return _this.GetEncryptionMethod();
			}
			set
			{
				FEncryptionMethod = value;
			}
		}

		public TElXMLCipherData CipherData
		{
			get
			{
				TElXMLEncryptedType _this = this;
				return _this.GetCipherData();
			}
			set
			{
				FCipherData = value;
			}
		}

		public SBXMLSec.TElXMLKeyInfo KeyInfo
		{
			get
			{
				TElXMLEncryptedType _this = this;
				return _this.GetKeyInfo();
			}
			set
			{
				FKeyInfo = value;
			}
		}

		public TElXMLEncryptionProperties EncryptionProperties
		{
			get
			{
				TElXMLEncryptedType _this = this;
				return _this.GetEncryptionProperties();
			}
			set
			{
				FEncryptionProperties = value;
			}
		}

		public string ID
		{
			get
			{
				return FID;
			}
			set
			{
				FID = value;
			}
		}

		/// <summary>
		/// Maps to the Type attribute.
		/// </summary>
		public string DataType
		{
			get
			{
				return FType;
			}
			set
			{
				FType = value;
			}
		}

		public string MimeType
		{
			get
			{
				return FMimeType;
			}
			set
			{
				FMimeType = value;
			}
		}

		public string Encoding
		{
			get
			{
				return FEncoding;
			}
			set
			{
				FEncoding = value;
			}
		}

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				FCryptoProviderManager = value;
			}
		}
	}

}
