using System;
using System.ComponentModel;
using System.Text;

namespace nsoftware.SecureBlackbox {
	/// <summary>An object (interface) for OCSP (RFC 2560) responses in CMS/PKCS#7 messages.</summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeQuality", "CA1710:Identifiers should have correct suffix", Justification = "Class name carried over from componentized version")]
	public class OCSPResponse : System.ICloneable, IDisposable, IDescribable {
		private OCSPResponseObject obj;
		/// <summary>Creates a new instance of OCSPResponse.</summary>
		public OCSPResponse(byte[] bytes, int startIndex, int count) {
			// The array is copied before it is handed on, so later changes to the caller's array
			// do not reach the response. The start index and count still apply to the copy. A null
			// array is passed through unchanged.
			try { obj = new OCSPResponseObject(
				bytes != null ? (byte[])bytes.Clone() : null, startIndex, count); } catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
		/// <summary>Creates a new instance of OCSPResponse.</summary>
		public OCSPResponse(string location) {
			try { obj = new OCSPResponseObject(location); } catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
		/// <summary>Creates a new instance of OCSPResponse.</summary>
		public OCSPResponse(System.IO.Stream stream) {
			try { obj = new OCSPResponseObject(stream); } catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
		/// <summary>Creates a new instance of OCSPResponse.</summary>
		public OCSPResponse() {
			obj = new OCSPResponseObject();
		}

		/// <summary>
		/// The given object is wrapped as is, and Unwrap returns that same instance.
		/// </summary>
		internal OCSPResponse(OCSPResponseObject obj) { this.obj = obj; }
		internal OCSPResponseObject Unwrap() { return obj; }

		/// <summary>Raw contents of the response.</summary>
		public byte[] Bytes {
			// Library exceptions are rethrown as SecureBlackboxException, here and in every
			// getter, so callers catch one public type.
			get { try { return obj.GetBytes(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}
		/// <summary>Number of entries in the response.</summary>
		[DefaultValue(0)]
		public int EntryCount {
			get { try { return obj.GetEntryCount(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}
		/// <summary>Certificate of request issuer (CA).</summary>
		[DefaultValue("")]
		public string Issuer {
			get { try { return obj.GetIssuer(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}
		/// <summary>Distinguished name of request issuer (CA).</summary>
		[DefaultValue("")]
		public string IssuerRDN {
			get { try { return obj.GetIssuerRDN(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}
		/// <summary>Specifies the location (URL) of the request.</summary>
		[DefaultValue("")]
		public string Location {
			get { try { return obj.GetLocation(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}
		/// <summary>Time when the response was produced.</summary>
		[DefaultValue("")]
		public string ProducedAt {
			get { try { return obj.GetProducedAt(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		///<summary>Cleans up the class.</summary>
		public void Dispose() {
			if (obj != null && obj is IDisposable) { ((IDisposable)obj).Dispose(); }
			// Clearing the field lets Dispose run more than once, because a later call finds it
			// null and does nothing.
			this.obj = null;
		}

		public object Clone() {
			// The copy comes from the wrapped object's own clone and is wrapped without a second
			// copy, so the two instances share no wrapped object.
			return new OCSPResponse((OCSPResponseObject)obj.CloneObject());
		}

		/// <summary>This method is intended for use by IDE's. Do not use.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "get")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")] // "object" refers to 'obj' not "System.Object"
		public string[] GetDescriptiveProps() {
			// If the wrapped object cannot describe itself, an empty array is returned, never
			// null.
			if ((object)obj is IDescribable) { return ((IDescribable)(object)obj).GetDescriptiveProps(); }
			return new string[0];
		}

		/// <summary>This method is intended for use by IDE's. Do not use.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "get")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")] // "object" refers to 'obj' not "System.Object"
		public bool GetShouldSerialize() {
			return (object)obj is IDescribable && ((IDescribable)(object)obj).GetShouldSerialize();
		}
	}
}
