using System;
#pragma warning disable 1591

namespace nsoftware.SecureBlackbox
{
	/// <summary>This event notifies the application about an underlying control flow event.</summary>
	public class SymmetriccryptoNotificationEventArgs : EventArgs
	{
		/// <summary>
		/// Filled in by the component before the event is raised. Handlers can only read these
		/// values.
		/// </summary>
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		/// <include file='DocTags.xml' path='docs/doc[@for="SymmetriccryptoNotificationEventArgs.EventID"]/*' />
		public string EventID { get { return _EventID; } }
		/// <summary>
		/// A detailed description of the debug information.
		/// </summary>		
		public string EventParam { get { return _EventParam; } }

		/// <summary>
		/// An empty constructor. Fields are populated by the raising code.
		/// </summary>
		public SymmetriccryptoNotificationEventArgs() : base()
		{

		}
	}
#pragma warning restore 1591
}
