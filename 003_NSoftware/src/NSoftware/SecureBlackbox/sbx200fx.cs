using System;
using System.Globalization;
using System.IO;
using System.Text;
using SBSftpCommon;
using SBTypes;

namespace nsoftware.SecureBlackbox {

	/// <summary>
	/// The SFTP client core of Sftpclient, over the library's simple SFTP client (SBSimpleSftp.TElSimpleSFTPClient), joined
	/// as the SSH client core sbx200gm is: a sbx200kg with the owner/sync object, events raised through the owner's sbx200fw,
	/// the glue objects (connection info, key, list entry, proxy, socket and SSH settings) held here and, as sbx200gm does,
	/// applied to the simple client on Connect; the server key is checked against TrustedKeysFile as sbx200gm checks it.
	/// Remote paths that are not absolute are taken relative to the current directory (GetCurrentDir / ChangeDir).
	/// File attributes as text: "Name=Value" pairs joined by ';' (Size, UID, GID, Permissions (octal), ATime, MTime (UTC,
	/// yyyy-MM-ddTHH:mm:ssZ), Directory (read only)); only the attributes the server sent are written.
	/// </summary>
	public class sbx200fx : sbx200kg {
		protected internal sbx200fw pg_sys;
		protected internal SBSimpleSftp.TElSimpleSFTPClient pg_sftp;
		protected internal SBSSHKeyStorage.TElSSHMemoryKeyStorage pg_fkeystore;
		protected internal sbx200fy pg_connectinfo;
		protected internal sbx200fz pg_curentry;
		protected internal sbx200ab pg_extcryptoparams;
		protected internal sbx200ae pg_proxy;
		protected internal sbx200af pg_socks;
		protected internal sbx200f1 pg_sshset;
		protected internal sbx200f0 FKey;
		protected internal sbx200f0 FServerKey;
		protected internal bool FForceCompression;
		protected internal int FMinVersion;
		protected internal int FMaxVersion;
		protected internal string FTrustedKeysFile;
		protected internal string FCurrentDir;

		public sbx200fx(object A_0, object A_1) : base(A_0, A_1)
		{
			pg_sys = A_0 as sbx200fw;
			pg_fkeystore = new SBSSHKeyStorage.TElSSHMemoryKeyStorage((SBBaseClasses.Component) null);
			pg_sftp = new SBSimpleSftp.TElSimpleSFTPClient();
			pg_sftp.KeyStorage = pg_fkeystore;
			pg_sftp.OnProgress += pg_sftp_OnProgress;
			pg_sftp.OnKeyValidate += pg_sftp_OnKeyValidate;
			pg_sftp.OnAuthenticationFailed += pg_sftp_OnAuthenticationFailed;
			pg_sftp.OnAuthenticationSuccess += pg_sftp_OnAuthenticationSuccess;
			pg_sftp.OnBanner += pg_sftp_OnBanner;
			pg_sftp.OnError += pg_sftp_OnError;
			pg_sftp.OnAuthenticationAttempt += pg_sftp_OnAuthenticationAttempt;
			pg_sftp.OnPasswordChangeRequest += pg_sftp_OnPasswordChangeRequest;
			pg_sftp.OnPrivateKeyNeeded += pg_sftp_OnPrivateKeyNeeded;
			pg_sftp.OnCloseConnection += pg_sftp_OnCloseConnection;
			pg_sftp.OnFileOperation += pg_sftp_OnFileOperation;
			pg_sftp.OnFileOperationResult += pg_sftp_OnFileOperationResult;
			pg_sftp.OnAuthenticationStart += pg_sftp_OnAuthenticationStart;
			pg_sftp.OnKexInitReceived += pg_sftp_OnKexInitReceived;
			pg_connectinfo = new sbx200fy();
			pg_extcryptoparams = new sbx200ab();
			pg_proxy = new sbx200ae();
			pg_socks = new sbx200af();
			pg_sshset = new sbx200f1();
			FCurrentDir = "";
			FTrustedKeysFile = "";
		}

