/*
 * Wraps a MailSecuritySettingsCore object and exposes its signing and encryption options as
 * properties. Each getter and setter forwards to the matching Get/Set call on the core and
 * rethrows any CoreException as SecureBlackboxException. Clone wraps the object returned by the
 * core's CreateCopy. Dispose releases the core and clears the field, so any property use
 * afterwards fails with NullReferenceException.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;

    public class MailSecuritySettings : ICloneable, IDisposable, IDescriptiveObject {
		private MailSecuritySettingsCore obj;
			   
		public MailSecuritySettings() {
			this.obj = new MailSecuritySettingsCore();
		}
		
		/// <summary>
		/// Wraps the given core as is, so this wrapper shares it and disposes it in Dispose.
		/// </summary>
		internal MailSecuritySettings(MailSecuritySettingsCore obj) {
			this.obj = obj;
		}
			   
		internal MailSecuritySettingsCore Unwrap() {
			return obj; 
		}

		/// <summary>
		/// DefaultValue only informs designers and serializers; the actual starting value comes
		/// from the core.
		/// </summary>
		[DefaultValue("")]
		public string ClaimedSigningTime {
			get {
				try {
					return obj.GetClaimedSigningTime();
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetClaimedSigningTime(value);
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue(false)]
		public bool Encrypt {
			get {
				try {
					return obj.GetEncrypt();
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetEncrypt(value);
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue("AES128")]
		public string EncryptionAlgorithm {
			get {
				try {
					return obj.GetEncryptionAlgorithm();
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetEncryptionAlgorithm(value);
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue("SHA256")]
		public string HashAlgorithm {
			get {
				try {
					return obj.GetHashAlgorithm();
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetHashAlgorithm(value);
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue(false)]
		public bool Sign {
			get {
				try {
					return obj.GetSign();
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetSign(value);
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue(MailSignatureFormats.msMultipartSigned)]
		public MailSignatureFormats SignatureFormat {
			get {
				try {
					// The core stores the format as an int; a value with no matching enum member
					// still casts without error.
					return (MailSignatureFormats) obj.GetSignatureFormat();
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetSignatureFormat((int) value);
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue(true)]
		public bool SignBeforeEncrypt {
			get {
				try {
					return obj.GetSignBeforeEncrypt();
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetSignBeforeEncrypt(value);
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue(false)]
		public bool SignMessageHeader {
			get {
				try {
					return obj.GetSignMessageHeader();
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetSignMessageHeader(value);
				} catch (CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Calling Dispose twice is harmless, because the field is null after the first call.
		/// </summary>
		public void Dispose() {
			if ((obj != null) && (obj != null)) {
				((IDisposable) obj).Dispose();
			}
			obj = null;
		}

		public object Clone() {
			// The clone owns its own core, so disposing either wrapper leaves the other's core
			// untouched.
			return new MailSecuritySettings((MailSecuritySettingsCore) obj.CreateCopy());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// The cast through object lets the type test compile whatever the core's static type;
			// without the interface, an empty array is returned.
			if ((object)obj is IDescriptiveObject) return ((IDescriptiveObject)(object)obj).GetDescriptiveProps();
			else return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// Returns false when the core does not implement IDescriptiveObject.
			return (((object)obj is IDescriptiveObject) && ((IDescriptiveObject)(object)obj).GetShouldSerialize());
		}
	}

}
