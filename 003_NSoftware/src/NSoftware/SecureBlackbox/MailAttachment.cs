/*
 * Exposes a mail attachment as a public wrapper around an internal implementation object that
 * holds the actual state. Every property getter and setter forwards to that object. Each one turns
 * a SecureBlackboxInternalException into the public SecureBlackboxException, so callers only see
 * the public exception type. The wrapper owns the implementation object: Dispose releases it and
 * clears the field, and Clone builds a new wrapper around the copy the implementation produces.
 */
using System;
using System.ComponentModel;


namespace nsoftware.SecureBlackbox {
    public class MailAttachment : System.ICloneable, IDisposable, IDescriptiveObject {
        /// <summary>
        /// Backing implementation that every member reads and writes. It becomes null after
        /// Dispose, and any later property access or Clone call then dereferences null.
        /// </summary>
        private MailAttachmentImpl obj;

        /// <summary>
        /// The content type passed here goes to the implementation's constructor. After that,
        /// ContentType and the other properties read back whatever the implementation stores.
        /// </summary>
        public MailAttachment(string contentType) {
            obj = new MailAttachmentImpl(contentType);
        }

        /// <summary>
        /// Wraps an existing implementation without copying it, so this wrapper and the code that
        /// created the implementation share one object.
        /// </summary>
        internal MailAttachment(MailAttachmentImpl obj) {
            this.obj = obj;
        }

        /// <summary>
        /// Hands back the same implementation instance, not a copy, so changes made through it are
        /// visible through this wrapper.
        /// </summary>
        internal MailAttachmentImpl Unwrap() {
            return obj;
        }

        /// <summary>
        /// DefaultValue only tells designers and serializers which value counts as unchanged. It
        /// does not set the initial value, which comes from the implementation.
        /// </summary>
        [DefaultValue("")]
        public string ContentSubtype {
            get {
                // Only SecureBlackboxInternalException is translated here; any other exception,
                // including a null dereference after Dispose, passes through unchanged.
                try {
                    return obj.GetContentSubtype();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.SetContentSubtype(value);
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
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
            set {
                try {
                    obj.SetContentType(value);
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string CreationDate {
            get {
                try {
                    return obj.GetCreationDate();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.SetCreationDate(value);
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Data has no DefaultValue attribute, so designers and serializers have no default to
        /// compare a byte array against.
        /// </summary>
        public byte[] Data {
            get {
                try {
                    // The getter returns whatever array the implementation gives back, with no
                    // copy made at this level.
                    return obj.GetData();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    // The setter copies the caller's array before storing it, so later changes to
                    // that array do not reach the attachment. A null value is passed through as
                    // null rather than cloned.
                    obj.SetData(value == null ? null : (byte[])value.Clone());
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string Description {
            get {
                try {
                    return obj.GetDescription();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.SetDescription(value);
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string Filename {
            get {
                try {
                    return obj.GetFilename();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.SetFilename(value);
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string ID {
            get {
                try {
                    return obj.GetID();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.SetID(value);
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string ModificationDate {
            get {
                try {
                    return obj.GetModificationDate();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.SetModificationDate(value);
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string ReadDate {
            get {
                try {
                    return obj.GetReadDate();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.SetReadDate(value);
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// The declared default of 0 is for designers and serializers only. The setter passes any
        /// long, including negative values, straight to the implementation.
        /// </summary>
        [DefaultValue(0)]
        public long Size {
            get {
                try {
                    return obj.GetSize();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.SetSize(value);
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// The null check lets Dispose be called more than once. The second call finds obj already
        /// null and does nothing.
        /// </summary>
        public void Dispose() {
            if (obj != null) {
                obj.Dispose();
            }
            // Clearing the field drops the reference, so this wrapper no longer points at a
            // released implementation.
            obj = null;
        }

        /// <summary>
        /// The new wrapper owns its own copy from CloneObject, and disposing either wrapper does
        /// not dispose the other's field. The cast assumes CloneObject returns a
        /// MailAttachmentImpl.
        /// </summary>
        public object Clone() {
            return new MailAttachment((MailAttachmentImpl)obj.CloneObject());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            // The is check is false both when the implementation lacks IDescriptiveObject and when
            // obj is null after Dispose, so an empty array is returned instead of throwing.
            if (obj is IDescriptiveObject) {
                return ((IDescriptiveObject)obj).GetDescriptiveProps();
            }
            return new string[0];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            // Short-circuit evaluation means the implementation is only asked when it implements
            // the interface. Otherwise, and after Dispose, the result is false.
            return obj is IDescriptiveObject && ((IDescriptiveObject)obj).GetShouldSerialize();
        }

    }
}
