/*
 * Wraps an FTPListEntryImpl and exposes each of its fields as a public property that forwards to a
 * getter or setter on the wrapped object. Every property accessor catches
 * SecureBlackboxInternalException and rethrows it as SecureBlackboxException, so callers see only
 * the public exception type. The wrapped object is either created by the public constructor or
 * handed in by the internal one, and Unwrap gives it back to internal code. After Dispose the
 * field is null, so any later property access or Clone throws a null reference exception.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  public class FTPListEntry : System.ICloneable, System.IDisposable, IDescribable {
    /// <summary>
    /// Holds all of the entry's state; the wrapper keeps nothing else. Dispose releases it and
    /// clears the field.
    /// </summary>
    private FTPListEntryImpl obj;

    public FTPListEntry() {
      obj = new FTPListEntryImpl();
    }

    /// <summary>
    /// Adopts the given object by reference without copying it, so the caller and this wrapper
    /// share it. Clone uses this constructor.
    /// </summary>
    internal FTPListEntry(FTPListEntryImpl obj) {
      this.obj = obj;
    }

    internal FTPListEntryImpl Unwrap() {
      return obj;
    }

    [DefaultValueAttribute(FTPFileFormats.cfefUnknown)]
    public FTPFileFormats EntryFormat {
      get {
        try {
          // The int is cast straight to the enum, so an unexpected value becomes an unnamed
          // FTPFileFormats value rather than an error.
          return (FTPFileFormats) (obj.GetEntryFormat());
        }
        catch(SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetEntryFormat((int) (value));
        }
        catch(SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValueAttribute("")]
    public string FileDate {
      get {
        try {
          return obj.GetFileDate();
        }
        catch(SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetFileDate(value);
        }
        catch(SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValueAttribute(FTPFileTypes.cfetUnknown)]
    public FTPFileTypes FileType {
      get {
        try {
          return (FTPFileTypes) (obj.GetFileType());
        }
        catch(SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetFileType((int) (value));
        }
        catch(SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValueAttribute("")]
    public string Name {
      get {
        try {
          return obj.GetName();
        }
        catch(SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetName(value);
        }
        catch(SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValueAttribute("")]
    public string Path {
      get {
        try {
          return obj.GetPath();
        }
        catch(SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetPath(value);
        }
        catch(SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValueAttribute("")]
    public string RawData {
      get {
        try {
          return obj.GetRawData();
        }
        catch(SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetRawData(value);
        }
        catch(SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValueAttribute(0)]
    public long Size {
      get {
        try {
          return obj.GetSize();
        }
        catch(SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetSize(value);
        }
        catch(SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// A second call does nothing, because the null check skips the inner Dispose once the field
    /// has been cleared.
    /// </summary>
    public void Dispose() {
      if (obj != null) {
        ((IDisposable)(this.obj)).Dispose();
      }
      this.obj = null;
    }

    public object Clone() {
      // Wraps whatever CloneImpl returns in a new FTPListEntry. The cast throws
      // InvalidCastException if that result is not an FTPListEntryImpl.
      return new FTPListEntry((FTPListEntryImpl)obj.CloneImpl());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // The detour through object lets the type test compile whatever FTPListEntryImpl is declared
      // to implement. When the test fails, an empty array is returned.
      if ((object)obj is IDescribable) {
        return ((IDescribable)(object)obj).GetDescriptiveProps();
      }
      return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Returns false unless the implementation is IDescribable and itself says yes. Because &&
      // short-circuits, the cast runs only after the type test passes.
      return ((object)obj is IDescribable) && ((IDescribable)(object)obj).GetShouldSerialize();
    }
  }

}
