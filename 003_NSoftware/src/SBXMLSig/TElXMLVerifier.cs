/*
 * Verifies an XML-DSig signature, or an AuthSignature element in an urn:org:ebics: or H003
 * namespace, loaded from a DOM tree. Load finds the signature element and parses it. It
 * canonicalizes SignedInfo into UTF-8 bytes, maps the SignatureMethod URI to numeric method codes,
 * resolves each reference's target node and computes SignatureType flags. ValidateSignature checks
 * SignatureValue over those bytes with an HMAC key or a public key, trying several key candidates
 * in turn, and ValidateReference(s) recompute reference digests. Load must run first, since every
 * later call reads the state it fills.
 */
using System;
using SBXMLAdESIntf;
using SBXMLDefs;
using SBXMLSec;
using SBXMLUtils;
using SBCustomCertStorage;
using SBX509;
using SBPublicKeyCrypto;
using SBStrUtils;
using SBBaseClasses;
using SBUtils;
using SBTypes;
using SBXMLCore;

#pragma warning disable 1591, 114

namespace SBXMLSig
{
    [PopulateAsyncMethods(true)]
    public partial class TElXMLVerifier : TElXMLSigProcessor
    {
        /// <summary>
        /// Optional; when set, Load passes it this verifier after the reference list is assigned.
        /// </summary>
        protected TElXAdESVerifier FXAdESProcessor;
        /// <summary>
        /// Key for HMAC signature methods; when it is null and the method type is 1, validation
        /// returns false and KeyDataNeeded becomes true.
        /// </summary>
        protected TElXMLKeyInfoHMACData FHMACKey;
        /// <summary>
        /// Bit flags set by Load: 4 when a reference has an empty URI or names an ID not found
        /// inside the Signature element, 2 when a referenced ID is found inside it; set to exactly
        /// 1 when no ordinary data is referenced and the Signature element sits directly under the
        /// document node. RemoveSignature reads bit 2.
        /// </summary>
        protected short FSignatureType;
        /// <summary>
        /// Reset at the start of each InternalValidateSignature call; set when the key needed by
        /// the chosen method is absent or of the wrong class.
        /// </summary>
        protected bool FKeyDataNeeded;
        /// <summary>
        /// Attribute name ValidateReference uses to find ID targets; empty means FindElementById's
        /// default lookup. Load calls Clear, which empties it, so it must be set after Load.
        /// </summary>
        protected string FIDAttrName;
        /// <summary>
        /// Returns the verifier to an unloaded state and is called first by Load. The reference
        /// list is freed only when owned; otherwise only the field is dropped, because Load points
        /// it at the parsed signature's own list.
        /// </summary>
        protected void Clear()
        {
            TElXMLVerifier __self = this;
            object tmp;
            if (FOwnReferences)
            {
                tmp = FReferences;
                SBUtils.__Global.FreeAndNil(ref tmp);
                FReferences = (TElXMLReferenceList)tmp;
            }
            else
            {
                FReferences = null;
            }

            FOwnReferences = false;
            FKeyName = SBXMLDefs.__Global.EmptyXMLString;
            // Empty SignedInfo bytes make InternalValidateSignature return false until Load fills
            // them again.
            SBUtils.__Global.SetLength(ref FSignedInfo, 0);
            tmp = FSignature;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FSignature = (TElXMLSignature)tmp;
            __self.ClearSignatureMethodParameters();
            FSignatureType = (short)0;
            FKeyDataNeeded = false;
            FIDAttrName = "";
        }

