/*
 * Defines the event-argument classes raised by the mail writer: an intercept hook, errors,
 * external signing, notifications and async completion. Each class stores its values in internal
 * fields that code in this assembly fills, and exposes them through read-only properties. The two
 * exceptions are Charset on the intercept args and SignedData on the external-sign args. These
 * have setters, through which a handler can pass a value back.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
    public class MailwriterSupercoreInterceptEventArgs : EventArgs {
        internal string _charset;
        internal int _opId;
        internal string _id;
        internal object _obj;
        public int OpId {get {return _opId;}}
        public string Id {get {return _id;}}
        public object Obj {get {return _obj;}}
        public string Charset  {get {return _charset;}set {_charset = (string)value;}}
    }
    public class MailwriterErrorEventArgs : EventArgs {
        /// <summary>
        /// Here Charset is a bare internal field with no public property, unlike the intercept
        /// args, so handlers cannot read or change it.
        /// </summary>
        internal string Charset;
        internal int _ErrorCode;
        public int ErrorCode {get {return _ErrorCode;}}
        internal string _Description;
        public string Description {get {return _Description;}}
    }
    public class MailwriterExternalSignEventArgs : EventArgs {
        internal string Charset;
        internal string _OperationId;
        public string OperationId {get {return _OperationId;}}
        internal string _HashAlgorithm;
        public string HashAlgorithm {get {return _HashAlgorithm;}}
        internal string _Pars;
        public string Pars {get {return _Pars;}}
        internal string _Data;
        public string Data {get {return _Data;}}
        internal string _SignedData;
        /// <summary>
        /// The getter returns whatever assembly code placed in _SignedData until a handler
        /// overwrites it.
        /// </summary>
        public string SignedData {get {return _SignedData;}set {_SignedData = (string)value;}}
    }
    public class MailwriterNotificationEventArgs : EventArgs {
        internal string Charset;
        internal string _EventID;
        public string EventID {get {return _EventID;}}
        internal string _EventParam;
        public string EventParam {get {return _EventParam;}}
    }

    /// <summary>
    /// Unlike the other event args here, this class carries no Charset field.
    /// </summary>
    public class MailwriterAsyncCompletedEventArgs : EventArgs {
        internal int _ErrorCode;
        public int ErrorCode {get {return _ErrorCode;}}
        internal string _Description;
        public string Description {get {return _Description;}}
    }
}
