/*
 * Exposes SSH terminal settings (size in columns and rows, Height and Width, environment, opcodes,
 * protocol, end-of-line bytes and a pty request flag) by forwarding every property read and write
 * to a held SSHTermImpl. Each accessor catches SecureBlackboxInternalException and rethrows it
 * wrapped in SecureBlackboxException, so callers see only that exception type from these
 * accessors. Cloning, disposal and the descriptive-property hooks are also passed through to the
 * same held object.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class SSHTerm: ICloneable, IDisposable, IDescriptiveProps {
  /// <summary>
  /// The one object every member forwards to; Dispose sets it to null.
  /// </summary>
  private SSHTermImpl obj;

  /// <summary>
  /// Internal, so instances are built around an existing implementation object rather than created
  /// by callers directly.
  /// </summary>
  internal SSHTerm(SSHTermImpl obj) { this.obj = obj; }

  /// <summary>
  /// Hands back the same held object, not a copy, so changes through it show up in this instance's
  /// properties.
  /// </summary>
  internal SSHTermImpl Unwrap() { return obj; }

  /// <summary>
  /// The DefaultValue attributes here are component-model metadata for designers and serializers;
  /// they set no value, and the actual starting value comes from the implementation object.
  /// </summary>
  [System.ComponentModel.DefaultValue(80)]
  public int Cols {
    get {
      try {
        return obj.GetCols();
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
    set {
      try {
        obj.SetCols(value);
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue("")]
  public string Environment {
    get {
      try {
        return obj.GetEnvironment();
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
    set {
      try {
        obj.SetEnvironment(value);
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
  }

  /// <summary>
  /// Raw end-of-line bytes; a null array is passed through as null.
  /// </summary>
  public byte[] EOLChar {
    get {
      try {
        return obj.GetEOLChar();
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
    set {
      try {
        // The array is cloned first, so a caller changing its own array afterwards does not change
        // the stored setting.
        obj.SetEOLChar(value != null ? (byte[])value.Clone() : null);
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue(0)]
  public int Height {
    get {
      try {
        return obj.GetHeight();
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
    set {
      try {
        obj.SetHeight(value);
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue("")]
  public string Opcodes {
    get {
      try {
        return obj.GetOpcodes();
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
    set {
      try {
        obj.SetOpcodes(value);
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue("vt100")]
  public string Protocol {
    get {
      try {
        return obj.GetProtocol();
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
    set {
      try {
        obj.SetProtocol(value);
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue(true)]
  public bool RequestPty {
    get {
      try {
        return obj.GetRequestPty();
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
    set {
      try {
        obj.SetRequestPty(value);
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue(25)]
  public int Rows {
    get {
      try {
        return obj.GetRows();
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
    set {
      try {
        obj.SetRows(value);
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue(0)]
  public int Width {
    get {
      try {
        return obj.GetWidth();
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
    set {
      try {
        obj.SetWidth(value);
      } catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxException(ex);
      }
    }
  }

  /// <summary>
  /// Calling this twice is harmless: the second call finds the field null and only assigns null
  /// again.
  /// </summary>
  public void Dispose() {
    if ((obj != null) && (obj != null)) {
      ((IDisposable)obj).Dispose();
    }
    obj = null;
  }

  public object Clone() {
    // Builds a new instance around the implementation's own clone, so the two instances do not
    // share a held object.
    return new SSHTerm((SSHTermImpl)obj.CloneImpl());
  }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Returns an empty array rather than null when the held object does not implement
      // IDescriptiveProps.
      if ((object)obj is IDescriptiveProps) { return ((IDescriptiveProps)(object)obj).GetDescriptiveProps(); } return new string[0];
    }
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Gives false when the held object does not implement IDescriptiveProps; otherwise the held
      // object decides.
      return ((object)obj is IDescriptiveProps) && ((IDescriptiveProps)(object)obj).GetShouldSerialize();
    }
}
}
