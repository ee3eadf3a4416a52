/*
 * Property attribute that stores a single name; the parameterless constructor sets it to "".
 */
using System;
using System.Runtime.CompilerServices;

namespace nsoftware.async.ZalreNo {
  [AttributeUsage(AttributeTargets.Property)]
  public class sbx200ji : Attribute {

    private string name;

    public sbx200ji() {
      name = "";
    }

    public sbx200ji(string A_0) {
      name = A_0;
    }

    public string Name {
      get {
        return name;
      }
    }

  }

}
