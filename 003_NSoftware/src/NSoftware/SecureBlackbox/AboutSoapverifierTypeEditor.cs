[assembly: System.CLSCompliant(false)]
namespace nsoftware.SecureBlackbox {
  using System;
  
  using System.Runtime.InteropServices;
  using System.Security.Permissions;
  
  /// <summary>
  /// Exists only to give design-time tools an about box; it adds nothing to its base class.
  /// </summary>
  [ComVisible(false)]
  /// <summary>
  ///  The AboutSoapverifierTypeEditor type editor is provided for design-time support of the Aboutsoapverifier component in some development environments.  It is not intended to be used directly.
  /// </summary>
  public class AboutSoapverifierTypeEditor :  AboutTypeEditorBase {
    /// <summary>
    ///  The AboutSoapverifierTypeEditor type editor is provided for design-time support of the Aboutsoapverifier component in some development environments.  It is not intended to be used directly.
    /// </summary>
    public AboutSoapverifierTypeEditor() {
    }
  }
}
