/*
 * Holds a SAML 2.0 metadata AttributeConsumingService element. LoadFromXML checks a DOM element
 * and reads its index and optional isDefault attributes. It then fills three owned lists with
 * child objects built from the ServiceName, ServiceDescription and RequestedAttribute children.
 * SaveToXML writes those lists back in that same order. Clear and Destroy both use Cleanup to free
 * the list contents, but only Destroy frees the list objects, so the lists stay usable after
 * Clear. The properties hand out the lists themselves, so callers add or remove child objects in
 * place.
 */
using System;
using SBXMLSAMLCore;
namespace SBXMLSAMLMetadata
{
	public class TElSAMLAttributeConsumingServiceElement : TElSAMLElement
	{
        /// <summary>
        /// Resets the isDefault state and empties the three lists through FreeList. FIndex is not
        /// touched here, because LoadFromXML reads a new index right after its Clear call.
        /// </summary>
        private void  Cleanup()
		{
			FIsDefault = false;
			FUseIsDefault = false;
			SBXMLSAMLCore.__Global.FreeList(FServiceNames);
			SBXMLSAMLCore.__Global.FreeList(FServiceDescriptions);
			SBXMLSAMLCore.__Global.FreeList(FRequestedAttributes);
		}

        public TElSAMLAttributeConsumingServiceElement():base()
		{
			// The index starts as a random value from SBRndGenerate(65536) rather than zero.
			// LoadFromXML replaces it, and callers can set it through Index.
			FIndex = (int) (SBRandom.__Global.SBRndGenerate(65536));
			FIsDefault = false;
			FUseIsDefault = false;
			
			// The lists are created once here and kept for the object's lifetime. Clear only
			// empties them, and only Destroy frees them.
			FServiceNames = new SBLists.ArrayList();
			FServiceDescriptions = new SBLists.ArrayList();
			FRequestedAttributes = new SBLists.ArrayList();
		}

		/// <summary>
		/// Cleanup runs first, so the child elements in each list are freed before the lists
		/// themselves are released and set to null. The object temporaries exist because FreeAndNil
		/// takes its argument by ref.
		/// </summary>
		public override void Destroy()
		{
			Cleanup();
			
			object tempObject = FServiceNames;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FServiceNames = (SBLists.ArrayList) tempObject;

			object tempObject2 = FServiceDescriptions;
			SBUtils.__Global.FreeAndNil(ref tempObject2);
			FServiceDescriptions = (SBLists.ArrayList) tempObject2;

			object tempObject3 = FRequestedAttributes;
			SBUtils.__Global.FreeAndNil(ref tempObject3);
			FRequestedAttributes = (SBLists.ArrayList) tempObject3;
			
			base.Destroy();
		}

		
		public override void  Clear()
		{
			Cleanup();
			base.Clear();
		}



