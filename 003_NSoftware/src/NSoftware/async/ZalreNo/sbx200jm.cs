/*
 * Property attribute that stores a prefix string; the parameterless constructor sets it to "".
 */
using System;
using System.Runtime.CompilerServices;

namespace nsoftware.async.ZalreNo {
  [AttributeUsage(AttributeTargets.Property)]
  public class sbx200jm : Attribute {

    private string prefix;

    public sbx200jm() {
      prefix = "";
    }

    public sbx200jm(string A_0) {
      prefix = A_0;
    }

    public string Prefix {
      get {
        return prefix;
      }
    }

  }

}
