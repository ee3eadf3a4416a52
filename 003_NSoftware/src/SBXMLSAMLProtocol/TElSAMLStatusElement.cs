/*
 * Models a SAML Status made of a required status code and an optional message and detail, each
 * held as its own owned child object. Loading accepts the status code from the SAML 2.0, 1.1 or
 * 1.0 protocol namespace, tried in that order, but looks for the message and detail only in the
 * SAML 2.0 namespace. Saving writes SAML 2.0 elements in the order StatusCode, StatusMessage,
 * StatusDetail, skipping absent optional parts. Assign deep-copies each present part into a new
 * child.
 */
using SBXMLCore;
using SBXMLSAMLCore;

namespace SBXMLSAMLProtocol
{
	public class TElSAMLStatusElement : TElSAMLElement
	{
		/// <summary>
		/// The three children are owned: Cleanup frees them, while the property setters swap
		/// references without freeing what they replace.
		/// </summary>
		protected TElSAMLStatusCodeElement FStatusCode;

		protected TElSAMLStatusMessageElement FStatusMessage;

		protected TElSAMLStatusDetailElement FStatusDetail;
		
		private void Cleanup()
		{
			{
				object obj = FStatusCode;
				SBUtils.__Global.FreeAndNil(ref obj);
				FStatusCode = (TElSAMLStatusCodeElement)obj;
			}
			{
				object obj = FStatusMessage;
				SBUtils.__Global.FreeAndNil(ref obj);
				FStatusMessage = (TElSAMLStatusMessageElement)obj;
			}
			{
				object obj = FStatusDetail;
				SBUtils.__Global.FreeAndNil(ref obj);
				FStatusDetail = (TElSAMLStatusDetailElement)obj;
			}
		}

		public override void Destroy()
		{
			Cleanup();
			base.Destroy();
		}

		public override void Assign(TElSAMLElement Other)
		{
			if (!(Other is TElSAMLStatusElement))
			{
				throw new EElSAMLError("Invalid type cast");
			}
			base.Assign(Other);
			// Frees the current children before copying, so parts absent in the source end up null
			// here instead of keeping old values.
			Cleanup();
			TElSAMLStatusElement src = Other as TElSAMLStatusElement;
			if (src.StatusCode != null)
			{
				FStatusCode = new TElSAMLStatusCodeElement();
				FStatusCode.Assign(src.StatusCode);
			}
			if (src.StatusMessage != null)
			{
				FStatusMessage = new TElSAMLStatusMessageElement();
				FStatusMessage.Assign(src.StatusMessage);
			}
			if (src.StatusDetail != null)
			{
				FStatusDetail = new TElSAMLStatusDetailElement();
				FStatusDetail.Assign(src.StatusDetail);
			}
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
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusElement", "LoadFromXML", "" + ("Element: " + Element.InnerXML));
			}
			if (Element == null)
			{
				throw new EElSAMLError(725003, "No XML element available.");
			}
			if (!(Element.LocalName == "Status"))
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			// Resets all three children first, so a message or detail from an earlier load does
			// not remain when the new element lacks one.
			Clear();
			FXMLElement = Element;
			TElXMLDOMElement el = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "StatusCode", "urn:oasis:names:tc:SAML:2.0:protocol");
			// Example: a Status whose StatusCode sits in the 1.1 protocol namespace misses the
			// first lookup and is found by the second.
			if (el == null)
			{
				el = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "StatusCode", "urn:oasis:names:tc:SAML:1.1:protocol");
			}
			if (el == null)
			{
				el = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "StatusCode", "urn:oasis:names:tc:SAML:1.0:protocol");
			}
			if (el != null)
			{
				FStatusCode = new TElSAMLStatusCodeElement();
				FStatusCode.LoadFromXML(el);
			}
			else
			{
				// Throws when no StatusCode is found in any of the three namespaces.
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			// A message or detail in the 1.1 or 1.0 namespace is not found here and stays null.
			el = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "StatusMessage", "urn:oasis:names:tc:SAML:2.0:protocol");
			if (el != null)
			{
				FStatusMessage = new TElSAMLStatusMessageElement();
				FStatusMessage.LoadFromXML(el);
			}
			el = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "StatusDetail", "urn:oasis:names:tc:SAML:2.0:protocol");
			if (el != null)
			{
				FStatusDetail = new TElSAMLStatusDetailElement();
				FStatusDetail.LoadFromXML(el);
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Document != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusElement", "SaveToXML", "" + ("Document: " + Document.InnerXML));
			}
			TElXMLDOMElement result;
			TElXMLDOMElement res = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "Status");
			// StatusCode is written without a check, so it must be set before saving. A successful
			// load ensures it is, since loading throws otherwise.
			result = FStatusCode.SaveToXML(Document, Formatter);
			res.AppendChild(result);
			if (FStatusMessage != null)
			{
				result = FStatusMessage.SaveToXML(Document, Formatter);
				res.AppendChild(result);
			}
			if (FStatusDetail != null)
			{
				result = FStatusDetail.SaveToXML(Document, Formatter);
				res.AppendChild(result);
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (res != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusElement", "SaveToXML", "" + ("Result: " + res.InnerXML));
			}
			return res;
		}

		public TElSAMLStatusCodeElement StatusCode
		{
			get { return FStatusCode;  }
			set { FStatusCode = value;  }
		}

		public TElSAMLStatusMessageElement StatusMessage
		{
			get { return FStatusMessage;  }
			set { FStatusMessage = value;  }
		}

		public TElSAMLStatusDetailElement StatusDetail
		{
			get { return FStatusDetail;  }
			set { FStatusDetail = value;  }
		}
	}
}
