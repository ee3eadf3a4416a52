/*
 * Verifies the signatures in an Office document read from a file, a stream or a byte array, and
 * can remove them or add timestamp and validation data to a XAdES signature. cq opens the input
 * through OpenDocument and lists every signature handler with its signed parts. ValidateAt then
 * runs ValidateSignature on one signature or on each in turn, and records the results in the
 * signatures and signedParts lists and in allSignaturesValid. The AddTimestamp and AddValidation*
 * methods chain PrepareUpdate, one validator call and UpdateSignature. Most settings and results
 * behind the public properties live in the single validator, whose events are forwarded to the
 * owner when there is one. Every path ends in CloseDocument, which closes the document, writes
 * output only when asked and deletes any temporary copy.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.XPath;
using SBOffice;
using SBOfficeCore;
using SBOfficeXMLCore;
using SBOfficeSecurity;
using SBXMLAdESIntf;
using SBCustomCertStorage;
using SBX509;

using SBTypes;
using SBConstants;
using SBUtils;
using SBStreams;

/// <summary>
/// Verifies Office documents signatures.
/// This component performs signature validation,  retrieves signer's certificate 
/// and identifies the signer.
/// </summary>
[sbx200jc("OfficeVerifier", 4356, "")]
public class sbx200dw : sbx200do
{
    /// <summary>
    /// Delegate chains kept by the add and remove accessors of the public events near the end of
    /// the class.
    /// </summary>
    protected sbx200p0 signatureFoundHandler;
    protected sbx200p1 signatureValidatedHandler;
    protected sbx200la timestampFoundHandler;
    protected sbx200lb timestampValidatedHandler;
    protected sbx200p3 chainValidatedHandler;
    protected sbx200kt storeCertificateHandler;
    protected sbx200ku storeCRLHandler;
    protected sbx200kv storeOCSPResponseHandler;
    protected sbx200lc retrieveCertificateHandler;
    protected sbx200ld retrieveCRLHandler;
    protected sbx200le retrieveOCSPResponseHandler;

    /// <summary>
    /// Created once in the constructor and shared by every operation; most public settings and
    /// results are read from or written to it instead of being kept here.
    /// </summary>
    protected sbx200kz validator;
    /// <summary>
    /// Set only when the construction owner is an sbx200dv; every Fire* call checks it for null, so
    /// without it validation still runs but no events or notifications go out.
    /// </summary>
    protected sbx200dv owner;
    /// <summary>
    /// outputFile and outputStream are mutually exclusive, and OpenDocument and PrepareUpdate both
    /// check this; outputBytes receives what CloseStreams returns when it saves.
    /// </summary>
    protected string outputFile;
    protected System.IO.Stream outputStream;
    protected byte[] outputBytes;
    /// <summary>
    /// Path of the temporary copy made when the cfe directory is set; it stays empty otherwise, and
    /// CloseStreams deletes the file only when the path is non-empty.
    /// </summary>
    protected string tempFile;
    /// <summary>
    /// Set by OpenDocument; CloseDocument closes the document and the streams only when it is true.
    /// </summary>
    protected bool documentOpened;
    /// <summary>
    /// True only while cq is inside its try block; PrepareUpdate then checks the document that is
    /// already open instead of opening the input again.
    /// </summary>
    protected bool verifying;
    /// <summary>
    /// Set by PrepareUpdate right after the document opens; the Add* methods call CloseDocument
    /// only when it is true, and CloseDocument clears it.
    /// </summary>
    protected bool documentPrepared;
    /// <summary>
    /// Changed only through the RemoveSignature config name; when true, ValidateAt queues each
    /// validated signature's index for removal.
    /// </summary>
    protected bool removeSignature;
    /// <summary>
    /// One entry per signature handler, in document order, rebuilt by every cq run; ValidateAt
    /// takes the current entry by handler index.
    /// </summary>
    protected sbx200dy signatures;
    /// <summary>
    /// Parts of all signatures, appended handler by handler, so each signature's parts form one
    /// contiguous run into which ValidateSignature writes the part statuses.
    /// </summary>
    protected sbx200dz signedParts;
    protected sbx200dx currentSignature;
    /// <summary>
    /// Result of the last ValidateSignature call; 0 is the only value that ValidateAt lets pass
    /// without clearing allSignaturesValid.
    /// </summary>
    protected int signatureValidationResult;
    /// <summary>
    /// Set true at the start of cq and cleared by any non-zero result or by an out-of-range
    /// SignatureIndex.
    /// </summary>
    protected bool allSignaturesValid;
    /// <summary>
    /// -1 makes cq validate every signature; PrepareUpdate accepts only 0 up to the handler count
    /// minus one.
    /// </summary>
    protected int signatureIndex;
    /// <summary>
    /// The current signer's certificate, replaced for each signature by ValidateSignature; null
    /// when the handler carries none.
    /// </summary>
    protected sbx200w signingCertificate;

    /// <summary>
    /// Handler chosen by ValidateSignature or PrepareUpdate; UpdateSignature acts on it and
    /// CloseDocument clears it.
    /// </summary>
    protected SBOffice.TElOfficeCustomSignatureHandler currentHandler;
    /// <summary>
    /// Signature-line details copied from XML-based handlers; cb reads them under the
    /// SignatureInfo* names.
    /// </summary>
    protected SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 signatureInfo;
    protected string signatureId;
    /// <summary>
    /// Time taken from the handler; ai prefers it to the validator's claimed signing time.
    /// </summary>
    protected DateTime signatureTime;
    protected string customSignatureId;

    /// <summary>
    /// Factory for this component type: one shared instance, the type it stands for, and a method
    /// that builds a new verifier.
    /// </summary>
    public class ns : sbx200do.no
    {
        /// <summary>
        /// Created once in the static constructor; cd returns this same instance.
        /// </summary>
        public static readonly sbx200dw.ns a;

        protected ns()
        {
        }

        static ns()
        {
            a = new sbx200dw.ns();
        }

        public override Type ce()
        {
            return typeof(sbx200dw);
        }

        /// <summary>
        /// Passes owner and param straight to the sbx200dw constructor, which keeps owner only when
        /// it is an sbx200dv.
        /// </summary>
        public override object cf(object owner, object param)
        {
            sbx200dw verifier;
            verifier = new sbx200dw(owner, param);
            return verifier;
        }
    }

    /// <summary>
    /// Validates one signature handler in two phases. First it resets per-signature state and takes
    /// the provisional certificate, time and id from whichever of the four supported handler types
    /// it gets. It then lets the owner decide through FireSignatureFound whether to validate and
    /// whether to check the chain. Second, it runs the handler's own Validate, maps the status,
    /// writes part statuses from firstPartIndex on, adds the XAdES check and, only for result 0,
    /// the chain and qualification checks. An unknown handler type returns right after the reset
    /// with result 1.
    /// </summary>
    protected void ValidateSignature(SBOffice.TElOfficeCustomSignatureHandler handler, int firstPartIndex)
    {
        SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler binaryCryptoHandler;
        SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler;
        SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler;
        SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler;
        bool validate;
        bool validateChain;
        bool[] validateRef;
        bool[] validateChainRef;
        SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus openXmlStatus;
        SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus binaryStatus;
        SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus openOfficeStatus;
        SBCustomCertStorage.TElCustomCertStorage certStorage;
        SBX509.TElX509Certificate signerCertificate;
        int index;
        object obj;
    // Stored first so that UpdateSignature, and PrepareUpdate when called during verification, act
    // on this handler.
    this.currentHandler = handler;
    // Starting value; it stays 1 when the handler is not one of the four types handled below.
    this.signatureValidationResult = 1;
    obj = this.signingCertificate;
    sbx200jo.a(ref obj);
    this.signingCertificate = (sbx200w)obj;
    this.validator.w();
    this.validator.s();
    this.validator.t();
    this.validator.ce();
    this.validator.u();
    this.validator.QualifiedInfo.e();
    this.signatureTime = SBUtils.__Global.EmptyDateTime();
    // Filled only from the handler's SignerCertificate after Validate; the first phase keeps its
    // own copy in signingCertificate.
    signerCertificate = null;
    // Each branch takes the first certificate in the handler's storage as the provisional signer,
    // keeps that storage in certStorage for the later chain check, and reads the signature time.
    if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
    {
        openXmlHandler = (System.Object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        if (openXmlHandler.Certificates.Count > 0)
        {
            this.signingCertificate = new sbx200w();
            openXmlHandler.Certificates[0].Clone((SBX509.TElX509Certificate)this.signingCertificate.NativeCertificate, true);
        }
        certStorage = openXmlHandler.Certificates;
        sbx200kk.a(openXmlHandler.Certificates, this.validator.Certificates, true);
        this.signatureTime = openXmlHandler.SignatureTime.ValueUTC;
        this.signatureId = openXmlHandler.SignatureId;
        // Only the full OpenXML handler has SignatureInfoV1; other OpenXML base handlers leave
        // signatureInfo as it was.
        if (openXmlHandler is SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler) {
            this.signatureInfo.Assign(((System.Object)openXmlHandler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).SignatureInfoV1);
        }
    }
    else if (handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
    {
        binaryCryptoHandler = (System.Object)handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
        if (binaryCryptoHandler.Certificate != null)
        {
            this.signingCertificate = new sbx200w();
            binaryCryptoHandler.Certificate.Clone((SBX509.TElX509Certificate)this.signingCertificate.NativeCertificate, true);
        }
        // A CryptoAPI signature holds the signer certificate on its own; any other certificates
        // come from a separate intermediate storage.
        certStorage = binaryCryptoHandler.IntermediateCertificatesStorage;
        sbx200kk.a(binaryCryptoHandler.IntermediateCertificatesStorage, this.validator.Certificates, true);
        // Unlike the XML-based branches, SignTime is read directly instead of through a
        // SignatureTime object.
        this.signatureTime = binaryCryptoHandler.SignTime;
    }
    else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
    {
        binaryXmlHandler = (System.Object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
        if (binaryXmlHandler.Certificates.Count > 0)
        {
            this.signingCertificate = new sbx200w();
            binaryXmlHandler.Certificates[0].Clone((SBX509.TElX509Certificate)this.signingCertificate.NativeCertificate, true);
        }
        certStorage = binaryXmlHandler.Certificates;
        sbx200kk.a(binaryXmlHandler.Certificates, this.validator.Certificates, true);
        this.signatureTime = binaryXmlHandler.SignatureTime.ValueUTC;
        this.signatureInfo.Assign(binaryXmlHandler.SignatureInfoV1);
    }
    else {
        if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
            openOfficeHandler = (System.Object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
            if (openOfficeHandler.Certificates.Count > 0) {
                this.signingCertificate = new sbx200w();
                openOfficeHandler.Certificates[0].Clone((SBX509.TElX509Certificate)this.signingCertificate.NativeCertificate, true);
            }
            certStorage = openOfficeHandler.Certificates;
            sbx200kk.a(openOfficeHandler.Certificates, this.validator.Certificates, true);
            this.signatureTime = openOfficeHandler.SignatureTime.ValueUTC;
            this.signatureId = openOfficeHandler.SignatureId;
        }
        else {
            // No events fire and nothing is validated for an unrecognized handler type.
            return;
        }
    }
    // Sets the signer name on the entry early, so it shows even when validation is skipped later.
    if (this.signingCertificate != null) {
        this.currentSignature.l = this.signingCertificate.SubjectRDN;
    }
    validate = true;
    validateChain = true;
    // The two flags go to the owner as bool[] and are read back after the call, so an event
    // handler can turn off validation or the chain check for this signature; with no owner both
    // stay true.
    if (this.owner != null) {
        validateRef = sbx200jo.b(validate);
        validateChainRef = sbx200jo.b(validateChain);
        if (this.signingCertificate != null) {
            this.owner.FireSignatureFound(this.signingCertificate.IssuerRDN, this.signingCertificate.SerialNumber, this.signingCertificate.SubjectKeyID, true, validateRef, validateChainRef);
        }
        else
        {
            // Without a certificate the owner gets an empty issuer, empty byte arrays and false
            // for the certificate-found flag.
            this.owner.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, validateRef, validateChainRef);
        }
        validate = sbx200jo.a(validateRef);
        validateChain = sbx200jo.a(validateChainRef);
    }
    // Skipping validation leaves result 3 when no certificate was found and 1 otherwise, and no
    // SignatureValidated event is fired.
    if (!validate) {
        if (this.signingCertificate == null) {
            this.signatureValidationResult = 3;
        }
        else
        {
            this.signatureValidationResult = 1;
        }
        return;
    }
    obj = this.signingCertificate;
    sbx200jo.a(ref obj);
    this.signingCertificate = (sbx200w)obj;
    this.a(0, "OfficeVerifier.BeforeValidateSignature.Signature", handler);
    // Any exception from Validate or from the part loops becomes result 4 and does not leave the
    // method; part statuses already written stay in place.
    try
    {
        this.validator.cf();
        int lastIndex;
        if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
        {
            openXmlHandler = (System.Object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
            this.validator.a((SBXMLAdESIntf.TElXAdESVerifier)openXmlHandler.XAdESProcessor);
            // Set before Validate so the handler's own check uses the validator's known
            // certificate store.
            openXmlHandler.CertStorage = this.validator.NativeKnownCertificates;
            openXmlStatus = openXmlHandler.Validate();
            this.signatureValidationResult = sbx200p4.a(openXmlStatus);
            signerCertificate = openXmlHandler.SignerCertificate;
            // Part statuses land at firstPartIndex onward. Example: handler 0 has two parts and
            // handler 1 has three, so cq stored them at 0-1 and 2-4; for handler 1 firstPartIndex
            // is 2 and the loop writes parts 2, 3 and 4. With no parts, the count minus one is -1
            // and the loop is skipped.
            lastIndex = openXmlHandler.SignedPartCount - 1;
            index = 0;
            // Loop form used throughout: take count minus one, skip when it is below zero, raise
            // it by one and run the do-while until index reaches it, visiting 0 through count
            // minus one.
            if (index <= lastIndex)
            {
                lastIndex++;
                do
                {
                    this.signedParts.a(firstPartIndex).edq = sbx200p4.a(openXmlHandler[index].ValidationStatus);
                    firstPartIndex++;
                    index++;
                }
                while (index != lastIndex);
            }
        }
        else if (handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
        {
            // The CryptoAPI handler has no signed part list, so no part statuses are written for
            // it.
            binaryCryptoHandler = (System.Object)handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
            binaryCryptoHandler.CertStorage = this.validator.NativeKnownCertificates;
            binaryStatus = binaryCryptoHandler.Validate();
            this.signatureValidationResult = sbx200p4.a(binaryStatus);
            signerCertificate = binaryCryptoHandler.SignerCertificate;
        }
        else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
        {
            binaryXmlHandler = (System.Object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
            this.validator.a((SBXMLAdESIntf.TElXAdESVerifier)binaryXmlHandler.XAdESProcessor);
            binaryXmlHandler.CertStorage = this.validator.NativeKnownCertificates;
            binaryStatus = binaryXmlHandler.Validate();
            this.signatureValidationResult = sbx200p4.a(binaryStatus);
            signerCertificate = binaryXmlHandler.SignerCertificate;
            lastIndex = binaryXmlHandler.SignedEntryCount - 1;
            index = 0;
            if (index <= lastIndex)
            {
                lastIndex++;
                do
                {
                    this.signedParts.a(firstPartIndex).edq = sbx200p4.a(binaryXmlHandler[index].ValidationStatus);
                    firstPartIndex++;
                    index++;
                }
                while (index != lastIndex);
            }
        }
        else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
            openOfficeHandler = (System.Object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
            this.validator.a((SBXMLAdESIntf.TElXAdESVerifier)openOfficeHandler.XAdESProcessor);
            openOfficeHandler.CertStorage = this.validator.NativeKnownCertificates;
            openOfficeStatus = openOfficeHandler.Validate();
            this.signatureValidationResult = sbx200p4.a(openOfficeStatus);
            signerCertificate = openOfficeHandler.SignerCertificate;
            lastIndex = openOfficeHandler.SignedEntryCount - 1;
            index = 0;
            if (index <= lastIndex) {
                lastIndex++;
                do {
                    this.signedParts.a(firstPartIndex).edq = sbx200p4.a(openOfficeHandler[index].ValidationStatus);
                    firstPartIndex++;
                    index++;
                }
                while (index != lastIndex);
            }
        }
    }
    catch (System.Exception)
    {
        // The exception itself is dropped; only the code 4 is kept.
        this.signatureValidationResult = 4;
    }

    // The certificate reported by Validate replaces the provisional one; when none is reported,
    // the signer name is blanked even if the first phase found a certificate.
    if (signerCertificate != null)
    {
        this.signingCertificate = new sbx200w();
        signerCertificate.Clone((SBX509.TElX509Certificate)this.signingCertificate.NativeCertificate, true);
        this.currentSignature.l = this.signingCertificate.SubjectRDN;
    }
    else
        this.currentSignature.l = "";
    // The extra XAdES step runs only for a signature the handler already accepted; a false answer
    // from validator.a(false, false) turns result 0 into 2.
    if (this.validator.XAdESVerifier != null)
    {
        this.a(0, "OfficeVerifier.AfterPrepareVerifier.XAdESVerifier", this.validator.XAdESVerifier);
        if ((this.signatureValidationResult == 0) && (this.validator.XAdESEnabled))
        {
            this.validator.x();
            if (!this.validator.a(false, false)) { this.signatureValidationResult = 2; }
        }
    }
    // SignatureValidated fires before the chain check below, so the result it carries does not
    // include chain validation.
    if (this.owner != null)
    {
        if (this.signingCertificate != null)
            this.owner.FireSignatureValidated(this.signingCertificate.IssuerRDN, this.signingCertificate.SerialNumber, this.signingCertificate.SubjectKeyID, this.signatureValidationResult);
        else            
            this.owner.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), this.signatureValidationResult);
    }
    // Chain and qualification data are gathered only for result 0. XAdES signatures take the
    // validator's XAdES path and pass validateChain on; other signatures get a plain chain check
    // against the handler's storage, and only while validateChain is still true.
    if (this.signatureValidationResult == 0)
    {
        if (this.validator.XAdESEnabled)
        {
            this.a(0, "OfficeVerifier.BeforeVerifyXAdES.Signature", handler);
            this.a(0, "OfficeVerifier.BeforeVerifyXAdES.XAdESVerifier", this.validator.XAdESVerifier);
            // cf() and cn() wrap each validator operation, with cn() in finally so it runs even
            // when the check throws.
            this.validator.cf();
            try
            {
                this.validator.a(validateChain, true);
            }
            finally
            {
                ((sbx200k2)this.validator).cn();
            }
        }
        else if (validateChain)
        {
            this.validator.cf();
            try
            {
                this.validator.a(signerCertificate, certStorage);
            }
            finally
            {
                ((sbx200k2)this.validator).cn();
            }
        }
        // These are copied whether or not a chain check ran in this call, so with validateChain
        // false the fields hold whatever the validator currently reports.
        this.currentSignature.cio = this.validator.ChainValidationResult;
        this.currentSignature.cip = this.validator.ChainValidationDetails;
        this.currentSignature.ciq = this.validator.ValidationLog;
        this.validator.a(signerCertificate);
        this.currentSignature.q = this.validator.QualifiedInfo.Qualified;
    }
}

/// <summary>
/// Asks the current handler to rewrite its signature after the validator has changed it. Only the
/// three XML-based handler types are covered; for any other type, CryptoAPI included, nothing
/// happens, and PrepareUpdate already rejects those types.
/// </summary>
protected void UpdateSignature()
{
    SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler;
    if (this.currentHandler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
    {
        SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler;
        openXmlHandler = (System.Object)this.currentHandler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        openXmlHandler.UpdateSignature();
    }
    else if (this.currentHandler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
    {
        binaryXmlHandler = (System.Object)this.currentHandler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
        binaryXmlHandler.UpdateSignature();
    }
    else if (this.currentHandler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
        SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler;
        openOfficeHandler = (System.Object)this.currentHandler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
        openOfficeHandler.UpdateSignature();
    }
}

/// <summary>
/// Builds an unused temporary path in the cfe directory from the input file's name with its
/// extension replaced, and uses temp.tmp for stream or byte input. Example: input report.docx gives
/// report.tmp; if that file exists, the counter 1 as rendered by sbx200jo.a is appended to the tmp
/// extension, then 2, and so on until File.Exists is false. The name is only checked here; the file
/// itself is created later by the caller.
/// </summary>
protected void CreateTempFileName()
{
    string fileName;
    if (!sbx200jo.y(Convert.ToString(this.cfb))) {
        fileName = SBStrUtils.__Global.SBExtractFileName(Convert.ToString(this.cfb));
    }
    else {
        fileName = "temp.tmp";
    }
    this.tempFile = SBStrUtils.__Global.PathConcatenate(this.cfe, SBStrUtils.__Global.ReplaceExt(fileName, "tmp"));
    int counter = 0;
    while (System.IO.File.Exists(this.tempFile)) {
        counter++;
        this.tempFile = SBStrUtils.__Global.PathConcatenate(this.cfe, SBStrUtils.__Global.ReplaceExt(fileName, "tmp" + sbx200jo.a(counter)));
    }
}

/// <summary>
/// When save is true, the working stream cfa goes to sbx200ki.a together with the output file, the
/// output stream and cfe, and the result becomes OutputBytes. The working stream is handled before
/// the temporary copy is deleted, because in the temp-directory cases cfa was built from that file.
/// </summary>
protected void CloseStreams(bool save)
{
    if (save) {
        this.outputBytes = sbx200ki.a(this.cfa, this.outputFile, this.outputStream, this.cfe);
    }
    object obj;
    obj = this.cfa;
    sbx200jo.a(ref obj);
    this.cfa = (System.IO.Stream)obj;
    if (!sbx200jo.y(this.tempFile)) {
        System.IO.File.Delete(this.tempFile);
    }
}

/// <summary>
/// Loads the input into the working stream cfa and opens it as an Office document. The input comes
/// from the file name cfb, the byte array cfc or the stream cfd. Without a cfe directory, file and
/// stream input are copied into a MemoryStream. With one, the input is copied to a temporary file
/// named by CreateTempFileName, and cfa is built from that file. Byte-array input goes straight to
/// sbx200ki.b.
/// </summary>
protected void OpenDocument()
{
    if (!sbx200jo.y(this.outputFile) && (this.outputStream != null)) {
        sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
    }
    // Set before any input is read; CloseDocument relies on it to decide whether there is a
    // document and streams to close.
    this.documentOpened = true;
    // Cleared so that CloseStreams deletes nothing unless a temporary copy is made below.
    this.tempFile = "";
    System.IO.Stream inputStream;
    object obj;
    System.Exception error;
    if (!sbx200jo.y(Convert.ToString(this.cfb))) {
        if (sbx200jo.y(this.cfe)) {
            // The source stream is passed to sbx200jo.a in finally, whether or not the copy into
            // memory succeeded.
            inputStream = sbx200ki.e(Convert.ToString(this.cfb));
            try {
                this.cfa = new System.IO.MemoryStream();
                SBStreams.__Global.CopyStream(inputStream, this.cfa, 0L, SBStreams.__Global.StreamSize(inputStream), false);
                SBStreams.__Global.SetStreamPosition(this.cfa, 0L);
            }
            finally {
                obj = inputStream;
                sbx200jo.a(ref obj);
                inputStream = (System.IO.Stream)obj;
            }
        }
        else {
            try {
                // A failure to name or copy the temporary file is reported through sbx200ki.a with
                // its own message.
                this.CreateTempFileName();
                System.IO.File.Copy(Convert.ToString(this.cfb), this.tempFile, true);
            }
            catch (System.Exception ex) {
                error = ex;
                sbx200ki.a(error, "Failed to create a temporary file");
            }
            this.cfa = sbx200ki.b(this.tempFile);
        }
    }
    else if (this.cfd == null) {
        this.cfa = sbx200ki.b(this.cfc);
    }
    else if (sbx200jo.y(this.cfe)) {
        this.cfa = new System.IO.MemoryStream();
        SBStreams.__Global.CopyStream(this.cfd, this.cfa, 0L, SBStreams.__Global.StreamSize(this.cfd), true);
        SBStreams.__Global.SetStreamPosition(this.cfa, 0L);
    }
    else {
        try {
            this.CreateTempFileName();
        }
        catch (System.Exception ex) {
            error = ex;
            sbx200ki.a(error, "Failed to create a temporary file");
        }
        this.cfa = sbx200ki.c(this.tempFile);
        SBStreams.__Global.CopyStream(this.cfd, this.cfa, 0L, SBStreams.__Global.StreamSize(this.cfd), true);
        // Rewound so that Open reads from the beginning, whatever position the copy left behind.
        SBStreams.__Global.SetStreamPosition(this.cfa, 0L);
    }
    // If Open fails, the document is passed to sbx200jo.a, the streams are closed without saving,
    // and the error goes to sbx200ki.a with a load message.
    this.cez = new SBOffice.TElOfficeDocument();
    try
    {
        this.cez.Open(this.cfa);
        this.a(0, "OfficeVerifier.AfterOpenDocument.OfficeDocument", this.cez);
        // DocumentLoaded is sent only after Open has succeeded.
        if (this.owner != null) {
            this.owner.FireNotification("DocumentLoaded", "");
        }
    }
    catch (System.Exception ex)
    {
        error = ex;
        obj = this.cez;
        sbx200jo.a(ref obj);
        this.cez = (SBOffice.TElOfficeDocument)obj;
        this.CloseStreams(false);
        sbx200ki.a(error, "Failed to load the Office file");
    }
    // An unsigned document is closed without saving before the error is reported.
    if (!this.cez.IsSigned) {
        this.CloseDocument(false);
        sbx200jo.b(24117252, "The document is not signed");
    }
}

/// <summary>
/// Clears SignatureUpdated, documentPrepared and currentHandler before anything else, so they are
/// reset even when no document is open. If Close throws, save is forced to false, so a failed close
/// writes no output; the document reference and the streams are still handled in finally.
/// </summary>
protected void CloseDocument(bool save)
{
    this.validator.b(false);
    this.validator.w();
    this.validator.SignatureUpdated = false;
    this.documentPrepared = false;
    this.currentHandler = null;
    // With no document opened, only dz is called, and nothing is closed or written.
    if (!this.documentOpened) {
        this.dz();
        return;
    }
    try {
        this.cez.Close();
    }
    catch (System.Exception ex) {
        save = false;
        sbx200ki.a(ex, "Failed to save the file");
    }
    finally {
        object obj;
        obj = this.cez;
        sbx200jo.a(ref obj);
        this.cez = (SBOffice.TElOfficeDocument)obj;
        this.CloseStreams(save);
    }
}

/// <summary>
/// Readies one signature for the Add* methods, which need the validator attached to a XAdES-capable
/// handler. During cq (verifying true) it only checks the open document and currentHandler and does
/// not set documentPrepared, so the Add* method leaves closing to cq. Otherwise it checks the
/// inputs, opens the document and selects handler SignatureIndex, which must lie between 0 and the
/// count minus one; -1 is rejected here.
/// </summary>
protected void PrepareUpdate()
{
    if (!sbx200jo.y(this.outputFile) && (this.outputStream != null)) {
        sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
    }
    if (this.verifying) {
        if (!this.documentOpened) {
            sbx200jo.x("Failed to save the file");
        }
        // These type checks match UpdateSignature: only the XML-based handlers can be rewritten.
        if (!(this.currentHandler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) && !(this.currentHandler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) && !(this.currentHandler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)) {
            sbx200jo.x("Unsupported signature type");
        }
        if (!this.validator.XAdESEnabled) {
            sbx200jo.b(1048579, "The signature is not a XAdES signature");
        }
        return;
    }
    // The same input checks as cq: at least one source, not both a file name and a stream, and an
    // existing file when a name is given; a byte array alone counts only when it is non-empty.
    if (sbx200jo.y(Convert.ToString(this.cfb)) && (this.cfd == null) && ((this.cfc == null) || (((System.Array)this.cfc).Length == 0))) {
        sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
    }
    if (!sbx200jo.y(Convert.ToString(this.cfb)) && (this.cfd != null)) {
        sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
    }
    if (!sbx200jo.y(Convert.ToString(this.cfb)) && !System.IO.File.Exists(Convert.ToString(this.cfb))) {
        sbx200jo.b(24117249, "The input file does not exist");
    }
    this.OpenDocument();
    // Set right after opening, so the calling Add* method closes the document even when a check
    // below fails.
    this.documentPrepared = true;
    if ((this.signatureIndex < 0) || (this.signatureIndex >= this.cez.SignatureHandlerCount)) {
        sbx200jo.x("Failed to load signature data");
    }
    SBOffice.TElOfficeCustomSignatureHandler handler;
    handler = this.cez[this.signatureIndex];
    this.currentHandler = handler;
    // Cleared before the branches so that a handler without SignatureInfoV1, such as an OpenOffice
    // one, shows no values left from an earlier signature.
    this.signatureInfo.Clear();
    this.signatureId = "";
    SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler;
    if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
    {
        SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler;
        openXmlHandler = (System.Object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        this.validator.a((SBXMLAdESIntf.TElXAdESVerifier)openXmlHandler.XAdESProcessor);
        this.signatureId = openXmlHandler.SignatureId;
        if (openXmlHandler is SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler) {
            this.signatureInfo.Assign(((System.Object)openXmlHandler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).SignatureInfoV1);
        }
    }
    else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
    {
        binaryXmlHandler = (System.Object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
        this.validator.a((SBXMLAdESIntf.TElXAdESVerifier)binaryXmlHandler.XAdESProcessor);
        this.signatureInfo.Assign(binaryXmlHandler.SignatureInfoV1);
    }
    else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
        SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler;
        openOfficeHandler = (System.Object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
        this.validator.a((SBXMLAdESIntf.TElXAdESVerifier)openOfficeHandler.XAdESProcessor);
        this.signatureId = openOfficeHandler.SignatureId;
    }
    else {
        sbx200jo.x("Unsupported signature type");
    }
    if (!this.validator.XAdESEnabled) {
        sbx200jo.b(1048579, "The signature is not a XAdES signature");
    }
    // Called only after the XAdES check passed, in the same order as in ValidateSignature.
    this.validator.x();
}

/// <summary>
/// Forwarding handlers hooked to the validator's events in the constructor; each passes its
/// arguments to the matching owner Fire* method and does nothing when there is no owner.
/// </summary>
protected void HandleChainValidated(string certificateInfo, int result, int details)
{
    if (this.owner != null) {
        this.owner.FireChainValidated(certificateInfo, result, details);
    }
}

/// <summary>
/// validate and validateChain are passed on as the same arrays, so a change made by the owner's
/// handler is visible to the validator that raised the event.
/// </summary>
protected void HandleTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certificateFound, bool[] validate, bool[] validateChain)
{
    if (this.owner != null) {
        this.owner.FireTimestampFound(issuerRDN, serialNumber, subjectKeyID, certificateFound, validate, validateChain);
    }
}

protected void HandleTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int result, int chainResult, int chainDetails)
{
    if (this.owner != null) {
        this.owner.FireTimestampValidated(issuerRDN, serialNumber, subjectKeyID, time, result, chainResult, chainDetails);
    }
}

protected void HandleStoreCertificate(byte[] data, string[] uri)
{
    if (this.owner != null) {
        this.owner.FireStoreCertificate(data, uri);
    }
}

protected void HandleStoreCRL(byte[] data, string[] uri)
{
    if (this.owner != null) {
        this.owner.FireStoreCRL(data, uri);
    }
}

protected void HandleStoreOCSPResponse(byte[] data, string[] uri)
{
    if (this.owner != null) {
        this.owner.FireStoreOCSPResponse(data, uri);
    }
}

protected void HandleRetrieveCertificate(string uri)
{
    if (this.owner != null) {
        this.owner.FireRetrieveCertificate(uri);
    }
}

protected void HandleRetrieveCRL(string uri)
{
    if (this.owner != null) {
        this.owner.FireRetrieveCRL(uri);
    }
}

protected void HandleRetrieveOCSPResponse(string uri)
{
    if (this.owner != null) {
        this.owner.FireRetrieveOCSPResponse(uri);
    }
}

/// <summary>
/// accept is passed on as the same array, so the owner can change the answer the validator reads
/// back.
/// </summary>
protected void HandleTLSCertValidate(string serverHost, string serverIP, bool[] accept)
{
    if (this.owner != null) {
        this.owner.FireTLSCertValidate(serverHost, serverIP, accept);
    }
}

/// <summary>
/// Turned into a TimestampRequest notification that carries the parameters text.
/// </summary>
protected void HandleTimestampNeeded(sbx200s sender, string parameters)
{
    if (this.owner != null) {
        this.owner.FireNotification("TimestampRequest", parameters);
    }
}

/// <summary>
/// Accessors behind the public properties; those that touch the validator keep no copy here, so
/// each read returns the validator's current value.
/// </summary>
public string h()
{
    string result;
    result = this.outputFile;
    return result;
}

public void d(string value)
{
    this.outputFile = value;
}

public System.IO.Stream j()
{
    System.IO.Stream result;
    result = this.outputStream;
    return result;
}

public void a(System.IO.Stream value)
{
    this.outputStream = value;
}

/// <summary>
/// Holds what CloseStreams returned at its last save; operations that do not save leave it
/// unchanged.
/// </summary>
public byte[] k()
{
    byte[] result;
    result = this.outputBytes;
    return result;
}

public sbx200dy m()
{
    sbx200dy result;
    result = this.signatures;
    return result;
}

public sbx200dz n()
{
    sbx200dz result;
    result = this.signedParts;
    return result;
}

/// <summary>
/// Entry of the signature that ValidateAt handled most recently; null until the first cq run.
/// </summary>
public sbx200dx o()
{
    sbx200dx result;
    result = this.currentSignature;
    return result;
}

public sbx200w p()
{
    sbx200w result;
    result = this.signingCertificate;
    return result;
}

public int r()
{
    int result;
    result = this.signatureValidationResult;
    return result;
}

public bool s()
{
    bool result;
    result = this.allSignaturesValid;
    return result;
}

public int t()
{
    int result;
    result = this.signatureIndex;
    return result;
}

/// <summary>
/// Not range-checked here: cq accepts -1 up to the handler count minus one, and PrepareUpdate
/// accepts 0 up to the count minus one.
/// </summary>
public void a(int value)
{
    this.signatureIndex = value;
}

public string u()
{
    string result;
    result = this.validator.ValidationMoment;
    return result;
}

public void e(string value)
{
    this.validator.ValidationMoment = value;
}

public bool v()
{
    bool result;
    result = this.validator.OfflineMode;
    return result;
}

public void c(bool value)
{
    this.validator.OfflineMode = value;
}

public int w()
{
    int result;
    result = this.validator.GracePeriod;
    return result;
}

public void b(int value)
{
    this.validator.GracePeriod = value;
}

public bool x()
{
    bool result;
    result = this.validator.ForceCompleteChainValidation;
    return result;
}

public void d(bool value)
{
    this.validator.ForceCompleteChainValidation = value;
}

public int y()
{
    int result;
    result = this.validator.RevocationCheck;
    return result;
}

public void c([sbx200jl("RevocationCheckOption")]
int value)
{
    this.validator.RevocationCheck = value;
}

public bool z()
{
    bool result;
    result = this.validator.IgnoreChainValidationErrors;
    return result;
}

public void e(bool value)
{
    this.validator.IgnoreChainValidationErrors = value;
}

public sbx200u aa()
{
    sbx200u result;
    result = this.validator.TrustedCertificates;
    return result;
}

public void a(sbx200u value)
{
    this.validator.TrustedCertificates = value;
}

public sbx200u ab()
{
    sbx200u result;
    result = this.validator.KnownCertificates;
    return result;
}

public void b(sbx200u value)
{
    this.validator.KnownCertificates = value;
}

public sbx200u ac()
{
    sbx200u result;
    result = this.validator.BlockedCertificates;
    return result;
}

public void c(sbx200u value)
{
    this.validator.BlockedCertificates = value;
}

public sbx200ac ad()
{
    sbx200ac result;
    result = this.validator.KnownCRLs;
    return result;
}

public void a(sbx200ac value)
{
    ((sbx200kx)this.validator).KnownCRLs = value;
}

public sbx200ad ae()
{
    sbx200ad result;
    result = this.validator.KnownOCSPs;
    return result;
}

public void a(sbx200ad value)
{
    ((sbx200kx)this.validator).KnownOCSPs = value;
}

public bool af()
{
    bool result;
    result = this.validator.XAdESEnabled;
    return result;
}

public int ag()
{
    int result;
    result = this.validator.XAdESVersion;
    return result;
}

public void d([sbx200jl("XAdESVersionEnum")]
int value)
{
    this.validator.XAdESVersion = value;
}

public int ah()
{
    int result;
    result = this.validator.XAdESForm;
    return result;
}

/// <summary>
/// Prefers the handler's time stored by ValidateSignature, rendered by sbx200jo.d; when sbx200jo.e
/// returns true for that value, the validator's ClaimedSigningTime is returned instead.
/// </summary>
public string ai()
{
    string result;
    if (!sbx200jo.e(this.signatureTime)) {
        result = sbx200jo.d(this.signatureTime);
    }
    else {
        result = this.validator.ClaimedSigningTime;
    }
    return result;
}

public string aj()
{
    string result;
    result = this.validator.ValidatedSigningTime;
    return result;
}

public string al()
{
    string result;
    result = this.validator.LastArchivalTime;
    return result;
}

public string am()
{
    string result;
    result = this.validator.ValidationLog;
    return result;
}

public int ao()
{
    int result;
    result = this.validator.ChainValidationResult;
    return result;
}

public int @as()
{
    int result;
    result = this.validator.ChainValidationDetails;
    return result;
}

public int at()
{
    int result;
    result = this.validator.QualifiedInfo.Qualified;
    return result;
}

public sbx200u au()
{
    sbx200u result;
    result = this.validator.Certificates;
    return result;
}

public sbx200ac av()
{
    sbx200ac result;
    result = this.validator.CRLs;
    return result;
}

public sbx200ad aw()
{
    sbx200ad result;
    result = this.validator.OCSPs;
    return result;
}

public sbx200w ax()
{
    sbx200w result;
    result = this.validator.TSACertificate;
    return result;
}

public bool ay()
{
    bool result;
    result = this.validator.Timestamped;
    return result;
}

public sbx200al az()
{
    sbx200al result;
    result = this.validator.Timestamp;
    return result;
}

public string a0()
{
    string result;
    result = this.validator.ProductionPlace;
    return result;
}

public string a1()
{
    string result;
    result = this.validator.SigPolicyID;
    return result;
}

public byte[] a2()
{
    byte[] result;
    result = this.validator.SigPolicyHash;
    return result;
}

public string a3()
{
    string result;
    result = this.validator.SigPolicyHashAlgorithm;
    return result;
}

public string a6()
{
    string result;
    result = this.validator.SigPolicyURI;
    return result;
}

public string a7()
{
    string result;
    result = this.validator.SigPolicyExplicitText;
    return result;
}

public string a9()
{
    string result;
    result = this.validator.SigPolicyNoticeNumbers;
    return result;
}

public string bb()
{
    string result;
    result = this.validator.SigPolicyNoticeOrganization;
    return result;
}

public string bc()
{
    string result;
    result = this.validator.ClaimedRoleText;
    return result;
}

public string bd()
{
    string result;
    result = this.validator.ClaimedRolesXML;
    return result;
}

public string be()
{
    string result;
    result = this.validator.ValidationDataRefsDetails;
    return result;
}

public void f(string value)
{
    this.validator.ValidationDataRefsDetails = value;
}

public string bg()
{
    string result;
    result = this.validator.ValidationDataValuesDetails;
    return result;
}

public void g(string value)
{
    this.validator.ValidationDataValuesDetails = value;
}

public string bo()
{
    string result;
    result = this.validator.TimestampValidationDataDetails;
    return result;
}

public void h(string value)
{
    this.validator.TimestampValidationDataDetails = value;
}

public sbx200ae bp()
{
    sbx200ae result;
    result = this.validator.Proxy;
    return result;
}

public sbx200af bq()
{
    sbx200af result;
    result = this.validator.SocketSettings;
    return result;
}

public sbx200ag br()
{
    sbx200ag result;
    result = this.validator.TLSSettings;
    return result;
}

public sbx200u bs()
{
    sbx200u result;
    result = this.validator.TLSClientChain;
    return result;
}

public void d(sbx200u value)
{
    ((sbx200k2)this.validator).TLSClientChain = value;
}

public sbx200u bt()
{
    sbx200u result;
    result = this.validator.TLSServerChain;
    return result;
}

public string bw()
{
    string result;
    result = this.customSignatureId;
    return result;
}

public void i(string value)
{
    this.customSignatureId = value;
}

/// <summary>
/// Reads a named config value. Names that the validator claims through ck take precedence over
/// those listed here, and unknown names go to the base class. The SignatureInfo* values reflect
/// signatureInfo as last filled by ValidateSignature or PrepareUpdate; the two address names come
/// from its SignatureInfoV2 part.
/// </summary>
protected override string cb(string name)
{
    string result;
    if (this.validator.ck(name))
    {
        result = this.validator.cl(name);
    }
    else if (SBStrUtils.__Global.StringEquals(name, "RemoveSignature", true))
    {
        result = ((sbx200do.no)sbx200dw.ns.a).a((bool)(this.removeSignature));
    }
    else if (SBStrUtils.__Global.StringEquals(name, "SignatureInfoIncluded", true))
    {
        result = ((sbx200do.no)sbx200dw.ns.a).a((bool)(this.signatureInfo.Included));
    }
    else if (SBStrUtils.__Global.StringEquals(name, "SignatureInfoText", true))
    {
        result = ((sbx200do.no)sbx200dw.ns.a).a((string)(this.signatureInfo.SignatureText));
    }
    else if (SBStrUtils.__Global.StringEquals(name, "SignatureInfoComments", true))
    {
        result = ((sbx200do.no)sbx200dw.ns.a).a((string)(this.signatureInfo.SignatureComments));
    }
    else if (SBStrUtils.__Global.StringEquals(name, "SignatureInfoDelegateSuggestedSigner", true))
    {
        result = ((sbx200do.no)sbx200dw.ns.a).a((string)(this.signatureInfo.DelegateSuggestedSigner));
    }
    else if (SBStrUtils.__Global.StringEquals(name, "SignatureInfoDelegateSuggestedSigner2", true))
    {
        result = ((sbx200do.no)sbx200dw.ns.a).a((string)(this.signatureInfo.DelegateSuggestedSigner2));
    }
    else if (SBStrUtils.__Global.StringEquals(name, "SignatureInfoDelegateSuggestedSignerEmail", true))
    {
        result = ((sbx200do.no)sbx200dw.ns.a).a((string)(this.signatureInfo.DelegateSuggestedSignerEmail));
    }
    else if (SBStrUtils.__Global.StringEquals(name, "SignatureInfoImage", true))
    {
        result = ((sbx200do.no)sbx200dw.ns.a).a((string)(this.signatureInfo.SignatureImage));
    }
    else if (SBStrUtils.__Global.StringEquals(name, "SignatureInfoValidLnImage", true))
    {
        result = ((sbx200do.no)sbx200dw.ns.a).a((string)(this.signatureInfo.ValidSignatureLnImage));
    }
    else if (SBStrUtils.__Global.StringEquals(name, "SignatureInfoInvalidLnImage", true))
    {
        result = ((sbx200do.no)sbx200dw.ns.a).a((string)(this.signatureInfo.InvalidSignatureLnImage));
    }
    else if (SBStrUtils.__Global.StringEquals(name, "SignatureInfoSignatureType", true))
    {
        // Widened to Int64 so that the numeric overload is used.
        result = ((sbx200do.no)sbx200dw.ns.a).a((System.Int64)(this.signatureInfo.SignatureType));
    }
    else if (SBStrUtils.__Global.StringEquals(name, "SignatureInfoAddress1", true))
    {
        result = ((sbx200do.no)sbx200dw.ns.a).a((string)(this.signatureInfo.SignatureInfoV2.Address1));
    }
    else if (SBStrUtils.__Global.StringEquals(name, "SignatureInfoAddress2", true))
    {
        result = ((sbx200do.no)sbx200dw.ns.a).a((string)(this.signatureInfo.SignatureInfoV2.Address2));
    }
    else if (SBStrUtils.__Global.StringEquals(name, "SignatureId", true))
    {
        result = ((sbx200do.no)sbx200dw.ns.a).a((string)(this.signatureId));
    }
    else {
        result = base.cb(name);
    }
    return result;
}

/// <summary>
/// RemoveSignature is the only name writable here besides the validator's; SignatureInfo* and
/// SignatureId, which cb can read, fall through to the base setter.
/// </summary>
protected override void cc(string name, string value)
{
    if (this.validator.ck(name))
    {
        this.validator.cm(name, value);
    }
    else if (SBStrUtils.__Global.StringEquals(name, "RemoveSignature", true))
    {
        // The current setting is passed along with the new text.
        this.removeSignature = ((sbx200do.no)sbx200dw.ns.a).a((string)(value), (bool)(this.removeSignature));
    }
    else {
        base.cc(name, value);
    }
}

/// <summary>
/// Protected wrappers over the accessor methods, tagged sbx200ji; they add no behaviour of their
/// own.
/// </summary>
[sbx200ji]
protected string ProductionPlace
{
    get
    {
        string ak;
ak = this.a0();
        return ak;
    }
}

[sbx200ji]
protected string SigPolicyID
{
    get
    {
        string ak;
ak = this.a1();
        return ak;
    }
}

[sbx200ji]
protected byte[] SigPolicyHash
{
    get
    {
        byte[] ak;
ak = this.a2();
        return ak;
    }
}

[sbx200ji]
protected string SigPolicyHashAlgorithm
{
    get
    {
        string ak;
ak = this.a3();
        return ak;
    }
}

[sbx200ji]
protected string SigPolicyURI
{
    get
    {
        string ak;
ak = this.a6();
        return ak;
    }
}

[sbx200ji]
protected string SigPolicyExplicitText
{
    get
    {
        string ak;
ak = this.a7();
        return ak;
    }
}

[sbx200ji]
protected string SigPolicyNoticeNumbers
{
    get
    {
        string ak;
ak = this.a9();
        return ak;
    }
}

[sbx200ji]
protected string SigPolicyNoticeOrganization
{
    get
    {
        string ak;
ak = this.bb();
        return ak;
    }
}

[sbx200ji]
protected string ClaimedRoleText
{
    get
    {
        string ak;
ak = this.bc();
        return ak;
    }
}

[sbx200ji]
protected string ClaimedRolesXML
{
    get
    {
        string ak;
ak = this.bd();
        return ak;
    }
}

[sbx200ji]
protected string ValidationDataRefsDetails
{
    get
    {
        string ak;
ak = this.be();
        return ak;
    }
    set
    {
this.f(value);
    }
}

[sbx200ji]
protected string ValidationDataValuesDetails
{
    get
    {
        string ak;
ak = this.bg();
        return ak;
    }
    set
    {
this.g(value);
    }
}

[sbx200ji]
protected string TimestampValidationDataDetails
{
    get
    {
        string ak;
ak = this.bo();
        return ak;
    }
    set
    {
this.h(value);
    }
}

[sbx200ji]
protected int GracePeriod
{
    get
    {
        int ak;
ak = this.w();
        return ak;
    }
    set
    {
this.b(value);
    }
}

[sbx200ji]
protected bool ForceCompleteChainValidation
{
    get
    {
        bool ak;
ak = this.x();
        return ak;
    }
    set
    {
this.d(value);
    }
}

/// <summary>
/// Creates the validator and hooks each of its events to the forwarding handlers, which reach the
/// owner only when it is an sbx200dv. Defaults: no output target, SignatureIndex -1 so that cq
/// validates all signatures, result 1, allSignaturesValid false and removal off.
/// </summary>
public sbx200dw(object owner, object param) : base(owner, param)
{
    if (owner is sbx200dv)
    {
        this.owner = (sbx200dv)owner;
    }
    this.validator = new sbx200kz();
    this.validator.OnTimestampFound += new sbx200lg(this.HandleTimestampFound);
    this.validator.OnTimestampValidated += new sbx200lh(this.HandleTimestampValidated);
    this.validator.OnChainValidated += new sbx200li(this.HandleChainValidated);
    this.validator.OnStoreCertificate += new sbx200k3(this.HandleStoreCertificate);
    this.validator.OnStoreCRL += new sbx200k4(this.HandleStoreCRL);
    this.validator.OnStoreOCSPResponse += new sbx200k5(this.HandleStoreOCSPResponse);
    this.validator.OnRetrieveCertificate += new sbx200lj(this.HandleRetrieveCertificate);
    this.validator.OnRetrieveCRL += new sbx200lk(this.HandleRetrieveCRL);
    this.validator.OnRetrieveOCSPResponse += new sbx200ll(this.HandleRetrieveOCSPResponse);
    ((sbx200k2)this.validator).OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
    this.validator.OnTimestampNeeded += new sbx200k7(this.HandleTimestampNeeded);
    this.outputFile = "";
    this.outputStream = null;
    this.customSignatureId = "";
    this.signatures = new sbx200dy();
    this.signedParts = new sbx200dz();
    this.signatureValidationResult = 1;
    this.allSignaturesValid = false;
    this.currentSignature = null;
    this.signingCertificate = null;
    this.currentHandler = null;
    this.signatureInfo = new SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1();
    this.signatureIndex = -1;
    this.signatureTime = sbx200jo.g();
    this.documentOpened = false;
    this.verifying = false;
    this.documentPrepared = false;
    this.removeSignature = false;
    sbx200k8.a().j();
}

/// <summary>
/// Passes each owned object (validator, signatureInfo, both lists and signingCertificate) through
/// sbx200jo.a and stores the returned reference, clears the handler and entry references, and calls
/// base.cj last.
/// </summary>
public override void cj()
{
    object obj;
    obj = this.validator;
    sbx200jo.a(ref obj);
    this.validator = (sbx200kz)obj;
    this.currentSignature = null;
    this.currentHandler = null;
    obj = this.signatureInfo;
    sbx200jo.a(ref obj);
    this.signatureInfo = (SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1)obj;
    obj = this.signatures;
    sbx200jo.a(ref obj);
    this.signatures = (sbx200dy)obj;
    obj = this.signedParts;
    sbx200jo.a(ref obj);
    this.signedParts = (sbx200dz)obj;
    obj = this.signingCertificate;
    sbx200jo.a(ref obj);
    this.signingCertificate = (sbx200w)obj;
    base.cj();
}

/// <summary>
/// Verification entry point, tagged Verify. Checks that exactly one input source is given and that
/// an input file exists, opens the document, and rebuilds signatures and signedParts from every
/// handler. It then validates the selected signature, or all of them, through ValidateAt. Queued
/// removals are applied afterwards, and the finally block closes the document, saving only if
/// something changed.
/// </summary>
[sbx200jg("Verify")]
public void cq()
{
    sbx200dw.VerifyState state;
    SBOffice.TElOfficeCustomSignatureHandler handler;
    SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler;
    SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler;
    SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler;
    sbx200dx signatureEntry;
    sbx200ig part;
    int i;
    int j;
    sbx200dw.VerifyState emptyState = default(sbx200dw.VerifyState);
    state = emptyState;
    state.Owner = this;
    if (sbx200jo.y(Convert.ToString(this.cfb)) && (this.cfd == null) && ((this.cfc == null) || (((System.Array)this.cfc).Length == 0))) {
        sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
    }
    if (!sbx200jo.y(Convert.ToString(this.cfb)) && (this.cfd != null)) {
        sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
    }
    if (!sbx200jo.y(Convert.ToString(this.cfb)) && !System.IO.File.Exists(Convert.ToString(this.cfb))) {
        sbx200jo.b(24117249, "The input file does not exist");
    }
    state.Modified = false;
    // Opened outside the try, so a failure here skips the finally below; OpenDocument closes its
    // own streams when loading fails.
    this.OpenDocument();
    try
    {
        // Lets PrepareUpdate, when reached from an event during this run, work on the document
        // already open.
        this.verifying = true;
this.a(0, "OfficeVerifier.AfterOpenDocument.OfficeDocument", this.cez);
        this.allSignaturesValid = true;
        this.currentSignature = null;
        // The signature and signed part lists are cleared here. Each part records the index of its
        // signature so that ValidateAt can find its first part.
        this.signatures.Clear();
        this.signedParts.Clear();
        int last;
        last = this.cez.SignatureHandlerCount - 1;
        i = 0;
        if (i <= last)
        {
            last++;
            do
            {
                // Every handler adds one entry; only the three XML-based types add parts, so a
                // CryptoAPI handler adds an entry without parts.
                handler = this.cez[i];
                signatureEntry = new sbx200dx();
                object obj;
                // If filling an entry or a part fails, that object is passed to sbx200jo.a and the
                // exception is rethrown, which ends cq through its finally.
                try
                {
                    signatureEntry.a(handler);
                }
                catch (System.Exception)
                {
                    obj = signatureEntry;
                    sbx200jo.a(ref obj);
                    signatureEntry = (sbx200dx)obj;
                    throw;
                }
                this.signatures.d((System.Object)(signatureEntry));
                int lastPart;
                if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
                {
                    openXmlHandler = (System.Object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
                    lastPart = openXmlHandler.SignedPartCount - 1;
                    j = 0;
                    if (j <= lastPart)
                    {
                        lastPart++;
                        do
                        {
                            part = new sbx200ig();
                            try
                            {
                                part.a(openXmlHandler[j]);
                                part.edl = i;
                            }
                            catch (System.Exception)
                            {
                                obj = part;
                                sbx200jo.a(ref obj);
                                part = (sbx200ig)obj;
                                throw;
                            }
                            this.signedParts.d((System.Object)(part));
                            j++;
                        }
                        while (j != lastPart);
                    }
                }
                else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
                {
                    binaryXmlHandler = (System.Object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
                    lastPart = binaryXmlHandler.SignedEntryCount - 1;
                    j = 0;
                    if (j <= lastPart)
                    {
                        lastPart++;
                        do
                        {
                            part = new sbx200ig();
                            try
                            {
                                part.a(binaryXmlHandler[j]);
                                part.edl = i;
                            }
                            catch (System.Exception)
                            {
                                obj = part;
                                sbx200jo.a(ref obj);
                                part = (sbx200ig)obj;
                                throw;
                            }
                            this.signedParts.d((System.Object)(part));
                            j++;
                        }
                        while (j != lastPart);
                    }
                }
                else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
                    openOfficeHandler = (System.Object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
                    lastPart = openOfficeHandler.SignedEntryCount - 1;
                    j = 0;
                    if (j <= lastPart) {
                        lastPart++;
                        do {
                            part = new sbx200ig();
                            try
                            {
                                part.a(openOfficeHandler[j]);
                                part.edl = i;
                            }
                            catch (System.Exception)
                            {
                                obj = part;
                                sbx200jo.a(ref obj);
                                part = (sbx200ig)obj;
                                throw;
                            }
                            this.signedParts.d((System.Object)(part));
                            j++;
                        }
                        while (j != lastPart);
                    }
                }
                i++;
            }
            while (i != last);
        }
        // SignaturesLoaded goes out after both lists are complete and before any signature is
        // validated.
        if (this.owner != null) {
            this.owner.FireNotification("SignaturesLoaded", "");
        }
        // -1 is allowed here; an out-of-range value also marks the signatures as not all valid
        // before the error is raised.
        if ((this.signatureIndex < -1) || (this.signatureIndex >= this.cez.SignatureHandlerCount)) {
            this.allSignaturesValid = false;
            sbx200jo.x("Failed to load signature data");
        }
        // RemovedIndexes is passed through sbx200jo.a with length 0 before any signature is
        // validated.
        state.RemovedIndexes = sbx200jo.a(state.RemovedIndexes, 0);
        // With -1, each signature is validated in document order while SignatureIndex is set to
        // it, so event handlers that read SignatureIndex see the one in progress; it is set back
        // to -1 afterwards. Example: three handlers give i = 0, 1 and 2.
        if (this.signatureIndex == -1)
        {
            last = this.cez.SignatureHandlerCount - 1;
            i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    this.signatureIndex = i;
                    ValidateAt(ref state, i);
                    i++;
                }
                while (i != last);
            }
            this.signatureIndex = -1;
        }
        else {
            ValidateAt(ref state, this.signatureIndex);
        }
        int[] removed;
        removed = state.RemovedIndexes;
        int removedCount;
        if (removed != null) {
            removedCount = ((System.Array)removed).Length;
        }
        else {
            removedCount = 0;
        }
        // Removal walks the list from its end. Validating all three signatures with removal on
        // queues 0, 1 and 2, which are removed as 2, 1, 0; each removal then uses an index below
        // every one already removed, so pending indexes stay valid even if a removal moves later
        // handlers down.
        if (removedCount > 0) {
            last = 0;
            int[] toRemove;
            toRemove = state.RemovedIndexes;
            int toRemoveCount;
            if (toRemove != null) {
                toRemoveCount = ((System.Array)toRemove).Length;
            }
            else {
                toRemoveCount = 0;
            }
            i = toRemoveCount - 1;
            if (i >= last)
            {
                last--;
                do
                {
                    this.cez.RemoveSignature(Convert.ToInt32(state.RemovedIndexes[i]));
                    i--;
                }
                while (i != last);
            }
            // Marks the document for saving, so CloseDocument writes it without the removed
            // signatures.
            state.Modified = true;
        }
    }
    finally
    {
        // verifying is cleared before closing. CloseDocument saves only when a removal happened or
        // ValidateAt saw SignatureUpdated, and validator.cn() runs after the document is closed.
        this.verifying = false;
        this.CloseDocument(state.Modified);
        ((sbx200k2)this.validator).cn();
    }
}

/// <summary>
/// Adds a timestamp to the selected XAdES signature, tagged AddTimestamp. PrepareUpdate opens and
/// checks the document, validator.a receives the type and the server, and UpdateSignature writes
/// the change into the handler. Only when all of that finished is saved set, so that CloseDocument
/// writes output.
/// </summary>
[sbx200jg("AddTimestamp")]
public void a(int timestampType, string timestampServer)
{
    bool saved;
saved = false;
    try
    {
        this.PrepareUpdate();
        this.validator.a(timestampType, timestampServer);
        this.UpdateSignature();
        saved = true;
    }
    finally
    {
        // When PrepareUpdate ran inside cq, documentPrepared is false and closing is left to cq.
        if (this.documentPrepared)
        {
            this.CloseDocument(saved);
            this.validator.cn();
        }
    }
}

/// <summary>
/// Same sequence as AddTimestamp, tagged AddValidationDataRefs, with validator.y() run between cf()
/// and UpdateSignature.
/// </summary>
[sbx200jg("AddValidationDataRefs")]
public void cr()
{
    bool saved;
saved = false;
    try
    {
        this.PrepareUpdate();
        this.validator.cf();
        this.validator.y();
        this.UpdateSignature();
        saved = true;
    }
    finally
    {
        // Reached on success and on failure; a document opened by PrepareUpdate is always closed,
        // and saved only when saved is true.
        if (this.documentPrepared)
        {
            this.CloseDocument(saved);
            this.validator.cn();
        }
    }
}

/// <summary>
/// Same sequence as AddTimestamp, tagged AddValidationDataValues, with validator.z() run between
/// cf() and UpdateSignature.
/// </summary>
[sbx200jg("AddValidationDataValues")]
public void cs()
{
    bool saved;
saved = false;
    try
    {
        this.PrepareUpdate();
        this.validator.cf();
        this.validator.z();
        this.UpdateSignature();
        saved = true;
    }
    finally
    {
        if (this.documentPrepared)
        {
            this.CloseDocument(saved);
            this.validator.cn();
        }
    }
}

/// <summary>
/// Same sequence as AddTimestamp, tagged AddTimestampValidationData, with validator.aa() run
/// between cf() and UpdateSignature.
/// </summary>
[sbx200jg("AddTimestampValidationData")]
public void ct()
{
    bool saved;
saved = false;
    try
    {
        this.PrepareUpdate();
        this.validator.cf();
        this.validator.aa();
        this.UpdateSignature();
        saved = true;
    }
    finally
    {
        if (this.documentPrepared)
        {
            this.CloseDocument(saved);
            this.validator.cn();
        }
    }
}

/// <summary>
/// The name of the file to save Office file with removed signature to.
/// Leave it empty to save to OutputStream or OutputBytes. 
/// </summary>
public string OutputFile
{
    // Used by CloseStreams on save; setting both this and OutputStream makes OpenDocument and
    // PrepareUpdate report an error.
    get
    {
        string ak;
ak = this.h();
        return ak;
    }
    set
    {
this.d(value);
    }
}


/// <summary>
/// A stream  to save Office file with removed signature to.
/// Leave it empty to save to OutputFile or OutputBytes. 
/// </summary>
public System.IO.Stream OutputStream
{
    get
    {
        System.IO.Stream ak;
ak = this.j();
        return ak;
    }
    set
    {
this.a(value);
    }
}


/// <summary>
/// A byte array to save the output file to.
/// This property contains the output file contents if OutputFile and OutputStream are left empty.
/// </summary>
public byte[] OutputBytes
{
    // Filled by CloseStreams from what sbx200ki.a returns when saving.
    get
    {
        byte[] ak;
ak = this.k();
        return ak;
    }
}


/// <summary>
/// Contains signature handlers found in the document.
/// </summary>
public sbx200dy Signatures
{
    // Rebuilt at the start of every cq run.
    get
    {
        sbx200dy ak;
ak = this.m();
        return ak;
    }
}


/// <summary>
/// Contains signed document components (these can be XML entries in an OLE field).
/// </summary>
public sbx200dz SignedParts
{
    get
    {
        sbx200dz ak;
ak = this.n();
        return ak;
    }
}


/// <summary>
/// Contains properties of the last validated signature.
/// </summary>
public sbx200dx Signature
{
    // Refers to the entry in Signatures for the signature that ValidateAt handled last.
    get
    {
        sbx200dx ak;
ak = this.o();
        return ak;
    }
}


/// <summary>
/// The certificate of the current (last validated) signature.
/// </summary>
public sbx200w SigningCertificate
{
    // Replaced for each signature by ValidateSignature, first from the handler's certificates and
    // then from the certificate that Validate reports.
    get
    {
        sbx200w ak;
ak = this.p();
        return ak;
    }
}


/// <summary>
/// This property reports the validity of the last validated signature.
/// </summary>
[sbx200jl("SignatureValidity")]
public int SignatureValidationResult
{
    // cq treats only 0 as valid; other values come from sbx200p4.a or are the fixed codes set in
    // ValidateSignature.
    get
    {
        int ak;
ak = this.r();
        return ak;
    }
}


/// <summary>
/// All signatures validity.
/// </summary>
public bool AllSignaturesValid
{
    get
    {
        bool ak;
ak = this.s();
        return ak;
    }
}


/// <summary>
/// Current signature index. This value indicates the signature index. Index starts with 0.
/// Set it to -1 to validate all signatures.
/// </summary>
public int SignatureIndex
{
    // After a run with -1, cq leaves it at -1.
    get
    {
        int ak;
ak = this.t();
        return ak;
    }
    set
    {
this.a(value);
    }
}


/// <summary>
/// Returns a true if the signature is a XAdES signature and contains a valid XAdES object.
/// </summary>
public bool XAdESEnabled
{
    get
    {
        bool ak;
ak = this.af();
        return ak;
    }
}


/// <summary>
/// Specifies the XAdES version.
/// </summary>
[sbx200jl("XAdESVersionEnum")]
public int XAdESVersion
{
    get
    {
        int ak;
ak = this.ag();
        return ak;
    }
    set
    {
this.d(value);
    }
}


/// <summary>
/// Indicates the type of XAdES signature.
/// Use this property to get type of validated XAdES signature.
/// </summary>
[sbx200jl("XAdESFormEnum")]
public int XAdESForm
{
    get
    {
        int ak;
ak = this.ah();
        return ak;
    }
}


/// <summary>
/// Claimed signing time.
/// A time the signer claimed on signing the document.
/// </summary>
public string ClaimedSigningTime
{
    // Comes from ai, which prefers the handler's time over the validator's.
    get
    {
        string ak;
ak = this.ai();
        return ak;
    }
}


/// <summary>
/// The time of document signing confirmed by the component.
/// </summary>
public string ValidatedSigningTime
{
    get
    {
        string ak;
ak = this.aj();
        return ak;
    }
}


/// <summary>
/// Time of most recent archive validation.
/// </summary>
public string LastArchivalTime
{
    get
    {
        string ak;
ak = this.al();
        return ak;
    }
}


/// <summary>
/// Specifies the point (moment) in time on which to perform validation of digital signatures.
/// </summary>
public string ValidationMoment
{
    get
    {
        string ak;
ak = this.u();
        return ak;
    }
    set
    {
this.e(value);
    }
}


/// <summary>
/// Turns off network activity performed by the component.
/// </summary>
public bool OfflineMode
{
    get
    {
        bool ak;
ak = this.v();
        return ak;
    }
    set
    {
this.c(value);
    }
}


/// <summary>
/// Indicates that the component is to ignore chain validation errors encountered.
/// </summary>
public bool IgnoreChainValidationErrors
{
    get
    {
        bool ak;
ak = this.z();
        return ak;
    }
    set
    {
this.e(value);
    }
}


/// <summary>
/// Defines the way the component checks certificates for revocation.
/// </summary>
[sbx200jl("RevocationCheckOption")]
public int RevocationCheck
{
    get
    {
        int ak;
ak = this.y();
        return ak;
    }
    set
    {
this.c(value);
    }
}


/// <summary>
/// This collection contains user-specified certificates that can be used
/// as trusted anchors on path validation
/// </summary>
public sbx200u TrustedCertificates
{
    get
    {
        sbx200u ak;
ak = this.aa();
        return ak;
    }
    set
    {
this.a(value);
    }
}


/// <summary>
/// This collection contains user-specified untrusted certificates that can be used
/// during path validation
/// </summary>
public sbx200u KnownCertificates
{
    get
    {
        sbx200u ak;
ak = this.ab();
        return ak;
    }
    set
    {
this.b(value);
    }
}


/// <summary>
/// This collection contains user-specified certificates that are explicitly 
/// distrusted by the user.
/// </summary>
public sbx200u BlockedCertificates
{
    get
    {
        sbx200u ak;
ak = this.ac();
        return ak;
    }
    set
    {
this.c(value);
    }
}


/// <summary>
/// This collection contains user-specified CRLs that can be retrieved from
/// it during validation.
/// </summary>
public sbx200ac KnownCRLs
{
    get
    {
        sbx200ac ak;
ak = this.ad();
        return ak;
    }
    set
    {
this.a(value);
    }
}


/// <summary>
/// This collection contains user-specified OCSP Responses that can be retrieved from
/// it during validation.
/// </summary>
public sbx200ad KnownOCSPs
{
    get
    {
        sbx200ad ak;
ak = this.ae();
        return ak;
    }
    set
    {
this.a(value);
    }
}


/// <summary>
/// This property reports the validity of certificates chain of the last validated signature.
/// </summary>
[sbx200jl("ChainValidity")]
public int ChainValidationResult
{
    // Read from the validator directly; ValidateSignature also keeps a per-signature copy on the
    // Signature entry.
    get
    {
        int ak;
ak = this.ao();
        return ak;
    }
}


/// <summary>
/// Provides additional details on certificate chain validity for signing certificate.
/// </summary>
public int ChainValidationDetails
{
    get
    {
        int ak;
ak = this.@as();
        return ak;
    }
}


/// <summary>
/// Contains the validation log.
/// </summary>
[sbx200jl("QualifiedStatus")]
public string ValidationLog
{
    get
    {
        string ak;
ak = this.am();
        return ak;
    }
}


/// <summary>
/// Specifies the current signature qualification status on the time of signature.
/// </summary>
public int Qualified
{
    get
    {
        int ak;
ak = this.at();
        return ak;
    }
}


/// <summary>
/// Specifies service certificates.
/// Use this property to get a list of service certificates retrieved during signature
/// validation.
/// </summary>
public sbx200u Certificates
{
    get
    {
        sbx200u ak;
ak = this.au();
        return ak;
    }
}


/// <summary>
/// Specifies service CRLs.
/// Use this property to get a list of service CRLs retrieved during signature
/// validation.
/// </summary>
public sbx200ac CRLs
{
    get
    {
        sbx200ac ak;
ak = this.av();
        return ak;
    }
}


/// <summary>
/// Specifies service OCSPs.
/// </summary>
public sbx200ad OCSPs
{
    get
    {
        sbx200ad ak;
ak = this.aw();
        return ak;
    }
}


/// <summary>
/// Indicates the timestamp authority certificate.
/// </summary>
public sbx200w TSACertificate
{
    get
    {
        sbx200w ak;
ak = this.ax();
        return ak;
    }
}


/// <summary>
/// Indicates whether signature is timestamped.
/// </summary>
public bool Timestamped
{
    get
    {
        bool ak;
ak = this.ay();
        return ak;
    }
}


/// <summary>
/// Contains timestamp information.
/// </summary>
public sbx200al Timestamp
{
    get
    {
        sbx200al ak;
ak = this.az();
        return ak;
    }
}


/// <summary>
/// Proxy settings to use.
/// </summary>
public sbx200ae Proxy
{
    get
    {
        sbx200ae ak;
ak = this.bp();
        return ak;
    }
}


/// <summary>
/// Socket settings to use.
/// </summary>
public sbx200af SocketSettings
{
    get
    {
        sbx200af ak;
ak = this.bq();
        return ak;
    }
}


/// <summary>
/// TLS settings to use.
/// </summary>
public sbx200ag TLSSettings
{
    get
    {
        sbx200ag ak;
ak = this.br();
        return ak;
    }
}


/// <summary>
/// Indicates the client certificate chain.
/// </summary>
public sbx200u TLSClientChain
{
    get
    {
        sbx200u ak;
ak = this.bs();
        return ak;
    }
    set
    {
this.d(value);
    }
}


/// <summary>
/// Indicates the server certificate chain.
/// </summary>
public sbx200u TLSServerChain
{
    get
    {
        sbx200u ak;
ak = this.bt();
        return ak;
    }
}


/// <summary>
/// This event is thrown when a signature is found in the document.
/// </summary>
[sbx200jj("SignatureFound")]
public event sbx200p0 OnSignatureFound
{
       // Delegate.Combine appends the handler to the stored chain; Delegate.Remove takes out its
       // last occurrence and leaves null once the chain is empty.
       add {
            signatureFoundHandler = (sbx200p0)System.Delegate.Combine((System.Delegate)signatureFoundHandler, (System.Delegate)value);
        }

        remove {
            signatureFoundHandler = (sbx200p0)System.Delegate.Remove((System.Delegate)signatureFoundHandler, (System.Delegate)value);
        }
    }

/// <summary>
/// This event is thrown when a signature is validated.
/// </summary>
[sbx200jj("SignatureValidated")]
public event sbx200p1 OnSignatureValidated
{
       add {
            signatureValidatedHandler = (sbx200p1)System.Delegate.Combine((System.Delegate)signatureValidatedHandler, (System.Delegate)value);
        }

        remove {
            signatureValidatedHandler = (sbx200p1)System.Delegate.Remove((System.Delegate)signatureValidatedHandler, (System.Delegate)value);
        }
    }

/// <summary>
/// This event is thrown when a timestamp is found.
/// </summary>
[sbx200jj("TimestampFound")]
public event sbx200la OnTimestampFound
{
       add {
            timestampFoundHandler = (sbx200la)System.Delegate.Combine((System.Delegate)timestampFoundHandler, (System.Delegate)value);
        }

        remove {
            timestampFoundHandler = (sbx200la)System.Delegate.Remove((System.Delegate)timestampFoundHandler, (System.Delegate)value);
        }
    }

/// <summary>
/// This callback event is thrown when timestamp validation completes.
/// </summary>
[sbx200jj("TimestampValidated")]
public event sbx200lb OnTimestampValidated
{
       add {
            timestampValidatedHandler = (sbx200lb)System.Delegate.Combine((System.Delegate)timestampValidatedHandler, (System.Delegate)value);
        }

        remove {
            timestampValidatedHandler = (sbx200lb)System.Delegate.Remove((System.Delegate)timestampValidatedHandler, (System.Delegate)value);
        }
    }

/// <summary>
/// This event is thrown when the certificates chain has been validated.
/// </summary>
[sbx200jj("ChainValidated")]
public event sbx200p3 OnChainValidated
{
       add {
            chainValidatedHandler = (sbx200p3)System.Delegate.Combine((System.Delegate)chainValidatedHandler, (System.Delegate)value);
        }

        remove {
            chainValidatedHandler = (sbx200p3)System.Delegate.Remove((System.Delegate)chainValidatedHandler, (System.Delegate)value);
        }
    }

/// <summary>
/// This event is thrown when new certificate is retrieved by the component.
/// </summary>
[sbx200jj("StoreCertificate")]
public event sbx200kt OnStoreCertificate
{
       add {
            storeCertificateHandler = (sbx200kt)System.Delegate.Combine((System.Delegate)storeCertificateHandler, (System.Delegate)value);
        }

        remove {
            storeCertificateHandler = (sbx200kt)System.Delegate.Remove((System.Delegate)storeCertificateHandler, (System.Delegate)value);
        }
    }

/// <summary>
/// This event is thrown when new CRL is retrieved by the component.
/// </summary>
[sbx200jj("StoreCRL")]
public event sbx200ku OnStoreCRL
{
       add {
            storeCRLHandler = (sbx200ku)System.Delegate.Combine((System.Delegate)storeCRLHandler, (System.Delegate)value);
        }

        remove {
            storeCRLHandler = (sbx200ku)System.Delegate.Remove((System.Delegate)storeCRLHandler, (System.Delegate)value);
        }
    }

/// <summary>
/// This event is thrown when new OCSP response is retrieved by the component.
/// </summary>
[sbx200jj("StoreOCSPResponse")]
public event sbx200kv OnStoreOCSPResponse
{
       add {
            storeOCSPResponseHandler = (sbx200kv)System.Delegate.Combine((System.Delegate)storeOCSPResponseHandler, (System.Delegate)value);
        }

        remove {
            storeOCSPResponseHandler = (sbx200kv)System.Delegate.Remove((System.Delegate)storeOCSPResponseHandler, (System.Delegate)value);
        }
    }

/// <summary>
/// This event is thrown when a certificate has been required by the component.
/// </summary>
[sbx200jj("RetrieveCertificate")]
public event sbx200lc OnRetrieveCertificate
{
       add {
            retrieveCertificateHandler = (sbx200lc)System.Delegate.Combine((System.Delegate)retrieveCertificateHandler, (System.Delegate)value);
        }

        remove {
            retrieveCertificateHandler = (sbx200lc)System.Delegate.Remove((System.Delegate)retrieveCertificateHandler, (System.Delegate)value);
        }
    }

/// <summary>
/// This event is thrown when a CRL has been required by the component.
/// </summary>
[sbx200jj("RetrieveCRL")]
public event sbx200ld OnRetrieveCRL
{
       add {
            retrieveCRLHandler = (sbx200ld)System.Delegate.Combine((System.Delegate)retrieveCRLHandler, (System.Delegate)value);
        }

        remove {
            retrieveCRLHandler = (sbx200ld)System.Delegate.Remove((System.Delegate)retrieveCRLHandler, (System.Delegate)value);
        }
    }

/// <summary>
/// This event is thrown when an OCSP response has been requested by the component.
/// </summary>
[sbx200jj("RetrieveOCSPResponse")]
public event sbx200le OnRetrieveOCSPResponse
{
       add {
            retrieveOCSPResponseHandler = (sbx200le)System.Delegate.Combine((System.Delegate)retrieveOCSPResponseHandler, (System.Delegate)value);
        }

        remove {
            retrieveOCSPResponseHandler = (sbx200le)System.Delegate.Remove((System.Delegate)retrieveOCSPResponseHandler, (System.Delegate)value);
        }
    }

/// <summary>
/// Returns the shared factory instance created in the static constructor of ns.
/// </summary>
public override sbx200t.lj cd()
{
    return sbx200dw.ns.a;
}

/// <summary>
/// Validates the signature at index for cq. It makes that signature's entry current and finds its
/// first part by scanning signedParts for the first entry whose SignatureIndex equals index. It
/// then runs ValidateSignature, records the result on the entry and in allSignaturesValid, queues
/// the index for removal when RemoveSignature is on, and marks the document modified when the
/// validator reports SignatureUpdated.
/// </summary>
private static void ValidateAt(ref sbx200dw.VerifyState state, int index)
{
    SBOffice.TElOfficeCustomSignatureHandler handler;
    handler = state.Owner.cez[index];
    state.Owner.currentSignature = state.Owner.signatures.a(index);
    int i;
    int firstPart;
    int last;
    // Stays -1 when the signature has no parts; ValidateSignature then writes no part statuses.
    firstPart = -1;
    last = state.Owner.signedParts.Count - 1;
    i = 0;
    if (i <= last)
    {
        last++;
        do
        {
            if (state.Owner.signedParts.a(i).SignatureIndex == index)
            {
                firstPart = i;
                break;
            }
            i++;
        }
        while (i != last);
    }
    state.Owner.ValidateSignature(handler, firstPart);
    state.Owner.currentSignature.cin = state.Owner.signatureValidationResult;
    if (state.Owner.signatureValidationResult != 0) {
        state.Owner.allSignaturesValid = false;
    }
    if (state.Owner.removeSignature)
    {
        int[] removed;
        int count;
        removed = state.RemovedIndexes;
        if (removed != null) {
            count = ((System.Array)removed).Length;
        }
        else {
            count = 0;
        }
        i = count;
        // sbx200jo.a is asked for count + 1 slots, and index goes into slot count, just past the
        // entries queued earlier.
        state.RemovedIndexes = sbx200jo.a(state.RemovedIndexes, i + 1);
        state.RemovedIndexes[i] = index;
    }
    // Checked after every signature, so an update made during any one validation causes the
    // document to be saved.
    if (state.Owner.validator.SignatureUpdated)
    {
        state.Modified = true;
    }
}

/// <summary>
/// Per-run state for cq. It is a struct, so ValidateAt takes it by ref; passed by value, its
/// changes to RemovedIndexes and Modified would never reach cq.
/// </summary>
private struct VerifyState
{
    public sbx200dw Owner;

    /// <summary>
    /// Handler indexes to remove after validation, in the order they were validated.
    /// </summary>
    public int[] RemovedIndexes;

    /// <summary>
    /// Decides whether CloseDocument saves at the end of cq.
    /// </summary>
    public bool Modified;
}
}
