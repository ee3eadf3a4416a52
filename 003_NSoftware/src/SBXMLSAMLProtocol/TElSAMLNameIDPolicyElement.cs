using SBXMLCore;
using SBUtils;
using SBXMLSAMLCore;
using SBDumper;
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
	/// Represents the SAML 2.0 <c>NameIDPolicy</c> element.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The <c>NameIDPolicy</c> element expresses a requestor's constraints on the 
	/// name identifier to be used to represent the subject of the request. 
	/// Although all attributes are optional, if all are omitted then the 
	/// <c>Element</c> has no meaningful function and should be omitted.
	/// </para>
	/// </remarks>
	public class TElSAMLNameIDPolicyElement : TElSAMLElement
	{
		
		/// <summary>
		/// An empty string here means the attribute is absent, and SaveToXML then leaves it out.
		/// </summary>
		protected string FFormat;
		protected string FSPNameQualifier;
		/// <summary>
		/// Has effect only when FUseAllowCreate is true. A false AllowCreate and an absent
		/// attribute look the same unless the flag is checked.
		/// </summary>
		protected bool FAllowCreate;
		/// <summary>
		/// Records whether AllowCreate was present on load, or should be written on save.
		/// </summary>
		protected bool FUseAllowCreate;

		// private
		private void Cleanup()
		{
			// Resets the optional string attributes and marks AllowCreate as absent, which returns
			// the element to its unloaded state.
			ReleaseString(ref FFormat);
			ReleaseString(ref FSPNameQualifier);
			FUseAllowCreate = false;
		} // Cleanup
		
		// Note: --constructor--
		public TElSAMLNameIDPolicyElement() : base()
		{
			// Starts all optional attributes as absent, so a fresh policy serialises as a bare
			// NameIDPolicy element.
			FFormat = EmptyString;
			FSPNameQualifier = EmptyString;
			FUseAllowCreate = false;
		}

		// Note: --destructor--
		public override void Destroy()
		{
			Cleanup();

			base.Destroy();
		}

		// Note: TElSAMLNameIDPolicyElement.Clear
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLNameIDPolicyElement&quot;]/Method[@name=&quot;Clear&quot;]/*" />
		public override void Clear()
		{
			Cleanup();

			base.Clear();
		}

		// Note: TElSAMLNameIDPolicyElement.LoadFromXML
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLNameIDPolicyElement&quot;]/Method[@name=&quot;LoadFromXML&quot;]/*" />
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMNode TempNode;

			// The input element is traced before validation, so a null element is never
			// dereferenced here.
			if (Dumper.Dumper != null && Dumper.Dumper.Level != 0 && Element != null)
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLNameIDPolicyElement",
					"LoadFromXML", "Element: " + Element.InnerXML);
			if (Element == null)
			{
				throw new EElSAMLError(725003, "No XML element available.");
			}
			// Only the local name is checked here; the namespace is not compared.
			if (Element.LocalName != "NameIDPolicy")
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}

			// Resets the state before reading, so attributes missing from this element do not keep
			// values from an earlier load.
			Clear();
			FXMLElement = Element;

			TempNode = Element.Attributes.GetNamedItem("Format");
			if (TempNode != null)
			{
				FFormat = ((TElXMLDOMAttr)TempNode).Value;
			}
			TempNode = Element.Attributes.GetNamedItem("SPNameQualifier");
			if (TempNode != null)
			{
				FSPNameQualifier = ((TElXMLDOMAttr)TempNode).Value;
			}
			TempNode = Element.Attributes.GetNamedItem("AllowCreate");
			if (TempNode != null)
			{
				// The flag is set alongside the value, so that an explicit AllowCreate="false" is
				// written back on save.
				FAllowCreate = XMLStrToBool(((TElXMLDOMAttr)TempNode).Value);
				FUseAllowCreate = true;
			}

		} // LoadFromXML
		
		// Note: TElSAMLNameIDPolicyElement.SaveToXML
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLNameIDPolicyElement&quot;]/Method[@name=&quot;SaveToXML&quot;]/*" />
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;

			if (Dumper.Dumper != null && Dumper.Dumper.Level != 0 && Document != null)
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLNameIDPolicyElement",
					"SaveToXML", "Document: " + Document.InnerXML);
			
			// The element is always created in the SAML protocol namespace, whatever namespace it
			// was loaded from.
			Result = CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "NameIDPolicy");

			// Empty strings stand for absent attributes, so an attribute explicitly set to "" is
			// not written.
			if (Format != EmptyString)
			{
				Result.SetAttribute("Format", FFormat);
			}
			if (FSPNameQualifier != EmptyString)
			{
				Result.SetAttribute("SPNameQualifier", FSPNameQualifier);
			}
			// Writes AllowCreate only when it was loaded or set with UseAllowCreate, whether it is
			// true or false.
			if (FUseAllowCreate)
			{
				Result.SetAttribute("AllowCreate", BoolToXMLStr(FAllowCreate));
			}

			if (Dumper.Dumper != null && Dumper.Dumper.Level != 0 && Result != null)
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLNameIDPolicyElement",
					"SaveToXML", "Result: " + Result.InnerXML);
			return Result;
		} // SaveToXML
		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLNameIDPolicyElement&quot;]/Property[@name=&quot;Format&quot;]/*" />
		public string Format
		{
			get
			{
				return FFormat;
			} // Get
			set
			{
				FFormat = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLNameIDPolicyElement&quot;]/Property[@name=&quot;SPNameQualifier&quot;]/*" />
		public string SPNameQualifier
		{
			get
			{
				return FSPNameQualifier;
			} // Get
			set
			{
				FSPNameQualifier = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLNameIDPolicyElement&quot;]/Property[@name=&quot;AllowCreate&quot;]/*" />
		public bool AllowCreate
		{
			get
			{
				return FAllowCreate;
			} // Get
			set
			{
				FAllowCreate = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLNameIDPolicyElement&quot;]/Property[@name=&quot;UseAllowCreate&quot;]/*" />
		public bool UseAllowCreate
		{
			get
			{
				return FUseAllowCreate;
			} // Get
			set
			{
				FUseAllowCreate = value;
			}
		}
	}
}
