/*
 * Signs and validates an Office Open XML package with an XML signature whose package-specific
 * Object holds two things: a manifest of signed parts and a signing-time property. Callers first
 * fill the list of signed parts. A Sign overload then creates the signature part and its origin
 * relationship, can store certificates in certificate parts, and passes control to InternalSign,
 * which builds the signature XML and writes it into the part. Validation loads the signature part
 * through LoadFromPart and gathers candidate certificates. It then tries one key after another
 * through InternalValidate until one gives a status other than InvalidSignature. Async signing
 * runs the same Sign overloads between BeginAsyncOperation and EndAsyncOperation, and
 * CompleteAsyncSign finishes the stored document.
 */
using System;
using SBOffice;

namespace SBOfficeSecurity {
/// <summary>
/// Abstract base that holds the state of one package signature: the signed-part list, the parsed
/// signature, candidate certificates, the XAdES processor and the async-signing context. Most
/// mutators throw once IsCalculated reports true, so the signed parts and the digest method must be
/// settled before any Sign overload runs. Derived handlers supply the application-specific
/// references and objects through the abstract hooks.
/// </summary>
public abstract class TElOfficeOpenXMLBaseSignatureHandler : SBOffice.TElOfficeOpenXMLCustomSignatureHandler  {
    /// <summary>
    /// Class reference for the abstract handler. ActualType reports this type, and both creation
    /// overloads throw because an abstract type cannot be instantiated.
    /// </summary>
    public class MetaClass : SBOffice.TElOfficeOpenXMLCustomSignatureHandler.MetaClass {
        /// <summary>
        /// Single shared instance, built once by the static constructor and returned by
        /// GetMetaClass.
        /// </summary>
        public static readonly SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler.MetaClass Instance;
        
        /// <summary>
        /// Protected, so outside code uses Instance while derived metaclasses can still chain to
        /// it.
        /// </summary>
        protected MetaClass() {
        }
        
        static MetaClass() {
            Instance = new SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler.MetaClass();
        }
        
        public override System.Type ActualType() {
            return typeof(SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler);
        }
        
        public override object @new(SBBaseClasses.TSBComponentBase Owner) {
            throw new System.Exception("abstract method");
        }
        
        public override object @new() {
            throw new System.Exception("abstract method");
        }
    }
    
    /// <summary>
    /// Parsed signature XML. LoadFromPart sets it and Reset frees it. CompleteAsyncSign refuses to
    /// run while it is null, and UpdateSignature serializes it back into the signature part.
    /// </summary>
    protected SBXMLCore.TElXMLDOMDocument FSignatureDocument;
    
    /// <summary>
    /// Verifier built by LoadFromPart over the loaded signature. Its references, objects and
    /// KeyInfo drive InternalValidate, and each Validate overload loads it on demand when it is
    /// still null.
    /// </summary>
    protected SBXMLSig.TElXMLVerifier FVerifier;
    
    /// <summary>
    /// Owned in-memory storage, filled by LoadCertificates from the certificate parts and from the
    /// signature's KeyInfo. The parameterless Validate tries these certificates first. Reset clears
    /// it and Destroy frees it.
    /// </summary>
    protected SBCustomCertStorage.TElCustomCertStorage FCertificates;
    
    /// <summary>
    /// Certificate whose key gave a status other than InvalidSignature in the last Validate call.
    /// Every Validate overload sets it to null before it starts.
    /// </summary>
    protected SBX509.TElX509Certificate FSignerCertificate;
    
    /// <summary>
    /// Optional caller-supplied storage, tried after FCertificates in the parameterless Validate.
    /// Neither Reset nor Destroy frees it.
    /// </summary>
    protected SBCustomCertStorage.TElCustomCertStorage FCertStorage;
    
    /// <summary>
    /// Non-certificate key data accepted by the last Validate call, either taken from the
    /// signature's KeyInfo or passed in by the caller. It is cleared at the start of each Validate
    /// call.
    /// </summary>
    protected SBXMLSec.TElXMLKeyInfoData FSignerKeyData;
    
    /// <summary>
    /// Signing time written into the signature properties. InternalSign fills it with the current
    /// UTC time when it is empty, and LoadFromPart reads it back from the matching property.
    /// </summary>
    protected SBOfficeXMLCore.TElOfficeXMLSignatureTime FSignatureTime;
    
    /// <summary>
    /// Digest method used for the package-object reference and for XAdES digests. It is copied into
    /// each signed part when that part is created, and LoadFromPart overwrites it with the value
    /// read from the loaded signature.
    /// </summary>
    protected short FDigestMethod;
    
    /// <summary>
    /// XAdES processor: a verifier after LoadFromPart, a signer after GenerateXAdES, or whatever a
    /// caller assigned. InternalSign and CompleteAsyncSign attach it to the XML signer only when it
    /// is a TElXAdESSigner.
    /// </summary>
    protected SBXMLAdESIntf.TElXAdESProcessor FXAdESProcessor;
    
    /// <summary>
    /// When true, this handler frees FXAdESProcessor in Reset and whenever the processor is
    /// replaced. LoadFromPart and GenerateXAdES set it because they create their own processor.
    /// </summary>
    protected bool FOwnXAdESProcessor;
    
    /// <summary>
    /// Async state returned by the signer's InitiateAsyncSign during an async InternalSign run.
    /// EndAsyncOperation hands it back to the caller.
    /// </summary>
    protected SBDC.TElDCAsyncState FAsyncState;
    
    /// <summary>
    /// True only between BeginAsyncOperation and EndAsyncOperation. It switches InternalSign to the
    /// async signer calls, and it lets the certificate Sign overload accept a null certificate.
    /// </summary>
    protected bool FAsyncMode;
    
    /// <summary>
    /// Parameters passed through to the signer's InitiateAsyncSign. They may be null, and they are
    /// cleared by EndAsyncOperation and Reset.
    /// </summary>
    protected SBDCSec.TElDCParameters FAsyncPars;
    
    /// <summary>
    /// Private copy of the caller's additional data for the async signer. It starts as an empty
    /// array and goes back to one on Reset.
    /// </summary>
    protected byte[] FAsyncData;
    
    /// <summary>
    /// Raised from InternalSign after the references are configured and before signature generation
    /// starts.
    /// </summary>
    protected SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent FOnPrepareSignature;
    
    /// <summary>
    /// Raised once the manifest, the signature properties and the custom objects are attached,
    /// right before the XML is produced.
    /// </summary>
    protected SBOfficeSecurity.TSBOfficeXMLBeforeSignEvent FOnBeforeSign;
    
    /// <summary>
    /// Raised after the XML is produced and before the document is written into the signature part.
    /// </summary>
    protected SBOfficeSecurity.TSBOfficeXMLAfterSignEvent FOnAfterSign;
    
    /// <summary>
    /// Signed parts owned by the handler. Reset and DeleteSignedPart free the entries, so a part
    /// added by a caller becomes the handler's to free. InternalSign emits one manifest reference
    /// per entry.
    /// </summary>
    protected SBLists.ArrayList FSignedParts;
    
    /// <summary>
    /// ID set on the Signature element and used as the target of the signing-time property, in the
    /// form "#" plus the ID. It defaults to "idSignature1" and is replaced by the loaded
    /// signature's ID.
    /// </summary>
    protected string FSignatureId;
    
    /// <summary>
    /// Preferred file name for a new signature part. It is used only when non-empty and not already
    /// present; otherwise a generated sigN.xml name is used.
    /// </summary>
    protected string FSignatureName;
    
    /// <summary>
    /// Embedding mode used by the overloads that take no explicit mode; the constructor sets it to
    /// InSignature.
    /// </summary>
    protected SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate FEmbedCertificateDefault;
    
    /// <summary>
    /// Count read through the SignedPartCount property.
    /// </summary>
    protected int GetSignedPartCount() {
        int Result = FSignedParts.Count;
        return Result;
    }
    
