/*
 * Wraps one sbx200ab object and exposes its settings as typed public properties. Every getter and
 * setter forwards to a single member of the wrapped object and rethrows an sbx200n as the
 * library's public exception, built from the caught one; other exception types pass through
 * untouched. The wrapper owns the inner object: Dispose releases it and clears the field, after
 * which only the two editor-hidden methods still return without touching it. Those two methods
 * pass through to the inner object when it implements sbx200hk.
 */
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class ExternalCrypto : System.ICloneable, System.IDisposable, sbx200hk {
		private sbx200ab obj;

		public ExternalCrypto() {
			obj = new sbx200ab();
		}

		/// <summary>
		/// Adopts an existing inner object by reference, without copying it, so the caller and this
		/// wrapper share it and Dispose here releases it for both.
		/// </summary>
		internal ExternalCrypto(sbx200ab obj) {
			this.obj = obj;
		}

		/// <summary>
		/// Returns the very instance this wrapper holds, so changes made through it show up in
		/// these properties.
		/// </summary>
		internal sbx200ab Unwrap() {
			return obj;
		}

		[DefaultValue("")]
		public string CustomParams {
			get {
				try {
					return obj.j();
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.e(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue("")]
		public string Data {
			get {
				try {
					return obj.h();
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.d(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Setters reach different members through overloads of one name: a(bool) here, a(string)
		/// for KeyID and a(int) for Method, so changing the type of a passed value changes which
		/// member runs.
		/// </summary>
		[DefaultValue(false)]
		public bool ExternalHashCalculation {
			get {
				try {
					return obj.m();
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.a(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue("SHA256")]
		public string HashAlgorithm {
			get {
				try {
					return obj.f();
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.c(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue("")]
		public string KeyID {
			get {
				try {
					return obj.c();
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.a(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue("")]
		public string KeySecret {
			get {
				try {
					return obj.e();
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.b(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// The enum crosses as its integer with no range check either way: assigning
		/// (AsyncSignMethods)7 passes 7 to a(int), and the getter casts whatever g returns straight
		/// back.
		/// </summary>
		[DefaultValue(AsyncSignMethods.asmdPKCS1)]
		public AsyncSignMethods Method {
			get {
				try {
					return (AsyncSignMethods) obj.g();
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.a((int) value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue(ExternalCryptoModes.ecmDefault)]
		public ExternalCryptoModes Mode {
			get {
				try {
					return (ExternalCryptoModes) obj.n();
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.b((int) value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue("")]
		public string PublicKeyAlgorithm {
			get {
				try {
					return obj.k();
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.f(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		public void Dispose() {
			if (obj != null)
				if (obj != null)
					((System.IDisposable) obj).Dispose();
			obj = null;
		}

		public object Clone() {
			return new ExternalCrypto((sbx200ab) obj.ex());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if ((object) obj is sbx200hk)
				return ((sbx200hk) (object) obj).GetDescriptiveProps();
			return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return (object) obj is sbx200hk && ((sbx200hk) (object) obj).GetShouldSerialize();
		}
	}
}
