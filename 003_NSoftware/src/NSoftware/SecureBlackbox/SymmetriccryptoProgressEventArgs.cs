using System;
#pragma warning disable 1591

namespace nsoftware.SecureBlackbox {

	/// <summary>The component fires this event very frequently to provide information about the encryption or decryption progress.</summary>
	public class SymmetriccryptoProgressEventArgs : EventArgs
	{
		/// <summary>
		/// Current counts up toward Total, both in bytes.
		/// </summary>
		internal string Charset;
		internal long _Total;
		internal long _Current;
		/// <summary>
		/// The only value a handler can write. Setting it to true asks for the operation to stop.
		/// </summary>
		internal bool _Cancel;

		/// <summary>
		/// The total number of bytes to be processed.
		/// </summary>
		public long Total { get { return _Total; } }
		/// <summary>
		/// The number of bytes processed so far.
		/// </summary>
		public long Current { get { return _Current; } }

		/// <summary>
		/// Indicates whether the operation should be cancelled.
		/// </summary>
		public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }


		/// <summary>
		/// Cancel starts false, so processing continues unless a handler sets it.
		/// </summary>
		public SymmetriccryptoProgressEventArgs() : base()
		{
		}
	}

#pragma warning restore 1591

}
