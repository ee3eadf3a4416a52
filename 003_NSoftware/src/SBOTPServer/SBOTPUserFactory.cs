/*
 * Defines two kinds of one-time-password user, one counter-based and one time-interval-based, that
 * save themselves to and load themselves from an XML User element, plus a factory that builds
 * users by type name. Each user class has a nested singleton metaclass whose GetName returns a
 * fixed string. SaveToXML writes that string into the element's Type attribute, and LoadFromXML
 * ignores any element whose Type differs. The factory's CreateInstance matches the same string, so
 * one constant ties stored XML to the class that rebuilds it. A Type attribute read from a node
 * can be passed to CreateInstance, and LoadFromXML then fills the new user from that node.
 */
using System;

using SBUtils;
using SBLists;
using SBConstants;
using SBStrUtils;
using SBBaseClasses;

using SBX509;
using SBXMLDefs;
using SBXMLCore;

namespace SBOTPServer {
#pragma warning disable 1591    

/// <summary>
/// Counter-based user: adds only FCounter to the fields handled by TElOTPUser.
/// </summary>
public class TElHOTPUser : SBOTPServer.TElOTPUser {
  /// <summary>
  /// Set to -1 by the constructor, by Clear, and as the fallback when a Counter tag fails to parse.
  /// </summary>
  protected internal int FCounter;

