/*
 * Signs SOAP messages by the WS-Security scheme and reads certificates back from such signatures,
 * placing the XML signature inside a wsse:Security header block of the attached message. A
 * certificate-based Sign creates or reuses that header, may add a BinarySecurityToken carrying the
 * certificate(s), and builds a SecurityTokenReference pointing at it. The reference is kept in
 * FSecurityTokenReference until DoBeforeSign moves it into the signature's KeyInfo. Every
 * InitiateAsyncSign variant only wraps a Sign call between BeginAsyncOperation and
 * EndAsyncOperation. On verification, ResolveReferences finds signed elements by wsu or wsse Id,
 * and LoadCertificates pulls certificates out of the referenced tokens.
 */
namespace SBXMLSOAPSecurity {
using System;

using SBXMLCore;
using SBUtils;
using SBStrUtils;
using SBBaseClasses;
using SBXMLUtils;
using SBX509;
using SBXMLSOAPCore;
using SBXMLSOAP;
using SBRandom;

using SBXMLWSSCore;
using SBXMLSec;
using SBXMLSig;
using SBCustomCertStorage;
using SBXMLTransform;
using SBDC;
using SBDCSec;

using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBXMLUtils.__Global;
using static SBRandom.__Global;
using static SBXMLCore.__Global;
using static SBXMLWSSCore.__Global;

public partial class TElXMLWSSSignatureHandler : TElXMLSOAPBaseSignatureHandler
{
    /// <summary>
    /// Namespace of the wsse elements; matched against Security and SecurityTokenReference elements
    /// and used as a fallback namespace for Id lookups.
    /// </summary>
    private const string WSSENamespaceURI = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
    /// <summary>
    /// Namespace of the wsu:Id attribute, searched first when resolving references and token ids.
    /// </summary>
    private const string WSUNamespaceURI = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

    /// <summary>
    /// Used both as the transform on each standard reference and as the signer's canonicalization
    /// method, so the two stay in step; change them together.
    /// </summary>
    private const short ExclusiveCanonicalization = 3;
    /// <summary>
    /// Passed unchanged as the IncludeDataParams argument of the base certificate and
    /// certificate-storage Sign calls.
    /// </summary>
    private const short IncludeDataParamsDefault = 8;

    /// <summary>
    /// Error code raised by EnsureSecurityHeader when there is no message or envelope.
    /// </summary>
    private const int SB_XSECURITY_NO_ENVELOPE = 729602;
    /// <summary>
    /// Error code raised by every overload that takes a caller-chosen ParentElement, since this
    /// handler always signs into its own Security header.
    /// </summary>
    private const int SB_XSECURITY_BAD_COMBINATION = 729612;
    /// <summary>
    /// Error code raised when the security header is replaced after the signature has been
    /// calculated.
    /// </summary>
    private const int SB_XSECURITY_CHANGE_FAILED = 729613;

    /// <summary>
    /// Security header block that receives the signature and any new tokens. Filled lazily by
    /// EnsureSecurityHeader or set through SecurityHeader; Reset only drops the reference and does
    /// not release the object.
    /// </summary>
    protected TElXMLWSSESecurity FSecurityHeader;
    /// <summary>
    /// Token reference built by a certificate Sign and waiting to be added to KeyInfo. DoBeforeSign
    /// hands it to the signer and clears this field, so Reset releases it only if signing never
    /// reached that step.
    /// </summary>
    protected TElXMLWSSESecurityTokenReference FSecurityTokenReference;

    /// <summary>
    /// Element ids are read through the wsu helper, so lookups and generated references use the
    /// wsu:Id attribute.
    /// </summary>
    protected override string GetStandardElementId(TElXMLDOMElement Element)
    {
        return WSUGetElementId(Element);
    }

    /// <summary>
    /// Writes ids with the wsu helper, matching what GetStandardElementId reads back.
    /// </summary>
    protected override void SetStandardElementId(TElXMLDOMElement Element, string Value)
    {
        WSUSetElementId(Element, Value);
    }

    /// <summary>
    /// The exclusive canonicalization transform is appended after whatever transforms the base
    /// reference already carries.
    /// </summary>
    protected override TElXMLReference CreateStandardReference()
    {
        TElXMLReference Result = base.CreateStandardReference();
        Result.TransformChain.Add(new TElXMLC14NTransform(ExclusiveCanonicalization));
        return Result;
    }

