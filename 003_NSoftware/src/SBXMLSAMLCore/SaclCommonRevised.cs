/*
 * Maps SAML Conditions, EncryptedID, Issuer and Subject XML elements to objects and writes them
 * back out. Each LoadFromXML first calls Clear, which runs Cleanup to free the objects built by an
 * earlier load. It then keeps the source element in FXMLElement and turns attributes and child
 * elements into child objects that the parent owns. SaveToXML builds a new element in the SAML 2.0
 * assertion namespace and appends the children's output in list order. Both directions write trace
 * output only when the global dumper exists and its level is not off.
 */
using System;

namespace SBXMLSAMLCore {

/// <summary>
/// Holds a NotBefore/NotOnOrAfter validity window plus an ordered list of condition objects, which
/// LoadFromXML fills and SaveToXML writes back.
/// </summary>
public class TElSAMLConditionsElement : TElSAMLElement 
{

	/// <summary>
	/// Entries are TElSAMLConditionAbstractType objects in document order; Cleanup frees them, so
	/// anything added here becomes owned by this list.
	/// </summary>
	protected SBLists.ArrayList FConditions;

	/// <summary>
	/// SaveToXML writes this time only when it differs from EmptyDateTime(), so that value means
	/// "not set"; the same holds for FNotOnOrAfter.
	/// </summary>
	protected System.DateTime FNotBefore;

	protected System.DateTime FNotOnOrAfter;

	/// <summary>
	/// Frees each condition before emptying the list, so Clear and Destroy do not leave the old
	/// children allocated.
	/// </summary>
	private void Cleanup()
	{
		int i = FConditions.Count - 1;
		for (int I = 0; I <= i; I++)
		{
			object Condition = FConditions[I];
			SBUtils.__Global.FreeAndNil(ref Condition);
		}
		FConditions.Clear();
	}

	protected TElSAMLOneTimeUseElement GetOneTimeUse()
	{
		TElSAMLOneTimeUseElement Result;
		// Returns the element only when it is the sole condition; with AudienceRestriction
		// followed by OneTimeUse, Count is 2 and the result is null even though a OneTimeUse is
		// present.
		if (FConditions.Count == 1 && FConditions[0] is TElSAMLOneTimeUseElement)
		{
			Result = FConditions[0] as TElSAMLOneTimeUseElement;
		}
		else
		{
			Result = null;
		}
		return Result;
	}

	protected TElSAMLProxyRestrictionElement GetProxyRestriction()
	{
		TElSAMLProxyRestrictionElement Result;
		// Same sole-entry rule as GetOneTimeUse: any second condition makes this return null.
		if (FConditions.Count == 1 && FConditions[0] is TElSAMLProxyRestrictionElement)
		{
			Result = FConditions[0] as TElSAMLProxyRestrictionElement;
		}
		else
		{
			Result = null;
		}
		return Result;
	}

	protected TElSAMLConditionAbstractType GetCondition(int Index)
	{
		TElSAMLConditionAbstractType Result;
		// An out-of-range index returns null instead of throwing, so callers must check the
		// result.
		if (Index >= 0 && Index < FConditions.Count)
		{
			Result = FConditions[Index] as TElSAMLConditionAbstractType;
		}
		else
		{
			Result = null;
		}
		return Result;
	}

	protected int GetConditionCount()
	{
		int Result = FConditions.Count;
		return Result;
	}

	public TElSAMLConditionsElement()  : 
			base()
	{
		FConditions = new SBLists.ArrayList();
	}

	/// <summary>
	/// Cleanup frees the contained conditions first, then the list object itself is freed and the
	/// field receives the value FreeAndNil leaves in the local.
	/// </summary>
	public override void Destroy()
	{
		Cleanup();
		object List = FConditions;
		SBUtils.__Global.FreeAndNil(ref List);
		FConditions = (SBLists.ArrayList)List;
	}

	public override void Clear()
	{
		Cleanup();
		base.Clear();
	}

