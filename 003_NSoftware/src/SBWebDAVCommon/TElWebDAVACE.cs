/*
 * Represents one WebDAV access control entry and converts it between its XML element and its
 * fields. LoadFromXML reads the protected and inherited markers, the principal (optionally wrapped
 * in invert), one grant or deny block whose privileges are OR-ed into a short, and finally the
 * principal's kind. SaveToXML writes these parts back in a fixed order: principal, grant or deny,
 * protected, inherited. The entry owns its TElWebDAVPropertyInfo and frees it in Destroy.
 * Malformed structure raises EElWebDAVServerError; the temporary node sets and namespace maps are
 * freed in finally blocks.
 */
using SBXMLCore;

using SBUtils;

using SBCryptoProv;
using SBDigAlgs;
using SBDigCore;
using SBDSAConst;
using SBDSAMath;
using SBDSAPriv;
using SBDSAPub;

using SBRSABase;
using SBRSAConst;
using SBRSAPriv;
using SBRSAPub;

using SBECConst;
using SBECMath;
using SBECPriv;
using SBECPub;

using SBSymCrypto;
using SBCipher;

using SBConstants;
using SBLists;
using SBX509;
using SBX509Ext;
using SBCRL;
using SBPKCS7;
using SBPKCS12;
using SBCustomCertStorage;
using SBMemoryCertStorage;
using SBPEM;
using SBTrustManager;
using SBCertFilters;
using SBCertValidation;

using SBASN1Tree;
using SBASN1;
using SBPDFConst;
using SBPDFCore;
using SBPDFExtTypes;
using SBPDFSecurity;
using SBPDFOutput;
using SBPDFSecurityUtils;
using SBPDFSignatures;
using SBCMS;
using SBPDFStampers;

using SBSecureBlackbox;
using SBHTTPCommon;
using SBHTTPServer;
using SBWebSocketCommon;
using SBWebSocketServer;
using SBOAuthCommon;
using SBCustomOperation;
using SBWebDAVCommon;
using SBWebDAVServer;


namespace SBWebDAVCommon
{
	public class TElWebDAVACE : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Starts with no principal type, no privileges and no property, so SaveToXML writes an
		/// empty principal and no grant or deny block until these are set.
		/// </summary>
		public TElWebDAVACE()
		{
			FValue = SBStrUtils.__Global.EmptyString;
			FInheritedHref = SBStrUtils.__Global.EmptyString;
			FPrincipalType = TSBPrincipalType.wptNone;
			FGrant = 0;
			FDeny = 0;
			FProperty = null;
		}
		
		/// <summary>
		/// Frees whatever TElWebDAVPropertyInfo is held, whether LoadFromXML created it or it was
		/// assigned through _Property.
		/// </summary>
		public override void Destroy() 
		{
			object FProperty1 = FProperty;
			SBUtils.__Global.FreeAndNil(ref FProperty1);
			FProperty = (TElWebDAVPropertyInfo)FProperty1;
			SBUtils.__Global.ReleaseString(ref FValue);
			SBUtils.__Global.ReleaseString(ref FInheritedHref);
			base.Destroy();
		}
		
		public void LoadFromXML(SBXMLCore.TElXMLDOMElement Element) 
		{
			SBXMLCore.TElXMLDOMElement Principal = null;
			SBXMLCore.TElXMLDOMElement Priv = null;
			SBXMLCore.TElXMLDOMElement TmpEl = null;
			SBXMLCore.TElXMLNamespaceMap ns = null;
			int i = 0;
			SBXMLCore.TElXMLNamespaceMap privNs = null;
			SBXMLCore.TElXMLNodeSet privs = default(SBXMLCore.TElXMLNodeSet);
			SBXMLCore.TElXMLNodeSet tmpNodes = default(SBXMLCore.TElXMLNodeSet);
			bool isDeny = false;
			short priv = 0;

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNoDump)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVCommon", "SBWebDAVCommon", "TElWebDAVACE", "LoadFromXML", "Element: " + Element.InnerXML);
			
			// Binds the prefix D to the DAV: namespace so SelectNodes can address D:principal and
			// D:invert children.
			ns = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				ns.AddNamespace("D", "DAV:");
				// Protected and inherited are matched by local name only; their mere presence sets
				// the flags.
				FProtected = SBXMLUtils.__Global.FindChildElementByLocalName(Element, "protected") != null;
				Priv = SBXMLUtils.__Global.FindChildElementByLocalName(Element, "inherited");
				FInherited = Priv != null;
				if (FInherited)
				{
					// The inherited element's single child element supplies the href text.
					TmpEl = SBWebDAVCommon.__Global.SingleChildElement(Priv);
					FInheritedHref = TmpEl.TextContent;
				}

