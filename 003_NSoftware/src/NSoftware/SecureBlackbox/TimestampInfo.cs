/*
 * Presents read-only details of one timestamp by forwarding each property read to a private
 * TimestampInfoImpl and turning any SecureBlackboxInternalException it throws into a
 * SecureBlackboxException. The public constructor creates a fresh Impl, while the internal one
 * adopts an existing Impl that Unwrap exposes again. Dispose releases and clears the Impl, after
 * which property reads and Clone dereference null.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class TimestampInfo : ICloneable, IDisposable, IDescriptiveObject
	{
		/// <summary>
		/// Null after Dispose; the descriptive methods still work then because an is-check on null
		/// is false.
		/// </summary>
		private TimestampInfoImpl obj;

		public TimestampInfo() {
			obj = new TimestampInfoImpl();
		}

		/// <summary>
		/// Takes the given Impl without copying it, so the caller and this wrapper share it.
		/// </summary>
		internal TimestampInfo(TimestampInfoImpl obj) {
			this.obj = obj;
		}

		internal TimestampInfoImpl Unwrap() { return obj; }

		/// <summary>
		/// Attribute metadata for designers only; the getter returns the Impl's value unchanged.
		/// </summary>
		[DefaultValue(0)]
		public long Accuracy {
			get {
				try {
					return obj.GetAccuracy();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		public byte[] Bytes {
			get {
				try {
					return obj.GetBytes();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue(0)]
		public int ChainValidationDetails {
			get {
				try {
					return obj.GetChainValidationDetails();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue(ChainValidities.cvtValid)]
		public ChainValidities ChainValidationResult {
			get {
				try {
					return ((ChainValidities)obj.GetChainValidationResult());
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string HashAlgorithm {
			get {
				try {
					return obj.GetHashAlgorithm();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		public byte[] SerialNumber {
			get {
				try {
					return obj.GetSerialNumber();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string Time {
			get {
				try {
					return obj.GetTime();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// Unchecked enum cast: an Impl value outside TimestampTypes comes through as a bare
		/// number.
		/// </summary>
		[DefaultValue(TimestampTypes.tstUnknown)]
		public TimestampTypes TimestampType {
			get {
				try {
					return ((TimestampTypes)obj.GetTimestampType());
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string TSAName {
			get {
				try {
					return obj.GetTSAName();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string ValidationLog {
			get {
				try {
					return obj.GetValidationLog();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue(SignatureValidities.svtValid)]
		public SignatureValidities ValidationResult {
			get {
				try {
					return ((SignatureValidities)obj.GetValidationResult());
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		public void Dispose() {
			// Releases the Impl only if present, so calling Dispose twice has nothing left to
			// release the second time.
			if ((obj != null) && (obj != null))
				((IDisposable)obj).Dispose();
			obj = null;
		}

		public object Clone() {
			// The cast throws InvalidCastException if CloneObject returns something other than a
			// TimestampInfoImpl.
			return new TimestampInfo((TimestampInfoImpl)obj.CloneObject());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// Returns an empty array when the Impl lacks IDescriptiveObject or has been cleared.
			if (obj is IDescriptiveObject)
				return ((IDescriptiveObject)obj).GetDescriptiveProps();
			else
				return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return ((obj is IDescriptiveObject) && (((IDescriptiveObject)obj).GetShouldSerialize()));
		}
	}
}