    /// <summary>
    /// Refused after signing, because the digest method is baked into the written signature. Signed
    /// parts that already exist keep the value that was copied into them when they were created.
    /// </summary>
    protected void SetDigestMethod(short Value) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        if (self.IsCalculated) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
        }
        FDigestMethod = Value;
    }
    
    /// <summary>
    /// Returning early for the same instance matters: without it, an owned processor would be freed
    /// and then stored again. The ownership flag is left as it is, so while it is true the new
    /// processor will also be freed on Reset or on the next replacement.
    /// </summary>
    protected void SetXAdESProcessor(SBXMLAdESIntf.TElXAdESProcessor Value) {
        if (Value == FXAdESProcessor) {
            return;
        }
        if (FOwnXAdESProcessor) {
            object Obj = FXAdESProcessor;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FXAdESProcessor = (SBXMLAdESIntf.TElXAdESProcessor)Obj;
        }
        FXAdESProcessor = Value;
    }
    
    /// <summary>
    /// Enters async mode for the duration of a single Sign call. The previous state is cleared so
    /// that EndAsyncOperation never returns a stale state, and AdditionalData is cloned so that
    /// later changes by the caller do not affect the signature.
    /// </summary>
    protected void BeginAsyncOperation(SBDCSec.TElDCParameters Pars, byte[] AdditionalData) {
        FAsyncMode = true;
        FAsyncPars = Pars;
        FAsyncState = null;
        FAsyncData = SBUtils.__Global.CloneArray(AdditionalData);
    }
    
    /// <summary>
    /// Leaves async mode and returns the state captured by InternalSign. FAsyncData is kept until
    /// the next Begin call or Reset.
    /// </summary>
    protected SBDC.TElDCAsyncState EndAsyncOperation() {
        FAsyncMode = false;
        FAsyncPars = null;
        SBDC.TElDCAsyncState Result = FAsyncState;
        return Result;
    }
    
    /// <summary>
    /// Bounds-checked access behind the SignedParts indexer. For example, with three parts an index
    /// of 3 or -1 throws, and an index of 0, 1 or 2 returns that entry.
    /// </summary>
    protected SBOfficeSecurity.TElOfficeOpenXMLSignedPart GetSignedPart(int Index) {
        SBOfficeSecurity.TElOfficeOpenXMLSignedPart Result;
        if ((Index >= 0) && (Index < FSignedParts.Count)) {
            Result = FSignedParts[Index] as SBOfficeSecurity.TElOfficeOpenXMLSignedPart;
        }
        else {
            throw new SBOfficeCommon.EElOfficeSecurityError(733187, "Index out of bounds ({0})", Index);
        }
        return Result;
    }
    
    /// <summary>
    /// Returns a package part holding the certificate, placed in the folder of the origin part, and
    /// reports through PartCreated whether a new part was made. An existing part named after the
    /// certificate's serial number is reused only when its bytes equal the certificate. When it is
    /// reused, PartCreated is false, so the rollback in Sign does not delete a part it did not
    /// create.
    /// </summary>
    protected SBOfficePackage.TElOfficePackagePart CreateCertificatePart(SBX509.TElX509Certificate Certificate, ref bool PartCreated) {
        int i = 0;
        string FullName = "";
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        byte[] buf = null;
        System.IO.Stream stream = null;
        SBOfficePackage.TElOfficePackagePart Part = null;
        try {
            FullName = "";
            // Starts from the assumption that a part will be created; only an exact byte match
            // below turns this off.
            PartCreated = true;
            int SerialLength;
            byte[] Serial = Certificate.SerialNumber;
            if (Serial != null) {
                SerialLength = ((System.Array) Serial).Length;
            }
            else {
                SerialLength = 0;
            }
            // A certificate without a serial number skips the serial-named lookup and goes
            // straight to the cert1.cer, cert2.cer, ... naming below.
            if (SerialLength > 0) {
                FullName = SBOfficeXMLCore.__Global.GetPartURIPath(FOriginPart.URI) + "/" + SBUtils.__Global.BinaryToString(Certificate.SerialNumber) + ".cer";
                Part = FPackage.GetPart(FullName);
                if (Part != null) {
                    stream = Part.GetStream();
                    try {
                        // Bytes are compared only when the sizes match and the part is at most
                        // 0x8000 bytes. Any other existing part leaves PartCreated true and falls
                        // through to the numbered naming.
                        if ((Certificate.CertificateSize == stream.Length) && (stream.Length <= 0x8000)) {
                            SBUtils.__Global.SetLength(ref buf, (int) stream.Length);
                            stream.Position = 0L;
                            stream.Read(buf, 0, (buf == null) ? 0 : ((System.Array) buf).Length);
                            PartCreated = !SBUtils.__Global.CompareMem(buf, Certificate.CertificateBinary);
                        }
                    }
                    finally {
                        Part.CloseStream();
                    }
                    // An identical certificate already exists, so it is returned as it is. The
                    // finally block still releases the buffer and the name.
                    if (!PartCreated) {
                        return Part;
                    }
                    // The serial-named part is taken by different content, so the name is cleared
                    // to force a free numbered name.
                    FullName = "";
                }
            }
            // Probes cert1.cer, cert2.cer and so on until a name is free. For example, if
            // cert1.cer and cert2.cer both exist, i ends at 3 and the part is named cert3.cer.
            if (((FullName == null) ? 0 : FullName.Length) == 0) {
                FullName = SBOfficeXMLCore.__Global.GetPartURIPath(FOriginPart.URI);
                i = 1;
                while (FPackage.GetPart(FullName + "/cert" + SBStrUtils.__Global.IntToStr(i) + ".cer") != null) {
                    i++;
                }
                FullName = (FullName + "/cert") + SBStrUtils.__Global.IntToStr(i) + ".cer";
            }
            Part = self.Package.CreatePart(FullName, "application/vnd.openxmlformats-package.digital-signature-certificate", 65536L);
            // If writing the certificate fails, the half-made part is deleted before the exception
            // propagates, so a failed call leaves no new part behind.
            try {
                Certificate.SaveToStream(Part.GetStream(false));
                Part.CloseStream();
            }
            catch (System.Exception) {
                self.Package.DeletePart(FullName);
                throw;
            }
        }
        finally {
            SBUtils.__Global.ReleaseArray(ref buf);
            SBUtils.__Global.ReleaseString(ref FullName);
        }
        return Part;
    }
    
    /// <summary>
    /// Creates the XML signature part next to the origin part and links it from the origin part's
    /// relationships with the signature relationship type. The Sign overloads undo this step by
    /// deleting the origin's last relationship, which relies on this relationship being the one
    /// most recently added.
    /// </summary>
    protected void CreateSignaturePart() {
        int i = 0;
        string FullName = null;
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        FullName = SBOfficeXMLCore.__Global.GetPartURIPath(FOriginPart.URI);
        int NameLength = (FSignatureName == null) ? 0 : FSignatureName.Length;
        // Falls back to a generated name when no name is set or the preferred name is taken. The
        // scan takes the first free sigN.xml, so sig1.xml and sig3.xml existing gives sig2.xml.
        if (NameLength == 0 || (FPackage.GetPart(FullName + "/" + FSignatureName) != null)) {
            i = 1;
            while (FPackage.GetPart(FullName + "/sig" + SBStrUtils.__Global.IntToStr(i) + ".xml") != null) {
                i++;
            }
            FSignaturePart = self.Package.CreatePart(FullName + "/sig" + SBStrUtils.__Global.IntToStr(i) + ".xml", "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml", 65536L);
        }
        else {
            FSignaturePart = self.Package.CreatePart(FullName + "/" + FSignatureName, "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml", 65536L);
        }
        // The relationship target is made relative to the origin part's folder, and the ID is
        // generated so that it is unique among the origin's existing relationships.
        FOriginPart.Relationships.Add(SBOfficeXMLCore.__Global.GenerateUniqueIdForRelationship(FOriginPart.Relationships), SBOfficeXMLCore.__Global.GetRelativePartURI(FSignaturePart.URI, SBOfficeXMLCore.__Global.GetPartURIPath(FOriginPart.URI)), "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature");
        SBUtils.__Global.ReleaseString(ref FullName);
    }
    
    /// <summary>
    /// Builds the signature XML and writes it into FSignaturePart, which CreateSignaturePart must
    /// already have created. In order, it sets up the package-object reference and the custom
    /// references, generates the signature, attaches an Object holding the manifest of signed parts
    /// and the signing time, adds the custom objects, and then saves the XML (or starts the async
    /// sign). FCalculated is set only when all of this succeeds.
    /// </summary>
    protected void InternalSign(SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        // Pending core-property changes are flushed into the package before any part digest is
        // computed below.
        FPackage.FlushCoreProperties();
        int i = 0;
        string TimeString = FSignatureTime.Value;
        // A signing time set by the caller is kept; only an empty one is replaced with the current
        // UTC time.
        if (((TimeString == null) ? 0 : TimeString.Length) == 0) {
            FSignatureTime.ValueUTC = SBUtils.__Global.UTCNow();
        }
        SBXMLCore.TElXMLDOMDocument Document = new SBXMLCore.TElXMLDOMDocument();
        SBXMLSig.TElXMLSigner Signer = new SBXMLSig.TElXMLSigner(null);
        try {
            Signer.CryptoProviderManager = self.CryptoProviderManager;
            // Only a XAdES signer is attached. Qualifying properties are generated here when
            // GenerateXAdES or the caller has not already produced them.
            if (FXAdESProcessor is SBXMLAdESIntf.TElXAdESSigner) {
                Signer.XAdESProcessor = FXAdESProcessor as SBXMLAdESIntf.TElXAdESSigner;
                if (Signer.XAdESProcessor.QualifyingProperties == null) {
                    Signer.XAdESProcessor.Generate();
                }
            }
            Signer.SignatureType = 4;
            Signer.CanonicalizationMethod = 1;
            Signer.SignatureMethod = SignatureMethod;
            // Reference to the package-specific Object that is added further down with the
            // matching ID "idPackageObject". InternalValidate and LoadFromPart both look for this
            // exact URI.
            SBXMLSec.TElXMLReference Ref = new SBXMLSec.TElXMLReference();
            Ref.URI = "#idPackageObject";
            Ref.RefType = "http://www.w3.org/2000/09/xmldsig#Object";
            Ref.DigestMethod = FDigestMethod;
            Signer.References.Add(Ref);
            // Derived classes add their application references after the package-object reference
            // and before the prepare event, so event handlers see the full list of references.
            CreateCustomReferences(Signer.References);
            Signer.IncludeKey = IncludeKey;
            Signer.KeyData = KeyData;
            DoPrepareSignature(Signer);
            if (FAsyncMode) {
                Signer.GenerateSignatureAsync();
            }
            else {
                Signer.GenerateSignature();
            }
            Signer.Signature.ID = FSignatureId;
            SBXMLSig.TElXMLObject Object = new SBXMLSig.TElXMLObject();
            Signer.Signature.Objects.Add(Object);
            Object.ID = "idPackageObject";
            SBXMLSig.TElXMLManifest Manifest = new SBXMLSig.TElXMLManifest();
            Object.DataList.Add(Manifest);
            SBXMLSig.TElXMLSignatureProperties SignatureProperties;
            SBXMLSec.TElXMLProperty Prop;
            SBXMLCore.TElXMLDOMNode Node;
            // One manifest reference per signed part, in list order. Each part builds its own
            // reference, and the digest is calculated only when the reference comes back without
            // one.
            int Limit = FSignedParts.Count - 1;
            i = 0;
            if (i <= Limit) {
                Limit++;
                do {
                    Ref = (FSignedParts[i] as SBOfficeSecurity.TElOfficeOpenXMLSignedPart).CreateReference();
                    byte[] Digest = Ref.DigestValue;
                    int DigestLength;
                    if (Digest != null) {
                        DigestLength = ((System.Array) Digest).Length;
                    }
                    else {
                        DigestLength = 0;
                    }
                    if (DigestLength == 0) {
                        (FSignedParts[i] as SBOfficeSecurity.TElOfficeOpenXMLSignedPart).CalculateDigest(Ref);
                    }
                    Manifest.Add(Ref);
                    i++;
                }
                while (i != Limit);
            }
            // Signing-time property targeting "#" plus the signature ID. The temporary "dummy"
            // element only carries the SignatureTime child, and the property owns it so that it is
            // freed along with the property.
            Prop = new SBXMLSec.TElXMLProperty();
            Prop.ID = "idSignatureTime";
            Prop.Target = "#" + Signer.Signature.ID;
            Prop.PropertyNode = Document.CreateElement("dummy");
            Prop.OwnPropertyNode = true;
            Prop.PropertyNode.AppendChild(FSignatureTime.SaveToXML(Document));
            SignatureProperties = new SBXMLSig.TElXMLSignatureProperties();
            SignatureProperties.Add(Prop);
            Object.DataList.Add(SignatureProperties);
            // No formatter is passed, so derived objects are created against the same Document
            // that is saved below.
            CreateCustomObjects(Signer.Signature.Objects, Prop.Target, Document, null);
            DoBeforeSign(Signer);
            Node = Document;
            // In async mode the XML is prepared and the async state is kept for CompleteAsyncSign
            // to finish; otherwise the signature is saved into the document directly.
            if (FAsyncMode) {
                FAsyncState = Signer.InitiateAsyncSign(FAsyncPars, ref Node, FAsyncData);
            }
            else {
                Signer.Save(ref Node);
            }
            DoAfterSign(Signer);
            // The document is written into the signature part in both modes. Signer and Document
            // are temporary and are freed in the finally block.
            Document.SaveToStream(FSignaturePart.GetStream(false));
            FSignaturePart.CloseStream();
        }
        finally {
            object Obj = Signer;
            SBUtils.__Global.FreeAndNil(ref Obj);
            Signer = (SBXMLSig.TElXMLSigner)Obj;
            Obj = Document;
            SBUtils.__Global.FreeAndNil(ref Obj);
            Document = (SBXMLCore.TElXMLDOMDocument)Obj;
        }
        // This line is not reached when any step throws, so a failed signing leaves the handler
        // uncalculated.
        FCalculated = true;
    }
    
    /// <summary>
    /// Validates the loaded signature with the key currently attached to FVerifier. A failed
    /// signature check gives InvalidSignature, or NoCertificate when the verifier reports that key
    /// data is needed. Next, each reference is checked, then the custom references, then the
    /// presence of the package-object reference, and finally each signed part. Any result outside
    /// the valid family marks every signed part as InvalidSignature.
    /// </summary>
    protected SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus InternalValidate() {
        int i = 0;
        bool WasPackageObjSigned = false;
        SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus Result;
        int Limit;
        if (FVerifier.ValidateSignature()) {
            Result = TSBOfficeOpenXMLSignatureValidationStatus.Valid;
            WasPackageObjSigned = false;
            Limit = FVerifier.References.Count - 1;
            i = 0;
            if (i <= Limit) {
                Limit++;
                do {
                    // Records that the package-object reference is present; if it is absent, the
                    // result is forced to InvalidPackageObjectReferenceDigest below.
                    if (FVerifier.References.get_ReferenceDefault(i).URI == "#idPackageObject") {
                        WasPackageObjSigned = true;
                    }
                    // A bad package-object digest stops the loop. Any other bad digest sets
                    // InvalidReferenceDigest and the loop goes on, so a later package-object
                    // failure still replaces it. For example, a bad application reference followed
                    // by a bad package reference ends as InvalidPackageObjectReferenceDigest.
                    if (!FVerifier.ValidateReference(FVerifier.References.get_ReferenceDefault(i))) {
                        if (FVerifier.References.get_ReferenceDefault(i).URI == "#idPackageObject") {
                            Result = TSBOfficeOpenXMLSignatureValidationStatus.InvalidPackageObjectReferenceDigest;
                            break;
                        }
                        else {
                            Result = TSBOfficeOpenXMLSignatureValidationStatus.InvalidReferenceDigest;
                        }
                    }
                    i++;
                }
                while (i != Limit);
            }
            // Custom references are checked only while everything else is still valid, so an
            // earlier digest failure takes precedence over an application-object failure.
            if (Result == TSBOfficeOpenXMLSignatureValidationStatus.Valid) {
                if (!(CheckCustomReferences(FVerifier.References))) {
                    Result = TSBOfficeOpenXMLSignatureValidationStatus.InvalidApplicationObjectReferenceDigest;
                }
            }
            // A signature that verifies but has no "#idPackageObject" reference is reported as a
            // package-object failure, even over a valid result.
            if (!(WasPackageObjSigned)) {
                Result = TSBOfficeOpenXMLSignatureValidationStatus.InvalidPackageObjectReferenceDigest;
            }
        }
        else if (FVerifier.KeyDataNeeded) {
            Result = TSBOfficeOpenXMLSignatureValidationStatus.NoCertificate;
        }
        else {
            Result = TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature;
        }
        // Only statuses in the valid family go on to per-part checks. Every other status marks all
        // signed parts InvalidSignature and returns without validating their contents.
        if ((Result != TSBOfficeOpenXMLSignatureValidationStatus.Valid) && (Result != TSBOfficeOpenXMLSignatureValidationStatus.ValidButNotParts) && (Result != TSBOfficeOpenXMLSignatureValidationStatus.ValidButNotPackageObject)) {
            Limit = FSignedParts.Count - 1;
            i = 0;
            if (i <= Limit) {
                Limit++;
                do {
                    (FSignedParts[i] as SBOfficeSecurity.TElOfficeOpenXMLSignedPart).FValidationStatus = TSBOfficeOpenXMLPartValidationStatus.InvalidSignature;
                    i++;
                }
                while (i != Limit);
            }
            return Result;
        }
        // Every part is validated, even after a failure, so each part gets its own status. The
        // overall result drops from Valid to ValidButNotParts at the first part that is not Valid
        // and does not change again.
        Limit = FSignedParts.Count - 1;
        i = 0;
        if (i <= Limit) {
            Limit++;
            do {
                if ((FSignedParts[i] as SBOfficeSecurity.TElOfficeOpenXMLSignedPart).Validate() != TSBOfficeOpenXMLPartValidationStatus.Valid) {
                    if (Result == TSBOfficeOpenXMLSignatureValidationStatus.Valid) {
                        Result = TSBOfficeOpenXMLSignatureValidationStatus.ValidButNotParts;
                    }
                }
                i++;
            }
            while (i != Limit);
        }
        return Result;
    }
    
    /// <summary>
    /// Collects the candidate certificates for the parameterless Validate. It loads every
    /// certificate part linked from the signature part with the certificate relationship type, and
    /// then adds the certificates carried in the signature's KeyInfo.
    /// </summary>
    protected void LoadCertificates() {
        SBX509.TElX509Certificate Cert = null;
        SBOfficePackage.TElOfficePackagePart Part;
        string URI;
        int Limit = FSignaturePart.Relationships.Count - 1;
        int Index = 0;
        if (Index <= Limit) {
            Limit++;
            do {
                if (FSignaturePart.Relationships[Index].RelationshipType == "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate") {
                    // Relationship targets are relative to the signature part's folder, so each is
                    // resolved against that folder before the package lookup.
                    URI = SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(FSignaturePart.URI), FSignaturePart.Relationships[Index].Target);
                    Part = FPackage.GetPart(URI);
                    // Missing targets and parts with a different content type are skipped without
                    // error.
                    if (Part != null && (Part.ContentType == "application/vnd.openxmlformats-package.digital-signature-certificate")) {
                        try {
                            Cert = new SBX509.TElX509Certificate(null);
                            Cert.LoadFromStream(Part.GetStream(), 0);
                            Part.CloseStream();
                            // The local certificate object is freed in the finally block right
                            // after being handed to the storage, and is recreated for each part.
                            FCertificates.Add(Cert, true);
                        }
                        finally {
                            object Obj = Cert;
                            SBUtils.__Global.FreeAndNil(ref Obj);
                            Cert = (SBX509.TElX509Certificate)Obj;
                        }
                    }
                }
                Index++;
            }
            while (Index != Limit);
        }
        // KeyInfo certificates are added after the part certificates, so the storage may hold
        // both.
        FVerifier.Signature.KeyInfo.ExtractAllCertificates(FCertificates);
    }
    
    /// <summary>
    /// Overridable hook; the default raises OnPrepareSignature with the configured signer.
    /// </summary>
    protected virtual void DoPrepareSignature(SBXMLSig.TElXMLSigner Signer) {
        if (FOnPrepareSignature != null) {
            FOnPrepareSignature(this, Signer);
        }
    }
    
    /// <summary>
    /// Overridable hook; the default raises OnBeforeSign.
    /// </summary>
    protected virtual void DoBeforeSign(SBXMLSig.TElXMLSigner Signer) {
        if (FOnBeforeSign != null) {
            FOnBeforeSign(this, Signer);
        }
    }
    
    /// <summary>
    /// Overridable hook; the default raises OnAfterSign.
    /// </summary>
    protected virtual void DoAfterSign(SBXMLSig.TElXMLSigner Signer) {
        if (FOnAfterSign != null) {
            FOnAfterSign(this, Signer);
        }
    }
    
    /// <summary>
    /// Called by InternalValidate only while the result is still Valid. Returning false gives
    /// InvalidApplicationObjectReferenceDigest.
    /// </summary>
    protected abstract bool CheckCustomReferences(SBXMLSec.TElXMLReferenceList Refs);
    
    /// <summary>
    /// Called by InternalSign with Target set to "#" plus the signature ID, the document being
    /// built and a null formatter.
    /// </summary>
    protected abstract void CreateCustomObjects(SBXMLSig.TElXMLObjectList Objects, string Target, SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter);
    
    /// <summary>
    /// Called by InternalSign right after the package-object reference has been added.
    /// </summary>
    protected abstract void CreateCustomReferences(SBXMLSec.TElXMLReferenceList Refs);
    
    /// <summary>
    /// Called by LoadFromPart after the manifest and the signing time have been read, and before
    /// the certificates are loaded.
    /// </summary>
    protected abstract void LoadCustomObjects(SBXMLSig.TElXMLObjectList Objects);
    
    /// <summary>
    /// Parses a signature part into FSignatureDocument and a new FVerifier that owns a XAdES
    /// verifier. It takes the digest method from the package-object reference and then locates the
    /// Object with ID "idPackageObject". From that Object it rebuilds FSignedParts from the
    /// manifest, reads the signing time and the signature ID, and finally loads the custom objects
    /// and the certificates. A malformed package object or an unsupported transform throws.
    /// </summary>
    protected internal override void LoadFromPart(SBOfficePackage.TElOfficePackagePart Part) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        System.IO.Stream stream = null;
        SBXMLSig.TElXMLObject Object = null;
        SBXMLSig.TElXMLManifest Manifest = null;
        SBXMLSec.TElXMLReference Ref = null;
        SBXMLSig.TElXMLSignatureProperties SignatureProperties = null;
        string URI = null;
        string ContentType = null;
        SBOfficeSecurity.TElOfficeOpenXMLSignedPart SignedPart = null;
        SBXMLCore.TElXMLDOMElement Element = null;
        int Limit;
        int Index = 0;
        // The base class handles its own part bookkeeping first; the stream is then rewound
        // because the part may already have been read.
        base.LoadFromPart(Part);
        stream = Part.GetStream();
        try {
            stream.Position = 0L;
            FSignatureDocument = new SBXMLCore.TElXMLDOMDocument();
            FSignatureDocument.LoadFromStream(stream);
            FVerifier = new SBXMLSig.TElXMLVerifier(null);
            // The handler creates this processor itself, so it marks it as owned for Reset and for
            // later replacement.
            FOwnXAdESProcessor = true;
            FXAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier(null);
            FVerifier.XAdESProcessor = FXAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier;
            FVerifier.Load(FSignatureDocument.DocumentElement);
        }
        finally {
            Part.CloseStream();
        }
        FVerifier.CryptoProviderManager = self.CryptoProviderManager;
        // Only the first "#idPackageObject" reference sets the digest method. When there is none,
        // the current value stays.
        Limit = FVerifier.References.Count - 1;
        Index = 0;
        if (Index <= Limit) {
            Limit++;
            do {
                if (FVerifier.References.get_ReferenceDefault(Index).URI == "#idPackageObject") {
                    FDigestMethod = FVerifier.References.get_ReferenceDefault(Index).DigestMethod;
                    break;
                }
                Index++;
            }
            while (Index != Limit);
        }
        Limit = FVerifier.Signature.Objects.Count - 1;
        Index = 0;
        if (Index <= Limit) {
            Limit++;
            do {
                if (FVerifier.Signature.Objects.get_ObjectsDefault(Index).ID == "idPackageObject") {
                    Object = FVerifier.Signature.Objects.get_ObjectsDefault(Index);
                    break;
                }
                Index++;
            }
            while (Index != Limit);
        }
        if (Object == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733477, "The package-specific Object element not found");
        }
        // The package Object must hold exactly a Manifest and a SignatureProperties, in either
        // order; any other content throws.
        if (Object.DataList.Count != 2) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733478, "Invalid package-specific Object element");
        }
        if ((Object.DataList[0] is SBXMLSig.TElXMLManifest) && (Object.DataList[1] is SBXMLSig.TElXMLSignatureProperties)) {
            Manifest = Object.DataList[0] as SBXMLSig.TElXMLManifest;
            SignatureProperties = Object.DataList[1] as SBXMLSig.TElXMLSignatureProperties;
        }
        else if ((Object.DataList[1] is SBXMLSig.TElXMLManifest) && (Object.DataList[0] is SBXMLSig.TElXMLSignatureProperties)) {
            Manifest = Object.DataList[1] as SBXMLSig.TElXMLManifest;
            SignatureProperties = Object.DataList[0] as SBXMLSig.TElXMLSignatureProperties;
        }
        else {
            throw new SBOfficeCommon.EElOfficeSecurityError(733478, "Invalid package-specific Object element");
        }
        Limit = Manifest.Count - 1;
        Index = 0;
        if (Index <= Limit) {
            Limit++;
            do {
                Ref = Manifest[Index];
                // Each manifest URI is converted from IRI form, its ContentType query value is
                // read, and the path without the query is resolved against the signature part's
                // folder.
                URI = SBOfficeXMLCore.__Global.ConvertPartIRIToURI(Ref.URI);
                ContentType = SBOfficeXMLCore.__Global.GetValueFromQueryComponent(SBOfficeXMLCore.__Global.GetPartURIQueryComponent(URI), "ContentType");
                URI = SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(Part.URI), SBOfficeXMLCore.__Global.RemovePartURIQueryComponent(URI));
                // The allowed transform chains are: none, a single C14N transform, a single
                // relationship transform, or a relationship transform followed by C14N. Any other
                // chain, including one with more than two transforms, throws.
                if ((((Ref.TransformChain.Count == 1) && !(Ref.TransformChain.get_TransformsDefault(0) is SBXMLTransform.TElXMLC14NTransform)) && !(Ref.TransformChain.get_TransformsDefault(0) is SBOfficeXMLCore.TElOfficeOpenXMLRelationshipTransform)) || ((Ref.TransformChain.Count == 2) && (!(Ref.TransformChain.get_TransformsDefault(1) is SBXMLTransform.TElXMLC14NTransform) || !(Ref.TransformChain.get_TransformsDefault(0) is SBOfficeXMLCore.TElOfficeOpenXMLRelationshipTransform))) || (Ref.TransformChain.Count > 2)) {
                    throw new SBOfficeCommon.EElOfficeSecurityError(733480, "Invalid transform in package-specific Manifest element");
                }
                // References whose content type is the relationships type become relationship
                // signed parts; all others become plain signed parts.
                if (ContentType == "application/vnd.openxmlformats-package.relationships+xml") {
                    SignedPart = new SBOfficeSecurity.TElOfficeOpenXMLSignedRelationshipPart((SBOffice.TElOfficeOpenXMLCustomSignatureHandler) this);
                }
                else {
                    SignedPart = new SBOfficeSecurity.TElOfficeOpenXMLSignedPart((SBOffice.TElOfficeOpenXMLCustomSignatureHandler) this);
                }
                // A part that fails to load is freed before the exception propagates, so it never
                // reaches FSignedParts.
                try {
                    SignedPart.LoadFromReference(Ref, URI, ContentType);
                    FSignedParts.Add(SignedPart);
                }
                catch (System.Exception) {
                    object Obj = SignedPart;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                    SignedPart = (SBOfficeSecurity.TElOfficeOpenXMLSignedPart)Obj;
                    throw;
                }
                Index++;
            }
            while (Index != Limit);
        }
        // The loaded ID replaces any configured one, so a later UpdateSignature or validation
        // works with the stored signature's ID.
        FSignatureId = FVerifier.Signature.ID;
        Limit = SignatureProperties.Count - 1;
        Index = 0;
        if (Index <= Limit) {
            Limit++;
            do {
                bool IsSignatureTime;
                if (SignatureProperties.get_PropertiesDefault(Index).ID == "idSignatureTime") {
                    string Target = SignatureProperties.get_PropertiesDefault(Index).Target;
                    int TargetLength;
                    if (Target != null) {
                        TargetLength = Target.Length;
                    }
                    else {
                        TargetLength = 0;
                    }
                    // A property counts as the signing time when its ID is "idSignatureTime" and
                    // its target is either empty or "#" plus the signature ID.
                    if (TargetLength == 0 || (SignatureProperties.get_PropertiesDefault(Index).Target == ("#" + FVerifier.Signature.ID))) {
                        IsSignatureTime = true;
                    }
                    else {
                        IsSignatureTime = false;
                    }
                }
                else {
                    IsSignatureTime = false;
                }
                if (IsSignatureTime) {
                    // A matching property without a SignatureTime child in the package signature
                    // namespace is skipped, and the current time value stays.
                    Element = SBXMLUtils.__Global.FindChildElement(SignatureProperties[Index].PropertyNode, "SignatureTime", "http://schemas.openxmlformats.org/package/2006/digital-signature", "");
                    if (Element != null) {
                        FSignatureTime.LoadFromXML(Element);
                    }
                }
                Index++;
            }
            while (Index != Limit);
        }
        LoadCustomObjects(FVerifier.Signature.Objects);
        self.LoadCertificates();
        SBUtils.__Global.ReleaseString(ref URI);
        SBUtils.__Global.ReleaseString(ref ContentType);
    }
    
    /// <summary>
    /// Sets the defaults: an empty part list, an owned in-memory certificate storage,
    /// "idSignature1" as the signature ID, InSignature embedding, no XAdES processor and no async
    /// context.
    /// </summary>
    public TElOfficeOpenXMLBaseSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) {
        FSignedParts = new SBLists.ArrayList();
        FSignatureTime = new SBOfficeXMLCore.TElOfficeXMLSignatureTime();
        FCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
        FDigestMethod = 1;
        FSignatureId = "idSignature1";
        FEmbedCertificateDefault = SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature;
        FSignatureDocument = null;
        FVerifier = null;
        FSignerCertificate = null;
        FSignerKeyData = null;
        FXAdESProcessor = null;
        FOwnXAdESProcessor = false;
        FAsyncMode = false;
        FAsyncState = null;
        FAsyncPars = null;
        FAsyncData = SBUtils.__Global.EmptyArray();
    }
    
    public TElOfficeOpenXMLBaseSignatureHandler() : this((SBBaseClasses.TSBComponentBase)null) {
    }
    
    /// <summary>
    /// Reset runs first so that the signed parts are freed while the list still exists. The owned
    /// storage, the time object and the list are freed afterwards. FCertStorage is left to its
    /// owner.
    /// </summary>
    public override void Destroy() {
        Reset();
        object Obj = FCertificates;
        SBUtils.__Global.FreeAndNil(ref Obj);
        FCertificates = (SBCustomCertStorage.TElCustomCertStorage)Obj;
        Obj = FSignatureTime;
        SBUtils.__Global.FreeAndNil(ref Obj);
        FSignatureTime = (SBOfficeXMLCore.TElOfficeXMLSignatureTime)Obj;
        Obj = FSignedParts;
        SBUtils.__Global.FreeAndNil(ref Obj);
        FSignedParts = (SBLists.ArrayList)Obj;
        SBUtils.__Global.ReleaseString(ref FSignatureId);
        SBUtils.__Global.ReleaseString(ref FSignatureName);
        base.Destroy();
    }
    
    /// <summary>
    /// Returns the handler to its unsigned state after the base reset. It frees every signed part
    /// and the loaded document and verifier, clears the time and the collected certificates, drops
    /// the signer results, and restores the digest method and the async fields to the constructor
    /// defaults.
    /// </summary>
    public override void Reset() {
        base.Reset();
        int Limit = FSignedParts.Count - 1;
        int Index = 0;
        if (Index <= Limit) {
            Limit++;
            do {
                (FSignedParts[Index] as SBOfficeSecurity.TElOfficeOpenXMLSignedPart).Free();
                FSignedParts[Index] = null;
                Index++;
            }
            while (Index != Limit);
        }
        // Entries are freed first and then the list is emptied, so no freed object stays in the
        // list.
        FSignedParts.Clear();
        object Obj = FSignatureDocument;
        SBUtils.__Global.FreeAndNil(ref Obj);
        FSignatureDocument = (SBXMLCore.TElXMLDOMDocument)Obj;
        Obj = FVerifier;
        SBUtils.__Global.FreeAndNil(ref Obj);
        FVerifier = (SBXMLSig.TElXMLVerifier)Obj;
        FSignatureTime.Clear();
        FCertificates.Clear();
        FSignerCertificate = null;
        FSignerKeyData = null;
        FDigestMethod = 1;
        FAsyncMode = false;
        FAsyncState = null;
        FAsyncPars = null;
        FAsyncData = SBUtils.__Global.EmptyArray();
        // An owned XAdES processor is freed; one that is not owned is only dropped, because its
        // owner is responsible for it.
        if (FOwnXAdESProcessor) {
            Obj = FXAdESProcessor;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FXAdESProcessor = (SBXMLAdESIntf.TElXAdESProcessor)Obj;
        }
        else {
            FXAdESProcessor = null;
        }
    }
    
    /// <summary>
    /// Signs using the default embedding mode.
    /// </summary>
    public void Sign(SBX509.TElX509Certificate Certificate) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.Sign(Certificate, FEmbedCertificateDefault);
    }
    
    /// <summary>
    /// Signs with a certificate under the given embedding mode. It creates the signature part
    /// first. It may then store the certificate in a certificate part and, in
    /// InSignedCertificatePart mode, also signs that part and the signature part's certificate
    /// relationships. The key data is built from the certificate, and the signature method is
    /// chosen from the certificate's public-key algorithm and the digest method.
    /// </summary>
    public void Sign(SBX509.TElX509Certificate Certificate, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate EmbedCertificate) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        if (self.IsCalculated) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
        }
        if (FPackage == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
        }
        if (FSignedParts.Count == 0) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733476, "Nothing to sign");
        }
        // A null certificate is accepted only in async mode, where the key is applied later by
        // CompleteAsyncSign.
        if (Certificate == null && !FAsyncMode) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733471, "No certificate");
        }
        SBXMLSec.TElXMLKeyInfoX509Data KeyData;
        SBOfficePackage.TElOfficePackagePart CertPart = null;
        short SignatureMethod;
        bool PartCreated = false;
        // Created before the try block, so the rollback below can always remove it.
        self.CreateSignaturePart();
        try {
            if (Certificate != null && (EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InCertificatePart || EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignedCertificatePart)) {
                CertPart = self.CreateCertificatePart(Certificate, ref PartCreated);
                FSignaturePart.Relationships.Add(SBOfficeXMLCore.__Global.GenerateUniqueIdForRelationship(FSignaturePart.Relationships), SBOfficeXMLCore.__Global.GetRelativePartURI(CertPart.URI, SBOfficeXMLCore.__Global.GetPartURIPath(FSignaturePart.URI)), "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate");
                // In signed-part mode the certificate part and the signature part's certificate
                // relationships join the manifest, which ties the certificate to the signature.
                // This must happen before InternalSign builds the manifest.
                if (EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignedCertificatePart) {
                    self.AddPart(CertPart);
                    self.AddPartRelationshipSourceType(FSignaturePart.URI, "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate");
                }
            }
            if (Certificate != null) {
                KeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
                try {
                    KeyData.Certificate = Certificate;
                    KeyData.IncludeDataParams = 8;
                    KeyData.IncludeKeyValue = true;
                    SignatureMethod = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm(Certificate.PublicKeyAlgorithm, FDigestMethod, false);
                    // The key is included in the signature XML only for InSignature embedding; the
                    // part-based modes rely on the certificate part.
                    self.InternalSign(KeyData, SignatureMethod, EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignature);
                }
                finally {
                    object Obj = KeyData;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                    KeyData = (SBXMLSec.TElXMLKeyInfoX509Data)Obj;
                }
            }
            else {
                // Async path without a certificate: no key data, a fixed signature-method code,
                // and key inclusion requested for any mode other than None.
                self.InternalSign(null, 2, (EmbedCertificate != TSBOfficeOpenXMLEmbedCertificate.None));
            }
        }
        catch (System.Exception E) {
            // When the global handler returns true the exception is rethrown at once, without
            // rollback. Otherwise the origin relationship, the signature part and a newly created
            // certificate part are removed before rethrowing.
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID)) {
                throw;
            }
            FOriginPart.Relationships.Delete(FOriginPart.Relationships.Count - 1);
            FPackage.DeletePart(FSignaturePart.URI);
            FSignaturePart = null;
            // A certificate part that already existed and was reused is kept, because it was not
            // created by this call.
            if (CertPart != null && PartCreated) {
                FPackage.DeletePart(CertPart.URI);
            }
            throw;
        }
    }
    
    public void Sign(SBCustomCertStorage.TElCustomCertStorage CertStorage) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.Sign(CertStorage, FEmbedCertificateDefault);
    }
    
    /// <summary>
    /// Same flow as the single-certificate overload, but every certificate in the storage gets a
    /// certificate part and a relationship. The signature method follows the first certificate in
    /// the storage. An empty storage passes the earlier checks but throws inside the try block, so
    /// the signature part is rolled back.
    /// </summary>
    public void Sign(SBCustomCertStorage.TElCustomCertStorage CertStorage, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate EmbedCertificate) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        if (self.IsCalculated) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
        }
        if (FPackage == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
        }
        if (FSignedParts.Count == 0) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733476, "Nothing to sign");
        }
        if (CertStorage == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733471, "No certificate");
        }
        short SignatureMethod;
        SBXMLSec.TElXMLKeyInfoX509Data KeyData;
        SBOfficePackage.TElOfficePackagePart CertPart;
        // Records only the parts this call created, so the rollback deletes those and leaves the
        // reused ones alone.
        SBLists.ArrayList CreatedParts = new SBLists.ArrayList();
        self.CreateSignaturePart();
        int Limit;
        int Index;
        bool PartCreated;
        object Obj;
        try {
            if (EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InCertificatePart || EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignedCertificatePart) {
                Limit = CertStorage.Count - 1;
                Index = 0;
                if (Index <= Limit) {
                    Limit++;
                    do {
                        PartCreated = false;
                        CertPart = self.CreateCertificatePart(CertStorage[Index], ref PartCreated);
                        if (PartCreated) {
                            CreatedParts.Add(CertPart);
                        }
                        FSignaturePart.Relationships.Add(SBOfficeXMLCore.__Global.GenerateUniqueIdForRelationship(FSignaturePart.Relationships), SBOfficeXMLCore.__Global.GetRelativePartURI(CertPart.URI, SBOfficeXMLCore.__Global.GetPartURIPath(FSignaturePart.URI)), "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate");
                        if (EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignedCertificatePart) {
                            self.AddPart(CertPart);
                        }
                        Index++;
                    }
                    while (Index != Limit);
                }
                // The relationship source type is added once, after all certificate relationships
                // exist.
                if (EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignedCertificatePart) {
                    self.AddPartRelationshipSourceType(FSignaturePart.URI, "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate");
                }
            }
            KeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
            try {
                KeyData.CertStorage = CertStorage;
                KeyData.IncludeDataParams = 8;
                KeyData.IncludeKeyValue = true;
                if (CertStorage.Count > 0) {
                    SignatureMethod = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm(CertStorage[0].PublicKeyAlgorithm, FDigestMethod, false);
                }
                else {
                    throw new SBOfficeCommon.EElOfficeSecurityError(733471, "No certificate");
                }
                self.InternalSign(KeyData, SignatureMethod, (EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignature));
            }
            finally {
                Obj = KeyData;
                SBUtils.__Global.FreeAndNil(ref Obj);
                KeyData = (SBXMLSec.TElXMLKeyInfoX509Data)Obj;
            }
        }
        catch (System.Exception E) {
            // Rollback mirrors the single-certificate overload: the last origin relationship, the
            // signature part and each newly created certificate part are removed, and the tracking
            // list is freed on both the success and the failure path.
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID)) {
                throw;
            }
            FOriginPart.Relationships.Delete(FOriginPart.Relationships.Count - 1);
            FPackage.DeletePart(FSignaturePart.URI);
            FSignaturePart = null;
            Limit = CreatedParts.Count - 1;
            Index = 0;
            if (Index <= Limit) {
                Limit++;
                do {
                    FPackage.DeletePart((CreatedParts[Index] as SBOfficePackage.TElOfficePackagePart).URI);
                    Index++;
                }
                while (Index != Limit);
            }
            Obj = CreatedParts;
            SBUtils.__Global.FreeAndNil(ref Obj);
            CreatedParts = (SBLists.ArrayList)Obj;
            throw;
        }
        Obj = CreatedParts;
        SBUtils.__Global.FreeAndNil(ref Obj);
        CreatedParts = (SBLists.ArrayList)Obj;
    }
    
    /// <summary>
    /// Signs with caller-supplied key data and signature method; no certificate parts are involved.
    /// On failure the rollback removes the origin relationship and the signature part, as in the
    /// other overloads.
    /// </summary>
    public void Sign(SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        if (self.IsCalculated) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
        }
        if (FPackage == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
        }
        if (FSignedParts.Count == 0) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733476, "Nothing to sign");
        }
        if (KeyData == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733472, "No key data");
        }
        self.CreateSignaturePart();
        try {
            self.InternalSign(KeyData, SignatureMethod, EmbedKeyInSignature);
        }
        catch (System.Exception E) {
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID)) {
                throw;
            }
            FOriginPart.Relationships.Delete(FOriginPart.Relationships.Count - 1);
            FPackage.DeletePart(FSignaturePart.URI);
            throw;
        }
    }
    
    /// <summary>
    /// Validates without being given a key. Candidates are tried in this order: the certificate at
    /// the first chain of FCertificates, the other certificates in FCertificates, the certificates
    /// in FCertStorage, then non-X509 key data from the signature's KeyInfo. The first status that
    /// is not InvalidSignature is returned and its key recorded as the signer. If no candidate
    /// exists, the result stays NoCertificate.
    /// </summary>
    public SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus Validate() {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        SBUtils.__Global.CheckLicenseKey();
        if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21)) {
            throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn\'t enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
        }
        FSignerCertificate = null;
        FSignerKeyData = null;
        if (FPackage == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
        }
        if (!self.IsCalculated) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
        }
        // The signature is loaded on first use. A load failure is reported as InvalidSignature
        // unless the global exception handler asks for a rethrow.
        if (FVerifier == null || FSignatureDocument == null) {
            try {
                self.LoadFromPart(FSignaturePart);
            }
            catch (System.Exception E) {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID)) {
                    throw;
                }
                return TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature;
            }
        }
        SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus Result = TSBOfficeOpenXMLSignatureValidationStatus.NoCertificate;
        SBXMLSec.TElXMLKeyInfoX509Data KeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false, self.CryptoProviderManager, null);
        FVerifier.KeyData = KeyData;
        int i;
        int Limit;
        try {
            SBX509.TElX509Certificate ChainCert = null;
            // The chain certificate goes first and is then skipped in both loops, so it is never
            // checked twice. For example, with A as the chain certificate, B also in FCertificates
            // and C in FCertStorage, the order is A, B, C.
            if (FCertificates.ChainCount > 0) {
                ChainCert = FCertificates[FCertificates.get_Chains(0)];
                KeyData.Certificate = ChainCert;
                Result = self.InternalValidate();
                // Any status other than InvalidSignature ends the search, including NoCertificate
                // or a failed digest. The signature check passed with this key, so it becomes the
                // signer.
                if (Result != TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature) {
                    FSignerCertificate = ChainCert;
                    return Result;
                }
            }
            else {
                ChainCert = null;
            }
            Limit = FCertificates.Count - 1;
            i = 0;
            if (i <= Limit) {
                Limit++;
                do {
                    if (FCertificates[i] != ChainCert) {
                        KeyData.Certificate = FCertificates[i];
                        Result = self.InternalValidate();
                        if (Result != TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature) {
                            FSignerCertificate = FCertificates[i];
                            return Result;
                        }
                    }
                    i++;
                }
                while (i != Limit);
            }
            if (FCertStorage != null) {
                Limit = FCertStorage.Count - 1;
                i = 0;
                if (i <= Limit) {
                    Limit++;
                    do {
                        if (FCertStorage[i] != ChainCert) {
                            KeyData.Certificate = FCertStorage[i];
                            Result = self.InternalValidate();
                            if (Result != TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature) {
                                FSignerCertificate = FCertStorage[i];
                                return Result;
                            }
                        }
                        i++;
                    }
                    while (i != Limit);
                }
            }
        }
        finally {
            object Obj = KeyData;
            SBUtils.__Global.FreeAndNil(ref Obj);
            KeyData = (SBXMLSec.TElXMLKeyInfoX509Data)Obj;
            // Runs on early return as well, freeing the temporary X509 key data and detaching it
            // before KeyInfo entries are tried.
            FVerifier.KeyData = null;
        }
        Limit = FVerifier.Signature.KeyInfo.Count - 1;
        i = 0;
        if (i <= Limit) {
            Limit++;
            do {
                // X509 entries are skipped because their certificates were already collected into
                // FCertificates by LoadCertificates and tried above.
                if ((FVerifier.Signature.KeyInfo.get_ItemsDefault(i) is SBXMLSec.TElXMLKeyInfoData) && !(FVerifier.Signature.KeyInfo.get_ItemsDefault(i) is SBXMLSec.TElXMLKeyInfoX509Data)) {
                    FVerifier.KeyData = FVerifier.Signature.KeyInfo.get_ItemsDefault(i) as SBXMLSec.TElXMLKeyInfoData;
                    Result = self.InternalValidate();
                    FVerifier.KeyData = null;
                    if (Result != TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature) {
                        FSignerKeyData = FVerifier.Signature.KeyInfo.get_ItemsDefault(i) as SBXMLSec.TElXMLKeyInfoData;
                        return Result;
                    }
                }
                i++;
            }
            while (i != Limit);
        }
        // When every candidate fails this is the last InvalidSignature; when none was tried it is
        // still NoCertificate.
        return Result;
    }
    
    /// <summary>
    /// Validates with a single caller-given certificate, wrapped in temporary X509 key data. The
    /// certificate becomes the signer unless the result is InvalidSignature.
    /// </summary>
    public SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus Validate(SBX509.TElX509Certificate Certificate) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        SBUtils.__Global.CheckLicenseKey();
        if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21)) {
            throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn\'t enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
        }
        FSignerCertificate = null;
        FSignerKeyData = null;
        if (FPackage == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
        }
        if (Certificate == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733471, "No certificate");
        }
        if (!self.IsCalculated) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
        }
        if (FVerifier == null || FSignatureDocument == null) {
            try {
                self.LoadFromPart(FSignaturePart);
            }
            catch (System.Exception E) {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID)) {
                    throw;
                }
                return TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature;
            }
        }
        SBXMLSec.TElXMLKeyInfoX509Data KeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false, self.CryptoProviderManager, null);
        KeyData.Certificate = Certificate;
        FVerifier.KeyData = KeyData;
        SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus Result;
        try {
            Result = self.InternalValidate();
        }
        finally {
            object Obj = KeyData;
            SBUtils.__Global.FreeAndNil(ref Obj);
            KeyData = (SBXMLSec.TElXMLKeyInfoX509Data)Obj;
        }
        if (Result != TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature) {
            FSignerCertificate = Certificate;
        }
        return Result;
    }
    
    /// <summary>
    /// Validates with caller-supplied key data. That key data stays attached to the verifier and
    /// becomes the signer key data unless the result is InvalidSignature.
    /// </summary>
    public SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus Validate(SBXMLSec.TElXMLKeyInfoData KeyData) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        SBUtils.__Global.CheckLicenseKey();
        if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21)) {
            throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn\'t enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
        }
        FSignerCertificate = null;
        FSignerKeyData = null;
        if (FPackage == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
        }
        if (KeyData == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733472, "No key data");
        }
        if (!self.IsCalculated) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
        }
        if (FVerifier == null || FSignatureDocument == null) {
            try {
                self.LoadFromPart(FSignaturePart);
            }
            catch (System.Exception E) {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID)) {
                    throw;
                }
                return TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature;
            }
        }
        FVerifier.KeyData = KeyData;
        SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus Result = self.InternalValidate();
        if (Result != TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature) {
            FSignerKeyData = KeyData;
        }
        return Result;
    }
    
    /// <summary>
    /// Replaces the XAdES processor with a new owned signer and generates the requested form at
    /// once. The signer's digest methods follow FDigestMethod, and the signing time is the current
    /// UTC time. Because qualifying properties now exist, InternalSign will not generate them
    /// again.
    /// </summary>
    public void GenerateXAdES(short XAdESForm, SBX509.TElX509Certificate SigningCertificate) {
        SBXMLAdESIntf.TElXAdESSigner Signer;
        if (FOwnXAdESProcessor) {
            object Obj = FXAdESProcessor;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FXAdESProcessor = (SBXMLAdESIntf.TElXAdESProcessor)Obj;
        }
        FOwnXAdESProcessor = true;
        Signer = new SBXMLAdESIntf.TElXAdESSigner(null);
        FXAdESProcessor = Signer;
        Signer.XAdESVersion = 3;
        Signer.IgnoreTimestampFailure = false;
        Signer.SignedPropertiesReferenceDigestMethod = FDigestMethod;
        Signer.SigningCertificatesDigestMethod = FDigestMethod;
        // With a signing certificate, an owned in-memory storage holding it is attached; without
        // one, no signing certificates are set.
        if (SigningCertificate != null) {
            Signer.SigningCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
            Signer.OwnSigningCertificates = true;
            Signer.SigningCertificates.Add(SigningCertificate, false);
        }
        Signer.SigningTime = SBUtils.__Global.UTCNow();
        Signer.Generate(XAdESForm);
    }
    
    /// <summary>
    /// The cast cannot fail, because the overload called just above always stores a TElXAdESSigner.
    /// The client is attached after Generate has already run.
    /// </summary>
    public void GenerateXAdES(short XAdESForm, SBX509.TElX509Certificate SigningCertificate, SBTSPClient.TElCustomTSPClient TSPClient) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.GenerateXAdES(XAdESForm, SigningCertificate);
        (FXAdESProcessor as SBXMLAdESIntf.TElXAdESSigner).TSPClient = TSPClient;
    }
    
    /// <summary>
    /// All InitiateAsyncSign overloads follow one pattern: enter async mode with the parameters and
    /// data, run the matching Sign overload, then always leave async mode in the finally block.
    /// When Sign succeeds, the state captured by InternalSign is returned.
    /// </summary>
    public SBDC.TElDCAsyncState InitiateAsyncSign() {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(null as SBX509.TElX509Certificate);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBX509.TElX509Certificate Certificate) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(Certificate);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBX509.TElX509Certificate Certificate, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate EmbedCertificate) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(Certificate, EmbedCertificate);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBCustomCertStorage.TElCustomCertStorage CertStorage) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(CertStorage);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBCustomCertStorage.TElCustomCertStorage CertStorage, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate EmbedCertificate) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(CertStorage, EmbedCertificate);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    /// <summary>
    /// Overloads taking Pars pass them through to the signer's InitiateAsyncSign; the others pass
    /// null.
    /// </summary>
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(null as SBX509.TElX509Certificate);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBX509.TElX509Certificate Certificate, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate EmbedCertificate) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(Certificate, EmbedCertificate);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBCustomCertStorage.TElCustomCertStorage CertStorage, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate EmbedCertificate) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(CertStorage, EmbedCertificate);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    /// <summary>
    /// Overloads taking AdditionalData store a clone of it for the signer; the others use an empty
    /// array.
    /// </summary>
    public SBDC.TElDCAsyncState InitiateAsyncSign(byte[] AdditionalData) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(null, AdditionalData);
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(null as SBX509.TElX509Certificate);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBX509.TElX509Certificate Certificate, byte[] AdditionalData) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(null, AdditionalData);
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(Certificate);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBX509.TElX509Certificate Certificate, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate EmbedCertificate, byte[] AdditionalData) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(null, AdditionalData);
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(Certificate, EmbedCertificate);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBCustomCertStorage.TElCustomCertStorage CertStorage, byte[] AdditionalData) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(null, AdditionalData);
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(CertStorage);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBCustomCertStorage.TElCustomCertStorage CertStorage, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate EmbedCertificate, byte[] AdditionalData) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(null, AdditionalData);
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(CertStorage, EmbedCertificate);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature, byte[] AdditionalData) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(null, AdditionalData);
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, byte[] AdditionalData) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(Pars, AdditionalData);
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(null as SBX509.TElX509Certificate);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBX509.TElX509Certificate Certificate, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate EmbedCertificate, byte[] AdditionalData) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(Pars, AdditionalData);
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(Certificate, EmbedCertificate);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBCustomCertStorage.TElCustomCertStorage CertStorage, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate EmbedCertificate, byte[] AdditionalData) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(Pars, AdditionalData);
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(CertStorage, EmbedCertificate);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature, byte[] AdditionalData) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        self.BeginAsyncOperation(Pars, AdditionalData);
        SBDC.TElDCAsyncState Result;
        try {
            self.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
        }
        finally {
            Result = self.EndAsyncOperation();
        }
        return Result;
    }
    
    /// <summary>
    /// Takes the certificate out of the async state, completes with the default embedding mode, and
    /// frees the extracted certificate afterwards.
    /// </summary>
    public override void CompleteAsyncSign(SBDC.TElDCAsyncState State) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        SBX509.TElX509Certificate Cert = SBOfficeSecurity.__Global.ExtractCertificateFromAsyncState(State);
        try {
            self.CompleteAsyncSign(State, Cert, FEmbedCertificateDefault);
        }
        finally {
            object Obj = Cert;
            SBUtils.__Global.FreeAndNil(ref Obj);
            Cert = (SBX509.TElX509Certificate)Obj;
        }
    }
    
    /// <summary>
    /// Finishes an async signature held in FSignatureDocument. The certificate can be embedded in
    /// the signature or stored in a certificate part, but not in a signed part, since the manifest
    /// is already fixed. The completed document is written back into the signature part and then
    /// reloaded.
    /// </summary>
    public void CompleteAsyncSign(SBDC.TElDCAsyncState State, SBX509.TElX509Certificate Certificate, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate EmbedCertificate) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        if (FSignatureDocument == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733510, "Cannot complete async sign (no signature)");
        }
        // Without a certificate there is nothing to embed, so the mode is forced to None.
        if (Certificate == null) {
            EmbedCertificate = TSBOfficeOpenXMLEmbedCertificate.None;
        }
        if (EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignedCertificatePart) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733495, "Cannot embed certificate into a signed part after signing");
        }
        SBXMLSig.TElXMLSigner Signer;
        SBXMLSec.TElXMLKeyInfoX509Data KeyData;
        SBOfficePackage.TElOfficePackagePart CertPart;
        bool PartCreated;
        // The certificate part and its relationship are created before the signer runs and are not
        // signed content.
        if (EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InCertificatePart) {
            PartCreated = false;
            CertPart = self.CreateCertificatePart(Certificate, ref PartCreated);
            FSignaturePart.Relationships.Add(SBOfficeXMLCore.__Global.GenerateUniqueIdForRelationship(FSignaturePart.Relationships), SBOfficeXMLCore.__Global.GetRelativePartURI(CertPart.URI, SBOfficeXMLCore.__Global.GetPartURIPath(FSignaturePart.URI)), "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate");
        }
        Signer = new SBXMLSig.TElXMLSigner(null);
        object Obj;
        try {
            Signer.CryptoProviderManager = self.CryptoProviderManager;
            if (FXAdESProcessor is SBXMLAdESIntf.TElXAdESSigner) {
                Signer.XAdESProcessor = FXAdESProcessor as SBXMLAdESIntf.TElXAdESSigner;
            }
            // In InSignature mode the certificate's key data is attached and included. In every
            // other case the signer completes with only the stored document and the state.
            if (Certificate != null && EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignature) {
                KeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
                try {
                    KeyData.Certificate = Certificate;
                    KeyData.IncludeDataParams = 8;
                    KeyData.IncludeKeyValue = true;
                    Signer.KeyData = KeyData;
                    Signer.IncludeKey = true;
                    Signer.CompleteAsyncSign(FSignatureDocument, State);
                }
                finally {
                    Obj = KeyData;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                    KeyData = (SBXMLSec.TElXMLKeyInfoX509Data)Obj;
                }
            }
            else {
                Signer.CompleteAsyncSign(FSignatureDocument, State);
            }
            // UpdateSignature writes the completed XML into the part, and LoadFromPart then
            // rebuilds the verifier, the signed parts and the certificates from it.
            self.UpdateSignature();
            self.LoadFromPart(FSignaturePart);
        }
        finally {
            Obj = Signer;
            SBUtils.__Global.FreeAndNil(ref Obj);
            Signer = (SBXMLSig.TElXMLSigner)Obj;
        }
    }
    
    /// <summary>
    /// Writes FSignatureDocument over the current content of the signature part. It requires an
    /// attached package and a calculated signature.
    /// </summary>
    public void UpdateSignature() {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        if (FPackage == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
        }
        if (!self.IsCalculated) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
        }
        System.IO.Stream stream = FSignaturePart.GetStream(false);
        try {
            stream.Position = 0L;
            FSignatureDocument.SaveToStream(stream);
            // Truncates to the bytes just written, so that leftover bytes from longer earlier
            // content are removed. For example, 5000 old bytes replaced by 4800 new ones leave a
            // 4800-byte part.
            stream.SetLength(stream.Position);
        }
        finally {
            FSignaturePart.CloseStream();
        }
    }
    
    /// <summary>
    /// Adds a signed part built by the caller; the handler frees it on Reset or DeleteSignedPart.
    /// URIs must be unique under ComparePartURI. Returns the new index.
    /// </summary>
    public int AddSignedPart(SBOfficeSecurity.TElOfficeOpenXMLSignedPart Part) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        if (self.IsCalculated) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
        }
        if (Part == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733485, "No signed part available");
        }
        if (self.GetSignedPartByURI(Part.URI) != null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733493, "Signed part already exists");
        }
        int Result = FSignedParts.Add(Part);
        return Result;
    }
    
    /// <summary>
    /// Inserts at the given position under the same rules as AddSignedPart.
    /// </summary>
    public void InsertSignedPart(int Index, SBOfficeSecurity.TElOfficeOpenXMLSignedPart Part) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        if (self.IsCalculated) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
        }
        if (Part == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733485, "No signed part available");
        }
        if (self.GetSignedPartByURI(Part.URI) != null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733493, "Signed part already exists");
        }
        FSignedParts.Insert(Index, Part);
    }
    
    /// <summary>
    /// Frees the part and removes it; list order determines the order of references in the
    /// manifest.
    /// </summary>
    public void DeleteSignedPart(int Index) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        if (self.IsCalculated) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
        }
        (FSignedParts[Index] as SBOfficeSecurity.TElOfficeOpenXMLSignedPart).Free();
        FSignedParts.RemoveAt(Index);
    }
    
    /// <summary>
    /// Returns the first signed part whose URI matches under ComparePartURI, or null.
    /// </summary>
    public SBOfficeSecurity.TElOfficeOpenXMLSignedPart GetSignedPartByURI(string URI) {
        int i;
        SBOfficeSecurity.TElOfficeOpenXMLSignedPart Result = null;
        int Limit = FSignedParts.Count - 1;
        i = 0;
        if (i <= Limit) {
            Limit++;
            do {
                if (SBOfficeXMLCore.__Global.ComparePartURI((FSignedParts[i] as SBOfficeSecurity.TElOfficeOpenXMLSignedPart).URI, URI) == 0) {
                    Result = (FSignedParts[i] as SBOfficeSecurity.TElOfficeOpenXMLSignedPart);
                    break;
                }
                i++;
            }
            while (i != Limit);
        }
        return Result;
    }

    /// <summary>
    /// Matches relationship parts by their source part URI, not by the URI of the relationship part
    /// itself; returns null when there is no match.
    /// </summary>
    public SBOfficeSecurity.TElOfficeOpenXMLSignedRelationshipPart GetSignedRelationshipPartByPartURI(string PartURI) {
        int i;
        SBOfficeSecurity.TElOfficeOpenXMLSignedRelationshipPart Result = null;
        int Limit = FSignedParts.Count - 1;
        i = 0;
        if (i <= Limit) {
            Limit++;
            do {
                if ((FSignedParts[i] as SBOfficeSecurity.TElOfficeOpenXMLSignedPart) is SBOfficeSecurity.TElOfficeOpenXMLSignedRelationshipPart && (SBOfficeXMLCore.__Global.ComparePartURI((FSignedParts[i] as SBOfficeSecurity.TElOfficeOpenXMLSignedRelationshipPart).PartURI, PartURI) == 0)) {
                    Result = (FSignedParts[i] as SBOfficeSecurity.TElOfficeOpenXMLSignedRelationshipPart);
                    break;
                }
                i++;
            }
            while (i != Limit);
        }
        return Result;
    }

    /// <summary>
    /// Adds another signature part to the signed content, together with its certificate
    /// relationships, which counter-signs it. The part itself is signed through AddPart.
    /// </summary>
    public void AddCounterSignature(SBOfficePackage.TElOfficePackagePart ASignaturePart) {
        SBOfficeSecurity.TElOfficeOpenXMLSignedRelationshipPart SignedPart;
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        if (self.IsCalculated) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
        }
        if (FPackage == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
        }
        if (ASignaturePart == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733483, "No package part available");
        }
        if (ASignaturePart.ContentType != "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml") {
            throw new SBOfficeCommon.EElOfficeSecurityError(733479, "Invalid package part content type");
        }
        self.AddPart(ASignaturePart);
        // Only relationships of the certificate type are selected by ID. When there are none, the
        // relationship entry is freed instead of added, so no empty relationship reference is
        // signed.
        if (ASignaturePart.Relationships.Count > 0) {
            SignedPart = new SBOfficeSecurity.TElOfficeOpenXMLSignedRelationshipPart((SBOffice.TElOfficeOpenXMLCustomSignatureHandler) this, SBOfficeXMLCore.__Global.GetRelationshipURI(ASignaturePart.URI), "application/vnd.openxmlformats-package.relationships+xml", ASignaturePart.URI);
            SignedPart.FDigestMethod = FDigestMethod;
            int Index;
            int Limit = ASignaturePart.Relationships.Count - 1;
            Index = 0;
            if (Index <= Limit) {
                Limit++;
                do {
                    if (ASignaturePart.Relationships[Index].RelationshipType == "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate") {
                        SignedPart.AddSourceId(ASignaturePart.Relationships[Index].ID);
                    }
                    Index++;
                }
                while (Index != Limit);
            }
            if (SignedPart.SourceIdCount > 0) {
                FSignedParts.Add(SignedPart);
            }
            else {
                object Obj = SignedPart;
                SBUtils.__Global.FreeAndNil(ref Obj);
                SignedPart = (SBOfficeSecurity.TElOfficeOpenXMLSignedRelationshipPart)Obj;
            }
        }
    }
    
    /// <summary>
    /// Wraps a package part as a signed part that uses the current digest method. It is refused
    /// after signing, for a null part, or for a URI already in the list.
    /// </summary>
    public int AddPart(SBOfficePackage.TElOfficePackagePart Part) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        if (self.IsCalculated) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
        }
        if (Part == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733483, "No package part available");
        }
        if (self.GetSignedPartByURI(Part.URI) != null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733493, "Signed part already exists");
        }
        SBOfficeSecurity.TElOfficeOpenXMLSignedPart SignedPart = new SBOfficeSecurity.TElOfficeOpenXMLSignedPart((SBOffice.TElOfficeOpenXMLCustomSignatureHandler) this, Part.URI, Part.ContentType);
        SignedPart.FDigestMethod = FDigestMethod;
        int Result = FSignedParts.Add(SignedPart);
        return Result;
    }
    
    /// <summary>
    /// Looks up the part by URI in the attached package and adds it; an unknown URI throws.
    /// </summary>
    public int AddPart(string URI) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        if (FPackage == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
        }
        SBOfficePackage.TElOfficePackagePart Part = FPackage.GetPart(URI);
        if (Part == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733483, "No package part available");
        }
        int Result = self.AddPart(Part);
        return Result;
    }
    
    /// <summary>
    /// Selects a source part's relationships by type. Relationship entries for the same source part
    /// are reused, so repeated calls add types to a single entry instead of duplicating it.
    /// </summary>
    public void AddPartRelationshipSourceType(string PartURI, string SourceType) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        if (self.IsCalculated) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
        }
        int UriLength;
        if (PartURI != null) {
            UriLength = PartURI.Length;
        }
        else {
            UriLength = 0;
        }
        if (UriLength == 0) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733483, "No package part available");
        }
        SBOfficeSecurity.TElOfficeOpenXMLSignedRelationshipPart SignedPart = self.GetSignedRelationshipPartByPartURI(PartURI);
        if (SignedPart == null) {
            SignedPart = new SBOfficeSecurity.TElOfficeOpenXMLSignedRelationshipPart((SBOffice.TElOfficeOpenXMLCustomSignatureHandler) this, SBOfficeXMLCore.__Global.GetRelationshipURI(PartURI), "application/vnd.openxmlformats-package.relationships+xml", PartURI);
            SignedPart.FDigestMethod = FDigestMethod;
            FSignedParts.Add(SignedPart);
        }
        SignedPart.AddSourceType(SourceType);
    }
    
    /// <summary>
    /// Signs every relationship of the part, selecting each by ID. It throws when the part has no
    /// relationships or its relationship part is already signed. Returns the index of the new
    /// entry.
    /// </summary>
    public int AddPartRelationships(SBOfficePackage.TElOfficePackagePart Part) {
        SBOfficeSecurity.TElOfficeOpenXMLSignedRelationshipPart SignedPart;
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        if (self.IsCalculated) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
        }
        if (Part == null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733483, "No package part available");
        }
        if (Part.Relationships.Count == 0) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733484, "No relationsips");
        }
        string URI = SBOfficeXMLCore.__Global.GetRelationshipURI(Part.URI);
        if (self.GetSignedPartByURI(URI) != null) {
            throw new SBOfficeCommon.EElOfficeSecurityError(733492, "Signed relationship part already exists");
        }
        SignedPart = new SBOfficeSecurity.TElOfficeOpenXMLSignedRelationshipPart((SBOffice.TElOfficeOpenXMLCustomSignatureHandler) this, URI, "application/vnd.openxmlformats-package.relationships+xml", Part.URI);
        SignedPart.FDigestMethod = FDigestMethod;
        int Result;
        int Index;
        Result = FSignedParts.Add(SignedPart);
        int Limit = Part.Relationships.Count - 1;
        Index = 0;
        if (Index <= Limit) {
            Limit++;
            do {
                SignedPart.AddSourceId(Part.Relationships[Index].ID);
                Index++;
            }
            while (Index != Limit);
        }
        SBUtils.__Global.ReleaseString(ref URI);
        return Result;
    }
    
    /// <summary>
    /// A null part is reported as unsigned instead of throwing.
    /// </summary>
    public bool IsPartSigned(SBOfficePackage.TElOfficePackagePart Part) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        bool Result;
        if (Part == null) {
            Result = false;
        }
        else {
            Result = self.GetSignedPartByURI(Part.URI) != null;
        }
        return Result;
    }
    
    public bool IsPartSigned(string URI) {
        TElOfficeOpenXMLBaseSignatureHandler self = this;
        bool Result = self.GetSignedPartByURI(URI) != null;
        return Result;
    }
    
    /// <summary>
    /// Abstract operations that derived handlers implement to add or check the core-properties and
    /// main-document parts.
    /// </summary>
    public abstract void AddCoreProperties();
    
    public abstract void AddDocument();
    
    public abstract bool IsCorePropertiesSigned();
    
    public abstract bool IsDocumentSigned();
    public override SBOffice.TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() {
        return TElOfficeOpenXMLBaseSignatureHandler.MetaClass.Instance;
    }
    
    /// <summary>
    /// Reads freely; writes go through SetDigestMethod, which refuses changes after signing.
    /// </summary>
    public short DigestMethod {
        get {
            return FDigestMethod;
        }
        set {
            TElOfficeOpenXMLBaseSignatureHandler self = this;
            self.SetDigestMethod(value);
        }
    }
    
    public int SignedPartCount {
        get {
            TElOfficeOpenXMLBaseSignatureHandler self = this;
            return self.GetSignedPartCount();
        }
    }
    
    /// <summary>
    /// Exposed to other .NET languages under the name SignedParts; out-of-range indexes throw.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("SignedParts")]
    public SBOfficeSecurity.TElOfficeOpenXMLSignedPart this[int Index] {
        get {
            TElOfficeOpenXMLBaseSignatureHandler self = this;
            return self.GetSignedPart(Index);
        }
    }
    
    /// <summary>
    /// Certificates collected while loading; this handler owns the storage.
    /// </summary>
    public SBCustomCertStorage.TElCustomCertStorage Certificates {
        get {
            return FCertificates;
        }
    }
    
    public SBX509.TElX509Certificate SignerCertificate {
        get {
            return FSignerCertificate;
        }
    }
    
    /// <summary>
    /// Extra certificates for the parameterless Validate; the handler never frees them.
    /// </summary>
    public SBCustomCertStorage.TElCustomCertStorage CertStorage {
        get {
            return FCertStorage;
        }
        set {
            FCertStorage = value;
        }
    }
    
    public SBXMLSec.TElXMLKeyInfoData SignerKeyData {
        get {
            return FSignerKeyData;
        }
    }
    
    public SBOfficeXMLCore.TElOfficeXMLSignatureTime SignatureTime {
        get {
            return FSignatureTime;
        }
    }
    
    /// <summary>
    /// Used as the Signature ID when signing; loading replaces it with the stored ID.
    /// </summary>
    public string SignatureId {
        get {
            return FSignatureId;
        }
        set {
            FSignatureId = value;
        }
    }
    
    /// <summary>
    /// Setting it goes through SetXAdESProcessor, which frees the previous processor when it is
    /// owned.
    /// </summary>
    public SBXMLAdESIntf.TElXAdESProcessor XAdESProcessor {
        get {
            return FXAdESProcessor;
        }
        set {
            TElOfficeOpenXMLBaseSignatureHandler self = this;
            self.SetXAdESProcessor(value);
        }
    }
    
    /// <summary>
    /// Controls whether Reset and replacement free the processor; set it to false before assigning
    /// a processor the caller will free.
    /// </summary>
    public bool OwnXAdESProcessor {
        get {
            return FOwnXAdESProcessor;
        }
        set {
            FOwnXAdESProcessor = value;
        }
    }
    
    /// <summary>
    /// Handlers are combined and removed through a delegate, so several subscribers can be attached
    /// at once.
    /// </summary>
    public event SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent OnPrepareSignature {
        add {
            FOnPrepareSignature = (SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent)(System.Delegate.Combine(FOnPrepareSignature, value));
        }
        remove {
            FOnPrepareSignature = (SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent)(System.Delegate.Remove(FOnPrepareSignature, value));
        }
    }
    
    public event SBOfficeSecurity.TSBOfficeXMLBeforeSignEvent OnBeforeSign {
        add {
            FOnBeforeSign = (SBOfficeSecurity.TSBOfficeXMLBeforeSignEvent)(System.Delegate.Combine(FOnBeforeSign, value));
        }
        remove {
            FOnBeforeSign = (SBOfficeSecurity.TSBOfficeXMLBeforeSignEvent)(System.Delegate.Remove(FOnBeforeSign, value));
        }
    }
    
    public event SBOfficeSecurity.TSBOfficeXMLAfterSignEvent OnAfterSign {
        add {
            FOnAfterSign = (SBOfficeSecurity.TSBOfficeXMLAfterSignEvent)(System.Delegate.Combine(FOnAfterSign, value));
        }
        remove {
            FOnAfterSign = (SBOfficeSecurity.TSBOfficeXMLAfterSignEvent)(System.Delegate.Remove(FOnAfterSign, value));
        }
    }
}
}
