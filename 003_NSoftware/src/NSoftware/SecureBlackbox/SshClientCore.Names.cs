// The SSH client core's helpers stand readable in SBEsyaLB.cs: the terminal settings of the client (sbx200vf) and the
// thread that runs a connection in async mode (sbx200vg, whose Execute calls the core's j()).
global using sbx200vf = global::SSHTerminalSettings;
global using sbx200vg = global::ListenThread;
// The root files (SBEsyaLB.cs) name the SSH client core unqualified.
global using sbx200gm = global::nsoftware.SecureBlackbox.sbx200gm;

using System;

/// <summary>
/// The terminal settings of a simple SSH client under the short names of the terminal settings interface sbx200vh (as
/// the SSH terminal glue sbx200gn reads it), in the order SSHTerminalSettings declares its accessors: columns, rows,
/// pixel width, pixel height, environment, modes, name (terminal type), requested, user data (the client core reads it as
/// its end-of-line characters).
/// </summary>
public partial class SSHTerminalSettings
{
	public int cq() { return GetCols(); }
	public void cr(int A_0) { SetCols(A_0); }
	public int cs() { return GetRows(); }
	public void ct(int A_0) { SetRows(A_0); }
	public int cu() { return GetPixWidth(); }
	public void cv(int A_0) { SetPixWidth(A_0); }
	public int cw() { return GetPixHeight(); }
	public void cx(int A_0) { SetPixHeight(A_0); }
	public string cy() { return GetEnvironment(); }
	public void cz(string A_0) { SetEnvironment(A_0); }
	public string c0() { return GetModes(); }
	public void c1(string A_0) { SetModes(A_0); }
	public string c2() { return GetName(); }
	public void c3(string A_0) { SetName(A_0); }
	public bool c4() { return GetRequested(); }
	public void c5(bool A_0) { SetRequested(A_0); }
	public byte[] c6() { return GetUserData(); }
	public void c7(byte[] A_0) { SetUserData(A_0); }
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The SSH client core (sbx200gm.cs, readable names) under the short names its component Sshclient calls, each
	/// handed to the readable member of the same place in the component (properties in the wrapper's order, methods by
	/// name): the connection info change handler, the async worker's body, property getters/setters and the operations.
	/// </summary>
	public partial class sbx200gm
	{
		/// <summary>The connection info asks for current byte counts and close reason (its OnChanged).</summary>
		protected internal void a(object A_0, ref long A_1, ref long A_2, ref string A_3)
		{
			pg_ssh_OnInformational(A_0, ref A_1, ref A_2, ref A_3);
		}

		/// <summary>Body of the async worker thread (ListenThread.Execute).</summary>
		public void j()
		{
			Passive_ThreadExecute();
		}

		// objects
		public sbx200fy y() { return GetConnectionInfo(); }
		public sbx200ab x() { return GetExternalCrypto(); }
		public sbx200f0 r() { return GetKey(); }
		public void a(sbx200f0 A_0) { SetKey(A_0); }
		public sbx200ae t() { return GetProxy(); }
		public sbx200f0 s() { return GetServerKey(); }
		public sbx200af u() { return GetSocketSettings(); }
		public sbx200f1 v() { return GetSSHSettings(); }
		public sbx200gn w() { return GetTerminal(); }

		// plain properties
		public bool ai() { return GetAsyncMode(); }
		public void c(bool A_0) { SetAsyncMode(A_0); }
		public int ab() { return GetAuthAttempts(); }
		public void a(int A_0) { SetAuthAttempts(A_0); }
		public string af() { return GetCommands(); }
		public void j(string A_0) { SetCommands(A_0); }
		public bool ac() { return GetConnected(); }
		public string au() { return pg_exitmessage; }
		public string at() { return pg_exitsignal; }
		public int av() { return pg_exitcode; }
		public string p() { return GetPassword(); }
		public void g(string A_0) { SetPassword(A_0); }
		public string ae() { return GetSubsystem(); }
		public void i(string A_0) { SetSubsystem(A_0); }
		public string ad() { return GetTrustedKeysFile(); }
		public void h(string A_0) { SetTrustedKeysFile(A_0); }
		public string o() { return GetUsername(); }
		public void f(string A_0) { SetUsername(A_0); }

		// operations
		public void b(string A_0, int A_1) { Connect(A_0, A_1); }

		/// <summary>ConnectAndExec: the component's (wantStdout, wantStdErr) go, in order, to the core's (BinaryMode, AllCapture).</summary>
		public byte[] a(string A_0, int A_1, string A_2, bool A_3, bool A_4) { return ConnectAndExec(A_0, A_1, A_2, A_3, A_4); }

		public void a6() { Disconnect(); }
		public void a7() { Ping(); }
		public bool i(int A_0) { return Poll(A_0); }
		public string a9() { return Receive(); }
		public byte[] j(int A_0) { return ReceiveBytes(A_0); }
		public byte[] a(int A_0, int A_1) { return ReceiveBytesFrom(A_0, A_1); }
		public string k(int A_0) { return ReceiveFrom(A_0); }
		public new void a(string A_0, bool A_1) { Send(A_0, A_1); }
		public new void a(byte[] A_0) { SendBytes(A_0); }
		public void p(string A_0) { SendSpecial(A_0); }
	}
}
