/*
 * Exposes read-only results for a secured mail message, fetched from the wrapped core on every
 * read: whether it was signed or encrypted, the algorithms used, the chain and signature
 * validation outcomes, the claimed signing time and a validation log. Each getter converts a
 * SecureBlackboxCoreException into a SecureBlackboxException, and none has a setter, so values
 * change only through the core. There is no ownership flag, so Dispose frees any disposable core,
 * including one passed in through the internal constructor.
 */
#pragma warning disable
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class MailSecurityInfo:ICloneable,IDisposable,IDescriptiveProps {
		private MailSecurityInfoCore obj;
		public MailSecurityInfo() {obj = new MailSecurityInfoCore();}
		internal MailSecurityInfo(MailSecurityInfoCore obj) {this.obj = obj;}
		/// <summary>
		/// Returns the held core itself; because Dispose here frees the core unconditionally,
		/// disposing this wrapper also disposes the returned object.
		/// </summary>
		internal MailSecurityInfoCore Unwrap() {return obj;}
		
		[DefaultValue(0)]
		public int ChainValidationDetails {
			get {
				try {
					return obj.GetChainValidationDetails();
				} catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// The int from the core is cast without a range check, so a value outside ChainValidities
		/// passes through unchanged; cvtValid is only the designer default, not a promised starting
		/// state.
		/// </summary>
		[DefaultValue(ChainValidities.cvtValid)]
		public ChainValidities ChainValidationResult {
			get {
				try {
					return (ChainValidities)obj.GetChainValidationResult();
				} catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[DefaultValue("")]
		public string ClaimedSigningTime {
			get {
				try {
					return obj.GetClaimedSigningTime();
				} catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[DefaultValue(false)]
		public bool Encrypted {
			get {
				try {
					return obj.GetEncrypted();
				} catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[DefaultValue("")]
		public string EncryptionAlgorithm {
			get {
				try {
					return obj.GetEncryptionAlgorithm();
				} catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[DefaultValue("")]
		public string HashAlgorithm {
			get {
				try {
					return obj.GetHashAlgorithm();
				} catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// Uses the same unchecked int-to-enum cast as ChainValidationResult, so an undefined
		/// SignatureValidities value reaches the caller as is.
		/// </summary>
		[DefaultValue(SignatureValidities.svtValid)]
		public SignatureValidities SignatureValidationResult {
			get {
				try {
					return (SignatureValidities)obj.GetSignatureValidationResult();
				} catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[DefaultValue(false)]
		public bool Signed {
			get {
				try {
					return obj.GetSigned();
				} catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[DefaultValue("")]
		public string ValidationLog {
			get {
				try {
					return obj.GetValidationLog();
				} catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		

		public void Dispose() {
			if (obj != null && obj is IDisposable)
				((IDisposable)(obj)).Dispose();
			obj = null;
		}
		
		public object Clone() {
			// The duplicate goes through the internal constructor, so the new copy owns it and
			// disposes it independently of this one.
			return new MailSecurityInfo((MailSecurityInfoCore)obj.Duplicate());
		}

		[EditorBrowsable(EditorBrowsableState.Never)] public string[] GetDescriptiveProps() {
			if (obj is IDescriptiveProps) {
				return ((IDescriptiveProps)(obj)).GetDescriptiveProps();
			}
			else {
				return new string[0];
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)] public bool GetShouldSerialize() {
			return (obj is IDescriptiveProps) && ((IDescriptiveProps)(obj)).GetShouldSerialize();
		}
	}
}
#pragma warning restore
