/*
 * Reads and writes a Scoping element with an optional ProxyCount attribute, an optional IDPList
 * child and any number of RequesterID children. The requester IDs live in a string list the object
 * creates once and keeps until Destroy; Clear only empties it. The IDPList child is created on
 * load and freed by Cleanup. LoadFromXML clears old state before reading, and SaveToXML writes
 * ProxyCount, then IDPList, then one RequesterID per list entry in list order.
 */
using SBXMLCore;
using SBXMLSAMLCore;
using SBDumper;
using SBUtils;
using SBStringList;
using SBStrUtils;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBXMLSAMLCore.__Global;
using Dumper = SBDumper.__Global;

/*
 * SBXMLSAMLProtocol is a unit for Elements of SAMLP
 */

namespace SBXMLSAMLProtocol
{
	// Note: --class--
	/// <summary>
	/// Represents the SAML 2.0 <c>Scoping</c> element.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The <c>Scoping</c> element specifies the identity providers trusted by the requester 
	/// (<c>IDPList</c>), the number of proxying steps allowed (<c>ProxyCount</c>) and the 
	/// requesters on whose behalf the request is made (<c>RequesterID</c>). 
	/// </para>
	/// </remarks>
	public class TElSAMLScopingElement : TElSAMLElement
	{
			
		/// <summary>
		/// -1 means there is no ProxyCount. SetProxyCount refuses negative values, so only the
		/// constructor and Cleanup produce -1.
		/// </summary>
		protected int FProxyCount;
		protected TElSAMLIDPListElement FIDPList;
		/// <summary>
		/// Created in the constructor and freed only in Destroy, so the list returned by
		/// RequesterIDs stays the same object across Clear and LoadFromXML calls.
		/// </summary>
		protected TElStringList FRequesterIDs;


		// private
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		} // FreeAndNil

		private void Cleanup()
		{
			FreeAndNil(ref FIDPList);

			// The list is emptied rather than freed because Clear uses Cleanup, and the object
			// must keep a usable list afterwards.
			FRequesterIDs.Clear();

			FProxyCount = -1;
		} // Cleanup

		// protected
		protected void SetProxyCount(int Value)
		{
			// Zero is accepted and there is no upper limit. For example, a ProxyCount of -1 in the
			// XML throws here during LoadFromXML.
			if (Value < 0)
			{
				throw new EElSAMLError("Invalid attribute value");
			}
			FProxyCount = Value;
		}
			
		// Note: --constructor--
		public TElSAMLScopingElement() : base()
		{
			FRequesterIDs = new TElStringList();
			FProxyCount = -1;
		}

		// Note: --destructor--
		public override void Destroy()
		{
			// Cleanup runs before the list is freed because it calls FRequesterIDs.Clear, which
			// needs the list to still exist.
			Cleanup();

			FreeAndNil(ref FRequesterIDs);

			base.Destroy();
		}

