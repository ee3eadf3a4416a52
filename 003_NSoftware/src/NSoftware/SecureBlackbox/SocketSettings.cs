/*
 * Wraps a sbx200af object and maps each of its settings onto a typed public property. Getters and
 * setters are thin: each makes one call on the inner object, with sbx200n turned into the
 * library's public exception. Nothing is validated on this side, so a negative integer reaches the
 * inner object unchanged. The class owns the inner object and releases it in Dispose. The
 * editor-hidden methods report what the inner object reports, or an empty array and false when it
 * lacks sbx200hk or has been released.
 */
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class SocketSettings : System.ICloneable, System.IDisposable, sbx200hk {
		private sbx200af obj;

		public SocketSettings() {
			obj = new sbx200af();
		}

		/// <summary>
		/// Stores the given object by reference; this wrapper then disposes it, so the caller must
		/// not keep using it afterwards.
		/// </summary>
		internal SocketSettings(sbx200af obj) {
			this.obj = obj;
		}

		internal sbx200af Unwrap() {
			return obj;
		}

		/// <summary>
		/// The getter does not check the int from p against DNSResolveModes, so an unnamed value
		/// comes back as a bare number cast to the enum.
		/// </summary>
		[DefaultValue(DNSResolveModes.dmAuto)]
		public DNSResolveModes DNSMode {
			get {
				try {
					return (DNSResolveModes) obj.p();
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.i((int) value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue(0)]
		public int DNSPort {
			get {
				try {
					return obj.k();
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

		[DefaultValue(0)]
		public int DNSQueryTimeout {
			get {
				try {
					return obj.n();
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
		public string DNSServers {
			get {
				try {
					return obj.m();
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

		[DefaultValue(0)]
		public int DNSTotalTimeout {
			get {
				try {
					return obj.o();
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.g(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue(0)]
		public int IncomingSpeedLimit {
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

		[DefaultValue("")]
		public string LocalAddress {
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

		[DefaultValue(0)]
		public int LocalPort {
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

		[DefaultValue(0)]
		public int OutgoingSpeedLimit {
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
		/// Timeout's designer default is 60000, whereas every other integer property here defaults
		/// to 0. Timeout, UseIPv6 and LocalAddress share the name a across int, bool and string
		/// overloads.
		/// </summary>
		[DefaultValue(60000)]
		public int Timeout {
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

		[DefaultValue(false)]
		public bool UseIPv6 {
			get {
				try {
					return obj.j();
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

		public void Dispose() {
			if (obj != null)
				if (obj != null)
					((System.IDisposable) obj).Dispose();
			obj = null;
		}

		/// <summary>
		/// Clone dereferences obj directly, so unlike the two hidden methods it needs a wrapper
		/// that has not been disposed.
		/// </summary>
		public object Clone() {
			return new SocketSettings((sbx200af) obj.ex());
		}

		/// <summary>
		/// Casting through object lets the is test run at run time whatever the static type of obj,
		/// and when the test fails an empty array, never null, is returned.
		/// </summary>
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
