using System;

/// <summary>
/// Events of Ftpserver the FTP server core (sbx200int.sbx200by) raises on its owner; the component implements them
/// (as IFtpServerEventSink).
/// </summary>
public interface sbx200bx
{
	void FireAccept(string remoteAddress, int remotePort, bool[] accept);
	void FireAfterChangeDirectory(long connectionID, string directory, int[] operationStatus);
	void FireAfterCreateDirectory(long connectionID, string directory, int[] operationStatus);
	void FireAfterRemoveDirectory(long connectionID, string directory, int[] operationStatus);
	void FireAfterRemoveFile(long connectionID, string path, int[] operationStatus);
	void FireAfterRenameFile(long connectionID, string oldPath, string newPath, int[] operationStatus);
	void FireAfterRequestAttributes(long connectionID, string path, int[] operationStatus);
	void FireAuthAttempt(long connectionID, string username, string password, bool[] allow);
	void FireBeforeChangeDirectory(long connectionID, string directory, int[] action);
	void FireBeforeCreateDirectory(long connectionID, string directory, int[] action);
	void FireBeforeDownloadFile(long connectionID, string path, long restartAt, int[] action);
	void FireBeforeFind(long connectionID, string directory, int[] action);
	void FireBeforeRemoveDirectory(long connectionID, string directory, int[] action);
	void FireBeforeRemoveFile(long connectionID, string path, int[] action);
	void FireBeforeRenameFile(long connectionID, string oldPath, string newPath, int[] action);
	void FireBeforeRequestAttributes(long connectionID, string path, int[] action);
	void FireBeforeSendReply(long connectionID, int[] code, string[] reply, string command);
	void FireBeforeUploadFile(long connectionID, string path, long restartAt, bool append, int[] action);
	void FireCertificateValidate(long connectionID, bool[] accept);
	void FireChangeDirectory(long connectionID, string[] directory, int[] operationStatus);
	void FireCommandProcessed(long connectionID, string currentDirectory, string command, int replyCode);
	void FireCommandReceived(long connectionID, string command, string parameters, bool[] ignore);
	void FireConnect(long connectionID, string remoteAddress, int port);
	void FireCreateDirectory(long connectionID, string[] directory, int[] operationStatus);
	void FireDisconnect(long connectionID);
	void FireDownloadFile(long connectionID, string path, long restartAt, int[] operationStatus);
	void FireError(int errorCode, string description);
	void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireFindClose(long connectionID, int[] operationStatus);
	void FireFindInit(long connectionID, string[] directory, int[] operationStatus);
	void FireFindNext(long connectionID, int[] operationStatus);
	void FireNotification(string eventID, string eventParam);
	void FireReadFile(long connectionID, int size, int[] operationStatus);
	void FireRemoveDirectory(long connectionID, string[] directory, int[] operationStatus);
	void FireRemoveFile(long connectionID, string path, int[] operationStatus);
	void FireRenameFile(long connectionID, string oldPath, string newPath, int[] operationStatus);
	void FireRequestAttributes(long connectionID, string path, int[] operationStatus);
	void FireTransferCompleted(long connectionID, int[] operationStatus);
	void FireUploadFile(long connectionID, string path, long restartAt, bool append, int[] operationStatus);
	void FireWriteFile(long connectionID, int[] operationStatus);
}

// Event delegates of the FTP server core (its OnAccept ... OnAfterRequestAttributes). No file raises or subscribes
// them; their parameters are those of the FTP server component's events, after the sender.
public delegate void sbx200nt(object sender, string remoteAddress, int remotePort, bool[] accept);
public delegate void sbx200nu(object sender, long connectionID, string remoteAddress, int port);
public delegate void sbx200nv(object sender, long connectionID, string username, string password, bool[] allow);
public delegate void sbx200nw(object sender, long connectionID, string command, string parameters, bool[] ignore);
public delegate void sbx200nx(object sender, long connectionID, string currentDirectory, string command, int replyCode);
public delegate void sbx200ny(object sender, long connectionID, int[] code, string[] reply, string command);
public delegate void sbx200nz(object sender, long connectionID);
public delegate void sbx200n0(object sender, long connectionID, string directory, int[] action);
public delegate void sbx200n1(object sender, long connectionID, string directory, int[] action);
public delegate void sbx200n2(object sender, long connectionID, string path, long restartAt, bool append, int[] action);
public delegate void sbx200n3(object sender, long connectionID, string path, long restartAt, int[] action);
public delegate void sbx200n4(object sender, long connectionID, string directory, int[] action);
public delegate void sbx200n5(object sender, long connectionID, string path, int[] action);
public delegate void sbx200n6(object sender, long connectionID, string oldPath, string newPath, int[] action);
public delegate void sbx200n7(object sender, long connectionID, string directory, int[] action);
public delegate void sbx200n8(object sender, long connectionID, string path, int[] action);
public delegate void sbx200n9(object sender, long connectionID, string[] directory, int[] operationStatus);
public delegate void sbx200oa(object sender, long connectionID, string[] directory, int[] operationStatus);
public delegate void sbx200ob(object sender, long connectionID, string path, long restartAt, bool append, int[] operationStatus);
public delegate void sbx200oc(object sender, long connectionID, string path, long restartAt, int[] operationStatus);
public delegate void sbx200od(object sender, long connectionID, int[] operationStatus);
public delegate void sbx200oe(object sender, long connectionID, int size, int[] operationStatus);
public delegate void sbx200of(object sender, long connectionID, int[] operationStatus);
public delegate void sbx200og(object sender, long connectionID, string[] directory, int[] operationStatus);
public delegate void sbx200oh(object sender, long connectionID, string path, int[] operationStatus);
public delegate void sbx200oi(object sender, long connectionID, string oldPath, string newPath, int[] operationStatus);
public delegate void sbx200oj(object sender, long connectionID, string[] directory, int[] operationStatus);
public delegate void sbx200ok(object sender, long connectionID, int[] operationStatus);
public delegate void sbx200ol(object sender, long connectionID, int[] operationStatus);
public delegate void sbx200om(object sender, long connectionID, string path, int[] operationStatus);
public delegate void sbx200on(object sender, long connectionID, string directory, int[] operationStatus);
public delegate void sbx200oo(object sender, long connectionID, string directory, int[] operationStatus);
public delegate void sbx200op(object sender, long connectionID, string directory, int[] operationStatus);
public delegate void sbx200oq(object sender, long connectionID, string path, int[] operationStatus);
public delegate void sbx200or(object sender, long connectionID, string oldPath, string newPath, int[] operationStatus);
public delegate void sbx200os(object sender, long connectionID, string path, int[] operationStatus);
