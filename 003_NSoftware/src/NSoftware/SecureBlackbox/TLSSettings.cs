/*
 * Wraps a sbx200ag object and exposes its settings as typed public properties of bool, string, int
 * and enum types. Each accessor forwards to one member of the inner object inside a try block and
 * turns an sbx200n into the library's public exception. Values are neither checked nor converted
 * here beyond casts between enums and ints. The wrapper owns the inner object from construction
 * until Dispose. Clone yields a new wrapper around what ex returns, and the two editor-hidden
 * methods defer to the inner object when it implements sbx200hk.
 */
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class TLSSettings : System.ICloneable, System.IDisposable, sbx200hk {
		private sbx200ag obj;

		public TLSSettings() {
			obj = new sbx200ag();
		}

		/// <summary>
		/// Wraps an inner object made elsewhere; the reference is stored as is and will be disposed
		/// by this wrapper.
		/// </summary>
		internal TLSSettings(sbx200ag obj) {
			this.obj = obj;
		}

		internal sbx200ag Unwrap() {
			return obj;
		}

		/// <summary>
		/// AutoValidateCertificates is the only property here whose designer default is true; the
		/// attribute does not set that value on the inner object.
		/// </summary>
		[DefaultValue(true)]
		public bool AutoValidateCertificates {
			get {
				try {
					return obj.t();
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
		/// All four enum properties cross as ints, each through its own overload: a(int), d(int),
		/// f(int) and e(int). Their getters c, r, u and s cast the returned int back without
		/// checking it.
		/// </summary>
		[DefaultValue(SecureTransportPredefinedConfigurations.stpcDefault)]
		public SecureTransportPredefinedConfigurations BaseConfiguration {
			get {
				try {
					return (SecureTransportPredefinedConfigurations) obj.c();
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

		[DefaultValue("")]
		public string Ciphersuites {
			get {
				try {
					return obj.f();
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
		public string ECCurves {
			get {
				try {
					return obj.o();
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

		/// <summary>
		/// Bool, string and int setters share names: b(bool) here, b(string) for PreSharedIdentity
		/// and b(int) for Versions. Overload resolution on the argument type picks the member, so
		/// retyping a property silently retargets its setter.
		/// </summary>
		[DefaultValue(false)]
		public bool ForceResumeIfDestinationChanges {
			get {
				try {
					return obj.h();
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

		[DefaultValue("")]
		public string PreSharedIdentity {
			get {
				try {
					return obj.j();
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
		/// The key text goes straight to c(string) and comes back from k; it is not trimmed,
		/// validated or cleared here.
		/// </summary>
		[DefaultValue("")]
		public string PreSharedKey {
			get {
				try {
					return obj.k();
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
		public string PreSharedKeyCiphersuite {
			get {
				try {
					return obj.m();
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

		[DefaultValue(RenegotiationAttackPreventionModes.crapmCompatible)]
		public RenegotiationAttackPreventionModes RenegotiationAttackPreventionMode {
			get {
				try {
					return (RenegotiationAttackPreventionModes) obj.r();
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.d((int) value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue(RevocationCheckKinds.crcAuto)]
		public RevocationCheckKinds RevocationCheck {
			get {
				try {
					return (RevocationCheckKinds) obj.u();
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.f((int) value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// SSLOptions and Versions both carry a designer default of 16 and are plain ints, so any
		/// value, including combinations or negatives, is passed to c or b unchecked here.
		/// </summary>
		[DefaultValue(16)]
		public int SSLOptions {
			get {
				try {
					return obj.p();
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

		[DefaultValue(SSLModes.smDefault)]
		public SSLModes TLSMode {
			get {
				try {
					return (SSLModes) obj.s();
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.e((int) value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue(false)]
		public bool UseExtendedMasterSecret {
			get {
				try {
					return obj.n();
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

		[DefaultValue(false)]
		public bool UseSessionResumption {
			get {
				try {
					return obj.g();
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

		[DefaultValue(16)]
		public int Versions {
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
		/// Clearing the field makes later GetDescriptiveProps calls return an empty array and
		/// GetShouldSerialize return false. Property access and Clone dereference obj, so they need
		/// an undisposed wrapper.
		/// </summary>
		public void Dispose() {
			if (obj != null)
				if (obj != null)
					((System.IDisposable) obj).Dispose();
			obj = null;
		}

		public object Clone() {
			return new TLSSettings((sbx200ag) obj.ex());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if ((object) obj is sbx200hk)
				return ((sbx200hk) (object) obj).GetDescriptiveProps();
			return new string[0];
		}

		/// <summary>
		/// The &amp;&amp; short-circuits, so GetShouldSerialize on the inner object is called only
		/// when the inner object implements sbx200hk; otherwise the result is false.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return (object) obj is sbx200hk && ((sbx200hk) (object) obj).GetShouldSerialize();
		}
	}
}