	public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
	{
		// The Element null test only guards the InnerXML read for logging; the real null check
		// follows and throws.
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff && Element != null)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLConditionsElement", "LoadFromXML", "Element: " + Element.InnerXML);
		}
		if (Element == null)
		{
			throw new EElSAMLError(725003, "No XML element available.");
		}
		// Only the local name is checked, not the namespace, so a Conditions element in any
		// namespace is accepted here.
		if (Element.LocalName != "Conditions")
		{
			throw new EElSAMLError(725009, "Invalid XML element.");
		}
		// Clearing first keeps a second load from appending to the conditions of the first.
		Clear();
		FXMLElement = Element;
		// Both time attributes are optional; when one is absent, this method does not assign the
		// matching field.
		SBXMLCore.TElXMLDOMNode Node = Element.Attributes.GetNamedItem("NotBefore");
		if (Node != null)
		{
			FNotBefore = SBXMLUtils.__Global.XMLStringToDateTime((Node as SBXMLCore.TElXMLDOMAttr).Value);
		}
		Node = Element.Attributes.GetNamedItem("NotOnOrAfter");
		if (Node != null)
		{
			FNotOnOrAfter = SBXMLUtils.__Global.XMLStringToDateTime((Node as SBXMLCore.TElXMLDOMAttr).Value);
		}
		// Walks direct children only; text, comments and other non-element nodes are skipped, and
		// every element child must be a known condition.
		Node = Element.FirstChild;
		while (Node != null)
		{
			if (Node is SBXMLCore.TElXMLDOMElement)
			{
				TElSAMLConditionAbstractType Condition;
				// Audience restrictions are accepted under the SAML 2.0 name or the 1.0
				// AudienceRestrictionCondition name; OneTimeUse and ProxyRestriction are
				// recognised only in the 2.0 namespace.
				if ((Node.LocalName == "AudienceRestriction" && Node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion") || (Node.LocalName == "AudienceRestrictionCondition" && Node.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion"))
				{
					Condition = new TElSAMLAudienceRestrictionElement();
				}
				else if (Node.LocalName == "OneTimeUse" && Node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion")
				{
					Condition = new TElSAMLOneTimeUseElement();
				}
				else if (Node.LocalName == "ProxyRestriction" && Node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion")
				{
					Condition = new TElSAMLProxyRestrictionElement();
				}
				else
				{
					// Any other element child stops the load with an exception; conditions parsed
					// before it stay in the list.
					throw new EElSAMLError(725009, "Invalid XML element.");
				}
				// The condition loads itself before it is added, so one whose load throws never
				// enters the list.
				Condition.LoadFromXML(Node as SBXMLCore.TElXMLDOMElement);
				FConditions.Add(Condition);
			}
			Node = Node.NextSibling;
		}
	}

	public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff && Document != null)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLConditionsElement", "SaveToXML", "Document: " + Document.InnerXML);
		}
		SBXMLCore.TElXMLDOMElement Condition;
		// The result is always in the SAML 2.0 namespace, even when the conditions were loaded
		// from 1.0 elements.
		SBXMLCore.TElXMLDOMElement Result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "Conditions");
		if (FNotBefore != SBUtils.__Global.EmptyDateTime())
		{
			Result.SetAttribute("NotBefore", __Global.DateTimeToString(FNotBefore));
		}
		if (FNotOnOrAfter != SBUtils.__Global.EmptyDateTime())
		{
			Result.SetAttribute("NotOnOrAfter", __Global.DateTimeToString(FNotOnOrAfter));
		}
		int i = FConditions.Count - 1;
		for (int I = 0; I <= i; I++)
		{
			// Each entry serialises itself into the same document; the list order becomes the
			// child order.
			Condition = (FConditions[I] as TElSAMLConditionAbstractType).SaveToXML(Document, Formatter);
			Result.AppendChild(Condition);
		}
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff && Result != null)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLConditionsElement", "SaveToXML", "Result: " + Result.InnerXML);
		}
		return Result;
	}

	public int AddCondition(TElSAMLConditionAbstractType Cond)
	{
		// Returns the list index of the new entry; the object is stored as given, and Cleanup will
		// later free it.
		int Result = FConditions.Add(Cond);
		return Result;
	}

	public void RemoveCondition(int Index)
	{
		// An out-of-range index is ignored silently, and the removed condition is not freed by
		// this method.
		if (Index >= 0 && Index < FConditions.Count)
		{
			FConditions.RemoveAt(Index);
		}
	}


	/// <summary>
	/// <p>Returns the OneTimeUse element (if any).</p>
	/// </summary>
	/// <value>The OneTimeUse element.</value>
	public TElSAMLOneTimeUseElement OneTimeUse
	{
		get { return GetOneTimeUse(); }
	}

	/// <summary>
	/// <p>Returns the proxy restriction element (if any).</p>
	/// </summary>
	/// <value>The proxy restriction element.</value>
	public TElSAMLProxyRestrictionElement ProxyRestriction
	{
		get { return GetProxyRestriction(); }
	}

	/// <summary>
	/// <p>Contains the NotBefore condition.</p>
	/// </summary>
	/// <value>The not before.</value>
	public System.DateTime NotBefore
	{
		get { return FNotBefore; }
		set { FNotBefore = value; }
	}

	/// <summary>
	/// <p>Contains the NotOnOrAfter condition.</p>
	/// </summary>
	/// <value>The not on or after.</value>
	public System.DateTime NotOnOrAfter
	{
		get { return FNotOnOrAfter; }
		set { FNotOnOrAfter = value; }
	}

	/// <summary>
	/// <p>Use this property to access condition elements in the <see cref="TElSAMLConditionsElement"/> object.</p>
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Conditions")]
	public TElSAMLConditionAbstractType this[int Index]
	{
		get { return GetCondition(Index); }
}

