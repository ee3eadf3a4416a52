/*
 * Declares the event signatures for the simple FTPS client: file operation progress and results,
 * received data, remote signing, renegotiation, file-name conflicts and listing parsing.
 */
using System;
using SBConstants;
using SBSocket;
using SBPublicKeyCrypto;
using SBJWA;
using SBUtils;
using SBX509;
using SBFTPCommon;
using SBTimeValue;

namespace SBSimpleFTPS
{
	public delegate void TSBFTPFileOperationResultEvent(System.Object Sender, TSBFtpFileOperation Operation, String RemotePath, String LocalPath, Int32 ErrorCode, String Comment, ref Boolean Cancel);
	/// <summary>
	/// Skip leaves out one item, while Cancel stops the whole multi-element operation.
	/// </summary>
	public delegate void TSBFTPFileOperationEvent(System.Object Sender, TSBFtpFileOperation Operation, String RemotePath, String LocalPath, ref Boolean Skip, ref Boolean Cancel);
	public delegate void TSBFTPSBinaryDataEvent(System.Object Sender, Byte[] Data);
	/// <summary>
	/// The handler gets the key material and the Hash, signs it elsewhere, and returns the result
	/// through SignedHash. DataChannel says which channel asked.
	/// </summary>
	public delegate void TSBFTPSRemoteSignEvent(System.Object Sender, Boolean DataChannel, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, Byte[] Hash, ref Byte[] SignedHash);
	public delegate void TSBFTPSDataChannelSetupEvent(System.Object Sender);
	/// <summary>
	/// Allow decides whether a TLS renegotiation may go ahead on the control or the data channel.
	/// </summary>
	public delegate void TSBFTPSRenegotiationRequestEvent(System.Object Sender, Boolean DataChannel, ref Boolean Allow);
	public delegate void TSBFTPSFileNameChangeNeededEvent(System.Object Sender, ref String FileName, ref Boolean Force);
	public delegate void TSBFTPSTextDataAsStringEvent(System.Object Sender, String TextLine);
	public delegate void TSBFTPSTextDataEvent(System.Object Sender, Byte[] TextLine);
	public delegate void TSBFTPSInnerClientEvent(System.Object Sender, SBSimpleFTPS.TElSimpleFTPSClient Client);
	/// <summary>
	/// Setting Handled lets a handler parse a listing line itself. The after-parse delegate can
	/// then mark the parse as failed through Success.
	/// </summary>
	public delegate void TSBFTPSBeforeParseFileListEntry(System.Object Sender, String Entry, TElFTPFileInfo FileInfo, ref Boolean Handled);
	public delegate void TSBFTPSAfterParseFileListEntry(System.Object Sender, String Entry, TElFTPFileInfo FileInfo, ref Boolean Success);

}
