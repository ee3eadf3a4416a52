/*
 * Parses an incoming SAML message and exposes its header, its query or response details, and its
 * assertions as properties. The message can be raw XML, or wrapped in a redirect, POST or SOAP
 * binding when UseBinding is set. b(string) is the entry point, and a(Stream), a(Byte[]) and
 * c(string) all lead into it. It rebuilds the encryption and signature handlers, detects the
 * binding, loads the XML document, then hands the root element to ReadMessageHeader and
 * ReadMessage, which fill the holder object for each message kind. Assertions from a Response or
 * from AuthzDecisionQuery evidence go into a list, and b(int) or a(int, int) pins one of them into
 * the pinned* fields through PinAssertion and ReadAssertion.
 */
using System;
using System.IO;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;
using SBXMLSAMLBind;
using SBXMLCore;
using SBX509;
using SBCertValidator;
using SBLists;

namespace nsoftware.IPWorksSSL
{
  /// <summary>
  /// Holds the state of one parsed message at a time. Each b(string) call resets the input type,
  /// assertion list, handlers and document before parsing. Options such as validateSignatures,
  /// useBinding and the certificates carry over from one call to the next.
  /// </summary>
  public class sbx200e9 : sbx200fa
  {
    /// <summary>
    /// Set only when the constructor's owner is an sbx200e8. It stays null otherwise, and the
    /// signature event handlers then do nothing.
    /// </summary>
    protected sbx200e8 ownerComponent;
    /// <summary>
    /// Shared by parsing and the public validation properties. Trust lists and revocation options
    /// set through the accessors are read from it when the signature handler is built. Chain
    /// results from message-level signatures are written back into it.
    /// </summary>
    protected sbx200kx certValidation;
    protected string inputData;
    protected Stream inputStream;
    /// <summary>
    /// Set by b(string). With a binding detected, these hold the detected content, the converted
    /// data type and the decoded payload bytes. Without a binding they are empty, 0 and the UTF-8
    /// bytes of the raw input.
    /// </summary>
    protected string bindingContent;
    protected int dataType;
    protected Byte[] messageBytes;
    protected TElXMLDOMDocument document;
    protected TElSAMLElement samlElement;
    /// <summary>
    /// Assertions from the last Response or evidence element, filled by ReadAssertionList. It is
    /// null after a new b(string) call until such an element is read, so the pinning methods check
    /// assertionCount before indexing.
    /// </summary>
    protected ArrayList assertions;
    /// <summary>
    /// Recreated on every b(string) call and passed to every reader of IDs, attributes and
    /// encrypted assertions. The decryptionCertificate set at parse time therefore applies both
    /// during parsing and during later pinning.
    /// </summary>
    protected TElSAMLSecurityHandler encryptionHandler;
    /// <summary>
    /// Created only when validateSignatures is true, and attached to the SAML element for its
    /// second load.
    /// </summary>
    protected TElSAMLSecurityHandler signatureHandler;
    protected string inResponseTo;
    protected string destination;
    protected string inputTypeString;
    protected int inputType;
    /// <summary>
    /// Each collection here and its ...List partner are the same object, assigned together in the
    /// constructor. The public accessors return the List field, so whatever the readers add to the
    /// working field is visible through it.
    /// </summary>
    protected sbx200fo subjectConfirmations;
    protected sbx200fo subjectConfirmationsList;
    protected sbx200s5 issuer;
    protected sbx200w signingCertificate;
    protected sbx200fk manageNameIDRequest;
    protected sbx200fo pinnedSubjectConfirmations;
    protected sbx200fo pinnedSubjectConfirmationsList;
    protected sbx200s5 pinnedSubjectID;
    protected string issueInstant;
    protected sbx200fg pinnedConditions;
    protected sbx200fg pinnedConditionsList;
    protected sbx200s5 subjectID;
    protected sbx200fc assertionIDRequest;
    protected string consent;
    protected string version;
    protected sbx200fd attrQueryAttributes;
    protected sbx200fd attrQueryAttributesList;
    protected sbx200fn pinnedStatements;
    protected sbx200fn pinnedStatementsList;
    protected sbx200fg authnRequestConditions;
    protected sbx200fg authnRequestConditionsList;
    protected sbx200fj logoutRequest;
    protected string messageID;
    protected bool validateSignatures;
    protected sbx200fe authnQuery;
    protected string artifactResolveQuery;
    /// <summary>
    /// Converted binding code of the last message, set through sbx200ss.c, or 0 when useBinding is
    /// off.
    /// </summary>
    protected int binding;
    protected sbx200fl nameIDMappingRequest;
    protected bool signed;
    protected sbx200fi authzDecisionQuery;
    /// <summary>
    /// Filled only on the artifact path of b(string) when a binding yields an artifact.
    /// </summary>
    protected sbx200fb artifact;
    protected sbx200fr response;
    protected sbx200ff authnRequest;
    protected sbx200fm pinnedAssertionInfo;
    /// <summary>
    /// Upper bound for pinning indices; it is reset to 0 at the start of every b(string) call.
    /// </summary>
    protected int assertionCount;
    protected sbx200w decryptionCertificate;
    protected sbx200fd pinnedAttributes;
    protected sbx200fd pinnedAttributesList;
    protected sbx200s5 pinnedIssuer;
    protected sbx200fh scopingIDPList;
    protected sbx200fh scopingIDPListEntries;
    protected bool useBinding;
    protected sbx200w redirectBindingCertificate;
    /// <summary>
    /// redirectBinding and postBinding hold caller options that are read before decoding
    /// (VerifySignatures, Mode). They also receive values copied back after decoding (URL,
    /// RelayState and the rest).
    /// </summary>
    protected sbx200fq redirectBinding;
    protected sbx200fp postBinding;
    /// <summary>
    /// Message-level result from ConvertSignatureValidity. It starts at 0 and is updated only when
    /// the parsed element carries a handler.
    /// </summary>
    protected int signatureValidationResult;
    protected DateTime validationMoment;

