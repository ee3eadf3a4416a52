/*
 * Maps a SAML metadata KeyDescriptor element to a key-use value, an optional XML-DSig KeyInfo and
 * a list of TElSAMLEncryptionMethodType children, and back again. The object owns the KeyInfo and
 * the list's items. Cleanup, called from both Clear and Destroy, frees KeyInfo and hands the list
 * to FreeList; Destroy then frees the list object itself. LoadFromXML clears before reading, so a
 * load replaces the earlier children. Init is a second way to fill KeyInfo, from an X.509
 * certificate.
 */
namespace SBXMLSAMLMetadata
{
	
	using SBSAMLCommon = SecureBlackbox.SBSAMLCommon;
	
	
	
	
	
	
	
	public class TElSAMLKeyDescriptorElement : SBXMLSAMLCore.TElSAMLElement
	{
		
		protected TSBSAMLKeyUse FUse;
		protected SBXMLSec.TElXMLKeyInfo FKeyInfo;
		/// <summary>
		/// Holds only TElSAMLEncryptionMethodType items, because SaveToXML casts each entry to that
		/// type.
		/// </summary>
		protected SBLists.ArrayList FEncryptionMethods;
		
		
		private void  Cleanup()
		{
			object TempObj;
			TempObj = FKeyInfo;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FKeyInfo = (SBXMLSec.TElXMLKeyInfo) TempObj;
			SBXMLSAMLCore.__Global.FreeList(FEncryptionMethods);
		}
		
		public TElSAMLKeyDescriptorElement() : base()
		{
			FUse = TSBSAMLKeyUse.skuNone;
			// FKeyInfo stays null until a KeyInfo child is loaded, Init runs, or the property is
			// set.
			FEncryptionMethods = new SBLists.ArrayList();
		}
		
		public override void  Destroy()
		{
			this.Cleanup();
			object TempObj;
			TempObj = FEncryptionMethods;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FEncryptionMethods = (SBLists.ArrayList) TempObj;
			base.Destroy();
		}
		
		public override void  Clear()
		{
			this.Cleanup();
			base.Clear();
		}
		
		public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Element != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLKeyDescriptorElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			if (Element == null)
			{
				throw (new SBXMLSAMLCore.EElSAMLError(725003, "No XML element available."));
			}
			// Only the local name is compared; the element's namespace is not checked.
			if (Element.LocalName != "KeyDescriptor")
			{
				throw (new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element."));
			}
			Clear();
			FXMLElement = Element;
			SBXMLCore.TElXMLDOMNode Attrib;
			SBXMLCore.TElXMLDOMElement Child;
			SBXMLSAMLCore.TElSAMLElement el;
			SBXMLCore.TElXMLNamespaceMap nsmap = new SBXMLCore.TElXMLNamespaceMap();
			SBXMLCore.TElXMLNodeSet iteratorEvaluation = default(SBXMLCore.TElXMLNodeSet);
			Attrib = Element.Attributes.GetNamedItem("use");
			if (Attrib != null)
			{
				// use is optional. When it is absent, FUse keeps its current value, because Clear
				// does not reset it.
				FUse = __Global.StrToKeyUsage(((SBXMLCore.TElXMLDOMAttr) Attrib).Value);
			}
			// KeyInfo is looked up in the XML-DSig namespace, not in the metadata namespace.
			Child = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
			if (Child != null)
			{
				FKeyInfo = new SBXMLSec.TElXMLKeyInfo();
				FKeyInfo.LoadFromXML(Child);
			}
			try
			{
				nsmap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				// EncryptionMethod children match only in the SAML 2.0 metadata namespace, through
				// the md prefix bound just above.
				iteratorEvaluation = Element.SelectNodes("md:EncryptionMethod", nsmap);
				if (iteratorEvaluation != null)
				{
					// The bound is Count - 1 and is then incremented, so the loop runs i from 0 to
					// Count - 1. With Count 3 it loads items 0, 1 and 2; with Count 0 the guard
					// skips the loop.
					int iteratorEvaluation2 = iteratorEvaluation.Count - 1;
					int i = 0;
					if (i <= iteratorEvaluation2)
					{
						iteratorEvaluation2++;
						do 
						{
							el = new TElSAMLEncryptionMethodType();
							el.LoadFromXML((SBXMLCore.TElXMLDOMElement) (iteratorEvaluation.get_NodeDefault(i)));
							FEncryptionMethods.Add(el);
							i++;
						}
						while (i != iteratorEvaluation2);
					}
				}
			}
			finally
			{
				// This runs even when a child's LoadFromXML throws, so the node set and namespace
				// map are freed either way. Items added before the throw stay in the list.
				object TempObj;
				TempObj = iteratorEvaluation;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				iteratorEvaluation = (SBXMLCore.TElXMLNodeSet) TempObj;
				TempObj = nsmap;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				nsmap = (SBXMLCore.TElXMLNamespaceMap) TempObj;
			}
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLKeyDescriptorElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			SBXMLCore.TElXMLDOMElement el;
			int i;
			SBXMLCore.TElXMLDOMElement result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "KeyDescriptor");
			// use is written only when FUse is not the enum's zero value.
			if (FUse != 0)
			{
				result.SetAttribute("use", __Global.KeyUsageToStr(FUse));
			}
			if (FKeyInfo != null)
			{
				el = FKeyInfo.SaveToXML(Document);
				result.AppendChild(el);
			}
			// Encryption methods are written after KeyInfo, in list order.
			int iteratorEvaluation = FEncryptionMethods.Count - 1;
			i = 0;
			if (i <= iteratorEvaluation)
			{
				iteratorEvaluation++;
				do 
				{
					el = ((TElSAMLEncryptionMethodType) (FEncryptionMethods[i])).SaveToXML(Document);
					result.AppendChild(el);
					i++;
				}
				while (i != iteratorEvaluation);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLKeyDescriptorElement", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}
		
		/// <summary>
		/// Frees any existing KeyInfo and replaces it with one built from Cert's X.509 data, with
		/// IncludeKeyValue off. Use and EncryptionMethods are left unchanged.
		/// </summary>
		public void  Init(SBX509.TElX509Certificate Cert)
		{
			if (FKeyInfo != null)
			{
				object TempObj;
				TempObj = FKeyInfo;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FKeyInfo = (SBXMLSec.TElXMLKeyInfo) TempObj;
			}
			SBXMLSec.TElXMLKeyInfoX509Data X509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
			X509Data.Certificate = Cert;
			X509Data.IncludeKeyValue = false;
			X509Data.IncludeDataParams = 8;
			FKeyInfo = new SBXMLSec.TElXMLKeyInfo();
			FKeyInfo.SetKeyData(X509Data);
		}
		
		public TSBSAMLKeyUse Use
		{
			get
			{
				return FUse;
			}
			
			set
			{
				FUse = value;
			}
			
		}
		
		public SBXMLSec.TElXMLKeyInfo KeyInfo
		{
			get
			{
				return FKeyInfo;
			}
			
			// The setter does not free the previous KeyInfo. Whatever is assigned is freed later
			// by Clear, Destroy or Init.
			set
			{
				FKeyInfo = value;
			}
			
		}
		
		public SBLists.ArrayList EncryptionMethods
		{
			get
			{
				return FEncryptionMethods;
			}
			
			// Replacing the list does not free the old one; Destroy frees whichever list is set at
			// that time.
			set
			{
				FEncryptionMethods = value;
			}
			
		}
	}
}
