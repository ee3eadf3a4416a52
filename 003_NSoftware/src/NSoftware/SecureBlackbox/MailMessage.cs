/*
 * Represents an email message whose header fields, bodies and flags are kept in a MailMessageImpl,
 * with every property read and write forwarded to it. Unlike the IMAP wrappers, it can be created
 * publicly, in which case it builds a new implementation of its own, or internally around an
 * existing implementation. Each accessor turns a ComponentError raised by the implementation into
 * a SecureBlackboxException, so a failure while storing a value shows up during that assignment.
 * AttachmentCount and Mailer are read-only here, and every other property can also be set. Clone,
 * Dispose and the descriptive-property members follow the same pattern as the other wrappers.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  public class MailMessage : IDescriptiveProps, ICloneable, IDisposable {
    /// <summary>
    /// This is the implementation holding all message data. Dispose releases it together with the
    /// wrapper.
    /// </summary>
    MailMessageImpl obj;
    /// <summary>
    /// Allocates a new MailMessageImpl, so a message built this way starts with whatever values
    /// that implementation sets up.
    /// </summary>
    public MailMessage() {
      obj = new MailMessageImpl();
    }

    /// <summary>
    /// Keeps a reference to the given implementation without copying it, so changes made through
    /// either reference are seen by both.
    /// </summary>
    internal MailMessage(MailMessageImpl obj) {
      this.obj = obj;
    }
    /// <summary>
    /// Returns the live implementation, so edits made through it show up in this wrapper's
    /// properties.
    /// </summary>
    internal MailMessageImpl Unwrap() {
      return obj;
    }

    [DefaultValue(0)]
    public int AttachmentCount {
      get {
        try {
          // Only a count is exposed; no member of this class adds or reads attachments.
          return obj.GetAttachmentCount();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Recipient fields are single strings; this class does no splitting or checking of addresses.
    /// </summary>
    [DefaultValue("")]
    public string Bcc {
      get {
        try {
          return obj.GetBcc();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          // The value goes straight to the implementation, which handles any validation, including
          // of null; a ComponentError it raises comes back as SecureBlackboxException.
          obj.SetBcc(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue("")]
    public string Cc {
      get {
        try {
          return obj.GetCc();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetCc(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue("")]
    public string Comments {
      get {
        try {
          return obj.GetComments();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetComments(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Date is kept as text rather than DateTime, so nothing here parses or formats it; the string
    /// reaches the implementation exactly as given.
    /// </summary>
    [DefaultValue("")]
    public string Date {
      get {
        try {
          return obj.GetDate();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetDate(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue(false)]
    public bool DeliveryReceipt {
      get {
        try {
          return obj.GetDeliveryReceipt();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetDeliveryReceipt(value);
        }
        catch (ComponentError e) {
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
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetFrom(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue("")]
    public string HtmlText {
      get {
        try {
          // The HTML body and the plain-text body are separate properties, and this class never
          // syncs one from the other.
          return obj.GetHtmlText();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetHtmlText(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue("")]
    public string ID {
      get {
        try {
          return obj.GetID();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetID(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue("")]
    public string InReplyTo {
      get {
        try {
          return obj.GetInReplyTo();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetInReplyTo(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue("")]
    public string Keywords {
      get {
        try {
          return obj.GetKeywords();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetKeywords(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue("")]
    public string Mailer {
      get {
        try {
          // Mailer has only a getter, so its value comes only from the implementation.
          return obj.GetMailer();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue("")]
    public string PlainText {
      get {
        try {
          return obj.GetPlainText();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetPlainText(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// The DefaultValue attribute names mpNormal, which only informs designers and serializers; the
    /// real starting value is whatever the implementation returns.
    /// </summary>
    [DefaultValue(MailPriorities.mpNormal)]
    public MailPriorities Priority {
      get {
        try {
          // The implementation stores priority as an int, and the cast accepts any int. A number
          // with no matching MailPriorities member therefore comes back as an unnamed enum value
          // rather than an error.
          return (MailPriorities) obj.GetPriority();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          // Writes the enum's underlying int, so a MailPriorities value cast from an arbitrary int
          // passes through here unchecked.
          obj.SetPriority((int)value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue(false)]
    public bool ReadReceipt {
      get {
        try {
          return obj.GetReadReceipt();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetReadReceipt(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue("")]
    public string References {
      get {
        try {
          return obj.GetReferences();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetReferences(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue("")]
    public string ReplyTo {
      get {
        try {
          return obj.GetReplyTo();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetReplyTo(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue("")]
    public string ReturnPath {
      get {
        try {
          return obj.GetReturnPath();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetReturnPath(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue("")]
    public string Sender {
      get {
        try {
          return obj.GetSender();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetSender(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [DefaultValue("")]
    public string SendTo {
      get {
        try {
          return obj.GetSendTo();
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetSendTo(value);
        }
        catch (ComponentError e) {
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
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetSubject(value);
        }
        catch (ComponentError e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public void Dispose() {
      // Disposing the wrapper also disposes an implementation adopted through the internal
      // constructor or handed out by Unwrap, whatever other references to it exist.
      if (obj!=null && obj != null) ((IDisposable)obj).Dispose();
      obj = null;
    }

    public object Clone() {
      // The object returned by CreateCopy has to be a MailMessageImpl for this cast to succeed.
      return new MailMessage((MailMessageImpl)obj.CreateCopy());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Returns an empty array, not null, when the implementation lacks IDescriptiveProps, so
      // callers can loop over the result without a null check.
      if (obj is IDescriptiveProps) return ((IDescriptiveProps)obj).GetDescriptiveProps();
      return new string[0];
    }

    /// <summary>
    /// Returns true only when the implementation supports IDescriptiveProps and itself reports
    /// true.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() { return (obj is IDescriptiveProps && ((IDescriptiveProps)obj).GetShouldSerialize()); }

  }
}
