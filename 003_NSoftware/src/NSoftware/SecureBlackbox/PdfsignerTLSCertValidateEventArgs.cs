namespace nsoftware.SecureBlackbox {
using System;
using System.Security.Permissions;
   /// <summary>
   /// The event data used by OnTLSCertValidate event of PDFSigner class.
   /// </summary>
    public class PdfsignerTLSCertValidateEventArgs : EventArgs {

        internal String Charset;
        
        internal string _ServerHostname;
        /// <summary>
        /// Server host name.
        /// </summary>
        /// <remarks> Contains the Host name of the server that the client is connecting to.</remarks>
        public string ServerHostname {
            get {
                return _ServerHostname;
            }
        }

        internal string _ServerIP;
        /// <summary>
        /// Server IP address.
        /// </summary>
        /// <remarks> Contains the IP address of the server that the client is connecting to.</remarks>
        public string ServerIP {
            get {
                return _ServerIP;
            }
        }

                /// <summary>
                /// Defaults to false, so the certificate is refused unless the handler sets this to
                /// true.
                /// </summary>
                internal bool _Accept;
        /// <summary>
        /// Accepts or refuses the certificate.
        /// </summary>
        /// <remarks> Set this parameter to True to instruct the class to accept the certificate, or to False to refuse it. </remarks>
        public bool Accept {
            get {
                return _Accept;
            }
            set {
              _Accept = value;
            }
        }



        /// <summary>
        ///   Creates a new PdfsignerTLSCertValidateEventArgs object.
        /// </summary>
        public PdfsignerTLSCertValidateEventArgs() {}
    }
}
