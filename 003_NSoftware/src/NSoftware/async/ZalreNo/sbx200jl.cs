/*
 * Holds one enum alias string, like sbx200jk, but applies to parameters, properties and return
 * values rather than classes.
 */
using System;
using System.Runtime.CompilerServices;

namespace nsoftware.async.ZalreNo {
  [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue)]
  public class sbx200jl : Attribute {

    private string enumAlias;

    public sbx200jl(string A_0) {
      enumAlias = A_0;
    }

    public string EnumAlias {
      get {
        return enumAlias;
      }
    }

  }

}
