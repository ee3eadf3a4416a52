/*
 * An expand element is parsed exactly like a time range, with Start and End_ filled from its start
 * and end attributes.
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
	public class TElWebDAVExpand : TElWebDAVTimeRangeBase
	{

	}
}
