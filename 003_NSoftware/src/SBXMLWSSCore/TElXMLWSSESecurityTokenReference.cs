/*
 * Reads and writes a wsse SecurityTokenReference as key info data. It holds the Id, TokenType and
 * Usage attributes and one of three kinds of reference: a Reference child, a KeyIdentifier child
 * or a deep copy of an Embedded child. FReferenceType records which kind was loaded or should be
 * written, and SaveToXML emits only that child. The __Global class in the same file holds shared
 * WS-Security constants and error texts, helpers that read and write the element Id attribute
 * across its accepted spellings and namespaces, and the mapping from token type to URI.
 */
using System;

namespace SBXMLWSSCore
{
	public class TElXMLWSSESecurityTokenReference : SBXMLSec.TElXMLKeyInfoData
	{
		/// <summary>
		/// Both child objects exist for the whole life of the instance and are reused by each load;
		/// only the one chosen by FReferenceType is saved.
		/// </summary>
		protected internal TElXMLWSSEReference FReference;

		protected internal TElXMLWSSEKeyIdentifier FKeyIdentifier;

		/// <summary>
		/// Freed by Clear and Destroy only while FOwnResources is true; otherwise the reference is
		/// just dropped.
		/// </summary>
		protected internal SBXMLCore.TElXMLDOMNode FEmbeddedNode;

		protected internal string FID;

		protected internal string FTokenType;

		protected internal string FUsage;

		/// <summary>
		/// Holds one of the wsrt constants: 0 none, 1 Reference, 2 KeyIdentifier, 3 Embedded.
		/// </summary>
		protected internal short FReferenceType;

		public TElXMLWSSESecurityTokenReference(bool OwnResources) : base(OwnResources)
		{
			FReference = new TElXMLWSSEReference();
			FKeyIdentifier = new TElXMLWSSEKeyIdentifier();
			FEmbeddedNode = null;
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FTokenType = SBXMLDefs.__Global.EmptyXMLString;
			FUsage = SBXMLDefs.__Global.EmptyXMLString;
			FReferenceType = __Global.wsrtNone;
		}

		/// <summary>
		/// Sets up the same empty state as the single-argument constructor and passes the crypto
		/// provider manager and provider to the base key info class.
		/// </summary>
		public TElXMLWSSESecurityTokenReference(bool AOwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager,
			SBCryptoProv.TElCustomCryptoProvider Prov) : base(AOwnResources, Manager, Prov)
		{
			FReference = new TElXMLWSSEReference();
			FKeyIdentifier = new TElXMLWSSEKeyIdentifier();
			FEmbeddedNode = null;
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FTokenType = SBXMLDefs.__Global.EmptyXMLString;
			FUsage = SBXMLDefs.__Global.EmptyXMLString;
			FReferenceType = __Global.wsrtNone;
		}

		public override void Destroy()
		{
			object stub0 = (TElXMLWSSEReference)FReference;
			SBUtils.__Global.FreeAndNil(ref stub0);
			FReference = (TElXMLWSSEReference)stub0;
			object stub1 = (TElXMLWSSEKeyIdentifier)FKeyIdentifier;
			SBUtils.__Global.FreeAndNil(ref stub1);
			FKeyIdentifier = (TElXMLWSSEKeyIdentifier)stub1;
			// Both child objects are freed on every call, but the embedded node is freed only when
			// this instance owns its resources.
			if (FOwnResources)
			{
				object stub2 = (SBXMLCore.TElXMLDOMNode)FEmbeddedNode;
				SBUtils.__Global.FreeAndNil(ref stub2);
				FEmbeddedNode = (SBXMLCore.TElXMLDOMNode)stub2;
			}
			else
				FEmbeddedNode = null;
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FTokenType);
			SBUtils.__Global.ReleaseString(ref FUsage);
			base.Destroy();
		}