/// <summary>
/// <p>Contains the number of condition elements in the <see cref="TElSAMLConditionsElement"/> object.</p>
/// </summary>
/// <value>The condition count.</value>
public int ConditionCount
{
	get { return GetConditionCount(); }
}
} // TElSAMLConditionsElement

/// <summary>
/// Wraps an encrypted identifier: FEncryptedElement holds the encrypted form and, after decryption,
/// its plaintext element, from which FID is built as a concrete ID object.
/// </summary>
public class TElSAMLEncryptedIDElement : TElSAMLID
{

	protected TElSAMLID FID;

	protected TElSAMLEncryptedElement FEncryptedElement;

	/// <summary>
	/// Frees both the wrapper and the decrypted ID, and stores the locals FreeAndNil leaves back
	/// into the fields.
	/// </summary>
	private void Cleanup()
	{
		object Obj = FEncryptedElement;
		SBUtils.__Global.FreeAndNil(ref Obj);
		FEncryptedElement = (TElSAMLEncryptedElement)Obj;
		Obj = FID;
		SBUtils.__Global.FreeAndNil(ref Obj);
		FID = (TElSAMLID)Obj;
	}

	public override void Destroy()
	{
		Cleanup();
		base.Destroy();
	}

	public override void Clear()
	{
		Cleanup();
		base.Clear();
	}

	/// <summary>
	/// Two encrypted IDs are equal only when both are decrypted and their inner IDs compare equal;
	/// a null or other ID type gives false, and undecrypted IDs are never equal to each other.
	/// </summary>
	public override bool CompareTo(TElSAMLID Other)
	{
		bool Result = false;
		if (Other == null)
		{
			return Result;
		}
		if (!(Other is TElSAMLEncryptedIDElement))
		{
			return Result;
		}
		TElSAMLEncryptedIDElement I = Other as TElSAMLEncryptedIDElement;
		Result = FEncryptedElement.Decrypted && I.EncryptedElement.Decrypted && FID != null && FID.CompareTo(I.FID);
		return Result;
	}

