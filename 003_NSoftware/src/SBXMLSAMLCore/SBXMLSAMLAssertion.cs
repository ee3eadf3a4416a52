/*
 * Models a SAML assertion element. LoadFromXML reads an Assertion DOM element into typed fields
 * and child objects, and SaveToXML builds a new Assertion element from them, always in the SAML
 * 2.0 namespace. Loading accepts both SAML 2.0 and SAML 1.0 forms: for each child it tries the 2.0
 * namespace first, then the 1.0 one, and it also accepts the 1.0 AssertionID and Issuer
 * attributes. The assertion owns its child objects and statements. Cleanup frees them, and Clear
 * and Destroy call it. A TElSAMLSignatureHandler in FHandler is called after a Signature is read
 * and after the saved element is built.
 */
using SBDumper;
using SBLists;
using SBXMLCore;
using SBXMLSig;
using SBXMLUtils;
using System;
using System.Runtime.CompilerServices;

namespace SBXMLSAMLCore
{
	public class TElSAMLAssertionElement : TElSAMLAssertionType
	{
		/// <summary>
		/// Set to true when loading finds a Signature child. SaveToXML asks the handler to sign
		/// only when this is true.
		/// </summary>
		protected bool FSigned;
		/// <summary>
		/// Defaults to "2.0" in the constructor and in Cleanup. A Version attribute read by
		/// LoadFromXML replaces it.
		/// </summary>
		protected string FVersion;
		protected string FID;
		protected DateTime FIssueInstant;
		protected TElSAMLIssuerElement FIssuer;
		protected TElXMLSignature FSignature;
		protected TElSAMLSubjectElement FSubject;
		protected TElSAMLConditionsElement FConditions;
		protected TElSAMLAdviceElement FAdvice;
		/// <summary>
		/// Holds TElSAMLStatementAbstractType objects in the order they were read or added. Cleanup
		/// frees each of them.
		/// </summary>
		protected ArrayList FStatements;
		/// <summary>
		/// Frees each owned child and sets its field to null, then resets Signed and Version to
		/// their defaults. The FStatements list itself stays alive so the assertion can be loaded
		/// again; only Destroy frees it.
		/// </summary>
		private void Cleanup()
		{
			TElSAMLStatementAbstractType Statement;
			int i;
			// FreeAndNil takes a ref object, so each field goes through Obj, and the cast back
			// writes the null into the typed field.
			object Obj = FIssuer;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FIssuer = (TElSAMLIssuerElement)Obj;
			Obj = FSignature;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSignature = (TElXMLSignature)Obj;
			Obj = FSubject;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSubject = (TElSAMLSubjectElement)Obj;
			Obj = FConditions;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FConditions = (TElSAMLConditionsElement)Obj;
			Obj = FAdvice;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FAdvice = (TElSAMLAdviceElement)Obj;
			FSigned = false;
			FVersion = "2.0";
			SBUtils.__Global.ReleaseString(ref FID);
			// Each statement is freed before the list is cleared, because Clear only drops the
			// references.
			for (i = 0; i < FStatements.Count; i++)
			{
				Statement = (FStatements[i] as TElSAMLStatementAbstractType);
				Obj = Statement;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Statement = (TElSAMLStatementAbstractType)Obj;
			}
			FStatements.Clear();
		}

		/// <summary>
		/// An out-of-range index returns null instead of throwing. For example, index 3 in a list
		/// of 3 statements gives null.
		/// </summary>
		protected TElSAMLStatementAbstractType GetStatement(int Index)
		{
			TElSAMLStatementAbstractType result;
			if (Index >= 0 && Index < FStatements.Count)
			{
				result = ((FStatements[Index] as TElSAMLStatementAbstractType));
			}
			else
			{
				result = null;
			}
			return result;
		}

		protected int GetStatementCount()
		{
			int result = FStatements.Count;
			return result;
		}

		public TElSAMLAssertionElement() : base()
		{
			FStatements = new ArrayList();
			FVersion = "2.0";
			FSigned = false;
		}

		public override void Destroy()
		{
			// Cleanup runs first because it walks FStatements, which is freed only after it.
			Cleanup();
			object Obj = FStatements;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FStatements = (ArrayList)Obj;
			SBUtils.__Global.ReleaseString(ref FVersion);
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			// The one-argument form always clears existing content before loading.
			LoadFromXML(Element, true);
		}