  protected internal override void LoadFromXML(SBXMLCore.TElXMLDOMNode Node)
  {
    {
      // Debug tracing runs only when a dumper exists and its level is not the default. It does not
      // change what gets loaded.
      var stack = SBDumper.__Global.Dumper;
      if (stack != null && stack.Level != default(SBDumper.TSBDumperDetailLevel)) { stack.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBOTPServer", "TElHOTPUser",
        "LoadFromXML", ("NodeName : " + Node.NodeName));
        stack.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBOTPServer", "TElHOTPUser", "LoadFromXML",
        ("NodeType : " + SBStrUtils.__Global.IntToStr(Node.NodeType)));
        stack.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBOTPServer", "TElHOTPUser", "LoadFromXML",
        ("NodeValue : " + Node.NodeValue));
        stack.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBOTPServer", "TElHOTPUser", "LoadFromXML",
        ("HasChildNodes : " + SBUtils.__Global.SBBoolToStr(Node.HasChildNodes()))); }
    
    }
    // The node name is uppercased before comparing, so "user" and "User" are both accepted. Any
    // other name returns with every field unchanged.
    if (!SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(Node.NodeName), "USER")) return;
    // The Type attribute must equal "HOTPUser" exactly. A TOTP element is skipped here and left to
    // TElTOTPUser.
    if (((TElXMLDOMElement) Node).GetAttribute("Type") != TElHOTPUser.MetaClass.Instance.GetName()) return;
    if (Node.HasChildNodes())
    {
      int i;
      SBXMLCore.TElXMLDOMNode TmpNode = default(SBXMLCore.TElXMLDOMNode);
      // Walks the children from 0 to Length-1. For example, with 3 children stop goes 2 to 3, and
      // i takes the values 0, 1 and 2. With no children the do-while is never entered.
      int stop = Node.ChildNodes.Length - 1;
      i = 0;
      if (i <= stop)
      {
        stop++;
        do 
        {
          TmpNode = Node.ChildNodes.get_ItemDefault(i);
          try
          {
            // Each child is tested against every known tag, and unrecognised tags are skipped. If
            // a tag repeats, the last occurrence wins.
            if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(TmpNode.NodeName), "USERID")) FUserID = ((TElXMLDOMElement) TmpNode).TextContent;
            // The text is base64-decoded only when the Encoding attribute is exactly "base64";
            // otherwise the raw text bytes are used. SaveToXML always writes base64, so a saved
            // user reloads through the decode path.
            if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(TmpNode.NodeName), "KEYSECRET")) FKeySecret = ((TElXMLDOMElement) TmpNode).GetAttribute("Encoding") == "base64" ? SBEncoding.__Global.Base64Decode(((TElXMLDOMElement) TmpNode).TextContent) : SBUtils.__Global.BytesOfString(((TElXMLDOMElement) TmpNode).TextContent);
            // A PasswordLen that does not parse falls back to 0. A Counter that does not parse
            // falls back to -1, the same value a new user has.
            if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(TmpNode.NodeName), "PASSWORDLEN")) FPasswordLen = SBStrUtils.__Global.StrToIntDef(((TElXMLDOMElement) TmpNode).TextContent, (int) (0));
            if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(TmpNode.NodeName), "COUNTER")) FCounter = SBStrUtils.__Global.StrToIntDef(((TElXMLDOMElement) TmpNode).TextContent, (int) (-1));
          }
          catch (Exception E)
          {
            // An exception from one child goes to DefaultExceptionHandler along with this object's
            // ID. It is rethrown only when that returns true; otherwise the loop moves on to the
            // next child, keeping the fields already set.
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID)) throw ;
          }
          i++;
        }
        while (i != stop);
      }
    }
  }

  /// <summary>
  /// Appends UserID, KeySecret, PasswordLen and Counter children to Node and leaves its existing
  /// children in place. LoadFromXML does not depend on this order.
  /// </summary>
  protected internal override void SaveToXML(SBXMLCore.TElXMLDOMNode Node)
  {
    SBXMLCore.TElXMLDOMNode TmpNode = default(SBXMLCore.TElXMLDOMNode);
    ((TElXMLDOMElement) Node).SetAttribute("Type", TElHOTPUser.MetaClass.Instance.GetName());
    TmpNode = Node.AppendChild(Node.OwnerDocument.CreateElement("UserID"));
    ((TElXMLDOMElement) TmpNode).TextContent = FUserID;
    TmpNode = Node.AppendChild(Node.OwnerDocument.CreateElement("KeySecret"));
    ((TElXMLDOMElement) TmpNode).SetAttribute("Encoding", "base64");
    ((TElXMLDOMElement) TmpNode).TextContent = SBEncoding.__Global.Base64Encode(FKeySecret);
    TmpNode = Node.AppendChild(Node.OwnerDocument.CreateElement("PasswordLen"));
    ((TElXMLDOMElement) TmpNode).TextContent = SBStrUtils.__Global.IntToStr(FPasswordLen);
    TmpNode = Node.AppendChild(Node.OwnerDocument.CreateElement("Counter"));
    ((TElXMLDOMElement) TmpNode).TextContent = SBStrUtils.__Global.IntToStr(FCounter);
  }


  protected internal static string GetName()
  {
    // Returns the constant "HOTPUser", which is the same value the metaclass's GetName gives.
    return GetTypeName(TElHOTPUser.MetaClass.Instance);
  }

  public TElHOTPUser() :
      base()
  {
    FCounter =  -1;
  }

  public override void  Destroy()
  {
    base.Destroy();
  }

  public override void  Assign(SBOTPServer.TElOTPUser Source)
  {
    // The type check runs before base.Assign, so a source of the wrong kind throws before anything
    // is copied. The is test also accepts subclasses.
    if (!(Source is TElHOTPUser)) throw new EElCertificateError("Invalid type cast");
    base.Assign(Source);
    FCounter = ((TElHOTPUser) Source).FCounter;
  }

  public override void  Clear()
  {
    base.Clear();
    FCounter =  -1;
  }

  /// <summary>
  /// Returns a new user with default values. Nothing is copied from this one.
  /// </summary>
  public override SBOTPServer.TElOTPUser CreateInstance()
  {
    SBOTPServer.TElOTPUser Result = default(SBOTPServer.TElOTPUser);
    Result = new TElHOTPUser();
    return Result;
  }

  public int Counter
  {
    set
    {
      FCounter = value;
    }
    get
    {
      return FCounter;
    }
  }

  public override SBOTPServer.TElOTPUser.MetaClass GetMetaClass()
  {
    return TElHOTPUser.MetaClass.Instance;
  }

  protected internal static string GetTypeName(SBOTPServer.TElOTPUser.MetaClass cls)
  {
    string result;
    result = "HOTPUser";
    return result;
  }  
  
  /// <summary>
  /// Singleton descriptor: the constructor is protected and the static constructor creates the only
  /// Instance. The factory stores and compares these instances.
  /// </summary>
  public class MetaClass : SBOTPServer.TElOTPUser.MetaClass {

    protected MetaClass() :   
  base()
    {
    }
    public static readonly TElHOTPUser.MetaClass Instance;

    static MetaClass()
    {
      Instance = new TElHOTPUser.MetaClass();
    }

    public override Type ActualType()
    {
      return typeof(TElHOTPUser);
    }

    protected internal override string GetName()
    {
      return GetTypeName(this);
    }

    /// <summary>
    /// Called by TElOTPUserFactory.CreateInstance when a name matches.
    /// </summary>
    public override object @new()
    {
      return new TElHOTPUser();
    }
  }
}

