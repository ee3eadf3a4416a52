/*
 * Holds a SAML 2.0 metadata ContactPerson element. LoadFromXML checks the element and its required
 * contactType attribute, copies each foreign-namespace child of Extensions into a generic
 * TElSAMLElement, and takes the text of Company, GivenName and SurName. It also gathers the text
 * of every EmailAddress and TelephoneNumber child into string lists. SaveToXML writes the same
 * data back in a fixed order and skips empty strings and empty lists. The object owns its lists:
 * Clear resets them through Cleanup, and Destroy also frees the list objects.
 */
using System;
using SBXMLSAMLCore;
namespace SBXMLSAMLMetadata
{
    public class TElSAMLContactPersonElement : TElSAMLElement
    {
        /// <summary>
        /// Empties the three strings, frees the extension elements and clears both string lists,
        /// but keeps the list objects so the instance can be loaded again. FContactType is left as
        /// is, because LoadFromXML either sets it or throws.
        /// </summary>
        private void Cleanup()
        {
            SBUtils.__Global.ReleaseString(ref FCompany);
            SBUtils.__Global.ReleaseString(ref FGivenName);
            SBUtils.__Global.ReleaseString(ref FSurName);
            SBXMLSAMLCore.__Global.FreeList(FExtensions);
            FEmailAddresses.Clear();
            FTelephoneNumbers.Clear();
        }

       /// <summary>
       /// The strings start as EmptyString rather than null, and all three lists exist from this
       /// point until Destroy.
       /// </summary>
       public TElSAMLContactPersonElement()
            : base()
        {
            FExtensions = new SBLists.ArrayList();
            FCompany = SBStrUtils.__Global.EmptyString;
            FGivenName = SBStrUtils.__Global.EmptyString;
            FSurName = SBStrUtils.__Global.EmptyString;
            FEmailAddresses = new SBStringList.TElStringList();
            FTelephoneNumbers = new SBStringList.TElStringList();
        }

        /// <summary>
        /// Contents are cleared first. Then each list is freed and its field set to null, reusing
        /// one object variable for the by-ref FreeAndNil calls.
        /// </summary>
        public override void Destroy()
        {
            Cleanup();
            object o = FEmailAddresses;
            SBUtils.__Global.FreeAndNil(ref o);
            FEmailAddresses = (SBStringList.TElStringList)o;
            o = FTelephoneNumbers;
            SBUtils.__Global.FreeAndNil(ref o);
            FTelephoneNumbers = (SBStringList.TElStringList)o;
            o = FExtensions;
            SBUtils.__Global.FreeAndNil(ref o);
            FExtensions = (SBLists.ArrayList)o;
            base.Destroy();
        }

        public override void Clear()
        {
            Cleanup();
            base.Clear();
        }

