/*
 * Holds the data for an error event: a numeric code and a description. Both are read-only
 * properties backed by fields that only this assembly can assign.
 */
using System;

namespace nsoftware.SecureBlackbox {

	public class AsicsignerErrorEventArgs : EventArgs
	{
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode
		{
			get { return _ErrorCode; }
		}
		public string Description
		{
			get { return _Description; }
		}

		// Constructors
		public AsicsignerErrorEventArgs() 
		{
		}
	}
}
