/*
 * Loads a SOAP message from a file, a stream or a byte array, then checks each signature it holds
 * and reports the outcome through an optional event sink and read-only properties. VerifyAll
 * checks the input settings, calls LoadMessage, and passes each signature handler in turn to
 * ValidateSignature. ValidateSignature resets the per-signature state and lets the sink decide
 * whether to go on. It then runs the library check and maps the status to a validity code. While
 * Validate runs, HandleResolveReference is fed from the references list that ValidateSignature
 * copies for the current handler. The signature properties (key name, hash algorithm, certificate
 * and so on) read the last handler processed, so after VerifyAll they describe the final
 * signature.
 */
using System;
using System.IO;
using SBUtils;
using SBX509;
using SBCustomCertStorage;
using SBXMLCore;
using SBXMLSec;
using SBXMLSOAP;
using SBXMLSOAPSecurity;

namespace nsoftware.async.ZalreNo{
[@sbx200jc("SOAPBasicVerifier", 922, "")]
public class sbx200gk : sbx200kg
{
 /// <summary>
 /// Validity codes stored in validationResult and exposed as SignatureValidationResult;
 /// ValidateSignature maps each library status to one of these.
 /// </summary>
 private const int ValidityValid = 0;
 private const int ValidityUnknown = 1;
 private const int ValidityCorrupted = 2;
 private const int ValiditySignerNotFound = 3;
 private const int ValidityFailure = 4;
 private const int ValidityReferenceCorrupted = 5;

 private const int HmacSignatureMethodType = 1;

 /// <summary>
 /// Values given to TElCertificateLookup.Criteria and Options when the signer is searched for by
 /// issuer and serial or by subject key identifier.
 /// </summary>
 private const int LookupByIssuerAndSerial = 1025;
 private const int LookupBySubjectKeyId = 128;
 private const int LookupOptions = 3;

 /// <summary>
 /// Values returned by SignatureType: 1 when the current handler is a WS-Security handler, 2 for
 /// any other handler or when none has been processed yet.
 /// </summary>
 private const int SoapSignatureTypeWss = 1;
 private const int SoapSignatureTypeSoap = 2;

 protected sbx200u7 resolveReferenceHandler;
 protected sbx200vb referenceValidatedHandler;
 protected sbx200u5 signatureFoundHandler;
 protected sbx200u6 signatureValidatedHandler;
 /// <summary>
 /// Set only in the constructor, and only when the owner implements sbx200gi; while it is null, no
 /// events are fired and the sink cannot stop validation.
 /// </summary>
 protected sbx200gi eventSink;
 protected TElXMLDOMDocument xmlDocument;
 protected TElXMLSOAPMessage soapMessage;
 protected TElXMLSOAPBaseSignatureHandler signatureHandler;
 protected string inputFile;
 protected Stream inputStream;
 protected byte[] inputBytes;
 protected string tempPath;
 protected string encoding;
 /// <summary>
 /// Holds a clone of the signer certificate for the last signature processed; it is set to null
 /// again by ResetValidationState before each signature.
 /// </summary>
 protected sbx200w signingCertificate;
 protected byte[] hmacKey;
 /// <summary>
 /// The map used for element lookups in HandleResolveReference; xpathNamespaces either points at
 /// this same object or is null.
 /// </summary>
 protected sbx200ge namespaceMap;
 protected sbx200ge xpathNamespaces;
 /// <summary>
 /// Per-signature copy of the handler's references, filled before Validate; entry i matches
 /// handler.References[i].
 /// </summary>
 protected sbx200gd references;
 protected int validationResult;
 protected bool allSignaturesValid;
 protected bool chainValidationWarning;
 protected int signatureIndex;
 protected bool inSoapMessage;
 protected bool removeSignatureIndexes;
 
