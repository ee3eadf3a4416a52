namespace nsoftware.SecureBlackbox {
	using System;

	/// <summary>
	///   Instantiates the class that represents an AuthnQuery SAML protocol request. 
	/// </summary>
	/// <remarks>
	///   Allows construction of SAML AuthnQuery protocol messages.
	/// 
	/// AuthnQuery messages are sent when a service provider needs to request directly from its identity provider the authentication assertions being asserted within an existing interoperate session.
	/// 
	/// The messages do not involve any user intervention and, therefore, do not involve the user agent.
	/// </remarks>
	public class SAMLAuthnQuery : System.ICloneable, IDisposable, IDescriptiveSerializable {
		/// <summary>
		/// Owned core object; Dispose sets it to null, after which member access throws
		/// NullReferenceException.
		/// </summary>
		private SAMLAuthnQueryCore obj;
		
		public SAMLAuthnQuery(){
			obj = new SAMLAuthnQueryCore();
		}
		
		/// <summary>
		/// Adopts the core without copying it, so this wrapper's Dispose also disposes it.
		/// </summary>
		internal SAMLAuthnQuery(SAMLAuthnQueryCore obj) {
			this.obj = obj;
		}

		internal SAMLAuthnQueryCore Unwrap() { return obj; }

		/// <summary>
		///   Selects the comparison operator between the required and the asserted authentication context.
		/// </summary>
		/// <remarks>
		///   Selects the comparison operator between the required and the asserted authentication context.
		/// 
		/// The attribute can be one of the following:
		///    Exact  The assertion context must match one of the including context reference elements.
		///    Better  The assertion context must have a greater value for the attribute than any of the context reference elements.
		///    Minimum  The assertion context must match at least one of the context reference elements or be greater than one of them.
		///    Maximum  The assertion context must match at least one of the context reference elements or be less than one of them.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(SAMLAuthnContextComparisons.cacctNone)]
		public SAMLAuthnContextComparisons Comparison {
			get {
				try {
					// The core's int is cast without a range check, so an undefined code comes
					// back as an unnamed SAMLAuthnContextComparisons value instead of an error.
					return (SAMLAuthnContextComparisons)(obj.GetComparison());
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Only the enum's numeric value reaches the core, so the enum members must
					// keep the numbers the core expects.
					obj.SetComparison((int) value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Required authentication context expressed as a list of URIs.
		/// </summary>
		/// <remarks>
		///   Required authentication context expressed as a list of URIs.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ContextClassRefs {
			get {
				try {
					return obj.GetContextClassRefs();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// The URI list is passed on as a single string; this wrapper does not split or
					// validate it.
					obj.SetContextClassRefs(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies whether the authentication context is a class reference or a declaration reference.
		/// </summary>
		/// <remarks>
		///   Specifies whether the authentication context is a class reference or a declaration reference.
		/// 
		/// The attribute can be one of the following:
		///    ClassRef  The authentication context references one or more classes of authentication objects defined in the SAML specification.
		///    DeclarationRef  The authentication context references one or more AuthnContext declaration XML documents.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(SAMLAuthnRefTypes.cacrtUnknown)]
		public SAMLAuthnRefTypes RefType {
			get {
				try {
					// This uses the same unchecked int-to-enum cast as Comparison, so an unknown
					// code yields an unnamed SAMLAuthnRefTypes value.
					return (SAMLAuthnRefTypes)(obj.GetRefType());
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					obj.SetRefType((int) value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Optional authentication session index. Only the specified session will be queried.
		/// </summary>
		/// <remarks>
		///   Optional authentication session index. Only the specified session will be queried.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		public string SessionIndex {
			get {
				try {
					return obj.GetSessionIndex();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Passed on unchanged, including empty or null; this wrapper gives the empty
					// default no special meaning.
					obj.SetSessionIndex(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		

		public void Dispose() {
			// Repeated calls do nothing once obj has been cleared.
			if (obj != null) {
				if (obj != null)
					((System.IDisposable) obj).Dispose();
				obj = null;
			}
		}

		public object Clone() {
			// Throws NullReferenceException if called after Dispose, since obj is null by then.
			return new SAMLAuthnQuery((SAMLAuthnQueryCore) obj.CloneCore());
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is IDescriptiveSerializable)
				return ((IDescriptiveSerializable) obj).GetDescriptiveProps();
			return new string[0];
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// False when the core does not support descriptive serialization, meaning there is
			// nothing to serialize.
			if (obj is IDescriptiveSerializable)
				return ((IDescriptiveSerializable) obj).GetShouldSerialize();
			return false;
		}
	}
}