		/// <summary>
		/// Requires a non-null element whose local name is AttributeConsumingService, and throws
		/// EElSAMLError 725003 or 725009 otherwise. The element's own namespace is not checked,
		/// only its local name.
		/// </summary>
		public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0) && (Element != null))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLAttributeConsumingServiceElement", "LoadFromXML", "Element: " + Element.InnerXML);

            if (Element == null)
               throw new SBXMLSAMLCore.EElSAMLError(725003, "No XML element available.");

            if (Element.LocalName != "AttributeConsumingService")
                throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");

            // Clear runs only after both checks pass, so a rejected element leaves the previous
            // content in place. A failure after this point leaves the object partly loaded.
            Clear();

            FXMLElement = Element;

            SBXMLCore.TElXMLDOMNode ChildElement;

            // The index attribute is required: a missing one raises 725009, and its text is parsed
            // with StrToInt.
            ChildElement = Element.Attributes.GetNamedItem("index");
            if (ChildElement != null)
                FIndex = SBStrUtils.__Global.StrToInt((ChildElement as SBXMLCore.TElXMLDOMAttr).Value);
            else
               throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
			
			// isDefault is optional. FUseIsDefault records that it was present, so SaveToXML
			// writes it back only in that case, which keeps "absent" apart from "false".
			ChildElement = Element.Attributes.GetNamedItem("isDefault");
			if (ChildElement != null)
			{
				FIsDefault = SBXMLSAMLCore.__Global.XMLStrToBool((ChildElement as SBXMLCore.TElXMLDOMAttr).Value);
				FUseIsDefault = true;
			}

            SBXMLCore.TElXMLNamespaceMap Namespaces = new SBXMLCore.TElXMLNamespaceMap();
            SBXMLCore.TElXMLNodeSet NodeSet = default(SBXMLCore.TElXMLNodeSet);
            int i;
            SBXMLSAMLCore.TElSAMLElement SAMLElement;

			try
			{
				// Children are matched with the md prefix bound to the metadata namespace, so
				// same-named children in other namespaces are not picked up.
				Namespaces.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
                NodeSet = Element.SelectNodes("md:ServiceName", Namespaces);
                if (NodeSet != null)
                {
                    int LastIndex = NodeSet.Count - 1;

                    // Each match becomes a TElSAMLServiceNameElement, which checks the node in its
                    // own LoadFromXML, and is added in document order. For example, two
                    // ServiceName children give FServiceNames.Count == 2.
                    for (i = 0; i <= LastIndex; i++)
                    {
                       SAMLElement = new TElSAMLServiceNameElement();
                       SAMLElement.LoadFromXML(NodeSet.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement);
                       FServiceNames.Add(SAMLElement);
                    }
                }
            }
            finally
			{
                // The node set and namespace map are released even when a child fails to load.
                Object TempNodeSet = NodeSet;
                SBUtils.__Global.FreeAndNil(ref TempNodeSet);
                NodeSet = (SBXMLCore.TElXMLNodeSet)TempNodeSet;
                Object TempNamespaces = Namespaces;
                SBUtils.__Global.FreeAndNil(ref TempNamespaces);
                Namespaces = (SBXMLCore.TElXMLNamespaceMap)TempNamespaces;
            }

            // At least one ServiceName is required. With none, 725009 is raised and descriptions
            // and requested attributes are never read.
            if (FServiceNames.Count < 1)
         		throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
			
			// A new namespace map is needed because the previous one was freed in the finally
			// block above. ServiceDescription children are optional, and when there are none the
			// list stays empty.
			Namespaces = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				Namespaces.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
                NodeSet = Element.SelectNodes("md:ServiceDescription", Namespaces);
                if (NodeSet != null)
                {
                    int LastIndex = NodeSet.Count - 1;

                    for (i = 0; i <= LastIndex; i++)
                    {
                       SAMLElement = new TElSAMLServiceDescriptionElement();
                       SAMLElement.LoadFromXML(NodeSet.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement);
                       FServiceDescriptions.Add(SAMLElement);
                    }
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

			// RequestedAttribute children follow the same pattern and are also optional.
			Namespaces = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				Namespaces.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
                NodeSet = Element.SelectNodes("md:RequestedAttribute", Namespaces);
                if (NodeSet != null)
                {
                    int LastIndex = NodeSet.Count - 1;

                    for (i = 0; i <= LastIndex; i++)
                    {
                       SAMLElement = new TElSAMLRequestedAttributeElement();
                       SAMLElement.LoadFromXML(NodeSet.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement);
                       FRequestedAttributes.Add(SAMLElement);
                    }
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
		/// Builds a new AttributeConsumingService element in the metadata namespace for Document,
		/// without using Formatter. The element is returned rather than appended, so the caller
		/// places it in the tree.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, 
  			SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0) && (Document != null))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLAttributeConsumingServiceElement", "SaveToXML", "Document: " + Document.InnerXML);

			SBXMLCore.TElXMLDOMElement Result, ChildElement;
			int i;

			Result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "AttributeConsumingService");

			// The index is always written, including the constructor's random value if nothing
			// replaced it.
			Result.SetAttribute("index", SBStrUtils.__Global.IntToStr(FIndex));
			
			if (FUseIsDefault)
				Result.SetAttribute("isDefault", SBXMLSAMLCore.__Global.BoolToXMLStr(FIsDefault));

            // Output keeps the same rule of at least one ServiceName that LoadFromXML enforces.
            // With an empty list, 725009 is thrown before any child is appended.
            if (FServiceNames.Count < 1)
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");

            // Children are appended names first, then descriptions, then requested attributes,
            // which is the sequence order of the SAML metadata schema. Each item is saved through
            // the one-argument SaveToXML.
            int LastName = FServiceNames.Count - 1;

            for (i = 0; i <= LastName; i++)
            {
               ChildElement = (FServiceNames[i] as SBXMLSAMLCore.TElSAMLElement).SaveToXML(Document);
               Result.AppendChild(ChildElement);
            }

            int LastDescription = FServiceDescriptions.Count - 1;

            for (i = 0; i <= LastDescription; i++)
            {
               ChildElement = (FServiceDescriptions[i] as SBXMLSAMLCore.TElSAMLElement).SaveToXML(Document);
               Result.AppendChild(ChildElement);
            }

            int LastAttribute = FRequestedAttributes.Count - 1;

            for (i = 0; i <= LastAttribute; i++)
            {
               ChildElement = (FRequestedAttributes[i] as SBXMLSAMLCore.TElSAMLElement).SaveToXML(Document);
               Result.AppendChild(ChildElement);
            }

            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0) && (Result != null))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLAttributeConsumingServiceElement", "SaveToXML", "Result: " + Result.InnerXML);

            return Result;
        }
		
		// Properties
		public int Index
		{
			get { return FIndex;  }
			set { FIndex = value; }
		}
		
		public bool IsDefault
		{
			get { return FIsDefault;  }
			set { FIsDefault = value; }
		}

		public bool UseIsDefault
		{
			get { return FUseIsDefault;  }
			set { FUseIsDefault = value; }
		}
		
		public SBLists.ArrayList ServiceNames
		{
			get { return FServiceNames; }
		}
		
		public SBLists.ArrayList ServiceDescriptions
		{
			get { return FServiceDescriptions; }
		}
		
		public SBLists.ArrayList RequestedAttributes
		{
			get { return FRequestedAttributes; }
		}

		// Fields
		protected int FIndex;
		protected bool FIsDefault;
		protected bool FUseIsDefault;
		protected SBLists.ArrayList FServiceNames;
		protected SBLists.ArrayList FServiceDescriptions;
		protected SBLists.ArrayList FRequestedAttributes;
	}
}