	public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff && Element != null)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEncryptedIDElement", "LoadFromXML", "Element: " + Element.InnerXML);
		}
		Clear();
		FXMLElement = Element;
		// A new wrapper is built on every load, with ElementName set to EncryptedID before it
		// parses Element.
		FEncryptedElement = new TElSAMLEncryptedElement();
		FEncryptedElement.ElementName = "EncryptedID";
		FEncryptedElement.LoadFromXML(Element);
		// If the wrapper came out decrypted, CreateByName picks the ID class from the plaintext
		// element's local name; when it returns null, FID stays null and only the encrypted form
		// is kept.
		if (FEncryptedElement.Decrypted)
		{
			FID = TElSAMLID.CreateByName(FEncryptedElement.XMLElement.LocalName);
			if (FID != null)
			{
				FID.LoadFromXML(FEncryptedElement.XMLElement);
			}
		}
	}

	public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff && Document != null)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEncryptedIDElement", "SaveToXML", "Document: " + Document.InnerXML);
		}
		// A current FID is serialised afresh and handed to the wrapper as its plaintext, marked
		// decrypted, so the output reflects the ID as it is now.
		if (FID != null)
		{
			FEncryptedElement.XMLElement = FID.SaveToXML(Document, Formatter);
			FEncryptedElement.Decrypted = true;
		}
		SBXMLCore.TElXMLDOMElement Result = FEncryptedElement.SaveToXML(Document, Formatter);
		if (FID != null)
		{
			// The plaintext element made above is freed once the wrapper has produced its output.
			object PlainElement = FEncryptedElement.XMLElement;
			SBUtils.__Global.FreeAndNil(ref PlainElement);
		}
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff && Result != null)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEncryptedIDElement", "SaveToXML", "Result: " + Result.InnerXML);
		}
		return Result;
	}


	public void Encrypt()
	{
	}

	/// <summary>
	/// <p>Decrypts an ID element.</p>
	/// </summary>
	public void Decrypt()
	{
		// Needs a wrapper from LoadFromXML or the EncryptedElement property; without one it
		// throws.
		if (FEncryptedElement == null)
		{
			throw new EElSAMLError(725009, "Invalid XML element.");
		}
		FEncryptedElement.Decrypt();
		// Mirrors LoadFromXML: a successful decryption rebuilds FID from the plaintext element's
		// local name.
		if (FEncryptedElement.Decrypted)
		{
			FID = TElSAMLID.CreateByName(FEncryptedElement.XMLElement.LocalName);
			if (FID != null)
			{
				FID.LoadFromXML(FEncryptedElement.XMLElement);
			}
		}
	}

	/// <summary>
	/// <p> Contains a <c><b>TElSAMLEncryptedElement</b></c> object describing the encrypted element.</p>
	/// </summary>
	public TElSAMLEncryptedElement EncryptedElement
	{
		get { return FEncryptedElement; }
		set { FEncryptedElement = value; }
	}

	/// <summary>
	/// <p> Contains the decrypted ID.</p>
	/// </summary>
	public TElSAMLID ID
	{
		get { return FID; }
		set { FID = value; }
	}
} // TElSAMLEncryptedIDElement

/// <summary>
/// An issuer is a NameID with its own element name and the SAML 2.0 entity format as the default.
/// </summary>
public class TElSAMLIssuerElement : TElSAMLNameIDElement
{

	public TElSAMLIssuerElement()  : 
			base()
	{
		FElementName = "Issuer";
		FFormat = "urn:oasis:names:tc:SAML:2.0:nameid-format:entity";
	}

	public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
	{
		base.LoadFromXML(Element);
		// An empty format or the 1.1 unspecified format is replaced with the entity format, so a
		// loaded issuer reports entity format either way.
		if (FFormat == SBStrUtils.__Global.EmptyString || FFormat == "urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified")
		{
			FFormat = "urn:oasis:names:tc:SAML:2.0:nameid-format:entity";
		}
	}
} // TElSAMLIssuerElement 

