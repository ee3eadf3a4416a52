/*
 * Event data for a validated timestamp: the signer's certificate identifiers, the time as a
 * string, and three integer results. Code in this assembly sets each value through internal
 * fields, and none has a public setter. No parsing or range checking happens here, so consumers
 * must interpret the integer codes themselves.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class PdfverifierTimestampValidatedEventArgs : EventArgs {
        internal string Charset;

        internal string _IssuerRDN;
        public string IssuerRDN {
            get {
                return _IssuerRDN;
            }
        }

        internal byte[] _SerialNumber;
        public byte[] SerialNumber {
            get {
                return _SerialNumber;
            }
        }

        internal byte[] _SubjectKeyID;
        public byte[] SubjectKeyID {
            get {
                return _SubjectKeyID;
            }
        }

        internal string _Time;
        /// <summary>
        /// The time is stored and returned as a string, so callers do any date parsing.
        /// </summary>
        public string Time {
            get {
                return _Time;
            }
        }

        internal int _ValidationResult;
        public int ValidationResult {
            get {
                return _ValidationResult;
            }
        }

        internal int _ChainValidationResult;
        /// <summary>
        /// The chain result and the chain details are separate integers, held apart from the
        /// timestamp's own ValidationResult.
        /// </summary>
        public int ChainValidationResult {
            get {
                return _ChainValidationResult;
            }
        }

        internal int _ChainValidationDetails;
        public int ChainValidationDetails {
            get {
                return _ChainValidationDetails;
            }
        }

    }

}
