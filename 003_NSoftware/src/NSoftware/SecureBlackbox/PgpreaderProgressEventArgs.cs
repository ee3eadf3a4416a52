namespace nsoftware.SecureBlackbox {
	using System;

	/// <summary>
	/// Progress data; Current and Total are long, so inputs over 2 GB fit.
	/// </summary>
	public class PgpreaderProgressEventArgs : System.EventArgs {
		internal string Charset; /* String */
		internal long _Current; /* long */
		internal long _Total; /* long */
		/// <summary>
		/// Written by the handler; true asks for the current operation to stop.
		/// </summary>
		internal bool _Cancel; /* Boolean */

		/// <summary>
		/// Amount of data processed so far.
		/// </summary>
		public long Current {
			get {
				return _Current;
			}
		}

		/// <summary>
		/// Total amount of data in the input.
		/// </summary>
		public long Total {
			get {
				return _Total;
			}
		}

		/// <summary>
		/// Setting this parameter to True requests cancellation of the current operation.
		/// </summary>
		public bool Cancel {
			get {
				return _Cancel;
			}
			set {
				_Cancel = value;
			}
		}

		public PgpreaderProgressEventArgs() {
		}
	}
}
