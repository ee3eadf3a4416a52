/*
 * Event-argument classes that carry data to handlers of mail reader events: decryption info
 * needed, error, external decrypt, notification, signature found, signature validated and async
 * completion. Each value sits in an internal field, which code in the same assembly fills before
 * raising the event, and is exposed through a public getter. Most properties are read-only. Data,
 * ValidateSignature and ValidateChain also have setters, so a handler can write a value back into
 * a field the raising code can read afterwards.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace nsoftware.SecureBlackbox
{
    public class MailreaderDecryptionInfoNeededEventArgs : System.EventArgs
	{
		/// <summary>
		/// Charset is internal and has no public property, so handlers cannot see it.
		/// </summary>
		internal string Charset;
		internal string _IssuerRDN;
		public string IssuerRDN
		{
			get { return _IssuerRDN; }
		}
		internal byte[] _SerialNumber;
		/// <summary>
		/// The getter returns the stored array itself, not a copy, so a handler that changes its
		/// bytes changes the array held by these arguments.
		/// </summary>
		public byte[] SerialNumber
		{
			get { return _SerialNumber; }
		}
		internal byte[] _SubjectKeyID;
		public byte[] SubjectKeyID
		{
			get { return _SubjectKeyID; }
		}
	}

	public class MailreaderErrorEventArgs : System.EventArgs
	{
		internal string Charset;
		internal int _ErrorCode;
		public int ErrorCode
		{
			get { return _ErrorCode; }
		}
		internal string _Description;
		public string Description
		{
			get { return _Description; }
		}
	}

	public class MailreaderExternalDecryptEventArgs : System.EventArgs
	{
		internal string Charset;
		internal string _OperationId;
		public string OperationId
		{
			get { return _OperationId; }
		}
		internal string _Algorithm;
		public string Algorithm
		{
			get { return _Algorithm; }
		}
		internal string _Pars;
		public string Pars
		{
			get { return _Pars; }
		}
		internal string _EncryptedData;
		public string EncryptedData
		{
			get { return _EncryptedData; }
		}
		internal string _Data;
        /// <summary>
        /// Unlike the other properties of this class, Data can be set, letting an external-decrypt
        /// handler place its result in _Data for the raising code to read.
        /// </summary>
        public string Data
        {
            get { return _Data; }
            set { _Data = value; }
        }
    }

	public class MailreaderNotificationEventArgs : System.EventArgs
	{
		internal string Charset;
		internal string _EventID;
		public string EventID
		{
			get { return _EventID; }
		}
		internal string _EventParam;
		public string EventParam
		{
			get { return _EventParam; }
		}
	}

	public class MailreaderSignatureFoundEventArgs : System.EventArgs
	{
		internal string Charset;
		internal string _IssuerRDN;
		public string IssuerRDN
		{
			get { return _IssuerRDN; }
		}
		internal byte[] _SerialNumber;
		public byte[] SerialNumber
		{
			get { return _SerialNumber; }
		}
		internal byte[] _SubjectKeyID;
		public byte[] SubjectKeyID
		{
			get { return _SubjectKeyID; }
		}
		internal bool _CertFound;
		public bool CertFound
		{
			get { return _CertFound; }
		}
		internal bool _ValidateSignature;
        /// <summary>
        /// Both flags here are writable, so a handler can change them before the raising code reads
        /// the internal fields.
        /// </summary>
        public bool ValidateSignature
        {
            get { return _ValidateSignature; }
            set { _ValidateSignature = value; }
        }
		internal bool _ValidateChain;
        public bool ValidateChain
        {
            get { return _ValidateChain; }
            set { _ValidateChain = value; }
        }
	}

	public class MailreaderSignatureValidatedEventArgs : System.EventArgs
	{
		internal string Charset;
		internal string _IssuerRDN;
		public string IssuerRDN
		{
			get { return _IssuerRDN; }
		}
		internal byte[] _SerialNumber;
		public byte[] SerialNumber
		{
			get { return _SerialNumber; }
		}
		internal byte[] _SubjectKeyID;
		public byte[] SubjectKeyID
		{
			get { return _SubjectKeyID; }
		}
		internal int _ValidationResult;
		public int ValidationResult
		{
			get { return _ValidationResult; }
		}
	}

	/// <summary>
	/// Unlike the other classes, this one has no Charset field.
	/// </summary>
	public class MailreaderAsyncCompletedEventArgs : System.EventArgs
	{
		internal int _ErrorCode;
		public int ErrorCode
		{
			get { return _ErrorCode; }
		}
		internal string _Description;
		public string Description
		{
			get { return _Description; }
		}
	}

}