 /// <summary>
 /// Any owner that is not an sbx200gi leaves eventSink null.
 /// </summary>
 protected virtual void  SetEventSink(Object owner) {
  if ((owner is sbx200gi)) {
   eventSink = ((sbx200gi)(owner));
  }
 }
 /// <summary>
 /// Called at the start of every ValidateSignature so that the certificate, warning flag and
 /// references from the previous signature do not carry over.
 /// </summary>
 protected virtual void  ResetValidationState() {
  chainValidationWarning = false;
  if (signingCertificate != null) {
   System.Object __tmp0 = signingCertificate; sbx200jo.a(ref __tmp0); signingCertificate = ((sbx200w)(__tmp0));
  }
  references.Clear();
 }
 protected virtual void  AfterVerify() {
 }
 /// <summary>
 /// Hook for derived classes: returning false turns a Valid result into Corrupted in
 /// ValidateSignature.
 /// </summary>
 protected virtual bool  CheckAdditionalValidity() {
  bool result = true;
  return result;
 }
 /// <summary>
 /// Runs only after a fully valid signature; if the sink set the warning flag during
 /// SignatureFound, an error is raised here instead of returning normally.
 /// </summary>
 protected virtual void  CheckChainValidation() {
  if (chainValidationWarning) {
   sbx200jo.b(0x00100002,"Certificate chain validation is not supported");
  }
 }
 /// <summary>
 /// Returns null in this class; an override must supply the storage used for signer lookup and for
 /// the retry of an unvalidated chain.
 /// </summary>
 protected virtual TElCustomCertStorage  GetCertificateStorage() {
  TElCustomCertStorage result = null;
  sbx200jo.e();
  return result;
 }
 /// <summary>
 /// A non-empty file name is used first, then the stream, then the byte array, so the file wins
 /// even when bytes are also set. Each load stage is followed by a call to a() with a stage label
 /// and the loaded object.
 /// </summary>
 protected virtual void  LoadMessage() {
  try {
   if ((!sbx200jo.y(inputFile))) {
    xmlDocument.LoadFromFile(inputFile,encoding,true);
    a(0,"SOAPVerifier.AfterLoadDocument.XMLDocument",xmlDocument);
    soapMessage.LoadFromXML(xmlDocument);
   }
   else {
    Stream tmpStream;
    // Without a caller stream, a stream is built from inputBytes for this load only.
    if (inputStream == null) {
     tmpStream = sbx200ki.b(inputBytes);
    }
    else {
     tmpStream = inputStream;
    }
    try {
     xmlDocument.LoadFromStream(tmpStream,encoding,true);
     a(0,"SOAPVerifier.AfterLoadDocument.XMLDocument",xmlDocument);
     soapMessage.LoadFromXML(xmlDocument);
    } finally {
     // Only the stream built here is handed to sbx200jo.a; a stream supplied by the caller is left
     // for the caller to manage.
     if (!ReferenceEquals(tmpStream, inputStream)) {
      System.Object __tmp0 = tmpStream; sbx200jo.a(ref __tmp0); tmpStream = ((Stream)(__tmp0));
     }
    }
   }
   a(0,"SOAPVerifier.AfterLoadMessage.SOAPMessage",soapMessage);
  } catch (Exception _ex) {
   // Any failure while loading or parsing is passed to sbx200ki.a together with the "Failed to
   // load the message" text.
   sbx200ki.a(_ex,"Failed to load the message");
  }
 }
 protected virtual void  AfterSignaturesProcessed() {
 }
 /// <summary>
 /// Removes from the last index down to the first so each removal cannot shift the positions still
 /// to be removed; for [0,1,2] it removes 2, then 1, then 0. A null array removes nothing.
 /// </summary>
 protected virtual void  RemoveSignatures(int []indexes) {
  int i = 0;
  for (i = (((indexes != null) ? ((indexes).Length) : (0)))-1; i >= 0; --i) {
   soapMessage.RemoveSignature(indexes[i]);
  }
 }
 /// <summary>
 /// Sets validationResult for one handler and stores the handler so that the property getters and
 /// HandleResolveReference can use it. Early returns leave Unknown or SignerNotFound and fire no
 /// SignatureValidated event.
 /// </summary>
 protected void  ValidateSignature(TElXMLSOAPBaseSignatureHandler handler) {
  TElCertificateLookup lookup = null;
  TElXMLKeyInfoHMACData hmacData = null;
  validationResult = ValidityUnknown;
  signatureHandler = handler;
  ResetValidationState();
  // Attached before Validate so that reference resolution during validation goes through
  // HandleResolveReference.
  handler.Verifier.OnResolveReference += HandleResolveReference;
  bool setAllowed = true;
  // With a sink present, the sink is told about the signer first and can veto validation through
  // setAllowed or ask for a chain warning through chainValidationWarning.
  if (eventSink != null) {
   if (handler.Certificates.Count > 0) {
    // The handler already carries certificates, so the signer is reported as found with no issuer
    // name; both flags travel as bool arrays so the sink can change them and they are read back
    // afterwards.
    bool[] __tmp1 = sbx200jo.b(setAllowed); bool[] __tmp2 = sbx200jo.b(chainValidationWarning); eventSink.FireSignatureFound("",sbx200jo.h(),sbx200jo.h(),true,__tmp1,__tmp2); setAllowed = sbx200jo.a(__tmp1); chainValidationWarning = sbx200jo.a(__tmp2);
   }
   else {
    TElXMLKeyInfoX509Data x509Data = null;
    // Only the first X509Data entry in KeyInfo is used to identify the signer.
    for (int index = 0; index <= (handler.Verifier.Signature.KeyInfo.Count)-1; ++index) {
     if ((handler.Verifier.Signature.KeyInfo[index] is TElXMLKeyInfoX509Data)) {
      x509Data = (handler.Verifier.Signature.KeyInfo[index] as TElXMLKeyInfoX509Data);
      break;
     }
    }
    bool certificateFound = false;
    if (x509Data != null) {
     lookup = new TElCertificateLookup(null);
     try {
      // Issuer and serial take priority over the subject key identifier, and only the first entry
      // of either list is searched for.
      if (x509Data.IssuerSerialCount > 0) {
       lookup.Criteria = LookupByIssuerAndSerial;
       lookup.IssuerRDN.Assign(x509Data[0]);
       lookup.SerialNumber = SBUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
       lookup.Options = LookupOptions;
       certificateFound = (GetCertificateStorage().FindFirst(lookup)) >= 0;
      }
      else if (x509Data.SKICount > 0) {
       lookup.Criteria = LookupBySubjectKeyId;
       lookup.SubjectKeyIdentifier = SBUtils.__Global.CloneArray(x509Data.get_SKIs(0));
       lookup.Options = LookupOptions;
       certificateFound = (GetCertificateStorage().FindFirst(lookup)) >= 0;
      }
     } finally {
      System.Object __tmp3 = lookup; sbx200jo.a(ref __tmp3); lookup = ((TElCertificateLookup)(__tmp3));
     }
    }
    // The event reports whichever identifier the lookup used; an X509Data entry with neither
    // issuer-serial nor SKI entries raises an error instead of firing.
    bool[] __tmp4 = sbx200jo.b(setAllowed); bool[] __tmp5 = sbx200jo.b(chainValidationWarning);
    if (x509Data == null) {
     eventSink.FireSignatureFound("",SBUtils.__Global.EmptyArray(),SBUtils.__Global.EmptyArray(),false,__tmp4,__tmp5);
    }
    else if (x509Data.IssuerSerialCount > 0) {
     eventSink.FireSignatureFound(x509Data[0].SaveToDNString(),x509Data.get_SerialNumbers(0),SBUtils.__Global.EmptyArray(),certificateFound,__tmp4,__tmp5);
    }
    else if (x509Data.SKICount > 0) {
     eventSink.FireSignatureFound("",SBUtils.__Global.EmptyArray(),x509Data.get_SKIs(0),certificateFound,__tmp4,__tmp5);
    }
    else {
     sbx200jo.b(0x02000002,"Invalid key type");
    }
    setAllowed = sbx200jo.a(__tmp4); chainValidationWarning = sbx200jo.a(__tmp5);
    // Only a sink veto combined with a failed lookup ends as SignerNotFound; a veto when the
    // certificate was found falls through to Unknown below.
    if (!setAllowed && !certificateFound) {
     validationResult = ValiditySignerNotFound;
     return;
    }
   }
  }
  // Without a sink, setAllowed stays true and validation always goes ahead.
  if (!setAllowed) {
   validationResult = ValidityUnknown;
   return;
  }
  // References are copied before validation, because HandleResolveReference, called during
  // Validate, looks entries up by position in this list.
  sbx200ky.a(handler.References,references,true);
  // For HMAC signatures a cloned copy of hmacKey is attached as key data just for this Validate
  // call.
  if (handler.Verifier.SignatureMethodType == HmacSignatureMethodType) {
   hmacData = new TElXMLKeyInfoHMACData(true);
   hmacData.Key.Key = SBUtils.__Global.CloneArray(hmacKey);
   handler.Verifier.KeyData = hmacData;
  }
  TSBXMLSOAPSignatureValidationStatus status;
  try {
   a(0,"SOAPVerifier.BeforeValidateSignature.SOAPSignatureHandler",handler);
   status = handler.Validate();
  } finally {
   // Runs even if Validate throws, so key data from one signature never stays attached to the
   // verifier.
   if (handler.Verifier.SignatureMethodType == HmacSignatureMethodType) {
    handler.Verifier.KeyData = null;
    System.Object __tmp6 = hmacData; sbx200jo.a(ref __tmp6); hmacData = ((TElXMLKeyInfoHMACData)(__tmp6));
   }
  }
  // A chain that could not be validated gets one retry against the certificate storage. If it
  // still fails, the signer counts as not found and no certificate is captured.
  if (status == TSBXMLSOAPSignatureValidationStatus.ssvsCertificateChainNotValidated) {
   status = handler.Validate(GetCertificateStorage());
   if (status == TSBXMLSOAPSignatureValidationStatus.ssvsCertificateChainNotValidated) {
    validationResult = ValiditySignerNotFound;
    return;
   }
  }
  // The signer certificate is cloned into a new object so that SigningCertificate stays usable
  // apart from the handler.
  if (handler.SignerCertificate != null) {
   signingCertificate = new sbx200w();
   handler.SignerCertificate.Clone((TElX509Certificate)signingCertificate.NativeCertificate,true);
  }
  // Example: ssvsValidOnlyInShell becomes Corrupted (2), ssvsValidButPartialSignature becomes
  // ReferenceCorrupted (5), and any status not listed here becomes Failure (4).
  if (status == TSBXMLSOAPSignatureValidationStatus.ssvsValid) {
   validationResult = ValidityValid;
  }
  else if (status == TSBXMLSOAPSignatureValidationStatus.ssvsValidOnlyInShell) {
   validationResult = ValidityCorrupted;
  }
  else if (status == TSBXMLSOAPSignatureValidationStatus.ssvsValidButPartialSignature) {
   validationResult = ValidityReferenceCorrupted;
  }
  else if (status == TSBXMLSOAPSignatureValidationStatus.ssvsCertificateChainNotValidated) {
   validationResult = ValiditySignerNotFound;
  }
  else {
   validationResult = ValidityFailure;
  }
  // Only a Valid result can be downgraded by the hook; other results are kept as they are.
  if (validationResult == ValidityValid && (!CheckAdditionalValidity())) {
   validationResult = ValidityCorrupted;
  }
  if (eventSink != null) {
   // On full validity every reference is reported as valid without being checked again.
   if (status == TSBXMLSOAPSignatureValidationStatus.ssvsValid) {
    for (int index = 0; index <= (handler.References.Count)-1; ++index) {
     TElXMLReference reference = handler.References[index];
     eventSink.FireReferenceValidated(reference.ID,reference.URI,reference.RefType,index,true);
    }
   }
   else if (status == TSBXMLSOAPSignatureValidationStatus.ssvsValidButPartialSignature) {
    for (int index = 0; index <= (handler.References.Count)-1; ++index) {
     TElXMLReference reference = handler.References[index];
     eventSink.FireReferenceValidated(reference.ID,reference.URI,reference.RefType,index,handler.Verifier.ValidateReference(reference));
    }
   }
   // Without a captured signer certificate the event still fires, with no issuer name.
   if (signingCertificate != null) {
    eventSink.FireSignatureValidated(signingCertificate.IssuerRDN,signingCertificate.SerialNumber,signingCertificate.SubjectKeyID,validationResult);
   }
   else {
    eventSink.FireSignatureValidated("",sbx200jo.h(),sbx200jo.h(),validationResult);
   }
  }
  // Runs last, so any error from the chain check comes only after all events for this signature
  // have fired.
  if (status == TSBXMLSOAPSignatureValidationStatus.ssvsValid) {
   CheckChainValidation();
  }
 }
 /// <summary>
 /// Stops with an error before loading unless exactly one of file name and stream is given, or
 /// bytes alone. allSignaturesValid starts true, so a message with no signatures leaves it true.
 /// </summary>
 protected void  VerifyAll() {
  TElXMLSOAPCustomSignatureHandler handler = null;
  int[] removedIndexes = null;
  allSignaturesValid = true;
  validationResult = ValidityUnknown;
  // Bytes count as input only when the array is non-empty.
  if ((sbx200jo.y(inputFile) && inputStream == null && (((inputBytes == null) ? (0) : ((inputBytes).Length)) == 0))) {
   sbx200jo.b(0x00100002,"Neither input filename nor an input stream have been provided");
  }
  if ((!sbx200jo.y(inputFile)) && inputStream != null) {
   sbx200jo.b(0x00100002,"Either input filename or input stream should be specified, but not both");
  }
  if ((!sbx200jo.y(inputFile)) && (!System.IO.File.Exists(inputFile))) {
   sbx200jo.b(0x02000001,"The input file does not exist");
  }
  LoadMessage();
  try {
   inSoapMessage = true;
   // Every handler must be a TElXMLSOAPBaseSignatureHandler; any other type stops the loop with an
   // error.
   for (int index = 0; index <= (soapMessage.SignatureHandlerCount)-1; ++index) {
    handler = soapMessage[index];
    if (!(handler is TElXMLSOAPBaseSignatureHandler)) {
     sbx200jo.b(0x02000004,"Unsupported signature type");
    }
    ValidateSignature((handler as TElXMLSOAPBaseSignatureHandler));
    if (validationResult != ValidityValid) {
     allSignaturesValid = false;
    }
    // When the flag is set, every index is recorded whatever its result, growing the array by one
    // each time: three signatures give [0,1,2].
    if (removeSignatureIndexes) {
     int count = ((removedIndexes == null) ? (0) : ((removedIndexes).Length));
     removedIndexes = sbx200jo.a(removedIndexes,count + 1);
     removedIndexes[count] = index;
    }
   }
   // Removal happens only after all signatures are validated, so the indexes still match the
   // handlers they were taken from.
   if (((removedIndexes == null) ? (0) : ((removedIndexes).Length)) > 0) {
    RemoveSignatures(removedIndexes);
   }
   AfterSignaturesProcessed();
  } finally {
   inSoapMessage = false;
   AfterVerify();
  }
 }
 /// <summary>
 /// Finds the reference's position by object identity in the current handler, lets the sink adjust
 /// the matching references entry, then uses that entry to give the reference its data.
 /// </summary>
 protected void  HandleResolveReference(System.Object sender,string uri,TElXMLReference reference) { // Event
  if (signatureHandler == null) {
   return;
  }
  int referenceIndex = -1;
  for (int index = 0; index <= (signatureHandler.References.Count)-1; ++index) {
   if (ReferenceEquals(signatureHandler.References[index], reference)) {
    referenceIndex = index;
    break;
   }
  }
  // References not found in the handler, or beyond the copied list, are left for the library to
  // resolve and fire no event.
  if (referenceIndex < 0 || referenceIndex >= references.Count) {
   return;
  }
  if (eventSink != null) {
   eventSink.FireResolveReference(uri,referenceIndex);
  }
  if (referenceIndex >= references.Count) {
   return;
  }
  // This entry is read after FireResolveReference, so changes the sink made to it take effect.
  sbx200i7 target = references[referenceIndex];
  // A target element name takes priority over raw target data; the element is looked up with
  // sbx200ky.c in xmlDocument using namespaceMap, and a failed lookup leaves the reference
  // unchanged.
  if (!sbx200jo.y(target.TargetXMLElement)) {
   TElXMLDOMElement element = sbx200ky.c(xmlDocument,target.TargetXMLElement,namespaceMap);
   if (element != null) {
    reference.URINode = element;
   }
  }
  else if ((((target.TargetData == null) ? (0) : ((target.TargetData).Length)) > 0)) {
   reference.URIData = SBUtils.__Global.CloneArray(target.TargetData);
  }
 }
 public string dk() { // Get_InputFile_String
  string result = inputFile;
  return result;
 }
 public void p(string A_0) { // Set_InputFile_String
  inputFile = A_0;
 }
 public Stream dl() { // Get_InputStream_Stream
  Stream result = inputStream;
  return result;
 }
 public void c(Stream A_0) { // Set_InputStream_Stream
  inputStream = A_0;
 }
 public byte[] dm() { // Get_InputBytes_Bytes
  byte[] result = inputBytes;
  return result;
 }
 public void a(byte[] A_0) { // Set_InputBytes_Bytes
  inputBytes = sbx200jo.a(A_0);
 }
 public string dn() { // Get_Encoding_String
  string result = encoding;
  return result;
 }
 public void q(string A_0) { // Set_Encoding_String
  encoding = A_0;
 }
 public sbx200w @do() { // Get_SigningCertificate
  sbx200w result = signingCertificate;
  return result;
 }
 public int dp() { // Get_SignatureType_Integer
  int result;
  if ((signatureHandler is TElXMLWSSSignatureHandler)) {
   result = SoapSignatureTypeWss;
  }
  else {
   result = SoapSignatureTypeSoap;
  }
  return result;
 }
 /// <summary>
 /// Returns 0 when no signature has been processed yet; otherwise the verifier's method is mapped
 /// by sbx200ky.j.
 /// </summary>
 public int dq() { // Get_CanonicalizationMethod_Integer
  int result;
  if (signatureHandler != null && signatureHandler.Verifier != null) {
   result = sbx200ky.j(signatureHandler.Verifier.CanonicalizationMethod);
  }
  else {
   result = 0;
  }
  return result;
 }
 public string dr() { // Get_InclusiveNamespacesPrefixList_String
  string result;
  if (signatureHandler != null && signatureHandler.Verifier != null) {
   result = signatureHandler.Verifier.InclusiveNamespacesPrefixList;
  }
  else {
   result = "";
  }
  return result;
 }
 /// <summary>
 /// HMAC signatures get the hash from the digest tied to the MAC method; other signatures get it
 /// from the signature method and the signer certificate.
 /// </summary>
 public string ds() { // Get_HashAlgorithm_String
  string result;
  if (signatureHandler != null && signatureHandler.Verifier != null) {
   if (signatureHandler.Verifier.SignatureMethodType == HmacSignatureMethodType) {
    result = sbx200kj.d(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.GetDigestMethodFromMACMethod(signatureHandler.Verifier.MACMethod)));
   }
   else {
    result = sbx200kj.d(sbx200ky.a(signatureHandler.Verifier.SignatureMethod,signatureHandler.SignerCertificate));
   }
  }
  else {
   result = "";
  }
  return result;
 }
 public bool dt() { // Get_UsePSS_Boolean
  bool result;
  if (signatureHandler != null && signatureHandler.Verifier != null) {
   result = SBXMLSec.__Global.IsRSAPSSSignatureMethod(signatureHandler.Verifier.SignatureMethod);
  }
  else {
   result = false;
  }
  return result;
 }
 public bool du() { // Get_HMACSigningUsed_Boolean
  bool result;
  if (signatureHandler != null && signatureHandler.Verifier != null) {
   result = signatureHandler.Verifier.SignatureMethodType == HmacSignatureMethodType;
  }
  else {
   result = false;
  }
  return result;
 }
 public sbx200gd dv() { // Get_References
  sbx200gd result = references;
  return result;
 }
 public int dw() { // Get_SignatureValidationResult_Integer
  int result = validationResult;
  return result;
 }
 public bool dx() { // Get_AllSignaturesValid_Boolean
  bool result = allSignaturesValid;
  return result;
 }
 public int dy() { // Get_SignatureIndex_Integer
  int result = signatureIndex;
  return result;
 }
 public void g(int A_0) { // Set_SignatureIndex_Integer
  signatureIndex = A_0;
 }
 public sbx200ge dz() { // Get_XPathNamespaces_Dictionary
  sbx200ge result = xpathNamespaces;
  return result;
 }
 /// <summary>
 /// The property never holds the caller's object: a non-null value is passed to namespaceMap.c and
 /// the property then points at namespaceMap. Null empties namespaceMap and leaves the property
 /// null, while HandleResolveReference keeps using the empty map.
 /// </summary>
 public void a(sbx200ge A_0) { // Set_XPathNamespaces_Dictionary
  if (!ReferenceEquals(A_0, xpathNamespaces)) {
   if (A_0 != null) {
    namespaceMap.c(A_0);
    xpathNamespaces = namespaceMap;
   }
   else {
    namespaceMap.Clear();
    xpathNamespaces = null;
   }
  }
 }
 public string d0() { // Get_KeyName_String
  string result;
  if (signatureHandler != null) {
   result = signatureHandler.KeyName;
  }
  else {
   result = "";
  }
  return result;
 }
 public string d1() { // Get_SignatureID_String
  string result;
  if (signatureHandler != null && signatureHandler.Verifier != null && signatureHandler.Verifier.Signature != null) {
   result = signatureHandler.Verifier.Signature.ID;
  }
  else {
   result = "";
  }
  return result;
 }
 public string d2() { // Get_TempPath_String
  string result = tempPath;
  return result;
 }
 public void r(string A_0) { // Set_TempPath_String
  tempPath = A_0;
 }
 /// <summary>
 /// Serves the named configuration values listed here, matched without regard to case, through the
 /// class's api object; any other name is passed to the base class. Names such as KeyName and
 /// SignatureID reflect the last signature processed.
 /// </summary>
 protected override string cb(string A_0) { // configField
  string result;
  if ((SBStrUtils.__Global.StringEquals(A_0,"KeyName",true))) {
   result = ((sbx200kg.li)sbx200gk.pf.a).a(KeyName);
  }
  else if ((SBStrUtils.__Global.StringEquals(A_0,"SignatureID",true))) {
   result = ((sbx200kg.li)sbx200gk.pf.a).a(SignatureID);
  }
  else if ((SBStrUtils.__Global.StringEquals(A_0,"InclusiveNamespacesPrefixList",true))) {
   result = ((sbx200kg.li)sbx200gk.pf.a).a(InclusiveNamespacesPrefixList);
  }
  else if ((SBStrUtils.__Global.StringEquals(A_0,"TempPath",true))) {
   result = ((sbx200kg.li)sbx200gk.pf.a).a(TempPath);
  }
  else if ((SBStrUtils.__Global.StringEquals(A_0,"PSSUsed",true))) {
   result = ((sbx200kg.li)sbx200gk.pf.a).a(UsePSS);
  }
  else if ((SBStrUtils.__Global.StringEquals(A_0,"HMACSigningUsed",true))) {
   result = ((sbx200kg.li)sbx200gk.pf.a).a(du());
  }
  else if ((SBStrUtils.__Global.StringEquals(A_0,"HMACKey",true))) {
   // The HMAC key is given out as Base64 text.
   result = ((sbx200kg.li)sbx200gk.pf.a).a(SBXMLUtils.__Global.ConvertToBase64String(hmacKey));
  }
  else {
   result = base.cb(A_0);
  }
  return result;
 }
 /// <summary>
 /// Only TempPath and HMACKey can be set here; any other name is passed to the base class.
 /// </summary>
 protected override void  cc(string A_0,string A_1) { // setConfig
  if ((SBStrUtils.__Global.StringEquals(A_0,"TempPath",true))) {
   TempPath = sbx200gk.pf.a.b(A_1);
  }
  else if ((SBStrUtils.__Global.StringEquals(A_0,"HMACKey",true))) {
   // The text is converted through the api object, with sbx200jo.h() passed as the second
   // argument.
   hmacKey = ((sbx200kg.li)sbx200gk.pf.a).a(A_1,sbx200jo.h());
  }
  else {
   base.cc(A_0,A_1);
  }
 }
 [@sbx200ji()]
 protected string KeyName { // KeyName property
  get {
   string result = d0(); 
   return result;
  }
 }
 
