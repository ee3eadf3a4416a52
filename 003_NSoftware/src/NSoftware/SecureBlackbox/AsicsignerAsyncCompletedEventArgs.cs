/*
 * Holds the result of an asynchronous completion as an integer error code and a text description.
 * Callers can only read them, and only code in this assembly can set them.
 */
using System;

namespace nsoftware.SecureBlackbox {

	public class AsicsignerAsyncCompletedEventArgs : EventArgs
	{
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
		public AsicsignerAsyncCompletedEventArgs() 
		{
		}
	}
}
