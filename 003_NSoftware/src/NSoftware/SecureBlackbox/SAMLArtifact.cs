namespace nsoftware.SecureBlackbox {
	using System;

	/// <summary>
	///   An encapsulation of a remote transient reference to a SAML document. 
	/// </summary>
	/// <remarks>
	///   Objects of this type are represented as strings, similar to java.net.URI.
	/// </remarks>
	public class SAMLArtifact : System.ICloneable, IDisposable, IDescriptiveSerializable {
		/// <summary>
		/// The wrapped core object. This wrapper owns it and Dispose sets it to null; after that,
		/// any property, Clone or Unwrap call that reaches into it throws NullReferenceException.
		/// </summary>
		private SAMLArtifactCore obj;
		
		public SAMLArtifact(){
			obj = new SAMLArtifactCore();
		}
		
		/// <summary>
		/// Adopts the given core without copying it, so Dispose on this wrapper disposes that same
		/// core.
		/// </summary>
		internal SAMLArtifact(SAMLArtifactCore obj) {
			this.obj = obj;
		}

		/// <summary>
		/// Returns the live core rather than a copy, so changes made through it show up in this
		/// wrapper's properties.
		/// </summary>
		internal SAMLArtifactCore Unwrap() { return obj; }

		/// <summary>
		///   A zero-based index of the SOAP endpoint that will be used to send the request.
		/// </summary>
		/// <remarks>
		///   A zero-based index of the SOAP endpoint that will be used to send the request.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(0)]
		public int EndpointIndex {
			get {
				try {
					return obj.GetEndpointIndex();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					obj.SetEndpointIndex(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   A message handle created on the artifact resolution request.
		/// </summary>
		/// <remarks>
		///   A message handle created on the artifact resolution request.
		/// </remarks>
		public byte[] MessageHandle {
			get {
				try {
					return obj.GetMessageHandle();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// The array is copied before it reaches the core, so later edits to the
					// caller's array have no effect. Null is passed on as null.
					obj.SetMessageHandle((value != null) ? (byte[]) value.Clone() : null);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   The binary value of the artifact following the the 2-byte TypeCode and 20-byte SourceID values.
		/// </summary>
		/// <remarks>
		///   The binary value of the artifact following the the 2-byte TypeCode and 20-byte SourceID values.
		/// </remarks>
		public byte[] RemainingArtifact {
			get {
				try {
					return obj.GetRemainingArtifact();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   A SHA-1 hash of the issurer entity ID.
		/// </summary>
		/// <remarks>
		///   A SHA-1 hash of the issurer entity ID.
		/// </remarks>
		public byte[] SourceID {
			get {
				try {
					return obj.GetSourceID();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Copied for the same reason as MessageHandle; this wrapper does not check the
					// length against the 20 bytes described above.
					obj.SetSourceID((value != null) ? (byte[]) value.Clone() : null);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   The 2-byte type code representing the artifact type.
		/// </summary>
		/// <remarks>
		///   The 2-byte type code representing the artifact type.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(0)]
		public int TypeCode {
			get {
				try {
					return obj.GetArtifactTypeCode();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			// Stored as an int; this wrapper does not check that the value fits in the two bytes
			// the type code occupies.
			set {
				try {
					obj.SetArtifactTypeCode(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <remarks>
		///   Artifacts can be created and read in string form; please use this property to indicate the encoding.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		public string URI {
			get {
				try {
					return obj.GetURI();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					obj.SetURI(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		

		public void Dispose() {
			// A second call does nothing because obj is already null after the first.
			if (obj != null) {
				if (obj != null)
					((System.IDisposable) obj).Dispose();
				obj = null;
			}
		}

		public object Clone() {
			// Wraps whatever CloneCore returns; the cast throws InvalidCastException if that
			// object is not a SAMLArtifactCore.
			return new SAMLArtifact((SAMLArtifactCore) obj.CloneCore());
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is IDescriptiveSerializable)
				return ((IDescriptiveSerializable) obj).GetDescriptiveProps();
			// If the core has no descriptive form, an empty array is returned, never null.
			return new string[0];
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if (obj is IDescriptiveSerializable)
				return ((IDescriptiveSerializable) obj).GetShouldSerialize();
			return false;
		}
	}
}
