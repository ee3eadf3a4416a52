/*
 * Signs Office Open XML packages by choosing which package parts and relationship files a
 * signature covers, and reports whether they are covered. AddDocument and AddCoreProperties add
 * entries to FSignedParts, and IsDocumentSigned and IsCorePropertiesSigned check those entries
 * against the current package. Both paths use CollectDocumentParts, which walks relationships
 * outward from the package root. Relationship types accepted by IsOptionalRelationshipType are
 * skipped throughout. Signature-info references and objects are handed to FSignatureInfoV1, which
 * AttachToSignatureView fills from a signature line.
 */
using SBConstants;
using SBUtils;
using System;
using SBSHA;
using SBMD5;
using SBConverter;
using SBZip;
using SBStringList;
using SBZipStorerCommon;
using SBXML;
using SBDSUtils;
using SBBaseEFormNamespace;
using SBXMLStructures;
using SBBaseClasses;
using SBHashFunction;
using SBOfficeXMLCommon;
using SBOfficePackage;
using SBOfficeXMLCore;
using SBXMLParser;
using SBOffice;

namespace SBOfficeSecurity
{
public class TElOfficeOpenXMLSignatureHandler : TElOfficeOpenXMLBaseSignatureHandler
{
	/// <summary>
	/// Created in the constructor, cleared by Reset and freed by Destroy; it supplies the custom
	/// references and objects, and it holds the nested V2 info.
	/// </summary>
	private SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 FSignatureInfoV1;
	
    /// <summary>
    /// Fills Parts breadth-first with absolute URIs of every existing internal part reachable
    /// through non-optional relationships, starting at the package root. Parts serves as both the
    /// result and the work queue.
    /// </summary>
    private void CollectDocumentParts(SBStringList.TElStringList Parts) {
        SBOfficePackage.TElOfficePackagePart Part;
        SBOfficeXMLCore.TElOfficeOpenXMLRelationship Relationship = null;
        string AbsPartName = null;
        int I;
        int J;

        for (I = 0; I <= FPackage.Relationships.Count - 1; I++)
        {
            Relationship = FPackage.Relationships[I];
            if (!(IsOptionalRelationshipType(Relationship.RelationshipType)) && Relationship.TargetMode == SBOfficeXMLCore.TSBOfficeOpenXMLTargetMode.tmInternal)
            {
                // Root relationship targets are resolved against "/"; the loop below resolves
                // part-level targets against the source part's path instead.
                AbsPartName = SBOfficeXMLCore.__Global.ResolveRelativePartURI("/", SBOfficeXMLCore.__Global.ConvertPartIRIToURI(Relationship.Target));
                if ((Parts.IndexOf(AbsPartName) < 0) && (FPackage.GetPart(AbsPartName) != null)) Parts.Add(AbsPartName);
            }
        }

        // Parts.Count is read again on each pass, so parts appended inside the loop are visited as
        // well, until no new part appears.
        for (I = 0; I < Parts.Count; I++ )
        {
            Part = FPackage.GetPart(Parts[I]);
            for (J = 0; J <= Part.Relationships.Count - 1; J++)
            {
                Relationship = Part.Relationships[J];
                if (!(IsOptionalRelationshipType(Relationship.RelationshipType)) && Relationship.TargetMode == SBOfficeXMLCore.TSBOfficeOpenXMLTargetMode.tmInternal)
                {
                    AbsPartName = SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(Part.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(Relationship.Target));
                    if ((Parts.IndexOf(AbsPartName) < 0) && (FPackage.GetPart(AbsPartName) != null)) Parts.Add(AbsPartName);
                }
            }
        }
        SBUtils.__Global.ReleaseString(ref AbsPartName);
    }