 [@sbx200ji()]
 protected string SignatureID { // SignatureID property
  get {
   string result = d1(); 
   return result;
  }
 }
 
 [@sbx200ji()]
 protected string InclusiveNamespacesPrefixList { // InclusiveNamespacesPrefixList property
  get {
   string result = dr(); 
   return result;
  }
 }
 
 [@sbx200ji()]
 protected string TempPath { // TempPath property
  get {
   string result = d2(); 
   return result;
  }
  
  set {
   r(value);
  }
 }
 
 /// <summary>
 /// The owner is checked for an event sink first; xpathNamespaces starts out pointing at the same
 /// object as namespaceMap.
 /// </summary>
 public sbx200gk(object owner,object options):base(owner,options){
  SetEventSink(owner);
  inputFile = ""; // InputFile
  inputStream = null; // InputStream
  tempPath = ""; // TempPath
  encoding = ""; // Encoding
  signingCertificate = null; // SigningCertificate
  hmacKey = sbx200jo.h(); // HMACKey
  references = new sbx200gd(); // References
  namespaceMap = new sbx200ge(); // XPathNamespaces
  xpathNamespaces = namespaceMap; // XPathNamespaces
  validationResult = ValidityUnknown; // SignatureValidationResult
  allSignaturesValid = false; // AllSignaturesValid
  chainValidationWarning = false; // CertificateChainValidationWarning
  signatureIndex = 0; // SignatureIndex
  xmlDocument = new TElXMLDOMDocument();
  soapMessage = new TElXMLSOAPMessage(null);
  signatureHandler = null; // SignatureHandler
  inSoapMessage = false; // InSoapMessage
  removeSignatureIndexes = false; // IncludeSignatureIndexesToRemove
  sbx200k8.a().j();
  SBXMLSOAPSecurity.__Global.Initialize();
 }
 
