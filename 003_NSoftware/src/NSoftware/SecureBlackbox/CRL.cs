#region Using Directives
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.IO;

#endregion

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The CRL type represents a Certificate Revocation List.
	/// 
	/// <p>A list of revoked certificates is a means of advertising about the certificates
	/// that became invalid even though they haven't expired yet. They can expire, be
	/// superseded by the owner, or be revoked by the issuer.</p>
	/// 
	/// <p>Certificate authorities create and publish the list of revoked certificate. While
	/// the overall idea is simple, several organizational details must be taken into
	/// consideration. First, these lists can be quite long and increase as the number of
	/// certificates is growing. Second, the certificate lists can be requested very often
	/// and each request implies traversing the entire list that causes a performance drag.
	/// A mechanism employed to reduce the amount of information transferred by the
	/// certificate lists is to split them into chunks by some criteria: issuer, country,
	/// etc. A particular certificate list authority is usually published in the CDP
	/// extension of each issued certificate that links it to the resulting list.</p>
	/// 
	/// <p>Another approach to solving the revocation flaw is the OCSP protocol. This
	/// protocol defines a simple mechanism for interactive request-response validation
	/// of individual certificates.</p>
	/// </summary>
	public class CRL : System.ICloneable, System.IDisposable, sbx200hk {
		/// <summary>
		/// Owned by this wrapper: Dispose disposes it and clears the field. After that, property
		/// access and Clone throw NullReferenceException, while the two Get methods return empty
		/// results.
		/// </summary>
		private sbx200bb obj;

		public CRL(byte[] bytes, int startIndex, int count) {
			try
			{
				// The array is cloned before hand-off, so later changes to the caller's array do
				// not reach the list. Null is passed on as null, and startIndex and count are not
				// checked here.
				obj = new sbx200bb(bytes != null ? (byte[])bytes.Clone() : null, startIndex, count);
			}
			catch (sbx200n e)
			{
				// Only sbx200n is converted into SecureBlackboxException; any other exception type
				// passes through unchanged.
				throw new SecureBlackboxException(e);
			}
		}
		
		public CRL(string location) {
			try
			{
				obj = new sbx200bb(location);
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
		}
		
		public CRL(Stream stream) {
			try
			{
				obj = new sbx200bb(stream);
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
		}
		
		public CRL() {
			// There is no try/catch here, so an engine exception from this constructor reaches the
			// caller as it is.
			obj = new sbx200bb();
		}

		/// <summary>
		/// Takes over obj without copying it; disposing this wrapper disposes obj.
		/// </summary>
		internal CRL(sbx200bb obj) {
			this.obj = obj;
		}
		
		/// <summary>
		/// Returns the live inner object, which is disposed when this wrapper is.
		/// </summary>
		internal sbx200bb Unwrap() {
			return obj;
		}
		
		public byte[] Bytes {
			get
			{
				try {
					// The array is returned as the engine gives it; no copy is made here.
					return (byte[])obj.e();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		public byte[] CAKeyID {
			get
			{
				try {
					return (byte[])obj.o();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try {
					// The value is cloned, so the caller can reuse its array afterwards; null
					// passes through.
					obj.a((byte[])(value != null ? (byte[])value.Clone() : null));
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[DefaultValue(0)]
		public int EntryCount {
			get
			{
				try {
					return obj.k();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[DefaultValue("")]
		public string Issuer {
			get
			{
				try {
					return obj.g();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[DefaultValue("")]
		public string IssuerRDN {
			get
			{
				try {
					return obj.f();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[DefaultValue("")]
		public string Location {
			get
			{
				try {
					return obj.c();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[DefaultValue("")]
		public string NextUpdate {
			get
			{
				try {
					return obj.j();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[DefaultValue("0")]
		public string SigAlgorithm {
			get
			{
				try {
					return obj.n();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		public byte[] TBS {
			get
			{
				try {
					return (byte[])obj.m();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[DefaultValue("")]
		public string ThisUpdate {
			get
			{
				try {
					return obj.h();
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
			// Clearing the field makes a second Dispose call a no-op.
			obj = null;
		}
		
		/// <summary>
		/// Makes a duplicate copy of the component instance.
		/// </summary>
		/// <returns>A copy of the component object.</returns>
		public object Clone() {
			// The new wrapper owns the object returned by ex() and disposes it in its own Dispose.
			return new CRL((sbx200bb)obj.ex());
		}
		
		/// <summary>
		/// Returns the names of the props in the instance.
		/// </summary>
		/// <returns>A string array of props.</returns>
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// After Dispose obj is null, so the type test fails and an empty array is returned
			// instead of throwing.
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
			// Likewise returns false after Dispose instead of throwing.
			if (obj is sbx200hk)
				return ((sbx200hk)obj).GetShouldSerialize();
			return false;
		}
	}
}