    /// <summary>
    /// Runs the base loading first, then adds certificates found through
    /// wsse:SecurityTokenReference entries in KeyInfo. A key-identifier reference yields its
    /// certificates directly; any other reference is resolved with GetReferredTokens, each element
    /// is mapped to a parsed token with GetTokenByElement, and only binary security tokens
    /// contribute certificates. Every certificate lands in FCertificates.
    /// </summary>
    protected override void LoadCertificates()
    {
        base.LoadCertificates();

        TElXMLWSSESecurityTokenReference TokenReference;
        TElXMLWSSEBaseToken Token;
        TElXMLKeyInfoNode KeyInfoNode;
        TElXMLNodeSet Tokens;
        object Temp;

        int i, j;

        // Each KeyInfo item is checked; items that are not key-info nodes are skipped here.
        for (i = 0; i <= FVerifier.Signature.KeyInfo.Count - 1; i++)
            if (FVerifier.Signature.KeyInfo.get_ItemsDefault(i) is TElXMLKeyInfoNode)
            {
                KeyInfoNode = FVerifier.Signature.KeyInfo.get_ItemsDefault(i) as TElXMLKeyInfoNode;
                // Local name and namespace must both match, so SecurityTokenReference elements
                // from other namespaces are ignored.
                if (KeyInfoNode.Value is TElXMLDOMElement && KeyInfoNode.Value.LocalName == "SecurityTokenReference" &&
                    KeyInfoNode.Value.NamespaceURI == WSSENamespaceURI)
                {
                    // A temporary parsed copy of the reference element; it is released in the
                    // finally block below whether or not parsing succeeds.
                    TokenReference = new TElXMLWSSESecurityTokenReference(true);
                    try
                    {
                        TokenReference.LoadFromXML(KeyInfoNode.Value);
                        // Key-identifier references carry their own certificate data, so no token
                        // lookup is needed.
                        if (TokenReference.ReferenceType == rtKeyIdentifier)
                            TokenReference.KeyIdentifier.ExtractCertificates(FCertificates);
                        else
                        {
                            // The node set returned by GetReferredTokens is created by it and must
                            // be released here, which the finally block does.
                            Tokens = GetReferredTokens(TokenReference);
                            try
                            {
                                for (j = 0; j <= Tokens.Count - 1; j++)
                                {
                                    // GetTokenByElement gives null for an element that is not a
                                    // token already loaded in one of the message's security
                                    // headers; the type test below then fails and the element is
                                    // skipped.
                                    Token = GetTokenByElement(Tokens.get_NodeDefault(j) as TElXMLDOMElement);
                                    if (Token is TElXMLWSSEBinarySecurityToken)
                                        ((TElXMLWSSEBinarySecurityToken)Token).ExtractCertificates(FCertificates);
                                }
                            }
                            finally
                            {
                                // FreeAndNil needs an object reference, so the node set is passed
                                // through Temp and the result written back.
                                Temp = Tokens;
                                FreeAndNil(ref Temp);
                                Tokens = Temp as TElXMLNodeSet;
                            }
                        }
                    }
                    finally
                    {
                        // Same release pattern for the temporary token reference, run even when
                        // LoadFromXML or extraction throws.
                        Temp = TokenReference;
                        FreeAndNil(ref Temp);
                        TokenReference = Temp as TElXMLWSSESecurityTokenReference;
                    }
                }
            }
    }

    /// <summary>
    /// After the base resolution, fills URINode for references still unresolved. A reference whose
    /// URI attribute is present but empty is bound to the document element; a missing URI (HasURI
    /// false) is not. Otherwise, when ExtractIdFromLocalURI yields a non-empty id, the search order
    /// is: signature element subtree by wsu:Id, whole envelope by wsu:Id, signature subtree by wsse
    /// Id, whole envelope by wsse Id. The first hit wins; if all four miss, URINode stays null.
    /// </summary>
    protected override void ResolveReferences()
    {
        TElXMLReferenceList Refs;
        TElXMLReference Ref;
        string LocalURI = null;
        base.ResolveReferences();

        Refs = References;
        // No reference list means there is nothing to resolve.
        if (Refs == null)
            return;

        for (int i = 0; i <= Refs.Count - 1; i++)
        {
            Ref = Refs[i];
            if (!Ref.IsURIResolved())
            {
                // A null URI counts as length 0, so only HasURI separates an empty URI attribute
                // from an absent one.
                if ((Ref.URI == null ? 0 : Ref.URI.Length) == 0 && Ref.HasURI)
                    Ref.URINode = FXMLElement.OwnerDocument.DocumentElement;
                else
                if (ExtractIdFromLocalURI(Ref.URI, out LocalURI) && ((LocalURI == null ? 0 : LocalURI.Length) > 0))
                {
                    // Searching the signature element first makes an id inside the signature's own
                    // subtree take precedence over a duplicate elsewhere in the envelope.
                    Ref.URINode = FindElementById(FXMLElement, LocalURI, WSUNamespaceURI);
                    if (Ref.URINode == null)
                        Ref.URINode = FindElementById(FSOAPMessage.Envelope.XMLElement, LocalURI, WSUNamespaceURI);
                    if (Ref.URINode == null)
                    {
                        Ref.URINode = FindElementById(FXMLElement, LocalURI, WSSENamespaceURI);
                        if (Ref.URINode == null)
                            Ref.URINode = FindElementById(FSOAPMessage.Envelope.XMLElement, LocalURI, WSSENamespaceURI);
                    }
                }
            }
        }
        // LocalURI is reused across the loop and released once at the end.
        ReleaseString(ref LocalURI);
    }

    protected override void DoPrepareSignature(TElXMLSigner Signer)
    {
        // Set before the base preparation runs, so the signer already carries this
        // canonicalization method while the base prepares it.
        Signer.CanonicalizationMethod = ExclusiveCanonicalization;
        base.DoPrepareSignature(Signer);
    }

