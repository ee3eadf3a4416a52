/*
 * Models one XMLDSig signature, or an EBICS-style AuthSignature element, and converts it to and
 * from a DOM element. LoadFromXML clears the object and classifies the root element into a
 * compliance value. It then loads SignedInfo, SignatureValue and KeyInfo, and pulls XAdES
 * QualifyingProperties or QualifyingPropertiesReference elements out of the ds:Object children.
 * SaveToXML picks the root element from the compliance value and appends SignatureValue, KeyInfo,
 * a generated Object holding the qualifying properties, and the remaining Objects; it inserts
 * SignedInfo at the front only after all of that. While saving, SetSignaturePropertiesReference
 * builds the SignedInfo reference to SignedProperties if none exists yet, and two ownership flags
 * decide whether Clear, Destroy and the setters free the qualifying-property objects.
 */
using System;
using System.Linq;
using SBXMLSec;
using SBXMLCore;
using SBXMLUtils;
using SBXMLDefs;
using SBXMLTransform;
using SBCryptoProv;
using SBTSPClient;
using SBX509;
using SBTSPCommon;
using SBBlackbox;
using SBAsn1;
using SBUtils;
using SBConstants;
using SBRandom;
using SBXMLAdES;
using SBUtilsCore;
using SBHandleList;

namespace SBXMLSig
{
	/// <summary>
	/// <para>Represents a single XMLDSig signature.</para>
	/// </summary>
	public class TElXMLSignature : TElXMLCustomElement, IDisposable
	{
		
		/// <summary>
		/// Value of the signature's Id attribute. When empty, no Id is written on save, and
		/// SetSignaturePropertiesReference generates a random one if qualifying properties need a
		/// target.
		/// </summary>
		protected internal string FID;
		
		/// <summary>
		/// Created on first access through KeyInfo, so it may stay null; SaveToXML skips it when
		/// null or empty.
		/// </summary>
		protected internal TElXMLKeyInfo FKeyInfo;
		
		protected internal TElXMLSignedInfo FSignedInfo;
		
		protected internal TElXMLSignatureValue FSignatureValue;
		
		/// <summary>
		/// Created on first access through Objects; while loading it receives only Objects still
		/// non-empty after qualifying properties were taken out of them.
		/// </summary>
		protected internal TElXMLObjectList FObjects;
		
		protected internal string FSignaturePrefix;
		
		/// <summary>
		/// 0 writes a plain Signature element; 1 to 4 select AuthSignature, with 2, 3 and 4 tied to
		/// the H003, H004 and H005 namespaces and 1 taking any EBICS namespace from the target
		/// document.
		/// </summary>
		protected internal short FSignatureCompliance;
		
		/// <summary>
		/// Handed to KeyInfo only at the moment GetKeyInfo creates it; changing it later does not
		/// reach an existing KeyInfo.
		/// </summary>
		protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
		
		/// <summary>
		/// <para>Refers to the signature's QualifyingProperties element.</para>
		/// </summary>
		protected internal TElXMLQualifyingProperties FQualifyingProperties;
		
		/// <summary>
		/// <para>Indicates the qualifying properties references elements. </para>
		/// </summary>
		protected internal TElXMLQualifyingPropertiesReferenceList FQualifyingPropertiesReferences;
		
		/// <summary>
		/// True when this object created FQualifyingProperties and must free it in Clear, Destroy
		/// or the setter; false for instances assigned from outside.
		/// </summary>
		protected internal bool FOwnQualifyingProperties;
		
		/// <summary>
		/// True while the list is the one made by the constructor; assigning another list through
		/// the setter turns it off, and Clear leaves it unchanged.
		/// </summary>
		protected internal bool FOwnQualifyingPropertiesReferences;
		
		/// <summary>
		/// Lazily creates KeyInfo, so signatures without one keep a null field, which IsEmpty and
		/// SaveToXML treat as absent.
		/// </summary>
		protected internal TElXMLKeyInfo GetKeyInfo()
		{
			if (FKeyInfo == null)
			{
				FKeyInfo = new TElXMLKeyInfo();
				FKeyInfo.CryptoProviderManager = FCryptoProviderManager;
			}
			return FKeyInfo;
		}
		
		protected internal TElXMLObjectList GetObjects()
		{
			if (FObjects == null)
			{
				FObjects = new TElXMLObjectList();
			}
			return FObjects;
		}
		
