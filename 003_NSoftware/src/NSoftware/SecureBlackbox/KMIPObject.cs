/*
 * Wraps a KMIPObjectImpl so that a KMIP object's identifiers, type, and key and signature
 * algorithm details can be read as properties. It can be created empty, from explicit attribute
 * values, or internally around an existing implementation that Unwrap returns. Each getter and the
 * attribute constructor convert a CoreException into a SecureBlackboxException. Dispose, Clone and
 * the IDescriptiveObject members follow the same pattern as the IMAP info wrappers.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
public class KMIPObject : System.ICloneable, System.IDisposable, IDescriptiveObject {
	private KMIPObjectImpl obj;

	public KMIPObject()
	{
		obj = new KMIPObjectImpl();
	}

	/// <summary>
	/// The arguments are passed to the implementation constructor unchanged and in the same order.
	/// If that constructor throws a CoreException, no instance is produced and the caller gets a
	/// SecureBlackboxException.
	/// </summary>
	public KMIPObject(string AUniqueIdentifier, int AObjectType, int ADigitalSignatureAlgorithm, int ACryptographicAlgorithm, int ACryptographicLength, string AID)
	{
		try {
			obj = new KMIPObjectImpl(AUniqueIdentifier, AObjectType, ADigitalSignatureAlgorithm, ACryptographicAlgorithm, ACryptographicLength, AID);
		}
		catch (CoreException e) {
			throw new SecureBlackboxException(e);
		}
	}

	internal KMIPObject(KMIPObjectImpl obj)
	{
		this.obj = obj;		
	}

	internal KMIPObjectImpl Unwrap() {
		return obj;
	}
	
	[DefaultValue("")]
	public string ID {
		get {
			try {
				return obj.GetID();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue("")]
	public string KeyAlgorithm {
		get {
			try {
				return obj.GetKeyAlgorithm();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue(0)]
	public int KeyLength {
		get {
			try {
				return obj.GetKeyLength();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue(KMIPObjectTypes.otUnknown)]
	public nsoftware.SecureBlackbox.KMIPObjectTypes ObjectType {
		get {
			try {
				// The int from the implementation is cast straight to the enum. A value with no
				// named KMIPObjectTypes member therefore still comes back without error and prints
				// as a plain number.
				return (nsoftware.SecureBlackbox.KMIPObjectTypes) obj.GetObjectType();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue("")]
	public string SigAlgorithm {
		get {
			try {
				return obj.GetSigAlgorithm();
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	
	[DefaultValue("")]
	public string UniqueIdentifier {
		get {
			try {
				return obj.GetUniqueIdentifier();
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
		return new KMIPObject((KMIPObjectImpl) obj.CloneObject());
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		if (obj is IDescriptiveObject) return ((IDescriptiveObject)obj).GetDescriptiveProps();
		return new String[0];
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		return obj is IDescriptiveObject && ((IDescriptiveObject)obj).GetShouldSerialize();
	}
}
}
