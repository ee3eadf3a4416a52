/*
 * Exposes HTTP request headers, byte ranges and credentials as typed properties, but stores none
 * of the values itself: all of them live in one inner sbx200b7 instance. Each getter and setter
 * forwards directly to one method of that instance inside a try block. Any sbx200n thrown there is
 * turned into a SecureBlackboxException. The wrapper either creates its inner object or is built
 * around an existing one by the internal constructor, and Unwrap hands that same object back to
 * other code in the assembly. Dispose releases the inner object and clears the reference, after
 * which only the two hidden helpers still answer without throwing.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class HTTPRequestParameters : System.ICloneable, System.IDisposable, sbx200hk {
        /// <summary>
        /// This is the wrapper's only state. Every property read goes back to it, so values set
        /// through another reference to the same object are seen here too. It is null after
        /// Dispose.
        /// </summary>
        private sbx200b7 obj;
        public HTTPRequestParameters() {
            // The public constructor starts from a new inner object, so the first property values
            // are whatever that object holds, not the DefaultValue attributes below.
            obj = new sbx200b7();
        }

        /// <summary>
        /// Adopts the given object as it is, without copying it. The caller and this wrapper then
        /// share it, and disposing the wrapper disposes the caller's object as well.
        /// </summary>
        internal HTTPRequestParameters(sbx200b7 obj) { 
            this.obj = obj; 
        }

        /// <summary>
        /// Returns the same reference the wrapper uses, so changes made through it show up in these
        /// properties. It returns null once Dispose has run.
        /// </summary>
        internal sbx200b7 Unwrap() { 
            return obj; 
        }
		
        /// <summary>
        /// DefaultValue only tells designers and serializers which value counts as unchanged. It
        /// assigns nothing; the real starting value comes from the inner object.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string Accept {
            get {
                // Only sbx200n is translated. Any other exception from the inner call, including a
                // NullReferenceException after Dispose, reaches the caller unchanged.
                try {
                    return this.obj.m();
                } catch (sbx200n ex) { 
                    // The original exception is passed to the SecureBlackboxException constructor,
                    // so callers catch one public type whichever property fails.
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    // The value, null or empty included, goes to the inner call with no check in
                    // this wrapper. Any rejection happens there and surfaces as a
                    // SecureBlackboxException.
                    this.obj.d(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string AcceptCharset {
            get {
                try {
                    return this.obj.n();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    // This e takes a string, while the AcceptRangeStart setter below calls an e
                    // taking a long. C# overload resolution on the argument's static type decides
                    // which one runs.
                    this.obj.e(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string AcceptLanguage {
            get {
                try {
                    return this.obj.o();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    // The AcceptRangeEnd setter calls a method of the same name. The string
                    // argument here selects this overload, and the long argument there selects the
                    // other.
                    this.obj.f(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        /// <summary>
        /// AcceptRangeStart and AcceptRangeEnd are set independently. Nothing in this wrapper
        /// checks that start is not greater than end or that either is non-negative.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public long AcceptRangeEnd {
            get {
                try {
                    return this.obj.ae();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    // Changing this property's type would bind the call to a different f overload
                    // or stop it compiling, so the long type ties the property to this particular
                    // inner method.
                    this.obj.f(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue(0)]
        public long AcceptRangeStart {
            get {
                try {
                    return this.obj.ad();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.e(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string Authorization {
            get {
                try {
                    return this.obj.p();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.g(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string Connection {
            get {
                try {
                    return this.obj.r();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.h(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue(0)]
        public long ContentLength {
            get {
                try {
                    // e() with no argument is a separate method from the one-argument e setters
                    // used by AcceptCharset and AcceptRangeStart; the parameter count tells them
                    // apart.
                    return this.obj.e();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    // Cookie passes a string and HTTPVersion an int to a as well. Overload
                    // resolution on the argument type picks the target, so these property types
                    // must stay as they are.
                    this.obj.a(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        /// <summary>
        /// The three content-range values are stored by separate setters with no cross-check in
        /// this wrapper. For example, start 100 with end 50 passes through to the inner calls
        /// unchanged.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public long ContentRangeEnd {
            get {
                try {
                    return this.obj.g();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.c(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue(0)]
        public long ContentRangeFullSize {
            get {
                try {
                    return this.obj.h();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.d(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue(0)]
        public long ContentRangeStart {
            get {
                try {
                    return this.obj.f();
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
		
        [System.ComponentModel.DefaultValue("")]
        public string ContentType {
            get {
                try {
                    return this.obj.j();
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
		
        [System.ComponentModel.DefaultValue("")]
        public string Cookie {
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
        public string CustomHeaders {
            get {
                try {
                    // Carries any extra header text as one string. This wrapper does not split,
                    // parse or validate it.
                    return this.obj.ac();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.s(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string Date {
            get {
                try {
                    return this.obj.k();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.c(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string From {
            get {
                try {
                    return this.obj.s();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.i(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string Host {
            get {
                try {
                    return this.obj.t();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.j(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        /// <summary>
        /// The default named for designers is chvHTTP11. Whether a new instance actually starts
        /// there depends on the inner object.
        /// </summary>
        [System.ComponentModel.DefaultValue(HTTPVersions.chvHTTP11)]
        public HTTPVersions HTTPVersion {
            get {
                try {
                    // C# allows casting any int to an enum, so an inner value that matches no
                    // HTTPVersions member comes back as an unnamed value instead of an error.
                    return (HTTPVersions)this.obj.af();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    // The enum is passed as its underlying int, so a value cast from an arbitrary
                    // int reaches the inner object without a check here.
                    this.obj.a((int)value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string IfMatch {
            get {
                try {
                    return this.obj.y();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.o(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string IfModifiedSince {
            get {
                try {
                    return this.obj.z();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.p(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string IfNoneMatch {
            get {
                try {
                    return this.obj.aa();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.q(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string IfUnmodifiedSince {
            get {
                try {
                    return this.obj.ab();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.r(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string Password {
            get {
                try {
                    // Returned as a plain string, the same way as the header values; the getter
                    // hands back whatever the inner object currently holds.
                    return this.obj.v();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.l(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string Referer {
            get {
                try {
                    return this.obj.w();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.m(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string UserAgent {
            get {
                try {
                    return this.obj.x();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.n(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        [System.ComponentModel.DefaultValue("")]
        public string Username {
            get {
                try {
                    return this.obj.u();
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
            set {
                try {
                    this.obj.k(value);
                } catch (sbx200n ex) { 
                    throw new SecureBlackboxException(ex); 
                }
                
            }
        }
		
        public void Dispose() {
            // A second call finds obj null, skips the inner Dispose and leaves the wrapper
            // unchanged.
            if (obj != null && obj != null) ((System.IDisposable)obj).Dispose();
            // After this, every property and Clone dereference null and throw
            // NullReferenceException, which the catch blocks above do not convert.
            obj = null;
        }

        public object Clone() {
            // Wraps the result of the inner ex call, cast to sbx200b7, through the internal
            // constructor. The cast throws InvalidCastException if the result is another type, and
            // an sbx200n from ex is not translated here.
            return new HTTPRequestParameters((sbx200b7)this.obj.ex());
        }
		
        /// <summary>
        /// EditorBrowsable Never hides this method from IntelliSense listings while it stays
        /// public.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            // The is test is false for null, so after Dispose this returns a new empty array
            // instead of throwing.
            return (obj is sbx200hk) ? ((sbx200hk)obj).GetDescriptiveProps() : new String[0];
        }
		
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            // Returns false both when the inner object does not implement sbx200hk and when it is
            // null after Dispose.
            return (obj is sbx200hk) ? ((sbx200hk)obj).GetShouldSerialize() : false;
        }
    }

}