 /// <summary>
 /// signatureHandler is only set to null, because it comes from soapMessage[index] and is not
 /// created here.
 /// </summary>
 public override void cj() { // Destroy
  System.Object __tmp0 = soapMessage; sbx200jo.a(ref __tmp0); soapMessage = ((TElXMLSOAPMessage)(__tmp0));
  System.Object __tmp1 = xmlDocument; sbx200jo.a(ref __tmp1); xmlDocument = ((TElXMLDOMDocument)(__tmp1));
  if (signingCertificate != null) {
   System.Object __tmp2 = signingCertificate; sbx200jo.a(ref __tmp2); signingCertificate = ((sbx200w)(__tmp2));
  }
  System.Object __tmp3 = references; sbx200jo.a(ref __tmp3); references = ((sbx200gd)(__tmp3));
  System.Object __tmp4 = namespaceMap; sbx200jo.a(ref __tmp4); namespaceMap = ((sbx200ge)(__tmp4));
  signatureHandler = null;
  base.cj();
 }
 
 public static void e() { // cbRegAll
  sbx200gk.b((sbx200t.lj)(sbx200gk.pf.a));
 }
 
 public static void c() { // cbUnregAll
  sbx200gk.a((sbx200t.lj)(sbx200gk.pf.a));
 }
 #region Methods
 