    /// <summary>
    /// True for exactly seven relationship types: signature, origin, certificate, extended
    /// properties, core properties, customXml and customXmlProps. The comparison is exact and
    /// case-sensitive. These relationships stay out of the document part set and the relationship
    /// source ids; core properties are signed only through AddCoreProperties.
    /// </summary>
    private bool IsOptionalRelationshipType(string RelType){
        bool result = (RelType == "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature" || RelType == "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin" ||
            RelType == "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate" || RelType == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties" ||
            RelType == "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties" || RelType == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXml" ||
            RelType == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXmlProps");
        return result;
    }

    /// <summary>
    /// Returns null when no view is attached or the view is not a signature line.
    /// </summary>
    private SBOffice.TElOfficeOpenXMLSignatureLine GetSignatureLine(){
        SBOffice.TElOfficeOpenXMLSignatureLine result;
        if (FSignatureView is SBOffice.TElOfficeOpenXMLSignatureLine) result = (FSignatureView as SBOffice.TElOfficeOpenXMLSignatureLine); else result = null;
        return result;
    }

    private SBOfficeXMLCore.TElOfficeXMLSignatureInfoV2 GetSignatureInfoV2(){
        SBOfficeXMLCore.TElOfficeXMLSignatureInfoV2 result = FSignatureInfoV1.SignatureInfoV2;
        return result;
    }

	/// <summary>
	/// Checking the custom references during verification is left entirely to FSignatureInfoV1.
	/// </summary>
	protected override bool CheckCustomReferences(SBXMLSec.TElXMLReferenceList Refs) {
		bool result = FSignatureInfoV1.CheckReferences(Refs);
		return result;
	}

	protected override void CreateCustomObjects(SBXMLSig.TElXMLObjectList Objects, string Target, 
		SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter) {
		FSignatureInfoV1.CreateObjects(Objects, Target, Document, Formatter);
	}

	/// <summary>
	/// The handler's DigestMethod is passed so the signature-info references use the same digest as
	/// the signed parts.
	/// </summary>
	protected override void CreateCustomReferences(SBXMLSec.TElXMLReferenceList Refs) {
		FSignatureInfoV1.CreateReferences(Refs, DigestMethod);
	}

	protected override void LoadCustomObjects(SBXMLSig.TElXMLObjectList Objects) {
		FSignatureInfoV1.LoadFromObjectList(Objects);
	}

	/// <summary>
	/// FSignatureInfoV1 exists from construction until Destroy, so the delegating overrides and
	/// properties can use it without a null check.
	/// </summary>
	public TElOfficeOpenXMLSignatureHandler(TSBComponentBase Owner) : base(Owner) {
		FSignatureInfoV1 = new SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1();
	}

	public TElOfficeOpenXMLSignatureHandler() : this(null) {
	}

	/// <summary>
	/// Reset runs first while FSignatureInfoV1 still exists. FreeAndNil takes a ref object, so the
	/// field is copied to a temporary, freed, and then set back to null.
	/// </summary>
	public override void Destroy() {
		this.Reset();
        object O = FSignatureInfoV1;
        SBUtils.__Global.FreeAndNil(ref O);
        FSignatureInfoV1 = (TElOfficeXMLSignatureInfoV1)O;
        base.Destroy();
	} 

	public override string GetName() {
		string result = "Open XML Digital Signature";
		return result;
	}

	/// <summary>
	/// For a signature line, the line's fields are copied into the signature info. SetupID gets the
	/// line ID, which IsAttachedToSignatureView later compares. Other views are handled by the base
	/// class.
	/// </summary>
	protected internal override void AttachToSignatureView(SBOffice.TElOfficeOpenXMLSignatureView ASignatureView) {
		if (ASignatureView is SBOffice.TElOfficeOpenXMLSignatureLine) 
		{
            SBOffice.TElOfficeOpenXMLSignatureLine SignatureLine = ASignatureView as SBOffice.TElOfficeOpenXMLSignatureLine;
			SignatureInfoV1.Included = true;
			SignatureInfoV1.SetupID = SignatureLine.ID;
            // A null or empty provider id falls back to the fixed identifier in the else branch.
            if (SignatureLine.SignatureProviderId != null && SignatureLine.SignatureProviderId.Length > 0) 
				SignatureInfoV1.SignatureProviderId = SignatureLine.SignatureProviderId;
			else SignatureInfoV1.SignatureProviderId = "{00000000-0000-0000-0000-000000000000}";
			SignatureInfoV1.SignatureProviderUrl = SignatureLine.SignatureProviderUrl;
			SignatureInfoV1.DelegateSuggestedSigner = SignatureLine.SuggestedSigner;
			SignatureInfoV1.DelegateSuggestedSigner2 = SignatureLine.SuggestedSigner2;
			SignatureInfoV1.DelegateSuggestedSignerEmail = SignatureLine.SuggestedSignerEmail;
			FSignatureView = ASignatureView;
		}
		else base.AttachToSignatureView(ASignatureView);
	}

	/// <summary>
	/// Clears only SetupID and the view reference; Included and the other copied fields keep their
	/// values.
	/// </summary>
	protected internal override void DetachFromSignatureView(SBOffice.TElOfficeOpenXMLSignatureView ASignatureView) {
		if (ASignatureView is SBOffice.TElOfficeOpenXMLSignatureLine) 
		{
			SignatureInfoV1.SetupID = "";
			FSignatureView = null;
		}
		else base.DetachFromSignatureView(ASignatureView);
	}

	/// <summary>
	/// Views that are not signature lines return false here instead of being passed to the base
	/// class.
	/// </summary>
	protected internal override bool IsAttachedToSignatureView(SBOffice.TElOfficeOpenXMLSignatureView ASignatureView) {
		bool result;
		if (ASignatureView is SBOffice.TElOfficeOpenXMLSignatureLine) 
		{
            result = (FSignatureInfoV1.Included == true) && 
                (FSignatureInfoV1.SetupID == (ASignatureView as SBOffice.TElOfficeOpenXMLSignatureLine).ID);
		} 
        else result = false;
		return result;
	}

	/// <summary>
	/// Only OOXML documents with exactly the signature relationship type are claimed.
	/// </summary>
	protected internal override bool IsSignatureTypeSupported(string RelType, SBOfficeCommon.TSBOfficeDocumentFormat DocumentFormat) {
		bool result;
		result = (DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.dfOOXML) && (RelType == "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature");
		return result;
	}

	protected internal override SBOffice.TElOfficeCustomSecurityHandler NewInstance() {
		SBOffice.TElOfficeCustomSecurityHandler result = new TElOfficeOpenXMLSignatureHandler();
		return result;
	}

	public override void Reset() {
		base.Reset();
		if (FSignatureInfoV1 != null) 
		{
			FSignatureInfoV1.Clear();
		}
	}

	/// <summary>
	/// Adds the core-properties part and its root relationship id to the signed set. It returns
	/// without change when there is no internal core-properties relationship with a non-empty
	/// target.
	/// </summary>
	public override void AddCoreProperties() {
		SBOfficePackage.TElOfficePackagePart Part;
		TElOfficeOpenXMLSignedRelationshipPart SPart;
		SBOfficeXMLCore.TElOfficeOpenXMLRelationship Rel;
        if (IsCalculated) throw new SBOfficeCommon.EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
        if (FPackage == null) throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");

        Rel = FPackage.Relationships.GetRelationshipByType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");
        if ((Rel == null) || (Rel.TargetMode != SBOfficeXMLCore.TSBOfficeOpenXMLTargetMode.tmInternal) || (Rel.Target == null) || (Rel.Target.Length == 0)) return;
        Part = FPackage.GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI("/", SBOfficeXMLCore.__Global.ConvertPartIRIToURI(Rel.Target)));
        // A relationship whose target part is missing still has its id added below.
        if (Part != null) 
			AddPart(Part);
        // Reuses the root relationships entry when one exists, for example after AddDocument;
        // otherwise it creates one.
        SPart = GetSignedRelationshipPartByPartURI("/");
        if (SPart == null) 
		{
			SPart = new TElOfficeOpenXMLSignedRelationshipPart(this, SBOfficeXMLCore.__Global.GetRelationshipURI("/"), 
				"application/vnd.openxmlformats-package.relationships+xml", "/");
            SPart.FDigestMethod = FDigestMethod;
			FSignedParts.Add(SPart);
		}
        SPart.AddSourceId(Rel.ID);
	}

