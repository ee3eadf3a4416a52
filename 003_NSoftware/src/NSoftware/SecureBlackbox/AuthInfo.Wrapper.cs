using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// The class that stores the SSH authentication info in a serializable way.
    /// </summary>
    public class AuthInfo : ICloneable, IDisposable, IDescriptiveProps {
        private AuthInfoCore obj;

        public AuthInfo() {
            obj = new AuthInfoCore();
        }

        /// <summary>
        /// Wraps the given core by reference, so this wrapper and whoever passed it share one
        /// instance, and disposing either ends it for both.
        /// </summary>
        internal AuthInfo(AuthInfoCore obj) {
            this.obj = obj;
        }

        /// <summary>
        /// Hands back the live core, not a copy; it stays tied to this wrapper's Dispose.
        /// </summary>
        internal AuthInfoCore Unwrap() {
            return obj;
        }

        /// <summary>
        /// Contains the detailed info on authentication progress.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string AuthLog {
            get {
                try {
                    // Internal failures are rethrown as the public SecureBlackboxException so
                    // callers catch one type; any other exception passes through unchanged.
                    return obj.GetAuthLog();
                 }catch(SecureBlackboxInternalException e) { throw new SecureBlackboxException(e); }
            }
        }

        /// <summary>
        /// The authentication method that the server chose.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string AuthMethod {
            get {
                try {
                    return obj.GetAuthMethod();
                 }catch(SecureBlackboxInternalException e) { throw new SecureBlackboxException(e); }
            }
        }

        /// <summary>
        /// Authentication parameters of the chosen method.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string AuthMethodPars {
            get {
                try {
                    return obj.GetAuthMethodPars();
                 }catch(SecureBlackboxInternalException e) { throw new SecureBlackboxException(e); }
            }
        }

        /// <summary>
        /// The comma-separated list of authentication methods already completed.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string CompletedMethods {
            get {
                try {
                    return obj.GetCompletedMethods();
                 }catch(SecureBlackboxInternalException e) { throw new SecureBlackboxException(e); }
            }
        }

        /// <summary>
        /// Contains the detailed info on the latest authentication step.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string LastAuthMessage {
            get {
                try {
                    return obj.GetLastAuthMessage();
                 }catch(SecureBlackboxInternalException e) { throw new SecureBlackboxException(e); }
            }
        }

        [System.ComponentModel.DefaultValue(-1)]
        public int LastAuthResult {
            get {
                try {
                    return obj.GetLastAuthResult();
                 }catch(SecureBlackboxInternalException e) { throw new SecureBlackboxException(e); }
            }
        }

        /// <summary>
        /// The comma-separated list of authentication methods that the server still supports.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string RemainingMethods {
            get {
                try {
                    return obj.GetRemainingMethods();
                 }catch(SecureBlackboxInternalException e) { throw new SecureBlackboxException(e); }
            }
        }

        /// <summary>
        /// The state of the authentication process.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string State {
            get {
                try {
                    return obj.GetState();
                 }catch(SecureBlackboxInternalException e) { throw new SecureBlackboxException(e); }
            }
        }

        /// <summary>
        /// The user ID that the server authenticated.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string UserID {
            get {
                try {
                    return obj.GetUserID();
                 }catch(SecureBlackboxInternalException e) { throw new SecureBlackboxException(e); }
            }
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public void Dispose() {
            // The null check lets Dispose run more than once; later calls only reassign null. The
            // core is disposed only if it implements IDisposable.
            if (obj != null && obj is IDisposable) ((IDisposable)obj).Dispose();
            obj = null;
        }

        public object Clone() {
            // The copy wraps the core returned by CloneCore instead of this one, so it can be
            // disposed on its own.
            return new AuthInfo((AuthInfoCore)obj.CloneCore());
        }
        [ System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            // Casting to object first lets the type test compile whatever the static type of the
            // core; a core without the interface yields an empty array, never null.
            if ((object)obj is IDescriptiveProps) {
                return ((IDescriptiveProps)(object) obj).GetDescriptiveProps();
            }
            return new string[0];
        }
        [ System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            // The && short-circuits, so the cast runs only when the type test passes; otherwise
            // the answer is false.
            return ((object)obj is IDescriptiveProps) && ((IDescriptiveProps)(object) obj).GetShouldSerialize();
        }
    }
}
