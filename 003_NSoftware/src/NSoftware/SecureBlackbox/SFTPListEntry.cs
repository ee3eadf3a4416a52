/*
 * Wraps a single SFTP directory-listing entry (names, path, times, size, type and
 * owner/group/other permission flags) around an internal implementation object that holds the
 * actual data. Each property reads or writes straight through to that object. Any
 * SecureBlackboxInternalException it raises is rethrown as a SecureBlackboxException, so callers
 * only need to catch the public type. Clone produces a new wrapper around whatever the inner
 * object's CreateClone returns. Dispose releases the inner object and leaves the wrapper unusable,
 * so it must come after all other calls.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class SFTPListEntry : System.ICloneable, System.IDisposable, IDescriptiveObject {
    /// <summary>
    /// The only state in the class, and the target of every member. It is null after Dispose, and
    /// every property and Clone then fail with NullReferenceException rather than a
    /// SecureBlackboxException.
    /// </summary>
    private SFTPListEntryImpl obj;

    /// <summary>
    /// Public callers get a fresh, empty entry backed by a new implementation object.
    /// </summary>
    public SFTPListEntry() {
      obj = new SFTPListEntryImpl();
    }

    /// <summary>
    /// Wraps an existing implementation object without copying it, so this wrapper and whoever
    /// supplied the object share the same state; Clone relies on this to wrap its fresh copy.
    /// </summary>
    internal SFTPListEntry(SFTPListEntryImpl obj) {
      this.obj = obj;
    }

    /// <summary>
    /// Hands out the very object this wrapper delegates to, so changes made through it show up in
    /// this wrapper's properties and the reverse.
    /// </summary>
    internal SFTPListEntryImpl Unwrap() {
      return obj;
    }

    /// <summary>
    /// DefaultValue only tells designers and serializers what counts as the default; it does not
    /// set the initial value, which comes from the implementation object.
    /// </summary>
    [System.ComponentModel.DefaultValue("")]
    public string ATime {
      get {
        try {
          return obj.GetATime();
        } catch (SecureBlackboxInternalException e) {
          // Translates the internal exception type into the public one; exceptions of other types
          // are not caught and propagate unchanged.
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          // The value goes through unvalidated here, so any checking or conversion of the string
          // is up to the implementation object.
          obj.SetATime(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string CTime {
      get {
        try {
          return obj.GetCTime();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetCTime(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(false)]
    public bool Directory {
      get {
        try {
          return obj.GetDirectory();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetDirectory(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(SFTPFileTypes.cftUnknown)]
    public SFTPFileTypes FileType {
      get {
        try {
          // The implementation stores the file type as an int; the cast maps it onto SFTPFileTypes
          // without checking that the number is a defined member.
          return (SFTPFileTypes) obj.GetFileType();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          // Any SFTPFileTypes value, including an undefined number cast to the enum, reaches the
          // implementation as its underlying int.
          obj.SetFileType((int) value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// The nine Group/Other/User Read/Write/Execute properties are independent flags, each read and
    /// written separately, with no combined permission value exposed here.
    /// </summary>
    [System.ComponentModel.DefaultValue(false)]
    public bool GroupExecute {
      get {
        try {
          return obj.GetGroupExecute();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetGroupExecute(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(false)]
    public bool GroupRead {
      get {
        try {
          return obj.GetGroupRead();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetGroupRead(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(false)]
    public bool GroupWrite {
      get {
        try {
          return obj.GetGroupWrite();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetGroupWrite(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string LongName {
      get {
        try {
          return obj.GetLongName();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetLongName(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string MTime {
      get {
        try {
          return obj.GetMTime();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetMTime(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string Name {
      get {
        try {
          return obj.GetName();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetName(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(false)]
    public bool OtherExecute {
      get {
        try {
          return obj.GetOtherExecute();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetOtherExecute(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(false)]
    public bool OtherRead {
      get {
        try {
          return obj.GetOtherRead();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetOtherRead(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(false)]
    public bool OtherWrite {
      get {
        try {
          return obj.GetOtherWrite();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetOtherWrite(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string Owner {
      get {
        try {
          return obj.GetOwner();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetOwner(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string Path {
      get {
        try {
          return obj.GetPath();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetPath(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Size is a long, so byte counts beyond the int range pass through without truncation; the
    /// designer default is 0.
    /// </summary>
    [System.ComponentModel.DefaultValue(0)]
    public long Size {
      get {
        try {
          return obj.GetSize();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetSize(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(false)]
    public bool UserExecute {
      get {
        try {
          return obj.GetUserExecute();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetUserExecute(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(false)]
    public bool UserRead {
      get {
        try {
          return obj.GetUserRead();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetUserRead(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(false)]
    public bool UserWrite {
      get {
        try {
          return obj.GetUserWrite();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetUserWrite(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Disposes the inner object only when it implements IDisposable, then drops the reference
    /// either way. A second call finds null and just reassigns null.
    /// </summary>
    public void Dispose() {
      if (obj != null && obj is System.IDisposable) {
        ((System.IDisposable) obj).Dispose();
      }
      obj = null;
    }

    public object Clone() {
      // CreateClone is called on the inner object and its result is cast back to
      // SFTPListEntryImpl; how deep that copy goes is decided by CreateClone.
      return new SFTPListEntry((SFTPListEntryImpl) obj.CreateClone());
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Uses the inner object's list of descriptive property names when it supports
      // IDescriptiveObject. After Dispose, obj is null, the type test is false, and the else
      // branch runs.
      if(obj is IDescriptiveObject) {
        return ((IDescriptiveObject) obj).GetDescriptiveProps();
      }
      else {
        // A fresh empty array, never null, so callers can iterate without a null check.
        return new string[0];
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // False unless the inner object both implements IDescriptiveObject and reports true;
      // short-circuiting means a null or non-implementing object is never called.
      return (obj is IDescriptiveObject && ((IDescriptiveObject) obj).GetShouldSerialize());
    }
  }
}
