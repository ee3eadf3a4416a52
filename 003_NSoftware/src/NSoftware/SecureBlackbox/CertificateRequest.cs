namespace nsoftware.SecureBlackbox {
	using System;
	using sbxcommon;
	using SBException = nsoftware.SecureBlackbox.sbx200n;

	/// <summary>
	/// The CertificateRequest type represents an asymmetric key pair with some supporting properties.
	/// </summary>
	/// <remarks>
	/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
	/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
	/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
	/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
	/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
	/// </remarks>
	public class CertificateRequest : System.ICloneable, IDisposable, ObjectInterface {
		/// <summary>
		/// This is the single core object that every member delegates to. It is null only after
		/// Dispose, or if a null core was passed to the internal constructor.
		/// </summary>
		private CertificateRequestCore obj;
		/// <summary>
		/// Creates a new instance of the CertificateRequest class and (optionally) attempts to read a certificate request from the passed-in buffer.
		/// </summary>
		/// <param name="bytes">The buffer with certificate data. May be empty if the CertificateRequest is being created for generation.</param>
		/// <param name="startIndex">The position in <paramref name="bytes"/> from which to read.</param>
		/// <param name="count">The number of bytes to read from <paramref name="bytes"/>.</param>
		/// <remarks>Creates a new instance of the CertificateRequest class and (optionally) attempts to read a certificate request from the passed-in buffer. This constructor requires a buffer containing input data. The iput data must be in either plain binary or Base64 format (additional whitespace and linebreak characters are allowed).</remarks>
		public CertificateRequest(byte[] bytes, int startIndex, int count) {
			// Only SBException is caught and rethrown as the toolkit's public exception type. Any
			// other exception type from the core propagates unchanged.
			try {
				// The buffer is cloned so that later changes the caller makes to the array cannot
				// reach the request being read. A null buffer is passed through as null rather
				// than cloned, because calling Clone on null would throw NullReferenceException
				// before the core could handle the empty case. startIndex and count are passed on
				// unchanged and are not checked here.
				obj = new CertificateRequestCore(bytes != null ? (byte[]) bytes.Clone() : (byte[]) null, startIndex, count);
			} catch (SBException e) {
				// This rethrow is built from the caught exception, so callers only need to handle
				// SecureBlackboxException for errors raised by the core.
				throw new SecureBlackboxException(e);
			}
		}

		/// <summary>
		/// Creates a new instance of the CertificateRequest class and (optionally) attempts to read a certificate request from the passed-in file.
		/// </summary>
		/// <param name="path">The full path of the file with certificate data.</param>
		/// <remarks>
		/// <p>Creates a new instance of the CertificateRequest class and (optionally) attempts to read a certificate request from the passed-in file. This constructor requires a path to a file containing input data. The contents of the file must be in either plain binary or Base64 format (additional whitespace and linebreak characters are allowed).</p>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		public CertificateRequest(string path) {
			try {
				// The file path is passed to the core as given. Reading and format detection
				// happen there, and read errors arrive as SBException.
				obj = new CertificateRequestCore(path);
			} catch (SBException e) {
				throw new SecureBlackboxException(e);
			}
		}
		/// <summary>
		/// Creates a new instance of the CertificateRequest class and (optionally) attempts to read a certificate request from the passed-in input stream.
		/// </summary>
		/// <param name="stream">An input <see cref="System.IO.Stream"/> that contains the certificate request.</param>
		/// <remarks>
		/// <p>Creates a new instance of the CertificateRequest class and (optionally) attempts to read a certificate request from the passed-in input stream. This constructor requires an input stream containing input data. The contents of the stream must be in either plain binary or Base64 format (additional whitespace and linebreak characters are allowed).</p>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		public CertificateRequest(System.IO.Stream stream) {
			try {
				// The stream is passed on as given. Where reading starts, and whether the stream
				// is left open, are decided by the core.
				obj = new CertificateRequestCore(stream);
			} catch (SBException e) {
				throw new SecureBlackboxException(e);
			}
		}
		/// <summary>
		/// Creates a new instance of the CertificateRequest class.
		/// </summary>
		/// <remarks>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		public CertificateRequest() {
			// The parameterless constructor has no try/catch. Any exception from the core
			// constructor reaches the caller as it is, not as SecureBlackboxException.
			this.obj = new CertificateRequestCore();
		}
		/// <summary>
		/// This constructor adopts the given core without copying it. The wrapper then owns it, and
		/// disposing the wrapper disposes that core. Clone relies on this to hand over a freshly
		/// cloned core.
		/// </summary>
		internal CertificateRequest(CertificateRequestCore obj) {
			this.obj = obj;
		}
		/// <summary>
		/// This returns the live core, not a copy. Changes made through it show up in this wrapper.
		/// After Dispose it returns null.
		/// </summary>
		internal CertificateRequestCore Unwrap() {
			return obj;
		}

		/// <summary>
		/// Bytes
		/// </summary>
		/// <summary>
		/// The certificate request contents in binary form.
		/// </summary>
		/// <remarks>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		public byte[] Bytes {
			get {
				try {
					// This returns whatever array the core produces. The wrapper does not clone
					// the result the way the byte[] constructor clones its input.
					return obj.GetBytes();
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Curve
		/// </summary>
		/// <summary>
		/// The curve of the asymmetric key pair.
		/// </summary>
		/// <remarks>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		[System.ComponentModel.DefaultValue("")]
		public string Curve {
			get {
				try {
					return obj.GetCurve();
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					// The setter forwards the value unchanged. Validation of the curve name, and
					// any error for an unknown name, come from the core as SBException.
					obj.SetCurve(value);
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// HashAlgorithm
		/// </summary>
		/// <summary>
		/// The hashing algorithm to use for this request.
		/// </summary>
		/// <remarks>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		[System.ComponentModel.DefaultValue("")]
		public string HashAlgorithm {
			get {
				try {
					return obj.GetHashAlgorithm();
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					// The value is forwarded unchanged. Whether a name is accepted is decided by
					// the core.
					obj.SetHashAlgorithm(value);
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// KeyAlgorithm
		/// </summary>
		/// <summary>
		/// Specifies the asymmetric algorithm for this key pair.
		/// </summary>
		/// <remarks>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		[System.ComponentModel.DefaultValue("")]
		public string KeyAlgorithm {
			get {
				try {
					return obj.GetKeyAlgorithm();
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					// The value is forwarded unchanged. The core decides which algorithm names are
					// accepted and how the new value relates to the Curve and KeyBits values.
					obj.SetKeyAlgorithm(value);
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// KeyBits
		/// </summary>
		/// <summary>
		/// The length of the key, in bits, for this key pair.
		/// </summary>
		/// <remarks>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		[System.ComponentModel.DefaultValue(0)]
		public int KeyBits {
			// KeyBits has only a getter here. The length comes from the core and cannot be set
			// through this wrapper.
			get {
				try {
					return obj.GetKeyBits();
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// KeyUsage
		/// </summary>
		/// <summary>
		/// The set of allowed key usages for the key pair, for example, signing, decryption, key exchange.
		/// </summary>
		/// <remarks>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		[System.ComponentModel.DefaultValue(0)]
		public int KeyUsage {
			get {
				try {
					return obj.GetKeyUsage();
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					// The usage flags are passed on as a plain int with no range check. Their
					// meaning is defined by the core.
					obj.SetKeyUsage(value);
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// KeyValid
		/// </summary>
		/// <summary>
		/// Indicates if the key pair has a valid signature.
		/// </summary>
		/// <remarks>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		[System.ComponentModel.DefaultValue(false)]
		public bool KeyValid {
			get {
				try {
					// KeyValid only reports what the core computes. It has no setter and does not
					// change state here.
					return obj.GetKeyValid();
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// PrivateKeyBytes
		/// </summary>
		/// <summary>
		/// The private key bytes.
		/// </summary>
		/// <remarks>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		public byte[] PrivateKeyBytes {
			get {
				try {
					// The private key bytes are returned directly from the core, with no copy made
					// at this level.
					return obj.GetPrivateKeyBytes();
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// PublicKeyBytes
		/// </summary>
		/// <summary>
		/// The public key bytes.
		/// </summary>
		/// <remarks>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		public byte[] PublicKeyBytes {
			get {
				try {
					// The public key bytes are returned directly from the core, with no copy made
					// at this level.
					return obj.GetPublicKeyBytes();
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// SigAlgorithm
		/// </summary>
		/// <summary>
		/// Specifies the full identifier of a signature algorithm to use with this request.
		/// </summary>
		/// <remarks>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		[System.ComponentModel.DefaultValue("")]
		public string SigAlgorithm {
			get {
				try {
					// SigAlgorithm is read-only here, while HashAlgorithm and KeyAlgorithm can be
					// set.
					return obj.GetSigAlgorithm();
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Subject
		/// </summary>
		/// <summary>
		/// The subject of the request in RFC 2253 notation.
		/// </summary>
		/// <remarks>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		[System.ComponentModel.DefaultValue("")]
		public string Subject {
			get {
				try {
					// Subject is read-only. Changing the subject goes through the SubjectRDN
					// setter instead.
					return obj.GetSubject();
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// SubjectRDN
		/// </summary>
		/// <summary>
		/// The subject of the certificate request in RDN notation.
		/// </summary>
		/// <remarks>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		[System.ComponentModel.DefaultValue("")]
		public string SubjectRDN {
			get {
				try {
					return obj.GetSubjectRDN();
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					// The RDN string is forwarded unchanged. Parsing errors from the core surface
					// as SecureBlackboxException.
					obj.SetSubjectRDN(value);
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Valid
		/// </summary>
		/// <summary>
		/// Indicates whether the certificate request is valid.
		/// </summary>
		/// <remarks>
		/// <p>The CertificateRequest type represents an asymmetric key pair with some additional metadata that may be read and set.</p>
		/// <p>The CertificateRequest type may optionally be initialized with a key pair via the overloaded constructors.</p>
		/// <p>Other types of SecureBlackbox, such as Certificate, also represent a key pair—so what is the exact purpose of CertificateRequest? Conceptually, the CertificateRequest is is never processed by the system, it is a progenitor object that can be used to create Certificate or ExportableKey objects.</p>
		/// <p>Use the KeyAlgorithm, KeyBits, Curve properties just about any infromation about the key can be extracted.</p>
		/// <p>To retrieve the key itself use the PrivateKeyBytes and PublicKeyBytes properties</p>
		/// </remarks>
		[System.ComponentModel.DefaultValue(false)]
		public bool Valid {
			get {
				try {
					// Valid has no setter. Its value reflects whatever state the core holds at the
					// time of the call.
					return obj.GetValid();
				}catch (SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		///<exclude/>
		public void Dispose() {
			// Dispose can be called more than once. The second call finds obj null and does
			// nothing. After disposal, every property getter and setter dereferences a null obj
			// and throws NullReferenceException. That exception is not an SBException, so it is
			// not translated into SecureBlackboxException.
			if (obj != null) {
				((IDisposable)obj).Dispose();
			}
			// Clearing the reference is what makes a repeated Dispose a no-op, and it lets the
			// disposed core be collected.
			obj = null;
		}

		///<exclude/>
		///Returns a new instance of the CertificateRequest class with the identical properties.
		public Object Clone() {
			// The new wrapper takes ownership of the core returned by CloneInstance, so the copy
			// and this instance can be disposed independently. This call has no try/catch, so an
			// SBException from CloneInstance reaches the caller untranslated. After Dispose, obj
			// is null and this line throws NullReferenceException.
			return new CertificateRequest((CertificateRequestCore) obj.CloneInstance());
		}

		/// <summary>
		/// This member is hidden from editor completion but is still public, because the
		/// ObjectInterface contract requires it.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// The test goes through object so that it compiles whatever the static type of the
			// core is. If obj is null, for example after Dispose, the is-test yields false and the
			// method returns an empty array instead of throwing.
			if ((object)this.obj is ObjectInterface) {
				return ((ObjectInterface)(object)this.obj).GetDescriptiveProps();
			}
			return new string[0];
		}

		/// <summary>
		/// This member is hidden from editor completion but remains public, because ObjectInterface
		/// requires it.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// The && short-circuits, so GetShouldSerialize is only called on a core that
			// implements ObjectInterface. A null or non-implementing core yields false.
			return (object)this.obj is ObjectInterface && ((ObjectInterface)(object)this.obj).GetShouldSerialize();
		}

	}

}