 /// <summary>
 /// Public entry point; all work is done in VerifyAll.
 /// </summary>
 [@sbx200jg("Verify")]
 public void d7() { // Verify
  VerifyAll();
 }
 #endregion
 
 #region Properties
 
 public string InputFile { // InputFile
  get {
   string result = dk(); 
   return result;
  }
  
  set {
   p(value);
  }
 }
 
 public Stream InputStream { // InputStream
  get {
   Stream result = dl(); 
   return result;
  }
  
  set {
   c(value);
  }
 }
 
 /// <summary>
 /// The setter passes the value through sbx200jo.a before storing it.
 /// </summary>
 public byte[] InputBytes { // InputBytes
  get {
   byte[] result = dm(); 
   return result;
  }
  
  set {
   a(value);
  }
 }
 
 public string Encoding { // Encoding
  get {
   string result = dn(); 
   return result;
  }
  
  set {
   q(value);
  }
 }
 
 public sbx200ge XPathNamespaces { // XPathNamespaces
  get {
   sbx200ge result = dz(); 
   return result;
  }
  
  set {
   a(value);
  }
 }
 
 public sbx200w SigningCertificate { // SigningCertificate
  get {
   sbx200w result = @do(); 
   return result;
  }
 }
 
 [@sbx200jl("SOAPSignatureType")]
 public int SignatureType { // SignatureType
  get {
   int result = dp(); 
   return result;
  }
 }
 