		/// <summary>
		/// When ClearBefore is false, statements found in Element are appended to those already
		/// held.
		/// </summary>
		public void LoadFromXML(TElXMLDOMElement Element, bool ClearBefore)
		{
			TElXMLDOMNode i;
			TElXMLDOMElement Node;
			TElXMLDOMNode attr;
			// Writes a trace only when a dumper is active and Element is not null.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Element != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			if (Element == null)
			{
				throw new EElSAMLError(725003, "No XML element available.");
			}
			// Only the local name is checked here, so a SAML 1.0 or 2.0 Assertion both pass.
			if (Element.LocalName != "Assertion")
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			// Clearing happens only after the element is validated, so a rejected element leaves
			// the current content untouched.
			if (ClearBefore)
			{
				Clear();
			}
			FXMLElement = Element;
			// Version is required unless the element is in the SAML 1.0 namespace.
			attr = Element.Attributes.GetNamedItem("Version");
			if (attr != null)
			{
				FVersion = (attr as TElXMLDOMAttr).Value;
			}
			else if (Element.NamespaceURI != "urn:oasis:names:tc:SAML:1.0:assertion")
			{
				throw new EElSAMLError("Missing required attribute");
			}
			attr = Element.Attributes.GetNamedItem("ID");
			if (attr != null)
			{
				FID = (attr as TElXMLDOMAttr).Value;
			}
			else
			{
				// A 2.0 element without ID skips the AssertionID lookup, so attr stays null and
				// the error below is thrown.
				if (Element.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion")
				{
					attr = Element.Attributes.GetNamedItem("AssertionID");
				}
				if (attr != null)
				{
					FID = (attr as TElXMLDOMAttr).Value;
				}
				else
				{
					throw new EElSAMLError("Missing required attribute");
				}
			}
			attr = Element.Attributes.GetNamedItem("IssueInstant");
			if (attr != null)
			{
				// IssueInstant is required and is parsed from its XML date-time text.
				FIssueInstant = SBXMLUtils.__Global.XMLStringToDateTime((attr as TElXMLDOMAttr).Value);
			}
			else
			{
				throw new EElSAMLError("Missing required attribute");
			}
			// Issuer is looked up as a 2.0 child, then as a 1.0 child. If neither is found, a 1.0
			// assertion may still carry it as an attribute; otherwise loading fails.
			Node = __Global.SamlFindChildElement(Element, "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (Node == null)
			{
				Node = __Global.SamlFindChildElement(Element, "Issuer", "urn:oasis:names:tc:SAML:1.0:assertion");
			}
			if (Node != null)
			{
				FIssuer = new TElSAMLIssuerElement();
				FIssuer.LoadFromXML(Node);
			}
			else
			{
				if (Element.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion")
				{
					attr = Element.Attributes.GetNamedItem("Issuer");
					if (attr != null)
					{
						FIssuer = new TElSAMLIssuerElement();
						FIssuer.Value = (attr as TElXMLDOMAttr).Value;
					}
				}
				if (FIssuer == null)
				{
					throw new EElSAMLError("Missing required element");
				}
			}
			Node = __Global.SamlFindChildElement(Element, "Signature", "http://www.w3.org/2000/09/xmldsig#");
			if (Node != null)
			{
				// Any Signature child marks the assertion as signed, whether or not a handler is
				// set.
				FSigned = true;
				FSignature = new TElXMLSignature();
				FSignature.LoadFromXML(Node);
				if (FHandler != null && FHandler is TElSAMLSignatureHandler)
					FHandler.Unprotect(Element.OwnerDocument, Element, out Node);
			}
			// Subject, Conditions and Advice are optional and use the same 2.0-then-1.0 lookup.
			// The Node value set by Unprotect is replaced here.
			Node = __Global.SamlFindChildElement(Element, "Subject", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (Node == null)
			{
				Node = __Global.SamlFindChildElement(Element, "Subject", "urn:oasis:names:tc:SAML:1.0:assertion");
			}
			if (Node != null)
			{
				FSubject = new TElSAMLSubjectElement();
				FSubject.LoadFromXML(Node);
			}
			Node = __Global.SamlFindChildElement(Element, "Conditions", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (Node == null)
			{
				Node = __Global.SamlFindChildElement(Element, "Conditions", "urn:oasis:names:tc:SAML:1.0:assertion");
			}
			if (Node != null)
			{
				FConditions = new TElSAMLConditionsElement();
				FConditions.LoadFromXML(Node);
			}
			Node = __Global.SamlFindChildElement(Element, "Advice", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (Node == null)
			{
				Node = __Global.SamlFindChildElement(Element, "Advice", "urn:oasis:names:tc:SAML:1.0:assertion");
			}
			if (Node != null)
			{
				FAdvice = new TElSAMLAdviceElement();
				FAdvice.LoadFromXML(Node);
			}
			// Only direct children are scanned. Non-elements and unrecognised names are skipped.
			// The 2.0 AuthnStatement corresponds to the 1.0 AuthenticationStatement, while the
			// other two statement names are the same in both namespaces.
			for (i = Element.FirstChild; i != null; i = i.NextSibling)
			{
				if (i is TElXMLDOMElement)
				{
					if (i.LocalName == "AuthnStatement" && i.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion" || i.LocalName == "AuthenticationStatement" && i.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion")
					{
						TElSAMLAuthnStatementElement Stmt = new TElSAMLAuthnStatementElement();
						Stmt.LoadFromXML(i as TElXMLDOMElement);
						FStatements.Add(Stmt);
					}
					else if (i.LocalName == "AuthzDecisionStatement" && (i.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion" || i.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion"))
					{
						TElSAMLAuthzDecisionStatementElement Stmt = new TElSAMLAuthzDecisionStatementElement();
						Stmt.LoadFromXML(i as TElXMLDOMElement);
						FStatements.Add(Stmt);
					}
					else if (i.LocalName == "AttributeStatement" && (i.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion" || i.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion"))
					{
						TElSAMLAttributeStatementElement Stmt = new TElSAMLAttributeStatementElement();
						Stmt.LoadFromXML(i as TElXMLDOMElement);
						FStatements.Add(Stmt);
					}
				}
			}
		}

		/// <summary>
		/// Children are written in this order: Issuer, Subject, Conditions, Advice, then the
		/// statements. Issuer must be set before saving, because it is written without a null
		/// check.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			TElXMLDOMElement Result;
			int i;
			TElXMLDOMElement Node;
			Result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "Assertion");
			Result.SetAttribute("Version", FVersion);
			Result.SetAttribute("ID", FID);
			Result.SetAttribute("IssueInstant", __Global.DateTimeToString(FIssueInstant));
			Node = FIssuer.SaveToXML(Document);
			Result.AppendChild((TElXMLDOMNode)Node);
			if (FSubject != null)
			{
				Node = FSubject.SaveToXML(Document);
				Result.AppendChild((TElXMLDOMNode)Node);
			}
			if (FConditions != null)
			{
				Node = FConditions.SaveToXML(Document);
				Result.AppendChild((TElXMLDOMNode)Node);
			}
			if (FAdvice != null)
			{
				Node = FAdvice.SaveToXML(Document);
				Result.AppendChild((TElXMLDOMNode)Node);
			}
			for (i = 0; i < FStatements.Count; i++)
			{
				// When the assertion holds attribute statements, the xsi and xs namespace
				// declarations are put on the Assertion element. If there are several such
				// statements, the same declarations are set again.
				if ((FStatements[i] as TElSAMLStatementAbstractType) is TElSAMLAttributeStatementElement)
				{
					Result.SetAttributeNS("", "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
					Result.SetAttributeNS("", "xmlns:xs", "http://www.w3.org/2001/XMLSchema");
				}
				Node = (FStatements[i] as TElSAMLStatementAbstractType).SaveToXML(Document);
				Result.AppendChild((TElXMLDOMNode)Node);
			}
			// Protect runs only after every child is appended, so the handler receives the
			// complete element.
			if (FSigned && FHandler != null && FHandler is TElSAMLSignatureHandler)
				FHandler.Protect(Document, Result);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionElement", "SaveToXML", "Result: " + Result.InnerXML);
			}
			return Result;
		}

		public bool Signed
		{
			get
			{
				return FSigned;
			}
			set
			{
				FSigned = value;
			}
		}

		public string Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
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

		public DateTime IssueInstant
		{
			get
			{
				return FIssueInstant;
			}
			set
			{
				FIssueInstant = value;
			}
		}

		public TElSAMLIssuerElement Issuer
		{
			get
			{
				return FIssuer;
			}
			set
			{
				FIssuer = value;
			}
		}

		/// <summary>
		/// Read-only, and filled only by LoadFromXML when a Signature child is present.
		/// </summary>
		public TElXMLSignature Signature
		{
			get
			{
				return FSignature;
			}
		}

		public TElSAMLSubjectElement Subject
		{
			get
			{
				return FSubject;
			}
			set
			{
				FSubject = value;
			}
		}

		public TElSAMLConditionsElement Conditions
		{
			get
			{
				return FConditions;
			}
			set
			{
				FConditions = value;
			}
		}

		public TElSAMLAdviceElement Advice
		{
			get
			{
				return FAdvice;
			}
			set
			{
				FAdvice = value;
			}
		}

		/// <summary>
		/// Returns the statement's index in the list. The statement then belongs to the assertion,
		/// and Cleanup frees it.
		/// </summary>
		public int AddStatement(TElSAMLStatementAbstractType St)
		{
			int result = FStatements.Add(St);
			return result;
		}

		/// <summary>
		/// An out-of-range index is ignored. The statement is removed from the list without being
		/// freed.
		/// </summary>
		public void RemoveStatement(int Index)
		{
			if (Index >= 0 && Index < FStatements.Count)
			{
				FStatements.RemoveAt(Index);
			}
		}

		/// <summary>
		/// Exposed as Statements. It uses GetStatement, so an out-of-range index gives null.
		/// </summary>
		[IndexerName("Statements")]
		public TElSAMLStatementAbstractType this[int Index]
		{
			get
			{
				TElSAMLAssertionElement that = this;
				return that.GetStatement(Index);
			}
		}

		public int StatementCount
		{
			get
			{
				TElSAMLAssertionElement that = this;
				return that.GetStatementCount();
			}
		}
	}

	/// <summary>
	/// Adds nothing to TElSAMLElement and serves as the base type of the assertion element.
	/// </summary>
	public class TElSAMLAssertionType : TElSAMLElement
	{
		public TElSAMLAssertionType() : base()
		{
		}
	}
}
