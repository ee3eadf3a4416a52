/*
 * Carries an operation number, an identifier and an object to a SupercoreIntercept handler. Code
 * in the same assembly writes the internal fields, and handlers read them through getters.
 */
using System;


namespace nsoftware.SecureBlackbox
{
  /// <include file='DocsSbb.xml' path='docs/constructors/MessagesignerSupercoreInterceptEventArgs/*'/>
  public class MessagesignerSupercoreInterceptEventArgs : EventArgs
  {
    /// <summary>
    /// Backing store for Charset, the only property handlers can also set.
    /// </summary>
    internal string _charset;
    /// <include file='DocsSbb.xml' path='docs/properties/OpId.xml'/>
    public int OpId { get {return _opId;} }
    internal int _opId;	
    /// <include file='DocsSbb.xml' path='docs/properties/Id.xml'/>
    public string Id { get {return _id;} }
    internal string _id;
    /// <include file='DocsSbb.xml' path='docs/properties/Obj.xml'/>
    public object Obj { get {return _obj;} }
    internal object _obj;
    /// <include file='DocsSbb.xml' path='docs/properties/Charset.xml'/>
    public string Charset { get {return _charset;}
    set { _charset = value; }
    }
  }
}