        /// <summary>
        /// Checks SignatureValue against the canonical SignedInfo bytes with the current key and
        /// returns false rather than throwing when data or key is missing. HMAC methods (type 1)
        /// recompute the MAC with FHMACKey. Other methods pick DSA, GOST, ECDSA or RSA by
        /// FSignatureMethod and require key material of the matching class. ValidateSignature calls
        /// it repeatedly, swapping FKeyData between attempts.
        /// </summary>
        protected bool InternalValidateSignature()
        {
            TElXMLVerifier __self = this;
            byte[] Hash = null;
            bool Result = false;
            // Cleared first so a true value from an earlier attempt never survives a later call.
            FKeyDataNeeded = false;
            byte[] tmp;
            // No parsed signature, or no canonical SignedInfo because Load found no SignedInfo
            // element, leaves nothing to verify.
            if (FSignature == null || (tmp = FSignedInfo) == null || (((System.Array)tmp).Length == 0))
            {
                return Result;
            }

            byte[] tmp2;
            // An empty SignatureValue fails at once.
            if ((tmp2 = __self.Signature.SignatureValue.Value) == null || (((System.Array)tmp2).Length == 0))
            {
                return Result;
            }

            try
            {
                if (FSignatureMethodType == 1)
                {
                    if (FHMACKey == null)
                    {
                        FKeyDataNeeded = true;
                        return Result;
                    }

                    // Computes the MAC over the canonical SignedInfo bytes; FMACMethod is the code
                    // 0 to 6 that Load mapped from the HMAC URI.
                    Hash = __self.CalculateHMAC(FSignedInfo, FHMACKey.Key, FMACMethod);
                    // A positive HMACOutputLength, in bits, means a truncated MAC, so only the
                    // leading bytes are compared.
                    if (__self.Signature.SignedInfo.SignatureMethod.HMACOutputLength > 0)
                    {
                        int OutputLength = __self.Signature.SignedInfo.SignatureMethod.HMACOutputLength;
                        int HashBits = (Hash != null ? ((System.Array)Hash).Length : 0) * 8;
                        int ValueLen = __self.Signature.SignatureValue.FValue != null
                            ? ((System.Array)__self.Signature.SignatureValue.FValue).Length
                            : 0;
                        // A truncation length is rejected when it is below 80 bits, below half the
                        // MAC, above the MAC, or longer than the stored value. Example:
                        // HMAC-SHA256 gives 32 bytes, so HashBits is 256. OutputLength 128 passes
                        // (128 ≥ 80, 128 ≥ 128, 128 ≤ 256) and needs a stored value of at least 16
                        // bytes. OutputLength 64 fails the 80-bit floor.
                        if (OutputLength < 80 || OutputLength < (HashBits >> 1) || OutputLength > HashBits ||
                            ValueLen < (OutputLength >> 3))
                        {
                            Result = false;
                        }
                        else
                        {
                            // Compares OutputLength >> 3 bytes from the start of both arrays; 128
                            // bits gives 16 bytes, and any bits beyond a whole byte are dropped by
                            // the shift.
                            Result = SBUtils.__Global.CompareMem(__self.Signature.SignatureValue.FValue, 0, Hash, 0,
                                OutputLength >> 3);
                        }
                    }
                    else
                    {
                        // Without truncation, the whole stored value must equal the whole computed
                        // MAC.
                        Result = SBUtils.__Global.CompareMem(__self.Signature.SignatureValue.FValue, Hash);
                    }
                }
                else
                {
                    // Runs on every attempt, before FKeyMaterial is read by the checks below.
                    __self.UpdateKeyMaterial(false, null);
                    // Codes 0 and 12 are the dsa-sha1 and dsa-sha256 URIs mapped in Load.
                    if (FSignatureMethod == 0 || FSignatureMethod == 12)
                    {
                        if (FKeyMaterial == null || !(FKeyMaterial is TElDSAKeyMaterial))
                        {
                            FKeyDataNeeded = true;
                            return Result;
                        }

                        // The verify result is cast to int and only 0 counts as valid; the GOST,
                        // ECDSA and RSA branches below use the same test.
                        Result = (int) __self.VerifyDSA(FSignedInfo, __self.Signature.SignatureValue.FValue,
                            FKeyMaterial as TElDSAKeyMaterial, FSignatureMethod) == 0;
                    }
                    else if (FSignatureMethod == 8 || FSignatureMethod == 9)
                    {
                        // Codes 8 and 9 come from the two GOST algorithm constants matched in
                        // Load, and each code needs its own key material class, so a key of the
                        // other class is refused.
                        if (FKeyMaterial == null ||
                            !((FSignatureMethod == 8 && (FKeyMaterial is TElGOST94KeyMaterial)) ||
                              (FSignatureMethod == 9 && (FKeyMaterial is TElGOST2001KeyMaterial))))
                        {
                            FKeyDataNeeded = true;
                            return Result;
                        }

                        // Passes the SignatureMethod parameters that Load cloned, which VerifyGOST
                        // hands to the digest calculation.
                        Result = (int) __self.VerifyGOST(FSignedInfo, __self.Signature.SignatureValue.FValue,
                            FKeyMaterial, FSignatureMethod, FSignatureMethodParameters) == 0;
                    }
                    else if (FSignatureMethod == 7 || FSignatureMethod == 13 || FSignatureMethod == 14 ||
                             FSignatureMethod == 15 || FSignatureMethod == 16 || FSignatureMethod == 17 ||
                             FSignatureMethod == 18)
                    {
                        // Codes 7 and 13 to 18 are the ECDSA URIs for SHA-1, SHA-224, SHA-256,
                        // SHA-384, SHA-512, RIPEMD-160 and Whirlpool.
                        if (FKeyMaterial == null || !(FKeyMaterial is TElECKeyMaterial))
                        {
                            FKeyDataNeeded = true;
                            return Result;
                        }

                        Result = (int) __self.VerifyECDSA(FSignedInfo, __self.Signature.SignatureValue.FValue,
                            FKeyMaterial as TElECKeyMaterial, FSignatureMethod) == 0;
                    }
                    else
                    {
                        // Every remaining code is treated as RSA, including the PKCS#1 and the
                        // rsa-pss/MGF1 codes; VerifyRSA throws for a code outside its lists.
                        if (FKeyMaterial == null || !(FKeyMaterial is TElRSAKeyMaterial))
                        {
                            FKeyDataNeeded = true;
                            return Result;
                        }

                        Result = (int) __self.VerifyRSA(FSignedInfo, __self.Signature.SignatureValue.FValue,
                            FKeyMaterial as TElRSAKeyMaterial, FSignatureMethod) == 0;
                    }
                }
            }
            finally
            {
                // Wipes the computed MAC on every exit, including the early returns above.
                SBUtils.__Global.ReleaseArray(ref Hash);
            }

            return Result;
        }