		/// <summary>
		/// Resets every field to its empty value but keeps the Reference and KeyIdentifier objects,
		/// clearing them in place, so the properties keep returning the same instances.
		/// </summary>
		public void Clear()
		{
			FReference.Clear();
			FKeyIdentifier.Clear();
			if (FOwnResources)
			{
				object stub0 = (SBXMLCore.TElXMLDOMNode)FEmbeddedNode;
				SBUtils.__Global.FreeAndNil(ref stub0);
				FEmbeddedNode = (SBXMLCore.TElXMLDOMNode)stub0;
			}
			else
				FEmbeddedNode = null;
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FTokenType = SBXMLDefs.__Global.EmptyXMLString;
			FUsage = SBXMLDefs.__Global.EmptyXMLString;
			FReferenceType = __Global.wsrtNone;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMNode Element)
		{
			// Clear runs before validation, so passing an invalid node still empties the instance.
			Clear();
			if (Element == null)
				throw new EElXMLWSSError(725003, "No XML element available.");
			if ((!(Element is SBXMLCore.TElXMLDOMElement)) || (Element.LocalName != "SecurityTokenReference") || 
				(Element.NamespaceURI != "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"))
				throw new EElXMLWSSError(725009, "Invalid XML element.");

			FID = __Global.WSUGetElementId(Element as SBXMLCore.TElXMLDOMElement);
			FTokenType = (Element as SBXMLCore.TElXMLDOMElement)["TokenType"];
			FUsage = (Element as SBXMLCore.TElXMLDOMElement)["Usage"];
			// Scans direct children in document order and stops at the first Reference,
			// KeyIdentifier or Embedded element in the extension namespace; any later ones are
			// ignored, and if none is found the type stays wsrtNone. For example, a KeyIdentifier
			// followed by a Reference loads as wsrtKeyIdentifier.
			for (SBXMLCore.TElXMLDOMNode e = Element.FirstChild; e != null; e = e.NextSibling)
			{
				if (e.NodeType == SBXMLTree.__Global.ntElement &&
					e.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd")
				{
					if (e.LocalName == "Reference")
					{
						FReference.LoadFromXML(e as SBXMLCore.TElXMLDOMElement);
						FReferenceType = __Global.wsrtReference;
						break;
					}
					else if (e.LocalName == "KeyIdentifier")
					{
						FKeyIdentifier.LoadFromXML(e as SBXMLCore.TElXMLDOMElement);
						FReferenceType = __Global.wsrtKeyIdentifier;
						break;
					}
					else if (e.LocalName == "Embedded")
					{
						// A deep clone is kept, and FOwnResources is forced to true so that Clear
						// and Destroy free the copy, whatever value the constructor received.
						FEmbeddedNode = e.CloneNode(true);
						FOwnResources = true;
						FReferenceType = __Global.wsrtEmbeddedReference;
						break;
					}
				}
			}
		}

		public override SBXMLCore.TElXMLDOMNode SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter = null)
		{
			if (Document == null)
				throw new EElXMLWSSError(725002, "No XML document available.");

			SBXMLCore.TElXMLDOMElement e;
			SBXMLCore.TElXMLDOMNode k;
			// A new element is built on each call and is not stored, unlike in the key
			// identifier's SaveToXML.
			SBXMLCore.TElXMLDOMNode Result = Document.CreateElementNS("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "SecurityTokenReference");
			// Attributes are written only when non-empty; the Id goes through WSUSetElementId,
			// which adds wsu:Id on a new element.
			if ((FID != null ? FID.Length : 0) > 0)
				__Global.WSUSetElementId(Result as SBXMLCore.TElXMLDOMElement, FID);
			if ((FTokenType != null ? FTokenType.Length : 0) > 0)
				(Result as SBXMLCore.TElXMLDOMElement)["TokenType"] = FTokenType;
			if ((FUsage != null ? FUsage.Length : 0) > 0)
				(Result as SBXMLCore.TElXMLDOMElement)["Usage"] = FUsage;
			// At most one child is written, chosen by FReferenceType; with wsrtNone or any unknown
			// value the element is returned with attributes only.
			if (FReferenceType == __Global.wsrtReference)
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result as SBXMLCore.TElXMLDOMElement, FReference, Document);
			else if (FReferenceType == __Global.wsrtKeyIdentifier)
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result as SBXMLCore.TElXMLDOMElement, FKeyIdentifier, Document);
			else if (FReferenceType == __Global.wsrtEmbeddedReference)
			{
				// Only the children of the stored Embedded node are cloned, each into Document,
				// under a freshly created Embedded element; if no node is stored, an empty
				// Embedded element is still written.
				e = Document.CreateElementNS("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "Embedded");
				if (FEmbeddedNode != null)
					for (k = FEmbeddedNode.FirstChild; k != null; k = k.NextSibling)
						e.AppendChild(k.CloneNode(true, Document));
				Result.AppendChild(e);
			}

			return Result;
		}