		public override void cj()
		{
			if (pg_sftp != null) {
				if (pg_sftp.Active) {
					pg_sftp.Close(true);
				}
				pg_sftp.Dispose();
				pg_sftp = null;
			}
			base.cj();
		}

		protected internal void pg_sftp_OnProgress(object Sender, long Total, long Current, ref bool Cancel)
		{
			if (pg_sys != null) {
				bool[] cancel = new bool[] { Cancel };
				pg_sys.FireProgress(Total, Current, cancel);
				Cancel = cancel[0];
			}
		}

		protected internal void pg_sftp_OnKeyValidate(object A_0, SBSSHKeyStorage.TElSSHKey A_1, ref bool A_2)
		{
			A_2 = ValidateServerKey(A_1);
		}

		/// <summary>
		/// The server key check of the SSH client core (sbx200gm.pg_ssh_OnKeyValidate): the key is kept (ServerKey, connection
		/// info); a key whose algorithm and SHA-1 fingerprint stand in TrustedKeysFile is accepted (KnownKeyReceived); any other
		/// goes to UnknownKeyReceived, whose action (offered 1 when SSHSettings.TrustAllKeys, else 3) decides: 1 accepts for this
		/// session, 2 also adds the key to TrustedKeysFile (when one is set), anything else rejects. No owner: rejected.
		/// </summary>
		public bool ValidateServerKey(SBSSHKeyStorage.TElSSHKey A_0)
		{
			if (FServerKey == null) {
				FServerKey = new sbx200f0();
			}
			FServerKey.a(A_0);
			pg_connectinfo.ServerKeyFingerprint = A_0.FingerprintSHA256String;
			pg_connectinfo.ServerKeyBits = A_0.Bits;
			SBSSHKeyStorage.TElSSHMemoryKeyStorage store = new SBSSHKeyStorage.TElSSHMemoryKeyStorage((SBBaseClasses.Component) null);
			try {
				if (!string.IsNullOrEmpty(FTrustedKeysFile) && File.Exists(FTrustedKeysFile)) {
					try {
						store.LoadPublic(FTrustedKeysFile);
					}
					catch (Exception) {
						sbx200jo.b(34603009, "Failed to load the trusted keys");
					}
				}
				string algorithm = sbx200tl.c(A_0.Algorithm);
				for (int i = 0; i < store.Count; i++) {
					if (store[i].Algorithm == A_0.Algorithm && string.Equals(store[i].FingerprintSHA1String, A_0.FingerprintSHA1String)) {
						if (pg_sys != null) {
							pg_sys.FireKnownKeyReceived(algorithm, A_0.Bits, A_0.FingerprintSHA256String);
						}
						return true;
					}
				}
				if (pg_sys == null) {
					return false;
				}
				int[] action = sbx200jo.c(pg_sshset.af() ? 1 : 3);
				pg_sys.FireUnknownKeyReceived(algorithm, A_0.Bits, A_0.FingerprintSHA256String, action);
				switch (sbx200jo.a(action)) {
					case 1:
						return true;
					case 2:
						if (!string.IsNullOrEmpty(FTrustedKeysFile)) {
							store.Add(A_0);
							store[store.Count - 1].Comment = "";
							store.SavePublic(FTrustedKeysFile);
						}
						return true;
				}
				return false;
			}
			finally {
				store.Dispose();
			}
		}

		/// <summary>As sbx200gm: the client key's details go to the connection info when it is tried (type 2).</summary>
		protected internal void pg_sftp_OnAuthenticationAttempt(object A_0, int A_1, object A_2)
		{
			if (A_1 == 2 && FKey != null) {
				pg_connectinfo.ClientKeyAlgorithm = FKey.Algorithm;
				pg_connectinfo.ClientKeyFingerprint = FKey.FingerprintSHA256;
				pg_connectinfo.ClientKeyBits = FKey.Bits;
			}
			if (pg_sys != null) {
				pg_sys.FireAuthAttempt(A_1);
			}
		}