		/// <summary>
		/// Creates an owned instance on first read; once it exists, SaveToXML writes an Object
		/// element for qualifying properties, so merely reading the QualifyingProperties property
		/// changes the saved output.
		/// </summary>
		protected internal TElXMLQualifyingProperties GetQualifyingProperties()
		{
			if (FQualifyingProperties == null)
			{
				FQualifyingProperties = new TElXMLQualifyingProperties(3);
				FOwnQualifyingProperties = true;
			}
			return FQualifyingProperties;
		}
		
		/// <summary>
		/// <para>Sets the SignedInfo Reference element pointing to the signature's SignatureProperties element.</para>
		/// </summary>
		protected internal void SetSignaturePropertiesReference()
		{
			TElXMLSignature s = this;
			string t = null;
			// With neither own qualifying properties nor any reference entries there is nothing to
			// point at, and FSigPropRef is left as it was.
			if (FQualifyingProperties == null && (FQualifyingPropertiesReferences == null ? true : (FQualifyingPropertiesReferences.Count == 0)))
				return;
			int i;
			bool found = false;
			// The own QualifyingProperties counts as a SignedProperties source unless its
			// XAdESVersion is 1 and its SignedProperties is empty; the same test chooses the
			// branch when the reference is built below.
			if (FQualifyingProperties != null && ((FQualifyingProperties.XAdESVersion != 1) || (!FQualifyingProperties.SignedProperties.IsEmpty())))
				found = true;
			// Exactly one SignedProperties source is allowed across the own properties and all
			// reference entries: a second one throws 725788 and none throws 725789. For example,
			// qualifying own properties plus one reference holding a SignedProperties child gives
			// the first error.
			if (FQualifyingPropertiesReferences != null)
				for (i = 0; i < FQualifyingPropertiesReferences.Count; i++)
					if (FQualifyingPropertiesReferences[i].QualifyingProperties != null && SBXMLUtils.__Global.FindChildElementByLocalName(FQualifyingPropertiesReferences[i].QualifyingProperties, "SignedProperties") != null)
					{
						if (found)
							throw new EElXMLSecurityError(725788, "SignatureProperties element exist in more than one QualifyingProperties.");
						found = true;
					}
			if (!found)
				throw new EElXMLSecurityError(725789, "SignatureProperties element doesn't exist in QualifyingProperties.");
			// A non-empty own QualifyingProperties gets a Target pointing back at this signature.
			// If the Id is missing, a random value such as 12345 gives Id Signature-12345 and
			// Target #Signature-12345, and the Id is also written to an existing element; an
			// already set Target is kept.
			if (FQualifyingProperties != null && (!FQualifyingProperties.IsEmpty()))
			{
				if (string.IsNullOrEmpty(FID))
				{
					FID = "Signature-" + SBStrUtils.__Global.IntToStr((long)((ulong)SBRandom.__Global.SBRndGenerate(2147483647u)));
					if (FXMLElement != null)
						FXMLElement["Id"] = FID;
				}
				if (string.IsNullOrEmpty(FQualifyingProperties.Target))
					FQualifyingProperties.Target = "#" + FID;
			}
		    try
		    {
			    var reference = new  TElXMLReference();
			    // Own properties take priority: the reference URI names the SignedProperties ID,
			    // generating SignedProperties-N when unset, and RefType follows the XAdES version.
			    if (FQualifyingProperties != null && (FQualifyingProperties.XAdESVersion != 1 || (!FQualifyingProperties.SignedProperties.IsEmpty())))
			    {
				    t = FQualifyingProperties.SignedProperties.ID;
				    if (string.IsNullOrEmpty(t))
				    {
					    t = "SignedProperties-" + SBStrUtils.__Global.IntToStr((long)((ulong)SBRandom.__Global.SBRndGenerate(2147483647u)));
					    FQualifyingProperties.SignedProperties.ID = t;
				    }
				    reference.RefType = SBXMLAdES.__Global.GetXAdESReferenceType(FQualifyingProperties.XAdESVersion);
				    reference.URI = "#" + t;
			    }
			    else
			    {
				    // Otherwise the first reference entry whose QualifyingProperties has a
				    // SignedProperties child is used. URINode holds that element directly, and an
				    // Id attribute is added to it if missing so the URI can name it.
				    if (FQualifyingPropertiesReferences != null)
					    for (i = 0; i < FQualifyingPropertiesReferences.Count; i++)
						    if (FQualifyingPropertiesReferences[i].QualifyingProperties != null)
						    {
							    reference.RefType = SBXMLAdES.__Global.GetXAdESReferenceType(SBXMLAdES.__Global.GetXAdESVersion(FQualifyingPropertiesReferences[i].QualifyingProperties.NamespaceURI));
							    reference.URINode = SBXMLUtils.__Global.FindChildElementByLocalName(FQualifyingPropertiesReferences[i].QualifyingProperties, "SignedProperties");
							    if (reference.URINode != null)
							    {
								    t = (reference.URINode as TElXMLDOMElement)["Id"];
								    if (string.IsNullOrEmpty(t))
								    {
									    t = "SignedProperties-" + SBStrUtils.__Global.IntToStr((long)((ulong)SBRandom.__Global.SBRndGenerate(2147483647u)));
									    (reference.URINode as TElXMLDOMElement)["Id"] = t;
								    }
								    reference.URI = "#" + t;
								    break;
							    }
						    }
			    }
			    // Replaces any earlier reference in SignedInfo; SaveToXML calls this method only
			    // when none is set.
			    s.SignedInfo.FSigPropRef = reference;
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref t);
			}
		}
		