				// Exactly one principal child is required; otherwise the node set is freed and
				// exactly one invert child is tried, whose principal child is used and FInvert
				// set.
				tmpNodes = Element.SelectNodes("D:principal", ns);
				if (tmpNodes.Count == 1 && tmpNodes[0] is SBXMLCore.TElXMLDOMElement)
					Principal = (tmpNodes[0] as SBXMLCore.TElXMLDOMElement);
				else
				{
					object TempObj = tmpNodes;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					tmpNodes = (SBXMLCore.TElXMLNodeSet)TempObj;
					tmpNodes = Element.SelectNodes("D:invert", ns);
					if (tmpNodes.Count == 1 && tmpNodes[0] is SBXMLCore.TElXMLDOMElement)
					{
						Principal = SBXMLUtils.__Global.FindChildElementByLocalName((tmpNodes[0] as SBXMLCore.TElXMLDOMElement), "principal");
						FInvert = true;
					}
					else
						throw new EElWebDAVServerError("Invalid XML structure");
				}

				// Grant is looked for first and deny only when no grant exists, so an element with
				// both loads only the grant privileges.
				Priv = SBXMLUtils.__Global.FindChildElementByLocalName(Element, "grant");
				if (Priv == null)
				{
					Priv = SBXMLUtils.__Global.FindChildElementByLocalName(Element, "deny");
					isDeny = Priv != null;
				}

				if (Priv == null)
					throw new EElWebDAVServerError("Invalid XML structure");

				privNs = new SBXMLCore.TElXMLNamespaceMap();
				try
				{
					privNs.AddNamespace("D", "DAV:");
					// At least one privilege is required; each must wrap exactly one element, and
					// StrToPrivilege maps that element's namespace and local name to a value OR-ed
					// into FDeny or FGrant.
					privs = Priv.SelectNodes("D:privilege", privNs);
					if (privs.Count == 0)
						throw new EElWebDAVServerError("Invalid XML structure");

					{
						int stop = privs.Count - 1;
						i = 0;
						if (i <= stop)
						{
							stop++;
							do
							{
								TmpEl = SBWebDAVCommon.__Global.SingleChildElement((privs[i] as SBXMLCore.TElXMLDOMElement));
								if (TmpEl == null)
									throw new EElWebDAVServerError("Invalid XML structure");

								priv = SBWebDAVCommon.__Global.StrToPrivilege(TmpEl.NamespaceURI, TmpEl.LocalName);
								if (isDeny)
									FDeny |= priv;
								else
									FGrant |= priv;
								i++;
							}
							while (i != stop);
						}
					}
				}
				finally
				{
					// Runs on success and on any throw above, so the privilege node set and its
					// namespace map are freed in both cases.
					object TempObj2 = privs;
					SBUtils.__Global.FreeAndNil(ref TempObj2);
					privs = (SBXMLCore.TElXMLNodeSet)TempObj2;
					object TempObj3 = privNs;
					SBUtils.__Global.FreeAndNil(ref TempObj3);
					privNs = (SBXMLCore.TElXMLNamespaceMap)TempObj3;
				}

				// The principal kind is the first child found in the order href, all,
				// authenticated, unauthenticated, property, self; if none is present PrincipalType
				// keeps its previous value.
				Priv = SBXMLUtils.__Global.FindChildElementByLocalName(Principal, "href");
				if (Priv != null)
				{
					FPrincipalType = TSBPrincipalType.wptHref;
					FValue = Priv.TextContent;
					return;
				}

				Priv = SBXMLUtils.__Global.FindChildElementByLocalName(Principal, "all");
				if (Priv != null)
				{
					FPrincipalType = TSBPrincipalType.wptAll;
					return;
				}

				Priv = SBXMLUtils.__Global.FindChildElementByLocalName(Principal, "authenticated");
				if (Priv != null)
				{
					FPrincipalType = TSBPrincipalType.wptAuthenticated;
					return;
				}

				Priv = SBXMLUtils.__Global.FindChildElementByLocalName(Principal, "unauthenticated");
				if (Priv != null)
				{
					FPrincipalType = TSBPrincipalType.wptUnauthenticated;
					return;
				}

