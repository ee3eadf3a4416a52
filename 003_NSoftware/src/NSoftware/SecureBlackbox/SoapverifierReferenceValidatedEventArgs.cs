/*
 * Holds the outcome for one reference: which reference was checked, by ID, URI, type and index,
 * and whether its digest matched. Every property is read-only, so handlers can see the result but
 * cannot change it.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierReferenceValidatedEventArgs : EventArgs {
		internal string Charset;
		internal string _ID;
		internal string _URI;
		internal string _RefType;
		internal int _ReferenceIndex;
		internal bool _DigestValid;
		
		public string ID {
			get { return _ID; }
		}

		public string URI {
			get { return _URI; }
		}

		public string RefType {
			get { return _RefType; }
		}

		public int ReferenceIndex {
			get { return _ReferenceIndex; }
		}

		public bool DigestValid {
			get { return _DigestValid; }
		}
	}

}
