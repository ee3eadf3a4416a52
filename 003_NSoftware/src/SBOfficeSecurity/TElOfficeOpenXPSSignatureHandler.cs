/*
 * Builds and checks the set of package parts that an XPS digital signature must cover, on top of
 * the shared Open XML signature handler. AddDocument and IsDocumentSigned both call
 * CollectXPSDocumentParts, which walks the package from its fixed representation part to each
 * fixed document and then to each page, using CollectFixedDocumentParts and
 * CollectFixedDocumentPagesParts. The walk fills two lists shared by all three methods: the URIs
 * of parts to sign, and signed relationship parts that record which relationship types must be
 * covered for each source part. AddDocument moves the collected parts into the handler's
 * signed-part list, while IsDocumentSigned compares a fresh collection against what is already
 * signed. Attaching to an XPS signature definition derives the signature id and file name from its
 * spot id.
 */
using System;
using SBOffice;
using SBOfficeCommon;
using SBOfficeXMLCore;
using SBUtils;

namespace SBOfficeSecurity
{
	public class TElOfficeOpenXPSSignatureHandler : TElOfficeOpenXMLBaseSignatureHandler
	{
		/// <summary>
		/// Adds one page part, its thumbnail and its required-resource and story-fragment targets
		/// to Parts, and records those relationship types on the page's signed relationship part.
		/// Returns quietly if the URI names no part in the package, so a dangling page reference is
		/// skipped rather than failing the whole walk.
		/// </summary>
		private void CollectFixedDocumentPagesParts(string URI, SBStringList.TElStringList Parts, SBLists.ArrayList RelParts)
		{
			SBOfficePackage.TElOfficePackagePart Part;
			SBOfficePackage.TElOfficePackagePart RelPart;
			TElOfficeOpenXMLSignedRelationshipPart SignedRelPart;
			string Path = null;
			Part = FPackage.GetPart(URI);
			if (Part == null)
			{
				return;
			}
			// A resource can be shared by several pages, so every add into Parts is guarded by
			// IndexOf to keep each URI listed only once.
			if (Parts.IndexOf(URI) < 0)
			{
				Parts.Add(URI);
			}
			SignedRelPart = null;
			// Reuses an existing signed relationship entry for this part if one was already
			// collected, so the source types below merge into a single entry per part.
			for (int i = 0, stop_1 = RelParts.Count - 1; i <= stop_1; i++)
			{
				if (SBOfficeXMLCore.__Global.ComparePartURI((RelParts[i] as TElOfficeOpenXMLSignedRelationshipPart).URI, URI) == 0)
				{
					SignedRelPart = RelParts[i] as TElOfficeOpenXMLSignedRelationshipPart;
					break;
				}
			}
			if (SignedRelPart == null)
			{
				// A new entry points at the part's relationships URI and names the page part as
				// its source, and it takes the handler's current digest method.
				SignedRelPart = new TElOfficeOpenXMLSignedRelationshipPart(null, SBOfficeXMLCore.__Global.GetRelationshipURI(Part.URI),	"application/vnd.openxmlformats-package.relationships+xml", Part.URI);
				SignedRelPart.FDigestMethod = FDigestMethod;
				RelParts.Add(SignedRelPart);
			}
			// These are the relationship types whose entries in the page's relationships part fall
			// under the signature, whether or not the page actually has such relationships.
			SignedRelPart.AddSourceType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
			SignedRelPart.AddSourceType("http://schemas.microsoft.com/xps/2005/06/storyfragments");
			SignedRelPart.AddSourceType("http://schemas.microsoft.com/xps/2005/06/required-resource");
			RelPart = FPackage.GetRelatedPartByType(Part, "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
			if (RelPart != null)
			{
				if (Parts.IndexOf(RelPart.URI) < 0)
				{
					Parts.Add(RelPart.URI);
				}
			}
			for (int i = 0, stop_2 = Part.Relationships.Count - 1; i <= stop_2; i++)
			{
				if ((Part.Relationships[i].RelationshipType == "http://schemas.microsoft.com/xps/2005/06/required-resource")
				    || (Part.Relationships[i].RelationshipType == "http://schemas.microsoft.com/xps/2005/06/storyfragments"))
				{
					// Targets are resolved against the folder of the page part after IRI-to-URI
					// conversion. A target that resolves to no existing part is ignored.
					Path = SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(Part.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(Part.Relationships[i].Target));
					if (FPackage.GetPart(Path) != null)
					{
						if (Parts.IndexOf(Path) < 0)
						{
							Parts.Add(Path);
						}
					}
				}
			}
			SBUtils.__Global.ReleaseString(ref Path);
		}

		/// <summary>
		/// Adds a fixed document part, its thumbnail, signature-definitions and document-structure
		/// parts, then parses the document's XML and recurses into each page it lists. As with
		/// pages, a URI that names no part ends the call without error.
		/// </summary>
		private void CollectFixedDocumentParts(string URI, SBStringList.TElStringList Parts, SBLists.ArrayList RelParts)
		{
			SBOfficePackage.TElOfficePackagePart Part;
			SBOfficePackage.TElOfficePackagePart RelPart;
			TElOfficeOpenXMLSignedRelationshipPart SignedRelPart;
			System.IO.Stream PartStream;
			SBXMLCore.TElXMLDOMDocument XMLDoc;
			SBOfficeXMLCore.TElOfficeXMLFixedDocument FixedDoc;
			string Path = null;
			Part = FPackage.GetPart(URI);
			if (Part == null)
			{
				return;
			}
			if (Parts.IndexOf(URI) < 0)
			{
				Parts.Add(URI);
			}
			SignedRelPart = null;
			for (int i = 0, stop_1 = RelParts.Count - 1; i <= stop_1; i++)
			{
				if (SBOfficeXMLCore.__Global.ComparePartURI((RelParts[i] as TElOfficeOpenXMLSignedRelationshipPart).URI, URI) == 0)
				{
					SignedRelPart = RelParts[i] as TElOfficeOpenXMLSignedRelationshipPart;
					break;
				}
			}
			if (SignedRelPart == null)
			{
				SignedRelPart = new TElOfficeOpenXMLSignedRelationshipPart(null, SBOfficeXMLCore.__Global.GetRelationshipURI(Part.URI),	"application/vnd.openxmlformats-package.relationships+xml", Part.URI);
				SignedRelPart.FDigestMethod = FDigestMethod;
				RelParts.Add(SignedRelPart);
			}
			// Restricted-font is recorded as a covered relationship type here, but no
			// restricted-font target is added to Parts by this method.
			SignedRelPart.AddSourceType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
			SignedRelPart.AddSourceType("http://schemas.microsoft.com/xps/2005/06/signature-definitions");
			SignedRelPart.AddSourceType("http://schemas.microsoft.com/xps/2005/06/restricted-font");
			SignedRelPart.AddSourceType("http://schemas.microsoft.com/xps/2005/06/documentstructure");
			RelPart = FPackage.GetRelatedPartByType(Part, "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
			if (RelPart != null)
			{
				if (Parts.IndexOf(RelPart.URI) < 0)
				{
					Parts.Add(RelPart.URI);
				}
			}
			RelPart = FPackage.GetRelatedPartByType(Part, "http://schemas.microsoft.com/xps/2005/06/signature-definitions");
			if (RelPart != null)
			{
				if (Parts.IndexOf(RelPart.URI) < 0)
				{
					Parts.Add(RelPart.URI);
				}
			}
			RelPart = FPackage.GetRelatedPartByType(Part, "http://schemas.microsoft.com/xps/2005/06/documentstructure");
			if (RelPart != null)
			{
				if (Parts.IndexOf(RelPart.URI) < 0)
				{
					Parts.Add(RelPart.URI);
				}
			}
			// The stream is rewound before parsing because the part's stream may already have been
			// read. CloseStream in the outer finally runs even if parsing throws.
			PartStream = Part.GetStream();
			try
			{
				PartStream.Position = 0;
				XMLDoc = new SBXMLCore.TElXMLDOMDocument();
				FixedDoc = new SBOfficeXMLCore.TElOfficeXMLFixedDocument();
				try
				{
					XMLDoc.LoadFromStream(PartStream);
					FixedDoc.LoadFromXML(XMLDoc.DocumentElement);
					// Each page Source is resolved relative to the fixed document's own folder, so
					// a Source of "Pages/1.fpage" on a document under "/Documents/1/" is looked up
					// beside that document.
					for (int i = 0, stop_2 = FixedDoc.Count - 1; i <= stop_2; i++)
					{
						Path = SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(Part.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(FixedDoc[i].Source));
						CollectFixedDocumentPagesParts(Path, Parts, RelParts);
					}
				}
				finally
				{
					// FreeAndNil takes an object reference, so each typed local is boxed into a
					// temporary and cast back. The XML objects are freed before the part's stream
					// is closed by the outer finally.
					object __temp_FixedDoc = FixedDoc;
					SBUtils.__Global.FreeAndNil(ref __temp_FixedDoc);
					FixedDoc = (SBOfficeXMLCore.TElOfficeXMLFixedDocument)__temp_FixedDoc;
					object __temp_XMLDoc = XMLDoc;
					SBUtils.__Global.FreeAndNil(ref __temp_XMLDoc);
					XMLDoc = (SBXMLCore.TElXMLDOMDocument)__temp_XMLDoc;
				}
			}
			finally
			{
				Part.CloseStream();
				SBUtils.__Global.ReleaseString(ref Path);
			}

		}

		/// <summary>
		/// Entry point of the part walk. Starts at the package-level relationships, adds the
		/// package thumbnail and the fixed representation part, then parses that part as a fixed
		/// document sequence and hands each referenced document to CollectFixedDocumentParts.
		/// Callers pass empty lists, which is why the first two adds skip the duplicate check.
		/// </summary>
		private void CollectXPSDocumentParts(SBStringList.TElStringList Parts, SBLists.ArrayList RelParts)
		{
			SBOfficePackage.TElOfficePackagePart Part;
			SBOfficePackage.TElOfficePackagePart RelPart;
			TElOfficeOpenXMLSignedRelationshipPart SignedRelPart;
			System.IO.Stream PartStream;
			SBXMLCore.TElXMLDOMDocument XMLDoc;
			SBOfficeXMLCore.TElOfficeXMLFixedDocumentSequence FixedDocSeq;
			string Path = null;
			if (FPackage == null)
			{
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			}
			RelPart = FPackage.GetPackageRelatedPartByType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
			if (RelPart != null)
			{
				Parts.Add(RelPart.URI);
			}
			// The entry for the package root relationships is created before looking up the fixed
			// representation, so even a package without one still yields a root entry covering
			// thumbnail and fixed-representation relationships.
			SignedRelPart = new TElOfficeOpenXMLSignedRelationshipPart(null, "/_rels/.rels", "application/vnd.openxmlformats-package.relationships+xml", "/");
			SignedRelPart.FDigestMethod = FDigestMethod;
			SignedRelPart.AddSourceType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
			SignedRelPart.AddSourceType("http://schemas.microsoft.com/xps/2005/06/fixedrepresentation");
			RelParts.Add(SignedRelPart);
			Part = FPackage.GetPackageRelatedPartByType("http://schemas.microsoft.com/xps/2005/06/fixedrepresentation");
			if (Part == null)
			{
				return;
			}
			Parts.Add(Part.URI);
			RelPart = FPackage.GetRelatedPartByType(Part, "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
			if (RelPart != null)
			{
				if (Parts.IndexOf(RelPart.URI) < 0)
				{
					Parts.Add(RelPart.URI);
				}
			}
			// The fixed representation part only has its thumbnail relationships covered. Its own
			// document references are followed below instead.
			SignedRelPart = new TElOfficeOpenXMLSignedRelationshipPart(null, SBOfficeXMLCore.__Global.GetRelationshipURI(Part.URI),	"application/vnd.openxmlformats-package.relationships+xml", Part.URI);
			SignedRelPart.FDigestMethod = FDigestMethod;
			SignedRelPart.AddSourceType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
			RelParts.Add(SignedRelPart);
			PartStream = Part.GetStream();
			try
			{
				PartStream.Position = 0;
				XMLDoc = new SBXMLCore.TElXMLDOMDocument();
				FixedDocSeq = new SBOfficeXMLCore.TElOfficeXMLFixedDocumentSequence();
				try
				{
					XMLDoc.LoadFromStream(PartStream);
					FixedDocSeq.LoadFromXML(XMLDoc.DocumentElement);
					for (int i1 = 0, stop_1 = FixedDocSeq.Count - 1; i1 <= stop_1; i1++)
					{
						Path = SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(Part.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(FixedDocSeq[i1]));
						CollectFixedDocumentParts(Path, Parts, RelParts);
					}
				}
				finally
				{
					object __temp_FixedDocSeq = FixedDocSeq;
					SBUtils.__Global.FreeAndNil(ref __temp_FixedDocSeq);
					FixedDocSeq = (SBOfficeXMLCore.TElOfficeXMLFixedDocumentSequence)__temp_FixedDocSeq;
					object __temp_XMLDoc = XMLDoc;
					SBUtils.__Global.FreeAndNil(ref __temp_XMLDoc);
					XMLDoc = (SBXMLCore.TElXMLDOMDocument)__temp_XMLDoc;
				}
			}
			finally
			{
				Part.CloseStream();
				SBUtils.__Global.ReleaseString(ref Path);
			}

		}

		/// <summary>
		/// Returns the attached view only when it is an XPS signature definition, and null for any
		/// other view or none.
		/// </summary>
		private SBOffice.TElOfficeOpenXPSSignatureDefinition GetSignatureDefinition()
		{
			SBOffice.TElOfficeOpenXPSSignatureDefinition result;
			if (FSignatureView is SBOffice.TElOfficeOpenXPSSignatureDefinition)
			{
				result = FSignatureView as SBOffice.TElOfficeOpenXPSSignatureDefinition;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// XPS signatures add no custom references, so there is nothing extra to validate and the
		/// check always passes.
		/// </summary>
		protected override bool CheckCustomReferences(SBXMLSec.TElXMLReferenceList Refs)
		{
			bool result;
			result = true;
			return result;
		}

		protected override void CreateCustomObjects(SBXMLSig.TElXMLObjectList Objects, string Target, SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
		}

		protected override void CreateCustomReferences(SBXMLSec.TElXMLReferenceList Refs)
		{
		}

		protected override void LoadCustomObjects(SBXMLSig.TElXMLObjectList Objects)
		{
		}

		/// <summary>
		/// For an XPS signature definition, the signature id becomes the spot id encoded as an XML
		/// name. The signature file name becomes the lowercased string form of the spot GUID's
		/// bytes plus ".sig". If reading the GUID throws and the default handler does not rethrow,
		/// the view is still attached, with an empty file name. Any other view type is handed to
		/// the base handler.
		/// </summary>
		protected internal override void AttachToSignatureView(SBOffice.TElOfficeOpenXMLSignatureView ASignatureView)
		{
			if (ASignatureView is SBOffice.TElOfficeOpenXPSSignatureDefinition)
			{
				FSignatureId = SBOfficeXMLCore.__Global.EncodeXMLNameSimple((ASignatureView as SBOffice.TElOfficeOpenXPSSignatureDefinition).SpotID);
				try
				{
					Guid SpotIDGUID = (ASignatureView as SBOffice.TElOfficeOpenXPSSignatureDefinition).SpotIDGUID;
					FSignatureName = SBStrUtils.__Global.StringToLowerInvariant(SBUtils.__Global.BinaryToString(SpotIDGUID.ToByteArray())) + ".sig";
				}
				catch (Exception E)
{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
					FSignatureName = "";
				}
				FSignatureView = ASignatureView;
			}
			else
			{
				base.AttachToSignatureView(ASignatureView);
			}
		}

		/// <summary>
		/// Restores the default signature id and drops the view, but leaves FSignatureName as it
		/// was set on attach.
		/// </summary>
		protected internal override void DetachFromSignatureView(SBOffice.TElOfficeOpenXMLSignatureView ASignatureView)
		{
			if (ASignatureView is SBOffice.TElOfficeOpenXPSSignatureDefinition)
			{
				FSignatureId = "idSignature1";
				FSignatureView = null;
			}
			else
			{
				base.DetachFromSignatureView(ASignatureView);
			}
		}

		protected internal override bool IsAttachedToSignatureView(SBOffice.TElOfficeOpenXMLSignatureView ASignatureView)
		{
			bool result;
			if (ASignatureView is SBOffice.TElOfficeOpenXPSSignatureDefinition)
			{
				// Attach stored the spot id in encoded form, so it is decoded here before being
				// compared with the definition's spot id.
				result = SBOfficeXMLCore.__Global.DecodeXMLName(FSignatureId) == (ASignatureView as SBOffice.TElOfficeOpenXPSSignatureDefinition).SpotID;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Only the standard signature relationship type on an XPS-format document is accepted.
		/// </summary>
		protected internal override bool IsSignatureTypeSupported(string RelType, SBOfficeCommon.TSBOfficeDocumentFormat DocumentFormat)
		{
			bool result;
			result = (DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.dfXPS) && (RelType == "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature");
			return result;
		}

		protected internal override SBOffice.TElOfficeCustomSecurityHandler NewInstance()
		{
			SBOffice.TElOfficeCustomSecurityHandler result;
			result = new TElOfficeOpenXPSSignatureHandler();
			return result;
		}

		public TElOfficeOpenXPSSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
		{
			// XPS signatures by default keep the signer certificate in a separate certificate part
			// rather than inside the signature XML.
			FEmbedCertificateDefault = TSBOfficeOpenXMLEmbedCertificate.InCertificatePart;
		}

		public TElOfficeOpenXPSSignatureHandler() : this(null)
		{
		}
		
		public override string GetName()
		{
			string result;
			result = "Open XPS Digital Signature";
			return result;
		}

		/// <summary>
		/// Signs the package core-properties part if one exists and in every case records the
		/// core-properties relationship type on the root "/" relationships. Both guards must pass
		/// first: the signature must not be calculated yet and a package must be attached.
		/// </summary>
		public override void AddCoreProperties()
		{
			if (IsCalculated)
			{
				throw new SBOfficeCommon.EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
			}
			if (FPackage == null)
			{
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			}
			SBOfficePackage.TElOfficePackagePart Part;
			Part = FPackage.GetPackageRelatedPartByType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");
			if (Part != null)
			{
				this.AddPart(Part);
			}
			this.AddPartRelationshipSourceType("/", "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");
		}

		/// <summary>
		/// Collects the full XPS part set and adds it to this signature. Collected relationship
		/// entries are handed over to FSignedParts with their handler set to this object. The list
		/// is then cleared so the finally block, which frees whatever is still in it, does not free
		/// entries that FSignedParts now owns.
		/// </summary>
		public override void AddDocument()
		{
			SBStringList.TElStringList PartsToSign;
			SBLists.ArrayList SignedRelParts;
			if (IsCalculated)
			{
				throw new SBOfficeCommon.EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
			}
			if (FPackage == null)
			{
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			}
			PartsToSign = new SBStringList.TElStringList();
			SignedRelParts = new SBLists.ArrayList();
			try
			{
				CollectXPSDocumentParts(PartsToSign, SignedRelParts);
				for (int i = 0, stop_1 = PartsToSign.Count - 1; i <= stop_1; i++)
				{
					this.AddPart(PartsToSign[i]);
				}
				for (int i = 0, stop_2 = SignedRelParts.Count - 1; i <= stop_2; i++)
				{
					(SignedRelParts[i] as TElOfficeOpenXMLSignedRelationshipPart).FHandler = this;
					FSignedParts.Add(SignedRelParts[i]);
				}
				SignedRelParts.Clear();
			}
			finally
			{
				// Runs on both normal and exceptional exit. After a normal pass the list is
				// already empty, so only the containers themselves are freed here.
				for (int i = 0, stop_3 = SignedRelParts.Count - 1; i <= stop_3; i++)
				{
					(SignedRelParts[i] as TElOfficeOpenXMLSignedRelationshipPart).Free();
					SignedRelParts[i] = null;
				}
				object __temp_SignedRelParts = SignedRelParts;
				SBUtils.__Global.FreeAndNil(ref __temp_SignedRelParts);
				SignedRelParts = (SBLists.ArrayList)__temp_SignedRelParts;
				object __temp_PartsToSign = PartsToSign;
				SBUtils.__Global.FreeAndNil(ref __temp_PartsToSign);
				PartsToSign = (SBStringList.TElStringList)__temp_PartsToSign;
			}

		}

		/// <summary>
		/// Requires an origin part, which FOriginPart must already hold. Adds the signature
		/// relationship type as covered for that origin part's relationships.
		/// </summary>
		public void AddSignatureOrigin()
		{
			if (IsCalculated)
			{
				throw new SBOfficeCommon.EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
			}
			if (FPackage == null)
			{
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			}
			if (FOriginPart == null)
			{
				throw new SBOfficeCommon.EElOfficeSecurityError(733231, "Digital Signature Origin part not found");
			}
			this.AddPartRelationshipSourceType(FOriginPart.URI, "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature");
		}

		/// <summary>
		/// Needs a root "/" relationship entry that lists the core-properties type. If the package
		/// also has a core-properties part, that part must be signed too. If there is no such part,
		/// the listed type alone counts as signed.
		/// </summary>
		public override bool IsCorePropertiesSigned()
		{
			bool result;
			SBOfficePackage.TElOfficePackagePart Part;
			TElOfficeOpenXMLSignedRelationshipPart SignedRelPart;
			if (FPackage == null)
			{
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			}
			SignedRelPart = GetSignedRelationshipPartByPartURI("/");
			if (SignedRelPart != null)
			{
				result = SignedRelPart.HasSourceType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");
				if (!result)
				{
					return result;
				}
				Part = FPackage.GetPackageRelatedPartByType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");
				if (Part != null)
				{
					result = IsPartSigned(Part);
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Content types that may stay outside the signature without making the document count as
		/// unsigned: print tickets, discard control, core properties, signature origin and
		/// signature certificate parts.
		/// </summary>
		private static bool IsAuxiliaryContentType(string ContentType)
		{
			bool result;
			result = (ContentType == "application/vnd.ms-printing.printticket+xml") || (ContentType == "application/vnd.ms-package.xps-discard-control+xml") || (ContentType == "application/vnd.openxmlformats-package.core-properties+xml") || (ContentType == "application/vnd.openxmlformats-package.digital-signature-origin") || (ContentType == "application/vnd.openxmlformats-package.digital-signature-certificate");
			return result;
		}

		/// <summary>
		/// Re-collects the expected part set and applies three checks. First, every expected part
		/// must be signed, unless it exists and has an auxiliary content type. Second, every signed
		/// non-relationship part must be expected or auxiliary. Third, every expected relationship
		/// entry must be signed as a relationship part and list each of its source types. The first
		/// failure returns false, and the finally block still frees the temporary entries.
		/// </summary>
		public override bool IsDocumentSigned()
		{
			bool result;
			SBStringList.TElStringList PartsToSign;
			SBLists.ArrayList SignedRelParts;
			SBOfficePackage.TElOfficePackagePart Part;
			TElOfficeOpenXMLSignedPart SignedPart;
			TElOfficeOpenXMLSignedRelationshipPart SignedRelPart;
			TElOfficeOpenXMLSignedRelationshipPart XPSSignedRelPart;
			int j, stop_5;
			if (FPackage == null)
			{
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			}
			result = true;
			PartsToSign = new SBStringList.TElStringList();
			SignedRelParts = new SBLists.ArrayList();
			try
			{
				CollectXPSDocumentParts(PartsToSign, SignedRelParts);
				for (int i = 0, stop_1 = PartsToSign.Count - 1; i <= stop_1; i++)
				{
					if (GetSignedPartByURI(PartsToSign[i]) == null)
					{
						Part = FPackage.GetPart(PartsToSign[i]);
						// A missing part counts as a failure, because no content type can be
						// checked for it.
						if ((Part == null) || !IsAuxiliaryContentType(Part.ContentType))
						{
							result = false;
							return result;
						}
					}
				}
				for (int i = 0, stop_2 = FSignedParts.Count - 1; i <= stop_2; i++)
				{
					SignedPart = FSignedParts[i] as TElOfficeOpenXMLSignedPart;
					if (!SignedPart.IsRelationshipPart && (PartsToSign.IndexOf(SignedPart.URI) < 0))
					{
						Part = FPackage.GetPart(SignedPart.URI);
						if ((Part == null) || !IsAuxiliaryContentType(Part.ContentType))
						{
							result = false;
							return result;
						}
					}
				}
				for (int i = 0, stop_4 = SignedRelParts.Count - 1; i <= stop_4; i++)
				{
					// Matching is by URI, so a signed entry for the same relationships part may
					// list more source types than expected, but never fewer.
					SignedPart = GetSignedPartByURI((SignedRelParts[i] as TElOfficeOpenXMLSignedRelationshipPart).URI);
					if ((SignedPart == null) || !SignedPart.IsRelationshipPart)
					{
						result = false;
						return result;
					}
					SignedRelPart = SignedRelParts[i] as TElOfficeOpenXMLSignedRelationshipPart;
					XPSSignedRelPart = SignedPart as TElOfficeOpenXMLSignedRelationshipPart;
					for (j = 0, stop_5 = SignedRelPart.SourceTypeCount - 1; j <= stop_5; j++)
					{
						if (XPSSignedRelPart.FSourceTypes.IndexOf(SignedRelPart.get_SourceTypes(j)) < 0)
						{
							result = false;
							return result;
						}
					}
				}
			}
			finally
			{
				// In this method the collected entries never leave the local list, so every one is
				// freed here, including after an early return from inside the try.
				for (int i = 0, stop_6 = SignedRelParts.Count - 1; i <= stop_6; i++)
				{
					(SignedRelParts[i] as TElOfficeOpenXMLSignedRelationshipPart).Free();
					SignedRelParts[i] = null;
				}
				object __temp_SignedRelParts = SignedRelParts;
				SBUtils.__Global.FreeAndNil(ref __temp_SignedRelParts);
				SignedRelParts = (SBLists.ArrayList)__temp_SignedRelParts;
				object __temp_PartsToSign = PartsToSign;
				SBUtils.__Global.FreeAndNil(ref __temp_PartsToSign);
				PartsToSign = (SBStringList.TElStringList)__temp_PartsToSign;
			}
			return result;
		}

		/// <summary>
		/// Reports whether the origin part's relationships are signed for the signature
		/// relationship type. It throws rather than returning false when no package or no origin
		/// part is present.
		/// </summary>
		public bool IsSignatureOriginSigned()
		{
			bool result;
			TElOfficeOpenXMLSignedRelationshipPart SignedRelPart;
			if (FPackage == null)
			{
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			}
			if (FOriginPart == null)
			{
				throw new SBOfficeCommon.EElOfficeSecurityError(733231, "Digital Signature Origin part not found");
			}
			SignedRelPart = GetSignedRelationshipPartByPartURI(FOriginPart.URI);
			if (SignedRelPart != null)
			{
				result = SignedRelPart.HasSourceType("http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature");
			}
			else
			{
				result = false;
			}
			return result;
		}
		
		public SBOffice.TElOfficeOpenXPSSignatureDefinition SignatureDefinition
		{
			get
			{
				SBOffice.TElOfficeOpenXPSSignatureDefinition result;
				result = GetSignatureDefinition();
				return result;
			}
		}

		public override SBOffice.TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
		{
			return TElOfficeOpenXPSSignatureHandler.MetaClass.Instance;
		}

		/// <summary>
		/// Singleton factory that lets the framework create this handler type from its metaclass,
		/// with or without an owner component.
		/// </summary>
		public new class MetaClass : TElOfficeOpenXMLBaseSignatureHandler.MetaClass
		{
			protected MetaClass()
			{
			}
			public static readonly TElOfficeOpenXPSSignatureHandler.MetaClass Instance;
			static MetaClass()
			{
				Instance = new TElOfficeOpenXPSSignatureHandler.MetaClass();
			}
			
			public override Type ActualType()
			{
				return typeof(TElOfficeOpenXPSSignatureHandler);
			}
			
			public override object @new(SBBaseClasses.TSBComponentBase Owner)
			{
				return new TElOfficeOpenXPSSignatureHandler(Owner);
			}
			
			public override object @new()
			{
				return new TElOfficeOpenXPSSignatureHandler();
			}
		}
	}
}
