/*
 * Wraps a SAML status response whose payload is a single arbitrary XML element, kept as a raw DOM
 * node. Loading lets the base type read its own children first. It then keeps the first element
 * child whose local name is not in FBaseElementNames. Saving lets the base build the response
 * element and appends a deep copy of that node before DoAfterSave and trace output.
 */
using SBXMLCore;
using SBXMLSAMLCore;

namespace SBXMLSAMLProtocol
{
	public class TElSAMLArtifactResponseElement : TElSAMLStatusResponseType
	{
		/// <summary>
		/// This is a reference into a DOM tree that this object does not free; Cleanup only drops
		/// the reference.
		/// </summary>
		protected TElXMLDOMElement FOptional;
		
		private void Cleanup()
		{
			FOptional = null;
		}

		public TElSAMLArtifactResponseElement() : base()
		{
			FElementName = "ArtifactResponse";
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
			int I;
			bool FFound;
			base.LoadFromXML(Element);
			TElXMLDOMNode node = Element.FirstChild;
			while (node != null)
			{
				if (node is TElXMLDOMElement)
				{
					FFound = false;
					// With no name list, last is -1, the loop is skipped and the first element
					// child is taken. Example: with the list {A, B} and children A, B, C, D, C is
					// kept and D is ignored.
					int last = (FBaseElementNames != null ? FBaseElementNames.Length : 0) - 1;
					for (I = 0; I <= last; I++)
					{
						if (SBStrUtils.__Global.StringEquals(node.LocalName, FBaseElementNames[I]))
						{
							FFound = true;
							break;
						}
					}
					if (!FFound)
					{
						FOptional = node as TElXMLDOMElement;
						break;
					}
				}
				node = node.NextSibling;
			}
			// Throws when FOptional is still null after the scan, for example when every element
			// child matched a base name.
			if (FOptional == null)
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement res = base.SaveToXML(Document, Formatter);
			if (FOptional != null)
			{
				// A deep copy of the stored node is imported into Document and appended.
				res.AppendChild(Document.ImportNode(FOptional, true));
			}
			DoAfterSave(Document, res);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (res != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLArtifactResponseElement", "SaveToXML", "" + ("Result: " + res.InnerXML));
			}
			return res;
		}

		public TElXMLDOMElement Optional
		{
			get { return FOptional;  }
			set { FOptional = value;  }
		}
	}
}
