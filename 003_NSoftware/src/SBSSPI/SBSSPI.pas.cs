using RemObjects.Elements.System;
namespace SBSSPI {
using SBConstants = SecureBlackbox.Base.SBConstants;
public class __Global {
}  // class __Global

  public class Unit : __Global {
  } // Unit

} // namespace SBSSPI
