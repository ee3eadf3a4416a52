/*
 * Wraps a core SSH client entry object and exposes its connection details as read-only properties:
 * address, port, key and algorithm choices for each direction, byte counters and close reason.
 * Each getter hands the call straight to the wrapped core and rewraps any
 * SecureBlackboxCoreException as a SecureBlackboxException, so callers only ever see the public
 * exception type. Dispose releases the core and clears the reference, and Clone builds a new
 * wrapper around a core copy. The descriptive-object members pass through to the core when it
 * supports that interface.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;

	public class SSHClientEntry : ICloneable, IDisposable, IDescriptiveObject {

		/// <summary>
		/// The single core instance behind every property. It is set by a constructor and set to
		/// null by Dispose; after that, any getter or Clone dereferences null and throws
		/// NullReferenceException.
		/// </summary>
		private SSHClientEntryCore obj;


		//constructor

		public SSHClientEntry() {
			// Starts with a fresh core object, so every property reads whatever the core reports
			// as its initial state.
			obj = new SSHClientEntryCore();
		}

		/// <summary>
		/// Wraps an existing core without copying it, so this wrapper and whoever else holds that
		/// core share its state, and disposing this wrapper disposes the shared core too.
		/// </summary>
		internal SSHClientEntry(SSHClientEntryCore obj) {
			this.obj = obj;
		}

		/// <summary>
		/// Hands back the same core instance, not a copy, so internal code can pass it to other
		/// core calls; it returns null once Dispose has run.
		/// </summary>
		internal SSHClientEntryCore Unwrap() {
			return obj;
		}

		/// <summary>
		/// DefaultValue only tells designers and serializers what counts as the default; it does
		/// not set the value, which always comes from the core. The catch converts only
		/// SecureBlackboxCoreException, and any other exception type passes through unchanged.
		/// </summary>
		[DefaultValue("")]
		public string Address {
			get {
				try {
					return obj.GetAddress();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string ClientKeyAlgorithm {
			get {
				try {
					return obj.GetClientKeyAlgorithm();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue(0)]
		public int ClientKeyBits {
			get {
				try {
					return obj.GetClientKeyBits();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string ClientKeyFingerprint {
			get {
				try {
					return obj.GetClientKeyFingerprint();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string ClientSoftwareName {
			get {
				try {
					return obj.GetClientSoftwareName();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string CloseReason {
			get {
				try {
					return obj.GetCloseReason();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string CompressionAlgorithmInbound {
			get {
				try {
					return obj.GetCompressionAlgorithmInbound();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string CompressionAlgorithmOutbound {
			get {
				try {
					return obj.GetCompressionAlgorithmOutbound();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string EncryptionAlgorithmInbound {
			get {
				try {
					return obj.GetEncryptionAlgorithmInbound();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string EncryptionAlgorithmOutbound {
			get {
				try {
					return obj.GetEncryptionAlgorithmOutbound();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// Unlike the other numeric properties, which are marked with a default of 0, ID is marked
		/// with -1, and Version further down is marked with 2.
		/// </summary>
		[DefaultValue(-1)]
		public long ID {
			get {
				try {
					return obj.GetID();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue(0)]
		public int InboundEncryptionKeyBits {
			get {
				try {
					return obj.GetInboundEncryptionKeyBits();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string KexAlgorithm {
			get {
				try {
					return obj.GetKexAlgorithm();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue(0)]
		public int KexBits {
			get {
				try {
					return obj.GetKexBits();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string KexLines {
			get {
				try {
					return obj.GetKexLines();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string MacAlgorithmInbound {
			get {
				try {
					return obj.GetMacAlgorithmInbound();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string MacAlgorithmOutbound {
			get {
				try {
					return obj.GetMacAlgorithmOutbound();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue(0)]
		public int OutboundEncryptionKeyBits {
			get {
				try {
					return obj.GetOutboundEncryptionKeyBits();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue(0)]
		public int Port {
			get {
				try {
					return obj.GetPort();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string PublicKeyAlgorithm {
			get {
				try {
					return obj.GetPublicKeyAlgorithm();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue(0)]
		public int ServerKeyBits {
			get {
				try {
					return obj.GetServerKeyBits();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string ServerKeyFingerprint {
			get {
				try {
					return obj.GetServerKeyFingerprint();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue(0)]
		public long TotalBytesReceived {
			get {
				try {
					return obj.GetTotalBytesReceived();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue(0)]
		public long TotalBytesSent {
			get {
				try {
					return obj.GetTotalBytesSent();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue(2)]
		public int Version {
			get {
				try {
					return obj.GetVersion();
				}
				catch(SecureBlackboxCoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Disposes the core only while a reference is held, then clears the field, so a second
		/// call does nothing.
		/// </summary>
		public void Dispose() {
			if(obj != null && obj != null)
				((IDisposable)obj).Dispose();
			obj = null;
		}

		public Object Clone() {
			// CloneCore produces the new core, and the internal constructor wraps it, so the clone
			// and the original never share a core object.
			return (new SSHClientEntry((SSHClientEntryCore)obj.CloneCore()));
		}

		/// <summary>
		/// Hidden from code completion by EditorBrowsable but still public.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// Casting through object lets the type test compile no matter how the core type is
			// declared. A core that lacks the interface gives an empty array rather than null.
			if ((object)obj is IDescriptiveObject)
				return ((IDescriptiveObject)(object)obj).GetDescriptiveProps();
			return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// The && stops early, so a core without the interface yields false and no cast is
			// attempted.
			return ((object)obj is IDescriptiveObject) && ((IDescriptiveObject)(object)obj).GetShouldSerialize();
		}

	}

}
