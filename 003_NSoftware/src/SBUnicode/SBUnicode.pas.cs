/*
 * Makes a TElUnicodeConverter the global string converter through Initialize, or hands out
 * separate converter instances through CreateUnicodeStringConverter.
 */
using RemObjects.Elements.System;
namespace SBUnicode {
using SBStrUtils = global::SBStrUtils;
public class __Global {
  public static void Initialize() {
    SBStrUtils.__Global.SetGlobalStringConverter(new TElUnicodeConverter());
  }


  public static SBStrUtils.TElStringConverter CreateUnicodeStringConverter() {
    SBStrUtils.TElStringConverter result = default(SBStrUtils.TElStringConverter);
    // Each call builds a new converter, separate from the one Initialize registers globally.
    result = new TElUnicodeConverter();
    return result;
  }

} // class __Global
} // namespace SBUnicode
