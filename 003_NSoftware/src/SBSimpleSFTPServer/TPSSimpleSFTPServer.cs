/*
 * Declares one callback that lets a handler supply the SFTP server object by reference.
 */
using System;
using SBUtils;
using SBSftpCommon;
using SBSocket;
using SBSSHCommon;
using SBSftpServer;

namespace SBSimpleSFTPServer
{
	public delegate void TSBSimpleSFTPServerGetServerObjectEvent(System.Object Sender, ref TElSFTPServer Server);
} // namespace SBSimpleSFTPServer
