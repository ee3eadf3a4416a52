/*
 * Exposes a PGP signature's attributes as a read-only public wrapper around an internal
 * implementation object. Every property getter forwards to that object. Enum-typed results are
 * cast from the implementation's values, and any SecureBlackboxInternalException becomes
 * SecureBlackboxException. The wrapper owns the implementation: Dispose releases it and sets the
 * field to null, after which only GetDescriptiveProps and GetShouldSerialize still return without
 * throwing.
 */
using System;
using System.ComponentModel;


namespace nsoftware.SecureBlackbox {
    public class PGPSignature : System.ICloneable, IDisposable, IDescriptiveObject {
        /// <summary>
        /// This is the implementation every getter reads from. It is null after Dispose.
        /// </summary>
        private PGPSignatureImpl obj;

        /// <summary>
        /// Creates its own implementation. Since no setters exist, a wrapper built this way reports
        /// only the implementation's initial values.
        /// </summary>
        public PGPSignature() {
            obj = new PGPSignatureImpl();
        }

        /// <summary>
        /// Wraps a supplied implementation without copying it, so any later change to that object
        /// shows through these getters.
        /// </summary>
        internal PGPSignature(PGPSignatureImpl obj) {
            this.obj = obj;
        }

        /// <summary>
        /// Returns the shared implementation instance itself, not a copy.
        /// </summary>
        internal PGPSignatureImpl Unwrap() {
            return obj;
        }

        /// <summary>
        /// The DefaultValue attributes here describe defaults for designers and serializers only.
        /// They do not determine what the getters return.
        /// </summary>
        [DefaultValue(PGPCertificationTypes.pctGeneric)]
        public PGPCertificationTypes CertificationType {
            get {
                try {
                    // This cast from the implementation's value does no range check, so an
                    // unmapped value comes back as an undefined PGPCertificationTypes member.
                    return (PGPCertificationTypes)obj.GetCertificationType();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string CreationTime {
            get {
                try {
                    return obj.GetCreationTime();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// ExpirationTime and KeyExpirationTime are plain ints with a declared default of 0. The
        /// getter passes the implementation's value through without interpreting it.
        /// </summary>
        [DefaultValue(0)]
        public int ExpirationTime {
            get {
                try {
                    return obj.GetExpirationTime();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue(false)]
        public bool Exportable {
            get {
                try {
                    return obj.GetExportable();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// HashAlgorithm is a string here with an empty default, not an enum, so callers get
        /// whatever text the implementation reports.
        /// </summary>
        [DefaultValue("")]
        public string HashAlgorithm {
            get {
                try {
                    return obj.GetHashAlgorithm();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue(0)]
        public int KeyExpirationTime {
            get {
                try {
                    return obj.GetKeyExpirationTime();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue(false)]
        public bool LegacyFormat {
            get {
                try {
                    return obj.GetLegacyFormat();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string PolicyURL {
            get {
                try {
                    return obj.GetPolicyURL();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue(false)]
        public bool PrimaryUserID {
            get {
                try {
                    return obj.GetPrimaryUserID();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string ReasonForRevocation {
            get {
                try {
                    return obj.GetReasonForRevocation();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue(false)]
        public bool Revocable {
            get {
                try {
                    return obj.GetRevocable();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue(false)]
        public bool Revocation {
            get {
                try {
                    return obj.GetRevocation();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue(PGPSignatureClasses.pscDocument)]
        public PGPSignatureClasses SignatureClass {
            get {
                try {
                    // This cast is unchecked in the same way, so an out-of-range value becomes an
                    // undefined PGPSignatureClasses value.
                    return (PGPSignatureClasses)obj.GetSignatureClass();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string SignerKeyID {
            get {
                try {
                    return obj.GetSignerKeyID();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string SignerUserID {
            get {
                try {
                    return obj.GetSignerUserID();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue(false)]
        public bool StrictlyValid {
            get {
                try {
                    return obj.GetStrictlyValid();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue(false)]
        public bool TextSignature {
            get {
                try {
                    return obj.GetTextSignature();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// TrustAmount and TrustLevel are returned as ints exactly as the implementation reports
        /// them, with no clamping at this level.
        /// </summary>
        [DefaultValue(0)]
        public int TrustAmount {
            get {
                try {
                    return obj.GetTrustAmount();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue(0)]
        public int TrustLevel {
            get {
                try {
                    return obj.GetTrustLevel();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue(false)]
        public bool Validated {
            get {
                try {
                    return obj.GetValidated();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue(PGPSignatureValidities.psvValid)]
        public PGPSignatureValidities Validity {
            get {
                try {
                    // The Validity value is cast without validation, and the declared default of
                    // psvValid affects only designer and serializer comparisons.
                    return (PGPSignatureValidities)obj.GetValidity();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue(0)]
        public int Version {
            get {
                try {
                    return obj.GetVersion();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Dispose is idempotent: the null check skips the call once obj has been cleared.
        /// </summary>
        public void Dispose() {
            if (obj != null) {
                obj.Dispose();
            }
            obj = null;
        }

        public object Clone() {
            // Clone depends on obj still being set. After Dispose this throws
            // NullReferenceException outside the translated exception path.
            return new PGPSignature((PGPSignatureImpl)obj.CloneObject());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            // The type test also fails when obj is null, giving an empty array after Dispose.
            if (obj is IDescriptiveObject) {
                return ((IDescriptiveObject)obj).GetDescriptiveProps();
            }
            return new string[0];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            // Returns true only when the implementation supports IDescriptiveObject and itself
            // reports true.
            return obj is IDescriptiveObject && ((IDescriptiveObject)obj).GetShouldSerialize();
        }

    }
}
