/*
 * Holds a trust service status list as an object model made of scheme information and a provider
 * list, and converts it to and from an XML DOM document, optionally with an XML signature.
 * LoadFromXML fills the model from a document and keeps that document cached. SaveToXML builds a
 * document from the model only when none is cached, then returns a clone. UpdateTSL and
 * SetTSLVersion refuse to run while a signature object exists. RemoveSignature drops both the
 * signature and the cached document, so the next save rebuilds the document from the model.
 */
using System;
using System.Runtime.CompilerServices;
using SBUtils;
using SBConstants;
using SBTypes;
using SBByteArrays;
using SBAsn1;
using SBAsn1Tree;

namespace SBTrustedList
{
	#region Component classes
	
	public class TElTrustServiceStatusList : SBBaseClasses.TSBControlBase
	{
		protected internal SBTrustedListCore.TElTSLSchemeInformation FSchemeInformation;
		
		protected internal SBTrustedListCore.TElTSLTrustServiceProviderList FTrustServiceProviderList;
		
		protected internal String FTSLId;
		
		protected internal String FTSLTag;
		
		protected internal Int16 FTSLVersion;
		
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		
		protected internal SBXMLCore.TElXMLDOMDocument FXMLDocument;
		
		protected internal TElTSLXMLSignature FXMLSignature;
		
		protected internal String FTSLPrefix;
		
		protected internal SBXMLCore.TElXMLNamespaceMap FTSLNSMap;
		
		/// <summary>
		/// True only when FXMLDocument was created or cloned here. ClearXMLDocument frees the
		/// document only in that case, so a document passed in without cloning stays with its
		/// caller.
		/// </summary>
		protected internal bool FOwnXMLDocument;
		
		protected internal SBXMLSec.TSBXMLFormatElementEvent FOnFormatElement;
		
		protected internal SBXMLSec.TSBXMLFormatTextEvent FOnFormatText;
		
		/// <summary>
		/// Whatever the ownership, the reference is dropped and the flag is reset, so afterwards
		/// FXMLDocument is null and SaveToXML will rebuild from the model.
		/// </summary>
		protected internal void ClearXMLDocument()
		{
			if (FOwnXMLDocument && FXMLDocument != null)
			{
				object Document = FXMLDocument;
				SBUtils.__Global.FreeAndNil(ref Document);
				FXMLDocument = null;
			}
			else
			{
				FXMLDocument = null;
			}
			FOwnXMLDocument = false;
		}
		
