/*
 * Static helpers for an XML signing component. They convert between the numeric and string
 * settings and the codes used by the signing library's types, and they connect signing references
 * to nodes of a DOM document. A signature-method code is chosen from a certificate's key material
 * and a hash code, and GetHashAlgorithm maps it back. Comma-separated option lists become bit
 * masks and are printed back in a fixed order. ResolveReferences uses FindElement/FindNode, which
 * build their namespace map with CreateNamespaceMap, together with GetElementId/SetElementId. The
 * indexed property getters and setters read, grow or shrink lists of data-object formats,
 * commitment indications and signature objects by property name.
 */
using SBXMLCore;

/// <summary>
/// Holds no fields. Every method is static and keeps no state between calls, so the methods can be
/// called in any order.
/// </summary>
public class XmlSignatureUtils
{

    #region Methods

    /// <summary>
    /// Picks the certificate whose key material decides the signature method. With useFirst it
    /// takes the entry at index 0. Otherwise it takes the first entry whose PrivateKeyExists is
    /// true and stops there. If no entry has a private key, certificate stays null and is passed to
    /// the overload below unchanged.
    /// </summary>
    public static short GetSignatureMethod(SBCustomCertStorage.TElCustomCertStorage storage, int hashAlgorithm, bool usePss, bool useFirst)
    {
        SBX509.TElX509Certificate certificate;
        if (useFirst == true)
        {
            certificate = storage[0];
        }
        else
        {
            certificate = null;
            for (int i = 0; i < storage.Count; i++)
            {
                if (storage[i].PrivateKeyExists == true)
                {
                    certificate = storage[i];
                    break;
                }
            }
        }
        return GetSignatureMethod(certificate, hashAlgorithm, usePss);
    }

