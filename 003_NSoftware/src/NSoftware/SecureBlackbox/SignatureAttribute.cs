/*
 * Exposes an OID and a byte-array value held by a wrapped SignatureAttributeImpl, forwarding each
 * property read and write to it and rethrowing its InternalException as SecureBlackboxException.
 * The internal constructor and Unwrap pass the same impl instance in and out, so the wrapper and
 * the impl share state.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class SignatureAttribute : ICloneable, IDisposable, IDescriptive {
		private SignatureAttributeImpl obj;

		public SignatureAttribute() {
			obj = new SignatureAttributeImpl();
		}

		internal SignatureAttribute(SignatureAttributeImpl obj) {
			this.obj = obj;
		}

		internal SignatureAttributeImpl Unwrap() {
			return obj;
		}

		[DefaultValue("")]
		public string OID {
			get {
				try { return obj.GetOID(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try { obj.SetOID(value); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		public byte[] Value {
			get {
				try { return obj.GetValue(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				// The array is cloned first, so later changes to the caller's array do not reach
				// the stored value, and null passes through as null.
				try { obj.SetValue(value != null ? (byte[])value.Clone() : null); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		public void Dispose() {
			if (obj != null) {
				if (obj != null) ((IDisposable)obj).Dispose();
			}
			// With the field nulled, later property or Clone calls throw NullReferenceException
			// instead of reaching a disposed impl.
			obj = null;
		}

		public object Clone() {
			return new SignatureAttribute((SignatureAttributeImpl)obj.Duplicate());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is IDescriptive) return ((IDescriptive)obj).GetDescriptiveProps();
			return new string[]{};
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return (obj is IDescriptive) && ((IDescriptive)obj).GetShouldSerialize();
		}

	}
}
