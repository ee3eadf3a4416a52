/*
 * Class attribute that pairs a class name with an element type name. The bool constructor sets
 * both names to "" and takes populate from its argument. The two-string constructor always sets
 * populate to true.
 */
using System;
using System.Runtime.CompilerServices;

namespace nsoftware.async.ZalreNo {
  [AttributeUsage(AttributeTargets.Class)]
  public class sbx200jf : Attribute {

    private string className;
    private string elementTypeName;
    private bool populate;

    public sbx200jf(bool A_0) {
      populate = A_0;
      className = "";
      elementTypeName = "";
    }

    public sbx200jf(string A_0, string A_1) {
      populate = true;
      className = A_0;
      elementTypeName = A_1;
    }

    public string ClassName {
      get {
        return className;
      }
    }

    public string ElementTypeName {
      get {
        return elementTypeName;
      }
    }

    public bool Populate {
      get {
        return populate;
      }
    }

  }

}