    /// <summary>
    /// Maps the library's signature validity to the integer codes this class exposes: valid is 0,
    /// unknown 1, corrupted 2, signer not found 3, failure 4 and reference corrupted 5. Any other
    /// value falls to the default and is reported as 1, the same as unknown.
    /// </summary>
    protected int ConvertSignatureValidity(TSBSAMLXMLSignatureValidity validity)
    {
      int result;
      switch (validity)
      {
        case TSBSAMLXMLSignatureValidity.ssvUnknown:
        {
          result = 1;
          break;
        }
        case TSBSAMLXMLSignatureValidity.ssvValid:
        {
          result = 0;
          break;
        }
        case TSBSAMLXMLSignatureValidity.ssvCorrupted:
        {
          result = 2;
          break;
        }
        case TSBSAMLXMLSignatureValidity.ssvSignerNotFound:
        {
          result = 3;
          break;
        }
        case TSBSAMLXMLSignatureValidity.ssvFailure:
        {
          result = 4;
          break;
        }
        case TSBSAMLXMLSignatureValidity.ssvReferenceCorrupted:
        {
          result = 5;
          break;
        }
        default:
        {
          result = 1;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Fills a subject ID holder and a confirmation list from a SAML subject element. Both targets
    /// are reset at the start, so a null subject leaves an empty confirmation list rather than
    /// entries from an earlier message. It serves both the message-level subject and the pinned
    /// assertion's subject.
    /// </summary>
    protected void ReadSubject(TElSAMLSubjectElement subject, sbx200s5 targetSubjectID, sbx200fo targetConfirmations)
    {
      targetSubjectID.c();
      targetConfirmations.Clear();
      if (subject != null)
      {
        targetSubjectID.a(subject.ID, encryptionHandler);
        int count = subject.SubjectConfirmationCount;
        for (int index = 0; index < count; index++)
        {
          // Each confirmation is built, filled through encryptionHandler and added in subject
          // index order. The finally passes the local reference to sbx200jo.a and writes back
          // whatever that call leaves, also when filling throws.
          sbx200iy confirmation = null;
          try
          {
            confirmation = new sbx200iy();
            confirmation.a(subject[index], encryptionHandler);
            targetConfirmations.Add(confirmation);
          }
          finally
          {
            object released = confirmation;
            sbx200jo.a(ref released);
            confirmation = (sbx200iy)released;
          }
        }
      }
    }

    /// <summary>
    /// Accepts only a Response or an Evidence element; anything else throws error 30408709. The
    /// count is cached in assertionCount, which the pinning methods use as their bound. For
    /// example, a Response with three assertions allows indices 0 to 2.
    /// </summary>
    protected void ReadAssertionList(TElSAMLElement element)
    {
      if (element is TElSAMLResponseElement)
      {
        assertions = (element as TElSAMLResponseElement).GetAssertions();
      }
      else if (element is TElSAMLEvidenceElement)
      {
        assertions = (element as TElSAMLEvidenceElement).GetAssertions();
      }
      else
      {
        throw new sbx200n(30408709, "Invalid input data");
      }

      assertionCount = assertions.Count;
    }

    /// <summary>
    /// Copies one assertion's data into the pinned* fields. It is reached only through
    /// PinAssertion, which resets those fields first.
    /// </summary>
    protected void ReadAssertion(TElSAMLAssertionElement assertion)
    {
      pinnedAssertionInfo.Signed = assertion.Signed;
      // When the assertion has its own handler, its signature and chain results go into
      // pinnedAssertionInfo, not certValidation, so the message-level chain results stay as they
      // were. The signer certificate, however, goes through a(TElX509Certificate) into the same
      // signingCertificate field that the message uses.
      if (assertion.Handler != null)
      {
        TElSAMLSignatureHandler handler = assertion.Handler as TElSAMLSignatureHandler;
        pinnedAssertionInfo.SignatureValidationResult = ConvertSignatureValidity(handler.ValidateSignatureDetailedResult);
        pinnedAssertionInfo.ChainValidationResult = sbx200kj.a(handler.CertValidity);
        pinnedAssertionInfo.ChainValidationDetails = sbx200kj.q(handler.CertValidityReason);
        pinnedAssertionInfo.ValidationLog = handler.ValidationLog;
        a(handler.Certificate);
      }

      pinnedAssertionInfo.Version = assertion.Version;
      pinnedAssertionInfo.ID = assertion.ID;
      pinnedAssertionInfo.IssueInstant = sbx200jo.d(assertion.IssueInstant);
      // Conditions is optional, so the condition times are read only when it is present.
      if (assertion.Conditions != null)
      {
        pinnedAssertionInfo.ConditionsNotBefore = sbx200jo.d(assertion.Conditions.NotBefore);
        pinnedAssertionInfo.ConditionsNotOnOrAfter = sbx200jo.d(assertion.Conditions.NotOnOrAfter);
      }
      // Issuer and subject are read through encryptionHandler, so encrypted identifiers use the
      // decryption certificate.
      pinnedIssuer.a((TElSAMLID)(assertion.Issuer), encryptionHandler);
      ReadSubject(assertion.Subject, pinnedSubjectID, pinnedSubjectConfirmations);
      // ReadConditions resets pinnedConditions itself and leaves it empty when Conditions is
      // absent.
      ReadConditions(assertion.Conditions, pinnedConditions);
      // Set to 0 first so an assertion without Advice reports none. This count is the upper bound
      // for adviceIndex in a(int, int).
      pinnedAssertionInfo.AdviceAssertionCount = 0;
      if (assertion.Advice != null)
      {
        pinnedAssertionInfo.AdviceAssertionCount = assertion.Advice.AssertionCount;
      }

      // Statements are added in order. Each attribute of an attribute statement (StatementType 1)
      // is also added to pinnedAttributes, tagged with its statement index, so the attributes of
      // all statements share one flat list.
      int statementCount = assertion.StatementCount;
      for (int statementIndex = 0; statementIndex < statementCount; statementIndex++)
      {
        sbx200ix statementInfo = null;
        try
        {
          statementInfo = new sbx200ix();
          TElSAMLStatementAbstractType statement = assertion[statementIndex];
          statementInfo.a(statement, encryptionHandler);
          if (statementInfo.StatementType == 1)
          {
            TElSAMLAttributeStatementElement attributeStatement = statement as TElSAMLAttributeStatementElement;
            // Attributes collects attribute names, each followed by \r\n; for example, names mail
            // and cn give mail\r\ncn\r\n.
            statementInfo.Attributes = "";
            int attributeCount = attributeStatement.AttributeCount;
            for (int attributeIndex = 0; attributeIndex < attributeCount; attributeIndex++)
            {
              TElSAMLAttributeElement attribute = attributeStatement[attributeIndex] as TElSAMLAttributeElement;
              sbx200in attributeInfo = null;
              try
              {
                attributeInfo = new sbx200in();
                attributeInfo.StatementIndex = statementIndex;
                attributeInfo.a(attribute, encryptionHandler);
                pinnedAttributes.Add(attributeInfo);
                statementInfo.Attributes = statementInfo.Attributes + attributeInfo.Name + "\r\n";
              }
              finally
              {
                object released = attributeInfo;
                sbx200jo.a(ref released);
                attributeInfo = (sbx200in)released;
              }
            }
          }
          // Added after its attributes, whatever its statement type.
          pinnedStatements.Add(statementInfo);
        }
        finally
        {
          object released = statementInfo;
          sbx200jo.a(ref released);
          statementInfo = (sbx200ix)released;
        }
      }
    }

    /// <summary>
    /// Rebuilds target from the IDP entries in index order; a null list leaves target empty. It is
    /// called for AuthnRequest scoping only when a Scoping element exists.
    /// </summary>
    protected void ReadIDPList(TElSAMLIDPListElement idpList, sbx200fh target)
    {
      target.Clear();
      if (idpList == null)
      {
        return;
      }

      int count = idpList.IDPEntryCount;
      for (int index = 0; index < count; index++)
      {
        sbx200ir entry = null;
        try
        {
          entry = new sbx200ir();
          entry.a(idpList[index]);
          target.Add(entry);
        }
        finally
        {
          object released = entry;
          sbx200jo.a(ref released);
          entry = (sbx200ir)released;
        }
      }
    }

    /// <summary>
    /// Rebuilds target from the condition elements in index order; null conditions leave it empty.
    /// Both the pinned assertion reader and the AuthnRequest reader use it.
    /// </summary>
    protected void ReadConditions(TElSAMLConditionsElement conditions, sbx200fg target)
    {
      target.Clear();
      if (conditions == null)
      {
        return;
      }

      int count = conditions.ConditionCount;
      for (int index = 0; index < count; index++)
      {
        sbx200iq condition = null;
        try
        {
          condition = new sbx200iq();
          condition.a(conditions[index]);
          target.Add(condition);
        }
        finally
        {
          object released = condition;
          sbx200jo.a(ref released);
          condition = (sbx200iq)released;
        }
      }
    }

    /// <summary>
    /// Reads only the common header: signed flag, consent, destination, ID, issue instant, version,
    /// issuer, and InResponseTo for responses. b(string) calls it after loading the element with no
    /// handler, so these fields are filled before the signature handler is attached. An element
    /// that is neither a request nor a status response throws 30408709.
    /// </summary>
    protected void ReadMessageHeader(TElSAMLElement element)
    {
      if (element is TElSAMLRequestAbstractType)
      {
        TElSAMLRequestAbstractType request = element as TElSAMLRequestAbstractType;
        signed = request.Signed;
        consent = request.Consent;
        destination = request.Destination;
        messageID = request.ID;
        issueInstant = sbx200jo.d(request.IssueInstant);
        version = request.Version;
        issuer.a((TElSAMLID)request.Issuer, encryptionHandler);
      }
      else if (element is TElSAMLStatusResponseType)
      {
        TElSAMLStatusResponseType statusResponse = element as TElSAMLStatusResponseType;
        signed = statusResponse.Signed;
        consent = statusResponse.Consent;
        destination = statusResponse.Destination;
        messageID = statusResponse.ID;
        issueInstant = sbx200jo.d(statusResponse.IssueInstant);
        version = statusResponse.Version;
        inResponseTo = statusResponse.InResponseTo;
        issuer.a((TElSAMLID)statusResponse.Issuer, encryptionHandler);
      }
      else
      {
        throw new sbx200n(30408709, "Invalid input data");
      }
    }

    /// <summary>
    /// Second pass over the element loaded with the signature handler. It re-reads the header,
    /// records signature and chain results, and then dispatches on the concrete element type.
    /// inputType becomes 1 to 10 for requests and 11 for any status response. The type tests run in
    /// order and the first match wins, so a new request type has to be tested before any base type
    /// it derives from.
    /// </summary>
    protected void ReadMessage(TElSAMLElement element)
    {
      if (element is TElSAMLRequestAbstractType)
      {
        TElSAMLRequestAbstractType request = element as TElSAMLRequestAbstractType;
        signed = request.Signed;
        // b(string) attaches a handler only when validateSignatures is on. Without one, these
        // results and signingCertificate are not updated by this call.
        if (request.Handler != null)
        {
          TElSAMLSignatureHandler handler = request.Handler as TElSAMLSignatureHandler;
          signatureValidationResult = ConvertSignatureValidity(handler.ValidateSignatureDetailedResult);
          certValidation.ChainValidationResult = sbx200kj.a(handler.CertValidity);
          certValidation.ChainValidationDetails = sbx200kj.q(handler.CertValidityReason);
          certValidation.ValidationLog = handler.ValidationLog;
          a(handler.Certificate);
        }

        consent = request.Consent;
        destination = request.Destination;
        messageID = request.ID;
        issueInstant = sbx200jo.d(request.IssueInstant);
        version = request.Version;
        issuer.a((TElSAMLID)request.Issuer, encryptionHandler);
        if (element is TElSAMLAssertionIDRequestElement)
        {
          inputType = 1;
          assertionIDRequest.a(element as TElSAMLAssertionIDRequestElement);
        }
        else if (element is TElSAMLSubjectQueryElement)
        {
          inputType = 2;
          ReadSubject((element as TElSAMLSubjectQueryElement).Subject, subjectID, subjectConfirmations);
        }
        else if (element is TElSAMLAuthnQueryElement)
        {
          inputType = 3;
          TElSAMLAuthnQueryElement query = element as TElSAMLAuthnQueryElement;
          ReadSubject(query.Subject, subjectID, subjectConfirmations);
          authnQuery.a(query);
        }
        else if (element is TElSAMLAttributeQueryElement)
        {
          inputType = 4;
          TElSAMLAttributeQueryElement query = element as TElSAMLAttributeQueryElement;
          ReadSubject(query.Subject, subjectID, subjectConfirmations);
          // Cleared first so attributes from an earlier query do not remain. Each requested
          // attribute is read through encryptionHandler and added in order.
          attrQueryAttributes.Clear();
          int count = query.AttributeCount;
          for (int index = 0; index < count; index++)
          {
            sbx200in attributeInfo = new sbx200in();
            try
            {
              attributeInfo.a(query[index], encryptionHandler);
              attrQueryAttributes.Add(attributeInfo);
            }
            finally
            {
              object released = attributeInfo;
              sbx200jo.a(ref released);
              attributeInfo = (sbx200in)released;
            }
          }
        }
        else if (element is TElSAMLAuthzDecisionQueryElement)
        {
          inputType = 5;
          TElSAMLAuthzDecisionQueryElement query = element as TElSAMLAuthzDecisionQueryElement;
          ReadSubject(query.Subject, subjectID, subjectConfirmations);
          authzDecisionQuery.a(query);
          // Evidence is optional. When present, its assertions become the list that b(int) pins
          // from, as for a Response.
          if (query.Evidence != null)
          {
            ReadAssertionList(query.Evidence);
          }
        }
        else if (element is TElSAMLAuthnRequestElement)
        {
          inputType = 6;
          TElSAMLAuthnRequestElement authnRequestElement = element as TElSAMLAuthnRequestElement;
          ReadSubject(authnRequestElement.Subject, subjectID, subjectConfirmations);
          ReadConditions(authnRequestElement.Conditions, authnRequestConditions);
          if (authnRequestElement.Scoping != null)
          {
            ReadIDPList(authnRequestElement.Scoping.IDPList, scopingIDPList);
          }

          authnRequest.a(authnRequestElement);
        }
        else if (element is TElSAMLManageNameIDRequestElement)
        {
          inputType = 7;
          manageNameIDRequest.a(element as TElSAMLManageNameIDRequestElement, encryptionHandler);
        }
        else if (element is TElSAMLLogoutRequestElement)
        {
          inputType = 8;
          logoutRequest.a(element as TElSAMLLogoutRequestElement, encryptionHandler);
        }
        else if (element is TElSAMLNameIDMappingRequestElement)
        {
          inputType = 9;
          nameIDMappingRequest.a(element as TElSAMLNameIDMappingRequestElement, encryptionHandler);
        }
        else if (element is TElSAMLArtifactResolveElement)
        {
          inputType = 10;
          // Only the artifact string is kept here.
          artifactResolveQuery = (element as TElSAMLArtifactResolveElement).Artifact;
        }
        else
        {
          throw new sbx200n(30408709, "Invalid input data");
        }
      }
      else if (element is TElSAMLStatusResponseType)
      {
        // Every status response kind, including LogoutResponse and ArtifactResponse, shares
        // inputType 11. The concrete kind is shown by InputTypeString.
        inputType = 11;
        TElSAMLStatusResponseType statusResponse = element as TElSAMLStatusResponseType;
        signed = statusResponse.Signed;
        if (statusResponse.Handler != null)
        {
          TElSAMLSignatureHandler handler = statusResponse.Handler as TElSAMLSignatureHandler;
          signatureValidationResult = ConvertSignatureValidity(handler.ValidateSignatureDetailedResult);
          certValidation.ChainValidationResult = sbx200kj.a(handler.CertValidity);
          certValidation.ChainValidationDetails = sbx200kj.q(handler.CertValidityReason);
          certValidation.ValidationLog = handler.ValidationLog;
          a(handler.Certificate);
        }

        consent = statusResponse.Consent;
        destination = statusResponse.Destination;
        messageID = statusResponse.ID;
        issueInstant = sbx200jo.d(statusResponse.IssueInstant);
        version = statusResponse.Version;
        inResponseTo = statusResponse.InResponseTo;
        issuer.a((TElSAMLID)statusResponse.Issuer, encryptionHandler);
        response.a(statusResponse, encryptionHandler);
        // Only a full Response carries assertions. For other status responses, assertions stays
        // null and assertionCount stays 0 from the reset in b(string), so pinning throws 30408710.
        if (element is TElSAMLResponseElement)
        {
          ReadAssertionList(element);
        }
      }
      else
      {
        throw new sbx200n(30408709, "Invalid input data");
      }
    }

    /// <summary>
    /// Makes one assertion the current pinned assertion. All pinned fields are reset first, so
    /// values from an earlier pinned assertion do not mix with the new one. AssertionType becomes 0
    /// for an ID reference, 1 for a URI reference, 2 for a plain assertion and 3 for one decrypted
    /// here.
    /// </summary>
    protected void PinAssertion(TElSAMLAssertionType assertion)
    {
      pinnedAssertionInfo.c();
      pinnedIssuer.c();
      pinnedSubjectID.c();
      pinnedSubjectConfirmations.Clear();
      pinnedConditions.Clear();
      pinnedStatements.Clear();
      pinnedAttributes.Clear();
      // An encrypted assertion keeps its encrypted text in EncryptedContent. It is then decrypted
      // in place through encryptionHandler, which carries decryptionCertificate if one was set.
      if (assertion is TElSAMLEncryptedAssertionElement)
      {
        pinnedAssertionInfo.EncryptedContent = (assertion as TElSAMLEncryptedAssertionElement).EncryptedElement.TextValue;
        (assertion as TElSAMLEncryptedAssertionElement).EncryptedElement.Handler = encryptionHandler;
        (assertion as TElSAMLEncryptedAssertionElement).Decrypt();
      }

      if (assertion is TElSAMLAssertionIDRefElement)
      {
        pinnedAssertionInfo.AssertionType = 0;
        pinnedAssertionInfo.IDRef = (assertion as TElSAMLAssertionIDRefElement).Value;
      }
      else if (assertion is TElSAMLAssertionURIRefElement)
      {
        pinnedAssertionInfo.AssertionType = 1;
        pinnedAssertionInfo.URIRef = (assertion as TElSAMLAssertionURIRefElement).Value;
      }
      else if (assertion is TElSAMLAssertionElement)
      {
        // Tested inside the assertion branch so a decrypted assertion is told apart from a plain
        // one before both are read the same way.
        if (assertion is TElSAMLEncryptedAssertionElement)
        {
          pinnedAssertionInfo.AssertionType = 3;
        }
        else
        {
          pinnedAssertionInfo.AssertionType = 2;
        }

        ReadAssertion(assertion as TElSAMLAssertionElement);
      }
    }

    /// <summary>
    /// Paired with EndValidation in b(string). The order there is BeginValidation, then building
    /// the handlers, then loading the document, then EndValidation in the finally around the load.
    /// </summary>
    protected void BeginValidation()
    {
      certValidation.cf();
    }

    protected void EndValidation()
    {
      certValidation.cn();
    }

    /// <summary>
    /// Wired to OnValidatorPrepared. Each validator the signature handler prepares is handed to
    /// certValidation.a and then to CertValidatorTuner.a. HandleValidatorFinished later hands it to
    /// CertValidatorTuner.b, so the tuner sees every validator both before and after it runs.
    /// </summary>
    protected void HandleValidatorPrepared(object sender, ref TElX509CertificateValidator validator, TElX509Certificate certificate)
    {
      certValidation.a(validator);
      certValidation.CertValidatorTuner.a(validator);
    }

    protected void HandleValidatorFinished(object sender, TElX509CertificateValidator validator, TElX509Certificate certificate, TSBCertificateValidity validity, int reason)
    {
      certValidation.CertValidatorTuner.b(validator);
    }

    /// <summary>
    /// Lets the owner decide, for each signature, whether to validate the signature and the chain.
    /// The ref flags go to FireSignatureFound as arrays, and the arrays are then read back into the
    /// ref parameters, so changes made by the owner reach the signature handler. With no owner, the
    /// flags pass through unchanged.
    /// </summary>
    protected void HandleSignatureFound(object sender, string issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, bool certFound, ref bool validateSignature, ref bool validateChain)
    {
      if (ownerComponent != null)
      {
        bool[] validateSignatureRef = sbx200jo.b(validateSignature);
        bool[] validateChainRef = sbx200jo.b(validateChain);
        ownerComponent.FireSignatureFound(issuerRDN, serialNumber, subjectKeyID, certFound, validateSignatureRef, validateChainRef);
        validateSignature = sbx200jo.a(validateSignatureRef);
        validateChain = sbx200jo.a(validateChainRef);
      }
    }

    /// <summary>
    /// Forwards each signature result to the owner; without an owner, nothing is raised.
    /// </summary>
    protected void HandleSignatureValidated(object sender, string issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, int validationResult)
    {
      if (ownerComponent != null)
      {
        ownerComponent.FireSignatureValidated(issuerRDN, serialNumber, subjectKeyID, validationResult);
      }
    }

    /// <summary>
    /// Accessors for the state filled by b(string) and the pinning methods; the named properties
    /// below call them. Collection accessors return the ...List aliases, which are the same objects
    /// as the working collections.
    /// </summary>
    public sbx200fo f()
    {
      return subjectConfirmationsList;
    }

    /// <summary>
    /// The string comes from ToString on the sbx200s5 holder filled by ReadSubject.
    /// </summary>
    public string g()
    {
      return subjectID.ToString();
    }

    public string h()
    {
      return inResponseTo;
    }

    public string j()
    {
      return destination;
    }

    public string k()
    {
      return inputTypeString;
    }

    public string m()
    {
      return issuer.ToString();
    }

    public sbx200w n()
    {
      return signingCertificate;
    }

    public sbx200fk o()
    {
      return manageNameIDRequest;
    }

    public sbx200fo p()
    {
      return pinnedSubjectConfirmationsList;
    }

    public string r()
    {
      return pinnedSubjectID.ToString();
    }

    public string s()
    {
      return issueInstant;
    }

    public sbx200fg t()
    {
      return pinnedConditionsList;
    }

    public sbx200fc u()
    {
      return assertionIDRequest;
    }

    public string v()
    {
      return consent;
    }

    public string w()
    {
      return version;
    }

    public sbx200fd x()
    {
      return attrQueryAttributesList;
    }

    public sbx200fn y()
    {
      return pinnedStatementsList;
    }

    public sbx200fg z()
    {
      return authnRequestConditionsList;
    }

    public sbx200fj aa()
    {
      return logoutRequest;
    }

    public string ab()
    {
      return messageID;
    }

    public bool ac()
    {
      return validateSignatures;
    }

    public sbx200fe ad()
    {
      return authnQuery;
    }

    public string ae()
    {
      return artifactResolveQuery;
    }

    public int af()
    {
      return binding;
    }

    public sbx200fl ag()
    {
      return nameIDMappingRequest;
    }

    public bool ah()
    {
      return signed;
    }

    public sbx200fi ai()
    {
      return authzDecisionQuery;
    }

    public sbx200fb aj()
    {
      return artifact;
    }

    public sbx200fr al()
    {
      return response;
    }

    public sbx200ff am()
    {
      return authnRequest;
    }

    public sbx200fm ao()
    {
      return pinnedAssertionInfo;
    }

    public int @as()
    {
      return assertionCount;
    }

    public sbx200w at()
    {
      return decryptionCertificate;
    }

    public sbx200fd au()
    {
      return pinnedAttributesList;
    }

    public string av()
    {
      return pinnedIssuer.ToString();
    }

    public sbx200fh aw()
    {
      return scopingIDPListEntries;
    }

    public bool ax()
    {
      return useBinding;
    }

    public sbx200w ay()
    {
      return redirectBindingCertificate;
    }

    public sbx200fq az()
    {
      return redirectBinding;
    }

    public sbx200fp a0()
    {
      return postBinding;
    }

    public int a1()
    {
      return inputType;
    }

    /// <summary>
    /// Chain results are read from certValidation rather than stored here. They reflect the last
    /// message-level signature, while pinned assertion results live in PinnedAssertionInfo.
    /// </summary>
    public int a2()
    {
      return certValidation.ChainValidationResult;
    }

    public int a3()
    {
      return certValidation.ChainValidationDetails;
    }

    public int a6()
    {
      return signatureValidationResult;
    }

    public string a7()
    {
      return certValidation.ValidationLog;
    }

    public sbx200ae a9()
    {
      return certValidation.Proxy;
    }

    public sbx200af bb()
    {
      return certValidation.SocketSettings;
    }

    public sbx200ag bc()
    {
      return certValidation.TLSSettings;
    }

    /// <summary>
    /// The certificate lists and the CRL and OCSP stores live on certValidation. b(string) hands
    /// certValidation.NativeKnownCertificates to each new signature handler, so a change made here
    /// takes effect at the next parse.
    /// </summary>
    public sbx200u bd()
    {
      return certValidation.TrustedCertificates;
    }

    public void a(sbx200u value)
    {
      certValidation.TrustedCertificates = value;
    }

    public sbx200u be()
    {
      return certValidation.KnownCertificates;
    }

    public void b(sbx200u value)
    {
      certValidation.KnownCertificates = value;
    }

    public sbx200u bg()
    {
      return certValidation.BlockedCertificates;
    }

    public void c(sbx200u value)
    {
      certValidation.BlockedCertificates = value;
    }

    public sbx200ac bo()
    {
      return certValidation.KnownCRLs;
    }

    public void a(sbx200ac value)
    {
      certValidation.KnownCRLs = value;
    }

    public sbx200ad bp()
    {
      return certValidation.KnownOCSPs;
    }

    public void a(sbx200ad value)
    {
      certValidation.KnownOCSPs = value;
    }

    /// <summary>
    /// validationMoment is held as a DateTime and converted to and from a string with sbx200jo
    /// helpers. b(string) passes it to the handler only when sbx200jo.e returns false for it.
    /// </summary>
    public string bq()
    {
      return sbx200jo.d(validationMoment);
    }

    /// <summary>
    /// This string overload sets the validation moment, while b(string) parses a message and
    /// c(string) loads a file. The property setters depend on these overloads being told apart by
    /// parameter type.
    /// </summary>
    public void a(string value)
    {
      validationMoment = sbx200jo.w(value);
    }

    public int br()
    {
      return certValidation.RevocationCheck;
    }

    public void a(int value)
    {
      certValidation.RevocationCheck = value;
    }

    /// <summary>
    /// OfflineMode is also copied to each signature handler that b(string) builds.
    /// </summary>
    public bool bs()
    {
      return certValidation.OfflineMode;
    }

    public void a(bool value)
    {
      certValidation.OfflineMode = value;
    }

    public bool bt()
    {
      return certValidation.IgnoreChainValidationErrors;
    }

    public void b(bool value)
    {
      certValidation.IgnoreChainValidationErrors = value;
    }

    /// <summary>
    /// The previous certificate is passed to sbx200jo.a first. Then a new sbx200w is created and
    /// its j method is called with the value, so the field never holds the caller's instance. A
    /// null value leaves the field as the release call left it.
    /// </summary>
    public void a(sbx200w value)
    {
      object released = redirectBindingCertificate;
      sbx200jo.a(ref released);
      redirectBindingCertificate = (sbx200w)released;
      if (value != null)
      {
        redirectBindingCertificate = new sbx200w();
        redirectBindingCertificate.j((sbx200hl)value);
      }
    }

    /// <summary>
    /// Read at the next b(string) call. True turns on redirect, POST and SOAP detection, tried in
    /// that order.
    /// </summary>
    public void c(bool value)
    {
      useBinding = value;
    }

    /// <summary>
    /// When false, b(string) builds no signature handler, so signature and chain results are not
    /// refreshed for the next message.
    /// </summary>
    public void d(bool value)
    {
      validateSignatures = value;
    }

    /// <summary>
    /// Uses the same release-then-rebuild pattern as the redirect certificate. The new value is
    /// applied to the encryption handler built by the next b(string) call.
    /// </summary>
    public void b(sbx200w value)
    {
      object released = decryptionCertificate;
      sbx200jo.a(ref released);
      decryptionCertificate = (sbx200w)released;
      if (value != null)
      {
        decryptionCertificate = new sbx200w();
        decryptionCertificate.j((sbx200hl)value);
      }
    }

    /// <summary>
    /// Records the signer of the last signature read, from either the message or a pinned
    /// assertion. The certificate is cloned into a new sbx200w's native certificate.
    /// </summary>
    public void a(TElX509Certificate certificate)
    {
      object released = signingCertificate;
      sbx200jo.a(ref released);
      signingCertificate = (sbx200w)released;
      if (certificate != null)
      {
        signingCertificate = new sbx200w();
        certificate.Clone(signingCertificate.NativeCertificate, false);
      }
    }

    /// <summary>
    /// When certValidation.ck accepts the name, the value comes from certValidation.cl; any other
    /// name goes to the base class. cc uses the same test for writes, so reads and writes agree on
    /// which settings certValidation holds.
    /// </summary>
    protected override string cb(string name)
    {
      string result;
      if (certValidation.ck(name))
      {
        result = certValidation.cl(name);
      }
      else
      {
        result = base.cb(name);
      }

      return result;
    }

    protected override void cc(string name, string value)
    {
      if (certValidation.ck(name))
      {
        certValidation.cm(name, value);
      }
      else
      {
        base.cc(name, value);
      }
    }

    /// <summary>
    /// Creates every holder object up front, so the accessors return objects rather than null for
    /// them; certificates, handlers, document and element start as null. validateSignatures starts
    /// true and useBinding false, so by default raw XML is parsed with signature checks.
    /// </summary>
    public sbx200e9(object owner, object context)
      : base(owner, context)
    {
      if (owner is sbx200e8)
      {
        ownerComponent = (sbx200e8)owner;
      }

      certValidation = new sbx200kx();
      inResponseTo = "";
      destination = "";
      inputTypeString = "";
      issuer = new sbx200s5();
      signingCertificate = null;
      manageNameIDRequest = new sbx200fk();
      pinnedSubjectConfirmations = new sbx200fo();
      pinnedSubjectConfirmationsList = pinnedSubjectConfirmations;
      pinnedSubjectID = new sbx200s5();
      issueInstant = "";
      pinnedConditions = new sbx200fg();
      pinnedConditionsList = pinnedConditions;
      subjectID = new sbx200s5();
      assertionIDRequest = new sbx200fc();
      consent = "";
      version = "";
      attrQueryAttributes = new sbx200fd();
      attrQueryAttributesList = attrQueryAttributes;
      pinnedStatements = new sbx200fn();
      pinnedStatementsList = pinnedStatements;
      authnRequestConditions = new sbx200fg();
      authnRequestConditionsList = authnRequestConditions;
      logoutRequest = new sbx200fj();
      messageID = "";
      validateSignatures = true;
      authnQuery = new sbx200fe();
      artifactResolveQuery = "";
      nameIDMappingRequest = new sbx200fl();
      signed = false;
      authzDecisionQuery = new sbx200fi();
      artifact = new sbx200fb();
      subjectConfirmations = new sbx200fo();
      subjectConfirmationsList = subjectConfirmations;
      response = new sbx200fr();
      authnRequest = new sbx200ff();
      pinnedAssertionInfo = new sbx200fm();
      assertionCount = 0;
      decryptionCertificate = null;
      pinnedAttributes = new sbx200fd();
      pinnedAttributesList = pinnedAttributes;
      pinnedIssuer = new sbx200s5();
      scopingIDPList = new sbx200fh();
      scopingIDPListEntries = scopingIDPList;
      useBinding = false;
      redirectBindingCertificate = null;
      redirectBinding = new sbx200fq();
      postBinding = new sbx200fp();
      signatureValidationResult = 0;
      cwt = "";
      encryptionHandler = null;
      signatureHandler = null;
      document = null;
      samlElement = null;
      // b(string) later tests this starting value with sbx200jo.e before handing it to the
      // signature handler.
      validationMoment = sbx200jo.g();
      SBXMLSAMLCore.__Global.Initialize();
      sbx200k8.a().j();
    }

    /// <summary>
    /// Passes each owned holder, certificate, handler, element and document to sbx200jo.a and
    /// stores back the result, then calls base.cj last. The ...List aliases are not passed
    /// separately because they are the same objects as the fields handled here.
    /// </summary>
    public override void cj()
    {
      object released = postBinding;
      sbx200jo.a(ref released);
      postBinding = (sbx200fp)released;
      released = redirectBinding;
      sbx200jo.a(ref released);
      redirectBinding = (sbx200fq)released;
      released = issuer;
      sbx200jo.a(ref released);
      issuer = (sbx200s5)released;
      released = signingCertificate;
      sbx200jo.a(ref released);
      signingCertificate = (sbx200w)released;
      released = manageNameIDRequest;
      sbx200jo.a(ref released);
      manageNameIDRequest = (sbx200fk)released;
      released = pinnedSubjectConfirmations;
      sbx200jo.a(ref released);
      pinnedSubjectConfirmations = (sbx200fo)released;
      released = pinnedSubjectID;
      sbx200jo.a(ref released);
      pinnedSubjectID = (sbx200s5)released;
      released = pinnedConditions;
      sbx200jo.a(ref released);
      pinnedConditions = (sbx200fg)released;
      released = assertionIDRequest;
      sbx200jo.a(ref released);
      assertionIDRequest = (sbx200fc)released;
      released = attrQueryAttributes;
      sbx200jo.a(ref released);
      attrQueryAttributes = (sbx200fd)released;
      released = pinnedStatements;
      sbx200jo.a(ref released);
      pinnedStatements = (sbx200fn)released;
      released = authnRequestConditions;
      sbx200jo.a(ref released);
      authnRequestConditions = (sbx200fg)released;
      released = logoutRequest;
      sbx200jo.a(ref released);
      logoutRequest = (sbx200fj)released;
      released = authnQuery;
      sbx200jo.a(ref released);
      authnQuery = (sbx200fe)released;
      released = nameIDMappingRequest;
      sbx200jo.a(ref released);
      nameIDMappingRequest = (sbx200fl)released;
      released = authzDecisionQuery;
      sbx200jo.a(ref released);
      authzDecisionQuery = (sbx200fi)released;
      released = artifact;
      sbx200jo.a(ref released);
      artifact = (sbx200fb)released;
      released = response;
      sbx200jo.a(ref released);
      response = (sbx200fr)released;
      released = authnRequest;
      sbx200jo.a(ref released);
      authnRequest = (sbx200ff)released;
      released = pinnedAssertionInfo;
      sbx200jo.a(ref released);
      pinnedAssertionInfo = (sbx200fm)released;
      released = decryptionCertificate;
      sbx200jo.a(ref released);
      decryptionCertificate = (sbx200w)released;
      released = pinnedAttributes;
      sbx200jo.a(ref released);
      pinnedAttributes = (sbx200fd)released;
      released = pinnedIssuer;
      sbx200jo.a(ref released);
      pinnedIssuer = (sbx200s5)released;
      released = subjectConfirmations;
      sbx200jo.a(ref released);
      subjectConfirmations = (sbx200fo)released;
      released = subjectID;
      sbx200jo.a(ref released);
      subjectID = (sbx200s5)released;
      released = scopingIDPList;
      sbx200jo.a(ref released);
      scopingIDPList = (sbx200fh)released;
      released = redirectBindingCertificate;
      sbx200jo.a(ref released);
      redirectBindingCertificate = (sbx200w)released;
      released = encryptionHandler;
      sbx200jo.a(ref released);
      encryptionHandler = (TElSAMLSecurityHandler)released;
      released = samlElement;
      sbx200jo.a(ref released);
      samlElement = (TElSAMLElement)released;
      released = document;
      sbx200jo.a(ref released);
      document = (TElXMLDOMDocument)released;
      released = signatureHandler;
      sbx200jo.a(ref released);
      signatureHandler = (TElSAMLSecurityHandler)released;
      // certValidation comes after the signature handler whose events call into it.
      released = certValidation;
      sbx200jo.a(ref released);
      certValidation = (sbx200kx)released;
      base.cj();
    }

    /// <summary>
    /// Reads the whole stream and decodes it as UTF-8 text before parsing, so byte input has to be
    /// UTF-8 encoded.
    /// </summary>
    public void a(Stream source)
    {
      Byte[] data = SBStreams.__Global.StreamReadAll(source);
      string text = SBStrUtils.__Global.UTF8ToStr(data);
      b(text);
    }

    /// <summary>
    /// It resets per-message state, builds a fresh encryption handler and, if validateSignatures is
    /// on, a signature handler wired to this object's events. With useBinding on it detects and
    /// unwraps the binding; otherwise the input is raw XML. The loaded document's root name sets
    /// InputTypeString, and any exception is rethrown wrapped in sbx200n after the element and
    /// document are released.
    /// </summary>
    public void b(string message)
    {
      TSBSAMLDataType detectedType;
      short bindingCode;
      string detectedContent = "";
      TElSAMLBinding samlBinding;
      string content = null;
      Byte[] artifactData = null;
      inputData = message;
      inputType = 0;
      inputTypeString = "";
      detectedType = TSBSAMLDataType.sdtNone;
      bindingCode = 1;
      assertionCount = 0;
      assertions = null;
      samlBinding = null;
      MemoryStream buffer = null;
      TElSAMLArtifact samlArtifact = null;
      TElSAMLRequestAbstractType requestElement = null;
      TElSAMLStatusResponseType responseElement = null;

      // Handlers, element and document from the previous call are released and nulled before
      // anything new is built, so a failure later in this call does not leave the previous message
      // loaded.
      object released = encryptionHandler;
      sbx200jo.a(ref released);
      encryptionHandler = (TElSAMLSecurityHandler)released;
      released = signatureHandler;
      sbx200jo.a(ref released);
      signatureHandler = (TElSAMLSecurityHandler)released;
      released = samlElement;
      sbx200jo.a(ref released);
      samlElement = (TElSAMLElement)released;
      released = document;
      sbx200jo.a(ref released);
      document = (TElXMLDOMDocument)released;
      encryptionHandler = null;
      signatureHandler = null;
      samlElement = null;
      document = null;
      BeginValidation();
      try
      {
        // A new encryption handler is created on every call; the certificate is attached only when
        // decryptionCertificate is set.
        encryptionHandler = new TElSAMLEncryptionHandler();
        if (decryptionCertificate != null)
        {
          (encryptionHandler as TElSAMLEncryptionHandler).Certificate = decryptionCertificate.NativeCertificate;
        }

        if (validateSignatures)
        {
          TElSAMLSignatureHandler handler = new TElSAMLSignatureHandler();
          signatureHandler = handler;
          handler.ValidateReferences = true;
          handler.ValidateCertificate = true;
          // With ThrowExceptionOnFailure off, the outcome is collected afterwards from
          // ValidateSignatureDetailedResult and CertValidity in ReadMessage and ReadAssertion.
          handler.ThrowExceptionOnFailure = false;
          handler.OfflineMode = certValidation.OfflineMode;
          handler.KnownCertStorage = certValidation.NativeKnownCertificates;
          if (!sbx200jo.e(validationMoment))
          {
            handler.ValidationMoment = validationMoment;
          }

          // These subscriptions send validator preparation and completion to certValidation and
          // signature events to the owner component.
          handler.OnValidatorPrepared += new TSBSAMLCertValidatorPreparedEvent(this.HandleValidatorPrepared);
          handler.OnValidatorFinished += new TSBSAMLCertValidatorFinishedEvent(this.HandleValidatorFinished);
          handler.OnSignatureFound += new TSBSAMLXMLSignatureFoundEvent(this.HandleSignatureFound);
          handler.OnSignatureValidated += new TSBSAMLXMLSignatureValidatedEvent(this.HandleSignatureValidated);
        }

        // Redirect is tried first, then POST on the UTF-8 bytes of the input, then SOAP. The first
        // Detect that returns a type other than sdtNone picks the binding and sets bindingCode to
        // 8, 16 or 2; the code starts at 1.
        if (useBinding)
        {
          detectedType = TElSAMLRedirectBinding.Detect(inputData, out detectedContent);
          if (detectedType != TSBSAMLDataType.sdtNone)
          {
            TElSAMLRedirectBinding redirect = new TElSAMLRedirectBinding();
            samlBinding = redirect;
            bindingCode = 8;
            // Redirect signatures are verified when the option is on; with no certificate set, a
            // signed message fails in the binding for lack of key material.
            redirect.VerifySignatures = redirectBinding.VerifySignatures;
            if (redirect.VerifySignatures && redirectBindingCertificate != null)
            {
              redirect.KeyMaterial = redirectBindingCertificate.NativeCertificate.KeyMaterial;
            }
          }
          else
          {
            detectedType = TElSAMLPOSTBinding.Detect(SBStrUtils.__Global.StrToUTF8(inputData), out detectedContent);
            if (detectedType != TSBSAMLDataType.sdtNone)
            {
              TElSAMLPOSTBinding post = new TElSAMLPOSTBinding();
              samlBinding = post;
              bindingCode = 16;
              // The caller's POST mode is converted through sbx200ss.b before decoding.
              post.Mode = sbx200ss.b(postBinding.Mode);
            }
            else
            {
              detectedType = TElSAMLSOAPBinding.Detect(inputData, out detectedContent);
              if (detectedType != TSBSAMLDataType.sdtNone)
              {
                samlBinding = new TElSAMLSOAPBinding();
                bindingCode = 2;
              }
            }
          }

          // In binding mode, input that matches no binding throws 30408706 instead of falling back
          // to raw XML.
          if (samlBinding == null)
          {
            throw new sbx200n(30408706, "Invalid binding type");
          }

          // Requests and responses yield an XML string; an artifact yields raw bytes, which take
          // the early-return path below.
          if (detectedType == TSBSAMLDataType.sdtRequest)
          {
            content = samlBinding.LoadRequest(inputData);
          }
          else if (detectedType == TSBSAMLDataType.sdtResponse)
          {
            content = samlBinding.LoadResponse(inputData);
          }
          else if (detectedType == TSBSAMLDataType.sdtArtifact)
          {
            artifactData = samlBinding.LoadArtifact(inputData);
          }

          // Values decoded by the binding are copied into redirectBinding or postBinding so the
          // caller can read them through RedirectBinding or POSTBinding. SOAP has no such holder.
          if (samlBinding is TElSAMLRedirectBinding)
          {
            TElSAMLRedirectBinding redirect = samlBinding as TElSAMLRedirectBinding;
            redirectBinding.URL = redirect.URL;
            redirectBinding.Encoding = redirect.Encoding;
            redirectBinding.RelayState = redirect.RelayState;
            redirectBinding.SignatureAlgorithm = redirect.SignatureAlg;
          }
          else if (samlBinding is TElSAMLPOSTBinding)
          {
            TElSAMLPOSTBinding post = samlBinding as TElSAMLPOSTBinding;
            postBinding.URL = post.URL;
            postBinding.RelayState = post.RelayState;
            postBinding.Body = post.Body;
          }

          // Binding and data type are stored as codes converted through sbx200ss; bindingContent
          // keeps the content string returned by Detect.
          binding = sbx200ss.c(bindingCode);
          dataType = sbx200ss.a(detectedType);
          bindingContent = detectedContent;
          // An artifact has no XML to parse. It is loaded into a TElSAMLArtifact and passed to
          // artifact.a, and the method returns with document and samlElement still null, so later
          // pinning throws 30408710.
          if (detectedType == TSBSAMLDataType.sdtArtifact)
          {
            messageBytes = artifactData;
            samlArtifact = new TElSAMLArtifact();
            try
            {
              samlArtifact.LoadFromBuffer(artifactData);
              artifact.a(samlArtifact);
            }
            finally
            {
              released = samlArtifact;
              sbx200jo.a(ref released);
              samlArtifact = (TElSAMLArtifact)released;
            }

            return;
          }

          messageBytes = SBStrUtils.__Global.StrToUTF8(content);
        }
        else
        {
          // Raw mode: the whole input is the XML, and binding and dataType are 0.
          binding = 0;
          dataType = 0;
          bindingContent = "";
          messageBytes = SBStrUtils.__Global.StrToUTF8(inputData);
        }

        document = new TElXMLDOMDocument();
        try
        {
          buffer = new MemoryStream();
          try
          {
            // A null messageBytes is written as zero bytes; the buffer is rewound before the
            // document reads it.
            buffer.Write(messageBytes, 0, (messageBytes == null ? 0 : messageBytes.Length));
            buffer.Position = 0;
            document.LoadFromStream(buffer);
          }
          finally
          {
            released = buffer;
            sbx200jo.a(ref released);
            buffer = (MemoryStream)released;
          }

          // The root element's local name, without any namespace prefix, becomes InputTypeString;
          // for example, samlp:LogoutRequest gives LogoutRequest.
          inputTypeString = document.DocumentElement.LocalName;
          // Without a binding, the root name alone decides the kind. The ten request names map to
          // sdtRequest, the four response names to sdtResponse, and anything else throws 30408709.
          // For example, a root LogoutResponse becomes a response and is loaded through
          // TElSAMLResponseElement.GetInstance.
          if (detectedType == TSBSAMLDataType.sdtNone)
          {
            if (SBStrUtils.__Global.StringEquals(inputTypeString, "AssertionIDRequest") || SBStrUtils.__Global.StringEquals(inputTypeString, "SubjectQuery") || SBStrUtils.__Global.StringEquals(inputTypeString, "AuthnQuery") || SBStrUtils.__Global.StringEquals(inputTypeString, "AttributeQuery") || SBStrUtils.__Global.StringEquals(inputTypeString, "AuthzDecisionQuery") || SBStrUtils.__Global.StringEquals(inputTypeString, "AuthnRequest") || SBStrUtils.__Global.StringEquals(inputTypeString, "ManageNameIDRequest") || SBStrUtils.__Global.StringEquals(inputTypeString, "NameIDMappingRequest") || SBStrUtils.__Global.StringEquals(inputTypeString, "LogoutRequest") || SBStrUtils.__Global.StringEquals(inputTypeString, "ArtifactResolve"))
            {
              detectedType = TSBSAMLDataType.sdtRequest;
            }
            else if (SBStrUtils.__Global.StringEquals(inputTypeString, "Response") || SBStrUtils.__Global.StringEquals(inputTypeString, "LogoutResponse") || SBStrUtils.__Global.StringEquals(inputTypeString, "ArtifactResponse") || SBStrUtils.__Global.StringEquals(inputTypeString, "NameIDMappingResponse"))
            {
              detectedType = TSBSAMLDataType.sdtResponse;
            }
            else
            {
              throw new sbx200n(30408709, "Invalid input data");
            }
          }

          // Any non-request type reaches the response branch; artifacts never get here because of
          // the early return.
          if (detectedType == TSBSAMLDataType.sdtRequest)
          {
            requestElement = TElSAMLRequestAbstractType.GetInstance(document);
            samlElement = requestElement;
          }
          else
          {
            responseElement = TElSAMLResponseElement.GetInstance(document);
            samlElement = responseElement;
          }

          // A null result from GetInstance is reported as invalid input.
          if (samlElement == null)
          {
            throw new sbx200n(30408709, "Invalid input data");
          }

          // The element is loaded twice. The first load, with no handler, lets ReadMessageHeader
          // fill the header. Then the signature handler is attached if signatures are validated,
          // the element is cleared and loaded again with it, and ReadMessage reads the full
          // message along with the handler's results.
          samlElement.Handler = null;
          samlElement.LoadFromXML(document.DocumentElement);
          ReadMessageHeader(samlElement);
          if (validateSignatures)
          {
            samlElement.Handler = signatureHandler;
          }

          samlElement.Clear();
          samlElement.LoadFromXML(document.DocumentElement);
          ReadMessage(samlElement);
        }
        finally
        {
          // Runs whether loading succeeds or throws, closing the BeginValidation call made before
          // the handlers were built.
          EndValidation();
        }
      }
      catch (Exception error)
      {
        // The partly loaded element and document are released first. The error, including one
        // already of type sbx200n, is then rethrown wrapped in a new sbx200n.
        released = samlElement;
        sbx200jo.a(ref released);
        samlElement = (TElSAMLElement)released;
        released = document;
        sbx200jo.a(ref released);
        document = (TElXMLDOMDocument)released;
        throw new sbx200n(error);
      }
    }

    /// <summary>
    /// Copies the bytes into a memory stream, rewinds it and reuses the stream path, so the bytes
    /// are decoded as UTF-8.
    /// </summary>
    public void a(Byte[] data)
    {
      MemoryStream stream = new MemoryStream();
      try
      {
        SBStreams.__Global.StreamWrite(stream, data);
        SBStreams.__Global.StreamSetPosition(stream, 0);
        a((Stream)stream);
      }
      finally
      {
        object released = stream;
        sbx200jo.a(ref released);
        stream = (MemoryStream)released;
      }
    }

    /// <summary>
    /// Opens the file through sbx200jo.o and parses it as a stream. The stream goes to sbx200jo.a
    /// in the finally, also when parsing throws.
    /// </summary>
    public void c(string fileName)
    {
      Stream stream = sbx200jo.o(fileName);
      try
      {
        a(stream);
      }
      finally
      {
        object released = stream;
        sbx200jo.a(ref released);
        stream = (Stream)released;
      }
    }

    /// <summary>
    /// Pins one assertion from the last Response or evidence list. It needs a loaded element with
    /// at least one assertion, else it throws 30408710. Valid indices run from 0 to assertionCount
    /// - 1; with three assertions, index 3 is passed to sbx200jo.a with the bounds message.
    /// </summary>
    public void b(int index)
    {
      if (samlElement == null || assertionCount == 0)
      {
        throw new sbx200n(30408710, "Data is not loaded");
      }

      if (index < 0 || index >= assertionCount)
      {
        sbx200jo.a(index, "Assertion index is out of bounds");
      }

      TElSAMLAssertionType assertion = assertions[index] as TElSAMLAssertionType;
      PinAssertion(assertion);
    }

    /// <summary>
    /// Pins an assertion nested in the Advice of the top-level assertion at index. Only a
    /// TElSAMLAssertionElement can hold advice; for ID or URI references nothing is pinned and the
    /// previous pinned state stays. adviceIndex is checked against that assertion's
    /// Advice.AssertionCount, which PinnedAssertionInfo.AdviceAssertionCount shows after pinning
    /// the parent.
    /// </summary>
    public void a(int index, int adviceIndex)
    {
      if (samlElement == null || assertionCount == 0)
      {
        throw new sbx200n(30408710, "Data is not loaded");
      }

      if (index < 0 || index >= assertionCount)
      {
        sbx200jo.a(index, "Assertion index is out of bounds");
      }

      TElSAMLAssertionType assertion = assertions[index] as TElSAMLAssertionType;
      if (assertion is TElSAMLAssertionElement)
      {
        if (adviceIndex < 0 || adviceIndex >= (assertion as TElSAMLAssertionElement).Advice.AssertionCount)
        {
          sbx200jo.a(index, "Advice assertion index is out of bounds");
        }

        assertion = (assertion as TElSAMLAssertionElement).Advice[adviceIndex];
        PinAssertion(assertion);
      }
    }

    /// <summary>
    /// Named properties over the short accessors above. Setters call overloads of a, b, c and d
    /// that differ only by parameter type, so changing a parameter type can change which overload a
    /// setter reaches.
    /// </summary>
    public sbx200fq RedirectBinding
    {
      get
      {
        return az();
      }
    }

    public sbx200w SigningCertificate
    {
      get
      {
        return n();
      }
    }

    public string PinnedAssertionSubjectID
    {
      get
      {
        return r();
      }
    }

    public string IssueInstant
    {
      get
      {
        return s();
      }
    }

    public sbx200fg PinnedAssertionConditions
    {
      get
      {
        return t();
      }
    }

    public string SubjectID
    {
      get
      {
        return g();
      }
    }

    public string Consent
    {
      get
      {
        return v();
      }
    }

    public string Version
    {
      get
      {
        return w();
      }
    }

    public sbx200fd AttrQueryAttributes
    {
      get
      {
        return x();
      }
    }

    public sbx200fd PinnedAssertionAttributes
    {
      get
      {
        return au();
      }
    }

    public sbx200fn PinnedAssertionStatements
    {
      get
      {
        return y();
      }
    }

    public sbx200fg AuthnRequestConditions
    {
      get
      {
        return z();
      }
    }

    public sbx200fj LogoutRequest
    {
      get
      {
        return aa();
      }
    }

    public string ID
    {
      get
      {
        return ab();
      }
    }

    public sbx200fe AuthnQuery
    {
      get
      {
        return ad();
      }
    }

    /// <summary>
    /// 0 when the last message was parsed without a binding.
    /// </summary>
    public int Binding
    {
      get
      {
        return af();
      }
    }

    public bool UseBinding
    {
      get
      {
        return ax();
      }
      set
      {
        c(value);
      }
    }

    public bool Signed
    {
      get
      {
        return ah();
      }
    }

    public sbx200fo SubjectConfirmations
    {
      get
      {
        return f();
      }
    }

    public sbx200fl NameIDMappingRequest
    {
      get
      {
        return ag();
      }
    }

    public string InputTypeString
    {
      get
      {
        return k();
      }
    }

    /// <summary>
    /// 0 until ReadMessage sets it, which is still the case after an artifact.
    /// </summary>
    public int InputType
    {
      get
      {
        return a1();
      }
    }

    public sbx200fp POSTBinding
    {
      get
      {
        return a0();
      }
    }

    public string InResponseTo
    {
      get
      {
        return h();
      }
    }

    public string Destination
    {
      get
      {
        return j();
      }
    }

    public sbx200fh AuthnRequestScopingIDPList
    {
      get
      {
        return aw();
      }
    }

    public string Issuer
    {
      get
      {
        return m();
      }
    }

    public sbx200fk ManageNameIDRequest
    {
      get
      {
        return o();
      }
    }

    public sbx200fo PinnedAssertionSubjectConfirmations
    {
      get
      {
        return p();
      }
    }

    public int ChainValidationDetails
    {
      get
      {
        return a3();
      }
    }

    public sbx200fc AssertionIDRequest
    {
      get
      {
        return u();
      }
    }

    /// <summary>
    /// Uses the codes from ConvertSignatureValidity, where 0 means valid.
    /// </summary>
    public int SignatureValidationResult
    {
      get
      {
        return a6();
      }
    }

    public string ArtifactResolveQuery
    {
      get
      {
        return ae();
      }
    }

    public bool ValidateSignatures
    {
      get
      {
        return ac();
      }
      set
      {
        d(value);
      }
    }

    public sbx200fi AuthzDecisionQuery
    {
      get
      {
        return ai();
      }
    }

    public sbx200fb Artifact
    {
      get
      {
        return aj();
      }
    }

    public sbx200w RedirectBindingCertificate
    {
      get
      {
        return ay();
      }
      set
      {
        a(value);
      }
    }

    public sbx200fr Response
    {
      get
      {
        return al();
      }
    }

    public int ChainValidationResult
    {
      get
      {
        return a2();
      }
    }

    public sbx200ff AuthnRequest
    {
      get
      {
        return am();
      }
    }

    public string PinnedAssertionIssuer
    {
      get
      {
        return av();
      }
    }

    public sbx200fm PinnedAssertionInfo
    {
      get
      {
        return ao();
      }
    }

    /// <summary>
    /// Upper bound, exclusive, for the index passed to b(int).
    /// </summary>
    public int AssertionCount
    {
      get
      {
        return @as();
      }
    }

    public sbx200w DecryptionCertificate
    {
      get
      {
        return at();
      }
      set
      {
        b(value);
      }
    }

    public string ValidationLog
    {
      get
      {
        return a7();
      }
    }

    public sbx200ae Proxy
    {
      get
      {
        return a9();
      }
    }

    public sbx200af SocketSettings
    {
      get
      {
        return bb();
      }
    }

    public sbx200ag TLSSettings
    {
      get
      {
        return bc();
      }
    }

    public sbx200u TrustedCertificates
    {
      get
      {
        return bd();
      }
      set
      {
        a(value);
      }
    }

    public sbx200u KnownCertificates
    {
      get
      {
        return be();
      }
      set
      {
        b(value);
      }
    }

    public sbx200u BlockedCertificates
    {
      get
      {
        return bg();
      }
      set
      {
        c(value);
      }
    }

    public sbx200ac KnownCRLs
    {
      get
      {
        return bo();
      }
      set
      {
        a(value);
      }
    }

    public sbx200ad KnownOCSPs
    {
      get
      {
        return bp();
      }
      set
      {
        a(value);
      }
    }

    /// <summary>
    /// The setter goes to a(string), which parses a date, not to the message parser b(string).
    /// </summary>
    public string ValidationMoment
    {
      get
      {
        return bq();
      }
      set
      {
        a(value);
      }
    }

    public int RevocationCheck
    {
      get
      {
        return br();
      }
      set
      {
        a(value);
      }
    }

    public bool OfflineMode
    {
      get
      {
        return bs();
      }
      set
      {
        a(value);
      }
    }

    public bool IgnoreChainValidationErrors
    {
      get
      {
        return bt();
      }
      set
      {
        b(value);
      }
    }

    /// <summary>
    /// Returns the single os.a instance, whose cf creates new sbx200e9 objects.
    /// </summary>
    public override sbx200t.lj cd()
    {
      return nsoftware.IPWorksSSL.sbx200e9.os.a;
    }

    /// <summary>
    /// Static singleton factory: a is created once in the static constructor, ce reports sbx200e9
    /// as the type, and cf builds a new instance from owner and context. The owner passed to cf
    /// decides whether signature events are forwarded.
    /// </summary>
    public class os : sbx200fa.ot
    {
      public static readonly sbx200e9.os a;

      /// <summary>
      /// Protected, so further instances come only from this class or its subclasses.
      /// </summary>
      protected os()
      {
      }

      static os()
      {
        a = new nsoftware.IPWorksSSL.sbx200e9.os();
      }

      public override Type ce()
      {
        return typeof(sbx200e9);
      }

      public override object cf(object owner, object context)
      {
        return new sbx200e9(owner, context);
      }
    }
  }
}
