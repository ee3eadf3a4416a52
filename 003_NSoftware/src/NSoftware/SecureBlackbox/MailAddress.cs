/*
 * Wraps a mail address core so callers can read and write its address, display name and group name
 * through properties. Each accessor turns a SecureBlackboxCoreException from the core into a
 * SecureBlackboxException. The ownsObj flag decides whether Dispose frees the core, so a wrapper
 * over a core kept elsewhere can be dropped without freeing it. Cloning asks the core for a
 * duplicate and wraps that copy with its own ownership.
 */
#pragma warning disable
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class MailAddress:ICloneable,IDisposable,IDescriptiveProps {
		private MailAddressCore obj;
		/// <summary>
		/// Defaults to true, so the public constructors and the one-argument internal constructor
		/// all take ownership of their core.
		/// </summary>
		private bool ownsObj = true;
		public MailAddress(string address) {obj = new MailAddressCore(address);}
		public MailAddress(string displayName, string address) {obj = new MailAddressCore(displayName, address);}
		internal MailAddress(MailAddressCore obj) {this.obj = obj;}
		/// <summary>
		/// Wraps a core that its holder (a list or a message) keeps; Dispose on this wrapper then
		/// leaves the core alone.
		/// </summary>
		internal MailAddress(MailAddressCore obj, bool ownsObj) {this.obj = obj; this.ownsObj = ownsObj;}
		/// <summary>
		/// Hands out the held core itself. It stays with this wrapper and, when owned, is disposed with it.
		/// </summary>
		internal MailAddressCore Unwrap() {return obj;}
		
		/// <summary>
		/// DefaultValue only tells designers and serializers which value counts as unchanged; the
		/// value actually read always comes from the core.
		/// </summary>
		[DefaultValue("")]
		public string Address {
			get {
				try {
					return obj.GetAddress();
				} catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetAddress(value);
				} catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[DefaultValue("")]
		public string DisplayName {
			get {
				try {
					return obj.GetDisplayName();
				} catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetDisplayName(value);
				} catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[DefaultValue("")]
		public string GroupName {
			get {
				try {
					return obj.GetGroupName();
				} catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetGroupName(value);
				} catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		

		public void Dispose() {
			// The ownership check comes first, so a borrowed core is left alone, yet the reference
			// is still cleared on the next line in both cases.
			if (ownsObj && obj != null && obj is IDisposable)
				((IDisposable)(obj)).Dispose();
			obj = null;
		}
		
		public object Clone() {
			// Duplicate yields a separate core, and the one-argument constructor leaves ownsObj
			// true, so the clone disposes its own copy.
			return new MailAddress((MailAddressCore)obj.Duplicate());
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
