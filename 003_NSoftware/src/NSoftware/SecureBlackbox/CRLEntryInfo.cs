#region Using Directives

using System;
using System.ComponentModel;
using System.Collections.Generic;


#endregion

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The CRLEntryInfo type represents a Certificate Revocation List entry.
	/// 
	/// <p>A list of revoked certificates holds information about credentials revoked before
	/// their scheduled expiration time. Each entry of a list of revoked certificates represents
	/// a separate revoked certificate and contains information on the revocation reason and
	/// revocation time.</p>
	/// 
	/// @see nsoftware.SecureBlackbox.CRL
	/// </summary>
	public class CRLEntryInfo : System.ICloneable, System.IDisposable, sbx200hk {
		/// <summary>
		/// Only the internal constructor exists, so instances come from library code wrapping an
		/// existing entry. The wrapper owns obj, and Dispose disposes it.
		/// </summary>
		private sbx200bc obj;

		internal CRLEntryInfo(sbx200bc obj) {
			this.obj = obj;
		}
		
		internal sbx200bc Unwrap() {
			return obj;
		}
		
		[DefaultValue(CertStatuses.csUnknown)]
		public CertStatuses CertStatus {
			get
			{
				try {
					// The engine's integer is cast without a range check, so a value outside
					// CertStatuses comes back as an undefined enum value.
					return (CertStatuses)(obj.c());
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try {
					// Sends the enum's underlying integer; undefined enum values are not rejected
					// here.
					obj.a((int)value);
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[DefaultValue("")]
		public string RevocationDate {
			get
			{
				try {
					return obj.g();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try {
					// The string is passed on unchanged, including null or empty; no format check
					// is done here.
					obj.c(value);
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[DefaultValue(0)]
		public int RevocationReason {
			get
			{
				try {
					return obj.h();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try {
					// No range check is done here; the integer is passed through as given.
					obj.b(value);
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		public byte[] SerialNumber {
			get
			{
				try {
					return (byte[])obj.j();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try {
					// Cloned so later edits to the caller's array do not change the entry; null
					// passes through.
					obj.a((byte[])(value != null ? (byte[])value.Clone() : null));
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
		/// Disposes of the component.
		/// </summary>
		public void Dispose() {
			if (obj != null && obj != null)
			{
				((IDisposable)obj).Dispose();
			}
			// Clearing the field makes repeated Dispose calls harmless; the Get methods then
			// return an empty array and false.
			obj = null;
		}
		
		/// <summary>
		/// Makes a duplicate copy of the component instance.
		/// </summary>
		/// <returns>A copy of the component object.</returns>
		public object Clone() {
			return new CRLEntryInfo((sbx200bc)obj.ex());
		}
		
		/// <summary>
		/// Returns the names of the props in the instance.
		/// </summary>
		/// <returns>A string array of props.</returns>
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is sbx200hk)
				return ((sbx200hk)obj).GetDescriptiveProps();
			return new string[0];
		}

		/// <summary>
		/// Generic way for mapping engine to understand if property shold be serialized.
		/// </summary>
		/// <returns>True in case property should be serialized.</returns>
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if (obj is sbx200hk)
				return ((sbx200hk)obj).GetShouldSerialize();
			return false;
		}
	}
}
