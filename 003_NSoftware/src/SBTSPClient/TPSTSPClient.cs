/*
 * Declares the timestamp client's callbacks for sending a request, reporting errors and acting
 * before signing.
 */
using System;
using System.IO;
using SBConstants;
using SBMessageClasses;
using SBPublicKeyCrypto;
using SBPKCS7;
using SBTSPCommon;
using SBUtils;
using SBX509;

namespace SBTSPClient
{
	/// <summary>
	/// The handler carries the request stream to a server, writes the answer into ReplyStream and
	/// sets Succeeded.
	/// </summary>
	public delegate void TSBTimestampNeededEvent(System.Object Sender, Stream RequestStream, Stream ReplyStream, ref Boolean Succeeded);
	public delegate void TSBTSPErrorEvent(System.Object Sender, Int32 ResultCode, Int32 ServerResult, Int32 FailureInfo, String StatusString);
	public delegate void TSBTSPBeforeSignEvent(System.Object Sender, System.Object Signer);
} // namespace SBTSPClient
