/*
 * Manages one X.509 certificate, an optional CA certificate and a certificate request, and exposes
 * their extensions as string settings with names such as "ExtKeyUsage[State]". cb and cc route
 * settings by name. Names that start with "Ext" are split by SplitPropertyIndex and handled by
 * GetExtension and SetExtension, which tie each extension to a numeric code shared with sbx200me
 * and recompute a presence flag after each edit. The property setters, Generate, the imports and
 * GetSampleCert only ever point the public references at the owned objects created in the
 * constructor, or at null, and cj passes those owned objects through sbx200jo.a before calling the
 * base. Generate chooses self-signed, request-based or CA-signed issuance from which references
 * are set, and hands a GenerationContext struct by reference to the helper it picks. Most export
 * and validation methods act on the certificate first and use the request only when no certificate
 * is attached.
 */
using System;

namespace nsoftware.SecureBlackbox.NetStd {
    /// <summary>
    /// Holds the certificate, CA certificate and request that every other member works on. Within
    /// this class, certificate, caCertificate and request only ever receive null or the matching
    /// own* object created in the constructor. A caller's object is handed to ownCertificate.j,
    /// ownCACertificate.j or ownRequest.j rather than stored. Reading a property back after setting
    /// it therefore returns the owned instance, not the caller's object.
    /// </summary>
    [sbx200jc("CertificateManager", 260, "")]
    public class sbx200a3 : sbx200kg {
        
        /// <summary>
        /// Per-class descriptor with a single instance, a, which cd returns. Its overrides report
        /// the type sbx200a3, build new instances and forward to the static a and b methods of
        /// sbx200a3.
        /// </summary>
        public class ly : sbx200kg.li {
            /// <summary>
            /// The single shared descriptor, created once by the static constructor below. Every
            /// call written as sbx200a3.ly.a.a or sbx200a3.ly.a.b in this class goes through this
            /// instance.
            /// </summary>
            public readonly static sbx200a3.ly a;
            /// <summary>
            /// Protected, so only this class and subclasses of ly can create descriptors. The
            /// static constructor uses it to build the one shared instance.
            /// </summary>
            protected ly() {
                
            }
            
            /// <summary>
            /// Runs once before ly is first used, so a is set before cd, e or c can read it.
            /// </summary>
            static ly() {
                a = new sbx200a3.ly();
            }
            
            /// <summary>
            /// Reports sbx200a3 as the type this descriptor describes.
            /// </summary>
            public override System.Type ce() {
                return typeof(sbx200a3);
            }
            
            /// <summary>
            /// Builds a new sbx200a3 from the given owner and parameter. The constructor keeps
            /// owner only when it is a sbx200a2.
            /// </summary>
            public override object cf(object owner, object parameter) {
                return new sbx200a3(owner, parameter);
            }
            
            /// <summary>
            /// Hands this descriptor to the static sbx200a3.b, the same call the static e makes
            /// with ly.a.
            /// </summary>
            public override void cg() {
                sbx200a3.b((sbx200t.lj)this);
            }
            
            /// <summary>
            /// Hands this descriptor to the static sbx200a3.a, matching what the static c does with
            /// ly.a.
            /// </summary>
            public override void ch() {
                sbx200a3.a((sbx200t.lj)this);
            }
        }
        
        /// <summary>
        /// Created in the constructor and reused for every certificate this object holds.
        /// certificate either points here or is null.
        /// </summary>
        protected sbx200w ownCertificate;
        /// <summary>
        /// Owned counterpart of caCertificate. The CACertificate setter passes a non-null value to
        /// its j method and then points caCertificate here.
        /// </summary>
        protected sbx200w ownCACertificate;
        /// <summary>
        /// Owned request object. GenerateCSR, both import methods and the CertificateRequest setter
        /// point request at it.
        /// </summary>
        protected sbx200a4 ownRequest;
        /// <summary>
        /// The current certificate, or null when none is attached. Most methods test it first and
        /// prefer it over request.
        /// </summary>
        protected sbx200w certificate;
        /// <summary>
        /// The CA certificate used by Generate, Update and Validate. When it is null, Generate
        /// issues a self-signed certificate, and Validate returns 3 for a certificate that is not
        /// self-signed.
        /// </summary>
        protected sbx200w caCertificate;
        protected sbx200u certificateStorage;
        /// <summary>
        /// The current request. Generate uses it only when a CA certificate is also attached.
        /// </summary>
        protected sbx200a4 request;
        /// <summary>
        /// Set by the constructor only when owner is a sbx200a2. Both import methods use it to ask
        /// for a password, and each treats a null owner differently.
        /// </summary>
        protected sbx200a2 owner;
        /// <summary>
        /// Backing store for the TempPath setting, read through j and written through c.
        /// </summary>
        protected string tempPath;
        /// <summary>
        /// Created in the constructor, exposed read-only through ExternalCrypto, and passed through
        /// sbx200jo.a in cj.
        /// </summary>
        protected sbx200ab externalCrypto;
        /// <summary>
        /// Holds the value written through the EncAlgorithm setting. The constructor sets it to
        /// 32767, and cb reports that value as an empty string, so the setting reads as empty until
        /// it is written.
        /// </summary>
        protected int encryptionAlgorithm;
        
        /// <summary>
        /// Fills in key algorithm parameters before any generation. For an elliptic-curve
        /// identifier it sets the curve from the attached certificate or request. For a GOST
        /// identifier it picks a public key parameter set based on keyAlgorithm. Identifiers of any
        /// other type are left unchanged.
        /// </summary>
        protected void SetupAlgorithmParams(SBAlgorithmIdentifier.TElAlgorithmIdentifier keyAlgId, SBAlgorithmIdentifier.TElAlgorithmIdentifier sigAlgId, int keyAlgorithm) {
            if (((object)keyAlgId is SBAlgorithmIdentifier.TElECAlgorithmIdentifier)) {
                // -1 is the value that reaches GetOIDByCurve when neither a certificate nor a
                // request is attached.
                int curve = -1;
                // The certificate's akt is checked before the request's azd. When both are
                // attached, the curve comes from the certificate, and this includes calls made
                // during GenerateCSR.
                if ((this.certificate != null)) {
                    curve = sbx200kj.b(this.certificate.akt);
                }
                else if ((this.request != null)) {
                    curve = sbx200kj.b(this.request.azd);
                }
                ((SBAlgorithmIdentifier.TElECAlgorithmIdentifier)((object)keyAlgId)).Curve = SBECCommon.__Global.GetOIDByCurve(curve);
            }
            else if (((object)keyAlgId is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier)) {
                // keyAlgorithm 23 selects the SB_OID_GOST_R3410_1994_PARAM_CP_A constant, and any
                // other value selects SB_OID_EC_GOST_CP_A.
                if ((keyAlgorithm == 23)) {
                    ((SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier)((object)keyAlgId)).PublicKeyParamSet = (byte[])SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A;
                }
                else {
                    ((SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier)((object)keyAlgId)).PublicKeyParamSet = (byte[])SBConstants.__Global.SB_OID_EC_GOST_CP_A;
                }
            }
        }
        
        /// <summary>
        /// Splits a property name of the form Name[Suffix], returning Name and writing Suffix to
        /// suffix. For "SubjAlternativeName[2]" the bracket is at index 19, so the name is the
        /// first 19 characters and the suffix is the single character "2". Without a bracket, the
        /// whole string is the name and the suffix is empty.
        /// </summary>
        protected string SplitPropertyIndex(string propertyName, ref string suffix) {
            int bracket = SBStrUtils.__Global.StringIndexOf(propertyName, '[');
            string name;
            if ((bracket >= 0)) {
                name = SBStrUtils.__Global.StringSubstring(propertyName, 0, (bracket - 0));
                // The suffix starts just after the bracket. Its length is the total length minus
                // the bracket position minus 2, which drops both the bracket and the final
                // character, expected to be the closing bracket. For length 22 and bracket 19 that
                // is 22 - 19 - 1 - 1 = 1.
                suffix = SBStrUtils.__Global.StringSubstring(propertyName, (bracket + 1), ((((propertyName != null)) 
                                ? (propertyName.Length) 
                                : (0)) - bracket - 1 - 1));
            }
            else {
                // An empty suffix makes GetExtension return a default field for most extensions,
                // and makes SetExtension append a new entry to list-valued ones.
                name = propertyName;
                suffix = "";
            }
            return name;
        }
        
        /// <summary>
        /// Renders one general name as text for GetExtension. Most kinds return their own string
        /// field. EDI party names and permanent identifiers join two parts with a semicolon.
        /// gnUnknown yields an empty string, and any kind not listed yields null, which callers
        /// then concatenate or pass on unchanged.
        /// </summary>
        protected string GeneralNameToString(SBX509Ext.TElGeneralName generalName) {
            string text;
            switch (generalName.NameType) {
                case SBX509Ext.TSBGeneralName.gnRFC822Name:
                    text = generalName.RFC822Name;
                    break;
                case SBX509Ext.TSBGeneralName.gnDNSName:
                    text = generalName.DNSName;
                    break;
                case SBX509Ext.TSBGeneralName.gnDirectoryName:
                    text = generalName.DirectoryName.SaveToDNString();
                    break;
                case SBX509Ext.TSBGeneralName.gnEdiPartyName:
                    // The assigner comes first, then the party name, so an assigner A and party P
                    // give "A;P".
                    text = ((generalName.EdiPartyName.NameAssigner + ";") 
                                + generalName.EdiPartyName.PartyName);
                    break;
                case SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier:
                    text = generalName.UniformResourceIdentifier;
                    break;
                case SBX509Ext.TSBGeneralName.gnIPAddress:
                    text = generalName.IpAddress;
                    break;
                case SBX509Ext.TSBGeneralName.gnRegisteredID:
                    // Registered IDs are rendered with OIDToStr, the reverse of the StrToOID calls
                    // in SetExtension.
                    text = SBStrUtils.__Global.OIDToStr(generalName.RegisteredID);
                    break;
                case SBX509Ext.TSBGeneralName.gnOtherName:
                    // Only the Value of an otherName is rendered. SetGeneralName stores any input
                    // that matches nothing else in this same field.
                    text = SBUtils.__Global.BinaryToString(generalName.OtherName.Value);
                    break;
                case SBX509Ext.TSBGeneralName.gnPermanentIdentifier:
                    // The identifier comes first, then the assigner OID, separated by a semicolon.
                    text = (SBUtils.__Global.BinaryToString(generalName.PermanentIdentifier.PermanentIdentifier) 
                                + (";" + SBStrUtils.__Global.OIDToStr(generalName.PermanentIdentifier.Assigner)));
                    break;
                // gnUnknown gives an empty string while an unlisted kind gives null, so callers
                // that join names with "|" see different text in the two cases.
                case SBX509Ext.TSBGeneralName.gnUnknown:
                    text = "";
                    break;
                default:
                    text = null;
                    break;
            }
            return text;
        }
        
        /// <summary>
        /// Sets both the kind and the value of a general name by testing the input in a fixed
        /// order: "://" gives a URI, '@' gives an RFC 822 name, then an IP address, then a
        /// punycode-decodable domain, then a parsable distinguished name. Anything else becomes an
        /// otherName. The first test that matches wins, so the order decides the kind for ambiguous
        /// input.
        /// </summary>
        protected void SetGeneralName(SBX509Ext.TElGeneralName generalName, string value) {
            // Tested before '@', so a URI that carries an '@' in its user information stays a URI
            // instead of becoming an RFC 822 name.
            if ((SBStrUtils.__Global.StringIndexOf(value, "://") >= 0)) {
                generalName.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
                generalName.UniformResourceIdentifier = value;
            }
            else if ((SBStrUtils.__Global.StringIndexOf(value, '@') >= 0)) {
                generalName.NameType = SBX509Ext.TSBGeneralName.gnRFC822Name;
                generalName.RFC822Name = value;
            }
            else if (SBPunycode.__Global.IsIPAddress(value)) {
                generalName.NameType = SBX509Ext.TSBGeneralName.gnIPAddress;
                generalName.IpAddress = value;
            }
            else if (IsDomainName(value)) {
                generalName.NameType = SBX509Ext.TSBGeneralName.gnDNSName;
                generalName.DNSName = value;
            }
            else if (generalName.DirectoryName.LoadFromDNString(value, true)) {
                generalName.NameType = SBX509Ext.TSBGeneralName.gnDirectoryName;
            }
            else {
                // Fallback for input that no earlier test claimed. The value goes through
                // sbx200jo.e, the same call SetExtension uses for raw Value writes.
                generalName.NameType = SBX509Ext.TSBGeneralName.gnOtherName;
                generalName.OtherName.Value = sbx200jo.e(value);
            }
        }
        
