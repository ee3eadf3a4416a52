/*
 * Event-argument classes for mail reader events: the assembly fills their internal fields, and
 * handlers read them through read-only properties.
 */
using System;

namespace nsoftware.SecureBlackbox {
	#region OnSupercoreIntercept

	public class MailreaderSupercoreInterceptEventArgs : EventArgs {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		#region Properties

				public int OpId {
					get { return _opId; }
				}

				public string Id {
					get { return _id; }
				}

				public object Obj {
					get { return _obj; }
				}

		/// <summary>
		/// Charset is the only settable member here; the other three values can be changed only
		/// from inside the assembly.
		/// </summary>
		public string Charset {
			get {	return _charset; }
			set {	_charset = value; }
		}

		#endregion

		#region Constructors

		public MailreaderSupercoreInterceptEventArgs() : base() {}

		#endregion

	}

	#endregion

	#region OnChainValidated

	public class MailreaderChainValidatedEventArgs : EventArgs {
		/// <summary>
		/// Here Charset is an internal field, not a property, so code outside the assembly cannot
		/// read it.
		/// </summary>
		internal String Charset;
		internal String _SubjectRDN;
		internal int _ValidationResult;
		internal int _ValidationDetails;

		#region Properties

				public String SubjectRDN {
					get { return _SubjectRDN; }
				}

				public int ValidationResult {
					get { return _ValidationResult; }
				}

				public int ValidationDetails {
					get { return _ValidationDetails; }
				}


		#endregion

		#region Constructors

		public MailreaderChainValidatedEventArgs() : base() {}

		#endregion

	}

	#endregion
}
