/*
 * Hands a handler the connection ID, operation ID, hash algorithm, parameters and data for an
 * external signing step.
 */
using System;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591
	public class SamlidpserverExternalSignEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		internal string _SignedData;
		public long ConnectionID { get { return _ConnectionID; } }
		public string OperationId { get { return _OperationId; } }
		public string HashAlgorithm { get { return _HashAlgorithm; } }
		public string Pars { get { return _Pars; } }
		public string Data { get { return _Data; } }
		/// <summary>
		/// SignedData is the only property a handler can set.
		/// </summary>
		public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
	}
}