 [@sbx200jl("XMLCanonicalizationMethod")]
 public int CanonicalizationMethod { // CanonicalizationMethod
  get {
   int result = dq(); 
   return result;
  }
 }
 
 public string HashAlgorithm { // HashAlgorithm
  get {
   string result = ds(); 
   return result;
  }
 }
 
 public bool UsePSS { // UsePSS
  get {
   bool result = dt(); 
   return result;
  }
 }
 
 public sbx200gd References { // References
  get {
   sbx200gd result = dv(); 
   return result;
  }
 }
 
 [@sbx200jl("XMLSignatureValidity")]
 public int SignatureValidationResult { // SignatureValidationResult
  get {
   int result = dw(); 
   return result;
  }
 }
 
 public bool AllSignaturesValid { // AllSignaturesValid
  get {
   bool result = dx(); 
   return result;
  }
 }
 
 public int SignatureIndex { // SignatureIndex
  get {
   int result = dy(); 
   return result;
  }
  
  set {
   g(value);
  }
 }
 
 #endregion
 
 #region Events
 
 [@sbx200jj("SignatureFound")]
 public event sbx200u5 OnSignatureFound {
  add {
   signatureFoundHandler = ((sbx200u5)(System.Delegate.Combine(signatureFoundHandler, value))); 
  }
  
  remove {
   signatureFoundHandler = ((sbx200u5)(System.Delegate.Remove(signatureFoundHandler, value))); 
  }
  
 }
 
