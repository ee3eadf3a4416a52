using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Information about a user account used by the server.
	/// </summary>
	public class UserAccount : ICloneable, IDisposable, IDescriptive {
		/// <summary>
		/// Set to null by Dispose. After that every property accessor and Clone throw
		/// NullReferenceException, while GetDescriptiveProps and GetShouldSerialize still return
		/// empty or false.
		/// </summary>
		private UserAccountImpl obj;

		public UserAccount() {
			obj = new UserAccountImpl();
		}

		/// <summary>
		/// Wraps the given instance without copying it, so this wrapper and the caller share one
		/// object and Dispose here disposes it for both.
		/// </summary>
		internal UserAccount(UserAccountImpl obj) {
			this.obj = obj;
		}

		/// <summary>
		/// Returns the live wrapped instance, not a copy. It is null once Dispose has run.
		/// </summary>
		internal UserAccountImpl Unwrap() {
			return obj;
		}

		/// <summary>
		/// Associated authentication data.
		/// </summary>
		public byte[] AssociatedData {
			get {
				// Every accessor rethrows InternalException as SecureBlackboxException, so callers
				// only need to catch the public type.
				try { return obj.GetAssociatedData(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				// The incoming array is cloned so that later edits by the caller do not change
				// what is stored. Null is passed through as null.
				try { obj.SetAssociatedData(value != null ? (byte[])value.Clone() : null); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// Defines the virtual filesystem folder the user will see.
		/// </summary>
		[DefaultValue("")]
		public string BasePath {
			get {
				try { return obj.GetBasePath(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try { obj.SetBasePath(value); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// A certificate associated with the user. This certificate can be used as the user's identity during public key-based authentication.
		/// </summary>
		public byte[] Cert {
			get {
				try { return obj.GetCert(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				// Cloned for the same reason as in AssociatedData.
				try { obj.SetCert(value != null ? (byte[])value.Clone() : null); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// Arbitrary data that can be associated with the user account.
		/// </summary>
		[DefaultValue("")]
		public string Data {
			get {
				try { return obj.GetData(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try { obj.SetData(value); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// Hash algorithm used for hash-based OTP codes.
		/// </summary>
		[DefaultValue("")]
		public string HashAlgorithm {
			get {
				try { return obj.GetHashAlgorithm(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try { obj.SetHashAlgorithm(value); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// Maximum download throughput, in bytes per second, for this user.
		/// </summary>
		[DefaultValue(0)]
		public int IncomingSpeedLimit {
			get {
				try { return obj.GetIncomingSpeedLimit(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try { obj.SetIncomingSpeedLimit(value); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// OTP algorithm used to calculate this user's one-time password.
		/// </summary>
		[DefaultValue(OTPAlgorithms.oaNone)]
		public OTPAlgorithms OtpAlgorithm {
			get {
				// The cast is unchecked. An int with no matching OTPAlgorithms member comes back
				// as that raw number rather than failing here.
				try { return (OTPAlgorithms)obj.GetOtpAlgorithm(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try { obj.SetOtpAlgorithm((int)value); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// The OTP value.
		/// </summary>
		[DefaultValue(0)]
		public int OtpValue {
			get {
				try { return obj.GetOtpValue(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try { obj.SetOtpValue(value); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// Maximum upload speed, in bytes per second, for this user.
		/// </summary>
		[DefaultValue(0)]
		public int OutgoingSpeedLimit {
			get {
				try { return obj.GetOutgoingSpeedLimit(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try { obj.SetOutgoingSpeedLimit(value); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// User's password.
		/// </summary>
		[DefaultValue("")]
		public string Password {
			get {
				try { return obj.GetPassword(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try { obj.SetPassword(value); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// Length of the OTP value.
		/// </summary>
		[DefaultValue(0)]
		public int PasswordLen {
			get {
				try { return obj.GetPasswordLen(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try { obj.SetPasswordLen(value); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// Shared secret to be used for time/sequence-based OTP generation.
		/// </summary>
		public byte[] SharedSecret {
			get {
				try { return obj.GetSharedSecret(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				// Cloned for the same reason as in AssociatedData.
				try { obj.SetSharedSecret(value != null ? (byte[])value.Clone() : null); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// User's key to use for public key-based authentication.
		/// </summary>
		public byte[] SSHKey {
			get {
				try { return obj.GetSSHKey(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				// Cloned for the same reason as in AssociatedData.
				try { obj.SetSSHKey(value != null ? (byte[])value.Clone() : null); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// Username.
		/// </summary>
		[DefaultValue("")]
		public string Username {
			get {
				try { return obj.GetUsername(); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try { obj.SetUsername(value); }
				catch(InternalException e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// A second call does nothing more, because obj is already null.
		/// </summary>
		public void Dispose() {
			if (obj != null) {
				if (obj != null) ((IDisposable)obj).Dispose();
			}
			obj = null;
		}

		/// <summary>
		/// Wraps whatever Duplicate returns. On a disposed instance this throws
		/// NullReferenceException.
		/// </summary>
		public object Clone() {
			return new UserAccount((UserAccountImpl)obj.Duplicate());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// Also returns an empty array after Dispose, because a null obj fails the is test.
			if (obj is IDescriptive) return ((IDescriptive)obj).GetDescriptiveProps();
			return new string[]{};
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// False both when obj is null and when it does not implement IDescriptive.
			return (obj is IDescriptive) && ((IDescriptive)obj).GetShouldSerialize();
		}

	}
}
