using System;

namespace Secure.Auth.Suite.Mac.Models
{
	/// <summary>
	/// Represents trigger notification info.
	/// </summary>
	internal class NotificationTriggerInfo
	{
		#region Fields

		/// <summary>
		/// The notification trigger date.
		/// </summary>
		internal DateTime TriggerDate;

		/// <summary>
		/// The notification title.
		/// </summary>
		internal string NotificationTitle;

		/// <summary>
		/// The notification message.
		/// </summary>
		internal string NotificationMessage;

		#endregion
	
		#region Constructors
		
		/// <summary>
		/// Initializes a new instance of the <see cref="NotificationTriggerInfo"/> class.
		/// </summary>
		/// <param name="triggerDate">The notification trigger date.</param>
		/// <param name="message">The notification message.</param>
		/// <param name="title">The notification title.</param>
		public NotificationTriggerInfo(DateTime triggerDate, string message, string title)
		{
			// The constructor takes message before title; the fields are set in their declared
			// order.
			TriggerDate = triggerDate;
			NotificationTitle = title;
			NotificationMessage = message;
		}

		#endregion
	}
}
