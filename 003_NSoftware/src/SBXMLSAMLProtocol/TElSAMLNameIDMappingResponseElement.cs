/*
 * Holds a SAML name-ID mapping response whose one required identifier is either a plain NameID or
 * an EncryptedID element, both stored through the common TElSAMLID type. Loading reads the base
 * response, then looks for NameID in the SAML 2.0 assertion namespace and falls back to
 * EncryptedID. Saving appends the identifier's own serialisation after the base content, then runs
 * DoAfterSave.
 */
using SBXMLCore;
using SBXMLSAMLCore;

namespace SBXMLSAMLProtocol
{
	public class TElSAMLNameIDMappingResponseElement : TElSAMLStatusResponseType
	{
		/// <summary>
		/// This object owns the identifier: Cleanup frees it, while the setter replaces the
		/// reference without freeing the previous one.
		/// </summary>
		protected TElSAMLID FNameID;
		
		private void Cleanup()
		{
			{
				object obj = FNameID;
				SBUtils.__Global.FreeAndNil(ref obj);
				FNameID = (TElSAMLID)obj;
			}
		}

		public TElSAMLNameIDMappingResponseElement() : base()
		{
			FElementName = "NameIDMappingResponse";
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

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			TElXMLDOMElement el = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "NameID", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (el != null)
			{
				FNameID = new TElSAMLNameIDElement();
				FNameID.LoadFromXML(el);
			}
			else
			{
				el = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "EncryptedID", "urn:oasis:names:tc:SAML:2.0:assertion");
				if (el != null)
				{
					FNameID = new TElSAMLEncryptedIDElement();
					FNameID.LoadFromXML(el);
				}
			}
			// Reached with null when neither NameID nor EncryptedID exists, so loading fails
			// instead of leaving the identifier empty.
			if (FNameID == null)
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement n;
			TElXMLDOMElement res = base.SaveToXML(Document, Formatter);
			// Expects NameID to be set, as it is after a successful load.
			n = FNameID.SaveToXML(Document, Formatter);
			res.AppendChild(n);
			DoAfterSave(Document, res);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (res != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLNameIDMappingResponseElement", "SaveToXML", "" + ("Result: " + res.InnerXML));
			}
			return res;
		}

		public TElSAMLID NameID
		{
			get { return FNameID;  }
			set { FNameID = value;  }
		}
	}
}
