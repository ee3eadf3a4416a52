/*
 * Holds the read-only URI and index of a reference to resolve. No member here lets a handler pass
 * data back.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierResolveReferenceEventArgs : EventArgs {
		internal string Charset;
		internal string _URI;
		internal int _ReferenceIndex;

		public string URI {
			get { return _URI; }
		}

		public int ReferenceIndex {
			get { return _ReferenceIndex; }
		}
	}

}
