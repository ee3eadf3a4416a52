/*
 * Reports progress for the current item as Processed of Total, and for the whole operation as
 * OverallProcessed of OverallTotal. Cancel is the only writable member and lets a handler ask for
 * a stop.
 */
using System;

namespace nsoftware.SecureBlackbox {

	using nsoftware.SecureBlackbox.Base;
	using nsoftware.SecureBlackbox.Async;

	public class ArchivereaderProgressEventArgs : EventArgs {
		internal bool _Cancel;
		internal long _Processed;
		internal long _Total;
		internal long _OverallProcessed;
		internal long _OverallTotal;
		internal String Charset;

		public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
		public long Processed { get { return _Processed; } }
		public long Total { get { return _Total; } }
		public long OverallProcessed { get { return _OverallProcessed; } }
		public long OverallTotal { get { return _OverallTotal; } }
	}
}
