/*
 * Reads and writes a NameIDMappingRequest, which is the base request content plus exactly one
 * identifier and a NameIDPolicy. LoadFromXML requires both and throws otherwise, keeping whichever
 * of the three identifier element kinds it finds first. SaveToXML appends the identifier and then
 * the policy to the element the base type builds, so both fields must be set before saving.
 */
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
	/// Represents the SAML 2.0 <c>NameIDMappingRequest</c> element.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This request carries the identifier to be mapped (<c>BaseID</c>, <c>NameID</c> or 
	/// <c>EncryptedID</c>) and the <c>NameIDPolicy</c> for the requested identifier.
	/// </para>
	/// </remarks>
	public class TElSAMLNameIDMappingRequestElement : TElSAMLRequestAbstractType
	{
		
		/// <summary>
		/// Declared as the common TElSAMLID type so it can hold a BaseID, NameID or EncryptedID
		/// element object. Cleanup owns and frees it.
		/// </summary>
		protected TElSAMLID FNameID;
		protected TElSAMLNameIDPolicyElement FNameIDPolicy;

		// private
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		} // FreeAndNil

		/// <summary>
		/// Frees the identifier and policy objects; Clear and Destroy both go through here.
		/// </summary>
		private void Cleanup()
		{
			FreeAndNil(ref FNameID);
			FreeAndNil(ref FNameIDPolicy);
		} // Cleanup
		
		// Note: --constructor--
		public TElSAMLNameIDMappingRequestElement() : base()
		{
			FElementName = "NameIDMappingRequest";
		}

		// Note: --destructor--
		public override void Destroy()
		{
			Cleanup();

			base.Destroy();
		}

		// Note: TElSAMLNameIDMappingRequestElement.Clear
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLNameIDMappingRequestElement&quot;]/Method[@name=&quot;Clear&quot;]/*" />
		public override void Clear()
		{
			Cleanup();

			base.Clear();
		}

		// Note: TElSAMLNameIDMappingRequestElement.LoadFromXML
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLNameIDMappingRequestElement&quot;]/Method[@name=&quot;LoadFromXML&quot;]/*" />
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);

			// == load NameID

			var NewElement = SamlFindChildElement(Element, "BaseID",
				"urn:oasis:names:tc:SAML:2.0:assertion");
			// The three identifier kinds are tried in the order BaseID, NameID, EncryptedID, all
			// in the assertion namespace. Once one is found the rest are not searched, so if a
			// request carried both NameID and EncryptedID, only NameID would be loaded.
			if (NewElement != null)
			{
				FNameID = new TElSAMLBaseIDElement();

				FNameID.LoadFromXML(NewElement);
			}
			else
			{
				NewElement = SamlFindChildElement(Element, "NameID",
					"urn:oasis:names:tc:SAML:2.0:assertion");
				if (NewElement != null)
				{
					FNameID = new TElSAMLNameIDElement();

					FNameID.LoadFromXML(NewElement);
				}
				else
				{
					NewElement = SamlFindChildElement(Element, "EncryptedID",
						"urn:oasis:names:tc:SAML:2.0:assertion");
					if (NewElement != null)
					{
						FNameID = new TElSAMLEncryptedIDElement();

						FNameID.LoadFromXML(NewElement);
					}
				}
			}

			// None of the three kinds was found, so the request has no identifier and the load
			// fails with code 725009.
			if (FNameID == null)
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}

			// == load NameIDPolicy

			NewElement = SamlFindChildElement(Element, "NameIDPolicy",
				"urn:oasis:names:tc:SAML:2.0:protocol");
			if (NewElement != null)
			{
				FNameIDPolicy = new TElSAMLNameIDPolicyElement();

				FNameIDPolicy.LoadFromXML(NewElement);
			}
			else
			{
				// NameIDPolicy is also required. Without it the load fails with the same code,
				// even though the identifier has already been loaded.
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
		} // LoadFromXML
		
		// Note: TElSAMLNameIDMappingRequestElement.SaveToXML
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLNameIDMappingRequestElement&quot;]/Method[@name=&quot;SaveToXML&quot;]/*" />
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result, T;

			// The identifier is appended first and the policy second, the order the SAML 2.0
			// NameIDMappingRequest schema lists them in. FNameID and FNameIDPolicy are used
			// without a null test, so both must be assigned, by LoadFromXML or through the
			// properties, before this is called.
			Result = base.SaveToXML(Document, Formatter);

			// ==== Save NameID

			T = FNameID.SaveToXML(Document, Formatter);
			Result.AppendChild(T);

			// ==== Save NameIDPolicy

			T = FNameIDPolicy.SaveToXML(Document, Formatter);
			Result.AppendChild(T);

			// DoAfterSave receives the element only after both children are appended.
			DoAfterSave(Document, Result);

			if (Dumper.Dumper != null && Dumper.Dumper.Level != 0 && Result != null)
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLNameIDMappingRequestElement",
					"SaveToXML", "Result: " + Result.InnerXML);
			return Result;
		} // SaveToXML
		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLNameIDMappingRequestElement&quot;]/Property[@name=&quot;NameID&quot;]/*" />
		public TElSAMLID NameID
		{
			get
			{
				return FNameID;
			} // Get
			set
			{
				// Any of the identifier subclasses may be assigned. SaveToXML calls that object's
				// own SaveToXML, so the subclass decides which element is written.
				FNameID = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLNameIDMappingRequestElement&quot;]/Property[@name=&quot;NameIDPolicy&quot;]/*" />
		public TElSAMLNameIDPolicyElement NameIDPolicy
		{
			get
			{
				return FNameIDPolicy;
			} // Get
			set
			{
				FNameIDPolicy = value;
			}
		}
	}
}
