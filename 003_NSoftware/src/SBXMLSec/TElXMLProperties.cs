using System;
using System.Collections;

using SBXMLSec;
using SBXMLDefs;
using SBXMLCore;
using SBX509;
using SBUtils;
using SBConstants;

namespace SBXMLSec
{
	/// <summary>
    /// Represents the XML Properties element.
    /// </summary>
	public class TElXMLProperties : TElXMLCustomElement
    {
        protected string FNamePrefix;
        protected string FNamespaceURI;
        protected string FPrefix;
        protected string FID;
        protected SBLists.ArrayList FProperties;

        protected void ClearProperties()
        {
            // Each property is freed before the list is cleared, because the collection owns the
            // items it holds.
            for (int i = 0; i <= FProperties.Count - 1; i++)
            {
                ((TElXMLProperty) FProperties[i]).Free();
                // The slot is nulled after Free so no freed object stays reachable through the
                // list, even briefly.
                FProperties[i] = null;
            }

            FProperties.Clear();
        }

        protected int GetCount()
        {
            int Result = FProperties.Count;
			return Result;
        }

        protected TElXMLProperty GetProperty(int Index)
        {
            if ((Index < 0) || (Index > this.Count - 1))
				throw new EElXMLError((int) 724995, @"Index out of bounds ({0}).", Index);

			return FProperties[Index] as TElXMLProperty;
        }

        /// <summary>
        /// Creates an empty instance of the TElXMLProperties.
        /// </summary>
        public TElXMLProperties()
        {
            FProperties = new SBLists.ArrayList();
        }

        public override void Destroy()
        {
            ClearProperties();
            // FreeAndNil takes an object by ref, so the typed field goes through a local and is
            // read back, which leaves FProperties null.
            object PropertiesObj = FProperties;
            SBUtils.__Global.FreeAndNil(ref PropertiesObj);
            FProperties = (SBLists.ArrayList) PropertiesObj;
            SBUtils.__Global.ReleaseString(ref FID);
            SBUtils.__Global.ReleaseString(ref FNamePrefix);
            SBUtils.__Global.ReleaseString(ref FNamespaceURI);
            SBUtils.__Global.ReleaseString(ref FPrefix);
			base.Destroy(); 
        }

        public bool IsEmpty()
        {
            // An object counts as empty only when it has no Id and no properties. Prefix and
            // namespace settings do not count.
            bool Result = string.IsNullOrEmpty(FID) && FProperties.Count == 0;
			return Result;
        }

        /// <summary>
        /// Loads XML from the appropriate XML DOM structure.
        /// </summary>
        /// <param name="Element">The XML element to load the data from.</param>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            // Existing properties are freed before validation, so a failed load still leaves the
            // object empty.
            Clear();
            if (Element == null)
				throw new EElXMLError((int) 725003, @"No XML element available.");

            // The local name must be FNamePrefix plus "Properties", and either the namespace URI
            // or the prefix must match; a matching prefix alone is accepted even when the
            // namespace differs.
            if ((Element.LocalName != FNamePrefix + "Properties")
                    || ((Element.NamespaceURI != FNamespaceURI) && (Element.Prefix != FPrefix)))
				throw new EElXMLError((int) 725009, @"Invalid XML element: expected {0}:{1} element", FPrefix, FNamePrefix + "Properties");

            // The element is recorded before the children are parsed, so a later exception leaves
            // FXMLElement pointing at the rejected input.
            this.FXMLElement = Element;
            this.FID = Element["Id"];

            for (TElXMLDOMNode Child = Element.FirstChild; Child != null; Child = Child.NextSibling)
            {
                // Only elements in the expected namespace or prefix are parsed. Elements in any
                // other namespace fall to the next check and are rejected as invalid nodes.
                if ((Child.NodeType == ((int)TElXMLNodeType.ntElement)) &&
                        ((Child.NamespaceURI == FNamespaceURI) || (Child.Prefix == FPrefix)))
                {
                    if (Child.LocalName == FNamePrefix + "Property")
                    {
                        var PropElement = Child as TElXMLDOMElement;

                        var prop = new TElXMLProperty();
                        prop.ID = PropElement["Id"];
                        prop.Target = PropElement["Target"];
                        // The source element is kept so SaveToXML can copy its child nodes later.
                        // The property holds a reference to the live DOM node, not a copy.
                        prop.PropertyNode = PropElement;
                        Add(prop);
                    }
					else
						throw new EElXMLError((int) 725009, @"Invalid XML element.");
				}
                else if ((Child.NodeType != ((int)TElXMLNodeType.ntText)) && (Child.NodeType != ((int)TElXMLNodeType.ntComment)))
					throw new EElXMLError((int) 725008, @"Invalid XML node.");
			}
        }