    /// <summary>
    /// Maps the certificate's key material class and a hash code to a short signature-method code.
    /// RSA uses one table without PSS (1–6, 10, 11) and another with PSS (20–27). DSA gives 12 or
    /// 0. EC gives 7 or 13–18. The two GOST key classes give 8 and 9 whatever hashAlgorithm is.
    /// result starts at 0, so a branch that only makes the error call and then returns yields 0.
    /// </summary>
    public static short GetSignatureMethod(SBX509.TElX509Certificate certificate, int hashAlgorithm, bool usePss)
    {
        short result = 0;
        if (certificate == null)
        {
            sbx200jo.b(39845893, "Unsupported key type");
        }
        if (certificate.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
        {
            if (usePss == true)
            {
                // The PSS table accepts the same eight hash codes as the plain table below but
                // maps them to the consecutive codes 20 through 27 in its own order. For example,
                // 28935 gives 22 here but 10 without PSS, and 28930 gives 20 here but 1 without
                // PSS.
                switch (hashAlgorithm)
                {
                    case 28930: result = 20; break;
                    case 28929: result = 21; break;
                    case 28935: result = 22; break;
                    case 28932: result = 23; break;
                    case 28933: result = 24; break;
                    case 28934: result = 25; break;
                    case 28937: result = 26; break;
                    case 28941: result = 27; break;
                    default:
                        sbx200jo.b(39845892, "Unsupported hash algorithm");
                        break;
                }
            }
            else
            {
                // In the plain RSA table, six hash codes fill 1 to 6 and two more map to 10 and
                // 11. For example, 28941 gives 11 and 28933 gives 4. GetHashAlgorithm folds both
                // RSA tables back onto the same eight hash codes.
                switch (hashAlgorithm)
                {
                    case 28930: result = 1; break;
                    case 28929: result = 2; break;
                    case 28932: result = 3; break;
                    case 28933: result = 4; break;
                    case 28934: result = 5; break;
                    case 28937: result = 6; break;
                    case 28935: result = 10; break;
                    case 28941: result = 11; break;
                    default:
                        sbx200jo.b(39845892, "Unsupported hash algorithm");
                        break;
                }
            }
        }
        else if (certificate.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
        {
            // DSA accepts only two hash codes: 28932 gives 12 and 28929 gives 0. Because 0 carries
            // no fixed hash, GetHashAlgorithm works code 0 back out from the DSA key's QBits
            // instead of from a table entry.
            if (hashAlgorithm == 28932)
            {
                result = 12;
            }
            else if (hashAlgorithm == 28929)
            {
                result = 0;
            }
            else
            {
                sbx200jo.b(39845892, "Unsupported hash algorithm");
            }
        }
        else if (certificate.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
        {
            // EC supports seven hash codes: 28929 maps to 7 and the others to 13 through 18.
            // 28930, which both RSA tables accept, is not in this table and goes to the error
            // call.
            switch (hashAlgorithm)
            {
                case 28929: result = 7; break;
                case 28935: result = 13; break;
                case 28932: result = 14; break;
                case 28933: result = 15; break;
                case 28934: result = 16; break;
                case 28937: result = 17; break;
                case 28941: result = 18; break;
                default:
                    sbx200jo.b(39845892, "Unsupported hash algorithm");
                    break;
            }
        }
        else if (certificate.KeyMaterial is SBPublicKeyCrypto.TElGOST94KeyMaterial)
        {
            // GOST key material never looks at hashAlgorithm. TElGOST94KeyMaterial gives 8 here
            // and TElGOST2001KeyMaterial gives 9 below, and GetHashAlgorithm maps both codes back
            // to 28940.
            result = 8;
        }
        else if (certificate.KeyMaterial is SBPublicKeyCrypto.TElGOST2001KeyMaterial)
        {
            result = 9;
        }
        else
        {
            // Reached for key material of any other class. result is still 0 at this point.
            sbx200jo.b(39845893, "Unsupported key type");
        }
        return result;
    }

    /// <summary>
    /// Works as the inverse of GetSignatureMethod and returns 32767 for any code it cannot map.
    /// Codes from different key types that use the same hash share a case: 3 (RSA), 12 (DSA), 14
    /// (EC), 23 (RSA with PSS) and also 19 all return 28932.
    /// </summary>
    public static int GetHashAlgorithm(short signatureMethod, SBX509.TElX509Certificate certificate)
    {
        switch (signatureMethod)
        {
            // Code 0 has no fixed hash, so it is derived from the DSA key's QBits. 160 gives
            // 28929, 256 gives 28932, and 384 and 512 give 28933 and 28934. Any other bit size
            // gives 32767.
            case 0:
                if (certificate != null && certificate.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
                {
                    switch ((certificate.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).QBits)
                    {
                        case 160:
                            return 28929;
                        case 256:
                            return 28932;
                        case 384:
                            return 28933;
                        case 512:
                            return 28934;
                        default:
                            return 32767;
                    }
                }
                // A null certificate or non-DSA key material with code 0 also gives 32767, the
                // same value as an unknown code.
                return 32767;
            case 1:
            case 20:
                return 28930;
            case 2:
            case 7:
            case 21:
                return 28929;
            case 10:
            case 13:
            case 22:
                return 28935;
            case 3:
            case 12:
            case 14:
            case 19:
            case 23:
                return 28932;
            case 4:
            case 15:
            case 24:
                return 28933;
            case 5:
            case 16:
            case 25:
                return 28934;
            case 6:
            case 17:
            case 26:
                return 28937;
            case 11:
            case 18:
            case 27:
                return 28941;
            // The two GOST codes share one hash code because GetSignatureMethod picks them without
            // looking at the hash.
            case 8:
            case 9:
                return 28940;
            default:
                return 32767;
        }
    }

    /// <summary>
    /// Converts a canonicalization method 0–7 to its string by first choosing an intermediate code
    /// and then passing it to sbx200kj.e. Any method outside 0–7 uses the same code as 3, so for
    /// example 9 gives the same string as 3.
    /// </summary>
    public static string CanonicalizationToString(short method)
    {
        int code;
        switch (method)
        {
            case 0: code = 28675; break;
            case 1: code = 28677; break;
            case 2: code = 28678; break;
            case 3: code = 28679; break;
            case 4: code = 28697; break;
            case 5: code = 28698; break;
            case 6: code = 28699; break;
            case 7: code = 28704; break;
            default: code = 28679; break;
        }
        return sbx200kj.e(code);
    }

    /// <summary>
    /// Reverses CanonicalizationToString. The string goes through sbx200kj.g, and the resulting
    /// code maps back to 0–7. Any code outside the eight listed gives 3, matching the fallback of
    /// the forward direction.
    /// </summary>
    public static short CanonicalizationFromString(string value)
    {
        int code = sbx200kj.g(value);
        switch (code)
        {
            case 28675: return 0;
            case 28677: return 1;
            case 28678: return 2;
            case 28679: return 3;
            case 28697: return 4;
            case 28698: return 5;
            case 28699: return 6;
            case 28704: return 7;
            default: return 3;
        }
    }

    /// <summary>
    /// Passes 0–7 through unchanged and turns any other value into 0. The string conversions above
    /// fall back to 3 instead, so the two fallbacks differ.
    /// </summary>
    public static int CanonicalizationToInt(short method)
    {
        if (method >= 0 && method <= 7)
        {
            return method;
        }
        return 0;
    }

    /// <summary>
    /// Accepts 0–7 as they are. Any other value leads to the error call with the
    /// unsupported-canonicalization message and leaves result at 0.
    /// </summary>
    public static short CanonicalizationFromInt(int value)
    {
        short result = 0;
        if (value >= 0 && value <= 7)
        {
            result = (short)value;
        }
        else
        {
            sbx200jo.b(1048580, "Unsupported canonicalization method");
        }
        return result;
    }

    /// <summary>
    /// Only 1, 2 and 4 are recognized, and each maps to itself. Every other value, including 0 and
    /// 3, becomes 4.
    /// </summary>
    public static int SignatureTypeToInt(short signatureType)
    {
        switch (signatureType)
        {
            case 4: return 4;
            case 2: return 2;
            case 1: return 1;
            default: return 4;
        }
    }

    /// <summary>
    /// Uses the same table as SignatureTypeToInt, so a round trip keeps 1, 2 and 4 and turns
    /// anything else into 4.
    /// </summary>
    public static short SignatureTypeFromInt(int value)
    {
        switch (value)
        {
            case 4: return 4;
            case 2: return 2;
            case 1: return 1;
            default: return 4;
        }
    }

    /// <summary>
    /// Version codes 1–4 pass through and all others become 0. XAdESVersionFromInt starts its
    /// result at 3 instead, so the two directions have different fallbacks.
    /// </summary>
    public static int XAdESVersionToInt(short version)
    {
        if (version >= 1 && version <= 4)
        {
            return version;
        }
        return 0;
    }

    /// <summary>
    /// Accepts 1–4. Any other value makes the error call and leaves the default 3 in result.
    /// </summary>
    public static short XAdESVersionFromInt(int value)
    {
        short result = 3;
        if (value >= 1 && value <= 4)
        {
            result = (short)value;
        }
        else
        {
            sbx200jo.b(1048580, "Unsupported XAdES version");
        }
        return result;
    }

    /// <summary>
    /// Form codes 1–16 pass through and any other value becomes 0.
    /// </summary>
    public static int XAdESFormToInt(short form)
    {
        if (form >= 1 && form <= 16)
        {
            return form;
        }
        return 0;
    }

    /// <summary>
    /// Accepts 1–16. Any other value makes the error call and leaves result at its starting value
    /// of 1.
    /// </summary>
    public static short XAdESFormFromInt(int value)
    {
        short result = 1;
        if (value >= 1 && value <= 16)
        {
            result = (short)value;
        }
        else
        {
            sbx200jo.b(1048580, "Unsupported XAdES form");
        }
        return result;
    }

    /// <summary>
    /// Maps 1–5 onto 10–14 and 6 onto 7. Everything else, including 0, 7 and negative values, gives
    /// 0. For example, 3 becomes 12 and 6 becomes 7.
    /// </summary>
    public static int MapFormCode(int value)
    {
        switch (value)
        {
            case 1: return 10;
            case 2: return 11;
            case 3: return 12;
            case 4: return 13;
            case 5: return 14;
            case 6: return 7;
            default: return 0;
        }
    }

    /// <summary>
    /// Parses a comma-separated list of X509Data kinds into a bit mask: certificate 8, issuerserial
    /// 1, subjectname 4, ski 2, crl 16. Repeated tokens set the same bit again with no effect. An
    /// unknown token throws inside the try, and the catch returns defaultValue and drops any bits
    /// already gathered. For example, 'ski,issuerserial' gives 3, but 'ski,bogus' gives
    /// defaultValue.
    /// </summary>
    public static short ParseX509DataFlags(string value, short defaultValue)
    {
        string rest = sbx200jo.f(sbx200jo.v(value));
        string item;
        int pos;
        short result;
        // When rest passes the same sbx200jo.y check that ends the loop below, or equals 'none',
        // the method returns 0, not defaultValue.
        if (sbx200jo.y(rest) == true || SBStrUtils.__Global.StringEquals(rest, "none", true) == true)
        {
            result = 0;
            return result;
        }
        result = 0;
        try
        {
            while (sbx200jo.y(rest) == false)
            {
                // Each pass takes the text before the next comma as item and keeps what follows it
                // as rest. If the comma search result is below sbx200jo.k(), the remaining text is
                // the last item and rest is set to empty, which ends the loop.
                pos = sbx200jo.a(rest, ",");
                if (pos >= sbx200jo.k())
                {
                    item = sbx200jo.v(sbx200jo.a(rest, sbx200jo.k(), pos - sbx200jo.k()));
                    rest = sbx200jo.v(sbx200jo.a(rest, pos + 1));
                }
                else
                {
                    item = rest;
                    rest = "";
                }
                if (SBStrUtils.__Global.StringEquals(item, "certificate", true) == true)
                {
                    result |= 8;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "issuerserial", true) == true)
                {
                    result |= 1;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "subjectname", true) == true)
                {
                    result |= 4;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "ski", true) == true)
                {
                    result |= 2;
                }
                else if (item == "crl")
                {
                    result |= 16;
                }
                else
                {
                    // The catch below handles this exception, so an unknown token never reaches
                    // the caller; it turns the whole result into defaultValue.
                    throw new sbx200n(1048580, "Invalid value");
                }
            }
        }
        catch (System.Exception)
        {
            result = defaultValue;
        }
        return result;
    }

    /// <summary>
    /// Writes set bits back as a comma-separated list in the fixed order certificate, issuerserial,
    /// subjectname, ski, crl, not in bit order. For example, flags 11 (8+2+1) give
    /// 'certificate,issuerserial,ski', which ParseX509DataFlags turns back into 11. Bits outside
    /// these five are ignored.
    /// </summary>
    public static string X509DataFlagsToString(short flags)
    {
        string result = "";
        if ((8 & flags) > 0)
        {
            result = "certificate";
        }
        if ((1 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "issuerserial";
        }
        if ((4 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "subjectname";
        }
        if ((2 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "ski";
        }
        if ((16 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "crl";
        }
        return result;
    }

    /// <summary>
    /// Fills the native reference list from the wrapper list by adding a Clone of each item's
    /// NativeReference. clear empties target before the null check, so passing a null source with
    /// clear set leaves target empty, and with clear unset leaves target as it was.
    /// </summary>
    public static void CopyReferences(sbx200gd source, SBXMLSec.TElXMLReferenceList target, bool clear)
    {
        if (clear == true)
        {
            target.Clear();
        }
        if (source == null)
        {
            return;
        }
        for (int i = 0; i < source.Count; i++)
        {
            target.Add((SBXMLSec.TElXMLReference)source.a(i).NativeReference.Clone());
        }
    }

    /// <summary>
    /// The reverse copy. For each native reference it creates a new sbx200i7, calls its a with that
    /// reference, and adds it to target through d. If a fails, the new wrapper is passed to
    /// sbx200jo.a by reference and the exception is rethrown, so that wrapper never reaches target
    /// and entries added earlier stay.
    /// </summary>
    public static void CopyReferences(SBXMLSec.TElXMLReferenceList source, sbx200gd target, bool clear)
    {
        if (clear == true)
        {
            target.Clear();
        }
        if (source == null)
        {
            return;
        }
        sbx200i7 reference;
        for (int i = 0; i < source.Count; i++)
        {
            reference = new sbx200i7();
            try
            {
                reference.a(source[i]);
            }
            catch (System.Exception)
            {
                object obj = reference;
                sbx200jo.a(ref obj);
                reference = (sbx200i7)obj;
                throw;
            }
            target.d((object)reference);
        }
    }

    /// <summary>
    /// Adds a clone of each wrapper's NativeReference to referenceList and then sets what the added
    /// entry points at. An entry with no URI but a TargetXMLElement path is bound to the element
    /// FindElement finds and gets URI baseUri plus '#' and the element's ID. Other entries that
    /// have a URI but no node, node set, stream or data are resolved against document and data.
    /// Entries that already carry content are left as they are.
    /// </summary>
    public static void ResolveReferences(sbx200gd references, SBXMLSec.TElXMLReferenceList referenceList, SBXMLCore.TElXMLDOMDocument document, byte[] data, sbx200ge namespaces, string idAttribute, string idNamespace, string baseUri)
    {
        if (references == null)
        {
            return;
        }
        sbx200i7 item;
        SBXMLSec.TElXMLReference reference;
        SBXMLCore.TElXMLDOMElement element;
        string id;
        string localId;
        int index;
        for (int i = 0; i < references.Count; i++)
        {
            item = references.a(i);
            item.a(namespaces);
            index = referenceList.Add((SBXMLSec.TElXMLReference)item.NativeReference.Clone());
            // reference is read back from referenceList at the index Add returned. From here on,
            // the assignments change that list entry.
            reference = referenceList[index];
            if (sbx200jo.y(reference.URI) == true && sbx200jo.y(item.TargetXMLElement) == false)
            {
                // TargetXMLElement can be an empty path, a local ID reference or an XPath, as
                // FindNode accepts. Only an element result is accepted here.
                element = FindElement(document, item.TargetXMLElement, namespaces);
                if (element == null)
                {
                    sbx200jo.b(39845896, "XML element not found: " + item.TargetXMLElement);
                }
                // A target whose parent is the document node itself is the root element. It gets
                // an empty id, so its URI is baseUri alone and no ID attribute is written to it.
                if (element.ParentNode is SBXMLCore.TElXMLDOMDocument)
                {
                    id = "";
                }
                else
                {
                    id = GetElementId(element, idAttribute, idNamespace);
                    // When the element has no ID yet, a non-empty baseUri leads straight to the
                    // missing-ID error call. Otherwise CustomElementId is used if set, or else a
                    // random number prefixed with 'id-' when AutoGenerateElementId is true. The
                    // chosen id is then written back with SetElementId so the URI matches an
                    // attribute in the document.
                    if ((id != null ? id.Length : 0) <= 0)
                    {
                        if ((baseUri != null ? baseUri.Length : 0) > 0)
                        {
                            sbx200jo.b(39845897, "XML element has no ID: " + item.TargetXMLElement);
                        }
                        if (sbx200jo.y(item.CustomElementId) == false)
                        {
                            id = item.CustomElementId;
                        }
                        else if (item.AutoGenerateElementId == true)
                        {
                            id = "id-" + sbx200jo.a((long)SBRandom.__Global.SBRndGenerate(2147483647u));
                        }
                        else
                        {
                            sbx200jo.b(39845897, "XML element has no ID: " + item.TargetXMLElement);
                        }
                        SetElementId(element, id, idAttribute, idNamespace);
                    }
                    // Only a non-root target gets the '#' prefix. For example, baseUri 'doc.xml'
                    // with id 'id-7' gives 'doc.xml#id-7', and an empty baseUri gives '#id-7'.
                    id = "#" + id;
                }
                reference.URI = baseUri + id;
                reference.URINode = element;
            }
            else
            {
                bool noData;
                // noData is true only when the entry has no URINode, no URINodes and no URIStream,
                // and its URIData is null or zero-length.
                if (reference.URINode == null && reference.URINodes == null && reference.URIStream == null)
                {
                    byte[] uriData = reference.URIData;
                    noData = (uriData != null ? uriData.Length : 0) == 0;
                }
                else
                {
                    noData = false;
                }
                if (noData == true && reference.HasURI == true)
                {
                    // When both baseUri and URI are non-blank and URI starts with baseUri, id is
                    // taken from uri at baseUri's length for the remaining length. Otherwise the
                    // full URI is used as id.
                    if (sbx200jo.y(baseUri) == false && sbx200jo.y(reference.URI) == false && SBStrUtils.__Global.StringStartsWith(reference.URI, baseUri) == true)
                    {
                        string uri = reference.URI;
                        int baseLength = baseUri != null ? baseUri.Length : 0;
                        int uriLength = uri != null ? uri.Length : 0;
                        id = sbx200jo.a(uri, sbx200jo.k() + baseLength, uriLength - baseLength);
                    }
                    else
                    {
                        id = reference.URI;
                    }
                    // An empty id refers to the whole document. The entry gets the document
                    // element when there is one, and otherwise gets CloneArray of the raw data
                    // bytes.
                    if ((id != null ? id.Length : 0) == 0)
                    {
                        if (document.DocumentElement != null)
                        {
                            reference.URINode = document.DocumentElement;
                        }
                        else
                        {
                            reference.URIData = SBUtils.__Global.CloneArray(data);
                        }
                    }
                    else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(id, out localId))
                    {
                        reference.URINode = SBXMLUtils.__Global.FindElementById(document.DocumentElement, localId, idAttribute, idNamespace);
                        if (reference.URINode == null)
                        {
                            reference.URINode = SBXMLUtils.__Global.FindElementById(document.DocumentElement, localId);
                            if (reference.URINode == null)
                            {
                                reference.URINode = SBXMLUtils.__Global.FindElementById(document.DocumentElement, localId, "*");
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Collapses status codes into 0–4. 5 becomes 2, and any value outside 0–5 becomes 4.
    /// </summary>
    public static int NormalizeStatus(int value)
    {
        switch (value)
        {
            case 0: return 0;
            case 1: return 1;
            case 2: return 2;
            case 3: return 3;
            case 4: return 4;
            case 5: return 2;
            default: return 4;
        }
    }

    /// <summary>
    /// Merges two status codes by precedence. 1 yields to the other value, then 0 yields, then 4
    /// wins over everything, then 2, 5 and 3 in that order, and unknown pairs give 4. For example,
    /// (1, 3) gives 3, (0, 1) gives 0 because the second-is-1 check runs first, (2, 5) gives 2 and
    /// (3, 5) gives 5.
    /// </summary>
    public static int CombineStatus(int first, int second)
    {
        if (first == 1)
        {
            return second;
        }
        if (second == 1)
        {
            return first;
        }
        if (first == 0)
        {
            return second;
        }
        if (second == 0)
        {
            return first;
        }
        if (first == 4 || second == 4)
        {
            return 4;
        }
        if (first == 2 || second == 2)
        {
            return 2;
        }
        if (first == 5 || second == 5)
        {
            return 5;
        }
        if (first == 3 || second == 3)
        {
            return 3;
        }
        return 4;
    }

    /// <summary>
    /// Reads an element's ID attribute, choosing the lookup from idAttribute, idNamespace and the
    /// element's own namespace. With both parameters blank, or an element in the XML-DSig
    /// namespace, the generic SBXMLUtils lookup is used. The SOAP security and WS-Security utility
    /// namespaces each have their own library lookup. Otherwise the attributes are scanned, and the
    /// generic lookup is the fallback when nothing matches.
    /// </summary>
    public static string GetElementId(SBXMLCore.TElXMLDOMElement element, string idAttribute, string idNamespace)
    {
        if (element == null)
        {
            throw new SBXMLDefs.EElXMLError(725003, "No XML element available.");
        }
        SBXMLCore.TElXMLDOMNode attribute;
        string localName;
        if ((sbx200jo.y(idAttribute) == true && sbx200jo.y(idNamespace) == true) || element.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#")
        {
            return SBXMLUtils.__Global.GetElementId(element);
        }
        // && binds tighter than ||. This branch is taken when idAttribute is blank or 'Id' and
        // idNamespace is the SOAP security namespace, or when the element itself is in that
        // namespace whatever the parameters say.
        if ((sbx200jo.y(idAttribute) == true || SBStrUtils.__Global.StringEquals(idAttribute, "Id", true) == true) && idNamespace == "http://schemas.xmlsoap.org/soap/security/2000-12" || element.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12")
        {
            return SBXMLSOAPCore.__Global.SOAPSecGetElementId(element);
        }
        if ((sbx200jo.y(idAttribute) == true || SBStrUtils.__Global.StringEquals(idAttribute, "Id", true) == true) && idNamespace == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd" || element.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd")
        {
            return SBXMLWSSCore.__Global.WSUGetElementId(element);
        }
        // A matching attribute must have NodeType 2, the DOM code for attributes, and a
        // NamespaceURI exactly equal to idNamespace. Its local name must equal the local part of
        // idAttribute, or be Id, ID or id when that local part is empty or 'Id'.
        localName = SBXMLCore.__Global.XMLGetLocalName(idAttribute);
        for (int i = 0; i < element.Attributes.Count; i++)
        {
            attribute = (SBXMLCore.TElXMLDOMNode)element.Attributes.get_ItemDefault(i);
            if (attribute.NodeType == 2
                && ((SBStrUtils.__Global.StringIsEmpty(localName) == false && attribute.LocalName == localName)
                    || ((SBStrUtils.__Global.StringIsEmpty(localName) == true || SBStrUtils.__Global.StringEquals(localName, "Id", true) == true)
                        && (attribute.LocalName == "Id" || attribute.LocalName == "ID" || attribute.LocalName == "id")))
                && attribute.NamespaceURI == idNamespace)
            {
                return attribute.NodeValue;
            }
        }
        // If no attribute matches in idNamespace, the generic lookup runs anyway, so an ID in
        // another place can still be found.
        return SBXMLUtils.__Global.GetElementId(element);
    }

    /// <summary>
    /// Writes an ID through the same three namespace-based branches as GetElementId, so a value set
    /// here is read back by the same route. Without a special namespace it overwrites the first
    /// attribute GetElementId's scan would match, and adds a new attribute only when none matches.
    /// </summary>
    public static void SetElementId(SBXMLCore.TElXMLDOMElement element, string id, string idAttribute, string idNamespace)
    {
        if (element == null)
        {
            throw new SBXMLDefs.EElXMLError(725003, "No XML element available.");
        }
        if ((sbx200jo.y(idAttribute) == true && sbx200jo.y(idNamespace) == true) || element.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#")
        {
            SBXMLUtils.__Global.SetElementId(element, id);
            return;
        }
        if ((sbx200jo.y(idAttribute) == true || SBStrUtils.__Global.StringEquals(idAttribute, "Id", true) == true) && idNamespace == "http://schemas.xmlsoap.org/soap/security/2000-12" || element.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12")
        {
            SBXMLSOAPCore.__Global.SOAPSecSetElementId(element, id);
            return;
        }
        if ((sbx200jo.y(idAttribute) == true || SBStrUtils.__Global.StringEquals(idAttribute, "Id", true) == true) && idNamespace == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd" || element.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd")
        {
            SBXMLWSSCore.__Global.WSUSetElementId(element, id);
            return;
        }
        SBXMLCore.TElXMLDOMNode attribute;
        string localName = SBXMLCore.__Global.XMLGetLocalName(idAttribute);
        for (int i = 0; i < element.Attributes.Count; i++)
        {
            attribute = (SBXMLCore.TElXMLDOMNode)element.Attributes.get_ItemDefault(i);
            if (attribute.NodeType == 2
                && ((SBStrUtils.__Global.StringIsEmpty(localName) == false && attribute.LocalName == localName)
                    || ((SBStrUtils.__Global.StringIsEmpty(localName) == true || SBStrUtils.__Global.StringEquals(localName, "Id", true) == true)
                        && (attribute.LocalName == "Id" || attribute.LocalName == "ID" || attribute.LocalName == "id")))
                && attribute.NamespaceURI == idNamespace)
            {
                // Only the first matching attribute is changed. Any later attributes that would
                // also match keep their old values.
                attribute.NodeValue = id;
                return;
            }
        }
        // Naming of a new attribute: with no local name it is 'x:Id' in idNamespace; with no
        // namespace, idAttribute is used unchanged; with a namespace but no prefix, 'x:' is added;
        // a prefixed idAttribute is used as given. For example, 'Ident' with a namespace becomes
        // 'x:Ident'.
        if (SBStrUtils.__Global.StringIsEmpty(localName) == true)
        {
            element.SetAttributeNS(idNamespace, "x:Id", id);
        }
        else if (SBStrUtils.__Global.StringIsEmpty(idNamespace) == true)
        {
            element.SetAttributeNS("", idAttribute, id);
        }
        else if (SBStrUtils.__Global.StringIsEmpty(SBXMLCore.__Global.XMLGetPrefix(idAttribute)) == true)
        {
            element.SetAttributeNS(idNamespace, "x:" + localName, id);
        }
        else
        {
            element.SetAttributeNS(idNamespace, idAttribute, id);
        }
    }

    /// <summary>
    /// Builds the namespace map used for XPath lookups. Caller-supplied prefix/URI pairs go in
    /// first, followed by fixed prefixes for schema, signature, encryption, XAdES, the three ebics
    /// namespaces, SOAP and WS-Security. The fixed entries pass false as the third argument, except
    /// wssev10 and wssev11, which use the two-argument overload. On an exception the map is passed
    /// to sbx200jo.a by reference and the exception is rethrown; on success the caller receives the
    /// map.
    /// </summary>
    public static SBXMLCore.TElXMLNamespaceMap CreateNamespaceMap(sbx200ge namespaces)
    {
        sbx200i8 item;
        SBXMLCore.TElXMLNamespaceMap map = new SBXMLCore.TElXMLNamespaceMap();
        try
        {
            if (namespaces != null)
            {
                for (int i = 0; i < namespaces.Count; i++)
                {
                    item = (sbx200i8)namespaces[i];
                    // Caller pairs come first, so a caller prefix such as 'ds' is already in the
                    // map when the fixed entry of the same name is added.
                    map.AddNamespace(item.Prefix, item.URI);
                }
            }
            map.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema", false);
            map.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance", false);
            map.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#", false);
            map.AddNamespace("dsig", "http://www.w3.org/2000/09/xmldsig#", false);
            map.AddNamespace("dsig11", "http://www.w3.org/2009/xmldsig11#", false);
            map.AddNamespace("dsig2", "http://www.w3.org/2010/xmldsig2#", false);
            map.AddNamespace("xenc", "http://www.w3.org/2001/04/xmlenc#", false);
            map.AddNamespace("xenc11", "http://www.w3.org/2009/xmlenc11#", false);
            map.AddNamespace("xadesv111", "http://uri.etsi.org/01903/v1.1.1#", false);
            map.AddNamespace("xadesv122", "http://uri.etsi.org/01903/v1.2.2#", false);
            map.AddNamespace("xadesv132", "http://uri.etsi.org/01903/v1.3.2#", false);
            map.AddNamespace("xadesv141", "http://uri.etsi.org/01903/v1.4.1#", false);
            map.AddNamespace("h3", "http://www.ebics.org/H003", false);
            map.AddNamespace("h4", "urn:org:ebics:H004", false);
            map.AddNamespace("h5", "urn:org:ebics:H005", false);
            map.AddNamespace("SOAP-ENV", "http://schemas.xmlsoap.org/soap/envelope/", false);
            // 'env' and 'soapv12' both take the default SOAP 1.2 envelope namespace from
            // SBXMLDefs, just as 'SOAP-ENV' and 'soapv11' share the SOAP 1.1 one.
            map.AddNamespace("env", SBXMLDefs.__Global.xmlSOAPEnvelopeNamespace_v1_2.DefaultVersion, false);
            map.AddNamespace("soapv11", "http://schemas.xmlsoap.org/soap/envelope/", false);
            map.AddNamespace("soapv12", SBXMLDefs.__Global.xmlSOAPEnvelopeNamespace_v1_2.DefaultVersion, false);
            map.AddNamespace("SOAP-SEC", "http://schemas.xmlsoap.org/soap/security/2000-12", false);
            map.AddNamespace("wssev10", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
            map.AddNamespace("wssev11", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd");
            map.AddNamespace("wsu", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", false);
        }
        catch (System.Exception)
        {
            object obj = map;
            sbx200jo.a(ref obj);
            map = (SBXMLCore.TElXMLNamespaceMap)obj;
            throw;
        }
        return map;
    }

    /// <summary>
    /// Returns FindNode's result only when it is an element (NodeType 1). An attribute, a text node
    /// or a missing node gives null.
    /// </summary>
    public static SBXMLCore.TElXMLDOMElement FindElement(SBXMLCore.TElXMLDOMDocument document, string path, sbx200ge namespaces)
    {
        SBXMLCore.TElXMLDOMNode node = FindNode(document, path, namespaces);
        SBXMLCore.TElXMLDOMElement result;
        if (node != null && node.NodeType == 1)
        {
            result = node as SBXMLCore.TElXMLDOMElement;
        }
        else
        {
            result = null;
        }
        return result;
    }

    /// <summary>
    /// Finds one node by a path in one of three forms. An empty path gives the document element. A
    /// local ID reference is looked up by ID, first with the default attribute and then with '*'.
    /// Any other path is tried as XPath with CreateNamespaceMap's map. If that finds nothing or
    /// throws, document.FindNode(path, true) is the last attempt.
    /// </summary>
    public static SBXMLCore.TElXMLDOMNode FindNode(SBXMLCore.TElXMLDOMDocument document, string path, sbx200ge namespaces)
    {
        SBXMLCore.TElXMLNamespaceMap map;
        string id;
        SBXMLCore.TElXMLDOMNode node;
        if (sbx200jo.y(path) == true)
        {
            return document.DocumentElement;
        }
        if (SBXMLUtils.__Global.ExtractIdFromLocalURI(path, out id))
        {
            node = SBXMLUtils.__Global.FindElementById(document.DocumentElement, id);
            if (node == null)
            {
                node = SBXMLUtils.__Global.FindElementById(document.DocumentElement, id, "*");
            }
            // An ID reference returns right after the lookup, even when it is null, so it never
            // reaches the XPath or FindNode attempts.
            return node;
        }
        try
        {
            map = CreateNamespaceMap(namespaces);
            try
            {
                node = document.SelectFirstNode(path, map);
                if (node != null)
                {
                    return node;
                }
            }
            finally
            {
                // The map goes to sbx200jo.a in finally whether SelectFirstNode returns a node,
                // returns null or throws.
                object obj = map;
                sbx200jo.a(ref obj);
                map = (SBXMLCore.TElXMLNamespaceMap)obj;
            }
        }
        catch (System.Exception)
        {
        }
        // Reached when the XPath found nothing or any exception above was swallowed, including one
        // from CreateNamespaceMap, so a path that is not valid XPath still gets this lookup.
        node = document.FindNode(path, true);
        return node;
    }

    /// <summary>
    /// Uses the same three-step lookup as FindNode but returns a node set created with false. The
    /// empty-path and ID forms give a set with zero or one element.
    /// </summary>
    public static SBXMLCore.TElXMLNodeSet FindNodes(SBXMLCore.TElXMLDOMDocument document, string path, sbx200ge namespaces)
    {
        SBXMLCore.TElXMLNamespaceMap map;
        SBXMLCore.TElXMLDOMElement element;
        SBXMLCore.TElXMLDOMNode node;
        string id;
        SBXMLCore.TElXMLNodeSet result = null;
        if (sbx200jo.y(path) == true)
        {
            result = new SBXMLCore.TElXMLNodeSet(false);
            element = document.DocumentElement;
            if (element != null)
            {
                result.Add(element);
            }
            return result;
        }
        if (SBXMLUtils.__Global.ExtractIdFromLocalURI(path, out id))
        {
            result = new SBXMLCore.TElXMLNodeSet(false);
            element = SBXMLUtils.__Global.FindElementById(document.DocumentElement, id);
            if (element == null)
            {
                element = SBXMLUtils.__Global.FindElementById(document.DocumentElement, id, "*");
            }
            if (element != null)
            {
                result.Add(element);
            }
            return result;
        }
        try
        {
            map = CreateNamespaceMap(namespaces);
            try
            {
                result = document.SelectNodes(path, map);
                // A non-empty XPath result is returned at once. An empty one falls through, and
                // result still holds that empty set, to which the FindNode hit is added below.
                if (result.Count > 0)
                {
                    return result;
                }
            }
            finally
            {
                object obj = map;
                sbx200jo.a(ref obj);
                map = (SBXMLCore.TElXMLNamespaceMap)obj;
            }
        }
        catch (System.Exception)
        {
        }
        node = document.FindNode(path, true);
        // result is still null here only when CreateNamespaceMap or SelectNodes threw before the
        // assignment.
        if (result == null)
        {
            result = new SBXMLCore.TElXMLNodeSet(false);
        }
        if (node != null)
        {
            result.Add(node);
        }
        return result;
    }

    /// <summary>
    /// Selects every ds:Signature and every AuthSignature in the three ebics namespaces, at any
    /// depth. The local map holds only these four prefixes. The return value is computed before
    /// finally passes the map to sbx200jo.a.
    /// </summary>
    public static SBXMLCore.TElXMLNodeSet FindSignatureNodes(SBXMLCore.TElXMLDOMDocument document)
    {
        SBXMLCore.TElXMLNamespaceMap map = new SBXMLCore.TElXMLNamespaceMap();
        try
        {
            map.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            map.AddNamespace("h3", "http://www.ebics.org/H003");
            map.AddNamespace("h4", "urn:org:ebics:H004");
            map.AddNamespace("h5", "urn:org:ebics:H005");
            return document.SelectNodes("//ds:Signature | //h3:AuthSignature | //h4:AuthSignature | //h5:AuthSignature", map);
        }
        finally
        {
            object obj = map;
            sbx200jo.a(ref obj);
            map = (SBXMLCore.TElXMLNamespaceMap)obj;
        }
    }

    /// <summary>
    /// Runs the same union query as FindSignatureNodes but returns only the first matching element.
    /// </summary>
    public static SBXMLCore.TElXMLDOMElement FindSignatureElement(SBXMLCore.TElXMLDOMDocument document)
    {
        SBXMLCore.TElXMLNamespaceMap map = new SBXMLCore.TElXMLNamespaceMap();
        try
        {
            map.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            map.AddNamespace("h3", "http://www.ebics.org/H003");
            map.AddNamespace("h4", "urn:org:ebics:H004");
            map.AddNamespace("h5", "urn:org:ebics:H005");
            return document.SelectFirstElement("//ds:Signature | //h3:AuthSignature | //h4:AuthSignature | //h5:AuthSignature", map);
        }
        finally
        {
            object obj = map;
            sbx200jo.a(ref obj);
            map = (SBXMLCore.TElXMLNamespaceMap)obj;
        }
    }

    /// <summary>
    /// Only 2 and 3 have names. Every other qualifier, including the 1 that
    /// IdentifierQualifierFromString returns for unknown text, gives an empty string.
    /// </summary>
    public static string IdentifierQualifierToString(short qualifier)
    {
        string result;
        if (qualifier == 2)
        {
            result = "OIDAsURN";
        }
        else if (qualifier == 3)
        {
            result = "OIDAsURI";
        }
        else
        {
            result = "";
        }
        return result;
    }

    /// <summary>
    /// Any text other than the two names gives 1. So an empty string from
    /// IdentifierQualifierToString comes back as 1, not as the original value.
    /// </summary>
    public static short IdentifierQualifierFromString(string value)
    {
        short result;
        if (SBStrUtils.__Global.StringEquals(value, "OIDAsURN", true) == true)
        {
            result = 2;
        }
        else if (SBStrUtils.__Global.StringEquals(value, "OIDAsURI", true) == true)
        {
            result = 3;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Joins the OuterXML of every item's Value with no separator and skips items whose Value is
    /// null. An empty list gives an empty string.
    /// </summary>
    public static string AnyTypeListToXml(SBXMLAdES.TElXMLAnyTypeList list)
    {
        SBXMLAdES.TElXMLAnyType item;
        string result = "";
        for (int i = 0; i < list.Count; i++)
        {
            item = list[i];
            if (item.Value != null)
            {
                result += item.Value.OuterXML;
            }
        }
        return result;
    }

    /// <summary>
    /// Replaces the contents of list with items built from xml. Each top-level element whose local
    /// name is elementName gets its own item: a clone of template for every match but the last, and
    /// template itself for the last. If parsing gives no node list or no such element, template
    /// instead becomes the single item, wrapping xml as the inner XML of a new 'temp' element.
    /// </summary>
    public static void AnyTypeListFromXml(string xml, SBXMLCore.TElXMLDOMDocument document, SBXMLAdES.TElXMLAnyTypeList list, SBXMLAdES.TElXMLAnyType template, string elementName)
    {
        SBXMLCore.TElXMLDOMNodeList nodes;
        SBXMLCore.TElXMLDOMNode node;
        SBXMLAdES.TElXMLAnyType item = null;
        int matchCount = 0;
        object obj;
        list.Clear();
        nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(xml, document);
        if (nodes != null)
        {
            try
            {
                // The first pass only counts matches, so the second pass knows which match is last
                // and can use template itself instead of a clone.
                for (int i = 0; i < nodes.Length; i++)
                {
                    node = (SBXMLCore.TElXMLDOMNode)nodes.get_ItemDefault(i);
                    if (node.NodeType == 1 && node.LocalName == elementName)
                    {
                        matchCount++;
                    }
                }
                if (matchCount > 0)
                {
                    for (int i = 0; i < nodes.Length; i++)
                    {
                        node = (SBXMLCore.TElXMLDOMNode)nodes.get_ItemDefault(i);
                        if (node.NodeType == 1 && node.LocalName == elementName)
                        {
                            matchCount--;
                            // With three matches the counter goes 2, 1, 0: the first two items are
                            // clones and the third is template.
                            if (matchCount > 0)
                            {
                                item = (SBXMLAdES.TElXMLAnyType)template.Clone();
                            }
                            else
                            {
                                item = template;
                                // template is set to null once it has become an item, so the catch
                                // below does not pass the same object to sbx200jo.a twice through
                                // both item and template.
                                template = null;
                            }
                            try
                            {
                                item.Value = (SBXMLCore.TElXMLDOMNode)node.CloneNode(true);
                                list.Add(item);
                            }
                            catch (System.Exception)
                            {
                                obj = item;
                                sbx200jo.a(ref obj);
                                item = (SBXMLAdES.TElXMLAnyType)obj;
                                obj = template;
                                sbx200jo.a(ref obj);
                                template = (SBXMLAdES.TElXMLAnyType)obj;
                                throw;
                            }
                        }
                    }
                    // This return still runs the finally that passes nodes to sbx200jo.a. Only the
                    // fallback below runs without a parsed list.
                    return;
                }
            }
            finally
            {
                obj = nodes;
                sbx200jo.a(ref obj);
                nodes = (SBXMLCore.TElXMLDOMNodeList)obj;
            }
        }
        // Reached when no node list was parsed or no element matched. The whole xml becomes the
        // InnerXML of a fresh 'temp' element held by template. If that fails, item (the template)
        // goes to sbx200jo.a before the exception is rethrown.
        try
        {
            item = template;
            template = null;
            item.Value = document.CreateElement("temp");
            (item.Value as SBXMLCore.TElXMLDOMElement).InnerXML = xml;
            list.Add(item);
        }
        catch (System.Exception)
        {
            obj = item;
            sbx200jo.a(ref obj);
            item = (SBXMLAdES.TElXMLAnyType)obj;
            throw;
        }
    }

    /// <summary>
    /// Recognizes the name family that GetDataObjectFormatProperty and SetDataObjectFormatProperty
    /// accept.
    /// </summary>
    public static bool IsDataObjectFormatProperty(string name)
    {
        return SBStrUtils.__Global.StringStartsWith(name, "DataObjectFormat", true);
    }

    /// <summary>
    /// Reads one field of a data-object format by a property name that may carry an index.
    /// 'DataObjectFormatCount' returns the list size as text without any index check. Other names
    /// need 0 ≤ index &lt; Count. An sbx200n exception passes through unchanged, and any other
    /// exception goes to sbx200ki.a with the invalid-value code.
    /// </summary>
    public static string GetDataObjectFormatProperty(SBXMLAdES.TElXMLDataObjectFormatList list, string name)
    {
        string result = default(string);
        try
        {
            SBXMLAdES.TElXMLDataObjectFormat format;
            string propertyName;
            int index;
            // When sbx200jo.q accepts name, the property name and index come from sbx200jo.s and
            // sbx200jo.r. Otherwise the whole name is the property name and index 0 is used. Every
            // indexed getter and setter below uses the same scheme.
            if (sbx200jo.q(name) == true)
            {
                propertyName = sbx200jo.s(name);
                index = sbx200jo.r(name);
            }
            else
            {
                propertyName = name;
                index = 0;
            }
            if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatCount", true) == true)
            {
                result = sbx200jo.a(list.Count);
                return result;
            }
            // The upper bound is exclusive for reads. With two formats, index 2 goes to the
            // out-of-bound error call.
            if (index < 0 || index >= list.Count)
            {
                sbx200jo.b(1048580, "Property index out of bound");
            }
            format = list[index];
            if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatObjectReference", true) == true)
            {
                result = format.ObjectReference;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatMimeType", true) == true)
            {
                result = format.MimeType;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatEncoding", true) == true)
            {
                result = format.Encoding;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatDescription", true) == true)
            {
                result = format.Description;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatObjectIdentifier", true) == true)
            {
                result = format.ObjectIdentifier.Identifier;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatObjectIdentifierDescription", true) == true)
            {
                result = format.ObjectIdentifier.Description;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatObjectIdentifierDocumentationReferences", true) == true)
            {
                result = sbx200jo.v(format.ObjectIdentifier.DocumentationReferences.Text);
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatObjectIdentifierQualifier", true) == true)
            {
                // The qualifier is returned as text through IdentifierQualifierToString, so any
                // value other than 2 or 3 reads as empty.
                result = IdentifierQualifierToString(format.ObjectIdentifier.IdentifierQualifier);
            }
            else
            {
                sbx200jo.x("Unknown config property name: " + name);
            }
        }
        catch (sbx200n)
        {
            // sbx200n is rethrown unchanged so its own code and message stay intact. Only other
            // exception types reach sbx200ki.a.
            throw;
        }
        catch (System.Exception ex)
        {
            sbx200ki.a(ex, 1048580, "Invalid value");
        }
        return result;
    }

    /// <summary>
    /// Writes one field and can grow the list by at most one entry. 'DataObjectFormatCount' accepts
    /// 0 ≤ n ≤ Count+1 but only shrinks the list: n below Count deletes entries from the end, and n
    /// equal to Count or Count+1 leaves it as it is. For other names, an index equal to Count first
    /// appends a new format built with 3.
    /// </summary>
    public static void SetDataObjectFormatProperty(SBXMLAdES.TElXMLDataObjectFormatList list, string name, string value)
    {
        try
        {
            SBXMLAdES.TElXMLDataObjectFormat format;
            string propertyName;
            int index;
            if (sbx200jo.q(name) == true)
            {
                propertyName = sbx200jo.s(name);
                index = sbx200jo.r(name);
            }
            else
            {
                propertyName = name;
                index = 0;
            }
            if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatCount", true) == true)
            {
                int count = sbx200jo.i(value);
                // With Count 2, the accepted values run from 0 to 3. A larger value goes to the
                // out-of-bound error call.
                if (count < 0 || count > list.Count + 1)
                {
                    sbx200jo.b(1048580, "Property index out of bound");
                }
                if (count == 0)
                {
                    list.Clear();
                }
                // For example, with Count 5 and count 2, the last three entries are deleted and
                // indices 0 and 1 remain.
                while (count < list.Count)
                {
                    list.Delete(list.Count - 1);
                }
                return;
            }
            if (index < 0 || index > list.Count)
            {
                sbx200jo.b(1048580, "Property index out of bound");
            }
            // An index equal to Count appends exactly one entry, so a new format is filled in by
            // setting its fields one by one at index Count and then at the same index, which by
            // then is Count-1.
            if (index >= list.Count)
            {
                list.Add(new SBXMLAdES.TElXMLDataObjectFormat((short)3));
            }
            format = list[index];
            if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatObjectReference", true) == true)
            {
                format.ObjectReference = value;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatMimeType", true) == true)
            {
                format.MimeType = value;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatEncoding", true) == true)
            {
                format.Encoding = value;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatDescription", true) == true)
            {
                format.Description = value;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatObjectIdentifier", true) == true)
            {
                format.ObjectIdentifier.Identifier = value;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatObjectIdentifierDescription", true) == true)
            {
                format.ObjectIdentifier.Description = value;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatObjectIdentifierDocumentationReferences", true) == true)
            {
                format.ObjectIdentifier.DocumentationReferences.Text = value;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "DataObjectFormatObjectIdentifierQualifier", true) == true)
            {
                // Text that is neither qualifier name stores 1, as IdentifierQualifierFromString
                // decides.
                format.ObjectIdentifier.IdentifierQualifier = IdentifierQualifierFromString(value);
            }
            else
            {
                sbx200jo.x("Unknown config property name: " + name);
            }
        }
        catch (sbx200n)
        {
            throw;
        }
        catch (System.Exception ex)
        {
            sbx200ki.a(ex, 1048580, "Invalid value");
        }
    }

    /// <summary>
    /// Recognizes the name family that GetCommitmentTypeIndicationProperty and
    /// SetCommitmentTypeIndicationProperty accept.
    /// </summary>
    public static bool IsCommitmentTypeIndicationProperty(string name)
    {
        return SBStrUtils.__Global.StringStartsWith(name, "CommitmentTypeIndication", true);
    }

    /// <summary>
    /// Uses the same indexed-name scheme and exception handling as GetDataObjectFormatProperty,
    /// over commitment type indications. AllSignedDataObjects is returned as 'True' or 'False', and
    /// QualifiersXML returns the OuterXML of all qualifiers joined by AnyTypeListToXml.
    /// </summary>
    public static string GetCommitmentTypeIndicationProperty(SBXMLAdES.TElXMLCommitmentTypeIndicationList list, string name)
    {
        string result = default(string);
        try
        {
            SBXMLAdES.TElXMLCommitmentTypeIndication indication;
            string propertyName;
            int index;
            if (sbx200jo.q(name) == true)
            {
                propertyName = sbx200jo.s(name);
                index = sbx200jo.r(name);
            }
            else
            {
                propertyName = name;
                index = 0;
            }
            if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationCount", true) == true)
            {
                result = sbx200jo.a(list.Count);
                return result;
            }
            // The count name above skips this check. Every other name needs an existing entry, 0 ≤
            // index < Count.
            if (index < 0 || index >= list.Count)
            {
                sbx200jo.b(1048580, "Property index out of bound");
            }
            indication = list[index];
            if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationAllSignedDataObjects", true) == true)
            {
                if (indication.AllSignedDataObjects == true)
                {
                    result = "True";
                }
                else
                {
                    result = "False";
                }
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationObjectReference", true) == true)
            {
                result = sbx200jo.v(indication.ObjectReference.Text);
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationIdentifier", true) == true)
            {
                result = indication.CommitmentTypeId.Identifier;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationIdentifierDescription", true) == true)
            {
                result = indication.CommitmentTypeId.Description;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationIdentifierDocumentationReferences", true) == true)
            {
                result = sbx200jo.v(indication.CommitmentTypeId.DocumentationReferences.Text);
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationIdentifierQualifier", true) == true)
            {
                result = IdentifierQualifierToString(indication.CommitmentTypeId.IdentifierQualifier);
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationQualifiersXML", true) == true)
            {
                result = AnyTypeListToXml(indication.CommitmentTypeQualifiers);
            }
            else
            {
                sbx200jo.x("Unknown config property name: " + name);
            }
        }
        catch (sbx200n)
        {
            throw;
        }
        catch (System.Exception ex)
        {
            sbx200ki.a(ex, 1048580, "Invalid value");
        }
        return result;
    }

    /// <summary>
    /// Uses the same count and index rules as SetDataObjectFormatProperty, and a new entry is an
    /// indication built with 3. QualifiersXML replaces the whole qualifier list through
    /// AnyTypeListFromXml, parsing with document and matching top-level elements named
    /// 'CommitmentTypeQualifier'.
    /// </summary>
    public static void SetCommitmentTypeIndicationProperty(SBXMLAdES.TElXMLCommitmentTypeIndicationList list, SBXMLCore.TElXMLDOMDocument document, string name, string value)
    {
        try
        {
            SBXMLAdES.TElXMLCommitmentTypeIndication indication;
            string propertyName;
            string flag;
            int index;
            if (sbx200jo.q(name) == true)
            {
                propertyName = sbx200jo.s(name);
                index = sbx200jo.r(name);
            }
            else
            {
                propertyName = name;
                index = 0;
            }
            if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationCount", true) == true)
            {
                int count = sbx200jo.i(value);
                if (count < 0 || count > list.Count + 1)
                {
                    sbx200jo.b(1048580, "Property index out of bound");
                }
                if (count == 0)
                {
                    list.Clear();
                }
                while (count < list.Count)
                {
                    list.Delete(list.Count - 1);
                }
                return;
            }
            if (index < 0 || index > list.Count)
            {
                sbx200jo.b(1048580, "Property index out of bound");
            }
            if (index >= list.Count)
            {
                list.Add(new SBXMLAdES.TElXMLCommitmentTypeIndication((short)3));
            }
            indication = list[index];
            if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationAllSignedDataObjects", true) == true)
            {
                // value goes through sbx200jo.f before it is compared with the listed words. true,
                // 1 and yes set the flag, and false, 0 and no clear it. Any other text leaves the
                // flag unchanged and makes no error call.
                flag = sbx200jo.f(value);
                if (flag == "true" || flag == "1" || flag == "yes")
                {
                    indication.AllSignedDataObjects = true;
                }
                else if (flag == "false" || flag == "0" || flag == "no")
                {
                    indication.AllSignedDataObjects = false;
                }
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationObjectReference", true) == true)
            {
                indication.ObjectReference.Text = value;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationIdentifier", true) == true)
            {
                indication.CommitmentTypeId.Identifier = value;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationIdentifierDescription", true) == true)
            {
                indication.CommitmentTypeId.Description = value;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationIdentifierDocumentationReferences", true) == true)
            {
                indication.CommitmentTypeId.DocumentationReferences.Text = value;
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationIdentifierQualifier", true) == true)
            {
                indication.CommitmentTypeId.IdentifierQualifier = IdentifierQualifierFromString(value);
            }
            else if (SBStrUtils.__Global.StringEquals(propertyName, "CommitmentTypeIndicationQualifiersXML", true) == true)
            {
                // A fresh qualifier is built on each call as the template, and AnyTypeListFromXml
                // places it in the list, either as the last matching item or as the 'temp'
                // wrapper.
                AnyTypeListFromXml(value, document, indication.CommitmentTypeQualifiers, (SBXMLAdES.TElXMLAnyType)new SBXMLAdES.TElXMLCommitmentTypeQualifier((short)3), "CommitmentTypeQualifier");
            }
            else
            {
                sbx200jo.x("Unknown config property name: " + name);
            }
        }
        catch (sbx200n)
        {
            throw;
        }
        catch (System.Exception ex)
        {
            sbx200ki.a(ex, 1048580, "Invalid value");
        }
    }

    /// <summary>
    /// Recognizes the four name families that GetObjectProperty branches on.
    /// </summary>
    public static bool IsObjectProperty(string name)
    {
        return SBStrUtils.__Global.StringStartsWith(name, "Object", true) == true || SBStrUtils.__Global.StringStartsWith(name, "SignatureProperties", true) == true || SBStrUtils.__Global.StringStartsWith(name, "SignatureProperty", true) == true || SBStrUtils.__Global.StringStartsWith(name, "Manifest", true) == true;
    }

    /// <summary>
    /// Reads properties of signature objects and of the SignatureProperties and Manifest items in
    /// their DataList. Nested items are addressed by one flat index across all objects in list
    /// order: counts walk every DataList, and indexed reads stop at the index-th match. result is
    /// set to '' first, so a name with none of the four prefixes returns an empty string.
    /// Exceptions are handled as in the other getters.
    /// </summary>
    public static string GetObjectProperty(SBXMLSig.TElXMLObjectList objects, string name)
    {
        SBXMLSig.TElXMLObject obj;
        SBXMLSig.TElXMLSignatureProperties properties;
        SBXMLSec.TElXMLProperty property;
        SBXMLSig.TElXMLManifest manifest;
        string propertyName;
        int objectIndex;
        int dataIndex;
        int index;
        int count;
        int foundObjectIndex;
        int propertiesIndex;
        string result = default(string);
        try
        {
            if (sbx200jo.q(name) == true)
            {
                propertyName = sbx200jo.s(name);
                index = sbx200jo.r(name);
            }
            else
            {
                propertyName = name;
                index = 0;
            }
            result = "";
            // The branch is chosen from the full name, not propertyName. 'SignatureProperties' is
            // tested before 'SignatureProperty' because every name of the first family also starts
            // with the second.
            if (SBStrUtils.__Global.StringStartsWith(name, "Object", true) == true)
            {
                if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectCount", true) == true)
                {
                    result = sbx200jo.a(objects.Count);
                }
                else
                {
                    // Object-level reads index the objects list directly, so 0 ≤ index <
                    // objects.Count is checked here.
                    if (index < 0 || index >= objects.Count)
                    {
                        sbx200jo.b(1048580, "Property index out of bound");
                    }
                    obj = objects.get_ObjectsDefault(index);
                    if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectXML", true) == true)
                    {
                        result = obj.XMLElement.InnerXML;
                    }
                    else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectID", true) == true)
                    {
                        result = obj.ID;
                    }
                    else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectEncoding", true) == true)
                    {
                        result = obj.Encoding;
                    }
                    else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectMimeType", true) == true)
                    {
                        result = obj.MimeType;
                    }
                    else
                    {
                        sbx200jo.x("Unknown config property name: " + name);
                    }
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "SignatureProperties", true) == true)
            {
                if (SBStrUtils.__Global.StringEquals(propertyName, "SignaturePropertiesCount", true) == true)
                {
                    count = 0;
                    // Counts SignatureProperties items across the DataList of every object, not
                    // the objects themselves.
                    for (objectIndex = 0; objectIndex < objects.Count; objectIndex++)
                    {
                        obj = objects.get_ObjectsDefault(objectIndex);
                        for (dataIndex = 0; dataIndex < obj.DataList.Count; dataIndex++)
                        {
                            if (obj.DataList[dataIndex] is SBXMLSig.TElXMLSignatureProperties)
                            {
                                count++;
                            }
                        }
                    }
                    result = sbx200jo.a(count);
                }
                else
                {
                    // Only a negative index is rejected before the search. An index past the last
                    // match leaves properties null and is caught by the check after the search.
                    if (index < 0)
                    {
                        sbx200jo.b(1048580, "Property index out of bound");
                    }
                    properties = null;
                    count = 0;
                    foundObjectIndex = 0;
                    // For example, with objects whose DataLists hold 1 and 2 SignatureProperties,
                    // index 2 passes one item in object 0 and one in object 1 and finds the second
                    // item in object 1, so ObjectIndex reads 1.
                    for (objectIndex = 0; objectIndex < objects.Count; objectIndex++)
                    {
                        obj = objects.get_ObjectsDefault(objectIndex);
                        for (dataIndex = 0; dataIndex < obj.DataList.Count; dataIndex++)
                        {
                            if (obj.DataList[dataIndex] is SBXMLSig.TElXMLSignatureProperties)
                            {
                                if (count == index)
                                {
                                    foundObjectIndex = objectIndex;
                                    properties = obj.DataList[dataIndex] as SBXMLSig.TElXMLSignatureProperties;
                                    // This break leaves only the inner loop. The properties check
                                    // just after it ends the outer one.
                                    break;
                                }
                                count++;
                            }
                        }
                        if (properties != null)
                        {
                            break;
                        }
                    }
                    if (properties == null)
                    {
                        sbx200jo.b(1048580, "Property index out of bound");
                    }
                    if (SBStrUtils.__Global.StringEquals(propertyName, "SignaturePropertiesXML", true) == true)
                    {
                        result = properties.XMLElement.InnerXML;
                    }
                    else if (SBStrUtils.__Global.StringEquals(propertyName, "SignaturePropertiesID", true) == true)
                    {
                        result = properties.ID;
                    }
                    else if (SBStrUtils.__Global.StringEquals(propertyName, "SignaturePropertiesObjectIndex", true) == true)
                    {
                        result = sbx200jo.a(foundObjectIndex);
                    }
                    else
                    {
                        sbx200jo.x("Unknown config property name: " + name);
                    }
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "SignatureProperty", true) == true)
            {
                if (SBStrUtils.__Global.StringEquals(propertyName, "SignaturePropertyCount", true) == true)
                {
                    count = 0;
                    for (objectIndex = 0; objectIndex < objects.Count; objectIndex++)
                    {
                        obj = objects.get_ObjectsDefault(objectIndex);
                        for (dataIndex = 0; dataIndex < obj.DataList.Count; dataIndex++)
                        {
                            if (obj.DataList[dataIndex] is SBXMLSig.TElXMLSignatureProperties)
                            {
                                properties = obj.DataList[dataIndex] as SBXMLSig.TElXMLSignatureProperties;
                                // Adds up the number of properties inside every
                                // SignatureProperties item, so the count refers to individual
                                // properties, not to containers.
                                count += properties.Count;
                            }
                        }
                    }
                    result = sbx200jo.a(count);
                }
                else
                {
                    if (index < 0)
                    {
                        sbx200jo.b(1048580, "Property index out of bound");
                    }
                    property = null;
                    count = 0;
                    propertiesIndex = 0;
                    for (objectIndex = 0; objectIndex < objects.Count; objectIndex++)
                    {
                        obj = objects.get_ObjectsDefault(objectIndex);
                        for (dataIndex = 0; dataIndex < obj.DataList.Count; dataIndex++)
                        {
                            if (obj.DataList[dataIndex] is SBXMLSig.TElXMLSignatureProperties)
                            {
                                properties = obj.DataList[dataIndex] as SBXMLSig.TElXMLSignatureProperties;
                                // For example, with containers holding 2 and 3 properties, index 3
                                // fails 0+2>3, so count becomes 2 and propertiesIndex 1. Then
                                // 2+3>3 picks property 1 of the second container. propertiesIndex
                                // counts containers passed across all objects, so it is a flat
                                // container index, not an object index.
                                if (count + properties.Count > index)
                                {
                                    property = properties.get_PropertiesDefault(index - count);
                                    break;
                                }
                                count += properties.Count;
                                propertiesIndex++;
                            }
                        }
                        if (property != null)
                        {
                            break;
                        }
                    }
                    if (property == null)
                    {
                        sbx200jo.b(1048580, "Property index out of bound");
                    }
                    if (SBStrUtils.__Global.StringEquals(propertyName, "SignaturePropertyXML", true) == true)
                    {
                        result = property.PropertyNode.InnerXML;
                    }
                    else if (SBStrUtils.__Global.StringEquals(propertyName, "SignaturePropertyID", true) == true)
                    {
                        result = property.ID;
                    }
                    else if (SBStrUtils.__Global.StringEquals(propertyName, "SignaturePropertyTarget", true) == true)
                    {
                        result = property.Target;
                    }
                    else if (SBStrUtils.__Global.StringEquals(propertyName, "SignaturePropertyPropertiesIndex", true) == true)
                    {
                        result = sbx200jo.a(propertiesIndex);
                    }
                    else
                    {
                        sbx200jo.x("Unknown config property name: " + name);
                    }
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "Manifest", true) == true)
            {
                // Manifests are counted and found the same way as SignatureProperties.
                // ManifestObjectIndex reports the position of the object that holds the found
                // manifest.
                if (SBStrUtils.__Global.StringEquals(propertyName, "ManifestCount", true) == true)
                {
                    count = 0;
                    for (objectIndex = 0; objectIndex < objects.Count; objectIndex++)
                    {
                        obj = objects.get_ObjectsDefault(objectIndex);
                        for (dataIndex = 0; dataIndex < obj.DataList.Count; dataIndex++)
                        {
                            if (obj.DataList[dataIndex] is SBXMLSig.TElXMLManifest)
                            {
                                count++;
                            }
                        }
                    }
                    result = sbx200jo.a(count);
                }
                else
                {
                    if (index < 0)
                    {
                        sbx200jo.b(1048580, "Property index out of bound");
                    }
                    manifest = null;
                    count = 0;
                    foundObjectIndex = 0;
                    for (objectIndex = 0; objectIndex < objects.Count; objectIndex++)
                    {
                        obj = objects.get_ObjectsDefault(objectIndex);
                        for (dataIndex = 0; dataIndex < obj.DataList.Count; dataIndex++)
                        {
                            if (obj.DataList[dataIndex] is SBXMLSig.TElXMLManifest)
                            {
                                if (count == index)
                                {
                                    foundObjectIndex = objectIndex;
                                    manifest = obj.DataList[dataIndex] as SBXMLSig.TElXMLManifest;
                                    break;
                                }
                                count++;
                            }
                        }
                        if (manifest != null)
                        {
                            break;
                        }
                    }
                    if (manifest == null)
                    {
                        sbx200jo.b(1048580, "Property index out of bound");
                    }
                    if (SBStrUtils.__Global.StringEquals(propertyName, "ManifestXML", true) == true)
                    {
                        result = manifest.XMLElement.InnerXML;
                    }
                    else if (SBStrUtils.__Global.StringEquals(propertyName, "ManifestID", true) == true)
                    {
                        result = manifest.ID;
                    }
                    else if (SBStrUtils.__Global.StringEquals(propertyName, "ManifestObjectIndex", true) == true)
                    {
                        result = sbx200jo.a(foundObjectIndex);
                    }
                    else
                    {
                        sbx200jo.x("Unknown config property name: " + name);
                    }
                }
            }
        }
        catch (sbx200n)
        {
            throw;
        }
        catch (System.Exception ex)
        {
            sbx200ki.a(ex, 1048580, "Invalid value");
        }
        return result;
    }

    /// <summary>
    /// Replaces the KeyInfo children of a signature element with nodes parsed from xml. A missing
    /// KeyInfo is created in the XML-DSig namespace only when xml is not blank. It is placed right
    /// after EncryptionMethod or, if there is none, after SignatureValue, and appended if neither
    /// exists. The current children are kept in a holding copy so that some can be brought back by
    /// name.
    /// </summary>
    public static void SetKeyInfoXml(SBXMLCore.TElXMLDOMElement signatureElement, string xml)
    {
        if (signatureElement == null)
        {
            throw new SBXMLDefs.EElXMLError(725003, "No XML element available.");
        }
        SBXMLCore.TElXMLDOMDocument document = signatureElement.OwnerDocument;
        SBXMLCore.TElXMLDOMNodeList parsedNodes;
        SBXMLCore.TElXMLDOMNodeList sourceNodes;
        SBXMLCore.TElXMLDOMElement oldKeyInfo;
        SBXMLCore.TElXMLDOMElement keyInfo = SBXMLSec.__Global.FindChildElementSig(signatureElement, "KeyInfo");
        SBXMLCore.TElXMLDOMNode node;
        if (keyInfo == null)
        {
            if (sbx200jo.y(xml) == true)
            {
                return;
            }
            keyInfo = document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "KeyInfo");
            node = SBXMLSec.__Global.FindChildElementEnc(signatureElement, "EncryptionMethod");
            if (node == null)
            {
                node = SBXMLSec.__Global.FindChildElementSig(signatureElement, "SignatureValue");
            }
            if (node != null)
            {
                // Taking NextSibling puts KeyInfo after the found node. If that node is the last
                // child, node becomes null and KeyInfo is appended.
                node = node.NextSibling;
            }
            if (node != null)
            {
                signatureElement.InsertBefore(keyInfo, node);
            }
            else
            {
                signatureElement.AppendChild(keyInfo);
            }
        }
        parsedNodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(xml, document);
        // oldKeyInfo is a shallow clone that only holds the current children so they can be picked
        // back by name. In finally it is passed to sbx200jo.a along with parsedNodes, together
        // with every old child that was not reused.
        oldKeyInfo = (SBXMLCore.TElXMLDOMElement)keyInfo.CloneNode(false);
        try
        {
            // All children are detached before any parsed node is looked at, so an existing
            // KeyInfo ends up empty when xml parses to nothing.
            while (keyInfo.FirstChild != null)
            {
                oldKeyInfo.AppendChild(keyInfo.DetachChild(keyInfo.FirstChild));
            }
            if (parsedNodes != null)
            {
                sourceNodes = null;
                node = parsedNodes.GetFirstNode();
                while (node != null)
                {
                    // If the parsed list contains a KeyInfo element, its children are the source.
                    // Otherwise the top-level parsed nodes are, so xml may be given with or
                    // without the KeyInfo wrapper.
                    if (node.NodeType == 1 && node.LocalName == "KeyInfo")
                    {
                        sourceNodes = node.ChildNodes;
                        break;
                    }
                    node = parsedNodes.GetNextNode(node);
                }
                if (sourceNodes == null)
                {
                    sourceNodes = parsedNodes;
                }
                node = sourceNodes.GetFirstNode();
                while (node != null)
                {
                    // A childless element whose local name is not one of the listed standard
                    // KeyInfo children brings back the old child of the same name. For example,
                    // '<Custom/>' reuses the existing Custom element with its content. Listed
                    // names, elements with child elements and all non-element nodes are copied as
                    // parsed.
                    if (node.NodeType == 1 && HasChildElements(node as SBXMLCore.TElXMLDOMElement) == false
                        && !(SBStrUtils.__Global.StringEquals(node.LocalName, "KeyName")
                            || SBStrUtils.__Global.StringEquals(node.LocalName, "KeyValue")
                            || SBStrUtils.__Global.StringEquals(node.LocalName, "X509Data")
                            || SBStrUtils.__Global.StringEquals(node.LocalName, "PGPData")
                            || SBStrUtils.__Global.StringEquals(node.LocalName, "RetrievalMethod")
                            || SBStrUtils.__Global.StringEquals(node.LocalName, "AgreementMethod")
                            || SBStrUtils.__Global.StringEquals(node.LocalName, "DerivedKey")
                            || SBStrUtils.__Global.StringEquals(node.LocalName, "EncryptedKey")
                            || SBStrUtils.__Global.StringEquals(node.LocalName, "SecurityTokenReference")))
                    {
                        if (oldKeyInfo != null)
                        {
                            SBXMLCore.TElXMLDOMNode oldChild = oldKeyInfo.FirstChild;
                            for (; oldChild != null; oldChild = oldChild.NextSibling)
                            {
                                // Only the first old child with that local name is taken. Once
                                // detached it cannot match again, so two bare '<Custom/>' tags
                                // reuse two successive old Custom children, and a tag with no old
                                // match adds nothing.
                                if (oldChild.NodeType == 1 && oldChild.LocalName == node.LocalName)
                                {
                                    break;
                                }
                            }
                            if (oldChild != null)
                            {
                                keyInfo.AppendChild(oldKeyInfo.DetachChild(oldChild));
                            }
                        }
                    }
                    else
                    {
                        // Deep copies leave the parsed list intact for the finally block to pass
                        // to sbx200jo.a.
                        keyInfo.AppendChild(node.CloneNode(true));
                    }
                    node = sourceNodes.GetNextNode(node);
                }
            }
        }
        finally
        {
            object obj = parsedNodes;
            sbx200jo.a(ref obj);
            parsedNodes = (SBXMLCore.TElXMLDOMNodeList)obj;
            obj = oldKeyInfo;
            sbx200jo.a(ref obj);
            oldKeyInfo = (SBXMLCore.TElXMLDOMElement)obj;
        }
    }

    /// <summary>
    /// Parses a comma list of 'sigandrefs' and 'refsonly' into a mode. Either token alone gives 2
    /// or 1, and both in any order give 0. A rest that passes the emptiness check or equals 'none'
    /// returns the starting value 3. An unknown token gives defaultValue. For example,
    /// 'refsonly,sigandrefs' goes from 3 to 1 on the first token and from 1 to 0 on the second.
    /// </summary>
    public static short ParseSigAndRefsMode(string value, short defaultValue)
    {
        string rest = sbx200jo.f(sbx200jo.v(value));
        string item;
        int pos;
        short result = 3;
        if (sbx200jo.y(rest) == true || SBStrUtils.__Global.StringEquals(rest, "none", true) == true)
        {
            return result;
        }
        try
        {
            while (sbx200jo.y(rest) == false)
            {
                pos = sbx200jo.a(rest, ",");
                if (pos >= sbx200jo.k())
                {
                    item = sbx200jo.v(sbx200jo.a(rest, sbx200jo.k(), pos - sbx200jo.k()));
                    rest = sbx200jo.v(sbx200jo.a(rest, pos + 1));
                }
                else
                {
                    item = rest;
                    rest = "";
                }
                if (SBStrUtils.__Global.StringEquals(item, "sigandrefs", true) == true)
                {
                    // A repeated token keeps the mode, so 'sigandrefs,sigandrefs' gives 2 and then
                    // 2 again. Once 0 is reached, further tokens keep it at 0.
                    if (result == 1 || result == 0)
                    {
                        result = 0;
                    }
                    else
                    {
                        result = 2;
                    }
                }
                else if (SBStrUtils.__Global.StringEquals(item, "refsonly", true) == true)
                {
                    if (result == 2 || result == 0)
                    {
                        result = 0;
                    }
                    else
                    {
                        result = 1;
                    }
                }
                else
                {
                    throw new sbx200n(1048580, "Invalid value");
                }
            }
        }
        catch (System.Exception)
        {
            result = defaultValue;
        }
        return result;
    }

    /// <summary>
    /// Inverse of ParseSigAndRefsMode. 3 and any unknown mode give an empty string.
    /// </summary>
    public static string SigAndRefsModeToString(short mode)
    {
        string result;
        if (mode == 2)
        {
            result = "SigAndRefs";
        }
        else if (mode == 1)
        {
            result = "RefsOnly";
        }
        else if (mode == 0)
        {
            result = "SigAndRefs,RefsOnly";
        }
        else
        {
            result = "";
        }
        return result;
    }

    /// <summary>
    /// Parses seven tokens into the bits 1 through 64, in the order they are checked. Bits 1–32 use
    /// the same tokens as ParseValuesDetails, and bit 64 here is 'responderidbyname'. Empty or
    /// 'none' gives 0, and an unknown token gives defaultValue. For example, 'crl,ocsp' gives 6.
    /// </summary>
    public static short ParseRefsDetails(string value, short defaultValue)
    {
        string rest = sbx200jo.f(sbx200jo.v(value));
        string item;
        int pos;
        short result = 0;
        if (sbx200jo.y(rest) == true || SBStrUtils.__Global.StringEquals(rest, "none", true) == true)
        {
            return result;
        }
        try
        {
            while (sbx200jo.y(rest) == false)
            {
                pos = sbx200jo.a(rest, ",");
                if (pos >= sbx200jo.k())
                {
                    item = sbx200jo.v(sbx200jo.a(rest, sbx200jo.k(), pos - sbx200jo.k()));
                    rest = sbx200jo.v(sbx200jo.a(rest, pos + 1));
                }
                else
                {
                    item = rest;
                    rest = "";
                }
                if (SBStrUtils.__Global.StringEquals(item, "certificate", true) == true)
                {
                    result |= 1;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "crl", true) == true)
                {
                    result |= 2;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "ocsp", true) == true)
                {
                    result |= 4;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "attrcertificate", true) == true)
                {
                    result |= 8;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "attrcrl", true) == true)
                {
                    result |= 16;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "attrocsp", true) == true)
                {
                    result |= 32;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "responderidbyname", true) == true)
                {
                    result |= 64;
                }
                else
                {
                    throw new sbx200n(1048580, "Invalid value");
                }
            }
        }
        catch (System.Exception)
        {
            result = defaultValue;
        }
        return result;
    }

    /// <summary>
    /// Prints set bits in ascending order from 1 to 64. For example, 5 gives 'certificate,ocsp' and
    /// 66 gives 'crl,responderidbyname'.
    /// </summary>
    public static string RefsDetailsToString(short flags)
    {
        string result = "";
        if ((1 & flags) > 0)
        {
            result = "certificate";
        }
        if ((2 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "crl";
        }
        if ((4 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "ocsp";
        }
        if ((8 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "attrcertificate";
        }
        if ((16 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "attrcrl";
        }
        if ((32 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "attrocsp";
        }
        if ((64 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "responderidbyname";
        }
        return result;
    }

    /// <summary>
    /// Parses like ParseRefsDetails except that bit 64 is 'allowduplication'. For example,
    /// 'certificate,allowduplication' gives 65.
    /// </summary>
    public static short ParseValuesDetails(string value, short defaultValue)
    {
        string rest = sbx200jo.f(sbx200jo.v(value));
        string item;
        int pos;
        short result = 0;
        if (sbx200jo.y(rest) == true || SBStrUtils.__Global.StringEquals(rest, "none", true) == true)
        {
            return result;
        }
        try
        {
            while (sbx200jo.y(rest) == false)
            {
                pos = sbx200jo.a(rest, ",");
                if (pos >= sbx200jo.k())
                {
                    item = sbx200jo.v(sbx200jo.a(rest, sbx200jo.k(), pos - sbx200jo.k()));
                    rest = sbx200jo.v(sbx200jo.a(rest, pos + 1));
                }
                else
                {
                    item = rest;
                    rest = "";
                }
                if (SBStrUtils.__Global.StringEquals(item, "certificate", true) == true)
                {
                    result |= 1;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "crl", true) == true)
                {
                    result |= 2;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "ocsp", true) == true)
                {
                    result |= 4;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "attrcertificate", true) == true)
                {
                    result |= 8;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "attrcrl", true) == true)
                {
                    result |= 16;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "attrocsp", true) == true)
                {
                    result |= 32;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "allowduplication", true) == true)
                {
                    result |= 64;
                }
                else
                {
                    throw new sbx200n(1048580, "Invalid value");
                }
            }
        }
        catch (System.Exception)
        {
            result = defaultValue;
        }
        return result;
    }

    /// <summary>
    /// Mirrors ParseValuesDetails in ascending bit order. For example, 66 gives
    /// 'crl,allowduplication'.
    /// </summary>
    public static string ValuesDetailsToString(short flags)
    {
        string result = "";
        if ((1 & flags) > 0)
        {
            result = "certificate";
        }
        if ((2 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "crl";
        }
        if ((4 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "ocsp";
        }
        if ((8 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "attrcertificate";
        }
        if ((16 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "attrcrl";
        }
        if ((32 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "attrocsp";
        }
        if ((64 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "allowduplication";
        }
        return result;
    }

    /// <summary>
    /// Three single-bit tokens (certificate 1, crl 2, ocsp 4) plus 'allowduplication', which sets
    /// 8, 16 and 32 together. For example, 'ocsp,allowduplication' gives 60.
    /// </summary>
    public static short ParseValidationDataDetails(string value, short defaultValue)
    {
        string rest = sbx200jo.f(sbx200jo.v(value));
        string item;
        int pos;
        short result = 0;
        if (sbx200jo.y(rest) == true || SBStrUtils.__Global.StringEquals(rest, "none", true) == true)
        {
            return result;
        }
        try
        {
            while (sbx200jo.y(rest) == false)
            {
                pos = sbx200jo.a(rest, ",");
                if (pos >= sbx200jo.k())
                {
                    item = sbx200jo.v(sbx200jo.a(rest, sbx200jo.k(), pos - sbx200jo.k()));
                    rest = sbx200jo.v(sbx200jo.a(rest, pos + 1));
                }
                else
                {
                    item = rest;
                    rest = "";
                }
                if (SBStrUtils.__Global.StringEquals(item, "certificate", true) == true)
                {
                    result |= 1;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "crl", true) == true)
                {
                    result |= 2;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "ocsp", true) == true)
                {
                    result |= 4;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "allowduplication", true) == true)
                {
                    result |= 8;
                    result |= 16;
                    result |= 32;
                }
                else
                {
                    throw new sbx200n(1048580, "Invalid value");
                }
            }
        }
        catch (System.Exception)
        {
            result = defaultValue;
        }
        return result;
    }

    public static string ValidationDataDetailsToString(short flags)
    {
        string result = "";
        if ((1 & flags) > 0)
        {
            result = "certificate";
        }
        if ((2 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "crl";
        }
        if ((4 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "ocsp";
        }
        // 'allowduplication' is printed only when all three of bits 8, 16 and 32 are set. So 56
        // prints it, but 8 or 24 alone print nothing for those bits, matching how the parser sets
        // the three together.
        if ((8 & flags) > 0 && (16 & flags) > 0 && (32 & flags) > 0)
        {
            if (sbx200jo.y(result) == false)
            {
                result += ",";
            }
            result += "allowduplication";
        }
        return result;
    }

    /// <summary>
    /// Turns semicolons and commas into spaces, so 'ds;xs,xenc' becomes 'ds xs xenc' before
    /// sbx200jo.v. A result that passes the emptiness check becomes '#default', and exactly '#auto'
    /// becomes an empty string.
    /// </summary>
    public static string NormalizeInclusivePrefixes(string value)
    {
        string result = sbx200jo.v(SBStrUtils.__Global.StringReplace(SBStrUtils.__Global.StringReplace(value, ";", " "), ",", " "));
        if (sbx200jo.y(result) == true)
        {
            result = "#default";
        }
        if (SBStrUtils.__Global.StringEquals(result, "#auto") == true)
        {
            result = "";
        }
        return result;
    }

    /// <summary>
    /// Returns true as soon as any direct child is an element (NodeType 1). Elements with only text
    /// or comments, childless elements and null give false. Grandchildren are never examined.
    /// </summary>
    public static bool HasChildElements(SBXMLCore.TElXMLDOMElement element)
    {
        SBXMLCore.TElXMLDOMNode child;
        if (element == null || element.FirstChild == null)
        {
            return false;
        }
        for (child = element.FirstChild; child != null; child = child.NextSibling)
        {
            if (child.NodeType == 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Recursively trims whitespace in text nodes next to element boundaries. A boundary is the
    /// start of the child list, an element, a processing instruction (NodeType 7) or the end of the
    /// list. Text with a boundary on both sides is trimmed fully, and text with one boundary only
    /// on that side. Text that trims to nothing is removed.
    /// </summary>
    public static void TrimWhitespace(SBXMLCore.TElXMLDOMNode node)
    {
        SBXMLCore.TElXMLDOMNode child = node.FirstChild;
        SBXMLCore.TElXMLDOMNode next;
        SBXMLCore.TElXMLDOMText text;
        string trimmed;
        bool afterBoundary = true;
        for (; child != null; child = next)
        {
            // next is saved before the current child may be removed, so RemoveChild does not break
            // the walk.
            next = child.NextSibling;
            if (child.NodeType == 3)
            {
                // Text is before a boundary when the next sibling is absent, an element or a
                // processing instruction.
                bool beforeBoundary = next == null || next.NodeType == 1 || next.NodeType == 7;
                text = child as SBXMLCore.TElXMLDOMText;
                if (afterBoundary == true || beforeBoundary == true)
                {
                    if (afterBoundary == true && beforeBoundary == true)
                    {
                        trimmed = SBStrUtils.__Global.StringTrim(text.Data);
                    }
                    else if (afterBoundary == true)
                    {
                        trimmed = SBStrUtils.__Global.StringTrimStart(text.Data);
                    }
                    else
                    {
                        trimmed = SBStrUtils.__Global.StringTrimEnd(text.Data);
                    }
                    if (sbx200jo.y(trimmed) == true)
                    {
                        // Removing the node leaves afterBoundary unchanged, so the next text node
                        // is still trimmed at its start as if it followed the boundary.
                        node.RemoveChild(child);
                    }
                    else
                    {
                        text.NodeValue = trimmed;
                        afterBoundary = false;
                    }
                }
            }
            else if (child.NodeType == 1)
            {
                // Child elements are trimmed in depth before the walk continues, and the element
                // itself acts as a boundary for the text that follows it.
                TrimWhitespace(child);
                afterBoundary = true;
            }
            else if (child.NodeType == 7)
            {
                afterBoundary = true;
            }
            else
            {
                // Comments, CDATA and any other node kind clear afterBoundary, so text after them
                // keeps its leading whitespace and is trimmed only at its end when a boundary
                // follows.
                afterBoundary = false;
            }
        }
    }

    #endregion

    #region Construction

    /// <summary>
    /// Has no body. The type carries no state, and its methods are all static, so an instance is
    /// never needed.
    /// </summary>
    public XmlSignatureUtils()
    {
    }

    #endregion
}
