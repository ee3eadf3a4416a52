/*
 * Gathers fixed error-message texts as string constants, one per letter from a to q. They cover
 * unpacking by-reference values of several types, bounds and range checks, hexadecimal and
 * string-length checks, and platform or implementation limits.
 */
using System;

namespace nsoftware.async.ZalreNo {

  public class sbx200jn {

    public const String a = "Abstract error";
    public const String b = "Cannot unpack by-reference boolean variable";
    public const String c = "Cannot unpack by-reference date-time variable";
    public const String d = "Cannot unpack by-reference integer variable";
    public const String e = "Cannot unpack by-reference 64-bit integer variable";
    public const String f = "Cannot unpack by-reference string variable";
    public const String g = "Container object expected";
    public const String h = "Index out of bounds";
    /// <summary>
    /// This text, like j, n and q, ends in ": ", so a value can be appended directly; for example,
    /// q followed by a property name gives "Unknown config property name: " plus that name.
    /// </summary>
    public const String i = "Invalid integer range: ";
    public const String j = "Invalid integer value: ";
    public const String k = "Invalid object type";
    public const String l = "The method is not yet implemented";
    public const String m = "The method is not supported on current platform";
    public const String n = "String contains non-hexadecimal characters: ";
    public const String o = "Property missing on current platform";
    public const String p = "String is of uneven length";
    public const String q = "Unknown config property name: ";
  }
}