		protected internal void pg_sftp_OnPasswordChangeRequest(object A_0, string A_1, ref string A_2, ref bool A_3)
		{
			if (pg_sys != null) {
				string[] password = sbx200jo.p(A_2);
				bool[] cancel = sbx200jo.b(A_3);
				pg_sys.FirePasswordChangeRequest(A_1, password, cancel);
				A_2 = sbx200jo.a(password);
				A_3 = sbx200jo.a(cancel);
			}
		}

		/// <summary>As sbx200gm: the key asked for is Key while the event runs; what the handler loads goes back to the engine.</summary>
		protected internal void pg_sftp_OnPrivateKeyNeeded(object A_0, SBSSHKeyStorage.TElSSHKey A_1, ref bool A_2)
		{
			if (pg_sys != null) {
				bool[] skip = sbx200jo.b(A_2);
				if (FKey == null) {
					FKey = new sbx200f0();
				}
				FKey.a(A_1);
				pg_sys.FirePrivateKeyNeeded(skip);
				FKey.NativeKey.Copy(ref A_1);
				A_2 = sbx200jo.a(skip);
			}
		}

		/// <summary>As sbx200gm: the negotiated algorithms go to the connection info when authentication starts (after the key
		/// exchange); key exchange bits are not derived (0).</summary>
		protected internal void pg_sftp_OnAuthenticationStart(object A_0, int A_1)
		{
			pg_connectinfo.a(pg_sftp.EncryptionAlgorithmClientToServer);
			pg_connectinfo.OutboundEncryptionKeyBits = SBSSHConstants.__Global.SSH2CipherKeyLengths[(int) (pg_sftp.EncryptionAlgorithmClientToServer)];
			pg_connectinfo.b(pg_sftp.EncryptionAlgorithmServerToClient);
			pg_connectinfo.InboundEncryptionKeyBits = SBSSHConstants.__Global.SSH2CipherKeyLengths[(int) (pg_sftp.EncryptionAlgorithmServerToClient)];
			pg_connectinfo.c(pg_sftp.MacAlgorithmClientToServer);
			pg_connectinfo.d(pg_sftp.MacAlgorithmServerToClient);
			pg_connectinfo.e(pg_sftp.CompressionAlgorithmClientToServer);
			pg_connectinfo.f(pg_sftp.CompressionAlgorithmServerToClient);
			pg_connectinfo.g(pg_sftp.KexAlgorithm);
			pg_connectinfo.KexBits = 0;
			pg_connectinfo.h(pg_sftp.PublicKeyAlgorithm);
		}

		protected internal void pg_sftp_OnKexInitReceived(object A_0, SBStringList.TElStringList A_1)
		{
			pg_connectinfo.KexLines = A_1.Text;
			pg_connectinfo.ServerSoftwareName = pg_sftp.ServerSoftwareName;
		}

		/// <summary>As sbx200gm: a close on error is Disconnect(0), a plain close Disconnect(1).</summary>
		protected internal void pg_sftp_OnCloseConnection(object A_0, SBUtils.TSBCloseReason A_1)
		{
			if (pg_sys != null) {
				if (A_1 == SBUtils.TSBCloseReason.crError) {
					pg_sys.FireDisconnect(0);
				}
				else if (A_1 == SBUtils.TSBCloseReason.crClose) {
					pg_sys.FireDisconnect(1);
				}
			}
		}

		/// <summary>Operation numbers are the engine's (download 0, upload 1, delete 2, make directory 3).</summary>
		protected internal void pg_sftp_OnFileOperation(object A_0, TSBSftpFileOperation A_1, string A_2, string A_3, ref bool A_4, ref bool A_5)
		{
			if (pg_sys != null) {
				bool[] skip = sbx200jo.b(A_4);
				bool[] cancel = sbx200jo.b(A_5);
				pg_sys.FireFileOperation((int) A_1, A_2, A_3, skip, cancel);
				A_4 = sbx200jo.a(skip);
				A_5 = sbx200jo.a(cancel);
			}
		}

