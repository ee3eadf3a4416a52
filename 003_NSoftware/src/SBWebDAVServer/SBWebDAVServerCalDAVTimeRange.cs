/*
 * Declares two time-range variants that inherit the start/end attribute parsing of
 * TElWebDAVTimeRangeBase unchanged, and a plain holder that pairs a URL with an index.
 */
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBSharedResource;
using SBBaseClasses;
using SBDumper;

using SBWebDAVMessages;
using SBWebDAVAPI;
using SBWebDAVCommon;
using SBWebDAVServer;

using SBCustomCertStorage;
using SBHTTPCommon;
using SBHTTPServer;
using SBStringList;

using SBXMLCore;
using SBXMLUtils;

namespace SBWebDAVServer
{
	public class TElWebDAVLimitRecurrenceSet : TElWebDAVTimeRangeBase
	{
		public TElWebDAVLimitRecurrenceSet() : base()
		{
		}
	}

	public class TElWebDAVLimitFreeBusySet : TElWebDAVTimeRangeBase
	{
		public TElWebDAVLimitFreeBusySet() : base()
		{
		}
	}

	/// <summary>
	/// Plain data holder with public fields and no behaviour of its own.
	/// </summary>
	internal class TElWebDAVFindMemoryLockHandle
	{
		public string URL;
		public int LastIndex;
	}
}
