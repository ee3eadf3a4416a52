/*
 * Holds a name/value string pair inside a wrapped StringNameValuePairImpl, forwarding every
 * property get and set to it and turning its InternalException into SecureBlackboxException.
 * Instances can be built empty, from a name and a value, or internally around an existing impl,
 * which Unwrap later hands back unchanged.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class StringNameValuePair : ICloneable, IDisposable, IDescriptive {
		private StringNameValuePairImpl obj;

		public StringNameValuePair(string name, string value) {
			obj = new StringNameValuePairImpl(name, value);
		}

		public StringNameValuePair() {
			obj = new StringNameValuePairImpl();
		}

		internal StringNameValuePair(StringNameValuePairImpl obj) {
			this.obj = obj;
		}

		internal StringNameValuePairImpl Unwrap() {
			return obj;
		}

		[DefaultValue("")]
		public string Name {
			get {
				try { return obj.GetName(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try { obj.SetName(value); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		[DefaultValue("")]
		public string Value {
			get {
				try { return obj.GetValue(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try { obj.SetValue(value); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		public void Dispose() {
			if (obj != null) {
				if (obj != null) ((IDisposable)obj).Dispose();
			}
			obj = null;
		}

		public object Clone() {
			// Builds a new wrapper around the impl's Duplicate result rather than sharing this
			// wrapper's obj.
			return new StringNameValuePair((StringNameValuePairImpl)obj.Duplicate());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is IDescriptive) return ((IDescriptive)obj).GetDescriptiveProps();
			// If the impl does not implement IDescriptive, an empty array is returned instead of
			// null, and GetShouldSerialize reports false.
			return new string[]{};
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return (obj is IDescriptive) && ((IDescriptive)obj).GetShouldSerialize();
		}

	}
}