/// <summary>
/// Holds a subject's identifier, which may be absent, and a list of subject confirmations; a loaded
/// subject needs at least one of the two.
/// </summary>
public class TElSAMLSubjectElement : TElSAMLElement 
{

	/// <summary>
	/// Set by LoadFromXML to whether an identifier child was found.
	/// </summary>
	protected bool FSequence;

	protected TElSAMLID FID;

	/// <summary>
	/// Owned TElSAMLSubjectConfirmationElement objects; Cleanup frees them together with FID.
	/// </summary>
	protected SBLists.ArrayList FSubjectConfirmations;

	private void Cleanup()
	{
		object Obj = FID;
		SBUtils.__Global.FreeAndNil(ref Obj);
		FID = (TElSAMLID)Obj;
		int i = FSubjectConfirmations.Count - 1;
		for (int I = 0; I <= i; I++)
		{
			Obj = FSubjectConfirmations[I];
			SBUtils.__Global.FreeAndNil(ref Obj);
		}
		FSubjectConfirmations.Clear();
	}

	protected TElSAMLSubjectConfirmationElement GetSubjectConfirmation(int Index)
	{
		TElSAMLSubjectConfirmationElement Result;
		if (Index >= 0 && Index < FSubjectConfirmations.Count)
		{
			Result = FSubjectConfirmations[Index] as TElSAMLSubjectConfirmationElement;
		}
		else
		{
			Result = null;
		}
		return Result;
	}

	protected int GetSubjectConfirmationCount()
	{
		int Result = FSubjectConfirmations.Count;
		return Result;
	}

	public TElSAMLSubjectElement()  : 
			base()
	{
		FSubjectConfirmations = new SBLists.ArrayList();
	}

	public override void Destroy()
	{
		Cleanup();
		object List = FSubjectConfirmations;
		SBUtils.__Global.FreeAndNil(ref List);
		FSubjectConfirmations = (SBLists.ArrayList)List;
		base.Destroy();
	}

	public override void Clear()
	{
		Cleanup();
		base.Clear();
	}

