/*
 * Holds one sbx200ae object and presents its values as typed public properties. Each accessor
 * makes exactly one call on that object inside a try block and converts an sbx200n into the
 * library's public exception, so that failure type never escapes raw. Construction either creates
 * a fresh inner object or adopts a given one. Dispose releases the inner object and sets the field
 * to null, and Clone builds a new wrapper around the object returned by ex.
 */
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class ProxySettings : System.ICloneable, System.IDisposable, sbx200hk {
		private sbx200ae obj;

		public ProxySettings() {
			obj = new sbx200ae();
		}

		/// <summary>
		/// The passed object is stored as is, and Unwrap later hands back this same instance.
		/// </summary>
		internal ProxySettings(sbx200ae obj) {
			this.obj = obj;
		}

		internal sbx200ae Unwrap() {
			return obj;
		}

		/// <summary>
		/// DefaultValue sets nothing at run time; it only tells designers and serializers which
		/// value counts as the default, so a property grid marks any other value as changed.
		/// </summary>
		[DefaultValue("")]
		public string Address {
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

		/// <summary>
		/// Enum values go in as plain ints and come back by cast, so nothing here limits them to
		/// named members of ProxyAuthTypes.
		/// </summary>
		[DefaultValue(ProxyAuthTypes.patNoAuthentication)]
		public ProxyAuthTypes Authentication {
			get {
				try {
					return (ProxyAuthTypes) obj.j();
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
		public string Password {
			get {
				try {
					return obj.g();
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

		/// <summary>
		/// Port, UseProxy and Address all call a member named a, but with int, bool and string
		/// arguments, so C# overload resolution sends each one to a different member.
		/// </summary>
		[DefaultValue(0)]
		public int Port {
			get {
				try {
					return obj.e();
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

		/// <summary>
		/// ProxyType uses c(int) while Password uses c(string); the argument type alone keeps these
		/// apart.
		/// </summary>
		[DefaultValue(ProxyTypes.cptNone)]
		public ProxyTypes ProxyType {
			get {
				try {
					return (ProxyTypes) obj.o();
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.c((int) value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue("")]
		public string RequestHeaders {
			get {
				try {
					return obj.k();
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

		[DefaultValue("")]
		public string ResponseBody {
			get {
				try {
					return obj.r();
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

		[DefaultValue("")]
		public string ResponseHeaders {
			get {
				try {
					return obj.n();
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

		[DefaultValue(false)]
		public bool UseIPv6 {
			get {
				try {
					return obj.p();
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

		[DefaultValue(false)]
		public bool UseProxy {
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

		[DefaultValue("")]
		public string Username {
			get {
				try {
					return obj.f();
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
		/// After this call obj is null: GetDescriptiveProps then returns an empty array and
		/// GetShouldSerialize returns false, because a null reference fails the is test.
		/// </summary>
		public void Dispose() {
			if (obj != null)
				if (obj != null)
					((System.IDisposable) obj).Dispose();
			obj = null;
		}

		public object Clone() {
			return new ProxySettings((sbx200ae) obj.ex());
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
