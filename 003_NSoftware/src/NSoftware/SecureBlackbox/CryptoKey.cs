#region Using Directives

using System;
using System.ComponentModel;


#endregion

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The CryptoKey type represents a generic cryptographic key.
	/// 
	/// <p>A cryptographic key can be a public key, a private key or a symmetric key.
	/// Typically certificates are built around public keys, certificate queries use
	/// cryptographic keys as their source and destination, CMS messages are encrypted
	/// using one or a multitude of keys, etc. This type can be used to manage
	/// cryptographic keys for many most common algorithms.</p>
	/// </summary>
	public class CryptoKey : System.ICloneable, System.IDisposable, sbx200hk {
		/// <summary>
		/// Owned by this wrapper: Dispose disposes it and clears the field. The internal
		/// constructor takes over the passed object without copying it.
		/// </summary>
		private sbx200.sbx200bf obj;

		internal CryptoKey(sbx200.sbx200bf obj) {
			this.obj = obj;
		}
		
		public CryptoKey() {
			// There is no try/catch here, so an engine exception from this constructor reaches the
			// caller as it is.
			obj = new sbx200.sbx200bf();
		}
		
		internal sbx200.sbx200bf Unwrap() {
			return obj;
		}
		
		[DefaultValue("")]
		public string Algorithm {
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
					// The name is passed on unchecked; a rejection by the engine surfaces as
					// SecureBlackboxException.
					obj.a(value);
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[DefaultValue(0)]
		public int Bits {
			get
			{
				try {
					// Read-only: the value comes from the engine and cannot be set through this
					// wrapper.
					return obj.j();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[DefaultValue(false)]
		public bool Exportable {
			get
			{
				try {
					return obj.o();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		public byte[] ID {
			get
			{
				try {
					return (byte[])obj.e();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try {
					// Each byte-array setter (ID, IV, Nonce, Subject) clones its argument, so the
					// caller may reuse its buffer; null passes through uncloned.
					obj.a((byte[])(value != null ? (byte[])value.Clone() : null));
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		public byte[] IV {
			get
			{
				try {
					return (byte[])obj.r();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try {
					obj.c((byte[])(value != null ? (byte[])value.Clone() : null));
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		public byte[] Key {
			get
			{
				try {
					// Key has no setter here, and the getter returns the engine's array without
					// copying it here.
					return (byte[])obj.p();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		public byte[] Nonce {
			get
			{
				try {
					return (byte[])obj.s();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try {
					obj.d((byte[])(value != null ? (byte[])value.Clone() : null));
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[DefaultValue(false)]
		public bool Private {
			get
			{
				try {
					// Private, Public and Symmetric are read-only flags reported by the engine;
					// this wrapper does not keep them mutually exclusive.
					return obj.m();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[DefaultValue(false)]
		public bool Public {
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
		
		public byte[] Subject {
			get
			{
				try {
					return (byte[])obj.f();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try {
					obj.b((byte[])(value != null ? (byte[])value.Clone() : null));
				}
				catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[DefaultValue(false)]
		public bool Symmetric {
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
		
		[DefaultValue(false)]
		public bool Valid {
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
			// After this, property access throws NullReferenceException rather than
			// SecureBlackboxException, since only sbx200n is converted.
			obj = null;
		}
		
		/// <summary>
		/// Makes a duplicate copy of the component instance.
		/// </summary>
		/// <returns>A copy of the component object.</returns>
		public object Clone() {
			// The new wrapper takes ownership of the object from ex(). This throws
			// NullReferenceException after Dispose.
			return new CryptoKey((sbx200.sbx200bf)obj.ex());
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