				// For a property principal, FValue takes the text and FProperty is built from the
				// single child element; local names owner and group narrow the type regardless of
				// that child's namespace.
				Priv = SBXMLUtils.__Global.FindChildElementByLocalName(Principal, "property");
				if (Priv != null)
				{
					FPrincipalType = TSBPrincipalType.wptProperty;
					FValue = Priv.TextContent;
					TmpEl = SBWebDAVCommon.__Global.SingleChildElement(Priv);
					if (TmpEl != null)
						FProperty = new TElWebDAVPropertyInfo(TmpEl.NamespaceURI, TmpEl.LocalName, "");

					if (FProperty != null)
					{
						if (SBStrUtils.__Global.StringEquals(FProperty.Name, "owner"))
							FPrincipalType = TSBPrincipalType.wptPropertyOwner;
						else
						{
							if (SBStrUtils.__Global.StringEquals(FProperty.Name, "group"))
								FPrincipalType = TSBPrincipalType.wptPropertyGroup;
						}
					}
					return;
				}

				Priv = SBXMLUtils.__Global.FindChildElementByLocalName(Principal, "self");
				if (Priv != null)
				{
					FPrincipalType = TSBPrincipalType.wptSelf;
					return;
				}
			}
			finally
			{
				// Also runs after each early return above, freeing the last node set and the
				// namespace map.
				object TempObj5 = tmpNodes;
				SBUtils.__Global.FreeAndNil(ref TempObj5);
				tmpNodes = (SBXMLCore.TElXMLNodeSet)TempObj5;
				object TempObj6 = ns;
				SBUtils.__Global.FreeAndNil(ref TempObj6);
				ns = (SBXMLCore.TElXMLNamespaceMap)TempObj6;
			}
		}
		
		/// <summary>
		/// Output order is principal (inside invert when set), then grant or deny, then protected,
		/// then inherited with its href.
		/// </summary>
		public void SaveToXML(SBXMLCore.TElXMLDOMElement Element) 
		{
			SBXMLCore.TElXMLDOMDocument Doc = null;
			SBXMLCore.TElXMLDOMElement Priv = null;
			SBXMLCore.TElXMLDOMElement Principal = null;
			SBXMLCore.TElXMLDOMElement PrivEl = null;
			
			short[] privs = null;
			int i = 0;

			Doc = Element.OwnerDocument;
			if (FInvert)
			{
				Priv = Doc.CreateElementNS("DAV:", "invert");
				Principal = Doc.CreateElementNS("DAV:", "principal");
				Priv.AppendChild(Principal);
				Element.AppendChild(Priv);
			}
			else
			{
				Principal = Doc.CreateElementNS("DAV:", "principal");
				Element.AppendChild(Principal);
			}

			// PrincipalType wptNone or any unlisted value leaves the principal element empty.
			switch (FPrincipalType)
			{
				default:
				{
					break;
				}

				case TSBPrincipalType.wptHref:
				{
					Priv = Doc.CreateElementNS("DAV:", "href");
					Priv.TextContent = FValue;
					Principal.AppendChild(Priv);
					break;
				}

				case TSBPrincipalType.wptAll:
				{
					Priv = Doc.CreateElementNS("DAV:", "all");
					Principal.AppendChild(Priv);
					break;
				}

				case TSBPrincipalType.wptAuthenticated:
				{
					Priv = Doc.CreateElementNS("DAV:", "authenticated");
					Principal.AppendChild(Priv);
					break;
				}

				case TSBPrincipalType.wptUnauthenticated:
				{
					Priv = Doc.CreateElementNS("DAV:", "unauthenticated");
					Principal.AppendChild(Priv);
					break;
				}

				case TSBPrincipalType.wptProperty:
				{
					Priv = Doc.CreateElementNS("DAV:", "property");
					Principal.AppendChild(Priv);
					// The generic property case dereferences FProperty, so it must be non-null and
					// supplies the child's namespace and name.
					PrivEl = Doc.CreateElementNS(FProperty.NS, FProperty.Name);
					Priv.AppendChild(PrivEl);
					break;
				}

				case TSBPrincipalType.wptPropertyOwner:
				{	
					Priv = Doc.CreateElementNS("DAV:", "property");
					Principal.AppendChild(Priv);
					PrivEl = Doc.CreateElementNS("DAV:", "owner");
					Priv.AppendChild(PrivEl);
					break;
				}

				case TSBPrincipalType.wptPropertyGroup:
				{
					Priv = Doc.CreateElementNS("DAV:", "property");
					Principal.AppendChild(Priv);
					PrivEl = Doc.CreateElementNS("DAV:", "group");
					Priv.AppendChild(PrivEl);
					break;
				}

				case TSBPrincipalType.wptSelf:
				{
					Priv = Doc.CreateElementNS("DAV:", "self");
					Principal.AppendChild(Priv);
					break;
				}
			}

			// Only one block is written: grant when FGrant is positive, otherwise deny, so an
			// entry with both masks set saves only its grant.
			if (FGrant > 0)
			{
				// PrivilegesArray turns the mask into privilege values; the grant element is
				// created only when that array is non-empty, and each value becomes a privilege
				// element wrapping an element named by PrivilegeToStr.
				privs = SBWebDAVCommon.__Global.PrivilegesArray(FGrant, true, true, true);
				int TempVar0;
				if (privs != null)
					TempVar0 = privs.Length;
				else
					TempVar0 = 0;
				if (TempVar0 > 0)
				{
					Priv = Doc.CreateElementNS("DAV:", "grant");
					Element.AppendChild(Priv);
				}

				if (privs != null)
				{
					for (i = 0; i <= (privs.Length - 1); i++)
					{
						PrivEl = Doc.CreateElementNS("DAV:", "privilege");
						Priv.AppendChild(PrivEl);
						// Principal is reused here as a scratch variable; the real principal
						// element was already appended above.
						Principal = Doc.CreateElementNS("DAV:", SBWebDAVCommon.__Global.PrivilegeToStr(privs[i]));
						PrivEl.AppendChild(Principal);
					}
				}
			}
			else
			{
				privs = SBWebDAVCommon.__Global.PrivilegesArray(FDeny, true, true, true);
				int TempVar1;
				if (privs != null)
					TempVar1 = privs.Length;
				else
					TempVar1 = 0;
				if (TempVar1 > 0)
				{
					Priv = Doc.CreateElementNS("DAV:", "deny");
					Element.AppendChild(Priv);
				}

				if (privs != null)
				{
					for (i = 0; i <= (privs.Length - 1); i++)
					{
						PrivEl = Doc.CreateElementNS("DAV:", "privilege");
						Priv.AppendChild(PrivEl);
						Principal = Doc.CreateElementNS("DAV:", SBWebDAVCommon.__Global.PrivilegeToStr(privs[i]));
						PrivEl.AppendChild(Principal);
					}
				}
			}

			if (FProtected)
			{
				Priv = Doc.CreateElementNS("DAV:", "protected");
				Element.AppendChild(Priv);
			}

			// Inherited is written with an href child holding FInheritedHref, matching what
			// LoadFromXML reads back.
			if (FInherited)
			{
				Priv = Doc.CreateElementNS("DAV:", "inherited");
				Element.AppendChild(Priv);
				PrivEl = Doc.CreateElementNS("DAV:", "href");
				PrivEl.TextContent = FInheritedHref;
				Priv.AppendChild(PrivEl);
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNoDump)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVCommon", "SBWebDAVCommon", "TElWebDAVACE", "SaveToXML", "Element: " + Element.InnerXML);
		}
		
		public TSBPrincipalType PrincipalType
		{
			get
			{
				return FPrincipalType;
			}
			
			set
			{
				FPrincipalType = value;
			}
		}
		
		public string Value
		{
			get
			{
				return FValue;
			}
			
			set
			{
				FValue = value;
			}
		}

		public TElWebDAVPropertyInfo _Property
		{
			get
			{
				return FProperty;
			}
			
			set
			{
				FProperty = value;
			}
		}

		public bool Invert
		{
			get
			{
				return FInvert;
			}
			
			set
			{
				FInvert = value;
			}
		}
		
		public bool _Protected
		{
			get
			{
				return FProtected;
			}
			
			set
			{
				FProtected = value;
			}
		}
		
		public bool _Inherited
		{
			get
			{
				return FInherited;
			}
			
			set
			{
				FInherited = value;
			}
		}
		
		public string InheritedHref
		{
			get
			{
				return FInheritedHref;
			}
			
			set
			{
				FInheritedHref = value;
			}
		}
		
		public short Grant
		{
			get
			{
				return FGrant;
			}
			
			set
			{
				FGrant = value;
			}
		}

		public short Deny
		{
			get
			{
				return FDeny;
			}
			
			set
			{
				FDeny = value;
			}
		}

		private TSBPrincipalType FPrincipalType;
		/// <summary>
		/// Href text for href principals, or the property element's text for property principals.
		/// </summary>
		private string FValue;
		private TElWebDAVPropertyInfo FProperty;
		private bool FInvert;
		private bool FProtected;
		private bool FInherited;
		private string FInheritedHref;
		/// <summary>
		/// Privileges OR-ed together from StrToPrivilege results; SaveToXML writes this block only
		/// when the value is positive.
		/// </summary>
		private short FGrant;
		private short FDeny;
	}
}
