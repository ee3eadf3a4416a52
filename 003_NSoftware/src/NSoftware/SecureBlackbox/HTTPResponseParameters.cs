/*
 * Holds an HTTP response's status code, reason phrase, date and content length in an inner
 * sbx200b8 instance. Every property access is forwarded to that instance, and sbx200n failures are
 * converted into SecureBlackboxException, in the same pattern as HTTPRequestParameters.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class HTTPResponseParameters : System.ICloneable, System.IDisposable, sbx200hk {
        /// <summary>
        /// This is the only state. The internal constructor adopts a caller's object without
        /// copying it, and Unwrap returns that same reference.
        /// </summary>
        private sbx200b8 obj;
        public HTTPResponseParameters() {
            obj = new sbx200b8();
        }

        internal HTTPResponseParameters(sbx200b8 obj) { 
            this.obj = obj; 
        }

        internal sbx200b8 Unwrap() { 
            return obj; 
        }
		
        [System.ComponentModel.DefaultValue(0)]
        public long ContentLength {
            get {
                try {
                    return this.obj.e();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    // ContentLength passes a long, Date a string and StatusCode an int to a. The
                    // argument's static type selects the overload, so changing a property's type
                    // changes which inner call runs.
                    this.obj.a(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string Date {
            get {
                try {
                    return this.obj.c();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.a(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string ReasonPhrase {
            get {
                try {
                    return this.obj.g();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.b(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        /// <summary>
        /// The attribute's 0 is only a designer hint. Nothing here checks that a status code falls
        /// in any range.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public int StatusCode {
            get {
                try {
                    return this.obj.f();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.a(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        public void Dispose() {
            // A repeated call sees null and does nothing. After the first call, the properties and
            // Clone throw NullReferenceException.
            if (obj != null && obj != null) ((System.IDisposable)obj).Dispose();
            obj = null;
        }

        public object Clone() {
            // The new wrapper adopts the result of the inner ex call. The cast throws
            // InvalidCastException if that result is of any other type.
            return new HTTPResponseParameters((sbx200b8)this.obj.ex());
        }
		
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            return (obj is sbx200hk) ? ((sbx200hk)obj).GetDescriptiveProps() : new String[0];
        }
		
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            // Returns false when obj is null, as it is after Dispose.
            return (obj is sbx200hk) ? ((sbx200hk)obj).GetShouldSerialize() : false;
        }
    }

}