        /// <summary>
        /// Requires a non-null element with local name ContactPerson, and throws 725003 or 725009
        /// otherwise. The element's own namespace is not checked.
        /// </summary>
        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0) && (Element != null))
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLContactPersonElement", "LoadFromXML", "Element: " + Element.InnerXML);

            if (Element == null)
               throw new SBXMLSAMLCore.EElSAMLError(725003, "No XML element available.");

            if (Element.LocalName != "ContactPerson")
                throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element. (ContactPerson tag expected)");

            // Clear runs only after the element checks pass, so a wrong element leaves the current
            // values in place.
            Clear();

            FXMLElement = Element;

            SBXMLCore.TElXMLDOMNode Attr;

            // contactType is required. Its text goes through StrToContactType, and a missing
            // attribute raises 725009 after the object has already been cleared.
            Attr = Element.Attributes.GetNamedItem("contactType");
            if (Attr != null)
                FContactType = __Global.StrToContactType((Attr as SBXMLCore.TElXMLDOMAttr).Value);
            else
               throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element. (contactType is empty)");

            SBXMLCore.TElXMLDOMNode Node;
            // Only the Extensions child in the metadata namespace, as found by
            // SamlFindChildElement, is read.
            SBXMLCore.TElXMLDOMElement ChildElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Extensions", "urn:oasis:names:tc:SAML:2.0:metadata");
            SBXMLSAMLCore.TElSAMLElement SAMLElement;

            if (ChildElement != null)
            {
               Node = ChildElement.FirstChild;
                while (Node != null)
                {
	               // Inside Extensions, only element nodes outside the metadata namespace are
	               // kept. Text nodes, comments and metadata-namespace elements are skipped. Each
	               // kept node is loaded into a plain TElSAMLElement and added in document order.
	               if ((Node is SBXMLCore.TElXMLDOMElement) && (Node.NamespaceURI != "urn:oasis:names:tc:SAML:2.0:metadata"))
	               {
                       SAMLElement = new SBXMLSAMLCore.TElSAMLElement();
		               SAMLElement.LoadFromXML(Node as SBXMLCore.TElXMLDOMElement);
                       FExtensions.Add(SAMLElement);
	               }

                  Node = Node.NextSibling;
                }                   
            }

            // Company, GivenName and SurName are each optional. When one is missing, its field
            // keeps whatever Cleanup left.
            ChildElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Company", "urn:oasis:names:tc:SAML:2.0:metadata");
            if (ChildElement != null)
               FCompany = ChildElement.TextContent;

            ChildElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "GivenName", "urn:oasis:names:tc:SAML:2.0:metadata");
            if (ChildElement != null)
               FGivenName = ChildElement.TextContent;

            ChildElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "SurName", "urn:oasis:names:tc:SAML:2.0:metadata");
            if (ChildElement != null)
               FSurName = ChildElement.TextContent;
           
            // EmailAddress children are selected with md bound to the metadata namespace. Only
            // their text content is stored, so any attributes on them are not kept.
            SBXMLCore.TElXMLNamespaceMap Namespaces = new SBXMLCore.TElXMLNamespaceMap();
            SBXMLCore.TElXMLNodeSet NodeSet = null;
            int i;
            int LastIndex = 0;

            try
            {
               Namespaces.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
               NodeSet = Element.SelectNodes("md:EmailAddress", Namespaces);
               if (NodeSet != null)
                {
                    LastIndex = NodeSet.Count - 1;

                    for (i = 0; i <= LastIndex; i++)
                    	FEmailAddresses.Add((NodeSet.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement).TextContent);
                }
            }
            finally
            {
                // The node set and namespace map are freed even if reading a child throws.
                Object TempNodeSet = NodeSet;
                SBUtils.__Global.FreeAndNil(ref TempNodeSet);
                NodeSet = (SBXMLCore.TElXMLNodeSet)TempNodeSet;
                Object TempNamespaces = Namespaces;
                SBUtils.__Global.FreeAndNil(ref TempNamespaces);
                Namespaces = (SBXMLCore.TElXMLNamespaceMap)TempNamespaces;
            }

			// A new map is created because the first one was freed above. TelephoneNumber children
			// are gathered the same way.
			Namespaces = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				Namespaces.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
                NodeSet = Element.SelectNodes("md:TelephoneNumber", Namespaces);
                if (NodeSet != null)
                {
                    LastIndex = NodeSet.Count - 1;

                    for (i = 0; i <= LastIndex; i++)
                    	FTelephoneNumbers.Add((NodeSet.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement).TextContent);
                }
            }
            finally
            {
                Object TempNodeSet = NodeSet;
                SBUtils.__Global.FreeAndNil(ref TempNodeSet);
                NodeSet = (SBXMLCore.TElXMLNodeSet)TempNodeSet;
                Object TempNamespaces = Namespaces;
                SBUtils.__Global.FreeAndNil(ref TempNamespaces);
                Namespaces = (SBXMLCore.TElXMLNamespaceMap)TempNamespaces;
            }
        }

        /// <summary>
        /// Writes the children in the order Extensions, Company, GivenName, SurName, EmailAddress,
        /// TelephoneNumber. Formatter is not used, and the new element is returned for the caller
        /// to attach.
        /// </summary>
        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document,
              SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0) && (Document != null))
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLContactPersonElement", "SaveToXML", "Document: " + Document.InnerXML);

            SBXMLCore.TElXMLDOMElement Result;

            Result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "ContactPerson");

            // contactType is always written, using ContactTypeToStr on the current value.
            Result.SetAttribute("contactType", __Global.ContactTypeToStr(FContactType));

            SBXMLCore.TElXMLDOMElement Node;
            int i;

            // The Extensions wrapper is created only when the list is non-empty. Each item is
            // saved with its own SaveToXML and appended under that wrapper, not under Result.
            if (FExtensions.Count > 0)
            {
               Node = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "Extensions");
               Result.AppendChild(Node);
               int LastExtension = FExtensions.Count - 1;

               for (i = 0; i <= LastExtension; i++)
               {
                  SBXMLCore.TElXMLDOMElement TempElement = (FExtensions[i] as SBXMLSAMLCore.TElSAMLElement).SaveToXML(Document);
                  Node.AppendChild(TempElement);
               }
            }

            // A null or empty string produces no element. For example, if Company is empty and
            // GivenName is not, only a GivenName child is written.
            if ((FCompany != null) && (FCompany.Length > 0))
            {
               Node = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "Company");
               Node.TextContent = FCompany;
               Result.AppendChild(Node);
            }

            if ((FGivenName != null) && (FGivenName.Length > 0))
            {
               Node = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "GivenName");
               Node.TextContent = FGivenName;
               Result.AppendChild(Node);
            }

            if ((FSurName != null) && (FSurName.Length > 0))
            {
               Node = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "SurName");
               Node.TextContent = FSurName;
               Result.AppendChild(Node);
            }

            // One EmailAddress element is written per list entry, in list order. An empty list
            // writes none, and the same holds for telephone numbers below.
            int LastEmail = FEmailAddresses.Count - 1;

            for (i = 0; i <= LastEmail; i++)
            {
               Node = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "EmailAddress");
               Node.TextContent = FEmailAddresses[i];
               Result.AppendChild(Node);
            }

            int LastPhone = FTelephoneNumbers.Count - 1;

            for (i = 0; i <= LastPhone; i++)
            {
               Node = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "TelephoneNumber");
               Node.TextContent = FTelephoneNumbers[i];
               Result.AppendChild(Node);
            }

            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0) && (Result != null))
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLContactPersonElement", "SaveToXML", "Result: " + Result.InnerXML);

            return Result;
        }

       // Properties
       public TSBSAMLContactType ContactType
       {
           get { return FContactType; }
           set { FContactType = value; }
       }

       public SBLists.ArrayList Extensions
       {
           get { return FExtensions; }
       }

       public string Company
       {
           get { return FCompany; }
           set { FCompany = value; }
       }
       
       public string GivenName
       {
           get { return FGivenName; }
           set { FGivenName = value; }
       }

       public string SurName
       {
           get { return FSurName; }
           set { FSurName = value; }
       }

       public SBStringList.TElStringList EmailAddresses
       {
           get { return FEmailAddresses; }
       }

       public SBStringList.TElStringList TelephoneNumbers
       {
           get { return FTelephoneNumbers; }
       }

       // Fields
       protected TSBSAMLContactType FContactType;
       protected SBLists.ArrayList FExtensions;
       protected string FCompany;
       protected string FGivenName;
       protected string FSurName;
       protected SBStringList.TElStringList FEmailAddresses;
       protected SBStringList.TElStringList FTelephoneNumbers;
	}
}
