/*
 * Exposes a POP3 message's size and UID as a read-only public wrapper around an internal
 * implementation object. Both getters forward to that object and rethrow
 * SecureBlackboxInternalException as SecureBlackboxException. Dispose releases the implementation,
 * and Clone wraps the copy it returns.
 */
using System;
using System.ComponentModel;


namespace nsoftware.SecureBlackbox {
    public class POP3MessageInfo : System.ICloneable, IDisposable, IDescriptiveObject {
        private POP3MessageInfoImpl obj;

        /// <summary>
        /// This is the only constructor and it is internal, so outside code cannot create instances
        /// directly; they are built around implementations inside the library.
        /// </summary>
        internal POP3MessageInfo(POP3MessageInfoImpl obj) {
            this.obj = obj;
        }

        internal POP3MessageInfoImpl Unwrap() {
            return obj;
        }

        [DefaultValue(0)]
        public long Size {
            get {
                try {
                    return obj.GetSize();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string UID {
            get {
                try {
                    return obj.GetUID();
                } catch (SecureBlackboxInternalException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Calling Dispose twice is safe to repeat because obj is checked for null before it is
        /// disposed and cleared.
        /// </summary>
        public void Dispose() {
            if (obj != null) {
                obj.Dispose();
            }
            obj = null;
        }

        public object Clone() {
            return new POP3MessageInfo((POP3MessageInfoImpl)obj.CloneObject());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            // Returns an empty array when obj is null or lacks IDescriptiveObject.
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
