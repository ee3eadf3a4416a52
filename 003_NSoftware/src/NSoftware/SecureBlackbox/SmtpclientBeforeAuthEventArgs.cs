/*
 * Event data holding only an internal Charset field, with no public members.
 */
using System;

namespace nsoftware.SecureBlackbox {

public class SmtpclientBeforeAuthEventArgs : System.EventArgs {
  internal String Charset;
   

  public SmtpclientBeforeAuthEventArgs() {
  }
}

}
