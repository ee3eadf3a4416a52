/*
 * Exposes one listing entry as a public object whose properties each read or write the matching
 * field of a wrapped core object held in obj. Each getter and setter passes straight through to a
 * Get or Set call on that core and converts the internal exception type into the public one, so
 * callers see SecureBlackboxException instead. The core is either created fresh or handed in by
 * other library code through the internal constructor, and Unwrap gives that same instance back.
 * Dispose releases the core, Clone wraps the result of the core's CreateCopy, and the two
 * descriptive methods forward to the core when it supports them.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
    public class WebDAVListEntry : ICloneable, IDisposable, IDescriptiveObject {
        /// <summary>
        /// The wrapped core that holds all the entry's state, since every member reads through it;
        /// it is null after Dispose, so any later property access or Clone fails with a
        /// NullReferenceException that the catch blocks do not convert.
        /// </summary>
        private WebDAVListEntryCore obj;
        #region Public Methods
        /// <summary>
        /// Creates and owns a new core; the DefaultValue attributes below set nothing themselves
        /// and only tell designers and serializers which value counts as the default.
        /// </summary>
        public WebDAVListEntry() {
            this.obj = new WebDAVListEntryCore();
        }

        /// <summary>
        /// Wraps an existing core without copying it, so changes made through this wrapper are seen
        /// by any other holder of the same core, and disposing this wrapper disposes that shared
        /// core too.
        /// </summary>
        internal WebDAVListEntry(WebDAVListEntryCore obj) {
            this.obj = obj;
        }

        /// <summary>
        /// Returns the same core instance, not a copy, for library code that works with the core
        /// directly.
        /// </summary>
        internal WebDAVListEntryCore Unwrap() {
            return obj;
        }

        /// <summary>
        /// Every accessor in this class follows this pattern: only SecureBlackboxInternalException
        /// is caught and rethrown as a SecureBlackboxException built from it, while any other
        /// exception passes through unchanged.
        /// </summary>
        [DefaultValue("")]
        public string ATime {
            get {
                try {
                    return obj.GetATime();
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetATime(value);
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        [DefaultValue("")]
        public string ContentType {
            get {
                try {
                    return obj.GetContentType();
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetContentType(value);
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        [DefaultValue("")]
        public string CTime {
            get {
                try {
                    return obj.GetCTime();
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetCTime(value);
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        [DefaultValue(false)]
        public bool Directory {
            get {
                try {
                    return obj.GetDirectory();
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetDirectory(value);
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        [DefaultValue("")]
        public string DisplayName {
            get {
                try {
                    return obj.GetDisplayName();
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetDisplayName(value);
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        [DefaultValue("")]
        public string ETag {
            get {
                try {
                    return obj.GetETag();
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetETag(value);
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        [DefaultValue("")]
        public string FullURL {
            get {
                try {
                    return obj.GetFullURL();
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetFullURL(value);
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        [DefaultValue("")]
        public string MTime {
            get {
                try {
                    return obj.GetMTime();
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetMTime(value);
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        [DefaultValue("")]
        public string ParentURL {
            get {
                try {
                    return obj.GetParentURL();
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetParentURL(value);
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        /// <summary>
        /// The value is passed to the core as a long, so sizes beyond the int range are not
        /// narrowed by this wrapper.
        /// </summary>
        [DefaultValue(0)]
        public long Size {
            get {
                try {
                    return obj.GetSize();
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetSize(value);
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        [DefaultValue(false)]
        public bool SupportsExclusiveLock {
            get {
                try {
                    return obj.GetSupportsExclusiveLock();
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetSupportsExclusiveLock(value);
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        [DefaultValue(false)]
        public bool SupportsSharedLock {
            get {
                try {
                    return obj.GetSupportsSharedLock();
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetSupportsSharedLock(value);
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        [DefaultValue("")]
        public string URL {
            get {
                try {
                    return obj.GetURL();
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetURL(value);
                }catch(SecureBlackboxInternalException e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        /// <summary>
        /// Disposes the core through its IDisposable interface and then drops the reference; a
        /// second call finds obj null, skips the dispose and leaves obj null.
        /// </summary>
        public void Dispose() {
            if((obj != null) && ((object)obj != null)){
                ((IDisposable)obj).Dispose();
            }
            obj = null;
        }
        /// <summary>
        /// Wraps the object returned by the core's CreateCopy in a new wrapper rather than reusing
        /// obj; the result is cast to WebDAVListEntryCore, so a copy of any other type throws
        /// InvalidCastException.
        /// </summary>
        public Object Clone() {
            return new WebDAVListEntry((WebDAVListEntryCore)obj.CreateCopy());
        }
        /// <summary>
        /// Hidden from IntelliSense by EditorBrowsable. Returns the core's property list when the
        /// core implements IDescriptiveObject, otherwise an empty array; after Dispose obj is null,
        /// the is test is false, and the empty array comes back instead of an exception.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            if((object)obj is IDescriptiveObject){
                return ((IDescriptiveObject)(object)obj).GetDescriptiveProps();
            }
            return new string[0];
        }
        /// <summary>
        /// Returns false whenever the core does not implement IDescriptiveObject, including after
        /// Dispose; the &amp;&amp; skips the cast in that case, so it cannot throw
        /// InvalidCastException.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            return ((object)obj is IDescriptiveObject) && ((IDescriptiveObject)(object)obj).GetShouldSerialize();
        }
        #endregion
    }
}
