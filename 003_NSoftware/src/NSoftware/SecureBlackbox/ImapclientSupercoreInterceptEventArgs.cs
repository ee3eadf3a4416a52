/*
 * Event argument classes for an IMAP client component. Code in the same assembly fills internal
 * fields before raising each event, and handlers read them through public getters. Only three
 * members accept writes from handlers: Charset on the intercept arguments, Accept on certificate
 * validation, and Cancel on progress. Those are the only values a handler can pass back. Every
 * class except the async-completion one carries a charset field.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientSupercoreInterceptEventArgs : EventArgs
	{
		internal int _opId;
		internal string _id;
		internal object _obj;

		public int OpId { get { return _opId; } }

		public string Id { get { return _id; } }

		public object Obj { get { return _obj; } }

		internal string _charset;
		/// <summary>
		/// Unlike the internal Charset fields in the other classes, this charset is public and
		/// writable, so a handler can change it.
		/// </summary>
		public string Charset { 
			get { return _charset;} 
			set {_charset = value;}
		}
	}

	public class ImapclientBeforeAuthEventArgs : EventArgs
	{
		/// <summary>
		/// Exposes no public members, so handlers get only the fact that the event was raised.
		/// </summary>
		internal string Charset;
	}

	public class ImapclientCertificateValidateEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Address;
		internal bool _Accept;

		public string Address { get { return _Address; } }
		/// <summary>
		/// This is the one writable member in this class, so a handler can carry its accept
		/// decision back to whoever raised the event.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
	}

	public class ImapclientCommandEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Cmd;

		public string Cmd { get { return _Cmd; } }
	}

	public class ImapclientCommandDataEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Cmd;
		internal string _Data;

		public string Cmd { get { return _Cmd; } }
		public string Data { get { return _Data; } }
	}

	public class ImapclientCommandReplyEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Cmd;
		internal string _Reply;

		public string Cmd { get { return _Cmd; } }
		public string Reply { get { return _Reply; } }
	}

	public class ImapclientCommandReplyDataEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Cmd;
		internal string _Data;

		public string Cmd { get { return _Cmd; } }
		public string Data { get { return _Data; } }
	}

	public class ImapclientErrorEventArgs : EventArgs
	{
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class ImapclientMailboxStatusEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Name;
		internal int _TotalMessages;
		internal int _RecentMessages;
		internal int _UnseenMessages;
		internal int _NextUID;
		internal int _UIDValidity;

		public string Name { get { return _Name; } }
		public int TotalMessages { get { return _TotalMessages; } }
		public int RecentMessages { get { return _RecentMessages; } }
		public int UnseenMessages { get { return _UnseenMessages; } }
		public int NextUID { get { return _NextUID; } }
		public int UIDValidity { get { return _UIDValidity; } }
	}

	public class ImapclientNotificationEventArgs : EventArgs
	{
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		public string EventID { get { return _EventID; } }
		public string EventParam { get { return _EventParam; } }
	}

	public class ImapclientProgressEventArgs : EventArgs
	{
		internal string Charset;
		/// <summary>
		/// Total and Current are 64-bit, so values beyond the int range fit, unlike the int
		/// counters in the mailbox status arguments.
		/// </summary>
		internal long _Total;
		internal long _Current;
		internal bool _Cancel;

		public long Total { get { return _Total; } }
		public long Current { get { return _Current; } }
		/// <summary>
		/// Writable, so a handler can set it to ask for the operation to be cancelled.
		/// </summary>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}

	/// <summary>
	/// Has no Charset field, unlike the other argument classes here, and reports its outcome only
	/// through an error code and description.
	/// </summary>
	public class ImapclientAsyncCompletedEventArgs : EventArgs
	{
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}
}