		/// <summary>
		/// Assigning the current instance does nothing. Otherwise an owned instance is freed first,
		/// and the new value is stored without ownership, so the caller remains responsible for
		/// freeing it.
		/// </summary>
		protected internal void SetQualifyingProperties(TElXMLQualifyingProperties Value)
		{
			if ((object)Value == (object)FQualifyingProperties)
				return;
			if (FOwnQualifyingProperties)
			{
				object TempObj = FQualifyingProperties;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FQualifyingProperties = (TElXMLQualifyingProperties)TempObj;
			}
			FOwnQualifyingProperties = false;
			FQualifyingProperties = Value;
		}
		
		/// <summary>
		/// Same ownership rule as SetQualifyingProperties, applied to the reference list: after an
		/// assignment, Destroy only drops the list, and Clear empties the caller's list in place.
		/// </summary>
		protected internal void SetQualifyingPropertiesReferences(TElXMLQualifyingPropertiesReferenceList Value)
		{
			if ((object)Value == (object)FQualifyingPropertiesReferences)
				return;
			if (FOwnQualifyingPropertiesReferences)
			{
				object TempObj = FQualifyingPropertiesReferences;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FQualifyingPropertiesReferences = (TElXMLQualifyingPropertiesReferenceList)TempObj;
			}
			FOwnQualifyingPropertiesReferences = false;
			FQualifyingPropertiesReferences = Value;
		}
		
		/// <summary>
		/// SignedInfo, SignatureValue and an owned empty reference list exist from construction;
		/// KeyInfo, Objects and QualifyingProperties start null and are created on demand.
		/// </summary>
		public TElXMLSignature() : base()
		{
			FSignedInfo = new TElXMLSignedInfo();
			FSignatureValue = new TElXMLSignatureValue();
			FQualifyingProperties = null;
			FOwnQualifyingProperties = false;
			FQualifyingPropertiesReferences = new TElXMLQualifyingPropertiesReferenceList();
			FOwnQualifyingPropertiesReferences = true;
			FSignaturePrefix = "ds";
			FSignatureCompliance = 0;
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FKeyInfo = null;
			FObjects = null;
			FCryptoProviderManager = null;
		}
		