		// Note: TElSAMLScopingElement.Clear
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLScopingElement&quot;]/Method[@name=&quot;Clear&quot;]/*" />
		public override void Clear()
		{
			Cleanup();

			base.Clear();
		}

		// Note: TElSAMLScopingElement.LoadFromXML
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLScopingElement&quot;]/Method[@name=&quot;LoadFromXML&quot;]/*" />
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMNode TempNode;
			TElXMLDOMElement SubElement;
			TElXMLNamespaceMap NsMap;
			// Nodes starts as null because the finally block reads it even when SelectNodes throws
			// before assigning it.
			TElXMLNodeSet Nodes = null;

			if (Dumper.Dumper != null && Dumper.Dumper.Level != 0 && Element != null)
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLScopingElement",
					"LoadFromXML", "Element: " + Element.InnerXML);
			if (Element == null)
			{
				throw new EElSAMLError(725003, "No XML element available.");
			}
			// Only the local name is checked, so the namespace of the Scoping element itself is
			// not enforced.
			if (Element.LocalName != "Scoping")
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}

			// Clear empties FRequesterIDs first, so IDs from an earlier load are not mixed with
			// the new ones.
			Clear();
			FXMLElement = Element;

			TempNode = Element.Attributes.GetNamedItem("ProxyCount");
			if (TempNode != null)
			{
				SetProxyCount(StrToInt(((TElXMLDOMAttr)TempNode).Value));
			}

			// == load IDPList

			SubElement = SamlFindChildElement(Element, "IDPList",
				"urn:oasis:names:tc:SAML:2.0:protocol");
			if (SubElement != null)
			{
				FIDPList = new TElSAMLIDPListElement();

				FIDPList.LoadFromXML(SubElement);
			}

			// == load requester IDs
			NsMap = new TElXMLNamespaceMap();

			try
			{
				// The samlp prefix exists only inside this map, so the query below matches
				// RequesterID in the protocol namespace whatever prefix the document itself uses.
				NsMap.AddNamespace("samlp", "urn:oasis:names:tc:SAML:2.0:protocol");

				// The relative path selects the direct RequesterID children of Scoping in document
				// order. Each one's text content becomes one list entry, so three RequesterID
				// elements give three entries.
				Nodes = Element.SelectNodes("samlp:RequesterID", NsMap);
				if (Nodes != null)
				{
					for (int i = 0; i < Nodes.Count; i++)
					{
						FRequesterIDs.Add(((TElXMLDOMElement)Nodes[i]).TextContent);
					}
				}
			}
			finally
			{
				// The node set and the namespace map are freed even if the query or a cast throws.
				FreeAndNil(ref Nodes);
				FreeAndNil(ref NsMap);
			}
		} // LoadFromXML
		
		// Note: TElSAMLScopingElement.SaveToXML
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLScopingElement&quot;]/Method[@name=&quot;SaveToXML&quot;]/*" />
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result, Child;
			int i;

			if (Dumper.Dumper != null && Dumper.Dumper.Level != 0 && Document != null)
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLScopingElement",
					"SaveToXML", "Document: " + Document.InnerXML);
			
			Result = CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "Scoping");

			// ProxyCount is written only when it is not the -1 unset marker, and 0 is written as
			// "0".
			if (FProxyCount != -1)
			{
				Result.SetAttribute("ProxyCount", IntToStr(FProxyCount));
			}
			if (FIDPList != null)
			{
				Child = FIDPList.SaveToXML(Document, Formatter);
				Result.AppendChild(Child);
			}

			// Writes one RequesterID child per list entry after IDPList, matching the order
			// LoadFromXML reads back. An empty list writes none.
			for (i = 0; i < FRequesterIDs.Count; i++)
			{
				Child = CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "RequesterID");
				Child.TextContent = FRequesterIDs[i];

				Result.AppendChild(Child);
			}

			if (Dumper.Dumper != null && Dumper.Dumper.Level != 0 && Result != null)
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLScopingElement",
					"SaveToXML", "Result: " + Result.InnerXML);
			return Result;
		} // SaveToXML
		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLScopingElement&quot;]/Property[@name=&quot;ProxyCount&quot;]/*" />
		public int ProxyCount
		{
			get
			{
				return FProxyCount;
			} // Get
			set
			{
				// Assignment goes through SetProxyCount, so ProxyCount cannot be set back to -1
				// through this property; Clear is the way to drop it.
				SetProxyCount(value);
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLScopingElement&quot;]/Property[@name=&quot;IDPList&quot;]/*" />
		public TElSAMLIDPListElement IDPList
		{
			get
			{
				return FIDPList;
			} // Get
			set
			{
				// The assigned object becomes owned by this element, and Cleanup frees it.
				FIDPList = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLScopingElement&quot;]/Property[@name=&quot;RequesterIDs&quot;]/*" />
		public TElStringList RequesterIDs
		{
			get
			{
				// Read-only, so the list object itself never changes and callers edit only its
				// contents.
				return FRequesterIDs;
			} // Get
		}
	}
}