        /// <summary>
        /// Hashes Buf, then verifies Sig against that digest in binary form. AMethod 8 selects the
        /// GOST 94 engine and any other value selects the 2001 engine. The engine is freed and the
        /// digest wiped even if verification throws.
        /// </summary>
        protected TSBPublicKeyVerificationResult VerifyGOST(byte[] Buf, byte[] Sig,
            TElPublicKeyMaterial KeyMaterial, short AMethod, TElXMLAlgorithmParameters Parameters)
        {
            TSBPublicKeyVerificationResult result;
            // The digest code and parameters do not depend on AMethod, so both GOST variants hash
            // the data in the same way.
            byte[] Hash = SBXMLSec.__Global.CalculateDigest(Buf, 8, Parameters, FCryptoProviderManager);
            TElPublicKeyCrypto Engine;
            if (AMethod == 8)
            {
                Engine = new TElGOST94PublicKeyCrypto(FCryptoProviderManager, null);
            }
            else
            {
                Engine = new TElGOST2001PublicKeyCrypto(FCryptoProviderManager, null);
            }

            try
            {
                Engine.KeyMaterial = KeyMaterial;
                Engine.InputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
                Engine.OutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
                // The input is already a digest, so the engine verifies against it without hashing
                // again.
                Engine.InputIsHash = true;
                Engine.HashAlgorithm = 28940;
                result = Engine.VerifyDetached(Hash, 0,
                    Hash != null ? ((System.Array)Hash).Length : 0, Sig, 0, Sig != null ? ((System.Array)Sig).Length : 0);
            }
            finally
            {
                object tmp = Engine;
                SBUtils.__Global.FreeAndNil(ref tmp);
                Engine = (TElPublicKeyCrypto)tmp;
                SBUtils.__Global.ReleaseArray(ref Hash);
            }

            return result;
        }

        /// <summary>
        /// Hashes Buf with the digest tied to AMethod and verifies Sig with an RSA engine: PKCS#1
        /// for codes 1–6, 10 and 11, PSS for codes 19–27. Any other code throws before an engine is
        /// created.
        /// </summary>
        protected TSBPublicKeyVerificationResult VerifyRSA(byte[] Buf, byte[] Sig,
            TElRSAKeyMaterial KeyMaterial, short AMethod)
        {
            TSBPublicKeyVerificationResult result;
            TElRSAPublicKeyCrypto Engine;
            byte[] Hash;
            // For code 19, the generic rsa-pss URI, the digest comes from the key material's
            // HashAlgorithm instead of the method code.
            short HashAlgorithm = SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(AMethod);
            if (AMethod == 19)
            {
                HashAlgorithm = SBXMLSec.__Global.HashAlgorithmToDigestMethod(KeyMaterial.HashAlgorithm);
            }

            Hash = SBXMLSec.__Global.CalculateDigest(Buf, HashAlgorithm, FCryptoProviderManager);
            int Scheme;
            // Codes 1–6, 10 and 11 are the RSA PKCS#1 URIs from Load; codes 19–27 are rsa-pss and
            // the MGF1 URIs.
            switch (AMethod)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 10:
                case 11:
                {
                    Scheme = 0;
                    break;
                }

                case 19:
                case 20:
                case 21:
                case 22:
                case 23:
                case 24:
                case 25:
                case 26:
                case 27:
                {
                    Scheme = 11;
                    break;
                }

                default:
                {
                    // Reached when InternalValidateSignature's RSA fallback branch receives a code
                    // outside both lists.
                    throw new EElXMLSecurityError(725779,
                        "Signature method not supported for this type of the certificate.");
                }
            }

            Engine = new TElRSAPublicKeyCrypto(Scheme, FCryptoProviderManager, null);
            try
            {
                Engine.KeyMaterial = KeyMaterial;
                Engine.InputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
                Engine.OutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
                Engine.InputIsHash = true;
                Engine.UseAlgorithmPrefix = true;
                // Scheme 11 is the value the switch gives to the PSS codes, so it selects PSS mode
                // here.
                if (Scheme == 11)
                {
                    Engine.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
                }
                else
                {
                    Engine.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
                }

                // Derived from the same digest code that produced Hash, so the engine's algorithm
                // and the digest agree, including the code-19 override.
                Engine.HashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(HashAlgorithm);
                result = Engine.VerifyDetached(Hash, 0,
                    Hash != null ? ((System.Array)Hash).Length : 0, Sig, 0, Sig != null ? ((System.Array)Sig).Length : 0);
            }
            finally
            {
                object tmp = Engine;
                SBUtils.__Global.FreeAndNil(ref tmp);
                Engine = (TElRSAPublicKeyCrypto)tmp;
                SBUtils.__Global.ReleaseArray(ref Hash);
            }

            return result;
        }

        /// <summary>
        /// Starts with no HMAC key, no XAdES processor, no signature type and no ID attribute; Load
        /// fills the remaining state.
        /// </summary>
        public TElXMLVerifier(SBBaseClasses.Component AOwner) : base(AOwner)
        {
            FHMACKey = null;
            FSignatureType = (short)0;
            FKeyDataNeeded = false;
            FXAdESProcessor = null;
            FIDAttrName = "";
        }

        public TElXMLVerifier() : this((SBBaseClasses.Component)null)
        {
        }

        /// <summary>
        /// Drops the HMAC key and XAdES processor references without freeing them.
        /// </summary>
        public override void Destroy()
        {
            FHMACKey = null;
            FXAdESProcessor = null;
            base.Destroy();
        }

        /// <summary>
        /// Must be set before ValidateSignature for HMAC methods, because ValidateSignature does
        /// not try KeyInfo candidates when the method type is 1.
        /// </summary>
        public TElXMLKeyInfoHMACData HMACKey
        {
            get
            {
                return FHMACKey;
            }

            set
            {
                FHMACKey = value;
            }
        }