/// <summary>
/// Time-interval user: adds FTimeInterval and FHashAlgorithm to the fields handled by TElOTPUser.
/// </summary>
public class TElTOTPUser : SBOTPServer.TElOTPUser {
  /// <summary>
  /// Defaults to 30 in the constructor and in Clear.
  /// </summary>
  protected internal int FTimeInterval;
  /// <summary>
  /// Defaults to 29441 in the constructor and in Clear.
  /// </summary>
  protected internal int FHashAlgorithm;

  protected internal override void LoadFromXML(SBXMLCore.TElXMLDOMNode Node)
  {
    {
      var stack = SBDumper.__Global.Dumper;
      if (stack != null && stack.Level != default(SBDumper.TSBDumperDetailLevel)) { stack.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBOTPServer", "TElTOTPUser",
        "LoadFromXML", ("NodeName : " + Node.NodeName));
        stack.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBOTPServer", "TElTOTPUser", "LoadFromXML",
        ("NodeType : " + SBStrUtils.__Global.IntToStr(Node.NodeType)));
        stack.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBOTPServer", "TElTOTPUser", "LoadFromXML",
        ("NodeValue : " + Node.NodeValue));
        stack.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBOTPServer", "TElTOTPUser", "LoadFromXML",
        ("HasChildNodes : " + SBUtils.__Global.SBBoolToStr(Node.HasChildNodes()))); }
    
    }
    if (!SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(Node.NodeName), "USER")) return;
    // Only elements whose Type is exactly "TOTPUser" are read.
    if (((TElXMLDOMElement) Node).GetAttribute("Type") != TElTOTPUser.MetaClass.Instance.GetName()) return;
    if (Node.HasChildNodes())
    {
      int i;
      SBXMLCore.TElXMLDOMNode TmpNode = default(SBXMLCore.TElXMLDOMNode);
      int stop = Node.ChildNodes.Length - 1;
      i = 0;
      if (i <= stop)
      {
        stop++;
        do 
        {
          TmpNode = Node.ChildNodes.get_ItemDefault(i);
          try
          {
            if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(TmpNode.NodeName), "USERID")) FUserID = ((TElXMLDOMElement) TmpNode).TextContent;
            if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(TmpNode.NodeName), "KEYSECRET")) FKeySecret = ((TElXMLDOMElement) TmpNode).GetAttribute("Encoding") == "base64" ? SBEncoding.__Global.Base64Decode(((TElXMLDOMElement) TmpNode).TextContent) : SBUtils.__Global.BytesOfString(((TElXMLDOMElement) TmpNode).TextContent);
            // These three fields use StrToInt with no fallback value, unlike the HOTP loader. Any
            // exception it raises reaches the handler in the catch below.
            if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(TmpNode.NodeName), "PASSWORDLEN")) FPasswordLen = SBStrUtils.__Global.StrToInt(((TElXMLDOMElement) TmpNode).TextContent);
            if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(TmpNode.NodeName), "TIMEINTERVAL")) FTimeInterval = SBStrUtils.__Global.StrToInt(((TElXMLDOMElement) TmpNode).TextContent);
            if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(TmpNode.NodeName), "HASHALGORITHM")) FHashAlgorithm = SBStrUtils.__Global.StrToInt(((TElXMLDOMElement) TmpNode).TextContent);
          }
          catch (Exception E)
          {
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID)) throw ;
          }
          i++;
        }
        while (i != stop);
      }
    }
  }

  /// <summary>
  /// Writes UserID, KeySecret (always base64), PasswordLen, TimeInterval and HashAlgorithm as new
  /// children of Node.
  /// </summary>
  protected internal override void SaveToXML(SBXMLCore.TElXMLDOMNode Node)
  {
    SBXMLCore.TElXMLDOMNode TmpNode = default(SBXMLCore.TElXMLDOMNode);
    ((TElXMLDOMElement) Node).SetAttribute("Type", TElTOTPUser.MetaClass.Instance.GetName());
    TmpNode = Node.AppendChild(Node.OwnerDocument.CreateElement("UserID"));
    ((TElXMLDOMElement) TmpNode).TextContent = FUserID;
    TmpNode = Node.AppendChild(Node.OwnerDocument.CreateElement("KeySecret"));
    ((TElXMLDOMElement) TmpNode).SetAttribute("Encoding", "base64");
    ((TElXMLDOMElement) TmpNode).TextContent = SBEncoding.__Global.Base64Encode(FKeySecret);
    TmpNode = Node.AppendChild(Node.OwnerDocument.CreateElement("PasswordLen"));
    ((TElXMLDOMElement) TmpNode).TextContent = SBStrUtils.__Global.IntToStr(FPasswordLen);
    TmpNode = Node.AppendChild(Node.OwnerDocument.CreateElement("TimeInterval"));
    ((TElXMLDOMElement) TmpNode).TextContent = SBStrUtils.__Global.IntToStr(FTimeInterval);
    TmpNode = Node.AppendChild(Node.OwnerDocument.CreateElement("HashAlgorithm"));
    ((TElXMLDOMElement) TmpNode).TextContent = SBStrUtils.__Global.IntToStr(FHashAlgorithm);
  }


  protected internal static string GetName()
  {
    return GetTypeName(TElTOTPUser.MetaClass.Instance);
  }

  public TElTOTPUser() :
      base()
  {
    FHashAlgorithm = 29441;
    FTimeInterval = 30;
  }

  public override void  Destroy()
  {
    base.Destroy();
  }

  public override void  Assign(SBOTPServer.TElOTPUser Source)
  {
    // A source of the wrong kind throws before base.Assign, so this object is left unchanged.
    if (!(Source is TElTOTPUser)) throw new EElCertificateError("Invalid type cast");
    base.Assign(Source);
    // Both fields are copied after base.Assign has copied the shared ones.
    FHashAlgorithm = ((TElTOTPUser) Source).FHashAlgorithm;
    FTimeInterval = ((TElTOTPUser) Source).FTimeInterval;
  }

  public override void  Clear()
  {
    base.Clear();
    FHashAlgorithm = 29441;
    FTimeInterval = 30;
  }

  public override SBOTPServer.TElOTPUser CreateInstance()
  {
    SBOTPServer.TElOTPUser Result = default(SBOTPServer.TElOTPUser);
    Result = new TElTOTPUser();
    return Result;
  }


  public int HashAlgorithm
  {
    set
    {
      FHashAlgorithm = value;
    }
    get
    {
      return FHashAlgorithm;
    }
  }

  public int TimeInterval
  {
    set
    {
      FTimeInterval = value;
    }
    get
    {
      return FTimeInterval;
    }
  }

  public override SBOTPServer.TElOTPUser.MetaClass GetMetaClass()
  {
    return TElTOTPUser.MetaClass.Instance;
  }

  protected internal static string GetTypeName(SBOTPServer.TElOTPUser.MetaClass cls)
  {
    string result;
    result = "TOTPUser";
    return result;
  }
  
  
  /// <summary>
  /// Singleton descriptor for TElTOTPUser, structured the same way as the HOTP metaclass.
  /// </summary>
  public class MetaClass : SBOTPServer.TElOTPUser.MetaClass {

    protected MetaClass() :   
  base()
    {
    }
    public static readonly TElTOTPUser.MetaClass Instance;

    static MetaClass()
    {
      Instance = new TElTOTPUser.MetaClass();
    }

    public override Type ActualType()
    {
      return typeof(TElTOTPUser);
    }

    protected internal override string GetName()
    {
      return GetTypeName(this);
    }

    public override object @new()
    {
      return new TElTOTPUser();
    }
  }
}

