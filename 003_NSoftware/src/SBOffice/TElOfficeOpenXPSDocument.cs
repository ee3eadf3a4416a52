/*
 * Reads and extends the fixed-document structure and signature-definition parts of an OpenXPS
 * package opened through the base package class. On extraction it finds the fixed document
 * sequence part, builds a fixed-document object for each listed entry, then loads every distinct
 * signature-definitions part related to those documents. It then pairs each loaded definition with
 * at most one signature handler that claims it. New definitions are written as XML into a
 * definitions part related to the matching fixed document, creating that part when the
 * relationship is missing. Close and Destroy free the owned definition and fixed-document objects,
 * so both lists are empty or released afterwards.
 */
namespace SBOffice
{
	using System;
	using SBOfficePackage;
	using SBOfficeCommon;
	using SBOfficeXMLCore;
	using SBUtils;
	using System.IO;
	using SBStrUtils;
	using SBXMLCore;
	using SBStringList;
	using SBLists;
	using SBArrayList;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// Keeps the fixed documents in sequence order and the signature definitions in load or add
	/// order; both lists own their items and are emptied by Close.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElOfficeOpenXPSDocument : TElOfficeOpenXMLPackage
	{
		private SBLists.ArrayList FSignatureDefinitions;
		private SBLists.ArrayList FFixedDocuments;

        private int GetFixedDocumentCount() 
		{
			int result = FFixedDocuments.Count;
			return result;
		}

		private int GetSignatureDefinitionCount() 
		{
			int result = FSignatureDefinitions.Count;
			return result;
		}

		/// <summary>
		/// Valid indices are 0 to FixedDocumentCount - 1; any other value raises a document error
		/// that carries the index instead of returning null.
		/// </summary>
		private TElOfficeOpenXPSFixedDocument GetFixedDocument(int Index) 
		{
			TElOfficeOpenXPSFixedDocument result;
			if ((Index >= 0) && (Index < FFixedDocuments.Count))
			{
				result = FFixedDocuments[Index] as TElOfficeOpenXPSFixedDocument;
			}
			else
			{
				throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);
			}
			return result;
		}

