using System;
#pragma warning disable 1591

namespace nsoftware.SecureBlackbox
{
	/// <summary>This event notifies the application about an underlying control flow event.</summary>
	public class SshkeymanagerNotificationEventArgs : EventArgs
	{
		/// <summary>
		/// Filled in by the component before the event is raised. Handlers can only read these
		/// values.
		/// </summary>
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		/// <include file='DocTags.xml' path='docs/doc[@for="SshkeymanagerNotificationEventArgs.EventID"]/*' />
		public string EventID { get { return _EventID; } }
		/// <summary>
		/// A detailed description of the debug information.
		/// </summary>		
		public string EventParam { get { return _EventParam; } }

		/// <summary>
		/// An empty constructor. Values are assigned through the internal fields.
		/// </summary>
		public SshkeymanagerNotificationEventArgs() : base()
		{

		}
	}
#pragma warning restore 1591
}