		protected internal void pg_sftp_OnFileOperationResult(object A_0, TSBSftpFileOperation A_1, string A_2, string A_3, int A_4, string A_5, ref bool A_6)
		{
			if (pg_sys != null) {
				bool[] cancel = sbx200jo.b(A_6);
				pg_sys.FireFileOperationResult((int) A_1, A_2, A_3, A_4, A_5, cancel);
				A_6 = sbx200jo.a(cancel);
			}
		}

		protected internal void pg_sftp_OnAuthenticationFailed(object A_0, int A_1)
		{
			if (pg_sys != null) {
				pg_sys.FireAuthFailed(A_1);
			}
		}

		protected internal void pg_sftp_OnAuthenticationSuccess(object A_0)
		{
			if (pg_sys != null) {
				pg_sys.FireAuthSucceeded();
			}
		}

		/// <summary>Errors of the connection raise Error; the failing call itself reports the failure.</summary>
		protected internal void pg_sftp_OnError(object A_0, int A_1, bool A_2, bool A_3)
		{
			if (pg_sys != null) {
				pg_sys.FireError(A_1, "");
			}
		}

		protected internal void pg_sftp_OnBanner(object A_0, byte[] A_1, byte[] A_2)
		{
			if (pg_sys != null) {
				pg_sys.FireBanner(A_1, A_2);
			}
		}

		/// <summary>A remote path as the server takes it: relative ones under the current directory.</summary>
		protected internal string FullPath(string A_0)
		{
			if (A_0 == null) {
				A_0 = "";
			}
			if (A_0.StartsWith("/") || FCurrentDir.Length == 0) {
				return A_0;
			}
			if (A_0.Length == 0) {
				return FCurrentDir;
			}
			return FCurrentDir.EndsWith("/") ? FCurrentDir + A_0 : FCurrentDir + "/" + A_0;
		}

		protected internal void CheckConnected()
		{
			if (!pg_sftp.Active) {
				sbx200jo.b(1048580, "The component is not connected");
			}
		}

		// objects
		public sbx200fy p() { return pg_connectinfo; }
		public sbx200fz ab() { return pg_curentry; }
		public sbx200ab bd() { return pg_extcryptoparams; }
		public sbx200f0 j() { return FKey; }
		public void a(sbx200f0 A_0) { FKey = A_0; }
		public sbx200ae m() { return pg_proxy; }
		public sbx200f0 k() { return FServerKey; }
		public sbx200af n() { return pg_socks; }
		public sbx200f1 o() { return pg_sshset; }

		// plain properties
		public int z() { return pg_sftp.AuthAttempts; }
		public void f(int A_0) { pg_sftp.AuthAttempts = A_0; }
		public bool t() { return pg_sftp.AutoAdjustTransferBlock; }
		public void a(bool A_0) { pg_sftp.AutoAdjustTransferBlock = A_0; }
		public bool ac() { return pg_sftp.Active; }
		public int w() { return pg_sftp.DownloadBlockSize; }
		public void e(int A_0) { pg_sftp.DownloadBlockSize = A_0; }
		public bool x() { return FForceCompression; }
		public void b(bool A_0) { FForceCompression = A_0; }
		public int s() { return FMaxVersion; }
		public void b(int A_0) { FMaxVersion = A_0; }
		public int r() { return FMinVersion; }
		public new void a(int A_0) { FMinVersion = A_0; }
		public string h() { return pg_sftp.Password; }
		public void p(string A_0) { pg_sftp.Password = A_0; }
		public int u() { return pg_sftp.PipelineLength; }
		public void c(int A_0) { pg_sftp.PipelineLength = A_0; }
		public string ad() { return FTrustedKeysFile; }
		public void q(string A_0) { FTrustedKeysFile = A_0; }
		public int v() { return pg_sftp.UploadBlockSize; }
		public void d(int A_0) { pg_sftp.UploadBlockSize = A_0; }
		public string g() { return pg_sftp.Username; }
		public void o(string A_0) { pg_sftp.Username = A_0; }
		public bool y() { return pg_sftp.UseUTF8; }
		public void c(bool A_0) { pg_sftp.UseUTF8 = A_0; }
		public int aa() { return pg_sftp.Active ? pg_sftp.Version : 0; }