		/// <summary>
		/// <para>Destructs the object instance.</para>
		/// </summary>
		public override void Destroy()
		{
			// Frees each owned member; qualifying-property objects assigned from outside are only
			// unlinked, leaving their lifetime to the caller.
			object TempObj = FKeyInfo;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FKeyInfo = (TElXMLKeyInfo)TempObj;
			TempObj = FObjects;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FObjects = (TElXMLObjectList)TempObj;
			TempObj = FSignatureValue;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FSignatureValue = (TElXMLSignatureValue)TempObj;
			TempObj = FSignedInfo;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FSignedInfo = (TElXMLSignedInfo)TempObj;
			if (FOwnQualifyingProperties)
			{
				TempObj = FQualifyingProperties;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FQualifyingProperties = (TElXMLQualifyingProperties)TempObj;
			}
			else
				FQualifyingProperties = null;
			if (FOwnQualifyingPropertiesReferences)
			{
				TempObj = FQualifyingPropertiesReferences;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FQualifyingPropertiesReferences = (TElXMLQualifyingPropertiesReferenceList)TempObj;
			}
			else
				FQualifyingPropertiesReferences = null;
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FSignaturePrefix);
			base.Destroy();
		}
		
		/// <summary>
		/// <para>Clears the internal state of the object instance.</para>
		/// </summary>
		public override void Clear()
		{
			// Returns to the state LoadFromXML expects: KeyInfo and Objects go back to null,
			// SignedInfo and SignatureValue are cleared in place, owned qualifying properties are
			// freed and assigned ones dropped.
			base.Clear();
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FSignedInfo.Clear();
			FSignatureValue.Clear();
			FSignatureCompliance = 0;
			object TempObj = FKeyInfo;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FKeyInfo = (TElXMLKeyInfo)TempObj;
			TempObj = FObjects;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FObjects = (TElXMLObjectList)TempObj;
			if (FOwnQualifyingProperties)
			{
				TempObj = FQualifyingProperties;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FQualifyingProperties = (TElXMLQualifyingProperties)TempObj;
			}
			else
				FQualifyingProperties = null;
			FOwnQualifyingProperties = false;
			// The reference list is emptied rather than freed, so LoadFromXML can still read its
			// Count afterwards.
			if (FQualifyingPropertiesReferences != null)
				FQualifyingPropertiesReferences.Clear();
		}
		
		/// <summary>
		/// <para>Indicates whether the signature is empty.</para>
		/// </summary>
		/// <returns>True if the signature is empty, false otherwise.</returns>
		public bool IsEmpty()
		{
			// Ignores qualifying properties, the reference list, the prefix and the compliance
			// value, so a signature holding only qualifying properties still reports empty; null
			// KeyInfo, SignatureValue or Objects count as empty.
			return string.IsNullOrEmpty(FID) && (FKeyInfo == null ? true : FKeyInfo.IsEmpty()) && FSignedInfo.IsEmpty() && (FSignatureValue == null ? true : FSignatureValue.IsEmpty()) && (FObjects == null ? true : (FObjects.Count == 0));
		}
		
		/// <summary>
		/// <para>Loads the signature from the specified XML element.</para>
		/// </summary>
		/// <param name="Element">The element to load the signature from.</param>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLSignature y = this;
			int i;
			TElXMLDOMNode node;
			TElXMLObject o;
			object TempObj;
			// Clear runs before the null check, so a null Element still leaves the object reset
			// when the exception is thrown.
			Clear();
			if (Element == null)
				throw new EElXMLSecurityError(725006, "No XML element available.");
			FSignatureCompliance = 0;
			// Signature is accepted with either the XMLDSig namespace or the ds prefix.
			// AuthSignature is mapped by namespace, and the three exact matches come before the
			// generic EBICS prefix test because the H004 and H005 names also start with that
			// prefix and would otherwise get 1.
			if ((Element.LocalName != "Signature") || ((Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#") && (Element.Prefix != "ds")))
			{
				if (Element.LocalName == "AuthSignature")
				{
					if (Element.NamespaceURI == "http://www.ebics.org/H003")
						FSignatureCompliance = 2;
					else
						if (Element.NamespaceURI == "urn:org:ebics:H004")
							FSignatureCompliance = 3;
						else
							if (Element.NamespaceURI == "urn:org:ebics:H005")
								FSignatureCompliance = 4;
							else
								if (SBStrUtils.__Global.StringStartsWith(Element.NamespaceURI, "urn:org:ebics:"))
									FSignatureCompliance = 1;
								else
									throw new EElXMLSecurityError(725009, "Invalid XML element.");
				}
				else
					throw new EElXMLSecurityError(725009, "Invalid XML element.");
			}
			// Keeps the source element; SetSignaturePropertiesReference may later write a
			// generated Id onto it.
			FXMLElement = Element;
			FID = Element["Id"];
			// Missing SignedInfo, SignatureValue or KeyInfo children are not errors: those members
			// stay cleared, and KeyInfo is only created when its element is present.
			TElXMLDOMElement siElement = SBXMLSec.__Global.FindChildElementSig(Element, "SignedInfo");
			if (siElement != null)
				y.SignedInfo.LoadFromXML(siElement);
			siElement = SBXMLSec.__Global.FindChildElementSig(Element, "SignatureValue");
			if (siElement != null)
				y.SignatureValue.LoadFromXML(siElement);
			siElement = SBXMLSec.__Global.FindChildElementSig(Element, "KeyInfo");
			if (siElement != null)
				y.KeyInfo.LoadFromXML(siElement);
			node = Element.FirstChild;
			while (node != null)
			{
				// Node type 1 is the DOM element node type; each such child named Object, in the
				// XMLDSig namespace or with the ds prefix, becomes a TElXMLObject.
				if (((node.NodeType == 1) && (node.LocalName == "Object")) && ((node.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#") || (node.Prefix == "ds")))
				{
					o = new TElXMLObject();
					try
					{
						o.LoadFromXML(node as TElXMLDOMElement);
						TElXMLDOMNode nextChild = node.FirstChild;
						// Qualifying properties are extracted only while none have been found, so
						// once one Object yields them or a reference entry, later Objects are kept
						// untouched.
						if ((FQualifyingProperties == null) && (FQualifyingPropertiesReferences.Count == 0))
							for (i = 0; i < o.DataList.Count; i++)
							{
								TElXMLQualifyingPropertiesReference elr;
								bool deleteNode;
								if (o.DataList[i] is TElXMLDOMElement)
								{
									siElement = o.DataList[i] as TElXMLDOMElement;
									
									// Each DataList element is paired with the next child of the
									// Object element that has the same local name and namespace,
									// scanning on from the previous match. Repeated names
									// therefore pair up in document order, and entries without a
									// match are skipped.
									var child = nextChild;
										
										while (child != null && (child.LocalName != siElement.LocalName || child.NamespaceURI != siElement.NamespaceURI))
										{
											child = child.NextSibling;
										}
										
									if (child == null || (!(child is TElXMLDOMElement)))
									{
										continue;
									}
									
									nextChild = child.NextSibling;
									siElement = (TElXMLDOMElement)child;
									deleteNode = false;
									// A QualifyingProperties element in any of the three XAdES
									// namespaces is loaded from the matched child, using a version
									// derived from its namespace, and becomes owned. A second one
									// while the first is non-empty throws 725787.
									if ((!(!((siElement.NamespaceURI == "http://uri.etsi.org/01903/v1.1.1#") || (siElement.NamespaceURI == "http://uri.etsi.org/01903/v1.2.2#") || (siElement.NamespaceURI == "http://uri.etsi.org/01903/v1.3.2#"))) && (siElement.LocalName == "QualifyingProperties")))
									{
										if ((FQualifyingProperties != null) && (!FQualifyingProperties.IsEmpty()))
											throw new EElXMLSecurityError(725787, "Too many QualifyingProperties elements.");
										FQualifyingProperties = new TElXMLQualifyingProperties(SBXMLAdES.__Global.GetXAdESVersion(siElement.NamespaceURI));
										FOwnQualifyingProperties = true;
										y.QualifyingProperties.LoadFromXML(siElement);
										deleteNode = true;
									}
									else
										if ((!(!((siElement.NamespaceURI == "http://uri.etsi.org/01903/v1.1.1#") || (siElement.NamespaceURI == "http://uri.etsi.org/01903/v1.2.2#") || (siElement.NamespaceURI == "http://uri.etsi.org/01903/v1.3.2#"))) && (siElement.LocalName == "QualifyingPropertiesReference")))
										{
											// If loading the reference entry fails, it is freed
											// before the exception propagates, so the list never
											// receives a partly loaded item.
											elr = new TElXMLQualifyingPropertiesReference(SBXMLAdES.__Global.GetXAdESVersion(siElement.NamespaceURI));
											try
											{
												elr.LoadFromXML(siElement);
												FQualifyingPropertiesReferences.Add(elr);
												deleteNode = true;
											}
											catch (Exception)
											{
												TempObj = elr;
												SBUtils.__Global.FreeAndNil(ref TempObj);
												elr = (TElXMLQualifyingPropertiesReference)TempObj;
												throw;
											}
										}
									// Extracted entries are freed and removed from DataList; i is
									// decremented because RemoveAt shifts the following entry into
									// slot i.
									if (deleteNode)
									{
										siElement = o.DataList[i] as TElXMLDOMElement;
										siElement.Free();
										o.DataList[i] = null;
										o.DataList.RemoveAt(i);
										i--;
									}
								}
							}
						// An Object left empty, for example one that held only
						// QualifyingProperties, is freed instead of being stored in Objects.
						if (!o.IsEmpty())
							y.Objects.Add(o);
						else
						{
							TempObj = o;
							SBUtils.__Global.FreeAndNil(ref TempObj);
							o = (TElXMLObject)TempObj;
						}
					}
					catch (Exception)
					{
						// Any failure frees the Object being loaded; Objects added earlier in the
						// loop remain in the list.
						TempObj = o;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						o = (TElXMLObject)TempObj;
						throw;
					}
				}
				node = node.NextSibling;
			}
		}
		
		/// <summary>
		/// <para>Saves the signature to an XML element.</para>
		/// </summary>
		/// <param name="Document">The document to create the XML element in.</param>
		/// <param name="Formatter">The formatter to use.</param>
		/// <returns>The saved element.</returns>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLSignature s = this;
			if (Document == null)
				throw new EElXMLSecurityError(725002, "No XML document available.");
			TElXMLDOMElement result;
			string ns;
			TElXMLDOMElement docEl;
			int i;
			// Compliance 1 reuses the document element's namespace when it is an EBICS one, so a
			// root in the H004 namespace yields AuthSignature in that namespace. Without a root
			// element, or with another namespace, it falls back to H003; values outside 1 to 4
			// give a plain Signature.
			if (FSignatureCompliance == 1)
			{
				result = null;
				docEl = Document.DocumentElement;
				if (docEl != null)
				{
					ns = docEl.NamespaceURI;
					if ((ns == "http://www.ebics.org/H003") || (ns == "urn:org:ebics:H004") || (ns == "urn:org:ebics:H005") || SBStrUtils.__Global.StringStartsWith(ns, "urn:org:ebics:"))
						result = Document.CreateElementNS(ns, "AuthSignature");
				}
				if (result == null)
					result = Document.CreateElementNS("http://www.ebics.org/H003", "AuthSignature");
			}
			else
				if (FSignatureCompliance == 2)
					result = Document.CreateElementNS("http://www.ebics.org/H003", "AuthSignature");
				else
					if (FSignatureCompliance == 3)
						result = Document.CreateElementNS("urn:org:ebics:H004", "AuthSignature");
					else
						if (FSignatureCompliance == 4)
							result = Document.CreateElementNS("urn:org:ebics:H005", "AuthSignature");
						else
							result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Signature");
			FXMLElement = result;
			SBXMLUtils.__Global.AddPrefixes(result, FSignaturePrefix, "http://www.w3.org/2000/09/xmldsig#");
			if (!string.IsNullOrEmpty(FID))
				result["Id"] = FID;
			try
			{
				// SignatureValue is always appended, even when empty. SignedInfo is added last at
				// the front, so the reference set up below is final when SignedInfo is written.
				TElXMLCustomFormatter.AppendElement(Formatter, result, FSignatureValue, Document);
				if ((FKeyInfo != null) && (!FKeyInfo.IsEmpty()))
					TElXMLCustomFormatter.AppendElement(Formatter, result, FKeyInfo, Document);
				// Runs whenever own qualifying properties exist, even an empty instance, or the
				// reference list has entries. Building the reference can throw when no
				// SignedProperties source exists, and the catch below then frees result.
				if ((FQualifyingProperties != null) || ((FQualifyingPropertiesReferences != null) && (FQualifyingPropertiesReferences.Count > 0)))
				{
					if (s.SignedInfo.FSigPropRef == null)
						s.SetSignaturePropertiesReference();
					// All qualifying properties and reference entries share one new Object
					// element, which is attached to result only after its children are appended
					// between Push and Pop.
					TElXMLDOMElement objEl = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Object");
					TElXMLCustomFormatter.Push(Formatter, result);
					if ((FQualifyingProperties != null) && (!FQualifyingProperties.IsEmpty()))
						TElXMLCustomFormatter.AppendElement(Formatter, objEl, FQualifyingProperties, Document);
					if (FQualifyingPropertiesReferences != null)
						for (i = 0; i < FQualifyingPropertiesReferences.Count; i++)
							TElXMLCustomFormatter.AppendElement(Formatter, objEl, FQualifyingPropertiesReferences[i], Document);
					TElXMLCustomFormatter.Pop(Formatter);
					TElXMLCustomFormatter.AppendElement(Formatter, result, objEl);
					// Once SignedProperties has been written, the SignedInfo reference is pointed
					// at that node and its URIData emptied, so the reference targets the element
					// being written.
					if ((FQualifyingProperties != null) && (!FQualifyingProperties.IsEmpty()))
					{
						TElXMLDOMElement sigPropEl = FQualifyingProperties.SignedProperties.XMLElement;
						if (sigPropEl != null)
						{
							FSignedInfo.FSigPropRef.URIData = SBUtils.__Global.EmptyArray();
							FSignedInfo.FSigPropRef.URINode = sigPropEl;
						}
					}
				}
				// Null or empty Objects are skipped.
				if (FObjects != null)
				{
					for (i = 0; i < FObjects.Count; i++)
						if (FObjects[i] != null && (!FObjects[i].IsEmpty()))
							TElXMLCustomFormatter.AppendElement(Formatter, result, FObjects[i], Document);
				}
				// Insert the SignedInfo element at the beginning.
				TElXMLCustomFormatter.InsertBefore(Formatter, result, result.FirstChild, FSignedInfo, Document);
			}
			catch (Exception)
			{
				// On failure the partly built root is freed before the exception propagates.
				object TempObj = result;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				result = (TElXMLDOMElement)TempObj;
				throw;
			}
			return result;
		}
		
		/// <summary>
		/// <para>Refers to the element ID.</para>
		/// </summary>
		public string ID
		{
			get	{ return FID; }
			set	{ FID = value; }
		}

		/// <summary>
		/// <para>Indicates the signature's SignedInfo element.</para>
		/// </summary>
		public TElXMLSignedInfo SignedInfo
		{
			get	{ return FSignedInfo; }
			set	{ FSignedInfo = value; }
		}

		/// <summary>
		/// <para>Indicates the signature value.</para>
		/// </summary>
		public TElXMLSignatureValue SignatureValue
		{
			get	{ return FSignatureValue; }
			set	{ FSignatureValue = value; }
		}

		/// <summary>
		/// <para>Indicates  the signature's KeyInfo element.</para>
		/// </summary>
		public TElXMLKeyInfo KeyInfo
		{
			get	{ return GetKeyInfo(); }
			// Assigning null makes the next read create a fresh KeyInfo through GetKeyInfo.
			set	{ FKeyInfo = value; }
		}

		/// <summary>
		/// <para>Indicates the signature's objects.</para>
		/// </summary>
		public TElXMLObjectList Objects
		{
			get	{ return GetObjects(); }
		}

		/// <summary>
		/// <para>Indicates the prefix to denote the XMLDSig element as.</para>
		/// </summary>
		public string SignaturePrefix
		{
			get	{ return FSignaturePrefix; }
			set	{ FSignaturePrefix = value; }
		}

		/// <summary>
		/// <para>Specifies the index compliance of the XML signature.</para>
		/// </summary>
		public short SignatureCompliance
		{
			// LoadFromXML overwrites this value from the element it reads.
			get	{ return FSignatureCompliance; }
			set	{ FSignatureCompliance = value; }
		}

		/// <summary>
		/// <para>Points to a custom crypto provider manager object.</para>
		/// </summary>
		public TElCustomCryptoProviderManager CryptoProviderManager
		{
			get	{ return FCryptoProviderManager; }
			set	{ FCryptoProviderManager = value; }
		}

		/// <summary>
		/// <para>Refers to the signature's QualifyingProperties element.</para>
		/// </summary>
		public TElXMLQualifyingProperties QualifyingProperties
		{
			// Reading creates an owned instance when none is set.
			get	{ return GetQualifyingProperties(); }
			set	{ SetQualifyingProperties(value); }
		}

		/// <summary>
		/// <para>Indicates the qualifying properties references elements. </para>
		/// </summary>
		public TElXMLQualifyingPropertiesReferenceList QualifyingPropertiesReferences
		{
			// Returns the field directly, so it is null after a caller assigns null; SaveToXML and
			// Clear check for that case.
			get	{ return FQualifyingPropertiesReferences; }
			set	{ SetQualifyingPropertiesReferences(value); }
		}
	}
}
