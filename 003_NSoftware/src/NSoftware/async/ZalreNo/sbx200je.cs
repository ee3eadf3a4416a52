/*
 * Attribute for properties that records a field name, a default value, a category, a platform
 * setting and an Etc string, plus a populate flag.
 */
using System;
using System.Runtime.CompilerServices;

namespace nsoftware.async.ZalreNo {
  [AttributeUsage(AttributeTargets.Property)]
  public class sbx200je : Attribute {

    private bool populate;
    private string fieldName;
    private string defaultValue;
    private string category;
    private string platConf;
    private string etc;

    /// <summary>
    /// Only this constructor lets populate be false; every text value except FieldName, which is
    /// "", stays null.
    /// </summary>
    public sbx200je(bool A_0) {
      populate = A_0;
      fieldName = "";
    }

    /// <summary>
    /// FieldName is set to "" and PlatConf stays null; the arguments fill DefaultValue, Category
    /// and Etc in that order.
    /// </summary>
    public sbx200je(string A_0, string A_1, string A_2) {
      populate = true;
      fieldName = "";
      defaultValue = A_0;
      category = A_1;
      etc = A_2;
    }

    /// <summary>
    /// Sets all five strings from its arguments, in the same order as the properties are declared.
    /// </summary>
    public sbx200je(string A_0, string A_1, string A_2, string A_3, string A_4) {
      populate = true;
      fieldName = A_0;
      defaultValue = A_1;
      category = A_2;
      platConf = A_3;
      etc = A_4;
    }

    public string FieldName {
      get {
        return fieldName;
      }
    }

    public bool Populate {
      get {
        return populate;
      }
    }

    public string DefaultValue {
      get {
        return defaultValue;
      }
    }

    public string Category {
      get {
        return category;
      }
    }

    public string PlatConf {
      get {
        return platConf;
      }
    }

    public string Etc {
      get {
        return etc;
      }
    }

  }

}
