/*
 * Attribute for events, holding a name and a populate flag. Giving a name sets populate to true.
 * The bool constructor leaves the name as "".
 */
using System;
using System.Runtime.CompilerServices;

namespace nsoftware.async.ZalreNo {
  [AttributeUsage(AttributeTargets.Event)]
  public class sbx200jj : Attribute {

    private bool populate;
    private string name;

    public sbx200jj(bool A_0) {
      populate = A_0;
      name = "";
    }

    public sbx200jj(string A_0) {
      populate = true;
      name = A_0;
    }

    public bool Populate {
      get {
        return populate;
      }
    }

    public string Name {
      get {
        return name;
      }
    }

  }

}
