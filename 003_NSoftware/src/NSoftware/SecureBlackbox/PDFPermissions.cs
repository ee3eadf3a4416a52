using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// PDF file permissions configuration class.
    /// </summary>
    public class PDFPermissions : System.ICloneable, System.IDisposable, sbx200hk {
        private sbx200ea obj;

        public PDFPermissions()
            : base() {
            // Each public instance gets its own wrapped object, which Dispose releases.
            obj = new sbx200ea();
        }

        /// <summary>
        /// Wraps the given instance as is, so this wrapper and its creator share one object:
        /// setters change it for both, and Dispose here disposes it for both.
        /// </summary>
        internal PDFPermissions(sbx200ea obj) {
            this.obj = obj;
        }

        /// <summary>
        /// Returns the wrapped instance itself, so changes made through it show up in this
        /// wrapper's properties.
        /// </summary>
        internal sbx200ea Unwrap() {
            return obj;
        }

        /// <summary>
        /// Specifies whether annotation content may be added to the document.
        /// </summary>
        /// <remarks>
        /// This member holds whether the annotation content may be added or modified in the document.<br/><br/>
        /// Default: true
        /// </remarks>
        [System.ComponentModel.DefaultValue(true)]
        public bool Annotations {
            get {
                try {
                    // Only sbx200n is rethrown as SecureBlackboxException; every other exception
                    // reaches the caller unchanged. The same mapping applies to each accessor
                    // below.
                    return obj.c();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.a(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Specifies whether document assembly operations are permitted.
        /// </summary>
        /// <remarks>
        /// This member holds whether document assembly operations are permitted. Document assembly operations include inserting, rotating, or deleting pages and creating bookmarks or thumbnail images.<br/><br/>
        /// Default: true
        /// </remarks>
        [System.ComponentModel.DefaultValue(true)]
        public bool Assemble {
            get {
                try {
                    return obj.e();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.b(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Specifies whether text and graphics can be extracted from the document.
        /// </summary>
        /// <remarks>
        /// This member holds whether text and graphics can be extracted from the document.<br/><br/>
        /// Default: true
        /// </remarks>
        [System.ComponentModel.DefaultValue(true)]
        public bool Extract {
            get {
                try {
                    return obj.g();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.d(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Specifies whether text and graphics can be extracted from the document in support of accessibility to people with disabilities.
        /// </summary>
        /// <remarks>
        /// This member holds whether text and graphics can be extracted from the document in support of accessibility to people with disabilities.<br/><br/>
        /// Default: true
        /// </remarks>
        [System.ComponentModel.DefaultValue(true)]
        public bool ExtractAcc {
            get {
                try {
                    return obj.h();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.e(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Specifies whether fields in interactive forms can be filled in, even if the Annotations property prohibits modifications to annotations.
        /// </summary>
        /// <remarks>
        /// This member holds whether the fields in interactive forms can be filled in, even if the Annotations property prohibits modifications to annotations.<br/><br/>
        /// Default: true
        /// </remarks>
        [System.ComponentModel.DefaultValue(true)]
        public bool FillInForms {
            get {
                try {
                    return obj.j();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.f(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Specifies whether the document can be printed at maximum resolution.
        /// </summary>
        /// <remarks>
        /// This member holds whether the document can be printed at maximum resolution.<br/><br/>
        /// Default: true
        /// </remarks>
        [System.ComponentModel.DefaultValue(true)]
        public bool HighQualityPrint {
            get {
                try {
                    return obj.m();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.h(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Specifies whether the document can be printed at low resolution.
        /// </summary>
        /// <remarks>
        /// This member holds whether the document can be printed at low resolution.<br/><br/>
        /// Default: true
        /// </remarks>
        [System.ComponentModel.DefaultValue(true)]
        public bool LowQualityPrint {
            get {
                try {
                    return obj.k();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.g(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Specifies whether the document can otherwise be modified.
        /// </summary>
        /// <remarks>
        /// This member holds whether the document can otherwise be modified. Modifications except those controlled by the Annotations property, including moving, inserting, deleting, and rotating pages, filling in form fields, and creating bookmarks and thumbnails.<br/><br/>
        /// Default: true
        /// </remarks>
        [System.ComponentModel.DefaultValue(true)]
        public bool Modify {
            // Getter and setter letters do not follow property order (here f() and c(value)), so
            // each pair must be kept exactly as written when editing.
            get {
                try {
                    return obj.f();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.c(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Disposes of the underlying permissions object.
        /// </summary>
        public void Dispose() {
            // The cast to object forces a reference comparison, so any overloaded equality on
            // sbx200ea is never consulted before disposing.
            if ((object)obj != null && obj != null)
                ((System.IDisposable)obj).Dispose();

            // Clearing the field makes a second Dispose call a no-op. Any later property access or
            // Clone then throws NullReferenceException, which the sbx200n handlers do not
            // translate.
            obj = null;
        }

        /// <summary>
        /// Copy this object.
        /// </summary> 
        /// <returns>A copy of the object.</returns>
        public object Clone() {
            // The new wrapper holds whatever ex() returns. The cast throws InvalidCastException if
            // that result is not an sbx200ea.
            return new PDFPermissions((sbx200ea)obj.ex());
        }

        /// <summary>Called by the toolkit to retrieve design-time descriptive values.</summary>
        /// <remarks>
        /// This method is provided for use by visual containers and designers (e.g. VS.NET). It should not be used by application code.
        /// </remarks>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            // The is test is false for a null field, so after Dispose designers get an empty array
            // instead of an exception.
            if((object)obj is sbx200hk)
                return ((sbx200hk)(object)obj).GetDescriptiveProps();
            return new string[0];
        }

        /// <summary>Called by the toolkit to determine whether design-time values should be serialized.</summary>
        /// <remarks>
        /// This method is provided for use by visual containers and designers (e.g. VS.NET). It should not be used by application code.
        /// </remarks>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            // Evaluation short-circuits: a null field, or one that does not implement sbx200hk,
            // yields false without a call.
            return (object)obj is sbx200hk && ((sbx200hk)(object)obj).GetShouldSerialize();
        }

    }
}