		// operations
		/// <summary>Connect: SFTP versions MinSFTPVersion..MaxSFTPVersion offered, the client key (if any) in the key storage,
		/// the settings applied (SetUpConnection); the configured client is handed to SupercoreIntercept before it opens.</summary>
		public void a(string A_0, int A_1)
		{
			if (sbx200jo.y(A_0)) {
				sbx200jo.b(1048577, "No address specified");
			}
			if (pg_sftp.Active) {
				sbx200jo.b(1048579, "The component is already connected");
			}
			short versions = 0;
			for (int i = Math.Max(0, FMinVersion); i <= Math.Min(6, FMaxVersion); i++) {
				versions |= (short) (1 << i);
			}
			pg_sftp.Versions = versions;
			pg_fkeystore.Clear();
			if (FKey != null) {
				pg_fkeystore.Add(FKey.NativeKey);
			}
			pg_sftp.Address = A_0;
			pg_sftp.Port = (A_1 == 0) ? 22 : A_1;
			SetUpConnection();
			a(0, "SFTPClient.BeforeOpen.SFTPClient", (object) pg_sftp);
			try {
				pg_sftp.Open();
			}
			catch (Exception E) {
				sbx200ki.a(E, "Connection failed");
			}
			finally {
				if (pg_proxy.ProxyType == 3) {
					pg_proxy.ResponseHeaders = pg_sftp.WebTunnelResponseHeaders.Text;
					pg_proxy.ResponseBody = pg_sftp.WebTunnelResponseBody;
				}
			}
			FCurrentDir = pg_sftp.RequestAbsolutePath(".");
		}

		/// <summary>
		/// The settings onto the simple client before it opens, as sbx200gm.pg_SetUpVals: SSH settings (algorithm lists, software
		/// name, compression (forced when ForceCompression or SSHSettings.ForceCompression), window and packet sizes), public key
		/// authentication only with a client key; proxy 1/2 SOCKS (2: SOCKS version 1; a username turns SOCKS authentication
		/// on), 3 web tunnel, 4 (HTTP) refused, any other none; the socket settings.
		/// </summary>
		protected internal void SetUpConnection()
		{
			pg_sshset.a(pg_sftp.FClient);
			pg_sftp.ForceCompression = FForceCompression || pg_sshset.ForceCompression;
			pg_sftp.AutoAdjustCiphers = pg_sshset.AutoAdjustCiphers;
			pg_sftp.DefaultWindowSize = pg_sshset.DefaultWindowSize;
			pg_sftp.MinWindowSize = pg_sshset.MinWindowSize;
			pg_sftp.MaxSSHPacketSize = pg_sshset.MaxSSHPacketSize;
			pg_sftp.RequestPasswordChange = pg_sshset.RequestPasswordChange;
			pg_sftp.AuthenticationTypes = (FKey != null) ? (pg_sftp.AuthenticationTypes | 2) : (pg_sftp.AuthenticationTypes & 65533);
			int type = pg_proxy.ProxyType;
			if (type == 4) {
				sbx200jo.b(1048578, "Cannot use the HTTP proxy server");
			}
			bool socks = type == 1 || type == 2;
			bool tunnel = type == 3;
			pg_sftp.UseSocks = socks && pg_proxy.UseProxy;
			pg_sftp.SocksServer = socks ? pg_proxy.Address : "";
			pg_sftp.SocksPort = socks ? pg_proxy.Port : 0;
			pg_sftp.SocksUserCode = socks ? pg_proxy.Username : "";
			pg_sftp.SocksPassword = socks ? pg_proxy.Password : "";
			pg_sftp.SocksAuthentication = (socks && !string.IsNullOrEmpty(pg_proxy.Username)) ? 1 : 0;
			pg_sftp.SocksUseIPv6 = socks && pg_proxy.UseIPv6;
			pg_sftp.SocksVersion = (type == 2) ? 1 : 0;
			pg_sftp.UseWebTunneling = tunnel && pg_proxy.UseProxy;
			pg_sftp.WebTunnelAddress = tunnel ? pg_proxy.Address : "";
			pg_sftp.WebTunnelPort = tunnel ? pg_proxy.Port : 0;
			pg_sftp.WebTunnelUserId = tunnel ? pg_proxy.Username : "";
			pg_sftp.WebTunnelPassword = tunnel ? pg_proxy.Password : "";
			pg_sftp.WebTunnelAuthentication = tunnel ? pg_proxy.AuthenticationValue : 0;
			pg_sftp.WebTunnelRequestHeaders.Text = tunnel ? pg_proxy.RequestHeaders : "";
			pg_sftp.LocalAddress = pg_socks.LocalAddress;
			pg_sftp.LocalPort = pg_socks.LocalPort;
			pg_sftp.SocketTimeout = pg_socks.Timeout;
			pg_sftp.IncomingSpeedLimit = pg_socks.IncomingSpeedLimit;
			pg_sftp.OutgoingSpeedLimit = pg_socks.OutgoingSpeedLimit;
			pg_sftp.UseIPv6 = pg_socks.UseIPv6;
		}

