namespace nsoftware.SecureBlackbox {
	using System;

	/// <summary>
	///   Container for SAML AssertionIDRequest SAML protocol message. 
	/// </summary>
	/// <remarks>
	///   Allows construction of SAML AssertionIDRequest protocol messages.
	/// 
	/// AssertionIDRequest messages are sent when a service asks a SAML authority for the specified assertions.
	/// </remarks>
	public class SAMLAssertionIDRequest : System.ICloneable, IDisposable, IDescriptiveSerializable {
		/// <summary>
		/// Owned core object; Dispose sets it to null, after which member access throws
		/// NullReferenceException.
		/// </summary>
		private SAMLAssertionIDRequestCore obj;
		
		public SAMLAssertionIDRequest(){
			obj = new SAMLAssertionIDRequestCore();
		}
		
		/// <summary>
		/// Adopts the core without copying it, so this wrapper's Dispose also disposes it.
		/// </summary>
		internal SAMLAssertionIDRequest(SAMLAssertionIDRequestCore obj) {
			this.obj = obj;
		}

		internal SAMLAssertionIDRequestCore Unwrap() { return obj; }

		/// <summary>
		///   A space-delimited list of AssertionId strings used to identify certain assertions.
		/// </summary>
		/// <remarks>
		///   A space-delimited list of AssertionId strings used to identify certain assertions.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		public string References {
			get {
				try {
					return obj.GetReferences();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// The ID list is passed on as one string; this wrapper neither splits nor
					// validates the space-delimited IDs.
					obj.SetReferences(value);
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
			return new SAMLAssertionIDRequest((SAMLAssertionIDRequestCore) obj.CloneCore());
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is IDescriptiveSerializable)
				return ((IDescriptiveSerializable) obj).GetDescriptiveProps();
			// An empty array, never null, when the core does not support descriptive
			// serialization.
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