	/// <summary>
	/// Adds a root relationships entry holding the ids of all non-optional root relationships.
	/// Then, for each part from CollectDocumentParts, it adds an entry for that part's
	/// relationships file and an entry for the part itself.
	/// </summary>
	public override void AddDocument() {
		TElOfficeOpenXMLSignedRelationshipPart SPart;
		TElOfficeOpenXMLSignedPart Part;
		SBOfficePackage.TElOfficePackagePart P;
        SBStringList.TElStringList PartList;
        string RelType = null;
		
		if (IsCalculated) throw new SBOfficeCommon.EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
		if (FPackage == null) throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
		// Unlike AddCoreProperties, this always creates a new root entry without looking for an
		// existing one.
		SPart = new TElOfficeOpenXMLSignedRelationshipPart(this, "/_rels/.rels", 
			"application/vnd.openxmlformats-package.relationships+xml", "/");
		SPart.FDigestMethod = FDigestMethod;
        for (int I = 0; I <= FPackage.Relationships.Count - 1; I++)
        {
            if (!(IsOptionalRelationshipType(FPackage.Relationships[I].RelationshipType)))
                SPart.AddSourceId(FPackage.Relationships[I].ID);
        }
        FSignedParts.Add(SPart);
        PartList = new SBStringList.TElStringList();
        try
        {
            CollectDocumentParts(PartList);

            for (int I = 0; I <= PartList.Count - 1; I++)
            {
                // P is never null, because CollectDocumentParts only lists parts that GetPart
                // found.
                P = FPackage.GetPart(PartList[I]);
                if (P.Relationships.Count > 0)
                {
                    SPart = new TElOfficeOpenXMLSignedRelationshipPart(this,
                        SBOfficeXMLCore.__Global.GetRelationshipURI(P.URI),
                        "application/vnd.openxmlformats-package.relationships+xml", P.URI);
                    SPart.FDigestMethod = FDigestMethod;

                    for (int J = 0; J <= P.Relationships.Count - 1; J++)
                    {
                        RelType = P.Relationships[J].RelationshipType;
                        if (!(IsOptionalRelationshipType(RelType)))
                        {
                            SPart.AddSourceId(P.Relationships[J].ID);
                        }
                    }
                    // A part whose only relationship is, say, customXml gives SourceIdCount 0. Its
                    // entry is freed rather than added, so no relationships file is signed for
                    // that part.
                    if (SPart.SourceIdCount > 0)
                    {
                        FSignedParts.Add(SPart);
                    }
                    else
                    {
                        object TempObj1 = SPart;
                        SBUtils.__Global.FreeAndNil(ref TempObj1);
                        SPart = (TElOfficeOpenXMLSignedRelationshipPart)TempObj1;
                    }
                }

                Part = new TElOfficeOpenXMLSignedPart(this, P.URI, P.ContentType);
                Part.FDigestMethod = FDigestMethod;
                FSignedParts.Add(Part);
            }
        }
        finally
        {
            // Runs on both normal exit and exception, so the temporary list is always freed.
            object TempObj2 = PartList;
            SBUtils.__Global.FreeAndNil(ref TempObj2);
            PartList = (TElStringList)TempObj2;
            SBUtils.__Global.ReleaseString(ref RelType);
        }
	}