        /// <summary>
        /// Parses the signature at or below Element and prepares all validation state: canonical
        /// SignedInfo bytes, method codes, an owned copy of the method parameters, the key name,
        /// and references with resolved target nodes and SignatureType flags. Clear runs first, so
        /// state from an earlier Load is discarded even if this call throws.
        /// </summary>
        public void Load(TElXMLDOMElement Element)
        {
            TElXMLVerifier __self = this;
            __self.Clear();
            if (Element == null)
            {
                throw new EElXMLSecurityError(725003, "No XML element available.");
            }

            TElXMLDOMElement NSigElement;
            // Element is used directly when its local name is Signature and it is either in the
            // XML-DSig namespace or has the ds prefix; otherwise a Signature element in that
            // namespace is searched for from Element.
            if (Element.LocalName != "Signature" || Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#" &&
                Element.Prefix != "ds")
            {
                NSigElement = SBXMLUtils.__Global.FindElementByName(Element, "Signature", "http://www.w3.org/2000/09/xmldsig#");
                if (NSigElement != null)
                {
                    Element = NSigElement;
                }
                else if (Element.LocalName != "AuthSignature" || (Element.NamespaceURI != "http://www.ebics.org/H003" &&
                    !SBStrUtils.__Global.StringStartsWith(Element.NamespaceURI, "urn:org:ebics:")))
                {
                    NSigElement = SBXMLUtils.__Global.FindElementByName(Element, "AuthSignature", "http://www.ebics.org/H003");
                    if (NSigElement == null)
                    {
                        NSigElement = SBXMLUtils.__Global.FindElementByName(Element, "AuthSignature", "urn:org:ebics:H004");
                    }

                    if (NSigElement == null)
                    {
                        NSigElement = SBXMLUtils.__Global.FindElementByName(Element, "AuthSignature", "urn:org:ebics:H005");
                    }

                    if (NSigElement == null)
                    {
                        // As a last resort, any AuthSignature is found by name and kept only when
                        // the starting element's namespace begins with urn:org:ebics:.
                        NSigElement = (TElXMLDOMElement) Element.FindNode("AuthSignature", true);
                        if (NSigElement != null &&
                            !SBStrUtils.__Global.StringStartsWith(Element.NamespaceURI, "urn:org:ebics:"))
                        {
                            NSigElement = null;
                        }
                    }

                    if (NSigElement != null)
                    {
                        Element = NSigElement;
                    }
                    else
                    {
                        throw new EElXMLSecurityError(725009, "Invalid XML element.");
                    }
                }
            }

            // The canonicalization method and prefix list read next come from this parsed
            // SignedInfo and are used to serialize it below.
            __self.Signature.LoadFromXML(Element);
            FCanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(__self.Signature.SignedInfo
                .CanonicalizationMethod);
            FInclNSPrefixList = __self.Signature.SignedInfo.InclusiveNamespacesPrefixList;
            FSignatureCompliance = __self.Signature.SignatureCompliance;
            string URI = default(string);
            TElXMLReference Reference;
            try
            {
                // SignedInfo is serialized with its own canonicalization settings and stored as
                // UTF-8. These bytes are exactly what InternalValidateSignature verifies. When no
                // SignedInfo element exists, FSignedInfo stays empty.
                NSigElement = SBXMLSec.__Global.FindChildElementSig(Element, "SignedInfo");
                if (NSigElement != null)
                {
                    URI = NSigElement.GetOuterXMLCanonical(FCanonicalizationMethod, FInclNSPrefixList);
                    FSignedInfo = SBStrUtils.__Global.StrToUTF8(URI);
                }

                // URI holds the algorithm URI here and the extracted ID later; the finally block
                // releases whichever value it holds last.
                URI = __self.Signature.SignedInfo.SignatureMethod.Algorithm;
                // HMAC URIs set method type 1 and a MAC code from 0 to 6. All other URIs set type
                // 0 and a signature method code that InternalValidateSignature and VerifyRSA
                // branch on.
                if (URI == "http://www.w3.org/2001/04/xmldsig-more#hmac-md5")
                {
                    FSignatureMethodType = 1;
                    FMACMethod = 0;
                }
                else if (URI == "http://www.w3.org/2000/09/xmldsig#hmac-sha1")
                {
                    FSignatureMethodType = 1;
                    FMACMethod = 1;
                }
                else if (URI == "http://www.w3.org/2001/04/xmldsig-more#hmac-sha224")
                {
                    FSignatureMethodType = 1;
                    FMACMethod = 2;
                }
                else if (URI == "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256")
                {
                    FSignatureMethodType = 1;
                    FMACMethod = 3;
                }
                else if (URI == "http://www.w3.org/2001/04/xmldsig-more#hmac-sha384")
                {
                    FSignatureMethodType = 1;
                    FMACMethod = 4;
                }
                else if (URI == "http://www.w3.org/2001/04/xmldsig-more#hmac-sha512")
                {
                    FSignatureMethodType = 1;
                    FMACMethod = 5;
                }
                else if (URI == "http://www.w3.org/2001/04/xmldsig-more#hmac-ripemd160")
                {
                    FSignatureMethodType = 1;
                    FMACMethod = 6;
                }
                else if (URI == "http://www.w3.org/2000/09/xmldsig#dsa-sha1")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 0;
                }
                else if (URI == "http://www.w3.org/2000/09/xmldsig#rsa-sha1")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 2;
                }
                else if (URI == "http://www.w3.org/2001/04/xmldsig-more#rsa-md5")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 1;
                }
                else if (URI == "http://www.w3.org/2007/05/xmldsig-more#rsa-sha224")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 10;
                }
                else if (URI == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 3;
                }
                else if (URI == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 4;
                }
                else if (URI == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 5;
                }
                else if (URI == "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160" ||
                         URI == "http://www.w3.org/2001/04/xmldsig-more/rsa-ripemd160")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 6;
                }
                else if (SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR341094_GOSTR3411.IsEqual(URI))
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 8;
                }
                else if (SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR34102001_GOSTR3411.IsEqual(URI))
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 9;
                }
                else if (URI == "http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 11;
                }
                else if (URI == "http://www.w3.org/2009/xmldsig11#dsa-sha256")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 12;
                }
                else if (URI == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 7;
                }
                else if (URI == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 13;
                }
                else if (URI == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 14;
                }
                else if (URI == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 15;
                }
                else if (URI == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 16;
                }
                else if (URI == "http://www.w3.org/2007/05/xmldsig-more#ecdsa-ripemd160")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 17;
                }
                else if (URI == "http://www.w3.org/2007/05/xmldsig-more#ecdsa-whirlpool")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 18;
                }
                else if (URI == "http://www.w3.org/2007/05/xmldsig-more#rsa-pss")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 19;
                }
                else if (URI == "http://www.w3.org/2007/05/xmldsig-more#md5-rsa-MGF1")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 20;
                }
                else if (URI == "http://www.w3.org/2007/05/xmldsig-more#sha1-rsa-MGF1")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 21;
                }
                else if (URI == "http://www.w3.org/2007/05/xmldsig-more#sha224-rsa-MGF1")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 22;
                }
                else if (URI == "http://www.w3.org/2007/05/xmldsig-more#sha256-rsa-MGF1")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 23;
                }
                else if (URI == "http://www.w3.org/2007/05/xmldsig-more#sha384-rsa-MGF1")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 24;
                }
                else if (URI == "http://www.w3.org/2007/05/xmldsig-more#sha512-rsa-MGF1")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 25;
                }
                else if (URI == "http://www.w3.org/2007/05/xmldsig-more#ripemd160-rsa-MGF1")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 26;
                }
                else if (URI == "http://www.w3.org/2007/05/xmldsig-more#whirlpool-rsa-MGF1")
                {
                    FSignatureMethodType = 0;
                    FSignatureMethod = 27;
                }
                else
                {
                    // An unknown URI aborts Load with an error after the signature has been
                    // parsed.
                    throw new EElXMLSecurityError(725780, "Unsupported signature algorithm.");
                }

                if (__self.Signature.SignedInfo.SignatureMethod.Parameters != null)
                {
                    // Cloned so the verifier holds its own copy, marked as owned.
                    FSignatureMethodParameters = __self.Signature.SignedInfo.SignatureMethod.Parameters.Clone();
                    FOwnSignatureMethodParameters = true;
                }

                FKeyName = __self.Signature.KeyInfo.KeyName;
                // The list belongs to the parsed signature; setting FOwnReferences to false keeps
                // Clear from freeing it.
                FReferences = __self.Signature.SignedInfo.References;
                FOwnReferences = false;
                if (FXAdESProcessor != null)
                {
                    // Loaded after the reference list is assigned, so the processor sees the same
                    // references.
                    FXAdESProcessor.Load(this);
                }

                // Reset before the loop ORs bits into it.
                FSignatureType = (short)0;
                int tmp;
                bool ObjectReferenced = false;
                if (FReferences != null)
                {
                    tmp = FReferences.Count - 1;
                    {
                        int i = 0;
                        if (i <= tmp)
                        {
                            {
                                int stop = tmp + 1;
                                do
                                {
                                    Reference = FReferences[i];
                                    // Each reference is given HandleReferenceProcessData as its
                                    // OnProcessData handler before its target is resolved.
                                    Reference.OnProcessData += HandleReferenceProcessData;
                                    // A URI attribute that is present but empty targets the whole
                                    // document, so the document element becomes its node and bit 4
                                    // is set.
                                    if ((Reference.URI == null || Reference.URI.Length == 0) && Reference.HasURI)
                                    {
                                        ObjectReferenced = true;
                                        FSignatureType |= 4;
                                        Reference.URINode = Element.OwnerDocument.DocumentElement;
                                    }
                                    else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(Reference.URI,
                                        out URI) && URI != null && URI.Length > 0)
                                    {
                                        // The ID is first searched only within the Signature
                                        // element; a match means the data lies inside the
                                        // signature.
                                        Reference.URINode = SBXMLUtils.__Global.FindElementById(Element, URI);
                                        // References typed Manifest, SignatureProperties,
                                        // SignatureProperty or XAdES SignedProperties neither
                                        // count as referenced data nor change the flags.
                                        if (Reference.RefType != "http://www.w3.org/2000/09/xmldsig#Manifest" &&
                                            Reference.RefType !=
                                            "http://www.w3.org/2000/09/xmldsig#SignatureProperties" &&
                                            Reference.RefType !=
                                            "http://www.w3.org/2000/02/xmldsig#SignatureProperty" &&
                                            Reference.RefType !=
                                            "http://uri.etsi.org/01903/v1.1.1#SignedProperties" &&
                                            Reference.RefType !=
                                            "http://uri.etsi.org/01903/v1.2.2#SignedProperties" &&
                                            Reference.RefType != "http://uri.etsi.org/01903#SignedProperties")
                                        {
                                            ObjectReferenced = true;
                                            // A target found inside the signature sets bit 2.
                                            // Otherwise bit 4 is set and the search widens to the
                                            // whole document, where #xpointer(/) means the
                                            // document element.
                                            if (Reference.URINode != null)
                                            {
                                                FSignatureType |= 2;
                                            }
                                            else
                                            {
                                                FSignatureType |= 4;
                                                if (SBStrUtils.__Global.StringEquals(Reference.URI, "#xpointer(/)"))
                                                {
                                                    Reference.URINode = Element.OwnerDocument.DocumentElement;
                                                }
                                                else
                                                {
                                                    Reference.URINode = SBXMLUtils.__Global.FindElementById(
                                                        Element.OwnerDocument.DocumentElement, URI);
                                                }
                                            }
                                        }
                                    }

                                    i++;
                                }
                                while (i != stop);
                            }
                        }
                    }
                }

                // Applies only when no ordinary data is referenced and the Signature element's
                // parent is the document node; the type is then exactly 1.
                if (!ObjectReferenced && Element.ParentNode is TElXMLDOMDocument)
                {
                    FSignatureType = 1;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref URI);
            }
        }

        /// <summary>
        /// Same as ValidateSignature(null): no caller certificates, only the current key data and
        /// what the signature carries.
        /// </summary>
        public bool ValidateSignature()
        {
            TElXMLVerifier __self = this;
            bool result = __self.ValidateSignature(null);
            return result;
        }

        /// <summary>
        /// Returns true as soon as one key candidate verifies. Candidates are tried in this order:
        /// the current key data or HMAC key, each certificate in KnownCertificates, each
        /// certificate embedded in KeyInfo, then each non-X.509 KeyInfo entry. Returns false when
        /// all fail.
        /// </summary>
        public bool ValidateSignature(TElCustomCertStorage KnownCertificates)
        {
            TElXMLVerifier __self = this;
            SBUtils.__Global.CheckLicenseKey();
            // Throws EElLicenseError when a license key is set but does not include package 4.
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(4))
            {
                throw new EElLicenseError(
                    "Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }

            if (1u - SBUtils.__Global.GetTimeLen() != 0u)
            {
                SBXMLSec.__Global.TickCounter();
            }

            bool Result = __self.InternalValidateSignature();
            // When FKeyData is already set or the method is HMAC, the first result is final and no
            // other candidates are tried.
            if (Result || FKeyData != null || FSignatureMethodType == 1)
            {
                return Result;
            }

            // One temporary X.509 key data object is reused for every candidate certificate and
            // exposed through FKeyData.
            TElXMLKeyInfoX509Data KeyData = new TElXMLKeyInfoX509Data(false, __self.CryptoProviderManager, null);
            FKeyData = KeyData;
            int tmp;
            int i;
            try
            {
                if (KnownCertificates != null)
                {
                    tmp = KnownCertificates.Count - 1;
                    i = 0;
                    if (i <= tmp)
                    {
                        {
                            int stop = tmp + 1;
                            do
                            {
                                // Certificates are tried in list order, and the first success
                                // returns at once.
                                KeyData.Certificate = KnownCertificates[i];
                                Result = __self.InternalValidateSignature();
                                if (Result)
                                {
                                    return Result;
                                }

                                i++;
                            }
                            while (i != stop);
                        }
                    }
                }

                TElMemoryCertStorage Certificates = new TElMemoryCertStorage(null);
                try
                {
                    // Copies the KeyInfo certificates into temporary storage, which is freed
                    // below; they are tried in the order extracted.
                    FSignature.KeyInfo.ExtractAllCertificates(Certificates);
                    tmp = Certificates.Count - 1;
                    i = 0;
                    if (i <= tmp)
                    {
                        {
                            int stop = tmp + 1;
                            do
                            {
                                KeyData.Certificate = Certificates[i];
                                Result = __self.InternalValidateSignature();
                                if (Result)
                                {
                                    return Result;
                                }

                                i++;
                            }
                            while (i != stop);
                        }
                    }
                }
                finally
                {
                    object tmp1 = Certificates;
                    SBUtils.__Global.FreeAndNil(ref tmp1);
                    Certificates = (TElMemoryCertStorage)tmp1;
                }
            }
            finally
            {
                // Runs on every exit, including a successful return above. It frees the temporary
                // key data and sets FKeyData and FSignerKeyData to null, so SignerKeyData is null
                // after a certificate-based success.
                object tmp2 = KeyData;
                SBUtils.__Global.FreeAndNil(ref tmp2);
                KeyData = (TElXMLKeyInfoX509Data)tmp2;
                FKeyData = null;
                FSignerKeyData = null;
            }

            // Tries the remaining KeyInfo entries; X.509 entries are skipped because their
            // certificates were already tried above.
            tmp = FSignature.KeyInfo.Count - 1;
            {
                i = 0;
                if (i <= tmp)
                {
                    {
                        int stop = tmp + 1;
                        do
                        {
                            if (FSignature.KeyInfo[i] is TElXMLKeyInfoData &&
                                !(FSignature.KeyInfo[i] is TElXMLKeyInfoX509Data))
                            {
                                FKeyData = FSignature.KeyInfo[i] as TElXMLKeyInfoData;
                                Result = __self.InternalValidateSignature();
                                // FKeyData is cleared after each attempt, so the verifier holds no
                                // key data after this loop, whatever the outcome.
                                FKeyData = null;
                                if (Result)
                                {
                                    return Result;
                                }
                            }

                            i++;
                        }
                        while (i != stop);
                    }
                }
            }

            // False here whenever no candidate verified.
            return Result;
        }

        /// <summary>
        /// With a reference, resolves its target if needed, recomputes the digest, compares it with
        /// the stored DigestValue, then restores the stored value. With null, validates every
        /// loaded reference in order and stops at the first failure; a missing or empty list yields
        /// true.
        /// </summary>
        public bool ValidateReference(TElXMLReference Reference)
        {
            TElXMLVerifier __self = this;
            byte[] OldHash = null;
            string URI = null;
            bool Result = false;
            if (1u - SBUtils.__Global.GetTimeLen() != 0u)
            {
                SBXMLSec.__Global.TickCounter();
            }

            try
            {
                if (Reference != null)
                {
                    if (!Reference.IsURIResolved())
                    {
                        // Resolution follows Load's rules. An empty but present URI means the
                        // document element. An ID is searched inside the Signature element first
                        // and then in the whole document, using FIDAttrName as the ID attribute
                        // when it is set.
                        if ((Reference.URI == null || Reference.URI.Length == 0) && Reference.HasURI)
                        {
                            Reference.URINode = __self.Signature.XMLElement.OwnerDocument.DocumentElement;
                        }
                        else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(Reference.URI,
                            out URI) && URI != null && URI.Length > 0)
                        {
                            if (FIDAttrName == null || FIDAttrName.Length == 0)
                            {
                                Reference.URINode = SBXMLUtils.__Global.FindElementById(__self.Signature.XMLElement, URI);
                                if (Reference.URINode == null)
                                {
                                    Reference.URINode = SBXMLUtils.__Global.FindElementById(
                                        __self.Signature.XMLElement.OwnerDocument.DocumentElement, URI);
                                }
                            }
                            else
                            {
                                Reference.URINode = SBXMLUtils.__Global.FindElementById(__self.Signature.XMLElement, URI,
                                    FIDAttrName, "");
                                if (Reference.URINode == null)
                                {
                                    Reference.URINode = SBXMLUtils.__Global.FindElementById(
                                        __self.Signature.XMLElement.OwnerDocument.DocumentElement, URI, FIDAttrName,
                                        "");
                                }
                            }
                        }
                    }

                    // When the built-in lookup leaves the reference unresolved, the
                    // OnResolveReference handler may supply its data.
                    if (FOnResolveReference != null && !Reference.IsURIResolved())
                    {
                        FOnResolveReference(this, Reference.URI, Reference);
                    }

                    // The stored digest is kept aside because UpdateDigestValue overwrites
                    // Reference.DigestValue.
                    OldHash = Reference.DigestValue;
                    try
                    {
                        // Up to three digests are computed, each compared with the stored value:
                        // the default, then variant 1, then variant 2. The first match wins.
                        Reference.UpdateDigestValue(FCryptoProviderManager);
                        Result = SBUtils.__Global.CompareMem(OldHash, Reference.DigestValue);
                        if (!Result)
                        {
                            Reference.UpdateDigestValue((short)1, FCryptoProviderManager);
                            Result = SBUtils.__Global.CompareMem(OldHash, Reference.DigestValue);
                            if (!Result)
                            {
                                Reference.UpdateDigestValue((short)2, FCryptoProviderManager);
                                Result = SBUtils.__Global.CompareMem(OldHash, Reference.DigestValue);
                            }
                        }
                    }
                    catch (System.Exception E)
                    {
                        // Exceptions go to DefaultExceptionHandler and are rethrown when it
                        // returns true. Otherwise the last finished comparison stands, which is
                        // false if the first digest threw.
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, __self.InternalObjectID)) throw;
                    }

                    // Restores the value read from the XML, so a later call compares against it
                    // rather than a recomputed digest.
                    Reference.DigestValue = OldHash;
                }
                else
                {
                    // Starts true so an empty list passes; a null entry keeps the previous result.
                    Result = true;
                    if (__self.References != null)
                    {
                        int tmp = __self.References.Count - 1;
                        {
                            int i = 0;
                            if (i <= tmp)
                            {
                                {
                                    int stop = tmp + 1;
                                    do
                                    {
                                        if (__self.References[i] != null)
                                        {
                                            // Recurses with a non-null reference, so each entry
                                            // takes the single-reference path.
                                            Result = __self.ValidateReference(__self.References[i]);
                                        }

                                        if (!Result)
                                        {
                                            break;
                                        }

                                        i++;
                                    }
                                    while (i != stop);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref OldHash);
                SBUtils.__Global.ReleaseString(ref URI);
            }

            return Result;
        }

        /// <summary>
        /// Same as ValidateReference(null).
        /// </summary>
        public bool ValidateReferences()
        {
            TElXMLVerifier __self = this;
            bool result = __self.ValidateReference(null);
            return result;
        }

        /// <summary>
        /// Detaches the loaded Signature element from its parent and frees the signature object, so
        /// a second call throws. When bit 2 is set, the Object content is first copied in front of
        /// the Signature element.
        /// </summary>
        public void RemoveSignature()
        {
            TElXMLVerifier __self = this;
            if (FSignature == null || FSignature.XMLElement == null)
            {
                throw new EElXMLSecurityError(725785, "Signature not loaded or already removed.");
            }

            TElXMLDOMNode ParentNode;
            TElXMLDOMNode Node;
            TElXMLObject XObject;
            int tmp, tmp1;
            // With bit 2 unset, no referenced ID was found inside the signature, so the element is
            // removed as is.
            if ((FSignatureType & 2) == 0)
            {
                ParentNode = FSignature.XMLElement.ParentNode;
                ParentNode.RemoveChild(FSignature.XMLElement);
            }
            else
            {
                ParentNode = FSignature.XMLElement.ParentNode;
                tmp = __self.Signature.Objects.Count - 1;
                {
                    int i = 0;
                    if (i <= tmp)
                    {
                        {
                            int stop = tmp + 1;
                            do
                            {
                                XObject = __self.Signature.Objects[i];
                                tmp1 = XObject.DataList.Count - 1;
                                {
                                    int j = 0;
                                    if (j <= tmp1)
                                    {
                                        {
                                            int stop1 = tmp1 + 1;
                                            do
                                            {
                                                // Each DOM node in each Object's data list is
                                                // deep-copied in front of the Signature element, in
                                                // order; non-element nodes such as text are copied
                                                // too.
                                                if (XObject.DataList[j] is TElXMLDOMNode)
                                                {
                                                    Node = XObject.DataList[j] as TElXMLDOMNode;
                                                    // Elements named QualifyingProperties or
                                                    // QualifyingPropertiesReferences are not copied,
                                                    // whatever their namespace.
                                                    if (Node.NodeType != 1 ||
                                                        (Node.LocalName != "QualifyingProperties" &&
                                                         Node.LocalName != "QualifyingPropertiesReferences"))
                                                    {
                                                        ParentNode.InsertBefore(Node.CloneNode(true),
                                                            FSignature.XMLElement);
                                                    }
                                                }

                                                j++;
                                            }
                                            while (j != stop1);
                                        }
                                    }
                                }

                                i++;
                            }
                            while (i != stop);
                        }
                    }
                }

                ParentNode.RemoveChild(FSignature.XMLElement);
            }

            // FSignature becomes null, so InternalValidateSignature returns false until Load runs
            // again.
            object tmp4 = FSignature;
            SBUtils.__Global.FreeAndNil(ref tmp4);
            FSignature = (TElXMLSignature)tmp4;
        }

        /// <summary>
        /// Set by Load to the parsed signature's own list; the verifier does not own it.
        /// </summary>
        public TElXMLReferenceList References
        {
            get
            {
                return FReferences;
            }
        }

        public string IDAttrName
        {
            get
            {
                return FIDAttrName;
            }

            set
            {
                FIDAttrName = value;
            }
        }

        /// <summary>
        /// Code that Load mapped from SignedInfo's CanonicalizationMethod URI; it was also used to
        /// serialize SignedInfo.
        /// </summary>
        public short CanonicalizationMethod
        {
            get
            {
                return FCanonicalizationMethod;
            }
        }

        /// <summary>
        /// Prefix list from SignedInfo; Load used it with the canonicalization method to serialize
        /// SignedInfo.
        /// </summary>
        public string InclusiveNamespacesPrefixList
        {
            get
            {
                return FInclNSPrefixList;
            }
        }

        /// <summary>
        /// Bit flags computed by Load; see FSignatureType.
        /// </summary>
        public short SignatureType
        {
            get
            {
                return FSignatureType;
            }
        }

        public short SignatureCompliance
        {
            get
            {
                return FSignatureCompliance;
            }
        }

        /// <summary>
        /// 1 for HMAC methods and 0 for public-key methods, as set in Load.
        /// </summary>
        public short SignatureMethodType
        {
            get
            {
                return FSignatureMethodType;
            }
        }

        /// <summary>
        /// HMAC code 0–6 from Load; meaningful only when SignatureMethodType is 1.
        /// </summary>
        public short MACMethod
        {
            get
            {
                return FMACMethod;
            }
        }

        /// <summary>
        /// Public-key method code from Load; meaningful only when SignatureMethodType is 0.
        /// </summary>
        public short SignatureMethod
        {
            get
            {
                return FSignatureMethod;
            }
        }

        /// <summary>
        /// Reflects only the last internal attempt, so after ValidateSignature tries several
        /// candidates it shows the outcome of the final one.
        /// </summary>
        public bool KeyDataNeeded
        {
            get
            {
                return FKeyDataNeeded;
            }
        }

        /// <summary>
        /// KeyName from the loaded KeyInfo; Clear empties it.
        /// </summary>
        public string KeyName
        {
            get
            {
                return FKeyName;
            }
        }

        public TElX509Certificate SignerCertificate
        {
            get
            {
                return FSignerCertificate;
            }
        }

        public TElXMLKeyInfoData SignerKeyData
        {
            get
            {
                return FSignerKeyData;
            }
        }

        /// <summary>
        /// Must be set before Load to take part, because Load is where the processor is loaded.
        /// </summary>
        public TElXAdESVerifier XAdESProcessor
        {
            get
            {
                return FXAdESProcessor;
            }

            set
            {
                FXAdESProcessor = value;
            }
        }
    }
}
