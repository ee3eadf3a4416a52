/*
 * Exposes three server-info values as read-only properties, each forwarding to a wrapped
 * IMAPServerInfoImpl and turning ComponentError into SecureBlackboxException. Its lifecycle
 * matches the mailbox-status wrapper: only internal code constructs it, Unwrap returns the same
 * instance, Dispose releases and clears it, and Clone wraps the result of CreateCopy.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  public class IMAPServerInfo : IDescriptiveProps, ICloneable, IDisposable {
    IMAPServerInfoImpl obj;
    internal IMAPServerInfo(IMAPServerInfoImpl obj) {
      this.obj = obj;
    }
    internal IMAPServerInfoImpl Unwrap() {
      return obj;
    }

    [DefaultValue("")]
    public string Capabilities {
      get {
        try {
          // Capabilities comes back as the single string the implementation produces; nothing here
          // splits or parses it.
          return obj.GetCapabilities();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue(false)]
    public bool IdleSupported {
      get {
        try {
          return obj.GetIdleSupported();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue(false)]
    public bool LoginDisabled {
      get {
        try {
          return obj.GetLoginDisabled();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public void Dispose() {
      // Setting the field to null after the release stops a repeated Dispose from disposing the
      // implementation twice.
      if (obj!=null && obj != null) ((IDisposable)obj).Dispose();
      obj = null;
    }

    public object Clone() {
      return new IMAPServerInfo((IMAPServerInfoImpl)obj.CreateCopy());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if (obj is IDescriptiveProps) return ((IDescriptiveProps)obj).GetDescriptiveProps();
      return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() { return (obj is IDescriptiveProps && ((IDescriptiveProps)obj).GetShouldSerialize()); }

  }
}
