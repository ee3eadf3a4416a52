using System;

using SBBaseClasses;
using SBWebDAVCommon;

namespace SBWebDAVServer
{
	/// <summary>
	/// This class contains parameters for the server's CalDAV implementation.
	/// </summary>
	public class TElCalDAVOptions : TSBDisposableBase, IDisposable
	{
		protected internal bool FUseCalDAV;
		protected internal int FMaxResourceSize;
		protected internal DateTime FMinDateTime;
		protected internal DateTime FMaxDateTime;
		protected internal int FMaxRecurrenceInstances;
		protected internal int FMaxAttendeesPerInstance;
		protected internal TSBWebDAVCheckIfCalendarEvent FOnCheckIfCalendar;
		protected internal TSBWebDAVSetAsCalendarEvent FOnSetAsCalendar;
		protected internal TSBCheckUIDUniquenessEvent FOnCheckUIDUniqueness;
		protected internal TSBWebDAVExpandCalendarEvent FOnExpandCalendar;
		protected internal TSBWebDAVCalculateFreeBusyEvent FOnCalculateFreeBusy;

		public TElCalDAVOptions() : base()
		{
			FUseCalDAV = false;
			// A MaxResourceSize of 0 is the default for calendar resources.
			FMaxResourceSize = 0;
			// Default caps: 100 instances per recurrence rule and 50 attendees per instance.
			FMaxRecurrenceInstances = 100;
			FMaxAttendeesPerInstance = 50;
			// The default supported range runs from midnight on 1 January 1950 up to 1 January
			// 2050; expanded recurrences outside it are not produced.
			FMinDateTime = SBUtils.__Global.SBEncodeDateTime(1950, 1, 1, 0, 0, 0, 0);
			FMaxDateTime = SBUtils.__Global.SBEncodeDateTime(2050, 1, 1, 0, 0, 0, 0);
		}

		public override void Destroy()
		{
			base.Destroy();
		}
		
		/// <summary>
		/// Specifies whether CalDAV is used by the server.
		/// </summary>
		public bool UseCalDAV
		{
			get
			{
				return FUseCalDAV;
			}
			set
			{
				FUseCalDAV = value;
			}
		}
		
		/// <summary>
		/// Maximum size in bytes of one calendar resource on the server.
		/// </summary>
		public int MaxResourceSize
		{
			get
			{
				return FMaxResourceSize;
			}
			set
			{
				FMaxResourceSize = value;
			}
		}
		
		/// <summary>
		/// The minimum date and time value that the server can support. Can be used to minimize expansion of recurring events - the server will not expand a recurring event to produce instances with a start date before this value.
		/// </summary>
		public DateTime MinDateTime
		{
			get
			{
				return FMinDateTime;
			}
			set
			{
				FMinDateTime = value;
			}
		}
		
		/// <summary>
		/// The maximum date and time value that the server can support. Can be used to minimize expansion of recurring events - the server will not expand a recurring event to produce instances with a start date after the value.
		/// </summary>
		public DateTime MaxDateTime
		{
			get
			{
				return FMaxDateTime;
			}
			set
			{
				FMaxDateTime = value;
			}
		}
		
		/// <summary>
		/// The maximum number of yielded instances per one RECUR rule that the server can calculate when evaluating the calendar-data CalDAV element's limit-recurrence-set element's end attribute or any of the CALDAV REPORT queries.
		/// </summary>
		public int MaxRecurrenceInstances
		{
			get
			{
				return FMaxRecurrenceInstances;
			}
			set
			{
				FMaxRecurrenceInstances = value;
			}
		}
		
		/// <summary>
		/// Maximum number of attendees per one event instance that the server can calculate when evaluating CALDAV REPORT queries.
		/// </summary>
		public int MaxAttendeesPerInstance
		{
			get
			{
				return FMaxAttendeesPerInstance;
			}
			set
			{
				FMaxAttendeesPerInstance = value;
			}
		}
		
		/// <summary>
		/// This event occurs when the given collection should be set as a calendar collection.
		/// </summary>
		public event TSBWebDAVSetAsCalendarEvent OnSetAsCalendar
		{
			add
			{
				FOnSetAsCalendar = Delegate.Combine(FOnSetAsCalendar, value) as TSBWebDAVSetAsCalendarEvent;
			}
			remove
			{
				FOnSetAsCalendar = Delegate.Remove(FOnSetAsCalendar, value) as TSBWebDAVSetAsCalendarEvent;
			}
		}

		/// <summary>
		/// This event occurs when the server must check if a given collection is a calendar collection.
		/// </summary>
		public event TSBWebDAVCheckIfCalendarEvent OnCheckIfCalendar
		{
			add
			{
				FOnCheckIfCalendar = Delegate.Combine(FOnCheckIfCalendar, value) as TSBWebDAVCheckIfCalendarEvent;
			}
			remove
			{
				FOnCheckIfCalendar = Delegate.Remove(FOnCheckIfCalendar, value) as TSBWebDAVCheckIfCalendarEvent;
			}
		}

		/// <summary>
		/// Supported Schemes are CalDAV + CardDAV.<br>
		/// This event occurs if the application implementing the backend of a WebDAV Server should check the uniqueness of the component's "uid" property. If requested resource exists, function should return True. Otherwise it should return False.
		/// </summary>
		public event TSBCheckUIDUniquenessEvent OnCheckUIDUniqueness
		{
			add
			{
				FOnCheckUIDUniqueness = Delegate.Combine(FOnCheckUIDUniqueness, value) as TSBCheckUIDUniquenessEvent;
			}
			remove
			{
				FOnCheckUIDUniqueness = Delegate.Remove(FOnCheckUIDUniqueness, value) as TSBCheckUIDUniquenessEvent;
			}
		}

		/// <summary>
		/// This event occurs when the server must expand a calendar using "limit-recurrence-set" and the rule "end" attribute as described in RFC 4791.
		/// </summary>
		public event TSBWebDAVExpandCalendarEvent OnExpandCalendar
		{
			add
			{
				FOnExpandCalendar = Delegate.Combine(FOnExpandCalendar, value) as TSBWebDAVExpandCalendarEvent;
			}
			remove
			{
				FOnExpandCalendar = Delegate.Remove(FOnExpandCalendar, value) as TSBWebDAVExpandCalendarEvent;
			}
		}

		/// <summary>
		/// This event occurs when the server should calculate the free/busy time-range using the limit-recurrence-set and the rule "end" attribute as well as all excluded periods.
		/// </summary>
		public event TSBWebDAVCalculateFreeBusyEvent OnCalculateFreeBusy
		{
			add
			{
				FOnCalculateFreeBusy = Delegate.Combine(FOnCalculateFreeBusy, value) as TSBWebDAVCalculateFreeBusyEvent;
			}
			remove
			{
				FOnCalculateFreeBusy = Delegate.Remove(FOnCalculateFreeBusy, value) as TSBWebDAVCalculateFreeBusyEvent;
			}
		}
	}
}