		protected internal void InternalSaveToXML()
		{
			// Serializing over an existing document is refused. SaveToXML calls this only when no
			// document is cached.
			if (FXMLDocument != null)
			{
				throw new SBTrustedListCore.EElTSLError("The signature should be removed prior updating TSL");
			}
			FXMLDocument = new SBXMLCore.TElXMLDOMDocument();
			FOwnXMLDocument = true;
			// Formatter is null when no formatting handlers are attached. It is passed as-is to
			// the static Push, Pop and AppendElement helpers and freed in the finally block.
			SBXMLCore.TElXMLCustomFormatter Formatter = CreateFormatter();
			try
			{
				SBXMLCore.TElXMLDOMElement TSLElement = FXMLDocument.CreateElementNS(SBTrustedListCore.__Global.GetTSLNamespaceURI(FTSLVersion), "TrustServiceStatusList");
				SBXMLUtils.__Global.AddPrefixes(TSLElement, FTSLPrefix, SBTrustedListCore.__Global.GetTSLNamespaceURI(FTSLVersion));
				// Each extra namespace kept in FTSLNSMap, such as one collected by LoadFromXML, is
				// declared again as an xmlns:prefix attribute on the root element.
				for (int i = 0; i < FTSLNSMap.Count; i++)
				{
					TSLElement.SetAttributeNS("", "xmlns:" + FTSLNSMap[i], FTSLNSMap.get_URI(i));
				}
				FXMLDocument.AppendChild(TSLElement);
				// The Id attribute is written only for versions other than 1, and only when it is
				// not empty. This mirrors LoadFromXML, which reads Id only for lists in the v2
				// namespace.
				if (FTSLVersion != 1 && FTSLId != null && FTSLId.Length > 0)
				{
					TSLElement["Id"] = FTSLId;
				}
				TSLElement["TSLTag"] = FTSLTag;
				// Each child is built between Push and Pop on the root element, then appended
				// through the formatter rather than with AppendChild.
				SBXMLCore.TElXMLCustomFormatter.Push(Formatter, TSLElement);
				SBXMLCore.TElXMLDOMElement SchemeInformationElement = FSchemeInformation.SaveToXML(FXMLDocument, Formatter, FTSLVersion);
				SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, TSLElement, SchemeInformationElement);
				// An empty provider list produces no TrustServiceProviderList element at all,
				// which matches LoadFromXML treating that element as optional.
				if (!(FTrustServiceProviderList.IsEmpty()))
				{
					SBXMLCore.TElXMLCustomFormatter.Push(Formatter, TSLElement);
					SBXMLCore.TElXMLDOMElement TrustServiceProviderListElement = FTrustServiceProviderList.SaveToXML(FXMLDocument, Formatter, FTSLVersion);
					SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
					SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, TSLElement, TrustServiceProviderListElement);
				}
			}
			finally
			{
				object FormatterObject = Formatter;
				SBUtils.__Global.FreeAndNil(ref FormatterObject);
				Formatter = null;
			}
		}
		
		protected internal SBXMLCore.TElXMLCustomFormatter CreateFormatter()
		{
			SBXMLCore.TElXMLCustomFormatter result;
			// A formatter is created only when at least one handler is set. Otherwise null is
			// returned and the output is built without formatting hooks.
			if (FOnFormatText != null || FOnFormatElement != null)
			{
				result = new SBXMLSec.TElXMLFormatter();
				(result as SBXMLSec.TElXMLFormatter).OnFormatElement = FOnFormatElement;
				(result as SBXMLSec.TElXMLFormatter).OnFormatText = FOnFormatText;
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		/// <summary>
		/// Forwards to the attached OnFormatElement handlers, if any. The whitespace strings are
		/// passed by ref so a handler can replace them.
		/// </summary>
		protected internal void HandleFormatElement(Object Sender, SBXMLCore.TElXMLDOMElement Element, int Level, String Path, ref String StartTagWhitespace, ref String EndTagWhitespace)
		{
			if (FOnFormatElement != null)
			{
				FOnFormatElement(Sender, Element, Level, Path, ref StartTagWhitespace, ref EndTagWhitespace);
			}
		}
		
		protected internal void HandleFormatText(Object Sender, ref String Text, short TextType, int Level, String Path)
		{
			if (FOnFormatText != null)
			{
				FOnFormatText(Sender, ref Text, TextType, Level, Path);
			}
		}
		
		protected internal virtual void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value)
		{
			FCryptoProviderManager = Value;
		}
		
		protected internal void SetTSLVersion(Int16 Value)
		{
			// Changing the version would change the serialized list, so it is refused while a
			// signature object exists.
			if (FXMLSignature != null)
			{
				throw new SBTrustedListCore.EElTSLError("The signature should be removed prior updating TSL");
			}
			FTSLVersion = Value;
			// Versions 1 to 3 select the 02231 TSLTag URI, versions 4 and 5 select the 19612 one,
			// and the scheme information's TSLVersionIdentifier follows the version. Any other
			// value is stored in FTSLVersion but leaves the tag and the identifier unchanged.
			switch (FTSLVersion)
			{
				case 1:
					FSchemeInformation.TSLVersionIdentifier = 1;
					FTSLTag = "http://uri.etsi.org/02231/TSLTag";
					break;
				case 2:
					FSchemeInformation.TSLVersionIdentifier = 2;
					FTSLTag = "http://uri.etsi.org/02231/TSLTag";
					break;
				case 3:
					FSchemeInformation.TSLVersionIdentifier = 3;
					FTSLTag = "http://uri.etsi.org/02231/TSLTag";
					break;
				case 4:
					FSchemeInformation.TSLVersionIdentifier = 4;
					FTSLTag = "http://uri.etsi.org/19612/TSLTag";
					break;
				case 5:
					FSchemeInformation.TSLVersionIdentifier = 5;
					FTSLTag = "http://uri.etsi.org/19612/TSLTag";
					break;
			}
		}
		
		/// <summary>
		/// A new list defaults to version 5 with the 19612 tag, an empty Id, prefix tsl, and no
		/// document or signature. Clear restores the same defaults.
		/// </summary>
		public TElTrustServiceStatusList(SBBaseClasses.TSBComponentBase AOwner) : 
			base()
		{
			FXMLDocument = null;
			FOwnXMLDocument = false;
			FXMLSignature = null;
			FSchemeInformation = new SBTrustedListCore.TElTSLSchemeInformation();
			FTrustServiceProviderList = new SBTrustedListCore.TElTSLTrustServiceProviderList();
			FTSLVersion = 5;
			FTSLTag = "http://uri.etsi.org/19612/TSLTag";
			FTSLId = SBStrUtils.__Global.EmptyString;
			FTSLPrefix = "tsl";
			FTSLNSMap = new SBXMLCore.TElXMLNamespaceMap(true, true);
		}
		
		public TElTrustServiceStatusList() : 
			this((SBBaseClasses.TSBComponentBase)null)
		{
		}
		
		public override void Destroy()
		{
			Clear();
			object Item = FSchemeInformation;
			SBUtils.__Global.FreeAndNil(ref Item);
			FSchemeInformation = null;
			Item = FTrustServiceProviderList;
			SBUtils.__Global.FreeAndNil(ref Item);
			FTrustServiceProviderList = null;
			Item = FTSLNSMap;
			SBUtils.__Global.FreeAndNil(ref Item);
			FTSLNSMap = null;
			SBUtils.__Global.ReleaseString(ref FTSLPrefix);
			SBUtils.__Global.ReleaseString(ref FTSLTag);
			SBUtils.__Global.ReleaseString(ref FTSLId);
			base.Destroy();
		}
		
		public void Clear()
		{
			FSchemeInformation.Clear();
			FTrustServiceProviderList.Clear();
			FTSLVersion = 5;
			FTSLTag = "http://uri.etsi.org/19612/TSLTag";
			FTSLId = SBStrUtils.__Global.EmptyString;
			// The cached document is freed only if this object owns it, while the signature object
			// is always freed.
			ClearXMLDocument();
			object Signature = FXMLSignature;
			SBUtils.__Global.FreeAndNil(ref Signature);
			FXMLSignature = null;
			FTSLPrefix = "tsl";
			FTSLNSMap.Clear();
		}
		
		public void UpdateTSL()
		{
			// With nothing cached, the next SaveToXML already rebuilds from the model, so there is
			// nothing to invalidate.
			if (FXMLDocument == null)
			{
				return;
			}
			if (FXMLSignature != null)
			{
				throw new SBTrustedListCore.EElTSLError("The signature should be removed prior updating TSL");
			}
			// Dropping the cached document makes the next SaveToXML serialize the current model,
			// so edits made after a load or an earlier save become visible.
			ClearXMLDocument();
		}
		
		public void AddXMLSignature()
		{
			if (FXMLSignature != null)
			{
				throw new SBTrustedListCore.EElTSLError("The TSL already has an XML signature");
			}
			// The back-reference lets the signature object reach this list.
			FXMLSignature = new TElTSLXMLSignature();
			FXMLSignature.FTSL = this;
		}
		
		public void RemoveSignature()
		{
			// A document cached by LoadFromXML contains the Signature element, so it is dropped
			// together with the signature object.
			if (FXMLDocument != null)
			{
				ClearXMLDocument();
			}
			object Signature = FXMLSignature;
			SBUtils.__Global.FreeAndNil(ref Signature);
			FXMLSignature = null;
		}
		
		public void LoadFromXML(SBXMLCore.TElXMLDOMDocument AXMLDocument)
		{
			LoadFromXML(AXMLDocument, false);
		}
		
		public void LoadFromXML(SBXMLCore.TElXMLDOMDocument AXMLDocument, bool CloneDocument)
		{
			// Clear runs before the null check, so even a call that throws leaves the list empty
			// with its default values.
			Clear();
			if (AXMLDocument == null)
			{
				throw new SBTrustedListCore.EElTSLXMLError(741644, "No XML document available.");
			}
			// A cloned document is owned and freed by this object. An uncloned one stays the
			// caller's and must stay alive while this object uses it.
			if (CloneDocument)
			{
				FXMLDocument = AXMLDocument.Clone();
				FOwnXMLDocument = true;
			}
			else
			{
				FXMLDocument = AXMLDocument;
				FOwnXMLDocument = false;
			}
			SBXMLCore.TElXMLDOMElement TrustStatusListElement = FXMLDocument.DocumentElement;
			if (TrustStatusListElement.LocalName != "TrustServiceStatusList")
			{
				throw new SBTrustedListCore.EElTSLXMLError(741645, "Invalid XML element: expected {0}:{1} element", "tsl", "TrustServiceStatusList");
			}
			// The namespace gives a provisional version. The v2 namespace starts at 5 and is
			// refined below by the tag and TSLVersionIdentifier, the v1.1.1 namespace fixes the
			// version at 1, and any other namespace is rejected.
			if (TrustStatusListElement.NamespaceURI == "http://uri.etsi.org/02231/v2#")
			{
				FTSLVersion = 5;
			}
			else if (TrustStatusListElement.NamespaceURI == "http://uri.etsi.org/02231/v1.1.1#")
			{
				FTSLVersion = 1;
			}
			else
			{
				throw new SBTrustedListCore.EElTSLError("Invalid TSL namespace URI");
			}
			FTSLTag = TrustStatusListElement["TSLTag"];
			// Within the v2 namespace, the 02231 tag lowers the version to 4 and the 19612 tag
			// keeps it at 5. Any other tag value throws.
			if (FTSLVersion == 5)
			{
				if (FTSLTag == "http://uri.etsi.org/02231/TSLTag")
				{
					FTSLVersion = 4;
				}
				else if (FTSLTag != "http://uri.etsi.org/19612/TSLTag")
				{
					throw new SBTrustedListCore.EElTSLError("Invalid TSLTag value");
				}
				FTSLId = TrustStatusListElement["Id"];
			}
			// Every xmlns declaration of the list's own namespace is appended to the prefix,
			// separated by spaces, with #default standing for an unprefixed one. For example,
			// xmlns:tsl and a plain xmlns both bound to it give "tsl #default". Other prefixed
			// declarations go into the namespace map so that saving can declare them again.
			FTSLPrefix = "";
			for (int I = 0; I < TrustStatusListElement.Attributes.Count; I++)
			{
				SBXMLCore.TElXMLDOMAttr Attr = TrustStatusListElement.Attributes.get_ItemDefault(I) as SBXMLCore.TElXMLDOMAttr;
				if (Attr.Prefix == "xmlns")
				{
					if (TrustStatusListElement.NamespaceURI == Attr.NodeValue)
					{
						if (FTSLPrefix != null && FTSLPrefix.Length > 0)
						{
							FTSLPrefix += " ";
						}
						if (Attr.LocalName != null && Attr.LocalName.Length > 0)
						{
							FTSLPrefix += Attr.LocalName;
						}
						else
						{
							FTSLPrefix += "#default";
						}
					}
					else if (Attr.LocalName != null && Attr.LocalName.Length > 0)
					{
						FTSLNSMap.AddNamespace(Attr.LocalName, Attr.NodeValue);
					}
				}
			}
			SBXMLCore.TElXMLDOMElement SchemeInformationElement = SBXMLUtils.__Global.FindChildElement(TrustStatusListElement, "SchemeInformation", TrustStatusListElement.NamespaceURI);
			if (SchemeInformationElement == null)
			{
				throw new SBTrustedListCore.EElTSLError("XML element not found (tsl:SchemeInformation element)");
			}
			SBXMLCore.TElXMLDOMElement VersionIdentifierElement = SBXMLUtils.__Global.FindChildElement(SchemeInformationElement, "TSLVersionIdentifier", SBTrustedListCore.__Global.GetTSLNamespaceURI(FTSLVersion));
			if (VersionIdentifierElement == null)
			{
				throw new SBTrustedListCore.EElTSLError("XML element not found (tsl:TSLVersionIdentifier element)");
			}
			// Text that is not an integer becomes 0, which fails every branch below and raises
			// "Invalid TSL version".
			int VersionIdentifier = SBStrUtils.__Global.StrToIntDef(SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(VersionIdentifierElement)), 0);
			if (FTSLVersion == 1 && VersionIdentifier != 1)
			{
				throw new SBTrustedListCore.EElTSLError("Invalid TSL version");
			}
			// The tag and the identifier combine as follows. The 19612 tag with identifier 5 gives
			// 5, and with 4 gives 4. The 02231 tag with identifier 2, 3, 4 or 5 gives that number.
			// Any other combination throws.
			if (FTSLVersion == 5)
			{
				if (VersionIdentifier == 4)
				{
					FTSLVersion = 4;
				}
				else if (VersionIdentifier != 5)
				{
					throw new SBTrustedListCore.EElTSLError("Invalid TSL version");
				}
			}
			else if (FTSLVersion == 4)
			{
				if (VersionIdentifier == 2)
				{
					FTSLVersion = 2;
				}
				else if (VersionIdentifier == 3)
				{
					FTSLVersion = 3;
				}
				else if (VersionIdentifier == 5)
				{
					FTSLVersion = 5;
				}
				else if (VersionIdentifier != 4)
				{
					throw new SBTrustedListCore.EElTSLError("Invalid TSL version");
				}
			}
			// The scheme information is loaded with the final version, after all the refinement
			// above.
			FSchemeInformation.LoadFromXML(SchemeInformationElement, FTSLVersion);
			SBXMLCore.TElXMLDOMElement TrustServiceProviderListElement = SBXMLUtils.__Global.FindChildElement(TrustStatusListElement, "TrustServiceProviderList", TrustStatusListElement.NamespaceURI);
			if (TrustServiceProviderListElement != null)
			{
				FTrustServiceProviderList.LoadFromXML(TrustServiceProviderListElement);
			}
			SBXMLCore.TElXMLDOMElement SignatureElement = SBXMLUtils.__Global.FindChildElement(TrustStatusListElement, "Signature", "http://www.w3.org/2000/09/xmldsig#");
			if (SignatureElement != null)
			{
				// If loading the signature fails, the partly loaded signature is freed and the
				// exception is rethrown, so XMLSignature is null afterwards. The document and the
				// model loaded up to that point are kept.
				FXMLSignature = new TElTSLXMLSignature();
				try
				{
					FXMLSignature.LoadFromXML(SignatureElement, this);
				}
				catch (Exception)
				{
					object Signature = FXMLSignature;
					SBUtils.__Global.FreeAndNil(ref Signature);
					FXMLSignature = null;
					throw;
				}
			}
		}
		
		public SBXMLCore.TElXMLDOMDocument SaveToXML()
		{
			// A signature that exists but has not been calculated yet blocks saving.
			if (FXMLSignature != null && !FXMLSignature.IsCalculated)
			{
				throw new SBTrustedListCore.EElTSLError("The signing is not complete");
			}
			// The document is built only when none is cached, so model changes made after a load
			// or an earlier save are not written until UpdateTSL clears the cache.
			if (FXMLDocument == null)
			{
				InternalSaveToXML();
			}
			// A clone is returned, so the caller owns the result and changes to it leave the
			// cached document untouched.
			return FXMLDocument.Clone();
		}
		
		public SBTrustedListCore.TElTSLSchemeInformation SchemeInformation
		{
			get
			{
				return FSchemeInformation;
			}
		}
		
		public SBTrustedListCore.TElTSLTrustServiceProviderList TrustServiceProviderList
		{
			get
			{
				return FTrustServiceProviderList;
			}
		}
		
		public String TSLId
		{
			get
			{
				return FTSLId;
			}
			set
			{
				FTSLId = value;
			}
		}
		
		public String TSLTag
		{
			get
			{
				return FTSLTag;
			}
			set
			{
				FTSLTag = value;
			}
		}
		
		/// <summary>
		/// Setting goes through SetTSLVersion, which checks for a signature and updates the tag.
		/// The TSLTag setter, by contrast, stores any value without checks.
		/// </summary>
		public Int16 TSLVersion
		{
			get
			{
				return FTSLVersion;
			}
			set
			{
				SetTSLVersion(value);
			}
		}
		
		public String TSLPrefix
		{
			get
			{
				return FTSLPrefix;
			}
			set
			{
				FTSLPrefix = value;
			}
		}
		
		public SBXMLCore.TElXMLNamespaceMap TSLNamespaces
		{
			get
			{
				return FTSLNSMap;
			}
		}
		
		/// <summary>
		/// Returns the cached document itself, not a copy. It is null until a load or save, and it
		/// is the caller's own document after LoadFromXML without cloning.
		/// </summary>
		public SBXMLCore.TElXMLDOMDocument XMLDocument
		{
			get
			{
				return FXMLDocument;
			}
		}
		
		public TElTSLXMLSignature XMLSignature
		{
			get
			{
				return FXMLSignature;
			}
		}
		
		#region Event methods
		
		/// <summary>
		/// Handlers are combined into the delegate that CreateFormatter gives to each new
		/// formatter, so they take effect the next time the document is built.
		/// </summary>
		public event SBXMLSec.TSBXMLFormatElementEvent OnFormatElement
		{
			add
			{
				FOnFormatElement += value;
			}
			remove
			{
				FOnFormatElement -= value;
			}
		}
		
		public event SBXMLSec.TSBXMLFormatTextEvent OnFormatText
		{
			add
			{
				FOnFormatText += value;
			}
			remove
			{
				FOnFormatText -= value;
			}
		}
		
		#endregion Event methods
		
		#region Class wrappers
		
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				SetCryptoProviderManager(value);
			}
		}
		
		#endregion Class wrappers
	}
	
	#endregion Component classes
}