	/// <summary>
	/// True only when a root relationships entry exists, the core-properties part is signed, and
	/// that entry lists the core-properties relationship id. A missing or external relationship, or
	/// a missing part, gives false.
	/// </summary>
	public override bool IsCorePropertiesSigned() {
		bool result = false;
		TElOfficeOpenXMLSignedRelationshipPart SPart;
		SBOfficePackage.TElOfficePackagePart Part;
		SBOfficeXMLCore.TElOfficeOpenXMLRelationship Rel;
		if (FPackage == null) throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
        SPart = GetSignedRelationshipPartByPartURI("/");
        if (SPart != null) 
		{
			Rel = FPackage.Relationships.GetRelationshipByType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");
            if ((Rel == null) || (Rel.TargetMode != SBOfficeXMLCore.TSBOfficeOpenXMLTargetMode.tmInternal) || (Rel.Target == null) || (Rel.Target.Length == 0)) return result;
            Part = FPackage.GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI("/", SBOfficeXMLCore.__Global.ConvertPartIRIToURI(Rel.Target)));
            if (Part != null) result = IsPartSigned(Part);
			result = result && (SPart.HasSourceId(Rel.ID));
		}
		return result;
	}

	/// <summary>
	/// Mirrors AddDocument. The root relationships entry must exist, every collected part must be
	/// signed, and every non-optional relationship must be covered by its part's relationships
	/// entry. Any failed check returns false at once.
	/// </summary>
	public override bool IsDocumentSigned() {
		bool result = false;
        TElOfficeOpenXMLSignedRelationshipPart SPart;
		SBOfficePackage.TElOfficePackagePart Part;
        SBStringList.TElStringList PartList;
        string RelType = null;
		
		if (FPackage == null) throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
        SPart = GetSignedRelationshipPartByPartURI("/");
        if (SPart != null) 
		{
            for (int I = 0; I <= FPackage.Relationships.Count - 1; I++)
            {
                RelType = FPackage.Relationships[I].RelationshipType;
                if (!(IsOptionalRelationshipType(RelType)))
                {
                    // An entry with neither source types nor source ids counts as covering every
                    // relationship. With SourceTypeCount 0 and SourceIdCount 0, the first clause
                    // is false and the check passes.
                    if (((SPart.SourceTypeCount > 0) || (SPart.SourceIdCount > 0)) && 
                        (!SPart.HasSourceType(RelType)) && (!SPart.HasSourceId(FPackage.Relationships[I].ID)))
                        return result;
                }
            }
		}
        else return result;

        PartList = new SBStringList.TElStringList();
        try
        {
            CollectDocumentParts(PartList);
            for (int I = 0; I <= PartList.Count - 1; I++)
            {
                Part = FPackage.GetPart(PartList[I]);
                if (!(IsPartSigned(Part))) return result;
                if (Part.Relationships.Count > 0)
                {
                    // May be null when AddDocument freed an entry with no non-optional ids. The
                    // check below fails only if such a part actually has a non-optional
                    // relationship.
                    SPart = GetSignedRelationshipPartByPartURI(Part.URI);
                    for (int J = 0; J <= Part.Relationships.Count - 1; J++)
                    {
                        RelType = Part.Relationships[J].RelationshipType;
                        if (!(IsOptionalRelationshipType(RelType)))
                        {
                            if ((SPart == null) || (((SPart.SourceTypeCount > 0) || (SPart.SourceIdCount > 0)) &&
                                (!SPart.HasSourceType(RelType)) && (!SPart.HasSourceId(Part.Relationships[J].ID))))
                                return result;
                        }
                    }
                }
            }
            // Reached only when every check has passed. Early returns still go through the finally
            // block that frees PartList.
            result = true;
        }
        finally
        {
            object TempObj = PartList;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            PartList = (TElStringList)TempObj;
        }
        return result;
	}