		/// <summary>
		/// Same bounds rule as GetFixedDocument, applied to the signature-definition list.
		/// </summary>
		private TElOfficeOpenXPSSignatureDefinition GetSignatureDefinition(int Index) 
		{
			TElOfficeOpenXPSSignatureDefinition result;
			if ((Index >= 0) && (Index < FSignatureDefinitions.Count))
			{
				result = FSignatureDefinitions[Index] as TElOfficeOpenXPSSignatureDefinition;
			}
			else
			{
				throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);
			}
			return result;
		}
	
		/// <summary>
		/// Runs after the base class has read the package, so the package relationships are
		/// available before the sequence part is looked up.
		/// </summary>
		protected override void ExtractDocumentInfo() 
		{
			TElOfficeOpenXPSDocument _this = this;
			base.ExtractDocumentInfo();
			// An OpenXPS package without a fixed-representation relationship cannot be read, so
			// extraction stops with an error here.
			TElOfficePackagePart partss = GetPackageRelatedPartByType("http://schemas.microsoft.com/xps/2005/06/fixedrepresentation");
			if (partss == null)
			{
				throw new EElOfficeDocumentError(733234, "Fixed Document Sequence part not found");
			}
			System.IO.Stream s = partss.GetStream();
			try
			{
				s.Position = 0;
				TElXMLDOMDocument doc = new TElXMLDOMDocument();
				try
				{
					doc.LoadFromStream(s);
					SBOfficeXMLCore.TElOfficeXMLFixedDocumentSequence seq = new SBOfficeXMLCore.TElOfficeXMLFixedDocumentSequence();
					try
					{
						seq.LoadFromXML(doc.DocumentElement);
						// With an empty sequence rindex is -1 and the loop body never runs,
						// leaving no fixed documents.
						int rindex = seq.Count - 1;
						int z = 0;
						if (z <= rindex)
						{
							int count535 = rindex + 1;
							while (count535 > 0)
							{
								TElOfficeOpenXPSFixedDocument doc1 = new TElOfficeOpenXPSFixedDocument(this);
								try
								{
									// Sequence entries are relative IRIs, so each is converted to
									// a URI and resolved against the directory of the sequence
									// part to get an absolute part name.
									doc1.FURI = SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(partss.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(seq[z]));
									doc1.ExtractPageInfos();
									FFixedDocuments.Add(doc1);
								}
								catch (System.Exception)
								{
									object docObj = doc1;
									SBUtils.__Global.FreeAndNil(ref docObj);
									throw;
								}
								z++;
								count535--;
							}
						}
					}
					finally
					{
						object seqObj = seq;
						SBUtils.__Global.FreeAndNil(ref seqObj);
					}
				}
				finally
				{
					object xmlObj = doc;
					SBUtils.__Global.FreeAndNil(ref xmlObj);
				}
			}
			finally
			{
				partss.CloseStream();
			}
			// Runs only after every fixed document has been added, because definitions are found
			// through each document's relationships.
			_this.ExtractSignatureDefinitions();
		}

		/// <summary>
		/// First collects signature definitions from every fixed document, then matches them to
		/// signature handlers.
		/// </summary>
		protected void ExtractSignatureDefinitions() 
		{
			TElOfficeOpenXPSDocument _this = this;
			TElOfficePackagePart part;
			TElStringList lst = new TElStringList();
			TElOfficeOpenXPSSignatureDefinition def;
			int z, i, rindex;
			try
			{
				rindex = FFixedDocuments.Count - 1;
				z = 0;
				if (z <= rindex)
				{
					int count536 = rindex + 1;
					while (count536 > 0)
					{
						part = FPackage.GetPart((FFixedDocuments[z] as TElOfficeOpenXPSFixedDocument).URI);
						part = FPackage.GetRelatedPartByType(part, "http://schemas.microsoft.com/xps/2005/06/signature-definitions");
						// Several fixed documents can point at the same definitions part; the URI
						// list makes sure each part is parsed once, so its definitions are not
						// added twice.
						if ((part != null) && (lst.IndexOf(part.URI) < 0))
						{
							lst.Add(part.URI);
						    _this.LoadSignatureDefinitions(part);
						}
						z++;
						count536--;
					}
				}
			}
			finally
			{
				object lstObj = lst;
				SBUtils.__Global.FreeAndNil(ref lstObj);
			}
			// For each handler, the first definition not yet taken that the handler reports as
			// attached is linked both ways; the break ends only the inner scan, so each handler
			// claims at most one definition and each definition gets at most one handler.
			rindex = FSignatureHandlers.Count - 1;
			z = 0;
			if (z <= rindex)
			{
				int count537 = rindex + 1;
				while (count537 > 0)
				{
					int rindex2 = FSignatureDefinitions.Count - 1;
					i = 0;
					if (i <= rindex2)
					{
						int count538 = rindex2 + 1;
						while (count538 > 0)
						{
							def = FSignatureDefinitions[i] as TElOfficeOpenXPSSignatureDefinition;
							if (def.FSignatureHandler == null)
							{
								if ((FSignatureHandlers[z] as TElOfficeOpenXMLCustomSignatureHandler).IsAttachedToSignatureView(def))
								{
									def.FSignatureHandler = FSignatureHandlers[z] as TElOfficeOpenXMLCustomSignatureHandler;
									(FSignatureHandlers[z] as TElOfficeOpenXMLCustomSignatureHandler).FSignatureView = def;
									break;
								}
							}
							i++;
							count538--;
						}
					}
					z++;
					count537--;
				}
			}
		}

		/// <summary>
		/// Appends one definition object per SignatureDefinition child element in the definitions
		/// namespace; other nodes are skipped silently.
		/// </summary>
		protected void LoadSignatureDefinitions(TElOfficePackagePart Part) 
		{
			System.IO.Stream s = Part.GetStream();
			try
			{
				s.Position = 0;
				TElXMLDOMDocument doc = new TElXMLDOMDocument();
				try
				{
					doc.LoadFromStream(s);
					TElXMLDOMElement el = doc.DocumentElement;
					// The root must be a SignatureDefinitions element in the definitions
					// namespace, otherwise the whole part is rejected and nothing from it is
					// added.
					if ((el == null) || (el.LocalName != "SignatureDefinitions") || (!SBOfficeXMLCore.__Global.oxpsSignatureDefinitionsNamespace.IsEqual(el.NamespaceURI)))
					{
						throw new EElOfficeDocumentError(733235, "Invalid Signature Definitions part");
					}
					for (TElXMLDOMNode x = el.FirstChild; x != null; x = x.NextSibling)
					{
						if (((x.NodeType == (int) TSBDOMNodeType.ntELEMENT) && (x.LocalName == "SignatureDefinition")) && SBOfficeXMLCore.__Global.oxpsSignatureDefinitionsNamespace.IsEqual(x.NamespaceURI))
						{
							SBOfficeXMLCore.TElOfficeXMLSignatureDefinition sig = new SBOfficeXMLCore.TElOfficeXMLSignatureDefinition();
							try
							{
								sig.LoadFromXML(x as TElXMLDOMElement);
								// The definition is added to the list only after LoadFromXML
								// succeeds, so a malformed element leaves no entry behind.
								TElOfficeOpenXPSSignatureDefinition def = new TElOfficeOpenXPSSignatureDefinition(this);
								FSignatureDefinitions.Add(def);
								def.FSpotID = sig.SpotID;
								def.FIntent = sig.Intent;
								def.FPageURI = sig.SpotLocation.PageURI;
								def.FSignBy = sig.SignBy;
								def.FSigningLocation = sig.SigningLocation;
								def.FSignerName = sig.SignerName;
								def.FStartX = sig.SpotLocation.StartX;
								def.FStartY = sig.SpotLocation.StartY;
							}
							finally
							{
								object sigObj = sig;
								SBUtils.__Global.FreeAndNil(ref sigObj);
							}
						}
					}
				}
				finally
				{
					object xmlObj = doc;
					SBUtils.__Global.FreeAndNil(ref xmlObj);
				}
			}
			finally
			{
				Part.CloseStream();
			}
		}

		public TElOfficeOpenXPSDocument() : base()
		{
			FDocumentFormat = TSBOfficeDocumentFormat.OpenXPS;
			FSignatureDefinitions = new SBLists.ArrayList();
			FFixedDocuments = new SBLists.ArrayList();
		}

		/// <summary>
		/// Closes first so the contained definitions and documents are freed while their lists
		/// still exist; the fields then take back whatever FreeAndNil leaves in the local.
		/// </summary>
		public override void Destroy()
		{
			if (FOpened)
			{
				Close();
			}
			object listObj = FFixedDocuments;
			SBUtils.__Global.FreeAndNil(ref listObj);
			FFixedDocuments = listObj as SBLists.ArrayList;
			listObj = FSignatureDefinitions;
			SBUtils.__Global.FreeAndNil(ref listObj);
			FSignatureDefinitions = listObj as SBLists.ArrayList;
			base.Destroy();
		}

		/// <summary>
		/// Adds a definition with no page placement: empty page URI and origin 0,0, which sends it
		/// to the first fixed document.
		/// </summary>
		public int AddSignatureDefinition(string Intent, string SignerName, string SignerLocation, System.DateTime SignBy) 
		{
			TElOfficeOpenXPSDocument _this = this;
			int result = _this.AddSignatureDefinition(Intent, SignerName, SignerLocation, SignBy, "", 0, 0);
			return result;
		}
        
		/// <summary>
		/// Builds a definition with a random 16-byte GUID as its spot ID and hands it to the
		/// overload that writes it into the package.
		/// </summary>
		public int AddSignatureDefinition(string Intent, string SignerName, string SignerLocation, 
			System.DateTime SignBy, string PageURI, double StartX, double StartY) 
		{
			TElOfficeOpenXPSDocument _this = this;
			TElOfficeOpenXPSSignatureDefinition def;
			byte[] guid = null;
			try
			{
				// Created without an owner; the writing overload sets the owner only after the XML
				// is saved.
				def = new TElOfficeOpenXPSSignatureDefinition(null);
				SBUtils.__Global.SetLength(ref guid, 16);
			    SBRandom.__Global.SBRndGenerate(ref guid, (guid != null) ? guid.Length : 0);
				def.SpotIDGUID = new System.Guid(guid);
				def.SignByUTC = SignBy;
				def.Intent = Intent;
				def.SignerName = SignerName;
				def.SigningLocation = SignerLocation;
				def.PageURI = PageURI;
				def.StartX = StartX;
				def.StartY = StartY;
				try
				{
					return _this.AddSignatureDefinition(def);
				}
				catch (System.Exception)
				{
					object defObj = def;
					SBUtils.__Global.FreeAndNil(ref defObj);
					throw;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref guid);
			}
		}

		/// <summary>
		/// Picks the fixed document that hosts the target page, ensures it has a
		/// signature-definitions part, appends the definition's XML there, and returns the
		/// definition's index in the list.
		/// </summary>
		public int AddSignatureDefinition(TElOfficeOpenXPSSignatureDefinition SigDef)
		{
			if (FPackage == null)
			{
				throw new EElOfficeDocumentError(733195, "Document is not opened");
			}
			if (SigDef == null)
			{
				throw new EElOfficeDocumentError(733236, "No signature definition available");
			}
			
			TElOfficePackagePart part = null;

			// With an empty page URI the first fixed document is the default target.
			if (((SigDef.PageURI == null) || (SigDef.PageURI.Length == 0)) && (FFixedDocuments.Count > 0))
			{
				part = FPackage.GetPart((FFixedDocuments[0] as TElOfficeOpenXPSFixedDocument).URI);
			}
			int rindex = FFixedDocuments.Count - 1;
			int z = 0;
			if (z <= rindex)
			{
				int count539 = rindex + 1;
				while (count539 > 0)
				{
					int rindex2 = (FFixedDocuments[z] as TElOfficeOpenXPSFixedDocument).Count - 1;
					int i = 0;
					if (i <= rindex2)
					{
						int count540 = rindex2 + 1;
						while (count540 > 0)
						{
							// A document containing a page whose source matches PageURI replaces
							// the default, and the search stops at the first such document.
							if (SBOfficeXMLCore.__Global.ComparePartURI((FFixedDocuments[z] as TElOfficeOpenXPSFixedDocument)[i].Source, SigDef.PageURI) == 0)
							{
								part = FPackage.GetPart((FFixedDocuments[z] as TElOfficeOpenXPSFixedDocument).URI);
								break;
							}
							i++;
							count540--;
						}
					}
					if (part != null)
					{
						break;
					}
					z++;
					count539--;
				}
			}

			// Reached when the page URI matches no page and no default applies, including when
			// there are no fixed documents at all.
			if (part == null)
			{
				throw new EElOfficeDocumentError(733233, "Fixed Document part not found");
			}
			
			TElOfficePackagePart sigDefPart = null;
			SBOfficeXMLCore.TElOfficeOpenXMLRelationship rel = part.Relationships.GetRelationshipByType("http://schemas.microsoft.com/xps/2005/06/signature-definitions");
			// Only an internal relationship with a non-empty target is followed; otherwise a new
			// definitions part is created below.
			if (rel != null && rel.TargetMode == TRelTargetMode.tmInternal && !string.IsNullOrEmpty(rel.Target))
			{
			    sigDefPart = FPackage.GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(part.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(rel.Target)));
			}
			
			if (sigDefPart == null)
			{
				// The first new part uses this fixed name; later ones go beside the fixed
				// document, e.g. if sig1.def and sig2.def already exist there, ind ends at 3 and
				// sig3.def is created.
				string path = "/xmls/sig.def";
				if (FPackage.GetPart(path) != null)
				{
					path = SBOfficeXMLCore.__Global.GetPartURIPath(part.URI);
					int ind = 1;
					while (FPackage.GetPart(path + "/sig" + ind + ".def") != null)
					{
						ind++;
					}
					path = path + "/sig" + ind + ".def";
				}
				sigDefPart = FPackage.CreatePart(path, "application/vnd.ms-package.xpssignaturedefinitions+xml");
				// The relationship target is stored relative to the fixed document's directory,
				// matching how the load path resolves it.
				part.Relationships.Add(SBOfficeXMLCore.__Global.GenerateUniqueIdForRelationship(
					part.Relationships), 
					SBOfficeXMLCore.__Global.GetRelativePartURI(sigDefPart.URI, SBOfficeXMLCore.__Global.GetPartURIPath(part.URI)), 
					"http://schemas.microsoft.com/xps/2005/06/signature-definitions");
				SBUtils.__Global.ReleaseString(ref path);
			}
			
			System.IO.Stream s = sigDefPart.GetStream(false);
			try
			{
				s.Position = 0;
				TElXMLDOMDocument doc = new TElXMLDOMDocument();
				try
				{
					// A newly created part is empty, so parsing is skipped and a fresh
					// SignatureDefinitions root is created instead.
					if (s.Length > 0)
					{
						doc.LoadFromStream(s);
					}
					if (doc.DocumentElement == null)
					{
						doc.AppendChild(doc.CreateElementNS(SBOfficeXMLCore.__Global.oxpsSignatureDefinitionsNamespace.DefaultVersion, "SignatureDefinitions"));
					}
					TElXMLDOMElement el = doc.DocumentElement;
					if ((el.LocalName != "SignatureDefinitions") || (!SBOfficeXMLCore.__Global.oxpsSignatureDefinitionsNamespace.IsEqual(el.NamespaceURI)))
					{
						throw new EElOfficeXMLError(734210, "Invalid XML element");
					}
					SBOfficeXMLCore.TElOfficeXMLSignatureDefinition sig = new SBOfficeXMLCore.TElOfficeXMLSignatureDefinition();
					try
					{
						sig.SpotID = SigDef.SpotID;
						sig.Intent = SigDef.Intent;
						sig.SignBy = SigDef.SignBy;
						sig.SigningLocation = SigDef.SigningLocation;
						sig.SignerName = SigDef.SignerName;
						sig.SpotLocation.PageURI = SigDef.PageURI;
						sig.SpotLocation.StartX = SigDef.StartX;
						sig.SpotLocation.StartY = SigDef.StartY;
						el.AppendChild(sig.SaveToXML(doc));
					}
					finally
					{
						object sigObj = sig;
						SBUtils.__Global.FreeAndNil(ref sigObj);
					}
					// Rewrites the whole document from the start, and the length is cut to the
					// written size so no bytes of the earlier content remain after the new end.
					s.Position = 0;
					doc.SaveToStream(s);
					s.SetLength(s.Position);
				}
				finally
				{
					object xmlObj = doc;
					SBUtils.__Global.FreeAndNil(ref xmlObj);
				}
			}
			finally
			{
				sigDefPart.CloseStream();
			}
			SigDef.FPackage = this;
			int result = FSignatureDefinitions.Add(SigDef);
			return result;
		}
        
		/// <summary>
		/// Does nothing when not open; otherwise closes the base package first, then frees every
		/// definition and fixed document and empties both lists.
		/// </summary>
		public override void Close() 
		{
			if (!FOpened)
			{
				return;
			}
			base.Close();
			int z;
			int rindex364 = FSignatureDefinitions.Count - 1;
			z = 0;
			if (z <= rindex364)
			{
				int count541 = rindex364 + 1;
				while (count541 > 0)
				{
					(FSignatureDefinitions[z] as TElOfficeOpenXPSSignatureDefinition).Free();
					FSignatureDefinitions[z] = null;
					z++;
					count541--;
				}
			}
			FSignatureDefinitions.Clear();
			int rindex365 = FFixedDocuments.Count - 1;
			z = 0;
			if (z <= rindex365)
			{
				int count542 = rindex365 + 1;
				while (count542 > 0)
				{
					(FFixedDocuments[z] as TElOfficeOpenXPSFixedDocument).Free();
					FFixedDocuments[z] = null;
					z++;
					count542--;
				}
			}
			FFixedDocuments.Clear();
		}
        
		public int FixedDocumentCount
		{
			get
			{
				TElOfficeOpenXPSDocument _this = this;
				return _this.GetFixedDocumentCount();
			}
		}
        
		public int SignatureDefinitionCount
		{
			get
			{
				TElOfficeOpenXPSDocument _this = this;
				return _this.GetSignatureDefinitionCount();
			}
		}
        
		/// <summary>
		/// Exposes the fixed documents under the indexer name FixedDocuments; the range rule of
		/// GetFixedDocument applies.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("FixedDocuments")]
		public TElOfficeOpenXPSFixedDocument this[int Index]
		{
			get
			{
				TElOfficeOpenXPSDocument _this = this;
				return _this.GetFixedDocument(Index);
			}
		}
        
		/// <summary>
		/// Accessor for indexed signature definitions, with the same range check as the
		/// fixed-document indexer.
		/// </summary>
		[SpecialName]
		public TElOfficeOpenXPSSignatureDefinition get_SignatureDefinitions(int Index)
		{
			TElOfficeOpenXPSDocument _this = this;
			return _this.GetSignatureDefinition(Index);
		}
	}
}
