/*
 * Exposes the status values of an IMAP mailbox as read-only properties, each of which forwards to
 * a wrapped IMAPMailboxStatusImpl. Every getter catches ComponentError from the implementation and
 * rethrows it as SecureBlackboxException, so that error type never escapes through these
 * properties. Only internal code can build the wrapper, around an implementation it supplies, and
 * Unwrap hands back that same instance. Dispose releases the implementation and clears the field,
 * and Clone returns a new wrapper around the object the implementation's CreateCopy returns.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  public class IMAPMailboxStatus : IDescriptiveProps, ICloneable, IDisposable {
    /// <summary>
    /// Holds the implementation that keeps the actual values; the constructor sets it and Dispose
    /// clears it to null.
    /// </summary>
    IMAPMailboxStatusImpl obj;
    internal IMAPMailboxStatus(IMAPMailboxStatusImpl obj) {
      this.obj = obj;
    }
    /// <summary>
    /// Returns the instance this wrapper forwards to, not a copy.
    /// </summary>
    internal IMAPMailboxStatusImpl Unwrap() {
      return obj;
    }

    [DefaultValue(0)]
    public int MessageFlags {
      get {
        try {
          // Any exception type other than ComponentError passes through unchanged; a
          // ComponentError comes back as a SecureBlackboxException built from the original error.
          return obj.GetMessageFlags();
        }
        catch (ComponentError e) {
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
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue(0)]
    public int NextUID {
      get {
        try {
          return obj.GetNextUID();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue(0)]
    public int PermanentFlags {
      get {
        try {
          return obj.GetPermanentFlags();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue(false)]
    public bool ReadOnly {
      get {
        try {
          return obj.GetReadOnly();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue(0)]
    public int RecentMessages {
      get {
        try {
          return obj.GetRecentMessages();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue(0)]
    public int TotalMessages {
      get {
        try {
          return obj.GetTotalMessages();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue(0)]
    public int UIDValidity {
      get {
        try {
          return obj.GetUIDValidity();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue(0)]
    public int UnseenMessages {
      get {
        try {
          return obj.GetUnseenMessages();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public void Dispose() {
      // The object is cast to IDisposable, so its type has to implement that interface. Because
      // the field is set to null afterwards, a second Dispose call skips the release.
      if (obj!=null && obj != null) ((IDisposable)obj).Dispose();
      obj = null;
    }

    public object Clone() {
      // The cast back to IMAPMailboxStatusImpl expects CreateCopy to return that type.
      return new IMAPMailboxStatus((IMAPMailboxStatusImpl)obj.CreateCopy());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // The call is passed on only when the implementation supports IDescriptiveProps; otherwise
      // this returns an empty array rather than null.
      if (obj is IDescriptiveProps) return ((IDescriptiveProps)obj).GetDescriptiveProps();
      return new string[0];
    }

    /// <summary>
    /// Returns false when the implementation lacks IDescriptiveProps; otherwise it returns the
    /// implementation's own answer.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() { return (obj is IDescriptiveProps && ((IDescriptiveProps)obj).GetShouldSerialize()); }

  }
}
