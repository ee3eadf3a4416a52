/*
 * Defines the argument objects for the XML encryptor's events: interception, errors, element and
 * text formatting, notifications and async completion. Every value lives in an internal field, so
 * only code in this assembly fills it, and public getters expose it to handlers. A few properties
 * also have setters: the intercept charset, the start and end tag whitespace, and the formatted
 * text. A handler can replace these values in the args object, and assembly code can read them
 * back through the same fields. Each class has only a parameterless constructor, so the raising
 * code must set the fields after creating the object.
 */
using System;
using System.Runtime.Serialization.Formatters;
using System.Security.Permissions;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
public class XmlencryptorSupercoreInterceptEventArgs : System.EventArgs {
/// <summary>
/// Unlike in the other classes here, the charset is reachable from outside through the Charset
/// property.
/// </summary>
internal string _charset;
internal int _opId;
internal string _id;
internal object _obj;



public int OpId {
  get { return _opId; }
}



public string Id {
  get { return _id; }
}



public object Obj {
  get { return _obj; }
}



public string Charset {
  get { return _charset; }
  set { _charset = value; }
}


public XmlencryptorSupercoreInterceptEventArgs() { }
}
}
namespace nsoftware.SecureBlackbox {

public class XmlencryptorErrorEventArgs : System.EventArgs {
/// <summary>
/// Charset is an internal field only, with no public property, so handlers cannot see or change it.
/// </summary>
internal string Charset;
internal int _ErrorCode;
internal string _Description;



public int ErrorCode {
  get { return _ErrorCode; }
}



public string Description {
  get { return _Description; }
}


public XmlencryptorErrorEventArgs() { }
}
}
namespace nsoftware.SecureBlackbox {

public class XmlencryptorFormatElementEventArgs : System.EventArgs {
internal string Charset;
/// <summary>
/// These two whitespace values are writable, so a handler may replace the text placed around the
/// element's tags.
/// </summary>
internal string _StartTagWhitespace;
internal string _EndTagWhitespace;
internal int _Level;
internal string _Path;
internal bool _HasChildElements;



public string StartTagWhitespace {
  get { return _StartTagWhitespace; }
  set { _StartTagWhitespace = value; }
}



public string EndTagWhitespace {
  get { return _EndTagWhitespace; }
  set { _EndTagWhitespace = value; }
}



public int Level {
  get { return _Level; }
}



public string Path {
  get { return _Path; }
}



public bool HasChildElements {
  get { return _HasChildElements; }
}


public XmlencryptorFormatElementEventArgs() { }
}
}
namespace nsoftware.SecureBlackbox {

public class XmlencryptorFormatTextEventArgs : System.EventArgs {
internal string Charset;
internal string _Text;
internal int _TextType;
internal int _Level;
internal string _Path;



/// <summary>
/// Text is writable, so a handler may substitute the text before assembly code reads it back from
/// _Text.
/// </summary>
public string Text {
  get { return _Text; }
  set { _Text = value; }
}



public int TextType {
  get { return _TextType; }
}



public int Level {
  get { return _Level; }
}



public string Path {
  get { return _Path; }
}


public XmlencryptorFormatTextEventArgs() { }
}
}
namespace nsoftware.SecureBlackbox {

public class XmlencryptorNotificationEventArgs : System.EventArgs {
internal string Charset;
internal string _EventID;
internal string _EventParam;



public string EventID {
  get { return _EventID; }
}



public string EventParam {
  get { return _EventParam; }
}


public XmlencryptorNotificationEventArgs() { }
}
}
namespace nsoftware.SecureBlackbox {

/// <summary>This event is fired when an asynchronous operation completes.</summary>
public class XmlencryptorAsyncCompletedEventArgs : System.EventArgs {
/// <summary>
/// This class has no charset field and carries only the error code and description.
/// </summary>
internal int _ErrorCode;
internal string _Description;



/// <summary>The error code.</summary>
public int ErrorCode {
  get { return _ErrorCode; }
}



/// <summary>A description of the error.</summary>
public string Description {
  get { return _Description; }
}


public XmlencryptorAsyncCompletedEventArgs() { }
}
}