		public void cs()
		{
			if (pg_sftp.Active) {
				pg_sftp.Close(false);
			}
			FCurrentDir = "";
		}

		public string ct() { return FCurrentDir; }

		public string ae(string A_0) { CheckConnected(); return pg_sftp.RequestAbsolutePath(FullPath(A_0)); }

		/// <summary>ChangeDir: the directory must exist; the current directory becomes its absolute path.</summary>
		public void ab(string A_0)
		{
			CheckConnected();
			string path = pg_sftp.RequestAbsolutePath(FullPath(A_0));
			if (!pg_sftp.DirExists(path)) {
				sbx200jo.b(1048581, "Directory not found");
			}
			FCurrentDir = path;
		}

		public void a(string A_0, string A_1, bool A_2)
		{
			CheckConnected();
			if (A_2) {
				pg_sftp.CreateHardLink(FullPath(A_0), A_1);
			}
			else {
				pg_sftp.CreateSymLink(FullPath(A_0), A_1);
			}
		}

		public void ad(string A_0) { CheckConnected(); pg_sftp.RemoveDirectory(FullPath(A_0)); }
		public void ac(string A_0) { CheckConnected(); pg_sftp.RemoveFile(FullPath(A_0)); }
		public void a(string A_0, string A_1, bool A_2, bool A_3) { CheckConnected(); pg_sftp.RemoveFiles(FullPath(A_0), A_1, A_2, A_3); }
		public bool af(string A_0) { CheckConnected(); return pg_sftp.DirExists(FullPath(A_0)); }
		public bool ag(string A_0) { CheckConnected(); return pg_sftp.FileExists(FullPath(A_0)); }
		public long ah(string A_0) { CheckConnected(); return pg_sftp.GetFileSize(FullPath(A_0)); }
		public void ai(string A_0) { CheckConnected(); pg_sftp.MakeDirectory(FullPath(A_0), null); }
		public void e(string A_0, string A_1) { CheckConnected(); pg_sftp.RenameFile(FullPath(A_0), FullPath(A_1)); }

		public byte[] aa(string A_0)
		{
			CheckConnected();
			MemoryStream ms = new MemoryStream();
			pg_sftp.DownloadStream(FullPath(A_0), ms, TSBFileTransferMode.ftmOverwrite);
			return ms.ToArray();
		}

