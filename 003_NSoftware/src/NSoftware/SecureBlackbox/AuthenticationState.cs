/*
 * Keeps one user's authentication state (user ID, time, methods, method data) together with a list
 * of per-method log records, and saves or loads all of it as an XML string. StartAuthMethod
 * appends a record, and FinishAuthMethod completes the newest one, so calls must alternate in that
 * order. Reset, which both constructors and LoadFromString call, empties every string and hands
 * each record to sbx200jo.a before clearing the list.
 */
using System;
namespace nsoftware.SecureBlackbox {
public class AuthenticationState : sbx200s {
protected string userId;
protected string authTime;
protected string authMethods;
protected string authMethodData;
/// <summary>
/// Holds sbx200lv entries in the order StartAuthMethod added them; FinishAuthMethod only ever
/// writes to the last one.
/// </summary>
protected SBLists.ArrayList logRecords;
/// <summary>
/// Builds a temporary document only to render the AuthLog element and returns that element's
/// OuterXML; the finally block hands the document to sbx200jo.a even when rendering throws.
/// </summary>
protected string GetAuthLogXml() {
AuthenticationState self  = this;
SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
    try {
return self.CreateAuthLogElement(document).OuterXML;
    } finally {
object obj = document; sbx200jo.a(ref obj); document = (SBXMLCore.TElXMLDOMDocument)obj;
    }
}
/// <summary>
/// Appends one child per record, in list order, each built by the record's a(document); the
/// returned element is not attached to the document, so callers must append it themselves, and an
/// empty list yields an empty AuthLog element.
/// </summary>
protected SBXMLCore.TElXMLDOMElement CreateAuthLogElement(SBXMLCore.TElXMLDOMDocument document) {
int index;
SBXMLCore.TElXMLDOMElement logElement = document.CreateElement("AuthLog");
int last = this.logRecords.Count - 1;
index = 0;
if(index <= last) {
// Raising the bound makes the do-while stop right after the final index; with 3 records, last goes
// from 2 to 3 and indices 0, 1, 2 run, and with none, last is -1 and the loop is skipped.
last++;
do {
SBXMLCore.TElXMLDOMElement recordElement = (this.logRecords[index] as sbx200lv).a(document);
logElement.AppendChild((SBXMLCore.TElXMLDOMNode)recordElement);
index++;
} while (index != last);
}
return logElement;
}
public AuthenticationState() {
 AuthenticationState self  = this;
// The list must exist before Reset runs, because Reset reads its Count.
logRecords = new SBLists.ArrayList();
            self.Reset();
        }
public AuthenticationState(string userId, DateTime authTime) {
 AuthenticationState self  = this;
logRecords = new SBLists.ArrayList();
            self.Reset();
this.userId = userId;
// The time is stored as the string sbx200jo.d returns, and SaveToString writes that string back
// unchanged.
this.authTime = sbx200jo.d(authTime);
        }
/// <summary>
/// Releases each record, then the list itself, and calls base.cj last.
/// </summary>
public override void cj() {
int index;
sbx200lv record;
int last = this.logRecords.Count - 1;
index = 0;
object obj;
if(index <= last) {
last++;
do {
record = this.logRecords[index] as sbx200lv;
obj = record; sbx200jo.a(ref obj); record = (sbx200lv)obj;
index++;
} while (index != last);
}
this.logRecords.Clear();
obj = this.logRecords; sbx200jo.a(ref obj); this.logRecords = (SBLists.ArrayList)obj;
base.cj();
}
public void Reset() {
userId = ""; authTime = "";
authMethods = ""; authMethodData = "";
int index;
sbx200lv record;
int last = this.logRecords.Count - 1;
index = 0;
if(index <= last) {
last++;
do {
record = this.logRecords[index] as sbx200lv;
object obj = record; sbx200jo.a(ref obj); record = (sbx200lv)obj;
index++;
} while (index != last);
}
this.logRecords.Clear();
        }
/// <summary>
/// Writes UserID, AuthTime, AuthMethods, AuthMethodData and AuthLog as sibling top-level elements,
/// in that order, and returns InnerXML; LoadFromString finds them again by these names.
/// </summary>
public string SaveToString() {
 AuthenticationState self  = this;
SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
            try {
SBXMLCore.TElXMLDOMElement element = document.CreateElement("UserID");
element.TextContent = userId;
document.AppendChild((SBXMLCore.TElXMLDOMNode)element);
element = document.CreateElement("AuthTime");
element.TextContent = authTime;
document.AppendChild((SBXMLCore.TElXMLDOMNode)element);
element = document.CreateElement("AuthMethods");
element.TextContent = authMethods;
document.AppendChild((SBXMLCore.TElXMLDOMNode)element);
element = document.CreateElement("AuthMethodData");
element.TextContent = authMethodData;
document.AppendChild((SBXMLCore.TElXMLDOMNode)element);
element = self.CreateAuthLogElement(document);
document.AppendChild((SBXMLCore.TElXMLDOMNode)element);
return document.InnerXML;
            } finally {
object obj = document; sbx200jo.a(ref obj); document = (SBXMLCore.TElXMLDOMDocument)obj;
            }
        }
public void LoadFromString(string value) {
 AuthenticationState self  = this;
// Resetting first means any optional element missing from value leaves its field empty instead of
// keeping older data.
self.Reset();
int index;
SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
            try {
                try {
document.InnerXML = value;
SBXMLCore.TElXMLDOMElement element = document.FindNode("UserID") as SBXMLCore.TElXMLDOMElement;
if((element != null)) {
userId = element.TextContent;
} else {
// UserID and AuthTime are required; a missing one goes to sbx200jo.b with 1048580, the same value
// as ErrorCodes.InvalidValue.
sbx200jo.b(1048580, "Invalid authentication state value");
}
element = document.FindNode("AuthTime") as SBXMLCore.TElXMLDOMElement;
if((element != null)) {
authTime = element.TextContent;
} else {
sbx200jo.b(1048580, "Invalid authentication state value");
}
// AuthMethods and AuthMethodData are optional and stay "" when absent.
element = document.FindNode("AuthMethods") as SBXMLCore.TElXMLDOMElement;
if((element != null)) {
authMethods = element.TextContent;
}
element = document.FindNode("AuthMethodData") as SBXMLCore.TElXMLDOMElement;
if((element != null)) {
authMethodData = element.TextContent;
}
element = document.FindNode("AuthLog") as SBXMLCore.TElXMLDOMElement;
if((element != null)) {
sbx200lv record;
int last = element.ChildNodes.Length - 1;
index = 0;
if(index <= last) {
last++;
do {
// Only children named LogRecord become records, each filled from its node by record.a; any other
// child is skipped.
if((element.ChildNodes[index].NodeName == "LogRecord")) {
record = new sbx200lv();
record.a(element.ChildNodes[index]);
logRecords.Add(record);
}
index++;
} while (index != last);
}
}
                } catch (Exception ) {
// Any exception while parsing is reported with the same code as a missing required element.
sbx200jo.b(1048580, "Invalid authentication state value");
                }
            } finally {
object obj = document; sbx200jo.a(ref obj); document = (SBXMLCore.TElXMLDOMDocument)obj;
            }
        }
public void StartAuthMethod(string method, string methodPars, string methodData) {
sbx200lv record = new sbx200lv();
// The start time comes from the current UTC time passed through sbx200jo.d; the authMethods field
// is not touched here.
record.StartTime = sbx200jo.d(SBUtils.__Global.DateTimeUtcNow());
record.AuthMethod = method;
record.AuthMethodPars = methodPars;
record.AuthMethodData = methodData;
logRecords.Add(record);
        }
public void FinishAuthMethod(string token, int result) {
// With no records this does nothing; otherwise it overwrites the last record even if that record
// was already finished.
if((this.logRecords.Count > 0)) {
sbx200lv record = logRecords[logRecords.Count - 1] as sbx200lv;
record.EndTime = sbx200jo.d(SBUtils.__Global.DateTimeUtcNow());
// For the "password" method, the stored token is whatever TElUniversalUser.Password returns after
// the token is assigned to it; any other method stores the token Base64-encoded.
if((record.AuthMethod == "password")) {
SBUsers.TElUniversalUser user = new SBUsers.TElUniversalUser();
                try {
user.Password = token;
record.AuthToken = user.Password;
                } finally {
object obj = user; sbx200jo.a(ref obj); user = (SBUsers.TElUniversalUser)obj;
                }
} else {
record.AuthToken = SBEncoding.__Global.Base64EncodeString(token, true);
}
record.AuthResult = result;
}
        }
/// <summary>
/// UserID and AuthTime have no setters; only the constructor or LoadFromString changes them.
/// </summary>
public string UserID {get {
return userId;
        }}
public string AuthTime {get {
return authTime;
        }}
public string AuthMethods {get {
return authMethods;
}set {
authMethods  = value;
        }}
public string AuthMethodData {get {
return authMethodData;
}set {
authMethodData  = value;
        }}
/// <summary>
/// The log XML is rebuilt from the records on every read.
/// </summary>
public string AuthLog {get {
 AuthenticationState self  = this;
return self.GetAuthLogXml();
        }}

}

}