		public string ID { get { return FID; } set { FID = value; } }

		public string TokenType { get {return FTokenType;} set { FTokenType = value; } }

		public string Usage { get {return FUsage;} set { FUsage = value; } }

		/// <summary>
		/// Changing this only changes which child SaveToXML writes; the child objects and the
		/// embedded node are not touched.
		/// </summary>
		public short ReferenceType { get { return FReferenceType; } set { FReferenceType = value; } }

		public TElXMLWSSEReference Reference { get { return FReference; } }

		public TElXMLWSSEKeyIdentifier KeyIdentifier { get { return FKeyIdentifier; } }

		/// <summary>
		/// Assigning a node leaves FOwnResources unchanged, and that flag decides whether Clear and
		/// Destroy free the node.
		/// </summary>
		public SBXMLCore.TElXMLDOMNode EmbeddedNode { get { return FEmbeddedNode; } set { FEmbeddedNode = value; } }

		public override SBXMLSec.TElXMLKeyInfoData.MetaClass GetMetaClass()
		{
 			return TElXMLWSSESecurityTokenReference.MetaClass.Instance; 
		}

		public new class MetaClass : SBXMLSec.TElXMLKeyInfoData.MetaClass
		{
			public static readonly SBXMLWSSCore.TElXMLWSSESecurityTokenReference.MetaClass Instance;

			protected MetaClass() {}

			static MetaClass() { Instance = new SBXMLWSSCore.TElXMLWSSESecurityTokenReference.MetaClass(); }

			public override System.Type ActualType() { return typeof(SBXMLWSSCore.TElXMLWSSESecurityTokenReference); }

			public override object @new(bool OwnResources) { return new SBXMLWSSCore.TElXMLWSSESecurityTokenReference(OwnResources); }

			public override object @new(bool AOwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager,
				SBCryptoProv.TElCustomCryptoProvider Prov) { return new SBXMLWSSCore.TElXMLWSSESecurityTokenReference(AOwnResources, Manager, Prov); }
		}
	}

	public class __Global
	{
		public const TSBXMLWSSETokenType X509v3 = TSBXMLWSSETokenType.X509v3;

		public const TSBXMLWSSETokenType PKCS7 = TSBXMLWSSETokenType.PKCS7;

		public const TSBXMLWSSETokenType X509PKIPathv1 = TSBXMLWSSETokenType.X509PKIPathv1;

		public const TSBXMLWSSETokenType Unknown = TSBXMLWSSETokenType.Unknown;

		/// <summary>
		/// Values for ReferenceType, each selecting the child that SaveToXML writes.
		/// </summary>
		public const short wsrtNone = 0;
		
		public const short wsrtReference = 1;

		public const short wsrtKeyIdentifier = 2;

		public const short wsrtEmbeddedReference = 3;

		internal const string
			SWSSNoHeaderBlockAvailable = "No header block available.",
			SWSSElementNotLoaded = "Element is not loaded",
			SWSSBinarySecurityTokenNotLoaded = "BinarySecurityToken is not loaded",
			SWSSPasswordNotLoaded = "Password is not loaded",
			SWSSNonceNotLoaded = "Nonce is not loaded",
			SWSSDateTimeNotLoaded = "DateTime is not loaded",
			SWSSTokenNotLoaded = "Token is not loaded",
			SWSSInvalidValueType = "Invalid value type",
			SWSSFailedToAddToken = "Cannot add/move token element",
			SWSSUsernameTokenUsernameElementExists = "UsernameToken element already contains a Username element",
			SWSSUsernameTokenPasswordElementExists = "UsernameToken element already contains a Password element",
			SWSSUsernameTokenNonceElementExists = "UsernameToken element already contains a Nonce element",
			SWSSUsernameTokenCreatedElementExists = "UsernameToken element already contains a Created element",
			SWSSTimestampCreatedElementExists = "Timestamp element already contains a Created element",
			SWSSTimestampExpiresElementExists = "Timestamp element already contains a Expires element";

		/// <summary>
		/// Returns the value of the first attribute, in attribute order, whose local name is Id, ID
		/// or id and whose namespace is empty, the utility namespace or the extension namespace;
		/// returns an empty string when none matches. For example, an element whose only attribute
		/// is an id of a1 with no namespace yields a1.
		/// </summary>
		public static string WSUGetElementId(SBXMLCore.TElXMLDOMElement Element)
		{
			string Result;
			SBXMLCore.TElXMLDOMNode e;
			int I;

			if (Element == null)
				throw new EElXMLWSSError(725003, "No XML element available.");
			Result = "";
			for (I = 0; I < Element.Attributes.Count; I++)
			{
				e = Element.Attributes[I];
				if (e.NodeType == SBXMLTree.__Global.ntAttribute &&
					(e.LocalName == "Id" || e.LocalName == "ID" || e.LocalName == "id") &&
					((SBStrUtils.__Global.StringIsEmpty(e.NamespaceURI) || e.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd") || e.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"))
				{
					Result = e.NodeValue;
					return Result;
				}
			}

			return Result;
		}

		/// <summary>
		/// Overwrites the first attribute that matches the same rules as WSUGetElementId, so an
		/// existing unprefixed id keeps its spelling; only when none exists does it add a wsu:Id
		/// attribute in the utility namespace.
		/// </summary>
		public static void WSUSetElementId(SBXMLCore.TElXMLDOMElement Element, string Value)
		{
			SBXMLCore.TElXMLDOMNode e;
			int I;

			if (Element == null)
				throw new EElXMLWSSError(725003, "No XML element available.");
			for (I = 0; I < Element.Attributes.Count; I++)
			{
				e = Element.Attributes[I];
				if ((e.NodeType == SBXMLTree.__Global.ntAttribute) &&
					((e.LocalName == "Id") || (e.LocalName == "ID") || (e.LocalName == "id")) &&
					((SBStrUtils.__Global.StringIsEmpty(e.NamespaceURI) || (e.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd") ||
					(e.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"))))
				{
					e.NodeValue = Value;
					return;
				}
			}

			Element.SetAttributeNS("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", "wsu:Id", Value);
		}

		/// <summary>
		/// Maps the three X.509 token profile types to their value-type URIs; Unknown and any other
		/// value give the empty XML string.
		/// </summary>
		public static string WSSETokenTypeToURI(TSBXMLWSSETokenType TokenType)
		{
			string Result;

			if (TokenType == SBXMLWSSCore.__Global.X509v3)
				Result = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
			else if (TokenType == SBXMLWSSCore.__Global.PKCS7)
				Result = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#PKCS7";
			else if (TokenType == SBXMLWSSCore.__Global.X509PKIPathv1)
				Result = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1";
			else
				Result = SBXMLDefs.__Global.EmptyXMLString;

			return Result;
		}
	}
} // namespace SBXMLWSSCore