 [@sbx200jj("SignatureValidated")]
 public event sbx200u6 OnSignatureValidated {
  add {
   signatureValidatedHandler = ((sbx200u6)(System.Delegate.Combine(signatureValidatedHandler, value))); 
  }
  
  remove {
   signatureValidatedHandler = ((sbx200u6)(System.Delegate.Remove(signatureValidatedHandler, value))); 
  }
  
 }
 
 [@sbx200jj("ResolveReference")]
 public event sbx200u7 OnResolveReference {
  add {
   resolveReferenceHandler = ((sbx200u7)(System.Delegate.Combine(resolveReferenceHandler, value))); 
  }
  
  remove {
   resolveReferenceHandler = ((sbx200u7)(System.Delegate.Remove(resolveReferenceHandler, value))); 
  }
  
 }
 
 [@sbx200jj("ReferenceValidated")]
 public event sbx200vb OnReferenceValidated {
  add {
   referenceValidatedHandler = ((sbx200vb)(System.Delegate.Combine(referenceValidatedHandler, value))); 
  }
  
  remove {
   referenceValidatedHandler = ((sbx200vb)(System.Delegate.Remove(referenceValidatedHandler, value))); 
  }
  
 }
 
 #endregion
 public override sbx200t.lj cd() { // GetRegApi
  return (sbx200gk.pf.a);
 }
 
 public static void b(sbx200t.lj A_0) { // RegApi_RegisterClass
  sbx200t.b(A_0);
 }
 
 public static void a(sbx200t.lj A_0) { // RegApi_UnregisterClass
  sbx200t.a(A_0);
 }
 
 
 #region api_ctrl impl
 /// <summary>
 /// Class API object: it reports the class type, creates instances and registers or unregisters the
 /// class; the static e and c methods and cd all use its single instance.
 /// </summary>
 public class pf:sbx200kg.li{
  public static readonly sbx200gk.pf a;
  protected pf() { // Create_api_ctrl
  }
  public override System.Type ce() { // GetClassType
   return (typeof(sbx200gk));
  }
  
  public override object cf(object A_0,object A_1) { // CreateControl
   return (new sbx200gk(A_0,A_1));
  }
  
  public override void cg() { // RegisterClass
   sbx200gk.b((this));
  }
  
  public override void ch() { // UnregisterClass
   sbx200gk.a((this));
  }
  
  /// <summary>
  /// Creates the single instance that every registration call and cd share.
  /// </summary>
  static pf() {
   a = new sbx200gk.pf();
  }
 }
 #endregion // api_ctrl impl
 
}
}
