/*
 * Extends the role descriptor mapping with the four child groups of an SSO descriptor:
 * ArtifactResolutionService, SingleLogoutService and ManageNameIDService endpoints, plus
 * NameIDFormat strings. LoadFromXML lets the base read the role-descriptor part, picks the
 * namespace to search in, then fills each list through the matching element class. SaveToXML
 * appends the children after the base element's content, in the same group order. The object owns
 * the endpoint lists: Cleanup, shared by Clear and Destroy, empties them, and Destroy then frees
 * the list objects. AutoAssignIndexes, on by default, lets saving renumber the artifact resolution
 * endpoints.
 */
namespace SBXMLSAMLMetadata
{
	
	using SBSAMLCommon = SecureBlackbox.SBSAMLCommon;
	
	
	
	
	
	
	
	
	
	
	public class TElSAMLSSODescriptorType : TElSAMLRoleDescriptorElement
	{
		
		protected SBLists.ArrayList FArtifactResolutionServices;
		protected SBLists.ArrayList FSingleLogoutServices;
		protected SBLists.ArrayList FManageNameIDServices;
		protected SBStringList.TElStringList FNameIDFormats;
		/// <summary>
		/// When true, SaveToXML gives each artifact resolution endpoint without ExplicitIndex its
		/// 1-based list position as index.
		/// </summary>
		protected bool FAutoAssignIndexes;
		
		
		/// <summary>
		/// Leaves the list objects in place so that Clear can be followed by a new load; only
		/// Destroy frees the lists themselves.
		/// </summary>
		private void Cleanup()
		{
			SBXMLSAMLCore.__Global.FreeList(FArtifactResolutionServices);
			SBXMLSAMLCore.__Global.FreeList(FSingleLogoutServices);
			SBXMLSAMLCore.__Global.FreeList(FManageNameIDServices);
			FNameIDFormats.Clear();
		}
		
		public TElSAMLSSODescriptorType() : base()
		{
			FArtifactResolutionServices = new SBLists.ArrayList();
			FSingleLogoutServices = new SBLists.ArrayList();
			FManageNameIDServices = new SBLists.ArrayList();
			FNameIDFormats = new SBStringList.TElStringList();
			FAutoAssignIndexes = true;
		}
		
		public override void  Destroy()
		{
			this.Cleanup();
			object TempObj;
			TempObj = FArtifactResolutionServices;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FArtifactResolutionServices = (SBLists.ArrayList) TempObj;
			TempObj = FSingleLogoutServices;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FSingleLogoutServices = (SBLists.ArrayList) TempObj;
			TempObj = FManageNameIDServices;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FManageNameIDServices = (SBLists.ArrayList) TempObj;
			TempObj = FNameIDFormats;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FNameIDFormats = (SBStringList.TElStringList) TempObj;
			base.Destroy();
		}
		
		public override void  Clear()
		{
			this.Cleanup();
			base.Clear();
		}
		
