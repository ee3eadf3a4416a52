// Ftpclient's core is the glue's FTP client (sbx200.FTPClientImpl, readable names); the component calls it by the
// short names below.
global using sbx200bv = global::sbx200.FTPClientImpl;

namespace sbx200
{
	using System.IO;

	/// <summary>The short names Ftpclient calls on its core, each the readable member that does the work.</summary>
	public partial class FTPClientImpl
	{
		public bool r() { return GetAdjustPasvAddress(); }
		public void c(bool value) { SetAdjustPasvAddress(value); }
		public bool p() { return GetEncryptDataChannel(); }
		public void b(bool value) { SetEncryptDataChannel(value); }
		public bool k() { return GetPassiveMode(); }
		public new void a(bool value) { SetPassiveMode(value); }
		public string j() { return GetPassword(); }
		public void e(string value) { SetPassword(value); }
		public long s() { return GetRestartAt(); }
		public new void a(long value) { SetRestartAt(value); }
		public int o() { return GetTransferType(); }
		public void a(int value) { SetTransferType(value); }
		public string h() { return GetUsername(); }
		public void d(string value) { SetUsername(value); }
		public sbx200br m() { return GetControlConnectionInfo(); }
		public sbx200br n() { return GetDataConnectionInfo(); }
		public sbx200bw t() { return GetCurrentListEntry(); }
		public bool u() { return GetConnected(); }

		public void cu() { Abort(); }
		public void r(string accountInfo) { Acct(accountInfo); }
		public void b(byte[] bytes, string remoteFile) { AppendBytes(bytes, remoteFile); }
		public void c(string localFile, string remoteFile) { AppendFile(localFile, remoteFile); }
		public void b(Stream localStream, string remoteFile) { AppendStream(localStream, remoteFile); }
		public void k(string remoteDir) { ChangeDir(remoteDir); }
		public void n(bool gracefulSSLClosure) { ClearCommandChannel(gracefulSSLClosure); }
		public new void a(string address, int port) { Connect(address, port); }
		public void m(string remoteDir) { DeleteDir(remoteDir); }
		public void l(string remoteFile) { DeleteFile(remoteFile); }
		public bool n(string remoteDir) { return DirExists(remoteDir); }
		public void cs() { Disconnect(); }
		public byte[] j(string remoteFile) { return DownloadBytes(remoteFile); }
		public void d(string remoteFile, string localFile) { DownloadFile(remoteFile, localFile); }
		public void e(string remotePath, string localDir) { DownloadFiles(remotePath, localDir); }
		public void a(string remoteFile, Stream localStream) { DownloadStream(remoteFile, localStream); }
		public bool o(string remoteFile) { return FileExists(remoteFile); }
		public string ct() { return GetCurrentDir(); }
		public long p(string remoteFile) { return GetFileSize(remoteFile); }
		public string a(bool includeFiles, bool includeDirectories) { return ListDir(includeFiles, includeDirectories); }
		public void q(string remoteDir) { MakeDir(remoteDir); }
		public void cv() { Noop(); }
		public void f(string sourceFile, string destFile) { Rename(sourceFile, destFile); }
		public int s(string command) { return SendCommand(command); }
		public void a(byte[] bytes, string remoteFile) { UploadBytes(bytes, remoteFile); }
		public void a(string localFile, string remoteFile) { UploadFile(localFile, remoteFile); }
		public void b(string localPath, string remoteDir) { UploadFiles(localPath, remoteDir); }
		public void a(Stream localStream, string remoteFile) { UploadStream(localStream, remoteFile); }
	}
}
