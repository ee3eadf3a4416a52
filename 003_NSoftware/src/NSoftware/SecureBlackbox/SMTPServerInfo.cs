/*
 * Exposes read-only SMTP server capability flags and limits by forwarding each property read to a
 * wrapped SMTPServerInfoCore object. Every getter calls the core and turns any SBInternalException
 * into a public SecureBlackboxException, while other exceptions pass through unchanged. Dispose
 * releases the core and nulls the reference. Clone and the descriptive-property members also work
 * through the core.
 */
using System;
namespace nsoftware.SecureBlackbox {
	public class SMTPServerInfo : System.ICloneable, System.IDisposable, IDescriptiveObject {
	/// <summary>
	/// Set only by the internal constructor and cleared by Dispose, so no member should be used
	/// after disposal.
	/// </summary>
	private SMTPServerInfoCore obj;
	internal SMTPServerInfo(SMTPServerInfoCore obj) {
		this.obj = obj;
	}
	/// <summary>
	/// Returns the same core instance, not a copy, so disposing this wrapper also disposes what
	/// internal callers receive.
	/// </summary>
	internal SMTPServerInfoCore Unwrap() {
		return obj;
	}
	[System.ComponentModel.DefaultValue(false)]
	public bool AuthLoginSupported {
		get {
			// Only SBInternalException is translated here; this pattern repeats in every getter
			// below.
			try {
			return obj.GetAuthLoginSupported();
			}
			catch (SBInternalException ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	[System.ComponentModel.DefaultValue(false)]
	public bool AuthPlainSupported {
		get {
			try {
			return obj.GetAuthPlainSupported();
			}
			catch (SBInternalException ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	[System.ComponentModel.DefaultValue(false)]
	public bool Available {
		get {
			try {
			return obj.GetAvailable();
			}
			catch (SBInternalException ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	[System.ComponentModel.DefaultValue(false)]
	public bool BinarySupported {
		get {
			try {
			return obj.GetBinarySupported();
			}
			catch (SBInternalException ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	[System.ComponentModel.DefaultValue(false)]
	public bool ChunkingSupported {
		get {
			try {
			return obj.GetChunkingSupported();
			}
			catch (SBInternalException ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	[System.ComponentModel.DefaultValue(false)]
	public bool DsnSupported {
		get {
			try {
			return obj.GetDsnSupported();
			}
			catch (SBInternalException ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	/// <summary>
	/// DefaultValue only informs designers and serializers; the number read comes from the core.
	/// </summary>
	[System.ComponentModel.DefaultValue(0)]
	public int MaxMessageSize {
		get {
			try {
			return obj.GetMaxMessageSize();
			}
			catch (SBInternalException ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	[System.ComponentModel.DefaultValue(false)]
	public bool SaslSupported {
		get {
			try {
			return obj.GetSaslSupported();
			}
			catch (SBInternalException ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	[System.ComponentModel.DefaultValue(false)]
	public bool SizeSupported {
		get {
			try {
			return obj.GetSizeSupported();
			}
			catch (SBInternalException ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	[System.ComponentModel.DefaultValue(false)]
	public bool StatusCodesSupported {
		get {
			try {
			return obj.GetStatusCodesSupported();
			}
			catch (SBInternalException ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	public void Dispose() {
		if (obj != null && obj != null) {
			((System.IDisposable)obj).Dispose();
		}
		// The field is cleared even when it was already null, so calling Dispose twice does
		// nothing more.
		obj = null;
	}		
	public object Clone() {
		// The cast throws InvalidCastException if CloneObject returns anything other than an
		// SMTPServerInfoCore.
		return new SMTPServerInfo((SMTPServerInfoCore)obj.CloneObject());
	}
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		// A core without IDescriptiveObject yields an empty array instead of null.
		if ((object)obj is IDescriptiveObject) {
			return ((IDescriptiveObject)(object)obj).GetDescriptiveProps();
		}
		return new string[0];
	}
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		// A core without IDescriptiveObject is reported as not needing serialization.
		if (!((object)obj is IDescriptiveObject)) {
			return false;
		}
		return ((IDescriptiveObject)(object)obj).GetShouldSerialize();
	}
	}
}
