/*
 * Class attribute with the same shape as sbx200jc, except that its third string is Etc rather than
 * dependencies. sbx200jb carries it with the name "XMLKeyInfoItem", ID 1802 and an empty Etc. The
 * bool constructor gives the name "Unknown", ID 0 and a null Etc.
 */
using System;
using System.Runtime.CompilerServices;

namespace nsoftware.async.ZalreNo {
  [AttributeUsage(AttributeTargets.Class)]
  public class sbx200jd : Attribute {

    private string className;
    private bool populate;
    private int id;
    private string etc;

    public sbx200jd(bool A_0) {
      populate = A_0;
      className = "Unknown";
    }

    public sbx200jd(string A_0) {
      className = A_0;
      populate = true;
    }

    public sbx200jd(string A_0, int A_1, string A_2) {
      className = A_0;
      id = A_1;
      etc = A_2;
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

    public int ID {
      get {
        return id;
      }
    }

    public string Etc {
      get {
        return etc;
      }
    }

  }

}