		public void c(string A_0, string A_1) { CheckConnected(); pg_sftp.DownloadFile(FullPath(A_0), A_1); }
		public void a(string A_0, Stream A_1) { CheckConnected(); pg_sftp.DownloadStream(FullPath(A_0), A_1, TSBFileTransferMode.ftmOverwrite); }
		public void a(byte[] A_0, string A_1) { CheckConnected(); pg_sftp.UploadStream(new MemoryStream(A_0 ?? new byte[0]), FullPath(A_1), TSBFileTransferMode.ftmOverwrite); }
		public void a(string A_0, string A_1) { CheckConnected(); pg_sftp.UploadFile(A_0, FullPath(A_1)); }
		public void a(Stream A_0, string A_1) { CheckConnected(); pg_sftp.UploadStream(A_0, FullPath(A_1), TSBFileTransferMode.ftmOverwrite); }

		/// <summary>DownloadFiles: remotePath is a directory and file mask ("dir/*.txt"); matching files go to localDir.</summary>
		public void d(string A_0, string A_1)
		{
			CheckConnected();
			string path = FullPath(A_0);
			int p = path.LastIndexOf('/');
			string dir = p < 0 ? FCurrentDir : (p == 0 ? "/" : path.Substring(0, p));
			string mask = p < 0 ? path : path.Substring(p + 1);
			pg_sftp.DownloadFiles(dir, mask.Length == 0 ? "*" : mask, A_1, TSBFileTransferMode.ftmOverwrite, true, TSBCaseConversion.sccNone, false);
		}

		/// <summary>UploadFiles: localPath is a local directory and file mask; matching files go to remoteDir.</summary>
		public void b(string A_0, string A_1)
		{
			CheckConnected();
			string dir = Path.GetDirectoryName(A_0);
			string mask = Path.GetFileName(A_0);
			pg_sftp.UploadFiles(string.IsNullOrEmpty(dir) ? "." : dir, mask.Length == 0 ? "*" : mask, FullPath(A_1), TSBFileTransferMode.ftmOverwrite, true, TSBCaseConversion.sccNone, false);
		}

		public byte[] aj(string A_0) { CheckConnected(); return pg_sftp.ExecuteSSHCommand(A_0); }

		public byte[] a(string A_0, byte[] A_1)
		{
			CheckConnected();
			MemoryStream ms = new MemoryStream();
			pg_sftp.ExtensionCmd(A_0, A_1, ms);
			return ms.ToArray();
		}

		/// <summary>ListDir: entries of the current directory; each becomes the current list entry and raises ListEntry;
		/// returns their long names, one a line.</summary>
		public string a(bool A_0, bool A_1)
		{
			CheckConnected();
			SBLists.ArrayList listing = new SBLists.ArrayList();
			pg_sftp.ListDirectory(FCurrentDir, listing, "*", true, A_0, A_1);
			StringBuilder sb = new StringBuilder();
			foreach (TElSftpFileInfo info in listing) {
				TElSftpFileAttributes at = info.Attributes;
				pg_curentry = new sbx200fz(info.Name, info.LongName, info.Path, at.Size, at.FileType, at.Owner, at.CTime, at.ATime, at.MTime,
					at.UserRead, at.UserWrite, at.UserExecute, at.GroupRead, at.GroupWrite, at.GroupExecute,
					at.OtherRead, at.OtherWrite, at.OtherExecute, at.Directory);
				if (pg_sys != null) {
					pg_sys.FireListEntry(info.Name);
				}
				sb.Append(info.LongName).Append("\r\n");
			}
			return sb.ToString();
		}

		public string a(string A_0, bool A_1)
		{
			CheckConnected();
			TElSftpFileAttributes at = new TElSftpFileAttributes();
			pg_sftp.RequestAttributes(FullPath(A_0), A_1, at);
			return AttributesToText(at);
		}