        /// <summary>
        /// Saves the data to the specified XML DOM structure.
        /// </summary>
        /// <param name="Document">XML DOM document to save data to.</param>
        /// <param name="Formatter">XML formatter to configure spacing and CData</param>
        /// <returns>The TElXMLDOMElement instance corresponding to the current object.</returns>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter = null)
        {
            TElXMLDOMElement Result = Document.CreateElementNS(FNamespaceURI, FNamePrefix + "Properties");
            this.FXMLElement = Result;

            if (FID?.Length > 0)
                Result.SetAttribute("Id", this.FID);
            
            for (int i = 0; i <= FProperties.Count - 1; i++)
            {
                TElXMLDOMElement Element = Document.CreateElementNS(FNamespaceURI, FNamePrefix + "Property");
                if ((FProperties[i] as TElXMLProperty).ID?.Length > 0)
                    Element.SetAttribute("Id",(FProperties[i] as TElXMLProperty).ID);
                // Target is always written, even when null or empty, while Id is written only when
                // it is non-empty.
                Element.SetAttribute("Target",(FProperties[i] as TElXMLProperty).Target);

                if ((FProperties[i] as TElXMLProperty).PropertyNode != null)
                {
                    // Deep clones are made into Document so nodes loaded from another document can
                    // be appended here without being moved out of their source.
                    for (TElXMLDOMNode Node = (FProperties[i] as TElXMLProperty).PropertyNode.FirstChild; Node != null; Node = Node.NextSibling) 
                        Element.AppendChild(Node.CloneNode (true, Document));
				}

            	// The formatter decides the whitespace around each appended child. A null
            	// formatter is passed through unchanged.
            	TElXMLCustomFormatter.AppendElement(Formatter, Result, Element);
            }
	return Result;
        }

        /// <summary>
        /// Adds the AProperty to the collection.
        /// </summary>
        /// <param name="AProperty">The property to be added.</param>
        /// <returns>The index of an added property.</returns>
        public int Add(TElXMLProperty AProperty)
        {
            // A null property is ignored and -1 is returned instead of an index.
            if (AProperty != null)
				return FProperties.Add (AProperty);
			
			return -1;
        }

        /// <summary>
        /// Inserts the AProperty to the collection.
        /// </summary>
        public void Insert(int Index, TElXMLProperty AProperty)
        {
            // A null property is ignored silently. An out-of-range Index is not checked here and
            // is left to the list.
            if (AProperty != null)
                FProperties.Insert(Index, AProperty);
        }

        /// <summary>
        /// Deletes the property with the specified index from the collection.
        /// </summary>
        /// <param name="Index">The index of the property to be deleted.</param>
        public void Delete(int Index)
        {
            if ((Index < 0) || (Index > this.Count - 1))
				throw new EElXMLError((int) 724995, @"Index out of bounds ({0}).", Index);
			((TElXMLProperty) FProperties[Index]).Free();
            FProperties.RemoveAt(Index);
        }

        /// <summary>
        /// Clears the data structure.
        /// </summary>
        public override void Clear()
        {
        	ClearProperties ();
            // Clear resets only the Id and the properties. The prefix and namespace fields keep
            // their values.
            FID = SBXMLDefs.__Global.EmptyXMLString;
        }

        /// <summary>
        /// Returns the count of the properties in the Properties collection.
        /// </summary>
        public int Count
        {
            get { return GetCount(); }
        }

        /// <summary>
        /// Determines the Id attribute value.
        /// </summary>
        public string ID
        {
            get { return FID; }

            set { FID = value; }
        }

        /// <summary>
        /// Returns the property corresponding to the specified index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Properties")]
        public TElXMLProperty this[int Index]
        {
            get { return GetProperty(Index); }
        }

        /// <summary>
        /// The default indexed property as a method.
        /// </summary>
        public TElXMLProperty get_PropertiesDefault(int Index)
        {
            return GetProperty(Index);
        }

    }

    
}
