/*
 * Holds the text of a SAML StatusMessage as a single string. Loading checks the element's local
 * name, resets state and takes the element's text content. Saving creates a StatusMessage element
 * in the SAML 2.0 protocol namespace and sets that text on it.
 */
using SBXMLCore;
using SBXMLSAMLCore;

namespace SBXMLSAMLProtocol
{
	public class TElSAMLStatusMessageElement : TElSAMLElement
	{
		/// <summary>
		/// No constructor initialises this field, unlike the strings in the status code class, so
		/// it holds the field default until it is loaded, assigned or set.
		/// </summary>
		protected string FStatusMessage;
		
		private void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FStatusMessage);
		}

		public override void Destroy()
		{
			Cleanup();
			base.Destroy();
		}

		public override void Assign(TElSAMLElement Other)
		{
			// The type check happens before base.Assign, so a mismatched source changes nothing.
			if (!(Other is TElSAMLStatusMessageElement))
			{
				throw new EElSAMLError("Invalid type cast");
			}
			base.Assign(Other);
			Cleanup();
			TElSAMLStatusMessageElement src = Other as TElSAMLStatusMessageElement;
			FStatusMessage = src.StatusMessage;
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
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusMessageElement", "LoadFromXML", "" + ("Element: " + Element.InnerXML));
			}
			if (Element == null)
			{
				throw new EElSAMLError(725003, "No XML element available.");
			}
			// Only the local name is compared, so the namespace of the incoming element is not
			// enforced.
			if (!(Element.LocalName == "StatusMessage"))
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			Clear();
			FXMLElement = Element;
			FStatusMessage = Element.TextContent;
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Document != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusMessageElement", "SaveToXML", "" + ("Document: " + Document.InnerXML));
			}
			TElXMLDOMElement res = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "StatusMessage");
			res.TextContent = FStatusMessage;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (res != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusMessageElement", "SaveToXML", "" + ("Result: " + res.InnerXML));
			}
			return res;
		}

		public string StatusMessage
		{
			get { return FStatusMessage;  }
			set { FStatusMessage = value;  }
		}
	}
}
