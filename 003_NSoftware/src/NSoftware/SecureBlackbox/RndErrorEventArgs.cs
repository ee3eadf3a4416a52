/*
 * Carries an error code and description to OnError handlers; Rnd fills the internal fields in
 * FireError and handlers can only read them.
 */
using System;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591
	public class RndErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}
}
