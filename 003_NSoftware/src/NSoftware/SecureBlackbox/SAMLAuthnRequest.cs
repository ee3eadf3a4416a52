namespace nsoftware.SecureBlackbox {
	using System;

	/// <summary>
	///   Container for SAML AuthnRequest SAML protocol message. 
	/// </summary>
	/// <remarks>
	///   Allows construction of SAML AuthnRequest protocol messages.
	/// </remarks>
	public class SAMLAuthnRequest : System.ICloneable, IDisposable, IDescriptiveSerializable {
		/// <summary>
		/// Owned core object; Dispose sets it to null, after which every property, Clone and Unwrap
		/// throws NullReferenceException.
		/// </summary>
		private SAMLAuthnRequestCore obj;
		
		public SAMLAuthnRequest(){
			obj = new SAMLAuthnRequestCore();
		}
		
		/// <summary>
		/// Adopts the core without copying it, so this wrapper's Dispose also disposes it.
		/// </summary>
		internal SAMLAuthnRequest(SAMLAuthnRequestCore obj) {
			this.obj = obj;
		}

		/// <summary>
		/// Returns the live core rather than a copy, so changes made through it show up in this
		/// wrapper's properties.
		/// </summary>
		internal SAMLAuthnRequestCore Unwrap() { return obj; }

		/// <summary>
		///   Specifies the index of the assertion consumer service that the response message should be sent to.
		/// </summary>
		/// <remarks>
		///   Specifies the index of the assertion consumer service that the response message should be sent to.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(0)]
		public int AssertionConsumerServiceIndex {
			get {
				try {
					return obj.GetAssertionConsumerServiceIndex();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// There is no range check here, so negative or out-of-range indexes reach the
					// core as given. This wrapper cannot tell the default 0 apart from an explicit
					// 0.
					obj.SetAssertionConsumerServiceIndex(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   An absolute URL/URI where the identity provider should send the response.
		/// </summary>
		/// <remarks>
		///   An absolute URL/URI where the identity provider should send the response.
		/// 
		/// This URL should correspond to one of the Location attributes of the endpoints registered in the identity provider for the given binding and profile. If the URL is invalid, the identity provider may return an error.
		/// 
		/// Note: This attribute should be set only when sending the request through a transport that has a response mechanism. Otherwise, an error may occur.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		public string AssertionConsumerServiceURL {
			get {
				try {
					return obj.GetAssertionConsumerServiceURL();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Passed on as given; this wrapper does not check that the URL is absolute or
					// matches a registered endpoint.
					obj.SetAssertionConsumerServiceURL(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies the index of the attribute consumer service that the user agent should be redirected to.
		/// </summary>
		/// <remarks>
		///   Specifies the index of the attribute consumer service that the user agent should be redirected to.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(0)]
		public int AttributeConsumingServiceIndex {
			get {
				try {
					return obj.GetAttributeConsumingServiceIndex();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// As with AssertionConsumerServiceIndex, there is no range check in this
					// wrapper.
					obj.SetAttributeConsumingServiceIndex(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies the lower bound of the Conditions element as described in the Core SAML Specification .
		/// </summary>
		/// <remarks>
		///   Specifies the lower bound of the Conditions element as described in the Core SAML Specification .
		/// 
		/// If the corresponding Conditions element does not appear, then the identity provider SHOULD assume that the condition is satisfied.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ConditionsNotBefore {
			get {
				try {
					return obj.GetConditionsNotBefore();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// The time is a plain string and is not parsed here, nor compared with
					// ConditionsNotOnOrAfter.
					obj.SetConditionsNotBefore(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies the upper bound of the Conditions element as described in the Core SAML Specification .
		/// </summary>
		/// <remarks>
		///   Specifies the upper bound of the Conditions element as described in the Core SAML Specification .
		/// 
		/// If the corresponding Conditions element does not appear, then the identity provider SHOULD assume that the condition is satisfied.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ConditionsNotOnOrAfter {
			get {
				try {
					return obj.GetConditionsNotOnOrAfter();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Not compared with ConditionsNotBefore here, so this wrapper accepts a window
					// whose end comes before its start.
					obj.SetConditionsNotOnOrAfter(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies one or more AuthnContext URIs to be included in the request.
		/// </summary>
		/// <remarks>
		///   Specifies one or more AuthnContext URIs to be included in the request.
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
					// Passed on as one string; this wrapper does not split it or check it against
					// ContextRefType.
					obj.SetContextClassRefs(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies the comparison operator between the current and the required request context.
		/// </summary>
		/// <remarks>
		///   Specifies the comparison operator between the current and the required request context.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(SAMLAuthnContextComparisons.cacctNone)]
		public SAMLAuthnContextComparisons ContextComparison {
			get {
				try {
					// The core's int is cast without a range check, so an undefined code comes
					// back as an unnamed SAMLAuthnContextComparisons value instead of an error.
					return (SAMLAuthnContextComparisons)(obj.GetContextComparison());
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Only the numeric value reaches the core, so the enum members must keep the
					// numbers the core expects.
					obj.SetContextComparison((int) value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies the type of AuthnContext class references or declarations sent in the request.
		/// </summary>
		/// <remarks>
		///   Specifies the type of AuthnContext class references or declarations sent in the request.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(SAMLAuthnRefTypes.cacrtUnknown)]
		public SAMLAuthnRefTypes ContextRefType {
			get {
				try {
					return (SAMLAuthnRefTypes)(obj.GetContextRefType());
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// The same numeric-value rule applies to SAMLAuthnRefTypes.
					obj.SetContextRefType((int) value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies whether or not the identity provider must authenticate the presenter directly rather than relying on a previous security context.
		/// </summary>
		/// <remarks>
		///   Specifies whether or not the identity provider must authenticate the presenter directly rather than relying on a previous security context.
		/// 
		/// The identity provider must honor this requirement in the resulting assertion(s) returned.
		/// 
		/// This attribute works in conjunction with the UseForceAuthn attribute.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool ForceAuthn {
			get {
				try {
					return obj.GetForceAuthn();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Stored separately from UseForceAuthn; setting one here never changes the
					// other.
					obj.SetForceAuthn(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies whether or not the identity provider must refrain from introducing any user interface for authentication.
		/// </summary>
		/// <remarks>
		///   Specifies whether or not the identity provider must refrain from introducing any user interface for authentication.
		/// 
		/// This attribute works in conjunction with the UseIsPassive attribute.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool IsPassive {
			get {
				try {
					return obj.GetIsPassive();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Stored separately from UseIsPassive; setting one here never changes the
					// other.
					obj.SetIsPassive(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies whether the identity provider may create a new identifier to satisfy the name identifier policy.
		/// </summary>
		/// <remarks>
		///   Specifies whether the identity provider may create a new identifier to satisfy the name identifier policy.
		/// 
		/// This policy is configured through NameIDPolicyFormat and NameIDPolicySPNameQualifier.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool NameIDPolicyAllowCreate {
			get {
				try {
					return obj.GetNameIDPolicyAllowCreate();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Stored separately from NameIDPolicyUseAllowCreate; this wrapper does not
					// turn that flag on when this value changes.
					obj.SetNameIDPolicyAllowCreate(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies the requested name identifier format that the response must include.
		/// </summary>
		/// <remarks>
		///   Specifies the requested name identifier format that the response must include.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		public string NameIDPolicyFormat {
			get {
				try {
					return obj.GetNameIDPolicyFormat();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Passed on as given; this wrapper does not check the format identifier.
					obj.SetNameIDPolicyFormat(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies service provider identity name that the asserting party must use.
		/// </summary>
		/// <remarks>
		///   Specifies service provider identity name that the asserting party must use.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		public string NameIDPolicySPNameQualifier {
			get {
				try {
					return obj.GetNameIDPolicySPNameQualifier();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					obj.SetNameIDPolicySPNameQualifier(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies whether the AllowCreate attribute of the NameIDPolicy element must be included.
		/// </summary>
		/// <remarks>
		///   Specifies whether the AllowCreate attribute of the NameIDPolicy element must be included.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool NameIDPolicyUseAllowCreate {
			get {
				try {
					return obj.GetNameIDPolicyUseAllowCreate();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					obj.SetNameIDPolicyUseAllowCreate(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies the binding that should be used for returning the response to this request.
		/// </summary>
		/// <remarks>
		///   Specifies the binding that should be used for returning the response to this request.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ProtocolBinding {
			get {
				try {
					return obj.GetProtocolBinding();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Passed on as given; this wrapper does not check the binding identifier.
					obj.SetProtocolBinding(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies the human-readable name of the claimant of a service provider.
		/// </summary>
		/// <remarks>
		///   Specifies the human-readable name of the claimant of a service provider.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ProviderName {
			get {
				try {
					return obj.GetProviderName();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Passed on unchanged, including empty or null.
					obj.SetProviderName(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies the GetComplete reference of the scoping IDP list.
		/// </summary>
		/// <remarks>
		///   Specifies the GetComplete reference of the scoping IDP list.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ScopingIDPListGetComplete {
			get {
				try {
					return obj.GetScopingIDPListGetComplete();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Passed on unchanged; this wrapper does not parse or validate the reference.
					obj.SetScopingIDPListGetComplete(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies the allowed number of proxies.
		/// </summary>
		/// <remarks>
		///   Specifies the allowed number of proxies.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(0)]
		public int ScopingProxyCount {
			get {
				try {
					return obj.GetScopingProxyCount();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Passed to the core unchanged; negative counts are not rejected here.
					obj.SetScopingProxyCount(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies one or more identifiers of service providers on whose behalf the request is being made.
		/// </summary>
		/// <remarks>
		///   Specifies one or more identifiers of service providers on whose behalf the request is being made.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ScopingRequesterIDs {
			get {
				try {
					return obj.GetScopingRequesterIDs();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// The identifiers are passed on as one string; this wrapper does not split
					// them.
					obj.SetScopingRequesterIDs(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies whether the ForceAuthn attribute is included in the request.
		/// </summary>
		/// <remarks>
		///   Specifies whether the ForceAuthn attribute is included in the request.
		/// 
		/// This attribute works in conjunction with the ForceAuthn attribute.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool UseForceAuthn {
			get {
				try {
					return obj.GetUseForceAuthn();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					// Changing this flag leaves the stored ForceAuthn value as it was.
					obj.SetUseForceAuthn(value);
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
		}
		
		/// <summary>
		///   Specifies whether the IsPassive attribute is included in the request.
		/// </summary>
		/// <remarks>
		///   Specifies whether the IsPassive attribute is included in the request.
		/// 
		/// This attribute works in conjunction with the IsPassive attribute.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool UseIsPassive {
			get {
				try {
					return obj.GetUseIsPassive();
				}catch(SecureBlackboxCoreException e) {
					throw new SecureBlackboxException (e);
				}
			}
			set {
				try {
					obj.SetUseIsPassive(value);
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
			// Wraps whatever CloneCore returns; the cast throws InvalidCastException if that
			// object is not a SAMLAuthnRequestCore, and the call throws NullReferenceException
			// after Dispose.
			return new SAMLAuthnRequest((SAMLAuthnRequestCore) obj.CloneCore());
		}

		/// <summary>
		/// Hidden from editor completion, but still public.
		/// </summary>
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
			// False means there is nothing to serialize.
			return false;
		}
	}
}
