/*
 * Attribute for methods and constructors that records a method name, whether the method can report
 * an error, an Etc string and a populate flag. The overloads build on each other: any value not
 * passed defaults to CanError false and Etc "". Only the bool constructor lets populate be false,
 * and it leaves MethodName as "".
 */
using System;
using System.Runtime.CompilerServices;

namespace nsoftware.async.ZalreNo {
  [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
  public class sbx200jg : Attribute {

    private bool populate;
    private string methodName;
    private bool canError;
    private string etc;

    public sbx200jg(bool A_0) {
      methodName = "";
      canError = false;
      populate = A_0;
      etc = "";
    }

    public sbx200jg(string A_0) {
      methodName = A_0;
      canError = false;
      populate = true;
      etc = "";
    }

    public sbx200jg(string A_0, bool A_1) {
      methodName = A_0;
      canError = A_1;
      populate = true;
      etc = "";
    }

    public sbx200jg(string A_0, bool A_1, string A_2) {
      methodName = A_0;
      canError = A_1;
      populate = true;
      etc = A_2;
    }

    public bool Populate {
      get {
        return populate;
      }
    }

    public string MethodName {
      get {
        return methodName;
      }
    }

    public bool CanError {
      get {
        return canError;
      }
    }

    public string Etc {
      get {
        return etc;
      }
    }

  }

}