    /// <summary>
    /// AttachToSignatureView writes through this property; callers can also adjust the info
    /// directly.
    /// </summary>
    public SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 SignatureInfoV1
    {
        get { return FSignatureInfoV1; }
    }

    public SBOfficeXMLCore.TElOfficeXMLSignatureInfoV2 SignatureInfoV2
    {
        get { return GetSignatureInfoV2(); }
    }

    /// <summary>
    /// Null unless the attached view is a signature line.
    /// </summary>
    public SBOffice.TElOfficeOpenXMLSignatureLine SignatureLine
    {
        get { return GetSignatureLine(); }
    }

    public override SBOffice.TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
    {
        return TElOfficeOpenXMLSignatureHandler.MetaClass.Instance;
    }

    public class MetaClass : TElOfficeOpenXMLBaseSignatureHandler.MetaClass
    {
        public static readonly TElOfficeOpenXMLSignatureHandler.MetaClass Instance;

        protected MetaClass()
        {
        }

        static MetaClass()
        {
            Instance = new TElOfficeOpenXMLSignatureHandler.MetaClass();
        }

        public override System.Type ActualType()
        {
            return typeof(TElOfficeOpenXMLSignatureHandler);
        }

        public override object @new(TSBComponentBase Owner)
        {
            return new TElOfficeOpenXMLSignatureHandler(Owner);
        }

        public override object @new()
        {
            return new TElOfficeOpenXMLSignatureHandler();
        }
    }

}
} // namespace SBOfficeSecurity
