/*
 * Describes a found signature by its issuer RDN, serial number and subject key ID, and by whether
 * its certificate was found. ValidateSignature and ValidateChain are the only members a handler
 * can write.
 */
using System;

namespace nsoftware.SecureBlackbox {

	using nsoftware.SecureBlackbox.Base;
	using nsoftware.SecureBlackbox.Async;

	public class ArchivereaderSignatureFoundEventArgs : EventArgs {
		internal bool _CertFound;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal bool _ValidateSignature;
		internal bool _ValidateChain;
		internal String Charset;

		public string IssuerRDN { get { return _IssuerRDN; } }
		/// <summary>
		/// Both byte-array getters return the stored arrays themselves, so any change a caller
		/// makes to an array shows in this object.
		/// </summary>
		public byte[] SerialNumber { get { return _SerialNumber; } }
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		public bool CertFound { get { return _CertFound; } }
		public bool ValidateSignature { get { return _ValidateSignature; } set { _ValidateSignature = value; } }
		public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }
	}
}
