using System;

namespace SBWebDAVServer
{
	public partial class TElWebDAVServer
	{
		/// <summary>Access control (RFC 3744) settings: principal backend and privilege events.</summary>
		public TElWebDAVACLOptions ACLOptions
		{
			get { return FACLOptions; }
		}

		/// <summary>CardDAV (RFC 6352) settings.</summary>
		public TElCardDAVOptions CardDAVOptions
		{
			get { return FCardDAVOptions; }
		}

		/// <summary>CalDAV (RFC 4791) settings.</summary>
		public TElCalDAVOptions CalDAVOptions
		{
			get { return FCalDAVOptions; }
		}
	}
}