	public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff && Element != null)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectElement", "LoadFromXML", "Element: " + Element.InnerXML);
		}
		if (Element == null)
		{
			throw new EElSAMLError(725003, "No XML element available.");
		}
		if (Element.LocalName != "Subject")
		{
			throw new EElSAMLError(725009, "Invalid XML element.");
		}
		Clear();
		FXMLElement = Element;
		// Identifiers are tried in a fixed order: BaseID, then 2.0 NameID, then 1.0
		// NameIdentifier, then EncryptedID; the first match wins and the others are ignored.
		SBXMLCore.TElXMLDOMElement Child = __Global.SamlFindChildElement(Element, "BaseID", "urn:oasis:names:tc:SAML:2.0:assertion");
		if (Child != null)
		{
			FID = new TElSAMLBaseIDElement();
			FID.LoadFromXML(Child);
		}
		else
		{
			Child = __Global.SamlFindChildElement(Element, "NameID", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (Child == null)
			{
				Child = __Global.SamlFindChildElement(Element, "NameIdentifier", "urn:oasis:names:tc:SAML:1.0:assertion");
			}
			if (Child != null)
			{
				FID = new TElSAMLNameIDElement();
				FID.LoadFromXML(Child);
			}
			else
			{
				Child = __Global.SamlFindChildElement(Element, "EncryptedID", "urn:oasis:names:tc:SAML:2.0:assertion");
				if (Child != null)
				{
					FID = new TElSAMLEncryptedIDElement();
					FID.LoadFromXML(Child);
				}
			}
		}
		// Child is non-null exactly when one of the searches found an element, EncryptedID
		// included.
		FSequence = Child != null;
		SBXMLCore.TElXMLNamespaceMap Map2 = null;
		SBXMLCore.TElXMLNodeSet ConfirmationList = null;
		try
		{
			Map2 = new SBXMLCore.TElXMLNamespaceMap();
			Map2.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
			// Confirmations are looked up in the 2.0 namespace first; only when none are found is
			// the query rerun with the 1.0 namespace, so a mix of both yields only the 2.0 ones.
			ConfirmationList = Element.SelectNodes("saml:SubjectConfirmation", Map2);
			if (ConfirmationList == null || ConfirmationList.Count == 0)
			{
				Map2.Clear();
				Map2.AddNamespace("saml", "urn:oasis:names:tc:SAML:1.0:assertion");
				ConfirmationList = Element.SelectNodes("saml:SubjectConfirmation", Map2);
			}
			if (ConfirmationList != null)
			{
				int i = ConfirmationList.Count - 1;
				for (int I = 0; I <= i; I++)
				{
					TElSAMLSubjectConfirmationElement SC = new TElSAMLSubjectConfirmationElement();
					SC.LoadFromXML(ConfirmationList.get_NodeDefault(I) as SBXMLCore.TElXMLDOMElement);
					FSubjectConfirmations.Add(SC);
				}
			}
		}
		finally
		{
			// The node set and namespace map are freed even when a confirmation load throws;
			// confirmations added before the failure stay in the list.
			object Obj = ConfirmationList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			ConfirmationList = null;
			Obj = Map2;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Map2 = null;
		}
		// With neither an identifier nor a confirmation, the load throws after Clear has already
		// emptied the object.
		if (!FSequence && FSubjectConfirmations.Count == 0)
		{
			throw new EElSAMLError(725009, "Invalid XML element.");
		}
	}

	public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff && Document != null)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectElement", "SaveToXML", "Document: " + Document.InnerXML);
		}
		SBXMLCore.TElXMLDOMElement Child;
		// The identifier is written first and the confirmations follow in list order, all under
		// the 2.0 namespace.
		SBXMLCore.TElXMLDOMElement Result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "Subject");
		if (FID != null)
		{
			Child = FID.SaveToXML(Document, Formatter);
			Result.AppendChild(Child);
		}
		Child = null;
		int i = FSubjectConfirmations.Count - 1;
		for (int j = 0; j <= i; j++)
		{
			TElSAMLSubjectConfirmationElement SubjectConfirmationElement = FSubjectConfirmations[j] as TElSAMLSubjectConfirmationElement;
			Child = SubjectConfirmationElement.SaveToXML(Document, Formatter);
			Result.AppendChild(Child);
			Child = null;
		}
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff && Result != null)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectElement", "SaveToXML", "Result: " + Result.InnerXML);
		}
		return Result;
	}

	/// <summary>
	/// Adds an empty confirmation and returns its index; the caller fills it in through the
	/// indexer.
	/// </summary>
	public int AddSubjectConfirmation()
	{
		TElSAMLSubjectConfirmationElement SC = new TElSAMLSubjectConfirmationElement();
		int Result = FSubjectConfirmations.Add(SC);
		return Result;
	}

	public void RemoveSubjectConfirmation(int Index)
	{
		// Unlike RemoveCondition, there is no range check here, and the removed confirmation is
		// not freed by this method.
		FSubjectConfirmations.RemoveAt(Index);
	}

	/// <summary>
	/// Only LoadFromXML updates this flag; assigning ID leaves it unchanged.
	/// </summary>
	public bool Sequence
	{
		get { return FSequence; }
	}

	public TElSAMLID ID
	{
		get { return FID; }
		set { FID = value; }
	}

	[System.Runtime.CompilerServices.IndexerName("SubjectConfirmations")]
	public TElSAMLSubjectConfirmationElement this[int Index]
	{
		// An out-of-range index returns null rather than throwing.
		get { return GetSubjectConfirmation(Index); }
}

public int SubjectConfirmationCount
{
	get { return GetSubjectConfirmationCount(); }
}
} // TElSAMLSubjectElement 
} // SBXMLSAMLCore
