/*
 * Reads and writes an IDPEntry element that has one required ProviderID and optional Name and Loc
 * attributes. LoadFromXML checks the element, clears earlier values and fails if ProviderID is
 * missing. SaveToXML builds a new protocol-namespace element from the three strings, and an empty
 * Name or Loc means that attribute is left out.
 */
using SBXMLCore;
using SBXMLSAMLCore;
using SBDumper;
using SBUtils;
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
	/// Represents the SAML 2.0 <c>IDPEntry</c> element.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The <c>IDPEntry</c> element specifies a single identity provider by its required 
	/// <c>ProviderID</c> attribute, with an optional <c>Name</c> and <c>Loc</c>. 
	/// </para>
	/// </remarks>
	public class TElSAMLIDPEntryElement : TElSAMLElement
	{
		
		protected string FProviderID;
		protected string FName;
		protected string FLoc;

		// private
		private void Cleanup()
		{
			ReleaseString(ref FProviderID);
			ReleaseString(ref FName);
			ReleaseString(ref FLoc);
		} // Cleanup
		
		// Note: --constructor--
		public TElSAMLIDPEntryElement() : base()
		{
			// Empty strings mark Name and Loc as absent for SaveToXML.
			FProviderID = EmptyString;
			FName = EmptyString;
			FLoc = EmptyString;
		}

		// Note: --destructor--
		public override void Destroy()
		{
			Cleanup();

			base.Destroy();
		}

		// Note: TElSAMLIDPEntryElement.Clear
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLIDPEntryElement&quot;]/Method[@name=&quot;Clear&quot;]/*" />
		public override void Clear()
		{
			Cleanup();

			base.Clear();
		}

		// Note: TElSAMLIDPEntryElement.LoadFromXML
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLIDPEntryElement&quot;]/Method[@name=&quot;LoadFromXML&quot;]/*" />
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMNode TempNode;

			// The trace runs before the null check, which is why it tests Element for null itself.
			if (Dumper.Dumper != null && Dumper.Dumper.Level != 0 && Element != null)
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLIDPEntryElement",
					"LoadFromXML", "Element: " + Element.InnerXML);
			if (Element == null)
			{
				throw new EElSAMLError(725003, "No XML element available.");
			}
			// Only the local name is compared, so an IDPEntry in any namespace, or in none, is
			// accepted.
			if (Element.LocalName != "IDPEntry")
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}

			// Clear runs before reading so that values from an earlier load do not survive when
			// the new element lacks Name or Loc. The source element is then kept in FXMLElement.
			Clear();
			FXMLElement = Element;

			TempNode = Element.Attributes.GetNamedItem("ProviderID");
			if (TempNode != null)
			{
				FProviderID = ((TElXMLDOMAttr)TempNode).Value;
			}
			else
			{
				// ProviderID is the one required attribute. Its absence aborts the load after
				// Clear has already emptied the previous values.
				throw new EElSAMLError("Missing required attribute");
			}
			TempNode = Element.Attributes.GetNamedItem("Name");
			if (TempNode != null)
			{
				FName = ((TElXMLDOMAttr)TempNode).Value;
			}
			TempNode = Element.Attributes.GetNamedItem("Loc");
			if (TempNode != null)
			{
				FLoc = ((TElXMLDOMAttr)TempNode).Value;
			}

		} // LoadFromXML
		
		// Note: TElSAMLIDPEntryElement.SaveToXML
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLIDPEntryElement&quot;]/Method[@name=&quot;SaveToXML&quot;]/*" />
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;

			if (Dumper.Dumper != null && Dumper.Dumper.Level != 0 && Document != null)
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLIDPEntryElement",
					"SaveToXML", "Document: " + Document.InnerXML);
			
			// A new element is created in Document under the protocol namespace and returned. This
			// method does not append it anywhere itself.
			Result = CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "IDPEntry");

			// ProviderID is written even when empty, unlike Name and Loc, so an object that was
			// never loaded or assigned saves ProviderID with an empty value.
			Result.SetAttribute("ProviderID", FProviderID);

			if (FName != EmptyString)
			{
				Result.SetAttribute("Name", FName);
			}
			if (FLoc != EmptyString)
			{
				Result.SetAttribute("Loc", FLoc);
			}

			if (Dumper.Dumper != null && Dumper.Dumper.Level != 0 && Result != null)
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLIDPEntryElement",
					"SaveToXML", "Result: " + Result.InnerXML);
			return Result;
		} // SaveToXML
		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLIDPEntryElement&quot;]/Property[@name=&quot;ProviderID&quot;]/*" />
		public string ProviderID
		{
			get
			{
				return FProviderID;
			} // Get
			set
			{
				FProviderID = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLIDPEntryElement&quot;]/Property[@name=&quot;Name&quot;]/*" />
		public string Name
		{
			get
			{
				return FName;
			} // Get
			set
			{
				FName = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLIDPEntryElement&quot;]/Property[@name=&quot;Loc&quot;]/*" />
		public string Loc
		{
			get
			{
				return FLoc;
			} // Get
			set
			{
				FLoc = value;
			}
		}
	}
}
