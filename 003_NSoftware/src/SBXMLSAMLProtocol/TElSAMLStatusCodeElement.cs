/*
 * Represents a SAML status code as a required top-level Value plus at most one nested SubValue,
 * both strings. Loading reads the Value attribute. If a nested StatusCode exists in the SAML 2.0
 * protocol namespace, it is parsed with a temporary instance and only its Value is kept. Saving
 * rebuilds the same two-level structure in the SAML 2.0 protocol namespace, again through a
 * temporary child instance.
 */
using SBXMLCore;
using SBXMLSAMLCore;

namespace SBXMLSAMLProtocol
{
	public class TElSAMLStatusCodeElement : TElSAMLElement
	{
		protected string FValue;

		/// <summary>
		/// Empty means there is no nested status code, and SaveToXML then writes none.
		/// </summary>
		protected string FSubValue;
		
		private void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FValue);
			SBUtils.__Global.ReleaseString(ref FSubValue);
		}

		public TElSAMLStatusCodeElement() : base()
		{
			FValue = SBStrUtils.__Global.EmptyString;
			FSubValue = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			Cleanup();
			base.Destroy();
		}

		public override void Assign(TElSAMLElement Other)
		{
			// The type check comes before any change, so a source of the wrong type leaves this
			// object untouched.
			if (!(Other is TElSAMLStatusCodeElement))
			{
				throw new EElSAMLError("Invalid type cast");
			}
			base.Assign(Other);
			Cleanup();
			TElSAMLStatusCodeElement src = Other as TElSAMLStatusCodeElement;
			FValue = src.Value;
			FSubValue = src.SubValue;
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Element != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusCodeElement", "LoadFromXML", "" + ("Element: " + Element.InnerXML));
			}
			if (Element == null)
			{
				throw new EElSAMLError(725003, "No XML element available.");
			}
			// Only the local name is checked, so a StatusCode from any namespace is accepted here.
			if (!(Element.LocalName == "StatusCode"))
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			// State is reset before reading so nothing from an earlier load survives, for example
			// a SubValue when the new element has no nested code.
			Clear();
			FXMLElement = Element;
			TElXMLDOMNode attr = Element.Attributes.GetNamedItem("Value");
			if (attr != null)
			{
				FValue = (attr as TElXMLDOMAttr).Value;
			}
			else
			{
				throw new EElSAMLError("Missing required attribute");
			}
			// Only one level of nesting is kept. For codes A containing B containing C, Value
			// becomes A and SubValue becomes B, while C is parsed by the temporary instance and
			// then discarded with it.
			TElXMLDOMElement el = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "StatusCode", "urn:oasis:names:tc:SAML:2.0:protocol");
			if (el != null)
			{
				TElSAMLStatusCodeElement subStatus = new TElSAMLStatusCodeElement();
				try
				{
					subStatus.LoadFromXML(el);
					FSubValue = subStatus.Value;
				}
				finally
				{
					object obj = subStatus;
					SBUtils.__Global.FreeAndNil(ref obj);
					subStatus = (TElSAMLStatusCodeElement)obj;
				}
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Document != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusCodeElement", "SaveToXML", "" + ("Document: " + Document.InnerXML));
			}
			TElXMLDOMElement result;
			TElXMLDOMElement res = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "StatusCode");
			res.SetAttribute("Value", FValue);
			if (!SBStrUtils.__Global.StringEquals(FSubValue, SBStrUtils.__Global.EmptyString))
			{
				// A temporary instance serialises SubValue so the nested element gets the same
				// namespace and attribute form as this one. It is freed in finally even if saving
				// throws.
				TElSAMLStatusCodeElement status = new TElSAMLStatusCodeElement();
				try
				{
					status.Value = FSubValue;
					result = status.SaveToXML(Document, Formatter);
					res.AppendChild(result);
				}
				finally
				{
					object obj = status;
					SBUtils.__Global.FreeAndNil(ref obj);
					status = (TElSAMLStatusCodeElement)obj;
				}
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (res != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusCodeElement", "SaveToXML", "" + ("Result: " + res.InnerXML));
			}
			return res;
		}

		public string Value
		{
			get { return FValue;  }
			set { FValue = value;  }
		}

		public string SubValue
		{
			get { return FSubValue;  }
			set { FSubValue = value;  }
		}
	}
}
