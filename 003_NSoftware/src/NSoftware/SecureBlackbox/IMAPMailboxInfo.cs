/*
 * Exposes read-only information about one IMAP mailbox by forwarding each property read to a
 * wrapped IMAPMailboxInfoImpl and rethrowing any CoreException from it as a
 * SecureBlackboxException. Instances are built internally around an existing implementation
 * object, which Unwrap hands back to library code. Dispose releases that object and clears the
 * field, and Clone wraps the result of CloneObject in a new instance.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
public class IMAPMailboxInfo : System.ICloneable, System.IDisposable, IDescriptiveObject {
	/// <summary>
	/// Every member reads through this field, and it is null after Dispose.
	/// </summary>
	private IMAPMailboxInfoImpl obj;

	internal IMAPMailboxInfo(IMAPMailboxInfoImpl obj)
	{
		this.obj = obj;		
	}

	internal IMAPMailboxInfoImpl Unwrap() {
		return obj;
	}
	
	[DefaultValue("")]
	public string Delimiter {
		get {
			// A CoreException from the implementation reaches callers as a
			// SecureBlackboxException, here and in every getter below.
			try {
				return obj.GetDelimiter();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue(false)]
	public bool HasChildren {
		get {
			try {
				return obj.GetHasChildren();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue(false)]
	public bool HasNoChildren {
		get {
			try {
				return obj.GetHasNoChildren();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue(false)]
	public bool Marked {
		get {
			try {
				return obj.GetMarked();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue("")]
	public string Name {
		get {
			try {
				return obj.GetName();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue(false)]
	public bool NoInferiors {
		get {
			try {
				return obj.GetNoInferiors();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue(false)]
	public bool NoSelect {
		get {
			try {
				return obj.GetNoSelect();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue(false)]
	public bool Unmarked {
		get {
			try {
				return obj.GetUnmarked();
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
		// Clearing the field makes a second Dispose call skip the disposal.
		obj = null;
	}

	public object Clone()
	{
		return new IMAPMailboxInfo((IMAPMailboxInfoImpl) obj.CloneObject());
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		// When obj is null, as after Dispose, the is check fails and an empty array is returned
		// instead of an exception being thrown.
		if (obj is IDescriptiveObject) return ((IDescriptiveObject)obj).GetDescriptiveProps();
		return new String[0];
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		return obj is IDescriptiveObject && ((IDescriptiveObject)obj).GetShouldSerialize();
	}
}
}
