/*
 * Wraps a JWSettingsImpl and forwards each header property read and write to it, converting
 * SecureBlackboxInternalException into SecureBlackboxException. The public constructor creates a
 * new implementation, and the internal one adopts an existing implementation, which Unwrap hands
 * back. Dispose disposes the implementation and then clears the reference.
 */
using System;
using System.ComponentModel;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {

  /// <exclude/>
  public class JWSettings : System.ICloneable, System.IDisposable, IDescriptiveProps
  {
    /// <summary>
    /// Holds the settings state that every member reads from or writes to.
    /// </summary>
    private JWSettingsImpl obj;

    public JWSettings() {
      obj = new JWSettingsImpl();
    }

    /// <summary>
    /// Stores the given implementation without copying it, which is how Clone builds its result.
    /// </summary>
    internal JWSettings(JWSettingsImpl obj)
    {
      this.obj = obj;
    }

    internal JWSettingsImpl Unwrap() { return obj; }

    /// <summary>
    /// Each accessor catches the internal exception type and rethrows it as
    /// SecureBlackboxException, so callers see only the public type. The three header properties
    /// below follow the same pattern.
    /// </summary>
    [DefaultValue("kid")]
    public string KeyHeaderParams {
      get {
        try {
          return obj.GetKeyHeaderParams();
        } catch (SecureBlackboxInternalException ex) { throw new SecureBlackboxException(ex); }
      }
      set {
        try {
          obj.SetKeyHeaderParams(value);
        } catch(SecureBlackboxInternalException ex) { throw new SecureBlackboxException(ex); }
      }
    }

    [DefaultValue("")]
    public string ProtectedHeader {
      get {
        try {
          return obj.GetProtectedHeader();
        } catch (SecureBlackboxInternalException ex) { throw new SecureBlackboxException(ex); }
      }
      set {
        try {
          obj.SetProtectedHeader(value);
        } catch(SecureBlackboxInternalException ex) { throw new SecureBlackboxException(ex); }
      }
    }

    [DefaultValue("")]
    public string UnprotectedHeader {
      get {
        try {
          return obj.GetUnprotectedHeader();
        } catch (SecureBlackboxInternalException ex) { throw new SecureBlackboxException(ex); }
      }
      set {
        try {
          obj.SetUnprotectedHeader(value);
        } catch(SecureBlackboxInternalException ex) { throw new SecureBlackboxException(ex); }
      }
    }

    [DefaultValue("")]
    public string UnprotectedHeaderParams {
      get {
        try {
          return obj.GetUnprotectedHeaderParams();
        } catch (SecureBlackboxInternalException ex) { throw new SecureBlackboxException(ex); }
      }
      set {
        try {
          obj.SetUnprotectedHeaderParams(value);
        } catch(SecureBlackboxInternalException ex) { throw new SecureBlackboxException(ex); }
      }
    }


    public void Dispose() {
      if (obj != null && obj != null) ((IDisposable)obj).Dispose();

      obj = null;
    }

    /// <exclude/>
    public object Clone() {
      // Wraps whatever CloneImpl returns in a new JWSettings through the internal constructor.
      return new JWSettings((JWSettingsImpl)obj.CloneImpl());
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps()
    {
      // Delegates only when the implementation supports IDescriptiveProps, and otherwise returns
      // an empty array.
      if ((object)obj is IDescriptiveProps)
        return ((IDescriptiveProps)(object)obj).GetDescriptiveProps();
      return new string[] {};
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize()
    {
      // Returns false when the implementation lacks IDescriptiveProps, because the && stops before
      // the cast.
      return (object)obj is IDescriptiveProps && ((IDescriptiveProps)(object)obj).GetShouldSerialize();
    }


  }
}
