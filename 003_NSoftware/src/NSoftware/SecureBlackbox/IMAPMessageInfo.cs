/*
 * Presents the details of one IMAP message, such as sender, recipients, subject, dates, size,
 * flags and UID, as read-only properties that each delegate to a wrapped IMAPMessageInfoImpl.
 * Every getter converts a CoreException thrown by the implementation to a SecureBlackboxException.
 * The wrapper is created internally around an existing implementation and exposes it again through
 * Unwrap. Its disposal, cloning and descriptive-object members delegate to that implementation.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace nsoftware.SecureBlackbox {
public class IMAPMessageInfo : System.ICloneable, System.IDisposable, IDescriptiveObject {
	private IMAPMessageInfoImpl obj;

	internal IMAPMessageInfo(IMAPMessageInfoImpl obj)
	{
		this.obj = obj;		
	}

	internal IMAPMessageInfoImpl Unwrap() {
		return obj;
	}
	
	[DefaultValue("")]
	public string Date {
		get {
			try {
				return obj.GetDate();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	/// <summary>
	/// DefaultValue only tells designers and serializers what counts as the default value; it does
	/// not initialise the property.
	/// </summary>
	[DefaultValue(0)]
	public int Flags {
		get {
			try {
				return obj.GetFlags();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue("")]
	public string From {
		get {
			try {
				return obj.GetFrom();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue("")]
	public string InternalDate {
		get {
			try {
				return obj.GetInternalDate();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue("")]
	public string SentTo {
		get {
			try {
				return obj.GetSentTo();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue(0)]
	public long Size {
		get {
			try {
				return obj.GetSize();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue("")]
	public string Subject {
		get {
			try {
				return obj.GetSubject();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue(0)]
	public int UID {
		get {
			try {
				return obj.GetUID();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}

	public void Dispose()
	{
		if (obj != null) {
			if (obj != null) ((IDisposable) obj).Dispose();
		}
		obj = null;
	}

	public object Clone()
	{
		// The cast throws InvalidCastException if CloneObject returns something other than an
		// IMAPMessageInfoImpl.
		return new IMAPMessageInfo((IMAPMessageInfoImpl) obj.CloneObject());
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		if (obj is IDescriptiveObject) return ((IDescriptiveObject)obj).GetDescriptiveProps();
		return new String[0];
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		// Because && short-circuits, a disposed or non-descriptive implementation gives false
		// without any call being made.
		return obj is IDescriptiveObject && ((IDescriptiveObject)obj).GetShouldSerialize();
	}
}
}