		public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			SBXMLSAMLCore.TElSAMLElement el;
			SBXMLCore.TElXMLNamespaceMap nsmap;
			SBXMLCore.TElXMLNodeSet iteratorEvaluation = default(SBXMLCore.TElXMLNodeSet);
			int i;
			string nsdefault;
			// Children are searched in the element's own namespace only when it is neither SAML
			// 2.0 nor SAML 1.1 metadata. An empty, 2.0 or 1.1 namespace all bind md to SAML 2.0,
			// so the children of a 1.1 element are still looked up in the 2.0 namespace.
			if (Element.NamespaceURI != "")
			{
				if (!SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:2.0:metadata") && !SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:1.1:metadata"))
				{
					nsdefault = Element.NamespaceURI;
				}
				else
				{
					nsdefault = "urn:oasis:names:tc:SAML:2.0:metadata";
				}
			}
			else
			{
				nsdefault = "urn:oasis:names:tc:SAML:2.0:metadata";
			}
			// Each of the four selections gets a fresh namespace map. Its finally block frees that
			// map and the node set even if a child load throws.
			nsmap = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				nsmap.AddNamespace("md", nsdefault);
				iteratorEvaluation = Element.SelectNodes("md:ArtifactResolutionService", nsmap);
				if (iteratorEvaluation != null)
				{
					int iteratorEvaluation2 = iteratorEvaluation.Count - 1;
					i = 0;
					if (i <= iteratorEvaluation2)
					{
						iteratorEvaluation2++;
						do 
						{
							// Artifact resolution entries use the indexed element class, so each
							// one needs an index attribute or loading throws 725009.
							el = new TElSAMLArtifactResolutionServiceElement();
							el.LoadFromXML((SBXMLCore.TElXMLDOMElement) (iteratorEvaluation.get_NodeDefault(i)));
							FArtifactResolutionServices.Add(el);
							i++;
						}
						while (i != iteratorEvaluation2);
					}
				}
			}
			finally
			{
				object TempObj;
				TempObj = iteratorEvaluation;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				iteratorEvaluation = (SBXMLCore.TElXMLNodeSet) TempObj;
				TempObj = nsmap;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				nsmap = (SBXMLCore.TElXMLNamespaceMap) TempObj;
			}
			nsmap = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				nsmap.AddNamespace("md", nsdefault);
				iteratorEvaluation = Element.SelectNodes("md:SingleLogoutService", nsmap);
				if (iteratorEvaluation != null)
				{
					int iteratorEvaluation2 = iteratorEvaluation.Count - 1;
					i = 0;
					if (i <= iteratorEvaluation2)
					{
						iteratorEvaluation2++;
						do 
						{
							// Single logout entries use the plain endpoint class, so no index or
							// isDefault is read.
							el = new TElSAMLSingleLogoutServiceElement();
							el.LoadFromXML((SBXMLCore.TElXMLDOMElement) (iteratorEvaluation.get_NodeDefault(i)));
							FSingleLogoutServices.Add(el);
							i++;
						}
						while (i != iteratorEvaluation2);
					}
				}
			}
			finally
			{
				object TempObj2;
				TempObj2 = iteratorEvaluation;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				iteratorEvaluation = (SBXMLCore.TElXMLNodeSet) TempObj2;
				TempObj2 = nsmap;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				nsmap = (SBXMLCore.TElXMLNamespaceMap) TempObj2;
			}
			nsmap = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				nsmap.AddNamespace("md", nsdefault);
				iteratorEvaluation = Element.SelectNodes("md:ManageNameIDService", nsmap);
				if (iteratorEvaluation != null)
				{
					int iteratorEvaluation2 = iteratorEvaluation.Count - 1;
					i = 0;
					if (i <= iteratorEvaluation2)
					{
						iteratorEvaluation2++;
						do 
						{
							el = new TElSAMLManageNameIDServiceElement();
							el.LoadFromXML((SBXMLCore.TElXMLDOMElement) (iteratorEvaluation.get_NodeDefault(i)));
							FManageNameIDServices.Add(el);
							i++;
						}
						while (i != iteratorEvaluation2);
					}
				}
			}
			finally
			{
				object TempObj3;
				TempObj3 = iteratorEvaluation;
				SBUtils.__Global.FreeAndNil(ref TempObj3);
				iteratorEvaluation = (SBXMLCore.TElXMLNodeSet) TempObj3;
				TempObj3 = nsmap;
				SBUtils.__Global.FreeAndNil(ref TempObj3);
				nsmap = (SBXMLCore.TElXMLNamespaceMap) TempObj3;
			}
			nsmap = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				nsmap.AddNamespace("md", nsdefault);
				iteratorEvaluation = Element.SelectNodes("md:NameIDFormat", nsmap);
				if (iteratorEvaluation != null)
				{
					int iteratorEvaluation2 = iteratorEvaluation.Count - 1;
					i = 0;
					if (i <= iteratorEvaluation2)
					{
						iteratorEvaluation2++;
						do 
						{
							// Only the text content of each NameIDFormat element is kept; its
							// attributes are not read.
							FNameIDFormats.Add(((SBXMLCore.TElXMLDOMElement) (iteratorEvaluation.get_NodeDefault(i))).TextContent);
							i++;
						}
						while (i != iteratorEvaluation2);
					}
				}
			}
			finally
			{
				object TempObj4;
				TempObj4 = iteratorEvaluation;
				SBUtils.__Global.FreeAndNil(ref TempObj4);
				iteratorEvaluation = (SBXMLCore.TElXMLNodeSet) TempObj4;
				TempObj4 = nsmap;
				SBUtils.__Global.FreeAndNil(ref TempObj4);
				nsmap = (SBXMLCore.TElXMLNamespaceMap) TempObj4;
			}
		}
		
		/// <summary>
		/// The output order is the base content, then artifact resolution, single logout and
		/// ManageNameID endpoints, then NameIDFormat; each group keeps its list order.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement el;
			int i;
			SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
			int iteratorEvaluation = FArtifactResolutionServices.Count - 1;
			i = 0;
			if (i <= iteratorEvaluation)
			{
				iteratorEvaluation++;
				do 
				{
					// Auto-numbering writes into the stored element itself, so the new index stays
					// after saving. Example: with three entries where the second has ExplicitIndex
					// true and index 7, they save as indexes 1, 7 and 3.
					if (FAutoAssignIndexes && !((TElSAMLArtifactResolutionServiceElement) (FArtifactResolutionServices[i])).ExplicitIndex)
					{
						((TElSAMLArtifactResolutionServiceElement) (FArtifactResolutionServices[i]))._Index = i + 1;
					}
					el = ((TElSAMLArtifactResolutionServiceElement) (FArtifactResolutionServices[i])).SaveToXML(Document);
					result.AppendChild(el);
					i++;
				}
				while (i != iteratorEvaluation);
			}
			// Single logout and ManageNameID entries are saved as stored, with no renumbering.
			iteratorEvaluation = FSingleLogoutServices.Count - 1;
			i = 0;
			if (i <= iteratorEvaluation)
			{
				iteratorEvaluation++;
				do 
				{
					el = ((TElSAMLSingleLogoutServiceElement) (FSingleLogoutServices[i])).SaveToXML(Document);
					result.AppendChild(el);
					i++;
				}
				while (i != iteratorEvaluation);
			}
			iteratorEvaluation = FManageNameIDServices.Count - 1;
			i = 0;
			if (i <= iteratorEvaluation)
			{
				iteratorEvaluation++;
				do 
				{
					el = ((TElSAMLManageNameIDServiceElement) (FManageNameIDServices[i])).SaveToXML(Document);
					result.AppendChild(el);
					i++;
				}
				while (i != iteratorEvaluation);
			}
			iteratorEvaluation = FNameIDFormats.Count - 1;
			i = 0;
			if (i <= iteratorEvaluation)
			{
				iteratorEvaluation++;
				do 
				{
					// NameIDFormat elements are always created in the SAML 2.0 metadata namespace,
					// whatever namespace was used to load them.
					el = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "NameIDFormat");
					el.TextContent = FNameIDFormats[i];
					result.AppendChild(el);
					i++;
				}
				while (i != iteratorEvaluation);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLSSODescriptorType", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}
		
		/// <summary>
		/// The list properties are read-only, but callers may add or remove items directly. Each
		/// entry must be the class SaveToXML casts to for that list, and items still present at
		/// Clear or Destroy are passed to FreeList.
		/// </summary>
		public SBLists.ArrayList ArtifactResolutionServices
		{
			get
			{
				return FArtifactResolutionServices;
			}
			
		}
		
		public SBLists.ArrayList SingleLogoutServices
		{
			get
			{
				return FSingleLogoutServices;
			}
			
		}
		
		public SBLists.ArrayList ManageNameIDService
		{
			get
			{
				return FManageNameIDServices;
			}
			
		}
		
		public SBStringList.TElStringList NameIDFormats
		{
			get
			{
				return FNameIDFormats;
			}
			
		}
		
		public bool AutoAssignIndexes
		{
			get
			{
				return FAutoAssignIndexes;
			}
			
			set
			{
				FAutoAssignIndexes = value;
			}
			
		}
	}
}
