/*
 * Read-only event data for a notification: EventID and EventParam expose internal fields that are
 * set from within the assembly, and Charset has no public accessor.
 */
using System;

namespace nsoftware.SecureBlackbox {

public class SmtpclientNotificationEventArgs : System.EventArgs {
  internal String Charset;
  internal String _EventID;
  internal String _EventParam;
   
    /**
    * A code describing the notification type.
    */
    public String EventID { 
      get { return _EventID; }
    }
  
    /**
    * Additional event information.
    */
    public String EventParam { 
      get { return _EventParam; }
    }
  

  public SmtpclientNotificationEventArgs() {
  }
}

}