        /// <summary>
        /// Reads one extension field of the current certificate, using a name such as "KeyUsage" or
        /// "CertPolicyId[1]" with the "Ext" prefix already removed. "State" gives 0 when absent, 1
        /// when present and critical, 2 when present and not critical. "Value" gives the
        /// extension's Value bytes through BinaryToString, and "Count" gives the entry count for
        /// list extensions. Other suffixes select an index or the default field, and an absent
        /// extension gives an empty string for field reads.
        /// </summary>
        protected string GetExtension(string propertyName) {
            sbx200a3 self = this;
            int index;
            int qualifier;
            int number;
            int flags;
            bool present;
            string name;
            string joined;
            // Starts as null because SplitPropertyIndex takes it by ref, which requires a
            // definitely assigned variable.
            string suffix = null;
            string result = null;
            // Every branch below reads this.certificate.akr, so a certificate must be attached.
            // The code passed here, 1048578, is the one the other members also use when the
            // certificate is missing.
            if ((this.certificate == null)) {
                sbx200jo.b(1048578, "No certificate provided");
            }
            // Splits, for example, "KeyUsage[State]" into name "KeyUsage" and suffix "State". The
            // branches below compare name exactly or by prefix, and compare suffix exactly.
            name = self.SplitPropertyIndex(propertyName, ref suffix);
            // All three names read the authority key identifier extension, code 1, so
            // "AuthKeyId[State]", "AuthCertIssuer[State]" and "AuthCertSerial[State]" give the
            // same answer.
            if ((((SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthKeyId")) 
                        || (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthCertIssuer"))) 
                        || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthCertSerial"))) {
                // The code 1 given to sbx200me.c here is the same one SetExtension passes to
                // sbx200me.a for this extension. Each later branch pairs its own code the same way
                // in both methods.
                present = sbx200me.c(1, this.certificate.akr.Extensions.Included);
                // The State test comes before the presence test, so State returns 0 for an absent
                // extension instead of the empty string that field reads give.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.AuthorityKeyIdentifier.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    // Value is tested before the name, so AuthCertSerial[Value] also returns the
                    // whole extension's Value bytes.
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.AuthorityKeyIdentifier.Value));
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthKeyId")) {
                        // With any suffix other than State or Value, AuthKeyId returns the
                        // KeyIdentifier bytes, and the suffix is otherwise ignored.
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.AuthorityKeyIdentifier.KeyIdentifier));
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthCertIssuer")) {
                        // Without an index, all issuer names are joined with "|": names rendering
                        // as N1 and N2 give "N1|N2", and an empty list gives an empty string.
                        if (SBStrUtils.__Global.StringIsEmpty(suffix)) {
                            if ((this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count > 0)) {
                                result = self.GeneralNameToString(this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer[0]);
                                for (index = 1; index < this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count; index++) {
                                    result = (result + ("|" + self.GeneralNameToString(this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer[index])));
                                }
                                // Only the finished joined string goes through ly.a.a, after the
                                // whole list has been assembled.
                                result = sbx200a3.ly.a.a(result);
                            }
                            else {
                                result = "";
                            }
                        }
                        else {
                            // A numeric suffix selects one issuer name. If sbx200jo.i cannot
                            // handle the suffix or the lookup fails, control lands in the catch,
                            // which reports an invalid extension name with code 1048577.
                            try {
                                index = sbx200jo.i(suffix);
                                if ((index >= this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count)) {
                                    sbx200jo.b(1048577, "Property index out of bound");
                                }
                                result = sbx200a3.ly.a.a(self.GeneralNameToString(this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer[index]));
                            }
                            catch (Exception) {
                                sbx200jo.b(1048577, "Invalid extension name");
                            }
                        }
                    }
                    else {
                        // Reached for AuthCertSerial with any suffix other than State or Value,
                        // because AuthKeyId and AuthCertIssuer were handled above.
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertSerial));
                    }
                }
                else {
                    // A field read of an absent extension returns an empty string rather than
                    // reaching an error path. Every branch below follows the same rule except
                    // OCSPNoCheck.
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SubjKeyId")) {
                // Subject key identifier, code 2. State and Value behave as above, and any other
                // suffix, including an index, returns the KeyIdentifier bytes.
                present = sbx200me.c(2, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.SubjectKeyIdentifier.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.SubjectKeyIdentifier.Value));
                    }
                    else {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.SubjectKeyIdentifier.KeyIdentifier));
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "KeyUsage")) {
                // Key usage, code 4. A field read packs the nine usage flags into one number using
                // bit values 1 to 256, the same masks SetExtension passes to sbx200me.a.
                present = sbx200me.c(4, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.KeyUsage.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.KeyUsage.Value));
                    }
                    else {
                        // For example, DigitalSignature and KeyEncipherment set gives 1 | 4 = 5,
                        // and all nine flags set gives 511.
                        flags = 0;
                        if (this.certificate.akr.Extensions.KeyUsage.DigitalSignature) {
                            flags = (flags | 1);
                        }
                        if (this.certificate.akr.Extensions.KeyUsage.NonRepudiation) {
                            flags = (flags | 2);
                        }
                        if (this.certificate.akr.Extensions.KeyUsage.KeyEncipherment) {
                            flags = (flags | 4);
                        }
                        if (this.certificate.akr.Extensions.KeyUsage.DataEncipherment) {
                            flags = (flags | 8);
                        }
                        if (this.certificate.akr.Extensions.KeyUsage.KeyAgreement) {
                            flags = (flags | 16);
                        }
                        if (this.certificate.akr.Extensions.KeyUsage.KeyCertSign) {
                            flags = (flags | 32);
                        }
                        if (this.certificate.akr.Extensions.KeyUsage.CRLSign) {
                            flags = (flags | 64);
                        }
                        if (this.certificate.akr.Extensions.KeyUsage.EncipherOnly) {
                            flags = (flags | 128);
                        }
                        if (this.certificate.akr.Extensions.KeyUsage.DecipherOnly) {
                            flags = (flags | 256);
                        }
                        result = sbx200a3.ly.a.a((long)flags);
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "PrivKeyValid", true)) {
                // Private key usage period, code 8. It is matched by prefix, so PrivKeyValidFrom
                // and PrivKeyValidTo both land here.
                present = sbx200me.c(8, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.PrivateKeyUsagePeriod.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.PrivateKeyUsagePeriod.Value));
                    }
                    else {
                        // Removes the 12-character "PrivKeyValid" prefix. "From" reads NotBefore
                        // and "To" reads NotAfter, both through sbx200jo.d. Any other remainder is
                        // reported as an invalid name.
                        name = SBStrUtils.__Global.StringSubstring(name, 12);
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "From")) {
                            result = sbx200a3.ly.a.a(sbx200jo.d(this.certificate.akr.Extensions.PrivateKeyUsagePeriod.NotBefore));
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "To")) {
                            result = sbx200a3.ly.a.a(sbx200jo.d(this.certificate.akr.Extensions.PrivateKeyUsagePeriod.NotAfter));
                        }
                        else {
                            sbx200jo.b(1048577, "Invalid extension name");
                        }
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "CertPolicy", true)) {
                // Certificate policies, code 16, matched by prefix. CertPolicyId, CertPolicyURI,
                // CertPolicyOrg, CertPolicyText and CertPolicyNumbers each take an index, as in
                // "CertPolicyId[0]".
                present = sbx200me.c(16, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.CertificatePolicies.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count")) {
                    // Count reports 0 for an absent extension instead of consulting the policy
                    // list.
                    if (present) {
                        result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.CertificatePolicies.Count);
                    }
                    else {
                        result = sbx200a3.ly.a.a(0L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.CertificatePolicies.Value));
                    }
                    else {
                        // An empty suffix also reaches this block and is handed to sbx200jo.i like
                        // any other index. A failure there is reported as an invalid extension
                        // name.
                        try {
                            index = sbx200jo.i(suffix);
                            if ((index >= this.certificate.akr.Extensions.CertificatePolicies.Count)) {
                                sbx200jo.b(1048577, "Property index out of bound");
                            }
                            // Removes the 10-character "CertPolicy" prefix, leaving Id, URI, Org,
                            // Text or Numbers.
                            name = SBStrUtils.__Global.StringSubstring(name, 10);
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Id")) {
                                result = sbx200a3.ly.a.a(SBStrUtils.__Global.OIDToStr(this.certificate.akr.Extensions.CertificatePolicies[index].PolicyIdentifier));
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "URI")) {
                                // Returns the CPSURI of the first qualifier whose CPSURI is not
                                // empty, or an empty string when the policy has no such qualifier.
                                result = "";
                                for (qualifier = 0; qualifier < this.certificate.akr.Extensions.CertificatePolicies[index].QualifierCount; qualifier++) {
                                    if (!SBStrUtils.__Global.StringIsEmpty(this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].CPSURI)) {
                                        result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].CPSURI);
                                        break;
                                    }
                                }
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Org")) {
                                // Org, Text and Numbers all use the first qualifier whose CPSURI
                                // is empty. SetExtension picks the same qualifier for them, so all
                                // three describe one user notice.
                                result = "";
                                for (qualifier = 0; qualifier < this.certificate.akr.Extensions.CertificatePolicies[index].QualifierCount; qualifier++) {
                                    if (SBStrUtils.__Global.StringIsEmpty(this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].CPSURI)) {
                                        result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].UserNotice.Organization);
                                        break;
                                    }
                                }
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Text")) {
                                result = "";
                                for (qualifier = 0; qualifier < this.certificate.akr.Extensions.CertificatePolicies[index].QualifierCount; qualifier++) {
                                    if (SBStrUtils.__Global.StringIsEmpty(this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].CPSURI)) {
                                        result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].UserNotice.ExplicitText);
                                        break;
                                    }
                                }
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Numbers")) {
                                // Joins the notice numbers with commas, so numbers 1, 2 and 5 give
                                // "1,2,5". Unlike the other branches, this result is built with
                                // sbx200jo.a and is not passed through ly.a.a.
                                result = "";
                                for (qualifier = 0; qualifier < this.certificate.akr.Extensions.CertificatePolicies[index].QualifierCount; qualifier++) {
                                    if (SBStrUtils.__Global.StringIsEmpty(this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].CPSURI)) {
                                        if ((this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].UserNotice.NoticeNumbersCount > 0)) {
                                            // The first number starts the string, and each later
                                            // number adds a comma before itself, so there is no
                                            // leading or trailing comma.
                                            result = sbx200jo.a(this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].UserNotice[0]);
                                            for (number = 1; number < this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].UserNotice.NoticeNumbersCount; number++) {
                                                result = (result + ("," + sbx200jo.a(this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].UserNotice[number])));
                                            }
                                        }
                                        // Stops at the first qualifier with an empty CPSURI even
                                        // when it has no numbers, which leaves the empty string.
                                        break;
                                    }
                                }
                            }
                            else {
                                sbx200jo.b(1048577, "Invalid extension name");
                            }
                        }
                        catch (Exception) {
                            sbx200jo.b(1048577, "Invalid extension name");
                        }
                    }
                }
                else {
                    result = "";
                }
            }
            else if ((SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IssuerDomainPolicy") 
                            || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SubjDomainPolicy"))) {
                // Policy mappings, code 32. Both names read the same list: IssuerDomainPolicy[i]
                // and SubjDomainPolicy[i] return the two OIDs of mapping i.
                present = sbx200me.c(32, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.PolicyMappings.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count")) {
                    if (present) {
                        result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.PolicyMappings.Count);
                    }
                    else {
                        result = sbx200a3.ly.a.a(0L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.PolicyMappings.Value));
                    }
                    else {
                        try {
                            index = sbx200jo.i(suffix);
                            if ((index >= this.certificate.akr.Extensions.PolicyMappings.Count)) {
                                sbx200jo.b(1048577, "Property index out of bound");
                            }
                            // The name, not the suffix, decides which side of the mapping is
                            // returned. The index has already been checked against Count.
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IssuerDomainPolicy")) {
                                result = sbx200a3.ly.a.a(SBStrUtils.__Global.OIDToStr(this.certificate.akr.Extensions.PolicyMappings[index].IssuerDomainPolicy));
                            }
                            else {
                                result = sbx200a3.ly.a.a(SBStrUtils.__Global.OIDToStr(this.certificate.akr.Extensions.PolicyMappings[index].SubjectDomainPolicy));
                            }
                        }
                        catch (Exception) {
                            sbx200jo.b(1048577, "Invalid extension name");
                        }
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SubjAlternativeName")) {
                // Subject alternative names, code 64. Without a suffix all names are joined with
                // "|", a numeric suffix returns one name, and Count gives the list size.
                present = sbx200me.c(64, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.SubjectAlternativeName.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count")) {
                    if (present) {
                        result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.SubjectAlternativeName.Content.Count);
                    }
                    else {
                        result = sbx200a3.ly.a.a(0L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.SubjectAlternativeName.Value));
                    }
                    else if (SBStrUtils.__Global.StringIsEmpty(suffix)) {
                        if ((this.certificate.akr.Extensions.SubjectAlternativeName.Content.Count > 0)) {
                            result = self.GeneralNameToString(this.certificate.akr.Extensions.SubjectAlternativeName.Content[0]);
                            for (index = 1; index < this.certificate.akr.Extensions.SubjectAlternativeName.Content.Count; index++) {
                                result = (result + ("|" + self.GeneralNameToString(this.certificate.akr.Extensions.SubjectAlternativeName.Content[index])));
                            }
                            result = sbx200a3.ly.a.a(result);
                        }
                        else {
                            result = "";
                        }
                    }
                    else {
                        // Index lookups work as for AuthCertIssuer: the bound check, the lookup
                        // and any conversion failure all happen inside this try.
                        try {
                            index = sbx200jo.i(suffix);
                            if ((index >= this.certificate.akr.Extensions.SubjectAlternativeName.Content.Count)) {
                                sbx200jo.b(1048577, "Property index out of bound");
                            }
                            result = sbx200a3.ly.a.a(self.GeneralNameToString(this.certificate.akr.Extensions.SubjectAlternativeName.Content[index]));
                        }
                        catch (Exception) {
                            sbx200jo.b(1048577, "Invalid extension name");
                        }
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IssuerAlternativeName")) {
                // Issuer alternative names, code 128. Reads work exactly as for
                // SubjAlternativeName but use IssuerAlternativeName.Content.
                present = sbx200me.c(128, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.IssuerAlternativeName.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count")) {
                    if (present) {
                        result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.IssuerAlternativeName.Content.Count);
                    }
                    else {
                        result = sbx200a3.ly.a.a(0L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.IssuerAlternativeName.Value));
                    }
                    else if (SBStrUtils.__Global.StringIsEmpty(suffix)) {
                        if ((this.certificate.akr.Extensions.IssuerAlternativeName.Content.Count > 0)) {
                            result = self.GeneralNameToString(this.certificate.akr.Extensions.IssuerAlternativeName.Content[0]);
                            for (index = 1; index < this.certificate.akr.Extensions.IssuerAlternativeName.Content.Count; index++) {
                                result = (result + ("|" + self.GeneralNameToString(this.certificate.akr.Extensions.IssuerAlternativeName.Content[index])));
                            }
                            result = sbx200a3.ly.a.a(result);
                        }
                        else {
                            result = "";
                        }
                    }
                    else {
                        try {
                            index = sbx200jo.i(suffix);
                            if ((index >= this.certificate.akr.Extensions.IssuerAlternativeName.Content.Count)) {
                                sbx200jo.b(1048577, "Property index out of bound");
                            }
                            result = sbx200a3.ly.a.a(self.GeneralNameToString(this.certificate.akr.Extensions.IssuerAlternativeName.Content[index]));
                        }
                        catch (Exception) {
                            sbx200jo.b(1048577, "Invalid extension name");
                        }
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "BasicConstraint", true)) {
                // Basic constraints, code 256, matched by prefix as BasicConstraintCA and
                // BasicConstraintPathLen.
                present = sbx200me.c(256, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.BasicConstraints.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.BasicConstraints.Value));
                    }
                    else {
                        // Removes the 15-character "BasicConstraint" prefix. "CA" returns the
                        // boolean and "PathLen" returns the path length as a long.
                        name = SBStrUtils.__Global.StringSubstring(name, 15);
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CA")) {
                            result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.BasicConstraints.CA);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PathLen")) {
                            result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.BasicConstraints.PathLenConstraint);
                        }
                        else {
                            sbx200jo.b(1048577, "Invalid extension name");
                        }
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "PermConstraint", true)) {
                // Permitted subtrees of name constraints, code 512, matched by prefix.
                // PermConstraintName, PermConstraintMin and PermConstraintMax each take an index,
                // and Count reports PermittedCount.
                present = sbx200me.c(512, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.NameConstraints.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count")) {
                    if (present) {
                        result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.NameConstraints.PermittedCount);
                    }
                    else {
                        result = sbx200a3.ly.a.a(0L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.NameConstraints.Value));
                    }
                    else {
                        try {
                            index = sbx200jo.i(suffix);
                            if ((index >= this.certificate.akr.Extensions.NameConstraints.PermittedCount)) {
                                sbx200jo.b(1048577, "Property index out of bound");
                            }
                            // Removes the 14-character "PermConstraint" prefix. The rest selects
                            // the "Name", "Min" or "Max" field.
                            name = SBStrUtils.__Global.StringSubstring(name, 14);
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name")) {
                                result = sbx200a3.ly.a.a(self.GeneralNameToString(this.certificate.akr.Extensions.NameConstraints[index].Base));
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Min")) {
                                result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.NameConstraints[index].Minimum);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Max")) {
                                result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.NameConstraints[index].Maximum);
                            }
                            else {
                                sbx200jo.b(1048577, "Invalid extension name");
                            }
                        }
                        catch (Exception) {
                            sbx200jo.b(1048577, "Invalid extension name");
                        }
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "ExclConstraint", true)) {
                // Excluded subtrees share code 512 and the NameConstraints object with
                // PermConstraint, so State and Value report the same extension under either name.
                // Only Count and the indexed fields differ.
                present = sbx200me.c(512, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.NameConstraints.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count")) {
                    if (present) {
                        result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.NameConstraints.ExcludedCount);
                    }
                    else {
                        result = sbx200a3.ly.a.a(0L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.NameConstraints.Value));
                    }
                    else {
                        try {
                            index = sbx200jo.i(suffix);
                            if ((index >= this.certificate.akr.Extensions.NameConstraints.ExcludedCount)) {
                                sbx200jo.b(1048577, "Property index out of bound");
                            }
                            // Removes the 14-character "ExclConstraint" prefix, leaving Name, Min
                            // or Max.
                            name = SBStrUtils.__Global.StringSubstring(name, 14);
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name")) {
                                // Excluded subtrees are reached through
                                // get_ExcludedSubtrees(index), while permitted ones use the
                                // NameConstraints indexer.
                                result = sbx200a3.ly.a.a(self.GeneralNameToString(this.certificate.akr.Extensions.NameConstraints.get_ExcludedSubtrees(index).Base));
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Min")) {
                                result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.NameConstraints.get_ExcludedSubtrees(index).Minimum);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Max")) {
                                result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.NameConstraints.get_ExcludedSubtrees(index).Maximum);
                            }
                            else {
                                sbx200jo.b(1048577, "Invalid extension name");
                            }
                        }
                        catch (Exception) {
                            sbx200jo.b(1048577, "Invalid extension name");
                        }
                    }
                }
                else {
                    result = "";
                }
            }
            else if ((SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RequireExplicitPolicy") 
                            || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "InhibitPolicyMapping"))) {
                // Policy constraints, code 1024. Both names read the same extension:
                // RequireExplicitPolicy and InhibitPolicyMapping each return their own number, and
                // State or Value describe the whole extension.
                present = sbx200me.c(1024, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.PolicyConstraints.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.PolicyConstraints.Value));
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RequireExplicitPolicy")) {
                        result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.PolicyConstraints.RequireExplicitPolicy);
                    }
                    else {
                        result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.PolicyConstraints.InhibitPolicyMapping);
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "ExtendedKeyUsage")) {
                // Extended key usage, code 2048. A field read packs nine purposes into one number
                // with masks 512 to 131072, which sit above the highest KeyUsage mask of 256.
                present = sbx200me.c(2048, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.ExtendedKeyUsage.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.ExtendedKeyUsage.Value));
                    }
                    else {
                        // For example, ServerAuthentication and ClientAuthentication set give 512
                        // | 1024 = 1536.
                        flags = 0;
                        if (this.certificate.akr.Extensions.ExtendedKeyUsage.ServerAuthentication) {
                            flags = (flags | 512);
                        }
                        if (this.certificate.akr.Extensions.ExtendedKeyUsage.ClientAuthentication) {
                            flags = (flags | 1024);
                        }
                        if (this.certificate.akr.Extensions.ExtendedKeyUsage.CodeSigning) {
                            flags = (flags | 2048);
                        }
                        if (this.certificate.akr.Extensions.ExtendedKeyUsage.EmailProtection) {
                            flags = (flags | 4096);
                        }
                        if (this.certificate.akr.Extensions.ExtendedKeyUsage.TimeStamping) {
                            flags = (flags | 8192);
                        }
                        if (this.certificate.akr.Extensions.ExtendedKeyUsage.OCSPSigning) {
                            flags = (flags | 16384);
                        }
                        if (this.certificate.akr.Extensions.ExtendedKeyUsage.SmartCardLogon) {
                            flags = (flags | 32768);
                        }
                        if (this.certificate.akr.Extensions.ExtendedKeyUsage.KeyPurposeClientAuth) {
                            flags = (flags | 65536);
                        }
                        if (this.certificate.akr.Extensions.ExtendedKeyUsage.KeyPurposeKDC) {
                            flags = (flags | 131072);
                        }
                        result = sbx200a3.ly.a.a((long)flags);
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "AuthInfoAccess", true)) {
                // Authority information access, code 8192, matched by prefix.
                // AuthInfoAccessMethod[i] returns the access method OID, and
                // AuthInfoAccessLocation[i] returns the location rendered as a general name.
                present = sbx200me.c(8192, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.AuthorityInformationAccess.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count")) {
                    if (present) {
                        result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.AuthorityInformationAccess.Count);
                    }
                    else {
                        result = sbx200a3.ly.a.a(0L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.AuthorityInformationAccess.Value));
                    }
                    else {
                        try {
                            index = sbx200jo.i(suffix);
                            if ((index >= this.certificate.akr.Extensions.AuthorityInformationAccess.Count)) {
                                sbx200jo.b(1048577, "Property index out of bound");
                            }
                            // Removes the 14-character "AuthInfoAccess" prefix, leaving Method or
                            // Location.
                            name = SBStrUtils.__Global.StringSubstring(name, 14);
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Method")) {
                                result = sbx200a3.ly.a.a(SBStrUtils.__Global.OIDToStr(this.certificate.akr.Extensions.AuthorityInformationAccess[index].AccessMethod));
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Location")) {
                                result = sbx200a3.ly.a.a(self.GeneralNameToString(this.certificate.akr.Extensions.AuthorityInformationAccess[index].AccessLocation));
                            }
                            else {
                                sbx200jo.b(1048577, "Invalid extension name");
                            }
                        }
                        catch (Exception) {
                            sbx200jo.b(1048577, "Invalid extension name");
                        }
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeCertType")) {
                // NetscapeCertType extension, code 16384. A field read tests seven masks of
                // CertType with sbx200me.b and sets the matching bits 0 to 6 of the result.
                present = sbx200me.c(16384, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.NetscapeCertType.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.NetscapeCertType.Value));
                    }
                    else {
                        flags = 0;
                        // Each tested mask equals the bit it sets, from 1 << 0 = 1 up to 1 << 6 =
                        // 64, so the result keeps the same bit positions as the masks.
                        if (sbx200me.b(1, this.certificate.akr.Extensions.NetscapeCertType.CertType)) {
                            flags = (flags | (1 << 0));
                        }
                        if (sbx200me.b(2, this.certificate.akr.Extensions.NetscapeCertType.CertType)) {
                            flags = (flags | (1 << 1));
                        }
                        if (sbx200me.b(4, this.certificate.akr.Extensions.NetscapeCertType.CertType)) {
                            flags = (flags | (1 << 2));
                        }
                        if (sbx200me.b(8, this.certificate.akr.Extensions.NetscapeCertType.CertType)) {
                            flags = (flags | (1 << 3));
                        }
                        if (sbx200me.b(16, this.certificate.akr.Extensions.NetscapeCertType.CertType)) {
                            flags = (flags | (1 << 4));
                        }
                        if (sbx200me.b(32, this.certificate.akr.Extensions.NetscapeCertType.CertType)) {
                            flags = (flags | (1 << 5));
                        }
                        if (sbx200me.b(64, this.certificate.akr.Extensions.NetscapeCertType.CertType)) {
                            flags = (flags | (1 << 6));
                        }
                        result = sbx200a3.ly.a.a((long)flags);
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeComment")) {
                // NetscapeComment extension, code 2097152. A read with neither State nor Value as
                // suffix returns Content as a string.
                present = sbx200me.c(2097152, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.NetscapeComment.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.NetscapeComment.Value));
                    }
                    else {
                        result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.NetscapeComment.Content);
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeBaseURL")) {
                // The NetscapeBaseURL, NetscapeRevokeURL, NetscapeCARevokeURL, NetscapeRenewalURL,
                // NetscapeCAPolicy and NetscapeServerName branches follow the NetscapeComment
                // pattern with their own codes: 32768, 65536, 131072, 262144, 524288 and 1048576.
                present = sbx200me.c(32768, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.NetscapeBaseURL.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.NetscapeBaseURL.Value));
                    }
                    else {
                        result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.NetscapeBaseURL.Content);
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeRevokeURL")) {
                present = sbx200me.c(65536, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.NetscapeRevokeURL.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.NetscapeRevokeURL.Value));
                    }
                    else {
                        result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.NetscapeRevokeURL.Content);
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeCARevokeURL")) {
                present = sbx200me.c(131072, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.NetscapeCARevokeURL.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.NetscapeCARevokeURL.Value));
                    }
                    else {
                        result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.NetscapeCARevokeURL.Content);
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeRenewalURL")) {
                present = sbx200me.c(262144, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.NetscapeRenewalURL.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.NetscapeRenewalURL.Value));
                    }
                    else {
                        result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.NetscapeRenewalURL.Content);
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeCAPolicy")) {
                present = sbx200me.c(524288, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.NetscapeCAPolicy.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.NetscapeCAPolicy.Value));
                    }
                    else {
                        result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.NetscapeCAPolicy.Content);
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeServerName")) {
                present = sbx200me.c(1048576, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.NetscapeServerName.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.NetscapeServerName.Value));
                    }
                    else {
                        result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.NetscapeServerName.Content);
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CommonName")) {
                // CommonName here names an extension, code 4194304, read through its Content. The
                // name is matched exactly, not as a prefix.
                present = sbx200me.c(4194304, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.CommonName.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.CommonName.Value));
                    }
                    else {
                        result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.CommonName.Content);
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "SubjDirAttr", true)) {
                // Subject directory attributes, code 8388608, matched by prefix.
                // SubjDirAttrName[i] returns the attribute's OID, and SubjDirAttrValue[i] returns
                // its first value.
                present = sbx200me.c(8388608, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.SubjectDirectoryAttributes.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count")) {
                    if (present) {
                        result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.SubjectDirectoryAttributes.Attributes.Count);
                    }
                    else {
                        result = sbx200a3.ly.a.a(0L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.SubjectDirectoryAttributes.Value));
                    }
                    else {
                        try {
                            index = sbx200jo.i(suffix);
                            if ((index >= this.certificate.akr.Extensions.SubjectDirectoryAttributes.Attributes.Count)) {
                                sbx200jo.b(1048577, "Property index out of bound");
                            }
                            // Removes the 11-character "SubjDirAttr" prefix, leaving Name or
                            // Value.
                            name = SBStrUtils.__Global.StringSubstring(name, 11);
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name")) {
                                result = sbx200a3.ly.a.a(SBStrUtils.__Global.OIDToStr(this.certificate.akr.Extensions.SubjectDirectoryAttributes.Attributes[index]));
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Value")) {
                                // Only the attribute's first value is returned, and an attribute
                                // without values gives an empty string.
                                if ((this.certificate.akr.Extensions.SubjectDirectoryAttributes.Attributes.get_Values(index).Count > 0)) {
                                    result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.SubjectDirectoryAttributes.Attributes.get_Values(index)[0]));
                                }
                                else {
                                    result = "";
                                }
                            }
                            else {
                                sbx200jo.b(1048577, "Invalid extension name");
                            }
                        }
                        catch (Exception) {
                            sbx200jo.b(1048577, "Invalid extension name");
                        }
                    }
                }
                else {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "OCSPNoCheck")) {
                // OCSPNoCheck extension, code 16777216, which has no fields. A plain read returns
                // true when present and false when absent, unlike the other extensions, which
                // return an empty string when absent.
                present = sbx200me.c(16777216, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.OCSPNoCheck.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.OCSPNoCheck.Value));
                    }
                    else {
                        result = sbx200a3.ly.a.a(true);
                    }
                }
                else {
                    result = sbx200a3.ly.a.a(false);
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "QualifiedStatement", true)) {
                // Qualified statements, code 33554432, matched by prefix. The fields are
                // Compliance, LimitCurrency, LimitAmount, LimitExponent, RetentionPeriod, SSCD,
                // PdsLocations, CertTypes or Types, Legislations, TrConformity and the Custom
                // entries.
                present = sbx200me.c(33554432, this.certificate.akr.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    if (!present) {
                        result = sbx200a3.ly.a.a(0L);
                    }
                    else if (this.certificate.akr.Extensions.QualifiedStatements.Critical) {
                        result = sbx200a3.ly.a.a(1L);
                    }
                    else {
                        result = sbx200a3.ly.a.a(2L);
                    }
                }
                else if (present) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                        result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.QualifiedStatements.Value));
                    }
                    else {
                        // Removes the 18-character "QualifiedStatement" prefix.
                        name = SBStrUtils.__Global.StringSubstring(name, 18);
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Compliance")) {
                            result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.QualifiedStatements.EuQcCompliance);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "LimitCurrency")) {
                            result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.QualifiedStatements.EuQcLimitValueCurrency);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "LimitAmount")) {
                            result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.QualifiedStatements.EuQcLimitValueAmount);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "LimitExponent")) {
                            result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.QualifiedStatements.EuQcLimitValueExponent);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RetentionPeriod")) {
                            result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.QualifiedStatements.EuQcRetentionPeriod);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SSCD")) {
                            result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.QualifiedStatements.EuQcSSCD);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PdsLocations")) {
                            // List fields are joined with ";", so locations L1 and L2 give
                            // "L1;L2". SetExtension splits its input on the same character.
                            if ((this.certificate.akr.Extensions.QualifiedStatements.EuQcPdsLocations.Count > 0)) {
                                joined = this.certificate.akr.Extensions.QualifiedStatements.EuQcPdsLocations[0];
                                for (index = 1; index < this.certificate.akr.Extensions.QualifiedStatements.EuQcPdsLocations.Count; index++) {
                                    joined = (joined + (";" + this.certificate.akr.Extensions.QualifiedStatements.EuQcPdsLocations[index]));
                                }
                                result = sbx200a3.ly.a.a(joined);
                            }
                            else {
                                result = sbx200a3.ly.a.a("");
                            }
                        }
                        else if ((SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CertTypes") 
                                        || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Types"))) {
                            // Types is accepted as a short form of CertTypes. Stored entries are
                            // returned unchanged, so types written as keywords come back as the
                            // OID strings SetExtension stored for them.
                            if ((this.certificate.akr.Extensions.QualifiedStatements.EuQcCertTypes.Count > 0)) {
                                joined = this.certificate.akr.Extensions.QualifiedStatements.EuQcCertTypes[0];
                                for (index = 1; index < this.certificate.akr.Extensions.QualifiedStatements.EuQcCertTypes.Count; index++) {
                                    joined = (joined + (";" + this.certificate.akr.Extensions.QualifiedStatements.EuQcCertTypes[index]));
                                }
                                result = sbx200a3.ly.a.a(joined);
                            }
                            else {
                                result = sbx200a3.ly.a.a("");
                            }
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Legislations")) {
                            if ((this.certificate.akr.Extensions.QualifiedStatements.EuQcLegislations.Count > 0)) {
                                joined = this.certificate.akr.Extensions.QualifiedStatements.EuQcLegislations[0];
                                for (index = 1; index < this.certificate.akr.Extensions.QualifiedStatements.EuQcLegislations.Count; index++) {
                                    joined = (joined + (";" + this.certificate.akr.Extensions.QualifiedStatements.EuQcLegislations[index]));
                                }
                                result = sbx200a3.ly.a.a(joined);
                            }
                            else {
                                result = sbx200a3.ly.a.a("");
                            }
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TrConformity")) {
                            result = sbx200a3.ly.a.a(this.certificate.akr.Extensions.QualifiedStatements.TrQcConformity);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CustomCount")) {
                            // CustomCount reports OtherCount, which is also the upper bound for
                            // the CustomID and CustomInfo indexes.
                            result = sbx200a3.ly.a.a((long)this.certificate.akr.Extensions.QualifiedStatements.OtherCount);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CustomID")) {
                            // The suffix and -1 are passed to sbx200jo.a. Any result below 0, or
                            // at or above OtherCount, takes the out-of-bound path with code
                            // 1048577.
                            index = (int)(sbx200jo.a(suffix, -1L));
                            if (((index < 0) 
                                        || (index >= this.certificate.akr.Extensions.QualifiedStatements.OtherCount))) {
                                sbx200jo.b(1048577, "Property index out of bound");
                            }
                            result = sbx200a3.ly.a.a(SBStrUtils.__Global.OIDToStr(this.certificate.akr.Extensions.QualifiedStatements[index].StatementId));
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CustomInfo")) {
                            index = (int)(sbx200jo.a(suffix, -1L));
                            if (((index < 0) 
                                        || (index >= this.certificate.akr.Extensions.QualifiedStatements.OtherCount))) {
                                sbx200jo.b(1048577, "Property index out of bound");
                            }
                            // A null StatementInfo is passed with length 0, so BinaryToString
                            // receives a range that matches the array.
                            result = sbx200a3.ly.a.a(SBUtils.__Global.BinaryToString(this.certificate.akr.Extensions.QualifiedStatements[index].StatementInfo, 0, (((this.certificate.akr.Extensions.QualifiedStatements[index].StatementInfo != null)) 
                                            ? (this.certificate.akr.Extensions.QualifiedStatements[index].StatementInfo.Length) 
                                            : (0))));
                        }
                        else {
                            sbx200jo.b(1048577, "Invalid extension name");
                        }
                    }
                }
                else {
                    result = "";
                }
            }
            else {
                // Names that match no branch end here with code 1048577.
                sbx200jo.b(1048577, "Invalid extension name");
            }
            return result;
        }
        
        /// <summary>
        /// Writes one extension field of the current certificate, using the same names and suffixes
        /// as GetExtension. Value stores sbx200jo.e of the input as raw bytes. State 0 passes false
        /// to sbx200me.a and returns at once, while State 1 or 2 set Critical. Other suffixes edit
        /// fields, and an empty suffix appends to list extensions. Most branches then recompute a
        /// present flag from content and pass it to sbx200me.a.
        /// </summary>
        protected void SetExtension(string propertyName, string value) {
            sbx200a3 self = this;
            int loop;
            int index;
            int qualifier;
            int state;
            int oldCount;
            bool present;
            string[] parts;
            int certType;
            string name;
            // Starts as null because SplitPropertyIndex takes it by ref.
            string suffix = null;
            if ((this.certificate == null)) {
                sbx200jo.b(1048578, "No certificate provided");
            }
            // C# requires index to be definitely assigned before its later uses, and assignments
            // inside try blocks do not count, so it starts at 0.
            index = 0;
            name = self.SplitPropertyIndex(propertyName, ref suffix);
            // The three names edit one extension, code 1. Unless the suffix is Value or State, the
            // name decides which field is written.
            if ((((SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthKeyId")) 
                        || (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthCertIssuer"))) 
                        || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthCertSerial"))) {
                // Writing Value stores raw bytes, but the recompute at the end of this branch
                // still looks only at KeyIdentifier, the issuers and the serial.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.AuthorityKeyIdentifier.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    // Only 0, 1 and 2 have an effect; other numbers match no case and leave
                    // Critical unchanged. Input that sbx200jo.i rejects lands in the catch with
                    // code 1048577.
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                // State 0 returns before the presence recompute at the end of the
                                // branch. Without the return, that recompute would pass a flag
                                // derived from content again and could undo the clear.
                                sbx200me.a(this.certificate.akr.Extensions, 1, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.AuthorityKeyIdentifier.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.AuthorityKeyIdentifier.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthKeyId")) {
                    // Any suffix other than Value or State, including an index, writes
                    // KeyIdentifier.
                    this.certificate.akr.Extensions.AuthorityKeyIdentifier.KeyIdentifier = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthCertIssuer")) {
                    // The count before any append, used in the catch below to tell whether this
                    // call added the entry.
                    oldCount = this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count;
                    if (SBStrUtils.__Global.StringIsEmpty(suffix)) {
                        // Add returns the new entry's index, and SetGeneralName fills that entry
                        // below.
                        index = this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Add();
                    }
                    else {
                        try {
                            // A given index must already exist, so indexed writes replace an entry
                            // and never grow the list.
                            index = sbx200jo.i(suffix);
                            if ((index >= this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count)) {
                                sbx200jo.b(1048577, "Property index out of bound");
                            }
                        }
                        catch (Exception) {
                            sbx200jo.b(1048577, "Invalid extension name");
                        }
                    }
                    try {
                        // Any exception from SetGeneralName is caught and reported with code
                        // 1048577.
                        self.SetGeneralName(this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer[index], value);
                    }
                    catch (Exception) {
                        // Removes the last entry only when the list grew. A failed overwrite of an
                        // existing index keeps that entry, while a failed append leaves the list
                        // as it was.
                        if ((this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count > oldCount)) {
                            this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Remove((this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count - 1));
                        }
                        sbx200jo.b(1048577, "Invalid extension value");
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthCertSerial")) {
                    // AuthCertSerial is stored through sbx200jo.e, the same call the Value writes
                    // use.
                    this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertSerial = sbx200jo.e(value);
                }
                // The extension counts as present when any of its three parts is non-empty: a key
                // identifier, at least one issuer name, or a serial.
                present = (((this.certificate.akr.Extensions.AuthorityKeyIdentifier.KeyIdentifier != null) 
                                && (this.certificate.akr.Extensions.AuthorityKeyIdentifier.KeyIdentifier.Length > 0)) 
                                || ((this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count > 0) 
                                || ((this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertSerial != null) 
                                && (this.certificate.akr.Extensions.AuthorityKeyIdentifier.AuthorityCertSerial.Length > 0))));
                sbx200me.a(this.certificate.akr.Extensions, 1, present);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SubjKeyId")) {
                // Subject key identifier, code 2. Any suffix other than Value or State writes
                // KeyIdentifier.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.SubjectKeyIdentifier.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 2, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.SubjectKeyIdentifier.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.SubjectKeyIdentifier.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    this.certificate.akr.Extensions.SubjectKeyIdentifier.KeyIdentifier = sbx200jo.e(value);
                }
                // Presence follows only KeyIdentifier, so writing an empty identifier passes false
                // for code 2.
                present = ((this.certificate.akr.Extensions.SubjectKeyIdentifier.KeyIdentifier != null) 
                                && (this.certificate.akr.Extensions.SubjectKeyIdentifier.KeyIdentifier.Length > 0));
                sbx200me.a(this.certificate.akr.Extensions, 2, present);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "KeyUsage")) {
                // Key usage, code 4.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.KeyUsage.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 4, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.KeyUsage.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.KeyUsage.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    try {
                        // Each flag is taken from sbx200me.a with its mask and the whole input
                        // number. The masks, 1 to 256, are the ones GetExtension uses when it
                        // packs the flags.
                        state = sbx200jo.i(value);
                        this.certificate.akr.Extensions.KeyUsage.DigitalSignature = sbx200me.a(1, state);
                        this.certificate.akr.Extensions.KeyUsage.NonRepudiation = sbx200me.a(2, state);
                        this.certificate.akr.Extensions.KeyUsage.KeyEncipherment = sbx200me.a(4, state);
                        this.certificate.akr.Extensions.KeyUsage.DataEncipherment = sbx200me.a(8, state);
                        this.certificate.akr.Extensions.KeyUsage.KeyAgreement = sbx200me.a(16, state);
                        this.certificate.akr.Extensions.KeyUsage.KeyCertSign = sbx200me.a(32, state);
                        this.certificate.akr.Extensions.KeyUsage.CRLSign = sbx200me.a(64, state);
                        this.certificate.akr.Extensions.KeyUsage.EncipherOnly = sbx200me.a(128, state);
                        this.certificate.akr.Extensions.KeyUsage.DecipherOnly = sbx200me.a(256, state);
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension value");
                    }
                }
                // Present when at least one flag is set, so an input that sets no flag passes
                // false for code 4.
                present = (this.certificate.akr.Extensions.KeyUsage.DigitalSignature 
                                || this.certificate.akr.Extensions.KeyUsage.NonRepudiation 
                                || this.certificate.akr.Extensions.KeyUsage.KeyEncipherment 
                                || this.certificate.akr.Extensions.KeyUsage.DataEncipherment 
                                || this.certificate.akr.Extensions.KeyUsage.KeyAgreement 
                                || this.certificate.akr.Extensions.KeyUsage.KeyCertSign 
                                || this.certificate.akr.Extensions.KeyUsage.CRLSign 
                                || this.certificate.akr.Extensions.KeyUsage.EncipherOnly 
                                || this.certificate.akr.Extensions.KeyUsage.DecipherOnly);
                sbx200me.a(this.certificate.akr.Extensions, 4, present);
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "PrivKeyValid", true)) {
                // Private key usage period, code 8. PrivKeyValidFrom and PrivKeyValidTo write
                // NotBefore and NotAfter through sbx200jo.w.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.PrivateKeyUsagePeriod.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 8, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.PrivateKeyUsagePeriod.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.PrivateKeyUsagePeriod.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    // Removes the 12-character prefix in the same way GetExtension does.
                    name = SBStrUtils.__Global.StringSubstring(name, 12);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "From")) {
                        this.certificate.akr.Extensions.PrivateKeyUsagePeriod.NotBefore = sbx200jo.w(value);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "To")) {
                        this.certificate.akr.Extensions.PrivateKeyUsagePeriod.NotAfter = sbx200jo.w(value);
                    }
                    else {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                // Present while either date is non-empty according to IsEmptyDateTime.
                present = (!SBUtils.__Global.IsEmptyDateTime(this.certificate.akr.Extensions.PrivateKeyUsagePeriod.NotBefore) 
                                || !SBUtils.__Global.IsEmptyDateTime(this.certificate.akr.Extensions.PrivateKeyUsagePeriod.NotAfter));
                sbx200me.a(this.certificate.akr.Extensions, 8, present);
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "CertPolicy", true)) {
                // Certificate policies, code 16. Id, URI, Org, Text and Numbers edit the single
                // policy entry selected by the suffix.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.CertificatePolicies.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 16, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.CertificatePolicies.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.CertificatePolicies.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    // Removes the 10-character "CertPolicy" prefix.
                    name = SBStrUtils.__Global.StringSubstring(name, 10);
                    if ((SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Id") 
                                || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "URI") 
                                || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Org") 
                                || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Text") 
                                || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Numbers"))) {
                        oldCount = this.certificate.akr.Extensions.CertificatePolicies.Count;
                        // Without an index a new policy is appended: with 2 policies, index
                        // becomes 2 and Count becomes 3.
                        if (SBStrUtils.__Global.StringIsEmpty(suffix)) {
                            index = this.certificate.akr.Extensions.CertificatePolicies.Count;
                            this.certificate.akr.Extensions.CertificatePolicies.Count = (index + 1);
                        }
                        else {
                            try {
                                index = sbx200jo.i(suffix);
                                if ((index >= this.certificate.akr.Extensions.CertificatePolicies.Count)) {
                                    sbx200jo.b(1048577, "Property index out of bound");
                                }
                            }
                            catch (Exception) {
                                sbx200jo.b(1048577, "Invalid extension name");
                            }
                        }
                        // Every write into the selected policy runs inside this try, so a failure
                        // restores Count to oldCount and drops any policy this call appended.
                        try {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Id")) {
                                // StrToOID converts the dotted text into the OID that GetExtension
                                // turns back into text with OIDToStr.
                                this.certificate.akr.Extensions.CertificatePolicies[index].PolicyIdentifier = SBStrUtils.__Global.StrToOID(value);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "URI")) {
                                // URI goes into the first qualifier with a non-empty CPSURI, the
                                // one GetExtension reads for URI. When no such qualifier exists, a
                                // new one is appended.
                                qualifier = -1;
                                for (loop = 0; loop < this.certificate.akr.Extensions.CertificatePolicies[index].QualifierCount; loop++) {
                                    if (!SBStrUtils.__Global.StringIsEmpty(this.certificate.akr.Extensions.CertificatePolicies[index][loop].CPSURI)) {
                                        qualifier = loop;
                                        break;
                                    }
                                }
                                // Appending raises QualifierCount by one, so the new qualifier's
                                // index equals the old count.
                                if ((qualifier == -1)) {
                                    qualifier = this.certificate.akr.Extensions.CertificatePolicies[index].QualifierCount;
                                    this.certificate.akr.Extensions.CertificatePolicies[index].QualifierCount = (qualifier + 1);
                                }
                                this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].CPSURI = value;
                            }
                            else if ((SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Org") 
                                            || (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Text") 
                                            || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Numbers")))) {
                                // Org, Text and Numbers share the first qualifier with an empty
                                // CPSURI, which GetExtension also reads for them. A new qualifier
                                // is appended only when none exists.
                                qualifier = -1;
                                for (loop = 0; loop < this.certificate.akr.Extensions.CertificatePolicies[index].QualifierCount; loop++) {
                                    if (SBStrUtils.__Global.StringIsEmpty(this.certificate.akr.Extensions.CertificatePolicies[index][loop].CPSURI)) {
                                        qualifier = loop;
                                        break;
                                    }
                                }
                                if ((qualifier == -1)) {
                                    qualifier = this.certificate.akr.Extensions.CertificatePolicies[index].QualifierCount;
                                    this.certificate.akr.Extensions.CertificatePolicies[index].QualifierCount = (qualifier + 1);
                                }
                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Org")) {
                                    this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].UserNotice.Organization = value;
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Text")) {
                                    this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].UserNotice.ExplicitText = value;
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Numbers")) {
                                    // Numbers replace the existing list: the count is reset first,
                                    // then each comma-separated part is appended.
                                    this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].UserNotice.NoticeNumbersCount = 0;
                                    parts = SBStrUtils.__Global.StringSplit(value, ',', true);
                                    if ((parts != null)) {
                                        for (loop = 0; loop < parts.Length; loop++) {
                                            // A part that sbx200jo.i cannot convert is skipped
                                            // without an error, and the other numbers keep their
                                            // order. With parts 1, x and 3, the list holds 1 and 3
                                            // if x fails.
                                            try {
                                                state = sbx200jo.i(parts[loop]);
                                                // The count grows before the store, so the index
                                                // Count - 1 names the new slot.
                                                this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].UserNotice.NoticeNumbersCount = (this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].UserNotice.NoticeNumbersCount + 1);
                                                this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].UserNotice[(this.certificate.akr.Extensions.CertificatePolicies[index][qualifier].UserNotice.NoticeNumbersCount - 1)] = state;
                                            }
                                            catch (Exception) {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception) {
                            // Rolls back an append by restoring the count recorded before it. An
                            // edit of an existing index is not undone.
                            this.certificate.akr.Extensions.CertificatePolicies.Count = oldCount;
                            sbx200jo.b(1048577, "Invalid extension value");
                        }
                    }
                    else {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                // Present whenever at least one policy exists.
                present = (this.certificate.akr.Extensions.CertificatePolicies.Count > 0);
                sbx200me.a(this.certificate.akr.Extensions, 16, present);
            }
            else if ((SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IssuerDomainPolicy") 
                            || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SubjDomainPolicy"))) {
                // Policy mappings, code 32. The name picks the issuer or subject side of the
                // mapping at the given index, and an empty suffix appends a new mapping.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.PolicyMappings.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 32, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.PolicyMappings.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.PolicyMappings.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    oldCount = this.certificate.akr.Extensions.PolicyMappings.Count;
                    if (SBStrUtils.__Global.StringIsEmpty(suffix)) {
                        index = this.certificate.akr.Extensions.PolicyMappings.Count;
                        // Appending raises Count by one, and a mapping appended here has only the
                        // side named by this call set.
                        this.certificate.akr.Extensions.PolicyMappings.Count = (index + 1);
                    }
                    else {
                        try {
                            index = sbx200jo.i(suffix);
                            if ((index >= this.certificate.akr.Extensions.PolicyMappings.Count)) {
                                sbx200jo.b(1048577, "Property index out of bound");
                            }
                        }
                        catch (Exception) {
                            sbx200jo.b(1048577, "Invalid extension name");
                        }
                    }
                    try {
                        // Both sides are stored through StrToOID, so the input must be dotted OID
                        // text.
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IssuerDomainPolicy")) {
                            this.certificate.akr.Extensions.PolicyMappings[index].IssuerDomainPolicy = SBStrUtils.__Global.StrToOID(value);
                        }
                        else {
                            this.certificate.akr.Extensions.PolicyMappings[index].SubjectDomainPolicy = SBStrUtils.__Global.StrToOID(value);
                        }
                    }
                    catch (Exception) {
                        // If StrToOID fails after an append, the old count is restored, which
                        // removes the half-filled mapping.
                        this.certificate.akr.Extensions.PolicyMappings.Count = oldCount;
                        sbx200jo.b(1048577, "Invalid extension value");
                    }
                }
                // Present whenever at least one mapping exists.
                present = (this.certificate.akr.Extensions.PolicyMappings.Count > 0);
                sbx200me.a(this.certificate.akr.Extensions, 32, present);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SubjAlternativeName")) {
                // Subject alternative names, code 64. An empty suffix adds a name through Add, and
                // an index replaces an existing one. The input's text decides the kind of name
                // through SetGeneralName.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.SubjectAlternativeName.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 64, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.SubjectAlternativeName.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.SubjectAlternativeName.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    oldCount = this.certificate.akr.Extensions.SubjectAlternativeName.Content.Count;
                    if (SBStrUtils.__Global.StringIsEmpty(suffix)) {
                        index = this.certificate.akr.Extensions.SubjectAlternativeName.Content.Add();
                    }
                    else {
                        try {
                            index = sbx200jo.i(suffix);
                            if ((index >= this.certificate.akr.Extensions.SubjectAlternativeName.Content.Count)) {
                                sbx200jo.b(1048577, "Property index out of bound");
                            }
                        }
                        catch (Exception) {
                            sbx200jo.b(1048577, "Invalid extension name");
                        }
                    }
                    try {
                        self.SetGeneralName(this.certificate.akr.Extensions.SubjectAlternativeName.Content[index], value);
                    }
                    catch (Exception) {
                        // Removes the last name only when the list grew during this call, which
                        // undoes a failed append.
                        if ((this.certificate.akr.Extensions.SubjectAlternativeName.Content.Count > oldCount)) {
                            this.certificate.akr.Extensions.SubjectAlternativeName.Content.Remove((this.certificate.akr.Extensions.SubjectAlternativeName.Content.Count - 1));
                        }
                        sbx200jo.b(1048577, "Invalid extension value");
                    }
                }
                // Present whenever at least one name remains.
                present = (this.certificate.akr.Extensions.SubjectAlternativeName.Content.Count > 0);
                sbx200me.a(this.certificate.akr.Extensions, 64, present);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IssuerAlternativeName")) {
                // Issuer alternative names, code 128, written exactly like the subject alternative
                // names.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.IssuerAlternativeName.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 128, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.IssuerAlternativeName.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.IssuerAlternativeName.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    oldCount = this.certificate.akr.Extensions.IssuerAlternativeName.Content.Count;
                    if (SBStrUtils.__Global.StringIsEmpty(suffix)) {
                        index = this.certificate.akr.Extensions.IssuerAlternativeName.Content.Add();
                    }
                    else {
                        try {
                            index = sbx200jo.i(suffix);
                            if ((index >= this.certificate.akr.Extensions.IssuerAlternativeName.Content.Count)) {
                                sbx200jo.b(1048577, "Property index out of bound");
                            }
                        }
                        catch (Exception) {
                            sbx200jo.b(1048577, "Invalid extension name");
                        }
                    }
                    try {
                        self.SetGeneralName(this.certificate.akr.Extensions.IssuerAlternativeName.Content[index], value);
                    }
                    catch (Exception) {
                        if ((this.certificate.akr.Extensions.IssuerAlternativeName.Content.Count > oldCount)) {
                            this.certificate.akr.Extensions.IssuerAlternativeName.Content.Remove((this.certificate.akr.Extensions.IssuerAlternativeName.Content.Count - 1));
                        }
                        sbx200jo.b(1048577, "Invalid extension value");
                    }
                }
                present = (this.certificate.akr.Extensions.IssuerAlternativeName.Content.Count > 0);
                sbx200me.a(this.certificate.akr.Extensions, 128, present);
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "BasicConstraint", true)) {
                // Basic constraints, code 256.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.BasicConstraints.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 256, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.BasicConstraints.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.BasicConstraints.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    // Removes the 15-character "BasicConstraint" prefix, leaving CA or PathLen.
                    name = SBStrUtils.__Global.StringSubstring(name, 15);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CA")) {
                        // The current value is passed to ly.a.a together with the text. The same
                        // two-argument form is used for every boolean and numeric field written
                        // below.
                        this.certificate.akr.Extensions.BasicConstraints.CA = sbx200a3.ly.a.a(value, this.certificate.akr.Extensions.BasicConstraints.CA);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PathLen")) {
                        this.certificate.akr.Extensions.BasicConstraints.PathLenConstraint = sbx200a3.ly.a.a(value, this.certificate.akr.Extensions.BasicConstraints.PathLenConstraint);
                    }
                    else {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                // Present when CA is true or the path length is above 0. CA false with PathLen 0
                // passes false, while CA false with PathLen 2 passes true.
                present = (this.certificate.akr.Extensions.BasicConstraints.CA 
                                || (this.certificate.akr.Extensions.BasicConstraints.PathLenConstraint > 0));
                sbx200me.a(this.certificate.akr.Extensions, 256, present);
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "PermConstraint", true)) {
                // Permitted subtrees, code 512, shared with ExclConstraint.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.NameConstraints.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 512, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.NameConstraints.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.NameConstraints.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    // Removes the 14-character "PermConstraint" prefix.
                    name = SBStrUtils.__Global.StringSubstring(name, 14);
                    if ((((SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name")) 
                                || (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Min"))) 
                                || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Max"))) {
                        oldCount = this.certificate.akr.Extensions.NameConstraints.PermittedCount;
                        if (SBStrUtils.__Global.StringIsEmpty(suffix)) {
                            // Without an index, a permitted subtree is appended by raising
                            // PermittedCount by one.
                            index = this.certificate.akr.Extensions.NameConstraints.PermittedCount;
                            this.certificate.akr.Extensions.NameConstraints.PermittedCount = (index + 1);
                        }
                        else {
                            try {
                                index = sbx200jo.i(suffix);
                                if ((index >= this.certificate.akr.Extensions.NameConstraints.PermittedCount)) {
                                    sbx200jo.b(1048577, "Property index out of bound");
                                }
                            }
                            catch (Exception) {
                                sbx200jo.b(1048577, "Invalid extension name");
                            }
                        }
                        try {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name")) {
                                // A subtree's base name goes through SetGeneralName, so the text
                                // decides its kind, as it does for alternative names.
                                self.SetGeneralName(this.certificate.akr.Extensions.NameConstraints[index].Base, value);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Min")) {
                                this.certificate.akr.Extensions.NameConstraints[index].Minimum = sbx200a3.ly.a.a(value, this.certificate.akr.Extensions.NameConstraints[index].Minimum);
                            }
                            else {
                                this.certificate.akr.Extensions.NameConstraints[index].Maximum = sbx200a3.ly.a.a(value, this.certificate.akr.Extensions.NameConstraints[index].Maximum);
                            }
                        }
                        catch (Exception) {
                            // A failure restores PermittedCount, which drops any subtree this call
                            // appended.
                            this.certificate.akr.Extensions.NameConstraints.PermittedCount = oldCount;
                            sbx200jo.b(1048577, "Invalid extension value");
                        }
                    }
                    else {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                // Presence counts both lists, so editing the permitted list does not pass false
                // while excluded subtrees remain.
                present = ((this.certificate.akr.Extensions.NameConstraints.PermittedCount > 0) 
                                || (this.certificate.akr.Extensions.NameConstraints.ExcludedCount > 0));
                sbx200me.a(this.certificate.akr.Extensions, 512, present);
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "ExclConstraint", true)) {
                // Excluded subtrees, using the same code 512 and the same NameConstraints object
                // as PermConstraint.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.NameConstraints.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                // Clearing through ExclConstraint[State] passes false for code
                                // 512, the code the permitted subtrees also use.
                                sbx200me.a(this.certificate.akr.Extensions, 512, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.NameConstraints.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.NameConstraints.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    // Removes the 14-character "ExclConstraint" prefix.
                    name = SBStrUtils.__Global.StringSubstring(name, 14);
                    if ((((SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name")) 
                                || (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Min"))) 
                                || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Max"))) {
                        oldCount = this.certificate.akr.Extensions.NameConstraints.ExcludedCount;
                        if (SBStrUtils.__Global.StringIsEmpty(suffix)) {
                            // Without an index, an excluded subtree is appended by raising
                            // ExcludedCount.
                            index = this.certificate.akr.Extensions.NameConstraints.ExcludedCount;
                            this.certificate.akr.Extensions.NameConstraints.ExcludedCount = (index + 1);
                        }
                        else {
                            try {
                                index = sbx200jo.i(suffix);
                                if ((index >= this.certificate.akr.Extensions.NameConstraints.ExcludedCount)) {
                                    sbx200jo.b(1048577, "Property index out of bound");
                                }
                            }
                            catch (Exception) {
                                sbx200jo.b(1048577, "Invalid extension name");
                            }
                        }
                        try {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name")) {
                                self.SetGeneralName(this.certificate.akr.Extensions.NameConstraints.get_ExcludedSubtrees(index).Base, value);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Min")) {
                                this.certificate.akr.Extensions.NameConstraints.get_ExcludedSubtrees(index).Minimum = sbx200a3.ly.a.a(value, this.certificate.akr.Extensions.NameConstraints.get_ExcludedSubtrees(index).Minimum);
                            }
                            else {
                                this.certificate.akr.Extensions.NameConstraints.get_ExcludedSubtrees(index).Maximum = sbx200a3.ly.a.a(value, this.certificate.akr.Extensions.NameConstraints.get_ExcludedSubtrees(index).Maximum);
                            }
                        }
                        catch (Exception) {
                            // A failure restores ExcludedCount to its value before this call.
                            this.certificate.akr.Extensions.NameConstraints.ExcludedCount = oldCount;
                            sbx200jo.b(1048577, "Invalid extension value");
                        }
                    }
                    else {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                present = ((this.certificate.akr.Extensions.NameConstraints.PermittedCount > 0) 
                                || (this.certificate.akr.Extensions.NameConstraints.ExcludedCount > 0));
                sbx200me.a(this.certificate.akr.Extensions, 512, present);
            }
            else if ((SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RequireExplicitPolicy") 
                            || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "InhibitPolicyMapping"))) {
                // Policy constraints, code 1024. Each name writes its own number and leaves the
                // other unchanged.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.PolicyConstraints.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 1024, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.PolicyConstraints.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.PolicyConstraints.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RequireExplicitPolicy")) {
                    this.certificate.akr.Extensions.PolicyConstraints.RequireExplicitPolicy = sbx200a3.ly.a.a(value, this.certificate.akr.Extensions.PolicyConstraints.RequireExplicitPolicy);
                }
                else {
                    this.certificate.akr.Extensions.PolicyConstraints.InhibitPolicyMapping = sbx200a3.ly.a.a(value, this.certificate.akr.Extensions.PolicyConstraints.InhibitPolicyMapping);
                }
                // Present when either number is non-zero, so writing both as 0 passes false.
                present = ((this.certificate.akr.Extensions.PolicyConstraints.RequireExplicitPolicy != 0) 
                                || (this.certificate.akr.Extensions.PolicyConstraints.InhibitPolicyMapping != 0));
                sbx200me.a(this.certificate.akr.Extensions, 1024, present);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "ExtendedKeyUsage")) {
                // Extended key usage, code 2048.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.ExtendedKeyUsage.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 2048, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.ExtendedKeyUsage.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.ExtendedKeyUsage.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    try {
                        // Each purpose is taken from sbx200me.a with its mask, 512 to 131072, and
                        // the whole input. These are the masks GetExtension uses when packing.
                        state = sbx200jo.i(value);
                        this.certificate.akr.Extensions.ExtendedKeyUsage.ServerAuthentication = sbx200me.a(512, state);
                        this.certificate.akr.Extensions.ExtendedKeyUsage.ClientAuthentication = sbx200me.a(1024, state);
                        this.certificate.akr.Extensions.ExtendedKeyUsage.CodeSigning = sbx200me.a(2048, state);
                        this.certificate.akr.Extensions.ExtendedKeyUsage.EmailProtection = sbx200me.a(4096, state);
                        this.certificate.akr.Extensions.ExtendedKeyUsage.TimeStamping = sbx200me.a(8192, state);
                        this.certificate.akr.Extensions.ExtendedKeyUsage.OCSPSigning = sbx200me.a(16384, state);
                        this.certificate.akr.Extensions.ExtendedKeyUsage.SmartCardLogon = sbx200me.a(32768, state);
                        this.certificate.akr.Extensions.ExtendedKeyUsage.KeyPurposeClientAuth = sbx200me.a(65536, state);
                        this.certificate.akr.Extensions.ExtendedKeyUsage.KeyPurposeKDC = sbx200me.a(131072, state);
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension value");
                    }
                }
                // Present when any of the nine purposes is set.
                present = (this.certificate.akr.Extensions.ExtendedKeyUsage.ServerAuthentication 
                                || this.certificate.akr.Extensions.ExtendedKeyUsage.ClientAuthentication 
                                || this.certificate.akr.Extensions.ExtendedKeyUsage.CodeSigning 
                                || this.certificate.akr.Extensions.ExtendedKeyUsage.EmailProtection 
                                || this.certificate.akr.Extensions.ExtendedKeyUsage.TimeStamping 
                                || this.certificate.akr.Extensions.ExtendedKeyUsage.OCSPSigning 
                                || this.certificate.akr.Extensions.ExtendedKeyUsage.SmartCardLogon 
                                || this.certificate.akr.Extensions.ExtendedKeyUsage.KeyPurposeClientAuth 
                                || this.certificate.akr.Extensions.ExtendedKeyUsage.KeyPurposeKDC);
                sbx200me.a(this.certificate.akr.Extensions, 2048, present);
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "AuthInfoAccess", true)) {
                // Authority information access, code 8192.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.AuthorityInformationAccess.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 8192, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.AuthorityInformationAccess.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.AuthorityInformationAccess.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    // Removes the 14-character "AuthInfoAccess" prefix, leaving Method or
                    // Location.
                    name = SBStrUtils.__Global.StringSubstring(name, 14);
                    if ((SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Method") 
                                    || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Location"))) {
                        oldCount = this.certificate.akr.Extensions.AuthorityInformationAccess.Count;
                        if (SBStrUtils.__Global.StringIsEmpty(suffix)) {
                            // Without an index, an access description is appended by raising
                            // Count.
                            index = this.certificate.akr.Extensions.AuthorityInformationAccess.Count;
                            this.certificate.akr.Extensions.AuthorityInformationAccess.Count = (index + 1);
                        }
                        else {
                            try {
                                index = sbx200jo.i(suffix);
                                if ((index >= this.certificate.akr.Extensions.AuthorityInformationAccess.Count)) {
                                    sbx200jo.b(1048577, "Property index out of bound");
                                }
                            }
                            catch (Exception) {
                                sbx200jo.b(1048577, "Invalid extension name");
                            }
                        }
                        try {
                            // Method takes an OID string through StrToOID, and Location takes
                            // general-name text through SetGeneralName.
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Method")) {
                                this.certificate.akr.Extensions.AuthorityInformationAccess[index].AccessMethod = SBStrUtils.__Global.StrToOID(value);
                            }
                            else {
                                self.SetGeneralName(this.certificate.akr.Extensions.AuthorityInformationAccess[index].AccessLocation, value);
                            }
                        }
                        catch (Exception) {
                            // A failure restores the previous Count.
                            this.certificate.akr.Extensions.AuthorityInformationAccess.Count = oldCount;
                            sbx200jo.b(1048577, "Invalid extension value");
                        }
                    }
                    else {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                // Present whenever at least one access description exists.
                present = (this.certificate.akr.Extensions.AuthorityInformationAccess.Count > 0);
                sbx200me.a(this.certificate.akr.Extensions, 8192, present);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeCertType")) {
                // NetscapeCertType extension, code 16384.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.NetscapeCertType.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 16384, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.NetscapeCertType.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.NetscapeCertType.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    try {
                        // Copies bits 0 to 6 of the input number into CertType and drops higher
                        // bits, so an input of 131 (128 + 2 + 1) stores 3.
                        state = sbx200jo.i(value);
                        certType = 0;
                        if (((state & (1 << 0)) != 0)) {
                            certType = (certType | 1);
                        }
                        if (((state & (1 << 1)) != 0)) {
                            certType = (certType | 2);
                        }
                        if (((state & (1 << 2)) != 0)) {
                            certType = (certType | 4);
                        }
                        if (((state & (1 << 3)) != 0)) {
                            certType = (certType | 8);
                        }
                        if (((state & (1 << 4)) != 0)) {
                            certType = (certType | 16);
                        }
                        if (((state & (1 << 5)) != 0)) {
                            certType = (certType | 32);
                        }
                        if (((state & (1 << 6)) != 0)) {
                            certType = (certType | 64);
                        }
                        this.certificate.akr.Extensions.NetscapeCertType.CertType = certType;
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension value");
                    }
                }
                // Present when any of the seven type bits is set.
                present = (this.certificate.akr.Extensions.NetscapeCertType.CertType != 0);
                sbx200me.a(this.certificate.akr.Extensions, 16384, present);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeComment")) {
                // NetscapeComment extension, code 2097152. Any other suffix writes Content from
                // ly.a.b of the input.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.NetscapeComment.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 2097152, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.NetscapeComment.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.NetscapeComment.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    this.certificate.akr.Extensions.NetscapeComment.Content = sbx200a3.ly.a.b(value);
                }
                // Present while Content is non-empty, so writing an empty comment passes false.
                present = !SBStrUtils.__Global.StringIsEmpty(this.certificate.akr.Extensions.NetscapeComment.Content);
                sbx200me.a(this.certificate.akr.Extensions, 2097152, present);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeBaseURL")) {
                // NetscapeBaseURL extension, code 32768, written like the comment.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.NetscapeBaseURL.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 32768, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.NetscapeBaseURL.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.NetscapeBaseURL.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    this.certificate.akr.Extensions.NetscapeBaseURL.Content = sbx200a3.ly.a.b(value);
                }
                present = !SBStrUtils.__Global.StringIsEmpty(this.certificate.akr.Extensions.NetscapeBaseURL.Content);
                sbx200me.a(this.certificate.akr.Extensions, 32768, present);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeRevokeURL")) {
                // NetscapeRevokeURL extension, code 65536, written like the comment.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.NetscapeRevokeURL.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 65536, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.NetscapeRevokeURL.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.NetscapeRevokeURL.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    this.certificate.akr.Extensions.NetscapeRevokeURL.Content = sbx200a3.ly.a.b(value);
                }
                present = !SBStrUtils.__Global.StringIsEmpty(this.certificate.akr.Extensions.NetscapeRevokeURL.Content);
                sbx200me.a(this.certificate.akr.Extensions, 65536, present);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeCARevokeURL")) {
                // NetscapeCARevokeURL extension, code 131072, written like the comment.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.NetscapeCARevokeURL.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 131072, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.NetscapeCARevokeURL.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.NetscapeCARevokeURL.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    this.certificate.akr.Extensions.NetscapeCARevokeURL.Content = sbx200a3.ly.a.b(value);
                }
                present = !SBStrUtils.__Global.StringIsEmpty(this.certificate.akr.Extensions.NetscapeCARevokeURL.Content);
                sbx200me.a(this.certificate.akr.Extensions, 131072, present);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeRenewalURL")) {
                // NetscapeRenewalURL extension, code 262144, written like the comment.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.NetscapeRenewalURL.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 262144, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.NetscapeRenewalURL.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.NetscapeRenewalURL.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    this.certificate.akr.Extensions.NetscapeRenewalURL.Content = sbx200a3.ly.a.b(value);
                }
                present = !SBStrUtils.__Global.StringIsEmpty(this.certificate.akr.Extensions.NetscapeRenewalURL.Content);
                sbx200me.a(this.certificate.akr.Extensions, 262144, present);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeCAPolicy")) {
                // NetscapeCAPolicy extension, code 524288, written like the comment.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.NetscapeCAPolicy.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 524288, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.NetscapeCAPolicy.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.NetscapeCAPolicy.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    this.certificate.akr.Extensions.NetscapeCAPolicy.Content = sbx200a3.ly.a.b(value);
                }
                present = !SBStrUtils.__Global.StringIsEmpty(this.certificate.akr.Extensions.NetscapeCAPolicy.Content);
                sbx200me.a(this.certificate.akr.Extensions, 524288, present);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeServerName")) {
                // NetscapeServerName extension, code 1048576, written like the comment.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.NetscapeServerName.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 1048576, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.NetscapeServerName.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.NetscapeServerName.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    this.certificate.akr.Extensions.NetscapeServerName.Content = sbx200a3.ly.a.b(value);
                }
                present = !SBStrUtils.__Global.StringIsEmpty(this.certificate.akr.Extensions.NetscapeServerName.Content);
                sbx200me.a(this.certificate.akr.Extensions, 1048576, present);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CommonName")) {
                // CommonName extension, code 4194304, written like the string extensions above.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.CommonName.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 4194304, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.CommonName.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.CommonName.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    this.certificate.akr.Extensions.CommonName.Content = sbx200a3.ly.a.b(value);
                }
                present = !SBStrUtils.__Global.StringIsEmpty(this.certificate.akr.Extensions.CommonName.Content);
                sbx200me.a(this.certificate.akr.Extensions, 4194304, present);
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "SubjDirAttr", true)) {
                // Subject directory attributes, code 8388608.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.SubjectDirectoryAttributes.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 8388608, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.SubjectDirectoryAttributes.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.SubjectDirectoryAttributes.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    // Removes the 11-character "SubjDirAttr" prefix, leaving Name or Value.
                    name = SBStrUtils.__Global.StringSubstring(name, 11);
                    if ((SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name") 
                                    || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Value"))) {
                        oldCount = this.certificate.akr.Extensions.SubjectDirectoryAttributes.Attributes.Count;
                        if (SBStrUtils.__Global.StringIsEmpty(suffix)) {
                            // Without an index, an attribute is appended by raising the attribute
                            // Count.
                            index = this.certificate.akr.Extensions.SubjectDirectoryAttributes.Attributes.Count;
                            this.certificate.akr.Extensions.SubjectDirectoryAttributes.Attributes.Count = (index + 1);
                        }
                        else {
                            try {
                                index = sbx200jo.i(suffix);
                                if ((index >= this.certificate.akr.Extensions.SubjectDirectoryAttributes.Attributes.Count)) {
                                    sbx200jo.b(1048577, "Property index out of bound");
                                }
                            }
                            catch (Exception) {
                                sbx200jo.b(1048577, "Invalid extension name");
                            }
                        }
                        try {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name")) {
                                // Name stores the attribute type produced by StrToOID.
                                this.certificate.akr.Extensions.SubjectDirectoryAttributes.Attributes[index] = SBStrUtils.__Global.StrToOID(value);
                            }
                            else if ((this.certificate.akr.Extensions.SubjectDirectoryAttributes.Attributes.get_Values(index).Count > 0)) {
                                this.certificate.akr.Extensions.SubjectDirectoryAttributes.Attributes.get_Values(index)[0] = sbx200jo.e(value);
                            }
                            else {
                                this.certificate.akr.Extensions.SubjectDirectoryAttributes.Attributes.get_Values(index).Add(sbx200jo.e(value));
                            }
                        }
                        catch (Exception) {
                            // A failure restores the attribute count.
                            this.certificate.akr.Extensions.SubjectDirectoryAttributes.Attributes.Count = oldCount;
                            sbx200jo.b(1048577, "Invalid extension value");
                        }
                    }
                    else {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                // Present whenever at least one attribute exists.
                present = (this.certificate.akr.Extensions.SubjectDirectoryAttributes.Attributes.Count > 0);
                sbx200me.a(this.certificate.akr.Extensions, 8388608, present);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "OCSPNoCheck")) {
                // OCSPNoCheck extension, code 16777216. It has no fields, so a plain write sets
                // its flag directly.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.OCSPNoCheck.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 16777216, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.OCSPNoCheck.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.OCSPNoCheck.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    // The input goes to ly.a.a with the current flag as second argument, and the
                    // result is passed straight to sbx200me.a. This branch has no later recompute,
                    // so State 1 or 2 leave the flag untouched.
                    present = sbx200a3.ly.a.a(value, sbx200me.c(16777216, this.certificate.akr.Extensions.Included));
                    sbx200me.a(this.certificate.akr.Extensions, 16777216, present);
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "QualifiedStatement", true)) {
                // Qualified statements, code 33554432.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value")) {
                    this.certificate.akr.Extensions.QualifiedStatements.Value = sbx200jo.e(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State")) {
                    try {
                        state = sbx200jo.i(value);
                        switch (state) {
                            case 0:
                                sbx200me.a(this.certificate.akr.Extensions, 33554432, false);
                                return;
                            case 1:
                                this.certificate.akr.Extensions.QualifiedStatements.Critical = true;
                                break;
                            case 2:
                                this.certificate.akr.Extensions.QualifiedStatements.Critical = false;
                                break;
                        }
                    }
                    catch (Exception) {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                else {
                    // Removes the 18-character "QualifiedStatement" prefix.
                    name = SBStrUtils.__Global.StringSubstring(name, 18);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Compliance")) {
                        this.certificate.akr.Extensions.QualifiedStatements.EuQcCompliance = sbx200a3.ly.a.a(value, this.certificate.akr.Extensions.QualifiedStatements.EuQcCompliance);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "LimitCurrency")) {
                        // LimitCurrency is stored as plain text from ly.a.b. The other scalar
                        // fields use the two-argument ly.a.a with their current value.
                        this.certificate.akr.Extensions.QualifiedStatements.EuQcLimitValueCurrency = sbx200a3.ly.a.b(value);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "LimitAmount")) {
                        this.certificate.akr.Extensions.QualifiedStatements.EuQcLimitValueAmount = sbx200a3.ly.a.a(value, this.certificate.akr.Extensions.QualifiedStatements.EuQcLimitValueAmount);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "LimitExponent")) {
                        this.certificate.akr.Extensions.QualifiedStatements.EuQcLimitValueExponent = sbx200a3.ly.a.a(value, this.certificate.akr.Extensions.QualifiedStatements.EuQcLimitValueExponent);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RetentionPeriod")) {
                        this.certificate.akr.Extensions.QualifiedStatements.EuQcRetentionPeriod = sbx200a3.ly.a.a(value, this.certificate.akr.Extensions.QualifiedStatements.EuQcRetentionPeriod);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SSCD")) {
                        this.certificate.akr.Extensions.QualifiedStatements.EuQcSSCD = sbx200a3.ly.a.a(value, this.certificate.akr.Extensions.QualifiedStatements.EuQcSSCD);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PdsLocations")) {
                        // Splits on ';' and appends each part without clearing the list first, so
                        // writing "L1;L2" twice leaves four entries.
                        parts = SBStrUtils.__Global.StringSplit(value, ';', true);
                        if ((parts != null)) {
                            for (loop = 0; loop < parts.Length; loop++) {
                                this.certificate.akr.Extensions.QualifiedStatements.EuQcPdsLocations.Add(parts[loop]);
                            }
                        }
                    }
                    else if ((SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CertTypes") 
                                    || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Types"))) {
                        // Types is accepted as a short form of CertTypes. The keywords esign,
                        // eseal and web, compared ignoring case, are stored as their OID strings,
                        // and any other part is stored verbatim. New entries are appended to the
                        // existing list.
                        parts = SBStrUtils.__Global.StringSplit(value, ';', true);
                        if ((parts != null)) {
                            for (loop = 0; loop < parts.Length; loop++) {
                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(parts[loop], "esign")) {
                                    this.certificate.akr.Extensions.QualifiedStatements.EuQcCertTypes.Add("0.4.0.1862.1.6.1");
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(parts[loop], "eseal")) {
                                    this.certificate.akr.Extensions.QualifiedStatements.EuQcCertTypes.Add("0.4.0.1862.1.6.2");
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(parts[loop], "web")) {
                                    this.certificate.akr.Extensions.QualifiedStatements.EuQcCertTypes.Add("0.4.0.1862.1.6.3");
                                }
                                else {
                                    this.certificate.akr.Extensions.QualifiedStatements.EuQcCertTypes.Add(parts[loop]);
                                }
                            }
                        }
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Legislations")) {
                        // Legislations are appended the same way as PdsLocations, without clearing
                        // the list.
                        parts = SBStrUtils.__Global.StringSplit(value, ';', true);
                        if ((parts != null)) {
                            for (loop = 0; loop < parts.Length; loop++) {
                                this.certificate.akr.Extensions.QualifiedStatements.EuQcLegislations.Add(parts[loop]);
                            }
                        }
                    }
                    else {
                        sbx200jo.b(1048577, "Invalid extension name");
                    }
                }
                // Presence depends on Compliance, the currency, the retention period, SSCD and the
                // three lists. LimitAmount or LimitExponent alone pass false.
                present = (this.certificate.akr.Extensions.QualifiedStatements.EuQcCompliance 
                                || !SBStrUtils.__Global.StringIsEmpty(this.certificate.akr.Extensions.QualifiedStatements.EuQcLimitValueCurrency) 
                                || (this.certificate.akr.Extensions.QualifiedStatements.EuQcRetentionPeriod != 0) 
                                || this.certificate.akr.Extensions.QualifiedStatements.EuQcSSCD 
                                || (this.certificate.akr.Extensions.QualifiedStatements.EuQcPdsLocations.Count > 0) 
                                || (this.certificate.akr.Extensions.QualifiedStatements.EuQcCertTypes.Count > 0) 
                                || (this.certificate.akr.Extensions.QualifiedStatements.EuQcLegislations.Count > 0));
                sbx200me.a(this.certificate.akr.Extensions, 33554432, present);
            }
            else {
                // Names that match no branch end here with code 1048577.
                sbx200jo.b(1048577, "Invalid extension name");
            }
        }
        
        /// <summary>
        /// Returns the current certificate, which is either ownCertificate or null.
        /// </summary>
        public sbx200w f() {
            sbx200w result = this.certificate;
            return result;
        }
        
        /// <summary>
        /// Attaches a certificate by passing it to ownCertificate.j and pointing certificate at
        /// ownCertificate, so later edits through this class act on the owned object, not on value.
        /// Null detaches the certificate and replaces ownCertificate with a new instance.
        /// </summary>
        public void a(sbx200w value) {
            // Assigning the object that is already attached does nothing. This also covers passing
            // back what the getter returned, which is ownCertificate itself.
            if (((object)value != (object)this.certificate)) {
                if ((value != null)) {
                    this.ownCertificate.j(value);
                    this.certificate = this.ownCertificate;
                }
                else {
                    // The old owned object goes through sbx200jo.a by reference before the field
                    // is overwritten.
                    object disposable = this.ownCertificate;
                    sbx200jo.a(ref disposable);
                    this.ownCertificate = ((sbx200w)(disposable));
                    // A fresh owned object is needed because Generate, the imports and
                    // GetSampleCert later point certificate at ownCertificate without checking it.
                    this.ownCertificate = new sbx200w();
                    this.certificate = null;
                }
            }
        }
        
        /// <summary>
        /// Returns the CA certificate, which is either ownCACertificate or null.
        /// </summary>
        public sbx200w g() {
            sbx200w result = this.caCertificate;
            return result;
        }
        
        /// <summary>
        /// Follows the same rules as the certificate setter, applied to ownCACertificate and
        /// caCertificate.
        /// </summary>
        public void b(sbx200w value) {
            if (((object)value != (object)this.caCertificate)) {
                if ((value != null)) {
                    this.ownCACertificate.j(value);
                    this.caCertificate = this.ownCACertificate;
                }
                else {
                    object disposable = this.ownCACertificate;
                    sbx200jo.a(ref disposable);
                    this.ownCACertificate = ((sbx200w)(disposable));
                    this.ownCACertificate = new sbx200w();
                    this.caCertificate = null;
                }
            }
        }
        
        /// <summary>
        /// Returns the attached request, which is either ownRequest or null.
        /// </summary>
        public sbx200a4 h() {
            sbx200a4 result = this.request;
            return result;
        }
        
        /// <summary>
        /// Follows the same rules as the certificate setter, applied to ownRequest and request.
        /// </summary>
        public void a(sbx200a4 value) {
            if (((object)value != (object)this.request)) {
                if ((value != null)) {
                    this.ownRequest.j(value);
                    this.request = this.ownRequest;
                }
                else {
                    object disposable = this.ownRequest;
                    sbx200jo.a(ref disposable);
                    this.ownRequest = ((sbx200a4)(disposable));
                    this.ownRequest = new sbx200a4();
                    this.request = null;
                }
            }
        }
        
        /// <summary>
        /// Getter behind both the TempPath property and the TempPath setting.
        /// </summary>
        public string j() {
            string result = this.tempPath;
            return result;
        }
        
        /// <summary>
        /// Stores the path as given, without checking it.
        /// </summary>
        public void c(string value) {
            this.tempPath = value;
        }
        
        /// <summary>
        /// Returns the object created in the constructor; no method replaces it.
        /// </summary>
        public sbx200ab k() {
            sbx200ab result = this.externalCrypto;
            return result;
        }
        
        /// <summary>
        /// Reads KeyExchangePIN from the certificate's key material, returning an empty string when
        /// there is no certificate, akr or key material.
        /// </summary>
        public string m() {
            string result;
            if (((this.certificate == null) 
                        || ((this.certificate.akr == null) 
                        || (this.certificate.akr.KeyMaterial == null)))) {
                result = "";
            }
            else {
                result = this.certificate.akr.KeyMaterial.KeyExchangePIN;
            }
            return result;
        }
        
        /// <summary>
        /// Writes KeyExchangePIN. Without a certificate, akr or key material, the value is dropped
        /// without any error.
        /// </summary>
        public void d(string value) {
            if (((this.certificate == null) 
                        || ((this.certificate.akr == null) 
                        || (this.certificate.akr.KeyMaterial == null)))) {
                return;
            }
            this.certificate.akr.KeyMaterial.KeyExchangePIN = value;
        }
        
        /// <summary>
        /// Reads the signature PIN. For a key held by a PKCS#11 provider it is the provider
        /// options' OperationPIN; otherwise it is the key material's SignaturePIN. Missing objects
        /// give an empty string.
        /// </summary>
        public string n() {
            string result;
            if (((this.certificate == null) 
                        || ((this.certificate.akr == null) 
                        || (this.certificate.akr.KeyMaterial == null)))) {
                result = "";
            }
            else {
                // The provider type is checked on every read, so the same setting maps to
                // different storage depending on where the key lives.
                if (((this.certificate.akr.KeyMaterial.CryptoKey != null) 
                            && ((object)this.certificate.akr.KeyMaterial.CryptoKey.CryptoProvider is SBCryptoProvPKCS11.TElPKCS11CryptoProvider))) {
                    result = ((object)((SBCryptoProvPKCS11.TElPKCS11CryptoProvider)((object)this.certificate.akr.KeyMaterial.CryptoKey.CryptoProvider)).Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).OperationPIN;
                }
                else {
                    result = this.certificate.akr.KeyMaterial.SignaturePIN;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Writes the signature PIN to the same place n reads it from, and drops the value when no
        /// key material is reachable.
        /// </summary>
        public void e(string value) {
            if (((this.certificate == null) 
                        || ((this.certificate.akr == null) 
                        || (this.certificate.akr.KeyMaterial == null)))) {
                return;
            }
            if (((this.certificate.akr.KeyMaterial.CryptoKey != null) 
                        && ((object)this.certificate.akr.KeyMaterial.CryptoKey.CryptoProvider is SBCryptoProvPKCS11.TElPKCS11CryptoProvider))) {
                ((object)((SBCryptoProvPKCS11.TElPKCS11CryptoProvider)((object)this.certificate.akr.KeyMaterial.CryptoKey.CryptoProvider)).Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).OperationPIN = value;
            }
            else {
                this.certificate.akr.KeyMaterial.SignaturePIN = value;
            }
        }
        
        /// <summary>
        /// Reads a named setting. TempPath, the two PINs, EncAlgorithm, PKCS11Label and
        /// FriendlyName are handled here, names starting with "Ext" go to GetExtension, and
        /// everything else goes to base.cb.
        /// </summary>
        protected override string cb(string settingName) {
            sbx200a3 self = this;
            string result;
            if (SBStrUtils.__Global.StringEquals(settingName, "TempPath", true)) {
                result = sbx200a3.ly.a.a(self.TempPath);
            }
            else if (SBStrUtils.__Global.StringEquals(settingName, "KeyExchangePIN", true)) {
                // The PIN readers already return a string, so their result is returned without
                // going through ly.a.a.
                result = self.m();
            }
            else if (SBStrUtils.__Global.StringEquals(settingName, "SignaturePIN", true)) {
                result = self.n();
            }
            else if (SBStrUtils.__Global.StringEquals(settingName, "EncAlgorithm", true)) {
                // 32767 is the constructor's starting value and is reported as an empty string.
                if ((this.encryptionAlgorithm == 32767)) {
                    result = "";
                }
                else {
                    result = sbx200a3.ly.a.a(sbx200kj.e(this.encryptionAlgorithm));
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(settingName, "Ext", true)) {
                // Removes the three-character "Ext" prefix, so "ExtKeyUsage[State]" reaches
                // GetExtension as "KeyUsage[State]".
                result = self.GetExtension(SBStrUtils.__Global.StringSubstring(settingName, 3));
            }
            else if (SBStrUtils.__Global.StringEquals(settingName, "PKCS11Label", true)) {
                // Without a certificate or akr, the label reads as an empty string instead of
                // reaching an error path.
                if (((this.certificate == null) 
                            || (this.certificate.akr == null))) {
                    result = "";
                }
                else {
                    result = sbx200a3.ly.a.a(this.certificate.akr.PKCS11Label);
                }
            }
            else if (SBStrUtils.__Global.StringEquals(settingName, "FriendlyName", true)) {
                // Handled the same way as PKCS11Label: an empty string when nothing is attached.
                if (((this.certificate == null) 
                            || (this.certificate.akr == null))) {
                    result = "";
                }
                else {
                    result = sbx200a3.ly.a.a(this.certificate.akr.GetFriendlyName());
                }
            }
            else {
                result = base.cb(settingName);
            }
            return result;
        }
        
        /// <summary>
        /// Writes a named setting. It handles the same names as cb except PKCS11Label and
        /// FriendlyName, which fall through to base.cc.
        /// </summary>
        protected override void cc(string settingName, string value) {
            sbx200a3 self = this;
            if (SBStrUtils.__Global.StringEquals(settingName, "TempPath", true)) {
                self.TempPath = sbx200a3.ly.a.b(value);
            }
            else if (SBStrUtils.__Global.StringEquals(settingName, "KeyExchangePIN", true)) {
                self.d(value);
            }
            else if (SBStrUtils.__Global.StringEquals(settingName, "SignaturePIN", true)) {
                self.e(value);
            }
            else if (SBStrUtils.__Global.StringEquals(settingName, "EncAlgorithm", true)) {
                // The text goes through ly.a.b and then sbx200kj.g, and cb reads the stored value
                // back through sbx200kj.e.
                this.encryptionAlgorithm = sbx200kj.g(sbx200a3.ly.a.b(value));
            }
            else if (SBStrUtils.__Global.StringStartsWith(settingName, "Ext", true)) {
                // Removes "Ext" the same way cb does before passing the rest to SetExtension.
                self.SetExtension(SBStrUtils.__Global.StringSubstring(settingName, 3), value);
            }
            else {
                base.cc(settingName, value);
            }
        }
        
        /// <summary>
        /// Property wrapper over j and c, so cb and cc can use property syntax for the TempPath
        /// setting.
        /// </summary>
        [sbx200ji]
        protected string TempPath {
            get {
                sbx200a3 self = this;
                return self.j();
            }
            set {
                sbx200a3 self = this;
                self.c(value);
            }
        }
        
        /// <summary>
        /// Creates the owned certificate, CA certificate, request and external crypto objects, then
        /// leaves all three public references null. Nothing is attached until a setter, import,
        /// generation or sample call points a reference at an owned object.
        /// </summary>
        public sbx200a3(object owner, object parameter) : 
                base(owner, parameter) {
            this.ownCertificate = new sbx200w();
            this.ownCACertificate = new sbx200w();
            this.ownRequest = new sbx200a4();
            this.externalCrypto = new sbx200ab();
            this.certificate = null;
            this.caCertificate = null;
            this.request = null;
            // Starts EncAlgorithm at the value that cb reports as an empty string.
            this.encryptionAlgorithm = 32767;
            // Keeps owner only when it is a sbx200a2. Any other owner leaves this.owner null, and
            // the two import methods then handle password errors differently.
            if ((owner is sbx200a2)) {
                this.owner = ((sbx200a2)(owner));
            }
            sbx200k8.a().j();
        }
        
        /// <summary>
        /// Passes each owned object through sbx200jo.a by reference, stores the result back, and
        /// calls base.cj last. The public references need no separate handling, since in this class
        /// they only point at these owned objects or are null.
        /// </summary>
        public override void cj() {
            object disposable = this.ownCertificate;
            sbx200jo.a(ref disposable);
            this.ownCertificate = ((sbx200w)(disposable));
            disposable = this.ownCACertificate;
            sbx200jo.a(ref disposable);
            this.ownCACertificate = ((sbx200w)(disposable));
            disposable = this.ownRequest;
            sbx200jo.a(ref disposable);
            this.ownRequest = ((sbx200a4)(disposable));
            disposable = this.externalCrypto;
            sbx200jo.a(ref disposable);
            this.externalCrypto = ((sbx200ab)(disposable));
            base.cj();
        }
        
        /// <summary>
        /// Static entry that passes the shared descriptor to b, as ly.cg does for its own instance.
        /// </summary>
        public static void e() {
            sbx200a3.b((sbx200t.lj)sbx200a3.ly.a);
        }
        
        /// <summary>
        /// Static entry that passes the shared descriptor to a, as ly.ch does.
        /// </summary>
        public static void c() {
            sbx200a3.a((sbx200t.lj)sbx200a3.ly.a);
        }
        
        /// <summary>
        /// Writes the certificate to a file, or the request when no certificate is attached. For a
        /// certificate, format 2 with includeKey writes the certificate and key as one buffer,
        /// while format 2 without the key and all other formats go through SaveToFile. For a
        /// request, only formats 1 and 2 are written.
        /// </summary>
        [sbx200jg("ExportToFile")]
        public void a(string fileName, string password, int format, bool includeKey) {
            sbx200a3 self = this;
            int certFormat;
            System.IO.Stream stream = default(System.IO.Stream);
            if ((this.certificate != null)) {
                // The caller's format is translated by sbx200kj.j for the certificate calls, while
                // the format == 2 tests below compare the untranslated value.
                certFormat = sbx200kj.j(format);
                // ExportKey is set before the tagged a call and before the save, so both see this
                // call's choice.
                this.certificate.akr.ExportKey = includeKey;
                self.a(0, "CertificateManager.BeforeSave.Certificate", (object)this.certificate.NativeCertificate);
                if ((format == 2)) {
                    if (includeKey) {
                        // The certificate part is saved with an empty password, and the key part
                        // with the caller's password in key format 2. The two buffers are
                        // concatenated with the certificate first.
                        byte[] certData = this.certificate.NativeCertificate.SaveToBuffer("", certFormat);
                        byte[] keyData = this.certificate.NativeCertificate.SaveKeyToBuffer(password, 2);
                        byte[] data = SBUtils.__Global.SBConcatArrays(certData, keyData);
                        // The stream from sbx200jo.n goes through sbx200jo.a in the finally block,
                        // even when the write fails.
                        stream = sbx200jo.n(fileName);
                        try {
                            stream.Write(data, 0, ((data != null) ? data.Length : 0));
                        }
                        finally {
                            object disposable = stream;
                            sbx200jo.a(ref disposable);
                            stream = ((System.IO.Stream)(disposable));
                        }
                    }
                    else {
                        this.certificate.akr.SaveToFile(fileName, "", certFormat);
                    }
                }
                else if ((this.certificate.akr.SaveToFile(fileName, password, certFormat) == -1)) {
                    // A return value of -1 from SaveToFile is the only failure checked on this
                    // path, and it is reported with code 28311573.
                    sbx200jo.b(28311573, "Unsupported certificate request format");
                }
            }
            else if ((this.request != null)) {
                self.a(0, "CertificateManager.BeforeSave.CertificateRequest", (object)this.request.NativeRequest);
                stream = sbx200jo.n(fileName);
                try {
                    // Request format 1 uses SaveToStream and format 2 uses SaveToStreamPEM. Any
                    // other format reaches code 28311573 after the file stream has already been
                    // obtained.
                    if ((format == 1)) {
                        this.request.NativeRequest.SaveToStream(stream);
                    }
                    else if ((format == 2)) {
                        this.request.NativeRequest.SaveToStreamPEM(stream);
                    }
                    else {
                        sbx200jo.b(28311573, "Unsupported certificate request format");
                    }
                }
                finally {
                    object disposable = stream;
                    sbx200jo.a(ref disposable);
                    stream = ((System.IO.Stream)(disposable));
                }
            }
            else {
                sbx200jo.b(1048578, "No certificate or certificate request object attached: nothing to export");
            }
        }
        
        /// <summary>
        /// Writes to a caller-supplied stream, which is neither rewound nor released here. Formats
        /// are used as given: 1 plain, 2 PEM (with the key appended when includeKey is set), 3 PFX
        /// with the password, 4 SPC. A request supports formats 1 and 2.
        /// </summary>
        [sbx200jg("ExportToStream")]
        public void a(System.IO.Stream stream, string password, int format, bool includeKey) {
            sbx200a3 self = this;
            if ((this.certificate != null)) {
                this.certificate.akr.ExportKey = includeKey;
                self.a(0, "CertificateManager.BeforeSave.Certificate", (object)this.certificate.NativeCertificate);
                if ((format == 1)) {
                    this.certificate.akr.SaveToStream(stream);
                }
                else if ((format == 2)) {
                    if (includeKey) {
                        // The same concatenation as the file export, but format 2 is passed
                        // directly instead of through sbx200kj.j.
                        byte[] certData = this.certificate.NativeCertificate.SaveToBuffer("", 2);
                        byte[] keyData = this.certificate.NativeCertificate.SaveKeyToBuffer(password, 2);
                        byte[] data = SBUtils.__Global.SBConcatArrays(certData, keyData);
                        stream.Write(data, 0, ((data != null) ? data.Length : 0));
                    }
                    else {
                        this.certificate.akr.SaveToStreamPEM(stream, "");
                    }
                }
                else if ((format == 3)) {
                    this.certificate.akr.SaveToStreamPFX(stream, password);
                }
                else if ((format == 4)) {
                    this.certificate.akr.SaveToStreamSPC(stream);
                }
                else {
                    // Certificate formats other than 1 to 4 report code 28311562.
                    sbx200jo.b(28311562, "Unsupported certificate format");
                }
            }
            else if ((this.request != null)) {
                self.a(0, "CertificateManager.BeforeSave.CertificateRequest", (object)this.request.NativeRequest);
                if ((format == 1)) {
                    this.request.NativeRequest.SaveToStream(stream);
                }
                else if ((format == 2)) {
                    this.request.NativeRequest.SaveToStreamPEM(stream);
                }
                else {
                    sbx200jo.b(28311573, "Unsupported certificate request format");
                }
            }
            else {
                sbx200jo.b(1048578, "No certificate or certificate request object attached: nothing to export");
            }
        }
        
        /// <summary>
        /// Returns the certificate as bytes. Only an attached certificate is used; a request alone
        /// ends on the missing-object path.
        /// </summary>
        [sbx200jg("ExportCert")]
        public byte[] a(string password, int format, bool includeKey) {
            sbx200a3 self = this;
            int certFormat;
            byte[] result = default(byte[]);
            if ((this.certificate != null)) {
                certFormat = sbx200kj.j(format);
                this.certificate.akr.ExportKey = includeKey;
                self.a(0, "CertificateManager.BeforeSave.Certificate", (object)this.certificate.NativeCertificate);
                // With format 2, the certificate and key buffers are concatenated when includeKey
                // is set; otherwise the certificate is saved with an empty password. Other formats
                // pass the password to SaveToBuffer.
                if ((format == 2)) {
                    if (includeKey) {
                        byte[] certData = this.certificate.NativeCertificate.SaveToBuffer("", certFormat);
                        byte[] keyData = this.certificate.NativeCertificate.SaveKeyToBuffer(password, 2);
                        result = SBUtils.__Global.SBConcatArrays(certData, keyData);
                    }
                    else {
                        result = this.certificate.NativeCertificate.SaveToBuffer("", certFormat);
                    }
                }
                else {
                    result = this.certificate.NativeCertificate.SaveToBuffer(password, certFormat);
                }
            }
            else {
                sbx200jo.b(1048578, "No certificate or certificate request object attached: nothing to export");
            }
            return result;
        }
        
        /// <summary>
        /// Returns the request as bytes, using format 1 for plain and 2 for PEM.
        /// </summary>
        [sbx200jg("ExportCSR")]
        public byte[] a(int format) {
            sbx200a3 self = this;
            byte[] result = default(byte[]);
            if ((this.request != null)) {
                self.a(0, "CertificateManager.BeforeSave.CertificateRequest", (object)this.request.NativeRequest);
                if ((format == 1)) {
                    result = this.request.NativeRequest.SaveToBuffer();
                }
                else if ((format == 2)) {
                    result = this.request.NativeRequest.SaveToBufferPEM();
                }
                else {
                    sbx200jo.b(28311573, "Unsupported certificate request format");
                }
            }
            else {
                sbx200jo.b(1048578, "No certificate or certificate request object attached: nothing to export");
            }
            return result;
        }
        
        /// <summary>
        /// Returns the private key bytes. A certificate's key uses the format translated by
        /// sbx200kj.i. A request's key uses format 1 without a password, or format 2 (PEM) or 5
        /// (PVK) with one.
        /// </summary>
        [sbx200jg("ExportKey")]
        public byte[] a(string password, int format) {
            int keyFormat;
            byte[] result = default(byte[]);
            if ((this.certificate != null)) {
                keyFormat = sbx200kj.i(format);
                result = this.certificate.akr.SaveKeyToBuffer(password, keyFormat);
            }
            else if ((this.request != null)) {
                if ((format == 1)) {
                    result = this.request.NativeRequest.SaveKeyToBuffer();
                }
                else if ((format == 2)) {
                    result = this.request.NativeRequest.SaveKeyToBufferPEM(password);
                }
                else if ((format == 5)) {
                    result = this.request.NativeRequest.SaveKeyToBufferPVK(password);
                }
                else {
                    sbx200jo.b(28311573, "Unsupported certificate request format");
                }
            }
            else {
                sbx200jo.b(1048578, "No certificate or certificate request object attached: nothing to export");
            }
            return result;
        }
        
        /// <summary>
        /// Gets the key bytes through the ExportKey method first, so a failure there happens before
        /// any file is opened, then writes them to the stream from sbx200jo.n.
        /// </summary>
        [sbx200jg("ExportKeyToFile")]
        public void a(string fileName, string password, int format) {
            sbx200a3 self = this;
            byte[] data = self.a(password, format);
            try {
                System.IO.Stream stream = sbx200jo.n(fileName);
                try {
                    stream.Write(data, 0, ((data != null) ? data.Length : 0));
                }
                finally {
                    object disposable = stream;
                    sbx200jo.a(ref disposable);
                    stream = ((System.IO.Stream)(disposable));
                }
            }
            finally {
                // Clears the local reference to the key bytes once writing ends, whether or not
                // the write succeeded.
                data = null;
            }
        }
        
        /// <summary>
        /// Writes the key bytes to the caller's stream without rewinding or releasing it.
        /// </summary>
        [sbx200jg("ExportKeyToStream")]
        public void a(System.IO.Stream stream, string password, int format) {
            sbx200a3 self = this;
            byte[] data = self.a(password, format);
            try {
                stream.Write(data, 0, ((data != null) ? data.Length : 0));
            }
            finally {
                data = null;
            }
        }
        
        [sbx200jg("Download")]
        public void g(string url) {
        }
        
        /// <summary>
        /// Returns 0 when the signature checks, 2 when it fails, and 3 when a certificate that is
        /// not self-signed has no CA certificate to check against. A self-signed certificate is
        /// checked on its own and any other certificate against caCertificate. A request's
        /// signature is checked only when no certificate is attached.
        /// </summary>
        [sbx200jg("Validate")]
        public int p() {
            sbx200a3 self = this;
            // The result stays 1 only if neither a certificate nor a request is attached and the
            // call on the error path returns.
            int result = 1;
            if ((this.certificate != null)) {
                self.a(0, "CertificateManager.BeforeValidate.Certificate", (object)this.certificate.NativeCertificate);
                // The self-signed test comes first, so an attached CA certificate is not consulted
                // for a self-signed certificate.
                if (this.certificate.NativeCertificate.SelfSigned) {
                    if (this.certificate.NativeCertificate.Validate()) {
                        result = 0;
                    }
                    else {
                        result = 2;
                    }
                }
                else if ((this.caCertificate == null)) {
                    // 3 separates "nothing to check against" from a failed check, which is 2.
                    result = 3;
                }
                else {
                    self.a(0, "CertificateManager.BeforeValidate.CACertificate", (object)this.caCertificate.NativeCertificate);
                    if (this.certificate.NativeCertificate.ValidateWithCA(this.caCertificate.NativeCertificate)) {
                        result = 0;
                    }
                    else {
                        result = 2;
                    }
                }
            }
            else if ((this.request != null)) {
                // A request is validated only when no certificate is attached.
                self.a(0, "CertificateManager.BeforeValidate.CertificateRequest", (object)this.request.NativeRequest);
                if (this.request.NativeRequest.ValidateSignature()) {
                    result = 0;
                }
                else {
                    result = 2;
                }
            }
            else {
                sbx200jo.b(1048578, "No certificate or certificate request object attached: nothing to export");
            }
            return result;
        }
        
        /// <summary>
        /// Issues the certificate. No CA certificate means self-signed; a CA plus a request means
        /// the CA issues from the request; a CA without a request means the CA signs the
        /// certificate's own data. The context struct carries the manager and key size to the
        /// chosen helper, which fills in the algorithm fields.
        /// </summary>
        [sbx200jg("Generate")]
        public void b(int keyBits) {
            sbx200a3.GenerationContext context = default(sbx200a3.GenerationContext);
            context.Manager = this;
            context.KeyBits = keyBits;
            // Generation targets ownCertificate when nothing is attached, so certificate is
            // non-null from here on, even if generation later fails.
            if ((this.certificate == null)) {
                this.certificate = this.ownCertificate;
            }
            // The CA test comes first, so an attached request is ignored when no CA certificate is
            // attached.
            if ((this.caCertificate == null)) {
                GenerateSelfSigned(ref context);
            }
            else if ((this.request != null)) {
                GenerateFromRequest(ref context);
            }
            else {
                GenerateSignedByCA(ref context);
            }
        }
        
        [sbx200jg("GenerateExternal")]
        public void c(int keyBits) {
            sbx200jo.e();
        }
        
        [sbx200jg("GenerateAsyncBegin")]
        public string d(int keyBits) {
            sbx200jo.e();
            string result = default(string);
            return result;
        }
        
        [sbx200jg("GenerateAsyncEnd")]
        public void h(string asyncReply) {
            sbx200jo.e();
        }
        
        /// <summary>
        /// Generates the request's key pair and signature. The signature algorithm comes from the
        /// request's azb and azc when azb is non-empty, and is 8 otherwise. The key algorithm is
        /// derived from it, SetupAlgorithmParams fills in the parameters, and both identifier
        /// objects are released in reverse order of creation.
        /// </summary>
        [sbx200jg("GenerateCSR")]
        public void e(int keyBits) {
            sbx200a3 self = this;
            int sigAlgorithm;
            int keyAlgorithm;
            int hashAlgorithm;
            SBAlgorithmIdentifier.TElAlgorithmIdentifier sigAlgId;
            if ((this.request == null)) {
                // Targets ownRequest when no request is attached.
                this.request = this.ownRequest;
            }
            if (((this.request.azb != null) 
                        && (this.request.azb.Length > 0))) {
                // A hash that sbx200kj.e maps to 32767 is replaced with 28932 before the signature
                // algorithm is looked up.
                hashAlgorithm = sbx200kj.e(this.request.azc);
                if ((hashAlgorithm == 32767)) {
                    hashAlgorithm = 28932;
                }
                sigAlgorithm = SBConstants.__Global.GetCertAlgorithmFromNormalizedAlgorithms(SBConstants.__Global.NormalizeAlgorithmConstant(sbx200kj.c(this.request.azb)), hashAlgorithm);
            }
            else {
                sigAlgorithm = 8;
            }
            // The key algorithm is derived from the signature algorithm, so the two identifiers
            // match each other.
            keyAlgorithm = SBConstants.__Global.GetKeyAlgorithmBySigAlgorithm(sigAlgorithm);
            sigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(sigAlgorithm);
            // sigAlgId is released in the outer finally and keyAlgId in the inner one, so both go
            // through sbx200jo.a even when Generate throws.
            try {
                SBAlgorithmIdentifier.TElAlgorithmIdentifier keyAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(keyAlgorithm);
                try {
                    // Must run before Generate, because the curve or GOST parameters are set on
                    // keyAlgId here.
                    self.SetupAlgorithmParams(keyAlgId, sigAlgId, keyAlgorithm);
                    self.a(0, "CertificateManager.BeforeGenerateCSR.CertificateRequest", (object)this.request.NativeRequest);
                    this.request.NativeRequest.Generate(keyAlgId, keyBits, sigAlgId);
                    self.a(0, "CertificateManager.AfterGenerateCSR.CertificateRequest", (object)this.request.NativeRequest);
                }
                finally {
                    object disposable = keyAlgId;
                    sbx200jo.a(ref disposable);
                    keyAlgId = ((SBAlgorithmIdentifier.TElAlgorithmIdentifier)(disposable));
                }
            }
            finally {
                object disposable = sigAlgId;
                sbx200jo.a(ref disposable);
                sigAlgId = ((SBAlgorithmIdentifier.TElAlgorithmIdentifier)(disposable));
            }
        }
        
        /// <summary>
        /// Copies the bytes into a memory stream and imports from it through ImportFromStream. A
        /// null array writes nothing.
        /// </summary>
        [sbx200jg("ImportCert")]
        public void a(byte[] certBytes, string password) {
            sbx200a3 self = this;
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            try {
                stream.Write(certBytes, 0, ((certBytes != null) ? certBytes.Length : 0));
                // Rewinds after the write; otherwise the import would start reading at the end of
                // the data.
                stream.Position = 0L;
                self.a((System.IO.Stream)stream, password);
            }
            finally {
                object disposable = stream;
                sbx200jo.a(ref disposable);
                stream = ((System.IO.MemoryStream)(disposable));
            }
        }
        
        /// <summary>
        /// Loads a file as a certificate and, if that fails, as a request. Both references are
        /// cleared first, so a failed import leaves nothing attached. Password errors 7426 and 7955
        /// lead to a password request through the owner and one retry.
        /// </summary>
        [sbx200jg("ImportFromFile")]
        public void b(string path, string password) {
            sbx200a3 self = this;
            this.certificate = null;
            this.request = null;
            bool cancel;
            string newPassword;
            string[] passwordHolder;
            bool[] cancelHolder;
            bool loaded = false;
            // A missing file reaches code 1048583 before any parsing.
            if (!sbx200jo.m(path)) {
                sbx200jo.b(1048583, "The input file does not exist");
            }
            // akt and aks of the owned certificate are reset, so values from an earlier use do not
            // carry into this import.
            this.ownCertificate.akt = "";
            this.ownCertificate.aks = "";
            try {
                sbx200rj.b((SBX509.TElX509Certificate)this.ownCertificate.NativeCertificate, path, password);
                self.a(0, "CertificateManager.AfterLoad.Certificate", (object)this.ownCertificate.NativeCertificate);
                loaded = true;
            }
            catch (sbx200n error) {
                // Only sbx200n errors with codes 7426 or 7955 lead to a password retry. Other
                // sbx200n codes leave loaded false, so the request attempt follows.
                if (((error.a() == 7426) 
                            || (error.a() == 7955))) {
                    cancel = false;
                    newPassword = "";
                    // One-element arrays carry the handler's answer back: the password and the
                    // cancel flag are read out of them after the call.
                    passwordHolder = sbx200jo.p(newPassword);
                    cancelHolder = sbx200jo.b(cancel);
                    // Without an owner no handler runs, but the code still reads the holders and
                    // retries unless they yield cancel. ImportFromStream instead makes the owner a
                    // condition for retrying.
                    if ((this.owner != null)) {
                        this.owner.FirePasswordNeeded(passwordHolder, cancelHolder);
                    }
                    newPassword = sbx200jo.a(passwordHolder);
                    cancel = sbx200jo.a(cancelHolder);
                    // Any exception from the retry or the cancel path is thrown inside this catch
                    // clause. The catch (Exception) that follows does not handle it, because
                    // sibling catch clauses do not cover each other, so it leaves the method.
                    if (!cancel) {
                        sbx200rj.b((SBX509.TElX509Certificate)this.ownCertificate.NativeCertificate, path, newPassword);
                        self.a(0, "CertificateManager.AfterLoad.Certificate", (object)this.ownCertificate.NativeCertificate);
                        this.certificate = this.ownCertificate;
                        loaded = true;
                    }
                    else {
                        sbx200jo.b(1048582, "Cancelled by the user");
                    }
                }
            }
            catch (Exception) {
            }
            // Reached after a successful first attempt or retry, or after the catch (Exception)
            // above ignored some other failure.
            if (loaded) {
                this.certificate = this.ownCertificate;
            }
            else {
                try {
                    // The request attempt reads the file again from path, and any failure is
                    // reported as code 28311574.
                    sbx200rj.a(this.ownRequest.NativeRequest, path);
                    this.request = this.ownRequest;
                    self.a(0, "CertificateManager.AfterLoad.CertificateRequest", (object)this.request.NativeRequest);
                }
                catch (Exception) {
                    sbx200jo.b(28311574, "Unrecognized object format");
                }
            }
        }
        
        /// <summary>
        /// Follows the same flow as ImportFromFile but reads a single stream. The stream is set
        /// back to position 0 before the retry and before the request attempt, so each attempt
        /// starts from the beginning.
        /// </summary>
        [sbx200jg("ImportFromStream")]
        public void a(System.IO.Stream stream, string password) {
            sbx200a3 self = this;
            this.certificate = null;
            this.request = null;
            bool cancel;
            string newPassword;
            string[] passwordHolder;
            bool[] cancelHolder;
            bool loaded = false;
            // input is just another name for the caller's stream; it is neither copied nor
            // released here.
            System.IO.Stream input = stream;
            this.ownCertificate.akt = "";
            this.ownCertificate.aks = "";
            try {
                sbx200rj.b((SBX509.TElX509Certificate)this.ownCertificate.NativeCertificate, input, password);
                self.a(0, "CertificateManager.AfterLoad.Certificate", (object)this.ownCertificate.NativeCertificate);
                loaded = true;
            }
            catch (sbx200n error) {
                // The retry only happens when an owner exists. Without one, a password error falls
                // through to the request attempt.
                if ((((error.a() == 7426) 
                            || (error.a() == 7955)) 
                            && (this.owner != null))) {
                    cancel = false;
                    newPassword = "";
                    passwordHolder = sbx200jo.p(newPassword);
                    cancelHolder = sbx200jo.b(cancel);
                    this.owner.FirePasswordNeeded(passwordHolder, cancelHolder);
                    newPassword = sbx200jo.a(passwordHolder);
                    cancel = sbx200jo.a(cancelHolder);
                    if (!cancel) {
                        // Rewinds before retrying, because the first attempt has already consumed
                        // part of the stream.
                        SBStreams.__Global.SetStreamPosition(input, 0L);
                        sbx200rj.b((SBX509.TElX509Certificate)this.ownCertificate.NativeCertificate, input, newPassword);
                        self.a(0, "CertificateManager.AfterLoad.Certificate", (object)this.ownCertificate.NativeCertificate);
                        loaded = true;
                    }
                    else {
                        sbx200jo.b(1048582, "Cancelled by the user");
                    }
                }
            }
            catch (Exception) {
            }
            if (loaded) {
                this.certificate = this.ownCertificate;
            }
            else {
                try {
                    // Rewinds again before the request attempt, whichever certificate attempt
                    // failed.
                    SBStreams.__Global.SetStreamPosition(input, 0L);
                    sbx200rj.a(this.ownRequest.NativeRequest, input);
                    this.request = this.ownRequest;
                    self.a(0, "CertificateManager.AfterLoad.CertificateRequest", (object)this.request.NativeRequest);
                }
                catch (sbx200n) {
                    // sbx200n errors from the request attempt propagate unchanged, while any other
                    // exception is passed to sbx200ki.a with code 28311574.
                    throw;
                }
                catch (Exception error) {
                    sbx200ki.a(error, 28311574, "Unrecognized object format");
                }
            }
        }
        
        /// <summary>
        /// Loads a private key from bytes into the attached certificate's akr, passing offset 0 and
        /// the full length, or 0 for a null array.
        /// </summary>
        [sbx200jg("ImportKey")]
        public void b(byte[] keyBytes, string password) {
            if ((this.certificate != null)) {
                SBX509Ex.TElX509CertificateEx target = this.certificate.akr;
                sbx200rj.a((SBX509.TElX509Certificate)target, keyBytes, 0, ((keyBytes != null) ? keyBytes.Length : 0), password);
            }
            else {
                sbx200jo.b(1048578, "No certificate provided");
            }
        }
        
        /// <summary>
        /// Loads a key from a file into the attached certificate; a request alone is not accepted.
        /// </summary>
        [sbx200jg("ImportKeyFromFile")]
        public void c(string path, string password) {
            if ((this.certificate != null)) {
                sbx200rj.a((SBX509.TElX509Certificate)this.certificate.akr, path, password);
            }
            else {
                sbx200jo.b(1048578, "No certificate provided");
            }
        }
        
        /// <summary>
        /// Loads a key from a stream into the attached certificate; a request alone is not
        /// accepted.
        /// </summary>
        [sbx200jg("ImportKeyFromStream")]
        public void b(System.IO.Stream stream, string password) {
            if ((this.certificate != null)) {
                sbx200rj.a((SBX509.TElX509Certificate)this.certificate.akr, stream, password);
            }
            else {
                sbx200jo.b(1048578, "No certificate provided");
            }
        }
        
        /// <summary>
        /// Re-signs the attached certificate, for example after extension edits. A self-signed
        /// certificate is regenerated with its own key, which must be present; otherwise the CA
        /// certificate signs it and must hold a private key. Both paths set PreserveKeyMaterial and
        /// pass key size 0.
        /// </summary>
        [sbx200jg("Update")]
        public void r() {
            sbx200a3 self = this;
            if ((this.certificate == null)) {
                sbx200jo.b(1048578, "No certificate provided");
            }
            // Whether the certificate is self-signed decides whether caCertificate is consulted at
            // all.
            if (this.certificate.akr.SelfSigned) {
                if (!this.certificate.akr.PrivateKeyExists) {
                    sbx200jo.b(1048581, "Private key not found");
                }
                // A preferred hash of 32767 is replaced with 28932 before regeneration; any other
                // value is kept.
                if ((this.certificate.akr.PreferredHashAlgorithm == 32767)) {
                    this.certificate.akr.PreferredHashAlgorithm = 28932;
                }
                this.certificate.akr.PreserveKeyMaterial = true;
                self.a(0, "CertificateManager.BeforeUpdate.Certificate", (object)this.certificate.NativeCertificate);
                // Regenerates with the certificate's own PublicKeyAlgorithm, so the key type does
                // not change.
                this.certificate.NativeCertificate.Generate(this.certificate.NativeCertificate.PublicKeyAlgorithm, 0);
                self.a(0, "CertificateManager.AfterUpdate.Certificate", (object)this.certificate.NativeCertificate);
            }
            else if ((this.caCertificate != null)) {
                // On this path only the CA's private key is checked; the certificate's own key is
                // not required.
                if (!this.caCertificate.akr.PrivateKeyExists) {
                    sbx200jo.b(1048581, "Private key not found");
                }
                if ((this.certificate.akr.PreferredHashAlgorithm == 32767)) {
                    this.certificate.akr.PreferredHashAlgorithm = 28932;
                }
                this.certificate.akr.PreserveKeyMaterial = true;
                self.a(0, "CertificateManager.BeforeUpdate.Certificate", (object)this.certificate.NativeCertificate);
                self.a(0, "CertificateManager.BeforeUpdate.CACertificate", (object)this.caCertificate.NativeCertificate);
                // The CA's akr is passed as the issuer, and the certificate's current
                // PublicKeyAlgorithm is kept.
                this.certificate.NativeCertificate.Generate((SBX509.TElX509Certificate)this.caCertificate.akr, this.certificate.NativeCertificate.PublicKeyAlgorithm, 0);
                self.a(0, "CertificateManager.AfterUpdate.Certificate", (object)this.certificate.NativeCertificate);
            }
            else {
                sbx200jo.b(1048578, "No certificate provided");
            }
        }
        
        /// <summary>
        /// Fills the certificate with a sample, attaching ownCertificate first when nothing is
        /// attached.
        /// </summary>
        [sbx200jg("GetSampleCert")]
        public void d(string certType, string subject) {
            if ((this.certificate == null)) {
                this.certificate = this.ownCertificate;
            }
            // Uses C# string equality, which is exact and case-sensitive. "tls", "tls-client" and
            // "email" pick dedicated samples, and any other text, including "TLS", picks the
            // generic one.
            if ((certType == "tls")) {
                this.certificate.akr.GenerateSampleForTLSServer(subject);
            }
            else if ((certType == "tls-client")) {
                this.certificate.akr.GenerateSampleForTLSClient(subject);
            }
            else if ((certType == "email")) {
                this.certificate.akr.GenerateSampleForSMIME(subject);
            }
            else {
                this.certificate.akr.GenerateSample(subject);
            }
        }
        
        /// <summary>
        /// Property form of f and a(sbx200w). The setter stores into ownCertificate, so reading the
        /// property back gives the owned object.
        /// </summary>
        public sbx200w Certificate {
            get {
                sbx200a3 self = this;
                return self.f();
            }
            set {
                sbx200a3 self = this;
                self.a(value);
            }
        }
        
        /// <summary>
        /// Property form of g and b(sbx200w), with the same ownership rule as Certificate.
        /// </summary>
        public sbx200w CACertificate {
            get {
                sbx200a3 self = this;
                return self.g();
            }
            set {
                sbx200a3 self = this;
                self.b(value);
            }
        }
        
        /// <summary>
        /// Property form of h and a(sbx200a4), with the same ownership rule as Certificate.
        /// </summary>
        public sbx200a4 CertificateRequest {
            get {
                sbx200a3 self = this;
                return self.h();
            }
            set {
                sbx200a3 self = this;
                self.a(value);
            }
        }
        
        /// <summary>
        /// Read-only access to the object created in the constructor.
        /// </summary>
        public sbx200ab ExternalCrypto {
            get {
                sbx200a3 self = this;
                return self.k();
            }
        }
        
        /// <summary>
        /// Returns the shared descriptor instead of creating one per call.
        /// </summary>
        public override sbx200t.lj cd() {
            return sbx200a3.ly.a;
        }
        
        /// <summary>
        /// Forwards to sbx200t.b; e and ly.cg reach it.
        /// </summary>
        public static void b(sbx200t.lj classInfo) {
            sbx200t.b(classInfo);
        }
        
        /// <summary>
        /// Forwards to sbx200t.a; c and ly.ch reach it.
        /// </summary>
        public static void a(sbx200t.lj classInfo) {
            sbx200t.a(classInfo);
        }
        
        /// <summary>
        /// Treats a string as a domain name when PunycodeDecode accepts it without throwing; the
        /// decoded text is discarded.
        /// </summary>
        private static bool IsDomainName(string value) {
            try {
                SBPunycode.__Global.PunycodeDecode(value);
                return true;
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Chooses algorithms for a self-signed certificate and generates it with context.KeyBits.
        /// With a non-empty aks, the signature algorithm combines the key algorithm from aks with
        /// the certificate's HashAlgorithm, where 32767 is replaced by 28932; otherwise it is 8.
        /// The key algorithm is derived from the signature algorithm.
        /// </summary>
        private static void GenerateSelfSigned(ref sbx200a3.GenerationContext context) {
            if (((context.Manager.certificate.aks != null) 
                        && (context.Manager.certificate.aks.Length > 0))) {
                context.HashAlgorithm = sbx200kj.e(context.Manager.certificate.HashAlgorithm);
                if ((context.HashAlgorithm == 32767)) {
                    context.HashAlgorithm = 28932;
                }
                context.SigAlgorithm = SBConstants.__Global.GetCertAlgorithmFromNormalizedAlgorithms(SBConstants.__Global.NormalizeAlgorithmConstant(sbx200kj.c(context.Manager.certificate.aks)), context.HashAlgorithm);
            }
            else {
                // Without aks, the signature algorithm defaults to 8, and the key algorithm is
                // derived from it below.
                context.SigAlgorithm = 8;
            }
            context.KeyAlgorithm = SBConstants.__Global.GetKeyAlgorithmBySigAlgorithm(context.SigAlgorithm);
            context.SigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(context.SigAlgorithm);
            // Both identifiers are released in finally blocks, and the released references are
            // stored back into the context.
            try {
                context.KeyAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(context.KeyAlgorithm);
                try {
                    // Curve or GOST parameters are set on KeyAlgId here, before it reaches
                    // Generate.
                    context.Manager.SetupAlgorithmParams(context.KeyAlgId, context.SigAlgId, context.KeyAlgorithm);
                    context.Manager.a(0, "CertificateManager.BeforeGenerate.Certificate", (object)context.Manager.certificate.NativeCertificate);
                    context.Manager.certificate.NativeCertificate.Generate(context.KeyAlgId, context.SigAlgId, context.KeyBits);
                    context.Manager.a(0, "CertificateManager.AfterGenerate.Certificate", (object)context.Manager.certificate.NativeCertificate);
                }
                finally {
                    object disposable = context.KeyAlgId;
                    sbx200jo.a(ref disposable);
                    context.KeyAlgId = ((SBAlgorithmIdentifier.TElAlgorithmIdentifier)(disposable));
                }
            }
            finally {
                object disposable = context.SigAlgId;
                sbx200jo.a(ref disposable);
                context.SigAlgId = ((SBAlgorithmIdentifier.TElAlgorithmIdentifier)(disposable));
            }
        }
        
        /// <summary>
        /// Chooses algorithms for a certificate signed by the CA. The key algorithm comes straight
        /// from aks, or is 0 when aks is empty. The signature algorithm follows the CA's public key
        /// algorithm, combined with the certificate's hash when one is named and recognised.
        /// </summary>
        private static void GenerateSignedByCA(ref sbx200a3.GenerationContext context) {
            if (((context.Manager.certificate.aks != null) 
                        && (context.Manager.certificate.aks.Length > 0))) {
                // Unlike GenerateSelfSigned, aks gives the new key's algorithm directly, and the
                // signature algorithm is taken from the CA's key instead.
                context.KeyAlgorithm = sbx200kj.c(context.Manager.certificate.aks);
            }
            else {
                context.KeyAlgorithm = 0;
            }
            if (((context.Manager.certificate.HashAlgorithm != null) 
                        && (context.Manager.certificate.HashAlgorithm.Length > 0))) {
                context.HashAlgorithm = sbx200kj.e(context.Manager.certificate.HashAlgorithm);
                // A hash name that sbx200kj.e maps to 32767 falls back to the default signature
                // algorithm for the CA's key.
                if ((context.HashAlgorithm != 32767)) {
                    context.SigAlgorithm = SBConstants.__Global.GetCertAlgorithmFromNormalizedAlgorithms(SBConstants.__Global.NormalizeAlgorithmConstant(context.Manager.caCertificate.NativeCertificate.PublicKeyAlgorithm), context.HashAlgorithm);
                    // When the CA's key algorithm and the hash together give 32767, the default
                    // for the CA's key is used instead.
                    if ((context.SigAlgorithm == 32767)) {
                        context.SigAlgorithm = SBConstants.__Global.GetSigAlgorithmByKeyAlgorithm(context.Manager.caCertificate.NativeCertificate.PublicKeyAlgorithm);
                    }
                    // PreferredHashAlgorithm is set only when the hash was recognised.
                    context.Manager.certificate.NativeCertificate.PreferredHashAlgorithm = context.HashAlgorithm;
                }
                else {
                    context.SigAlgorithm = SBConstants.__Global.GetSigAlgorithmByKeyAlgorithm(context.Manager.caCertificate.NativeCertificate.PublicKeyAlgorithm);
                }
            }
            else {
                context.SigAlgorithm = SBConstants.__Global.GetSigAlgorithmByKeyAlgorithm(context.Manager.caCertificate.NativeCertificate.PublicKeyAlgorithm);
            }
            context.SigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(context.SigAlgorithm);
            try {
                context.KeyAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(context.KeyAlgorithm);
                try {
                    // Curve or GOST parameters for the new key come from the attached
                    // certificate's akt, since certificate is non-null here.
                    context.Manager.SetupAlgorithmParams(context.KeyAlgId, context.SigAlgId, context.KeyAlgorithm);
                    context.Manager.a(0, "CertificateManager.BeforeGenerate.CACertificate", (object)context.Manager.caCertificate.NativeCertificate);
                    context.Manager.a(0, "CertificateManager.BeforeGenerate.Certificate", (object)context.Manager.certificate.NativeCertificate);
                    // The CA certificate is passed as the issuer, and the new key uses
                    // context.KeyBits.
                    context.Manager.certificate.NativeCertificate.Generate((SBX509.TElX509Certificate)context.Manager.caCertificate.NativeCertificate, context.KeyAlgId, context.SigAlgId, context.KeyBits);
                    context.Manager.a(0, "CertificateManager.AfterGenerate.Certificate", (object)context.Manager.certificate.NativeCertificate);
                }
                finally {
                    object disposable = context.KeyAlgId;
                    sbx200jo.a(ref disposable);
                    context.KeyAlgId = ((SBAlgorithmIdentifier.TElAlgorithmIdentifier)(disposable));
                }
            }
            finally {
                object disposable = context.SigAlgId;
                sbx200jo.a(ref disposable);
                context.SigAlgId = ((SBAlgorithmIdentifier.TElAlgorithmIdentifier)(disposable));
            }
        }
        
        /// <summary>
        /// Issues the certificate from the attached request by calling the CA certificate's
        /// Generate, which writes the result into the attached certificate. A non-empty aks picks
        /// the signature algorithm from its key algorithm; otherwise the overload without a
        /// signature identifier is used.
        /// </summary>
        private static void GenerateFromRequest(ref sbx200a3.GenerationContext context) {
            if (((context.Manager.certificate.aks != null) 
                        && (context.Manager.certificate.aks.Length > 0))) {
                context.SigAlgorithm = SBConstants.__Global.GetSigAlgorithmByKeyAlgorithm(sbx200kj.c(context.Manager.certificate.aks));
                context.SigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(context.SigAlgorithm);
                try {
                    context.Manager.a(0, "CertificateManager.BeforeGenerate.CertificateRequest", (object)context.Manager.request.NativeRequest);
                    context.Manager.a(0, "CertificateManager.BeforeGenerate.Certificate", (object)context.Manager.certificate.NativeCertificate);
                    // The CA object performs the issuing. context.KeyAlgorithm and
                    // context.HashAlgorithm are not set on this path.
                    context.Manager.caCertificate.NativeCertificate.Generate(context.Manager.request.NativeRequest, context.Manager.certificate.NativeCertificate, context.SigAlgId, true);
                    context.Manager.a(0, "CertificateManager.AfterGenerate.Certificate", (object)context.Manager.certificate.NativeCertificate);
                }
                finally {
                    object disposable = context.SigAlgId;
                    sbx200jo.a(ref disposable);
                    context.SigAlgId = ((SBAlgorithmIdentifier.TElAlgorithmIdentifier)(disposable));
                }
            }
            else {
                context.Manager.a(0, "CertificateManager.BeforeGenerate.CertificateRequest", (object)context.Manager.request.NativeRequest);
                context.Manager.a(0, "CertificateManager.BeforeGenerate.CACertificate", (object)context.Manager.caCertificate.NativeCertificate);
                context.Manager.a(0, "CertificateManager.BeforeGenerate.Certificate", (object)context.Manager.certificate.NativeCertificate);
                // Without aks, no identifier is created, so there is nothing to release on this
                // path.
                context.Manager.caCertificate.NativeCertificate.Generate(context.Manager.request.NativeRequest, context.Manager.certificate.NativeCertificate, true);
                context.Manager.a(0, "CertificateManager.AfterGenerate.Certificate", (object)context.Manager.certificate.NativeCertificate);
            }
        }
        
        /// <summary>
        /// Carries the manager, the key size and the chosen algorithms between Generate and one of
        /// its three helpers. It is passed by ref, so the helpers' writes, including the released
        /// identifier references, land in Generate's own copy.
        /// </summary>
        private struct GenerationContext {
            
            /// <summary>
            /// The manager whose certificate, CA certificate and request the helper reads.
            /// </summary>
            public sbx200a3 Manager;
            
            /// <summary>
            /// Hash algorithm code derived from the certificate's HashAlgorithm; only the
            /// self-signed and CA-signed paths set it.
            /// </summary>
            public int HashAlgorithm;
            
            /// <summary>
            /// Signature algorithm code chosen by the helper.
            /// </summary>
            public int SigAlgorithm;
            
            /// <summary>
            /// Key algorithm code. The self-signed path derives it from the signature algorithm,
            /// and the CA-signed path takes it from aks.
            /// </summary>
            public int KeyAlgorithm;
            
            /// <summary>
            /// Signature algorithm identifier, passed through sbx200jo.a in a finally block.
            /// </summary>
            public SBAlgorithmIdentifier.TElAlgorithmIdentifier SigAlgId;
            
            /// <summary>
            /// Key algorithm identifier, passed through sbx200jo.a in a finally block;
            /// GenerateFromRequest does not create one.
            /// </summary>
            public SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgId;
            
            /// <summary>
            /// Key size taken from the Generate argument, passed to the native Generate on the
            /// self-signed and CA-signed paths.
            /// </summary>
            public int KeyBits;
        }
    }
}