    protected override void DoBeforeSign(TElXMLSigner Signer)
    {
        // Only certificate signing with an embed mode other than None creates a pending reference;
        // otherwise KeyInfo is left as the base builds it.
        if (FSecurityTokenReference != null)
        {
            Signer.Signature.KeyInfo.Add(FSecurityTokenReference);
            // Ownership passes to the signer's KeyInfo; clearing the field stops Reset from
            // releasing an object the signature now holds.
            FSecurityTokenReference = null;
        }
        base.DoBeforeSign(Signer);
    }

    /// <summary>
    /// Precondition for every Sign path in this class. Throws when the handler has no message or
    /// envelope; otherwise, if no header is held yet, a new security header is added to the message
    /// and its index used to fetch it. A header already held, including one set through
    /// SecurityHeader, is kept as is.
    /// </summary>
    protected void EnsureSecurityHeader()
    {
        int Index;
        if (FSOAPMessage == null || FSOAPMessage.Envelope == null)
            throw new EElXMLSOAPSecurityError(SB_XSECURITY_NO_ENVELOPE, "The signature handler is not attached to the envelope");
        if (FSecurityHeader == null)
        {
            Index = FSOAPMessage.AddSecurityHeader();
            FSecurityHeader = FSOAPMessage.get_SecurityHeaders(Index);
        }
    }

    /// <summary>
    /// Accepts a Signature element only when its direct parent is wsse:Security; a null element or
    /// a missing parent gives false. MetaClass uses this to choose this handler for a signature
    /// found in a message.
    /// </summary>
    public new static bool IsSignatureSupported(TElXMLDOMElement SignatureElement)
    {
        bool Result = SignatureElement != null && SignatureElement.ParentNode != null &&
                      SignatureElement.ParentNode.LocalName == "Security" &&
                      SignatureElement.ParentNode.NamespaceURI == WSSENamespaceURI;
        return Result;
    }

    /// <summary>
    /// Replacing the header is refused once IsCalculated is true. A null value is accepted, and the
    /// next Sign then creates a new header through EnsureSecurityHeader.
    /// </summary>
    protected void SetSecurityHeader(TElXMLWSSESecurity Value)
    {
        if (IsCalculated)
            throw new EElXMLSOAPSecurityError(SB_XSECURITY_CHANGE_FAILED, "Failed to change security header block for calculated signature");
        FSecurityHeader = Value;
    }

    /// <summary>
    /// Display name reported through MetaClass.GetName.
    /// </summary>
    public new static string GetName()
    {
        string Result = "WSS Signature Handler";
        return Result;
    }


    /// <summary>
    /// Besides the base reset, forgets the header so the next Sign looks for or creates one again,
    /// and releases a token reference that was built but never moved into KeyInfo.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        FSecurityHeader = null;
        object Temp = FSecurityTokenReference;
        FreeAndNil(ref Temp);
        FSecurityTokenReference = Temp as TElXMLWSSESecurityTokenReference;
    }

    /// <summary>
    /// Defaults: no certificate, embed mode None and an empty token id.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign()
    {
        TElDCAsyncState Result = InitiateAsyncSign((TElX509Certificate)null, TSBXMLWSSEmbedCertificate.None, "");
        return Result;
    }

    /// <summary>
    /// Defaults: embed as a BinarySecurityToken, X509v3 token type and a generated token id.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate)
    {
        TElDCAsyncState Result = InitiateAsyncSign(Certificate, TSBXMLWSSEmbedCertificate.InBinarySecurityToken);
        return Result;
    }

