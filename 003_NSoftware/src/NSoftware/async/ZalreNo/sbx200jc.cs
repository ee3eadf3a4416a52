/*
 * Attribute for classes that carries a class name, an integer ID, a dependencies string and a
 * populate flag. The string constructors always set populate to true. The bool constructor sets
 * the name to "Unknown" and leaves ID at 0 and Dependencies null.
 */
using System;
using System.Runtime.CompilerServices;

namespace nsoftware.async.ZalreNo {
  [AttributeUsage(AttributeTargets.Class)]
  public class sbx200jc : Attribute {

    private string className;
    private bool populate;
    private string dependencies;
    private int id;

    public sbx200jc(bool A_0) {
      populate = A_0;
      className = "Unknown";
    }

    public sbx200jc(string A_0) {
      className = A_0;
      populate = true;
    }

    public sbx200jc(string A_0, int A_1, string A_2) {
      className = A_0;
      id = A_1;
      dependencies = A_2;
      populate = true;
    }

    public string ClassName {
      get {
        return className;
      }
    }

    public bool Populate {
      get {
        return populate;
      }
    }

    public string Dependencies {
      get {
        return dependencies;
      }
    }

    public int ID {
      get {
        return id;
      }
    }

  }

}
