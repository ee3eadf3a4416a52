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
	/// the glue objects (connection info, key, list entry, proxy, socket and SSH settings) held here.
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
		protected internal int FAuthAttempts;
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

		/// <summary>The server's key is kept (ServerKey, connection info); the trust decision is the simple client's own.</summary>
		protected internal void pg_sftp_OnKeyValidate(object A_0, SBSSHKeyStorage.TElSSHKey A_1, ref bool A_2)
		{
			if (FServerKey == null) {
				FServerKey = new sbx200f0();
			}
			FServerKey.a(A_1);
			pg_connectinfo.ServerKeyFingerprint = A_1.FingerprintSHA256String;
			pg_connectinfo.ServerKeyBits = A_1.Bits;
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
		public int z() { return FAuthAttempts; }
		public void f(int A_0) { FAuthAttempts = A_0; }
		public bool t() { return pg_sftp.AutoAdjustTransferBlock; }
		public void a(bool A_0) { pg_sftp.AutoAdjustTransferBlock = A_0; }
		public bool ac() { return pg_sftp.Active; }
		public int w() { return pg_sftp.DownloadBlockSize; }
		public void e(int A_0) { pg_sftp.DownloadBlockSize = A_0; }
		public bool x() { return pg_sftp.ForceCompression; }
		public void b(bool A_0) { pg_sftp.ForceCompression = A_0; }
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
		/// <summary>Connect: SFTP versions MinSFTPVersion..MaxSFTPVersion offered, the client key (if any) in the key storage.</summary>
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
			try {
				pg_sftp.Open();
			}
			catch (Exception E) {
				sbx200ki.a(E, "Connection failed");
			}
			FCurrentDir = pg_sftp.RequestAbsolutePath(".");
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
