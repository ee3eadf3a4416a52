using System;

namespace nsoftware.SecureBlackbox {
  /// <summary>Supplies supplementary information to the SupercoreIntercept event.</summary>
  public class OfficesignerSupercoreInterceptEventArgs : System.EventArgs {
    internal string _charset;
    internal int _opId;
    internal string _id;
    internal Object _obj;

    /// <summary>The operation ID.</summary>
    public int OpId {
      // Identifies the intercepted operation; Id gives its symbolic name.
      get { return _opId; }
    }

    /// <summary>The operation symbolic name.</summary>
    public string Id {
      get { return _id; }
    }

    /// <summary>The operation context object.</summary>
    public Object Obj {
      get { return _obj; }
    }

    /// <summary>Specifies the string encoding for string arguments and values.</summary>
    public string Charset {
      // The Fire methods fill this from obj before raising the event.
      get { return _charset; }
			set { _charset = value; }
		}
  }

}