    /// <summary>
    /// An empty token id makes Sign generate a random one.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate,
                                        TSBXMLWSSEmbedCertificate EmbedCertificate)
    {
        TElDCAsyncState Result = InitiateAsyncSign(Certificate, EmbedCertificate, TSBXMLWSSETokenType.X509v3, "");
        return Result;
    }

    public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate,
                                        TSBXMLWSSEmbedCertificate EmbedCertificate,
                                        string TokenID)
    {
        TElDCAsyncState Result = InitiateAsyncSign(Certificate, EmbedCertificate, TSBXMLWSSETokenType.X509v3, TokenID);
        return Result;
    }

    /// <summary>
    /// Opens an async operation without parameters and with an empty additional-data array, then
    /// runs the ordinary certificate Sign. EndAsyncOperation sits in finally so the operation is
    /// always closed; if Sign throws, the exception still propagates and no state is returned.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate,
                                        TSBXMLWSSEmbedCertificate EmbedCertificate,
                                        TSBXMLWSSETokenType TokenType,
                                        string TokenID)
    {
        TElDCAsyncState Result;
        BeginAsyncOperation(null, EmptyArray());
        try
        {
            Sign(Certificate, EmbedCertificate, TokenType, TokenID);
        }
        finally
        {
            Result = EndAsyncOperation();
        }

        return Result;
    }

    /// <summary>
    /// Certificate-storage defaults: BinarySecurityToken embedding, PKCS7 token type and a
    /// generated token id.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage)
    {
        TElDCAsyncState Result = InitiateAsyncSign(CertStorage, TSBXMLWSSEmbedCertificate.InBinarySecurityToken);
        return Result;
    }

    /// <summary>
    /// PKCS7 is the default token type for the storage overloads, unlike X509v3 for a single
    /// certificate.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage,
                                        TSBXMLWSSEmbedCertificate EmbedCertificate)
    {
        TElDCAsyncState Result = InitiateAsyncSign(CertStorage, EmbedCertificate, TSBXMLWSSETokenType.PKCS7, "");
        return Result;
    }

    public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage,
                                        TSBXMLWSSEmbedCertificate EmbedCertificate,
                                        string TokenID)
    {
        TElDCAsyncState Result = InitiateAsyncSign(CertStorage, EmbedCertificate, TSBXMLWSSETokenType.PKCS7, TokenID);
        return Result;
    }

    /// <summary>
    /// Same async wrapping as the certificate form, around the certificate-storage Sign.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage,
                                        TSBXMLWSSEmbedCertificate EmbedCertificate,
                                        TSBXMLWSSETokenType TokenType,
                                        string TokenID)
    {
        TElDCAsyncState Result;
        BeginAsyncOperation(null, EmptyArray());
        try
        {
            Sign(CertStorage, EmbedCertificate, TokenType, TokenID);
        }
        finally
        {
            Result = EndAsyncOperation();
        }

        return Result;
    }

    /// <summary>
    /// Async wrapping around the key-data Sign, which adds no token or token reference.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElXMLKeyInfoData KeyData,
                                        short SignatureMethod,
                                        bool EmbedKeyInSignature)
    {
        TElDCAsyncState Result;
        BeginAsyncOperation(null, EmptyArray());
        try
        {
            Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
        }
        finally
        {
            Result = EndAsyncOperation();
        }

        return Result;
    }

    /// <summary>
    /// Rejected because this handler chooses the signature's parent itself; every signing path here
    /// places it under the Security header.
    /// </summary>
    public override TElDCAsyncState InitiateAsyncSign(TElXMLDOMElement ParentElement,
                                                      TElX509Certificate Certificate,
                                                      bool IncludeKey,
                                                      bool IncludeKeyValue,
                                                      short IncludeDataParams)
    {
        throw new EElXMLSOAPSecurityError(SB_XSECURITY_BAD_COMBINATION, "This combination of parameters could not be used for this signature handler");
    }

    /// <summary>
    /// Rejected for the same reason as the certificate form with a parent element.
    /// </summary>
    public override TElDCAsyncState InitiateAsyncSign(TElXMLDOMElement ParentElement,
                                                      TElCustomCertStorage CertStorage,
                                                      bool IncludeKey,
                                                      bool IncludeKeyValue,
                                                      short IncludeDataParams)
    {
        throw new EElXMLSOAPSecurityError(SB_XSECURITY_BAD_COMBINATION, "This combination of parameters could not be used for this signature handler");
    }

    /// <summary>
    /// Rejected; use the key-data overload without a parent element.
    /// </summary>
    public override TElDCAsyncState InitiateAsyncSign(TElXMLDOMElement ParentElement,
                                                      TElXMLKeyInfoData KeyData,
                                                      short SignatureMethod,
                                                      bool IncludeKey)
    {
        throw new EElXMLSOAPSecurityError(SB_XSECURITY_BAD_COMBINATION, "This combination of parameters could not be used for this signature handler");
    }

    /// <summary>
    /// Same defaults as the parameterless certificate call, with caller-supplied operation
    /// parameters.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars)
    {
        TElDCAsyncState Result = InitiateAsyncSign(Pars, (TElX509Certificate)null, TSBXMLWSSEmbedCertificate.None, "");
        return Result;
    }

    /// <summary>
    /// Defaults to BinarySecurityToken embedding, as the form without Pars does.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate)
    {
        TElDCAsyncState Result = InitiateAsyncSign(Pars, Certificate, TSBXMLWSSEmbedCertificate.InBinarySecurityToken);
        return Result;
    }

    /// <summary>
    /// X509v3 token type and a generated token id.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate,
                                        TSBXMLWSSEmbedCertificate EmbedCertificate)
    {
        TElDCAsyncState Result = InitiateAsyncSign(Pars, Certificate, EmbedCertificate, TSBXMLWSSETokenType.X509v3, "");
        return Result;
    }

    /// <summary>
    /// Token id is passed through; an empty one is generated in Sign.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate,
                                        TSBXMLWSSEmbedCertificate EmbedCertificate,
                                        string TokenID)
    {
        TElDCAsyncState Result = InitiateAsyncSign(Pars, Certificate, EmbedCertificate, TSBXMLWSSETokenType.X509v3, TokenID);
        return Result;
    }

    /// <summary>
    /// Same as the certificate async form but opens the operation with the caller's Pars instead of
    /// null.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate,
                                        TSBXMLWSSEmbedCertificate EmbedCertificate,
                                        TSBXMLWSSETokenType TokenType,
                                        string TokenID)
    {
        TElDCAsyncState Result;
        BeginAsyncOperation(Pars, EmptyArray());
        try
        {
            Sign(Certificate, EmbedCertificate, TokenType, TokenID);
        }
        finally
        {
            Result = EndAsyncOperation();
        }

        return Result;
    }

    /// <summary>
    /// Storage defaults with caller parameters: BinarySecurityToken embedding.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage)
    {
        TElDCAsyncState Result = InitiateAsyncSign(Pars, CertStorage, TSBXMLWSSEmbedCertificate.InBinarySecurityToken);
        return Result;
    }

    /// <summary>
    /// PKCS7 token type and a generated id.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage,
                                        TSBXMLWSSEmbedCertificate EmbedCertificate)
    {
        TElDCAsyncState Result = InitiateAsyncSign(Pars, CertStorage, EmbedCertificate, TSBXMLWSSETokenType.PKCS7, "");
        return Result;
    }

    /// <summary>
    /// Token id passed through to the full overload.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage,
                                        TSBXMLWSSEmbedCertificate EmbedCertificate,
                                        string TokenID)
    {
        TElDCAsyncState Result = InitiateAsyncSign(Pars, CertStorage, EmbedCertificate, TSBXMLWSSETokenType.PKCS7, TokenID);
        return Result;
    }

    /// <summary>
    /// Same as the storage async form, with Pars passed to BeginAsyncOperation.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage,
                                        TSBXMLWSSEmbedCertificate EmbedCertificate,
                                        TSBXMLWSSETokenType TokenType,
                                        string TokenID)
    {
        TElDCAsyncState Result;
        BeginAsyncOperation(Pars, EmptyArray());
        try
        {
            Sign(CertStorage, EmbedCertificate, TokenType, TokenID);
        }
        finally
        {
            Result = EndAsyncOperation();
        }

        return Result;
    }

    /// <summary>
    /// Key-data signing wrapped with the caller's Pars.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLKeyInfoData KeyData,
                                        short SignatureMethod,
                                        bool EmbedKeyInSignature)
    {
        TElDCAsyncState Result;
        BeginAsyncOperation(Pars, EmptyArray());
        try
        {
            Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
        }
        finally
        {
            Result = EndAsyncOperation();
        }

        return Result;
    }

    /// <summary>
    /// Rejected like the parameterless parent-element overloads.
    /// </summary>
    public override TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLDOMElement ParentElement,
                                                      TElX509Certificate Certificate,
                                                      bool IncludeKey,
                                                      bool IncludeKeyValue,
                                                      short IncludeDataParams)
    {
        throw new EElXMLSOAPSecurityError(SB_XSECURITY_BAD_COMBINATION, "This combination of parameters could not be used for this signature handler");
    }

    /// <summary>
    /// Rejected; the parent is always the Security header.
    /// </summary>
    public override TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLDOMElement ParentElement,
                                                      TElCustomCertStorage CertStorage,
                                                      bool IncludeKey,
                                                      bool IncludeKeyValue,
                                                      short IncludeDataParams)
    {
        throw new EElXMLSOAPSecurityError(SB_XSECURITY_BAD_COMBINATION, "This combination of parameters could not be used for this signature handler");
    }

    /// <summary>
    /// Rejected; use the key-data overload with Pars and no parent.
    /// </summary>
    public override TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLDOMElement ParentElement,
        TElXMLKeyInfoData KeyData,
        short SignatureMethod,
        bool IncludeKey)
    {
        throw new EElXMLSOAPSecurityError(SB_XSECURITY_BAD_COMBINATION, "This combination of parameters could not be used for this signature handler");
    }

    /// <summary>
    /// Like the four-argument certificate form, but the caller's AdditionalData is handed to
    /// BeginAsyncOperation instead of an empty array.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate,
                                        TSBXMLWSSEmbedCertificate EmbedCertificate,
                                        TSBXMLWSSETokenType TokenType,
                                        string TokenID,
                                        byte[] AdditionalData)
    {
        TElDCAsyncState Result;
        BeginAsyncOperation(null, AdditionalData);
        try
        {
            Sign(Certificate, EmbedCertificate, TokenType, TokenID);
        }
        finally
        {
            Result = EndAsyncOperation();
        }

        return Result;
    }

    /// <summary>
    /// Storage form with caller AdditionalData.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage,
                                        TSBXMLWSSEmbedCertificate EmbedCertificate,
                                        TSBXMLWSSETokenType TokenType,
                                        string TokenID,
                                        byte[] AdditionalData)
    {
        TElDCAsyncState Result;
        BeginAsyncOperation(null, AdditionalData);
        try
        {
            Sign(CertStorage, EmbedCertificate, TokenType, TokenID);
        }
        finally
        {
            Result = EndAsyncOperation();
        }

        return Result;
    }

    /// <summary>
    /// Key-data form with caller AdditionalData.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElXMLKeyInfoData KeyData,
                                        short SignatureMethod,
                                        bool EmbedKeyInSignature,
                                        byte[] AdditionalData)
    {
        TElDCAsyncState Result;
        BeginAsyncOperation(null, AdditionalData);
        try
        {
            Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
        }
        finally
        {
            Result = EndAsyncOperation();
        }

        return Result;
    }

    /// <summary>
    /// Carries both Pars and AdditionalData into the async operation.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars,
                                        TElX509Certificate Certificate,
                                        TSBXMLWSSEmbedCertificate EmbedCertificate,
                                        TSBXMLWSSETokenType TokenType,
                                        string TokenID,
                                        byte[] AdditionalData)
    {
        TElDCAsyncState Result;
        BeginAsyncOperation(Pars, AdditionalData);
        try
        {
            Sign(Certificate, EmbedCertificate, TokenType, TokenID);
        }
        finally
        {
            Result = EndAsyncOperation();
        }

        return Result;
    }

    /// <summary>
    /// Storage form carrying both Pars and AdditionalData.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars,
        TElCustomCertStorage CertStorage,
        TSBXMLWSSEmbedCertificate EmbedCertificate,
        TSBXMLWSSETokenType TokenType,
        string TokenID,
        byte[] AdditionalData)
    {
        TElDCAsyncState Result;
        BeginAsyncOperation(Pars, AdditionalData);
        try
        {
            Sign(CertStorage, EmbedCertificate, TokenType, TokenID);
        }
        finally
        {
            Result = EndAsyncOperation();
        }

        return Result;
    }

    /// <summary>
    /// Key-data form carrying both Pars and AdditionalData.
    /// </summary>
    public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars,
        TElXMLKeyInfoData KeyData,
        short SignatureMethod,
        bool EmbedKeyInSignature,
        byte[] AdditionalData)
    {
        TElDCAsyncState Result;
        BeginAsyncOperation(Pars, AdditionalData);
        try
        {
            Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
        }
        finally
        {
            Result = EndAsyncOperation();
        }

        return Result;
    }

    /// <summary>
    /// Defaults to embedding the certificate in a new BinarySecurityToken.
    /// </summary>
    public void Sign(TElX509Certificate Certificate)
    {
        Sign(Certificate, TSBXMLWSSEmbedCertificate.InBinarySecurityToken);
    }

    /// <summary>
    /// X509v3 token type and a generated id.
    /// </summary>
    public void Sign(TElX509Certificate Certificate,
                     TSBXMLWSSEmbedCertificate EmbedCertificate)
    {
        Sign(Certificate, EmbedCertificate, TSBXMLWSSETokenType.X509v3, "");
    }

    /// <summary>
    /// A non-empty id may name an existing token to reuse.
    /// </summary>
    public void Sign(TElX509Certificate Certificate,
                     TSBXMLWSSEmbedCertificate EmbedCertificate,
                     string TokenID)
    {
        Sign(Certificate, EmbedCertificate, TSBXMLWSSETokenType.X509v3, TokenID);
    }


    /// <summary>
    /// Embed modes: InBinarySecurityToken, Other and Reference all get a token plus a direct
    /// SecurityTokenReference; Reference also signs the token itself; None and Other set IncludeKey
    /// so the base puts key data into the signature directly. So None gives key data only, Other
    /// gives both, and the other two give the token reference only. The signature is always created
    /// under the Security header element.
    /// </summary>
    public void Sign(TElX509Certificate Certificate,
                     TSBXMLWSSEmbedCertificate EmbedCertificate,
                     TSBXMLWSSETokenType TokenType,
                     string TokenID)
    {
        TElXMLWSSEBinarySecurityToken Token;
        TElXMLReference Reference;

        TElXMLDOMElement Element;
        bool IncludeKey = false;

        EnsureSecurityHeader();
        if ((EmbedCertificate == TSBXMLWSSEmbedCertificate.InBinarySecurityToken) ||
            (EmbedCertificate == TSBXMLWSSEmbedCertificate.Other) ||
            (EmbedCertificate == TSBXMLWSSEmbedCertificate.Reference))
        {
            Element = null;
            // A given id is first looked up by wsu:Id in the whole envelope; when found, that
            // element is reused and no new token or certificate is added.
            if ((TokenID == null ? 0 : TokenID.Length) > 0)
                Element = FindElementById(FSOAPMessage.Envelope.XMLElement, TokenID, WSUNamespaceURI);
            if (Element == null)
            {
                // With no id given, one is made as "id-" followed by a random number below
                // 0x7FFFFFFF, e.g. "id-123456789". A given id that matched nothing is kept and
                // becomes the new token's id.
                if ((TokenID == null ? 0 : TokenID.Length) == 0)
                    TokenID = "id-" + IntToStr(SBRndGenerate(0x7FFFFFFF));

                Token = new TElXMLWSSEBinarySecurityToken();
                // The new token is added to the held security header, so it sits next to the
                // signature.
                FSecurityHeader.AddToken(Token);
                Element = Token.XMLElement;
                Token.SetCertificate(Certificate, TokenType);
                Token.ID = TokenID;
            }

            // Only Reference mode adds a signed reference to the token element, so the token is
            // covered by the signature.
            if (EmbedCertificate == TSBXMLWSSEmbedCertificate.Reference)
            {
                Reference = CreateStandardReference();
                FReferences.Add(Reference);

                Reference.URI = "#" + TokenID;
                // URINode is set to the element directly rather than left to ResolveReferences.
                Reference.URINode = Element;
            }

            // Held in FSecurityTokenReference until DoBeforeSign adds it to KeyInfo; the value
            // type follows the token type.
            FSecurityTokenReference = new TElXMLWSSESecurityTokenReference(true);
            FSecurityTokenReference.ReferenceType = rtDirectReference;
            FSecurityTokenReference.Reference.URI = "#" + TokenID;
            FSecurityTokenReference.Reference.ValueType = WSSETokenTypeToURI(TokenType);
        }

        if ((EmbedCertificate == TSBXMLWSSEmbedCertificate.None) ||
            (EmbedCertificate == TSBXMLWSSEmbedCertificate.Other))
            IncludeKey = true;

        // Signs into the Security header with IncludeKeyValue true and the default data
        // parameters.
        base.Sign(FSecurityHeader.XMLElement, Certificate, IncludeKey, true, IncludeDataParamsDefault);
    }

    /// <summary>
    /// Storage defaults: BinarySecurityToken embedding.
    /// </summary>
    public void Sign(TElCustomCertStorage CertStorage)
    {
        Sign(CertStorage, TSBXMLWSSEmbedCertificate.InBinarySecurityToken);
    }

    /// <summary>
    /// PKCS7 token type and a generated id.
    /// </summary>
    public void Sign(TElCustomCertStorage CertStorage,
                     TSBXMLWSSEmbedCertificate EmbedCertificate)
    {
        Sign(CertStorage, EmbedCertificate, TSBXMLWSSETokenType.PKCS7, "");
    }

    /// <summary>
    /// A non-empty id may name an existing token to reuse.
    /// </summary>
    public void Sign(TElCustomCertStorage CertStorage,
                     TSBXMLWSSEmbedCertificate EmbedCertificate,
                     string TokenID)
    {
        Sign(CertStorage, EmbedCertificate, TSBXMLWSSETokenType.PKCS7, TokenID);
    }

    /// <summary>
    /// Same flow as the single-certificate Sign, except that a new token receives every certificate
    /// in CertStorage through SetCertificates and the base call takes the storage.
    /// </summary>
    public void Sign(TElCustomCertStorage CertStorage,
                     TSBXMLWSSEmbedCertificate EmbedCertificate,
                     TSBXMLWSSETokenType TokenType,
                     string TokenID)
    {
        TElXMLWSSEBinarySecurityToken Token;
        TElXMLReference Reference;

        TElXMLDOMElement Element;
        bool IncludeKey = false;

        EnsureSecurityHeader();
        if ((EmbedCertificate == TSBXMLWSSEmbedCertificate.InBinarySecurityToken) ||
            (EmbedCertificate == TSBXMLWSSEmbedCertificate.Other) ||
            (EmbedCertificate == TSBXMLWSSEmbedCertificate.Reference))
        {
            Element = null;
            // Looks up a given id by wsu:Id in the envelope; a match is reused as the token
            // element.
            if ((TokenID == null ? 0 : TokenID.Length) > 0)
                Element = FindElementById(FSOAPMessage.Envelope.XMLElement, TokenID, WSUNamespaceURI);
            if (Element == null)
            {
                // Generates "id-" plus a random number when no id was given.
                if ((TokenID == null ? 0 : TokenID.Length) == 0)
                    TokenID = "id-" + IntToStr(SBRndGenerate(0x7FFFFFFF));

                Token = new TElXMLWSSEBinarySecurityToken();
                FSecurityHeader.AddToken(Token);
                Element = Token.XMLElement;
                Token.SetCertificates(CertStorage, TokenType);
                Token.ID = TokenID;
            }

            // Reference mode also signs the token element.
            if (EmbedCertificate == TSBXMLWSSEmbedCertificate.Reference)
            {
                Reference = CreateStandardReference();
                FReferences.Add(Reference);

                Reference.URI = "#" + TokenID;
                Reference.URINode = Element;
            }

            // Pending token reference, moved into KeyInfo by DoBeforeSign.
            FSecurityTokenReference = new TElXMLWSSESecurityTokenReference(true);
            FSecurityTokenReference.ReferenceType = rtDirectReference;
            FSecurityTokenReference.Reference.URI = "#" + TokenID;
            FSecurityTokenReference.Reference.ValueType = WSSETokenTypeToURI(TokenType);
        }

        if ((EmbedCertificate == TSBXMLWSSEmbedCertificate.None) ||
            (EmbedCertificate == TSBXMLWSSEmbedCertificate.Other))
            IncludeKey = true;

        // Storage-based base signing under the Security header.
        base.Sign(FSecurityHeader.XMLElement, CertStorage, IncludeKey, true, IncludeDataParamsDefault);
    }

    /// <summary>
    /// Raw key signing: no token or token reference is created, and EmbedKeyInSignature decides
    /// whether the base includes the key.
    /// </summary>
    public void Sign(TElXMLKeyInfoData KeyData,
                     short SignatureMethod,
                     bool EmbedKeyInSignature)
    {
        EnsureSecurityHeader();
        base.Sign(FSecurityHeader.XMLElement, KeyData, SignatureMethod, EmbedKeyInSignature);
    }

    /// <summary>
    /// Rejected; the certificate overloads without a parent element choose the Security header
    /// themselves.
    /// </summary>
    public override void Sign(TElXMLDOMElement ParentElement,
                              TElX509Certificate Certificate,
                              bool IncludeKey,
                              bool IncludeKeyValue,
                              short IncludeDataParams)
    {
        throw new EElXMLSOAPSecurityError(SB_XSECURITY_BAD_COMBINATION, "This combination of parameters could not be used for this signature handler");
    }

    /// <summary>
    /// Rejected for the same reason.
    /// </summary>
    public override void Sign(TElXMLDOMElement ParentElement,
                              TElCustomCertStorage CertStorage,
                              bool IncludeKey,
                              bool IncludeKeyValue,
                              short IncludeDataParams)
    {
        throw new EElXMLSOAPSecurityError(SB_XSECURITY_BAD_COMBINATION, "This combination of parameters could not be used for this signature handler");
    }

    /// <summary>
    /// Rejected; use the key-data overload without a parent.
    /// </summary>
    public override void Sign(TElXMLDOMElement ParentElement,
                              TElXMLKeyInfoData KeyData,
                              short SignatureMethod,
                              bool IncludeKey)
    {
        throw new EElXMLSOAPSecurityError(SB_XSECURITY_BAD_COMBINATION, "This combination of parameters could not be used for this signature handler");
    }

    /// <summary>
    /// Reading gives the header held now, which may be null before the first Sign; writing goes
    /// through SetSecurityHeader and its IsCalculated check.
    /// </summary>
    public TElXMLWSSESecurity SecurityHeader 
    {
        get
        {
            return FSecurityHeader;
        }
        set
        {
            SetSecurityHeader(value);
        }
    }

    /// <summary>
    /// Returns the single MetaClass instance for this handler type.
    /// </summary>
    public override TElXMLSOAPCustomSignatureHandler.MetaClass GetMetaClass()
    {
        return MetaClass.Instance;
    }

    /// <summary>
    /// Factory and type descriptor for this handler; its members delegate to the static methods and
    /// constructors of the outer class.
    /// </summary>
    public new class MetaClass : TElXMLSOAPBaseSignatureHandler.MetaClass
    {
        /// <summary>
        /// Single shared instance created by the static constructor.
        /// </summary>
        public static readonly MetaClass Instance;

        protected MetaClass() : base()
        {
        }

        static MetaClass()
        {
            Instance = new MetaClass();
        }

        public override Type ActualType()
        {
            return typeof(TElXMLWSSSignatureHandler);
        }

        /// <summary>
        /// Delegates to the static check, which requires a wsse:Security parent.
        /// </summary>
        protected internal override bool IsSignatureSupported(TElXMLDOMElement SignatureElement)
        {
            return TElXMLWSSSignatureHandler.IsSignatureSupported(SignatureElement);
        }

        public override string GetName()
        {
            return TElXMLWSSSignatureHandler.GetName();
        }

        /// <summary>
        /// Creates a handler bound to the given owner component.
        /// </summary>
        public override object @new(TSBComponentBase Owner)
        {
            return new TElXMLWSSSignatureHandler(Owner);
        }

        /// <summary>
        /// Creates a handler without an owner.
        /// </summary>
        public override object @new()
        {
            return new TElXMLWSSSignatureHandler();
        }
    }

    public TElXMLWSSSignatureHandler(TSBComponentBase Owner) : base(Owner)
        {
        }

    public TElXMLWSSSignatureHandler() : base()
    {
    }

    /// <summary>
    /// Collects the elements a token reference points at, in a new node set the caller must
    /// release. A direct reference yields at most one element, searched in the whole document first
    /// by wsu:Id and then through FindElementById without a namespace. An embedded reference yields
    /// every child element of the embedded node, skipping non-element nodes. Any other reference
    /// type, or an id that cannot be found, gives an empty set.
    /// </summary>
    public TElXMLNodeSet GetReferredTokens(TElXMLWSSESecurityTokenReference TokenRef)
    {
        TElXMLDOMElement Element;
        TElXMLDOMNode Child;
        string LocalUri = null;
        TElXMLNodeSet Result = new TElXMLNodeSet(false);
        if (TokenRef.ReferenceType == rtDirectReference)
        {
            // ExtractIdFromLocalURI must succeed and give a non-empty id; otherwise the set stays
            // empty.
            if (ExtractIdFromLocalURI(TokenRef.Reference.URI, out LocalUri) && ((LocalUri == null ? 0 : LocalUri.Length) > 0))
            {
                Element = FindElementById(FXMLElement.OwnerDocument.DocumentElement, LocalUri, WSUNamespaceURI);
                if (Element == null)
                    Element = FindElementById(FXMLElement.OwnerDocument.DocumentElement, LocalUri);
                if (Element != null)
                    Result.Add(Element);
                ReleaseString(ref LocalUri);
            }
        }
        else if (TokenRef.ReferenceType == rtEmbedded && TokenRef.EmbeddedNode != null)
        {
            for (Child = TokenRef.EmbeddedNode.FirstChild; Child != null; Child = Child.NextSibling)
                if (Child.NodeType == xeElement)
                    Result.Add(Child);
        }
        return Result;
    }

    /// <summary>
    /// Linear search over all security headers of the message and all their tokens, comparing
    /// XMLElement by reference. Returns the first match, or null when the element belongs to no
    /// loaded token, as for an element that was never parsed as a token.
    /// </summary>
    public TElXMLWSSEBaseToken GetTokenByElement(TElXMLDOMElement Element)
    {
        TElXMLWSSESecurity Security;
        int i;
        int j;

        for (i = 0; i <= FSOAPMessage.SecurityHeaderCount - 1; i++)
        {
            Security = FSOAPMessage.get_SecurityHeaders(i);
            for (j = 0; j <= Security.TokenCount - 1; j++)
            {
                if (Security[j].XMLElement == Element)
                {
                    return Security[j];
                }
            }
        }

        TElXMLWSSEBaseToken Result = null;
        return Result;
    }
}

}
