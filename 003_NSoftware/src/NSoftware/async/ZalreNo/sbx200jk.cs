/*
 * Class attribute that stores one enum alias string; it has no parameterless constructor, so the
 * alias must be given.
 */
using System;
using System.Runtime.CompilerServices;

namespace nsoftware.async.ZalreNo {
  [AttributeUsage(AttributeTargets.Class)]
  public class sbx200jk : Attribute {

    private string enumAlias;

    public sbx200jk(string A_0) {
      enumAlias = A_0;
    }

    public string EnumAlias {
      get {
        return enumAlias;
      }
    }

  }

}