#pragma warning restore 1591


/// <summary>
/// Keeps an ordered list of user metaclasses and creates users by matching a name against each
/// metaclass's GetName.
/// </summary>
[global::SBTypes.PopulateAsyncMethods(true)]
public class TElOTPUserFactory : SBBaseClasses.TSBDisposableBase {
  private SBLists.ArrayList FRegisteredClasses;
  
  private void  RegisterDefaultClasses()
  {
    // Registration order matters, because CreateInstance returns the first match it finds.
    RegisterClass(TElHOTPUser.MetaClass.Instance);
    RegisterClass(TElTOTPUser.MetaClass.Instance);
  }

  private SBOTPServer.TElOTPUser.MetaClass GetRegisteredClass(int Index)
  {
    SBOTPServer.TElOTPUser.MetaClass Result = default(SBOTPServer.TElOTPUser.MetaClass);
    // Returns null if the stored object is not a metaclass. The Index range is checked by the
    // list, not here.
    Result = FRegisteredClasses[Index] as SBOTPServer.TElOTPUser.MetaClass;
    return Result;
  }

  private int GetRegisteredClassCount()
  {
    int Result = 0;
    Result = FRegisteredClasses.Count;
    return Result;
  }

  public TElOTPUserFactory() :
      base()
  {
    // The list must exist before RegisterDefaultClasses adds to it.
    FRegisteredClasses = new SBLists.ArrayList();
    this.RegisterDefaultClasses();
  }

