/*
 * Holds the data for an external signing request: an operation id, a hash algorithm name,
 * parameters and data, all read-only. SignedData is the one property that a handler can write.
 */
using System;

namespace nsoftware.SecureBlackbox {

	public class AsicsignerExternalSignEventArgs : EventArgs
	{
		internal string Charset;
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		internal string _SignedData;

		public string OperationId
		{
			get { return _OperationId; }
		}
		public string HashAlgorithm
		{
			get { return _HashAlgorithm; }
		}
		public string Pars
		{
			get { return _Pars; }
		}
		public string Data
		{
			get { return _Data; }
		}
		/// <summary>
		/// Because the event args object is shared by reference, a value a handler assigns here can
		/// be read back by the code that raised the event from that same object.
		/// </summary>
		public string SignedData
		{
			get { return _SignedData; }
			set { _SignedData = value; }
		}

		// Constructors
		public AsicsignerExternalSignEventArgs() 
		{
		}
	}
}
