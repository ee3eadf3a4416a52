/*
 * Property attribute holding a property name and a populate flag. The string constructor sets
 * populate to true. The bool constructor leaves the name as "".
 */
using System;
using System.Runtime.CompilerServices;

namespace nsoftware.async.ZalreNo {
  [AttributeUsage(AttributeTargets.Property)]
  public class sbx200jh : Attribute {

    private bool populate;
    private string propName;

    public sbx200jh(bool A_0) {
      populate = A_0;
      propName = "";
    }

    public sbx200jh(string A_0) {
      populate = true;
      propName = A_0;
    }

    public bool Populate {
      get {
        return populate;
      }
    }

    public string PropName {
      get {
        return propName;
      }
    }

  }

}