  /// <summary>
  /// Appends the class without checking for duplicates. Because the two defaults are registered
  /// first, a later class that reports the name "HOTPUser" or "TOTPUser" never wins in
  /// CreateInstance.
  /// </summary>
  public void  RegisterClass(SBOTPServer.TElOTPUser.MetaClass cls)
  {
    FRegisteredClasses.Add(cls);
  }

  /// <summary>
  /// For example, "TOTPUser" does not match at index 0 (HOTPUser) but matches at index 1, and a new
  /// TElTOTPUser is returned. An unknown name, or an empty list, returns null. The == comparison is
  /// case-sensitive, unlike the uppercased tag checks in LoadFromXML.
  /// </summary>
  public SBOTPServer.TElOTPUser CreateInstance(string Name)
  {
    SBOTPServer.TElOTPUser Result = default(SBOTPServer.TElOTPUser);
    int i;
    SBOTPServer.TElOTPUser.MetaClass MetaClass = default(SBOTPServer.TElOTPUser.MetaClass);
    Result = null;
    int stop = FRegisteredClasses.Count - 1;
    i = 0;
    if (i <= stop)
    {
      stop++;
      do 
      {
        MetaClass = FRegisteredClasses[i] as SBOTPServer.TElOTPUser.MetaClass;
        if (MetaClass.GetName() == Name)
        {
          Result = MetaClass.@new() as SBOTPServer.TElOTPUser;
          return Result;
        }
        i++;
      }
      while (i != stop);
    }
    return Result;
  }


  /// <summary>
  /// The indexer is exposed under the name RegisteredClasses for languages that use named indexed
  /// properties.
  /// </summary>
  [System.Runtime.CompilerServices.IndexerName("RegisteredClasses")]
public SBOTPServer.TElOTPUser.MetaClass this[int Index]
    {
      get
      {
        return GetRegisteredClass(Index);
      }
    }

  public int RegisteredClassCount
  {
    get
    {
      return GetRegisteredClassCount();
    }
  }

}

 // TElOTPUserFactory

internal static class TElOTPUserClass {
  public static SBOTPServer.TElOTPUser.MetaClass Instance;
}

}



 // namespace SBOTPServer
