/*
 * Exposes a signed part of an Office document as a read-only public wrapper around an internal
 * implementation object. Each property getter forwards to that object and rethrows
 * SecureBlackboxInternalException as SecureBlackboxException. No setters exist, so values come
 * only from the implementation. Dispose releases and clears the implementation, and Clone wraps
 * the implementation's own copy.
 */
using System;
using System.ComponentModel;


namespace nsoftware.SecureBlackbox {
    public class OfficeSignedPart : System.ICloneable, IDisposable, IDescriptiveObject {
        private OfficeSignedPartImpl obj;

        /// <summary>
        /// The public constructor creates a fresh implementation, and the properties then report
        /// whatever values that implementation starts with.
        /// </summary>
        public OfficeSignedPart() {
            obj = new OfficeSignedPartImpl();
        }

        /// <summary>
        /// Takes an existing implementation by reference, so the wrapper shares state with its
        /// creator.
        /// </summary>
        internal OfficeSignedPart(OfficeSignedPartImpl obj) {
            this.obj = obj;
        }

        internal OfficeSignedPartImpl Unwrap() {
            return obj;
        }

        [DefaultValue("")]
        public string ContentType {
            get {
                try {
                    return obj.GetContentType();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        public byte[] DigestValue {
            get {
                try {
                    return obj.GetDigestValue();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// HashAlgorithm declares "Unknown" as its designer default, unlike the empty string used
        /// for other string properties in this file.
        /// </summary>
        [DefaultValue("Unknown")]
        public string HashAlgorithm {
            get {
                try {
                    return obj.GetHashAlgorithm();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue(false)]
        public bool IsRelationshipPart {
            get {
                try {
                    return obj.GetIsRelationshipPart();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string Path {
            get {
                try {
                    return obj.GetPath();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue(SignatureValidities.svtValid)]
        public SignatureValidities SignatureValidationResult {
            get {
                try {
                    // The enum cast does not check the range, so a value outside
                    // SignatureValidities is returned as an undefined enum value instead of
                    // failing.
                    return (SignatureValidities)obj.GetSignatureValidationResult();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Repeated calls are harmless because obj is tested for null before Dispose is called on
        /// it.
        /// </summary>
        public void Dispose() {
            if (obj != null) {
                obj.Dispose();
            }
            obj = null;
        }

        public object Clone() {
            // After Dispose, obj is null and this call throws NullReferenceException, which is not
            // translated into SecureBlackboxException.
            return new OfficeSignedPart((OfficeSignedPartImpl)obj.CloneObject());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            // Returns an empty array instead of throwing when obj is null or does not implement
            // IDescriptiveObject.
            if (obj is IDescriptiveObject) {
                return ((IDescriptiveObject)obj).GetDescriptiveProps();
            }
            return new string[0];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            return obj is IDescriptiveObject && ((IDescriptiveObject)obj).GetShouldSerialize();
        }

    }
}