		public void f(string A_0, string A_1)
		{
			CheckConnected();
			pg_sftp.SetAttributes(FullPath(A_0), TextToAttributes(A_1));
		}

		private const string TimeFormat = "yyyy-MM-ddTHH:mm:ssZ";

		/// <summary>The attributes as text: the included ones of Size, UID, GID, Permissions (octal), ATime, MTime, then Directory.</summary>
		public static string AttributesToText(TElSftpFileAttributes A_0)
		{
			StringBuilder sb = new StringBuilder();
			int inc = A_0.IncludedAttributes;
			if ((inc & SBSftpCommon.__Global.saSize) != 0) sb.Append("Size=").Append(A_0.Size.ToString(CultureInfo.InvariantCulture)).Append(';');
			if ((inc & SBSftpCommon.__Global.saUID) != 0) sb.Append("UID=").Append(A_0.UID.ToString(CultureInfo.InvariantCulture)).Append(';');
			if ((inc & SBSftpCommon.__Global.saGID) != 0) sb.Append("GID=").Append(A_0.GID.ToString(CultureInfo.InvariantCulture)).Append(';');
			if ((inc & SBSftpCommon.__Global.saPermissions) != 0) sb.Append("Permissions=").Append(Convert.ToString((long) (A_0.Permissions & 0xFFF), 8)).Append(';');
			if ((inc & SBSftpCommon.__Global.saATime) != 0) sb.Append("ATime=").Append(A_0.ATime.ToUniversalTime().ToString(TimeFormat, CultureInfo.InvariantCulture)).Append(';');
			if ((inc & SBSftpCommon.__Global.saMTime) != 0) sb.Append("MTime=").Append(A_0.MTime.ToUniversalTime().ToString(TimeFormat, CultureInfo.InvariantCulture)).Append(';');
			sb.Append("Directory=").Append(A_0.Directory ? "true" : "false");
			return sb.ToString();
		}

		/// <summary>Attributes from the text form; each name given is included. Directory is read only and skipped; an unknown
		/// name or bad value is refused.</summary>
		public static TElSftpFileAttributes TextToAttributes(string A_0)
		{
			TElSftpFileAttributes at = new TElSftpFileAttributes();
			int inc = 0;
			foreach (string part in (A_0 ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) {
				int eq = part.IndexOf('=');
				string name = (eq < 0 ? part : part.Substring(0, eq)).Trim();
				string val = eq < 0 ? "" : part.Substring(eq + 1).Trim();
				try {
					switch (name.ToLowerInvariant()) {
						case "size": at.Size = long.Parse(val, CultureInfo.InvariantCulture); inc |= SBSftpCommon.__Global.saSize; break;
						case "uid": at.UID = int.Parse(val, CultureInfo.InvariantCulture); inc |= SBSftpCommon.__Global.saUID; break;
						case "gid": at.GID = int.Parse(val, CultureInfo.InvariantCulture); inc |= SBSftpCommon.__Global.saGID; break;
						case "permissions": at.Permissions = Convert.ToUInt32(val, 8); inc |= SBSftpCommon.__Global.saPermissions; break;
						case "atime": at.ATime = DateTime.ParseExact(val, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal); inc |= SBSftpCommon.__Global.saATime; break;
						case "mtime": at.MTime = DateTime.ParseExact(val, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal); inc |= SBSftpCommon.__Global.saMTime; break;
						case "directory": break;
						default: sbx200jo.b(1048582, "Unknown file attribute: " + name); break;
					}
				}
				catch (FormatException) {
					sbx200jo.b(1048582, "Bad value of file attribute " + name);
				}
				catch (OverflowException) {
					sbx200jo.b(1048582, "Bad value of file attribute " + name);
				}
				catch (ArgumentException) {
					sbx200jo.b(1048582, "Bad value of file attribute " + name);
				}
			}
			at.IncludedAttributes = inc;
			return at;
		}
	}
}
