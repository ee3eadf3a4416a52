using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox
{
	#region OfficeSignature
	/// <summary>
	///  Represents an electronic signature embedded in an Office Open XML package.
	/// </summary>
	/// <remarks>
	///  This class represents a Microsoft Office electronic signature.
	///  
	///  
	///  The class stores information about the validity of an Office signature, and provides access to the information
	///  about the signer that is embedded in the signature. Check the SignatureValidationResult and ChainValidationResult properties after
	///  the signature has been validated to find more information about status of a particular signature.
	///  The SubjectRDN property reflects the identity of the signing party.
	///  
	///  
	///  More information of both the signer and the signed document can be also found in the ValidationLog
	///  property.
	/// </remarks>
	public class OfficeSignature : System.ICloneable, System.IDisposable, IDescriptiveProperties
	{
		/// <summary>
		/// The core object that every property reads from. Dispose sets it to null; only Dispose
		/// and the two descriptive-property methods tolerate that, so properties and Clone are for
		/// use before disposal only.
		/// </summary>
		private OfficeSignatureCore obj;
		
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		public OfficeSignature()
		{
			// This constructor creates its own core, which this wrapper then owns and releases in
			// Dispose.
			this.obj = new OfficeSignatureCore();			
		}
		
		/// <summary>
		/// Wraps an existing core without copying it. Disposing this wrapper disposes that same
		/// core, so the caller must not dispose it again or keep using it afterwards.
		/// </summary>
		internal OfficeSignature(OfficeSignatureCore obj)
		{
			this.obj = obj;
		}

		/// <summary>
		/// Returns the live core, not a copy. Disposing this wrapper later also disposes the object
		/// handed out here.
		/// </summary>
		internal OfficeSignatureCore Unwrap() {
			return this.obj;
		}
		
		/// <summary>
		/// Holds the reason of the last certificate chain validation error.
		/// </summary>
		/// <remarks>
		///  This read-only property holds the reason of the last certificate chain validation error. Refer to ChainValidationResult property for the details of the last chain validation failure.
		///  
		/// The reason is formatted as a logical sum of predefined constant values. Check for a specific bit to find if the corresponding problem
		/// occurred during certificate validation. For example, to check if the root certificate was not trusted, you could check for presence of
		/// the <c> vceNotTrusted </c> bit (value <c> 0x00000010 </c>). The validation logic is the following:
		/// if (ChainValidationDetails and 0x00000010) != 0 then
		/// Found the problem: Root certificate not trusted
		/// else
		/// Root certificate OK
		/// end if
		/// </remarks>
		[DefaultValue(0)]        
		public int ChainValidationDetails {
			// The DefaultValue attribute only informs designers and serializers. The getter always
			// returns whatever the core reports.
			get {
				// Each getter converts CoreException into the public SecureBlackboxException, so
				// callers handle a single library exception type. Other exception types pass
				// through unchanged.
				try {
					// The value is a bit set, so test individual bits rather than comparing the
					// whole number. Several problems can be flagged at once.
					return (int) obj.GetChainValidationDetails();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Holds the overall result of the certificate chain validation.
		/// </summary>
		/// <remarks>
		///  This read-only property holds the overall result of the certificate chain validation.
		///  
		/// Certificate chain validation is performed as a part of the digital signature validation. The signature can not be considered as cryptographically valid if the certificate chain validation failed.
		/// The certificate chain also contains important information regarding the status of the certificates, including their revocation status.
		/// If the certificate chain (except for the root certificate) contains any untrusted certificates, they MUST be checked before proceeding.
		/// One possible reason of an untrusted certificate is a self-signed certificate. The root certificate is considered trusted by definition.
		/// The root certificate should be checked against a list of trusted certificates in order to determine if it is trustworthy. The class provides no way of keeping the list of trusted certificates. The application is responsible
		/// for managing the list of trusted certificates.
		/// If the validation failed, check the ChainValidationResult and ChainValidationDetails properties to find the reason
		/// the error.
		/// </remarks>
		[DefaultValue(ChainValidities.cvtValid)]        
		public ChainValidities ChainValidationResult {
			get {
				try {
					// An enum cast converts by numeric value and does no range check. The core's
					// values must line up with ChainValidities, and an unmatched number comes
					// through as an unnamed enum value.
					return (nsoftware.SecureBlackbox.ChainValidities) obj.GetChainValidationResult();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Returns True if document core properties were included in the signature.
		/// </summary>
		/// <remarks>
		///  This is a read-only property.
		///  
		/// Office documents (docx, xlsx, etc.) contain core document properties. These properties store document metadata
		/// such as document title and language.
		/// The property can be digitally signed as well, in which case this property returns True.
		/// </remarks>
		[DefaultValue(false)]        
		public bool CorePropertiesSigned {
			get {
				try {
					return (bool) obj.GetCorePropertiesSigned();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Returns True if the signature covers the whole content of the document.
		/// </summary>
		/// <remarks>
		///  This is a read-only property.
		///  
		/// By default, the whole content of the document is signed. However, some documents may contain multiple signatures,
		/// and having a full-document signature is not mandatory. Documents that don't have the whole content covered by the
		/// signature (which usually implies that there are multiple non-intersecting signatures, or a single signature in a
		/// document with parts unsigned) can be identified via this property.
		/// </remarks>
		[DefaultValue(false)]        
		public bool DocumentSigned {
			get {
				try {
					return (bool) obj.GetDocumentSigned();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Holds the time when the signature expires, in yyyymmddhhmmss format.
		/// </summary>
		/// <remarks>
		///  This is a read-only property.
		///  
		/// This property contains the expiration time of the signature in the yyyymmddhhmmss format.
		/// </remarks>
		[DefaultValue("")]        
		public string ExpireTime {
			get {
				try {
					return (string) obj.GetExpireTime();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Returns the hash algorithm used to sign the document.
		/// </summary>
		/// <remarks>
		///  This is a read-only property.
		///  
		/// This property contains the hash algorithm that was used to sign the document. Possible values include:
		/// - SHA1 - SHA-1 is used
		/// - SHA256 - SHA-256 is used
		/// - SHA384 - SHA-384 is used
		/// - SHA512 - SHA-512 is used
		/// </remarks>
		[DefaultValue("Unknown")]        
		public string HashAlgorithm {
			get {
				try {
					return (string) obj.GetHashAlgorithm();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Indicates whether the digital signature is qualified, or legally binding.
		/// </summary>
		/// <remarks>
		///  This is a read-only property.
		///  
		/// Some of the digital signatures produced by the signer certificates that are issued by Qualified Certificate Issuance Authorities under some jurisdictions are legally binding. The legally binding signatures are known as qualified.
		/// More generally speaking, qualified signatures also must be produced using specific software (also known as a secure-signing device, or SSCD) capable of producing signatures
		/// under strict restrictions.
		/// </remarks>
		[DefaultValue(QualifiedStatuses.sqsUnknown)]        
		public QualifiedStatuses Qualified {
			get {
				try {
					// The cast works by numeric value, like the other enum getters.
					// QualifiedStatuses must share its numbering with the core's result.
					return (nsoftware.SecureBlackbox.QualifiedStatuses) obj.GetQualified();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Returns the signer comments included in the signature.
		/// </summary>
		/// <remarks>
		///  This is a read-only property.
		///  
		/// </remarks>
		[DefaultValue("")]        
		public string SignatureInfoComments {
			get {
				try {
					return (string) obj.GetSignatureInfoComments();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Returns True if the signature info object is embedded in the signature.
		/// </summary>
		/// <remarks>
		///  This is a read-only property.
		///  
		/// </remarks>
		[DefaultValue(false)]        
		public bool SignatureInfoIncluded {
			get {
				try {
					return (bool) obj.GetSignatureInfoIncluded();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Holds the additional information stored inside the signature.
		/// </summary>
		/// <remarks>
		///  This is a read-only property.
		///  
		/// </remarks>
		[DefaultValue("")]        
		public string SignatureInfoText {
			get {
				try {
					return (string) obj.GetSignatureInfoText();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Returns True if signature origin was included in the signature.
		/// </summary>
		/// <remarks>
		///  This is a read-only property.
		///  
		/// Office documents may contain signature origin data (refer to the OOXML specification for the details). This property
		/// would return True if the signature origin part was included in the signature and covered with the signature.
		/// </remarks>
		[DefaultValue(false)]        
		public bool SignatureOriginSigned {
			get {
				try {
					return (bool) obj.GetSignatureOriginSigned();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Returns the time that the signature was timestamped with, in UTC.
		/// </summary>
		/// <remarks>
		///  This is a read-only property.
		///  
		/// </remarks>
		[DefaultValue("")]        
		public string SignatureTime {
			get {
				try {
					return (string) obj.GetSignatureTime();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Indicates the type of the digital signature.
		/// </summary>
		/// <remarks>
		///  This is a read-only property.
		///  
		/// </remarks>
		[DefaultValue(OfficeSignatureTypes.ostDefault)]        
		public OfficeSignatureTypes SignatureType {
			get {
				try {
					// The cast works by numeric value. OfficeSignatureTypes must stay numerically
					// aligned with the core's signature type values.
					return (nsoftware.SecureBlackbox.OfficeSignatureTypes) obj.GetSignatureType();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Holds the overall result of the signature validation.
		/// </summary>
		/// <remarks>
		///  This read-only property returns a value other than svtValid if the signature has failed the validation.
		///  
		/// The signature could fail the cryptographic validation if the document has been tampered with after the signature was applied.
		/// If the signature has failed validation, check ValidationLog to see a full list of events that occurred during signature validation,
		/// or check ChainValidationDetails for information as to why the certificate chain validation has failed.
		/// </remarks>
		[DefaultValue(SignatureValidities.svtValid)]        
		public SignatureValidities SignatureValidationResult {
			get {
				try {
					// The cast works by numeric value. SignatureValidities must stay numerically
					// aligned with the core's validation result.
					return (nsoftware.SecureBlackbox.SignatureValidities) obj.GetSignatureValidationResult();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Returns the signing time that was reported by the signer.
		/// </summary>
		/// <remarks>
		///  This is a read-only property.
		///  
		/// This property contains the signing time as reported by the application used to sign the document.
		/// This time is not the full timestamp that is added to many signatures.
		/// </remarks>
		[DefaultValue("")]        
		public string SignTime {
			get {
				try {
					return (string) obj.GetSignTime();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Returns the RDN of the subject of the signer certificate.
		/// </summary>
		/// <remarks>
		///  This property returns the distinguished name of the subject of the certificate. It is typically the person or organization the certificate was issued to.
		///  
		/// </remarks>
		[DefaultValue("")]        
		public string SubjectRDN {
			get {
				try {
					return (string) obj.GetSubjectRDN();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		/// <summary>
		/// Holds the validation log information after the signature has been validated.
		/// </summary>
		/// <remarks>
		///  This is a read-only property.
		///  This property contains the signature validation log that can be used to locate the cause of the validation failure in the provided document. Check ChainValidationResult and ChainValidationDetails properties to find the detailed error codes. The log contains the decoded error codes to help find the source of the error quickly.
		///  
		/// </remarks>
		[DefaultValue("")]        
		public string ValidationLog {
			get {
				try {
					return (string) obj.GetValidationLog();
				}
				catch (CoreException _ex) {
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(_ex);
				}
			}
		}
		
		#region IDisposable Members

		/// <summary>
		/// Disposes of the memory allocated by this instance of the class.
		/// </summary>
		public void Dispose()
		{
        	// The null check makes repeated Dispose calls harmless, because only the first call
        	// reaches the core.
        	if (obj != null) ((System.IDisposable)obj).Dispose();
			// Dropping the reference is what lets later Dispose calls skip the core. It also
			// leaves GetDescriptiveProps and GetShouldSerialize on their fallback results.
			obj = null;
		}

		#endregion

		#region ICloneable Members		
		/// <summary>
		/// Creates a new instance of the class with the same property values as an existing instance.
		/// </summary>
		public object Clone() 
		{
			// Wraps the object returned by CloneObject in a new wrapper that owns it. Each clone
			// must therefore be disposed on its own, and disposing one does not affect the other.
			return new OfficeSignature((OfficeSignatureCore)obj.CloneObject());
    	}
		#endregion

		#region DescriptiveProperties
		/// <summary>
		/// This is hidden from editor completion because it is plumbing for IDescriptiveProperties,
		/// not part of the signature's API.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// An empty array is returned, never null, when the core lacks IDescriptiveProperties
			// or has been disposed. A null obj fails the is test, so it takes this path too.
			if (((object)obj) is IDescriptiveProperties) return ((IDescriptiveProperties)((object)obj)).GetDescriptiveProps();
			return new string[]{ };
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// This returns false when the core lacks the interface or obj is null, so a disposed
			// instance reports nothing to serialize.
			return ((object)obj) is IDescriptiveProperties && ((IDescriptiveProperties)((object)obj)).GetShouldSerialize();
		}
		#endregion
		
	}
	#endregion


}
