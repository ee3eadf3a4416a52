/*
 * Declares callbacks given the signed CMS message just before and just after signing.
 */
using System;
using SBX509;
using SBCMS;
using SBConstants;
using SBPKCS7;
using SBTSPCommon;
using SBUtils;

namespace SBTSPServer
{
	public delegate void TSBTSPServerBeforeSignEvent(System.Object Sender, TElSignedCMSMessage CMS);
	public delegate void TSBTSPServerAfterSignEvent(System.Object Sender, TElSignedCMSMessage CMS);
} // namespace SBTSPServer
