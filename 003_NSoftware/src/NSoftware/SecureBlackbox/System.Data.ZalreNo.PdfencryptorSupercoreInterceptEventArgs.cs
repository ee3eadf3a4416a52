using System;
using System.ComponentModel;


    namespace nsoftware.SecureBlackbox {
        public class PdfencryptorSupercoreInterceptEventArgs : EventArgs {
            internal String _charset;
            internal int _opId; public int OpId { get { return (int)_opId;} }
            internal String _id; public string Id { get { return (string)_id;} }
            internal object _obj; public object Obj { get { return (object)_obj;} }
            public string Charset { get { return _charset; } set { _charset = value; } }
        
            public PdfencryptorSupercoreInterceptEventArgs() {}
        }

        public class PdfencryptorErrorEventArgs : EventArgs {
            internal String Charset;
            internal int _ErrorCode; public int ErrorCode { get { return (int)_ErrorCode;} }
            internal String _Description; public string Description { get { return (string)_Description;} }
        
            public PdfencryptorErrorEventArgs() {}
        }

}
