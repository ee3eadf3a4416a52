namespace nsoftware.SecureBlackbox {
	using System;

	/// <summary>
	///   Container for SAML AuthzDecisionQuery protocol message type. 
	/// </summary>
	/// <remarks>
	///   Allows construction of SAML AuthzDecisionQuery protocol messages, which request an authorization decision for a subject and resource.
	/// </remarks>
	public class SAMLAuthzDecisionQuery : System.ICloneable, IDisposable, IDescriptiveSerializable {
		/// <summary>
		/// Owned core object; Dispose sets it to null, after which member access throws
		/// NullReferenceException.
		/// </summary>
		private SAMLAuthzDecisionQueryCore obj;
		
		public SAMLAuthzDecisionQuery(){
			obj = new SAMLAuthzDecisionQueryCore();
		}
		
		/// <summary>
		/// Adopts the core without copying it, so this wrapper's Dispose also disposes it.
		/// </summary>
		internal SAMLAuthzDecisionQuery(SAMLAuthzDecisionQueryCore obj) {
			this.obj = obj;
		}

		internal SAMLAuthzDecisionQueryCore Unwrap() { return obj; }

		/// <summary>
		///   A list of space-delimited action verbs specifying the actions that should be authorized for the subject.
		/// </summary>
		/// <remarks>
		///   A list of space-delimited action verbs specifying the actions that should be authorized for the subject.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		public string Actions {
			get {
				try {
					return obj.GetActions();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// The verbs are passed on as one string; this wrapper neither splits nor
					// validates them.
					obj.SetActions(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   URI of the resource the actions apply to.
		/// </summary>
		/// <remarks>
		///   URI of the resource the actions apply to.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		public string Resource {
			get {
				try {
					return obj.GetResource();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Passed on as given; this wrapper does not check that the value is a URI.
					obj.SetResource(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		

		public void Dispose() {
			if (obj != null) {
				if (obj != null)
					((System.IDisposable) obj).Dispose();
				obj = null;
			}
		}

		public object Clone() {
			// Wraps whatever CloneCore returns; the cast throws InvalidCastException if that
			// object is not a SAMLAuthzDecisionQueryCore.
			return new SAMLAuthzDecisionQuery((SAMLAuthzDecisionQueryCore) obj.CloneCore());
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is IDescriptiveSerializable)
				return ((IDescriptiveSerializable) obj).GetDescriptiveProps();
			return new string[0];
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if (obj is IDescriptiveSerializable)
				return ((IDescriptiveSerializable) obj).GetShouldSerialize();
			// False when the core does not support descriptive serialization.
			return false;
		}
	}
}
