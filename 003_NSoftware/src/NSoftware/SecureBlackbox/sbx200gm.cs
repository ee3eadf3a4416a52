/*
 * Wraps an SSH client object (pg_ssh) in a component that connects to a server, checks the host
 * key, authenticates, runs commands and moves text or bytes over the session. Each pg_ssh callback
 * is forwarded to pg_sys when that owner was passed to the constructor. Connect and ConnectAndExec
 * first run pg_SetUpVals, which copies the settings, proxy, socket options and algorithm lists
 * into pg_ssh. In synchronous mode each Send and Receive call talks to pg_ssh directly. In
 * asynchronous mode (FAsync), Passive_ThreadExecute runs a loop while FPassiveThread is alive, and
 * callers only append to or drain shared buffers: FOutData and FInCommand under FBlockio, and
 * FAvailData and FAvailErrData under FNoblock_DataAsm.
 */
using System;
using System.ComponentModel;
using System.IO;
namespace nsoftware.SecureBlackbox {

	/// <summary>
	/// The SSHClient class.
	/// </summary>
	[sbx200jc("SSHClient", 1541, "")]
	public partial class sbx200gm : sbx200kg {
		/// <summary>
		/// Handler lists for the public events declared near the end of the class. Each one is
		/// changed only through its event's add and remove accessors.
		/// </summary>
		protected internal sbx200td FKnownKeyReceived;
		protected internal sbx200te FUnknownKeyReceived;
		protected internal sbx200tf FAuthFailed;
		protected internal sbx200md FAuthSucceeded;
		protected internal sbx200tg FAuthAttempt;
		protected internal sbx200th FBanner;
		protected internal sbx200ti FPasswordChangeRequest;
		protected internal sbx200tj FPrivateKeyNeeded;
		protected internal sbx200tk FCloseConnection;
		/// <summary>
		/// Owner that receives every Fire call. It is null when the first constructor argument is
		/// not an sbx200gl. In that case each forwarding handler does nothing, and the host key
		/// check rejects any key it does not already know.
		/// </summary>
		protected internal sbx200gl pg_sys;
		protected internal SBSimpleSSH.TElSimpleSSHClient pg_ssh;
		protected internal SBSSHTerm.TElTerminalInfo pg_terminfo;
		protected internal sbx200vf pg_rt;
		/// <summary>
		/// Key store attached to pg_ssh as its KeyStorage. pg_SetUpVals clears it and, when FKey is
		/// set, adds FKey's native key before each connection.
		/// </summary>
		protected internal SBSSHKeyStorage.TElSSHMemoryKeyStorage pg_fkeystore;
		protected internal sbx200ae pg_proxy;
		protected internal sbx200af pg_socks;
		protected internal sbx200f1 pg_sshset;
		protected internal sbx200fy pg_connectinfo;
		protected internal sbx200gn pg_terminal;
		protected internal sbx200ab pg_extcryptoparams;
		/// <summary>
		/// Exit status, message and signal of the last command or closed channel. They are filled
		/// by pg_ssh_OnCommandCompleted or pg_ssh_OnCloseConnection, and reset to 0 and empty
		/// strings by pg_SetUpVals and the constructor.
		/// </summary>
		protected internal int pg_exitcode;
		protected internal string pg_exitmessage;
		protected internal string pg_exitsignal;
		/// <summary>
		/// Path of the trusted host key file used by pg_ssh_OnKeyValidate. When it is empty, keys
		/// are never loaded from disk or saved to it.
		/// </summary>
		protected internal string FKnownKeyStorage;
		/// <summary>
		/// Client key for public key authentication. The class always holds its own sbx200f0
		/// instance, which is filled from the value given to Key or from the key pg_ssh asks for.
		/// </summary>
		protected internal sbx200f0 FKey;
		protected internal sbx200f0 FServerKey;
		/// <summary>
		/// Set by pg_ssh_OnError. Origin is 1 for a remote error and 0 for a local one. Severity is
		/// 2 for a fatal error and 1 otherwise.
		/// </summary>
		protected internal int FErrorOrigin;
		protected internal int FErrorSeverity;
		/// <summary>
		/// FAsync selects worker-thread mode, and SetAsyncMode only changes it while FPassive is
		/// false. FPassive becomes true in Connect and false again in Passive_DestroyThread.
		/// </summary>
		protected internal bool FAsync;
		protected internal bool FPassive;
		protected internal sbx200vg FPassiveThread;
		/// <summary>
		/// Outgoing bytes queued by Send and SendBytes in asynchronous mode. Only the first
		/// FOutDataLen bytes are valid, and the worker takes them from the front.
		/// </summary>
		protected internal byte[] FOutData;
		/// <summary>
		/// Standard data and extended (stderr) data gathered by the worker thread. Only the first
		/// FAvailDataLen and FAvailErrDataLen bytes are valid, and the receive methods consume them
		/// from the front.
		/// </summary>
		protected internal byte[] FAvailData;
		protected internal byte[] FAvailErrData;
		protected internal int FOutDataLen;
		protected internal int FAvailDataLen;
		protected internal int FAvailErrDataLen;
		/// <summary>
		/// Queue of the special commands eof, keepalive and disconnect, joined by ';'. Disconnect,
		/// Ping and SendSpecial fill it; the worker removes one entry per pass.
		/// </summary>
		protected internal string FInCommand;
		/// <summary>
		/// FNoblock_DataAsm guards the two receive buffers and their lengths. FBlockio guards
		/// FOutData, FOutDataLen and FInCommand. Each wait on either lock is paired with Done in a
		/// finally block.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FNoblock_DataAsm;
		protected internal SBSharedResource.TElSharedResource FBlockio;
		/// <summary>
		/// Size of the worker's per-read buffers and of the initial queue buffers. It is 65200 by
		/// default and can be changed through the "BlockSize" name in cc.
		/// </summary>
		protected internal int FBlockSizeValue;

		/// <summary>
		/// Drops the reference to the worker without telling it to stop.
		/// </summary>
		protected internal void Passive_ResetThread()
		{
			FPassiveThread = null;
		}

		/// <summary>
		/// Parses a list such as "-all;X;Y" (commas are treated like ';') and applies each entry in
		/// order to the public key switches at indexes 0 to 40 of SSH2PublicStrings. For that list
		/// every algorithm is turned off, then X is enabled with priority 10000 and Y with 9999.
		/// Earlier enabled names therefore get larger numbers, and disabled names use up no number.
		/// </summary>
		protected internal void SetPublicKeyAlgorithms(string A_0)
		{
			int I;
			int PSeq = 10000;
			short J;
			string[] p;
			string algl = SBStrUtils.__Global.StringReplace(A_0, ",", ";");
			p = SBStrUtils.__Global.StringSplit(algl, ';', true);
			if ((p != null)) {
				for (I = 0; I < p.Length; I++) {
					algl = p[I];
					bool Sw = true;
					// Only a '-' makes Sw false. A '+' or '-' sign is then cut off by removing the
					// first character before the name is compared.
					if (algl[sbx200jo.k()] == '-') {
						Sw = false;
					}
					if (algl[sbx200jo.k()] == '+' || algl[sbx200jo.k()] == '-') {
						algl = SBStrUtils.__Global.StringRemove(algl, 0, 1);
					}
					// "all" is tested with ==, so the match is case-sensitive. It switches every
					// index without touching priorities, and the search loop below still runs for
					// the literal text "all".
					if (algl == "all") {
						for (J = 0; J <= 40; J++) {
							pg_ssh.set_PublicKeyAlgorithms(J, Sw);
						}
					}
					// Only the first table name that matches is switched, and a name with no match
					// changes nothing. The bound of 40 requires SSH2PublicStrings to hold at least
					// 41 entries.
					for (J = 0; J <= 40; J++) {
						if (SBStrUtils.__Global.StringEquals(algl, SBSSHConstants.__Global.SSH2PublicStrings[(int) (J)], true)) {
							pg_ssh.set_PublicKeyAlgorithms(J, Sw);
							if (Sw) {
								pg_ssh.set_PublicKeyAlgorithmPriorities(J, PSeq);
								PSeq = PSeq - 1;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same parsing and priority countdown as SetPublicKeyAlgorithms, applied to the key
		/// exchange switches at indexes 0 to 28 of SSH2KexStrings.
		/// </summary>
		protected internal void SetKexAlgorithms(string A_0)
		{
			int I;
			int PSeq = 10000;
			short J;
			string[] p;
			string algl = SBStrUtils.__Global.StringReplace(A_0, ",", ";");
			p = SBStrUtils.__Global.StringSplit(algl, ';', true);
			if ((p != null)) {
				for (I = 0; I < p.Length; I++) {
					algl = p[I];
					bool Sw = true;
					if (algl[sbx200jo.k()] == '-') {
						Sw = false;
					}
					if (algl[sbx200jo.k()] == '+' || algl[sbx200jo.k()] == '-') {
						algl = SBStrUtils.__Global.StringRemove(algl, 0, 1);
					}
					// "all" switches all 29 key exchange entries, leaving their priorities as they
					// were.
					if (algl == "all") {
						for (J = 0; J <= 28; J++) {
							pg_ssh.set_KexAlgorithms(J, Sw);
						}
					}
					for (J = 0; J <= 28; J++) {
						if (SBStrUtils.__Global.StringEquals(algl, SBSSHConstants.__Global.SSH2KexStrings[(int) (J)], true)) {
							pg_ssh.set_KexAlgorithms(J, Sw);
							if (Sw) {
								pg_ssh.set_KexAlgorithmPriorities(J, PSeq);
								PSeq = PSeq - 1;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same parsing as SetPublicKeyAlgorithms for ciphers at indexes 0 to 36 of
		/// SSH2CipherStrings. Here the on/off switch is set through pg_ssh's indexer, and
		/// priorities through set_EncryptionAlgorithmPriorities.
		/// </summary>
		protected internal void SetEncryptionAlgorithms(string A_0)
		{
			int I;
			int PSeq = 10000;
			short J;
			string[] p;
			string algl = SBStrUtils.__Global.StringReplace(A_0, ",", ";");
			p = SBStrUtils.__Global.StringSplit(algl, ';', true);
			if ((p != null)) {
				for (I = 0; I < p.Length; I++) {
					algl = p[I];
					bool Sw = true;
					if (algl[sbx200jo.k()] == '-') {
						Sw = false;
					}
					if (algl[sbx200jo.k()] == '+' || algl[sbx200jo.k()] == '-') {
						algl = SBStrUtils.__Global.StringRemove(algl, 0, 1);
					}
					if (algl == "all") {
						for (J = 0; J <= 36; J++) {
							pg_ssh[J] = Sw;
						}
					}
					for (J = 0; J <= 36; J++) {
						if (SBStrUtils.__Global.StringEquals(algl, SBSSHConstants.__Global.SSH2CipherStrings[(int) (J)], true)) {
							pg_ssh[J] = Sw;
							if (Sw) {
								pg_ssh.set_EncryptionAlgorithmPriorities(J, PSeq);
								PSeq = PSeq - 1;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same parsing for MAC algorithms at indexes 0 to 20 of SSH2MacStrings. Enabled entries
		/// get priorities counting down from 10000 in list order.
		/// </summary>
		protected internal void SetMacAlgorithms(string A_0)
		{
			int I;
			int PSeq = 10000;
			short J;
			string[] p;
			string algl = SBStrUtils.__Global.StringReplace(A_0, ",", ";");
			p = SBStrUtils.__Global.StringSplit(algl, ';', true);
			if ((p != null)) {
				for (I = 0; I < p.Length; I++) {
					algl = p[I];
					bool Sw = true;
					if (algl[sbx200jo.k()] == '-') {
						Sw = false;
					}
					if (algl[sbx200jo.k()] == '+' || algl[sbx200jo.k()] == '-') {
						algl = SBStrUtils.__Global.StringRemove(algl, 0, 1);
					}
					if (algl == "all") {
						for (J = 0; J <= 20; J++) {
							pg_ssh.set_MacAlgorithms(J, Sw);
						}
					}
					for (J = 0; J <= 20; J++) {
						if (SBStrUtils.__Global.StringEquals(algl, SBSSHConstants.__Global.SSH2MacStrings[(int) (J)], true)) {
							pg_ssh.set_MacAlgorithms(J, Sw);
							if (Sw) {
								pg_ssh.set_MacAlgorithmPriorities(J, PSeq);
								PSeq = PSeq - 1;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same parsing for compression, which has only three entries (indexes 0 to 2 of
		/// SSH2CompStrings).
		/// </summary>
		protected internal void SetCompressionAlgorithms(string A_0)
		{
			int I;
			int PSeq = 10000;
			short J;
			string[] p;
			string algl = SBStrUtils.__Global.StringReplace(A_0, ",", ";");
			p = SBStrUtils.__Global.StringSplit(algl, ';', true);
			if ((p != null)) {
				for (I = 0; I < p.Length; I++) {
					algl = p[I];
					bool Sw = true;
					if (algl[sbx200jo.k()] == '-') {
						Sw = false;
					}
					if (algl[sbx200jo.k()] == '+' || algl[sbx200jo.k()] == '-') {
						algl = SBStrUtils.__Global.StringRemove(algl, 0, 1);
					}
					if (algl == "all") {
						for (J = 0; J <= 2; J++) {
							pg_ssh.set_CompressionAlgorithms(J, Sw);
						}
					}
					for (J = 0; J <= 2; J++) {
						if (SBStrUtils.__Global.StringEquals(algl, SBSSHConstants.__Global.SSH2CompStrings[(int) (J)], true)) {
							pg_ssh.set_CompressionAlgorithms(J, Sw);
							if (Sw) {
								pg_ssh.set_CompressionAlgorithmPriorities(J, PSeq);
								PSeq = PSeq - 1;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets the user name, password, trusted key file path and number of attempts in one call.
		/// </summary>
		protected internal void pg_SetAuthParams(object A_0, string A_1, string A_2, string A_3, int A_4)
		{
			pg_ssh.Username = A_1;
			pg_ssh.Password = A_2;
			FKnownKeyStorage = A_3;
			pg_ssh.AuthAttempts = A_4;
		}

		/// <summary>
		/// Fills the three ref arguments with pg_ssh's totals of bytes sent and received and with
		/// the server's close reason.
		/// </summary>
		protected internal void pg_ssh_OnInformational(object A_0, ref long A_1, ref long A_2, ref string A_3)
		{
			A_1 = pg_ssh.TotalBytesSent;
			A_2 = pg_ssh.TotalBytesReceived;
			A_3 = pg_ssh.ServerCloseReason;
		}

		/// <summary>
		/// Maps pg_ssh's error callback onto the ErrorOrigin and ErrorSeverity codes: A_2 true
		/// gives severity 2 and false gives 1; A_3 true gives origin 1 and false gives 0.
		/// </summary>
		protected internal void pg_ssh_OnError(object A_0, int A_1, bool A_2, bool A_3)
		{
			if (A_2) {
				FErrorSeverity = 2;
			}
			else {
				FErrorSeverity = 1;
			}
			if (A_3) {
				FErrorOrigin = 1;
			}
			else {
				FErrorOrigin = 0;
			}
			// The Error event fires for every error, warnings included, before the fatal check
			// below.
			if (pg_sys != null) {
				pg_sys.FireError(A_1, "");
			}
			// Only a fatal error goes on to sbx200jo.b, carrying the original error code.
			if (A_2) {
				sbx200jo.b(A_1, "SSH protocol error");
			}
		}

		/// <summary>
		/// Decides whether the server's host key is accepted by setting A_2. A_2 starts false, so
		/// any path that does not set it rejects the key. FServerKey and the key's SHA-256
		/// fingerprint and bit size in ConnectionInfo are updated before the decision, so they are
		/// filled even for a rejected key.
		/// </summary>
		protected internal void pg_ssh_OnKeyValidate(object A_0, SBSSHKeyStorage.TElSSHKey A_1, ref bool A_2)
		{
			sbx200gm pg_SBX = this;
			A_2 = false;
			if (FServerKey == null) {
				FServerKey = new sbx200f0();
			}
			FServerKey.a(A_1);
			pg_connectinfo.ServerKeyFingerprint = A_1.FingerprintSHA256String;
			pg_connectinfo.ServerKeyBits = A_1.Bits;
			// search the specified file for this key.
			int I;
			bool FoundK;
			SBSSHKeyStorage.TElSSHMemoryKeyStorage SaveStore = new SBSSHKeyStorage.TElSSHMemoryKeyStorage((SBBaseClasses.Component) null);
			try {
				FoundK = false;
				int kind;
				int[] extabl;
				// The trusted key file is read only when a path is set and the file exists. With
				// no file the store stays empty, and every key counts as unknown.
				if (!SBStrUtils.__Global.StringIsEmpty(FKnownKeyStorage) && File.Exists(FKnownKeyStorage)) {
					try {
						SaveStore.LoadPublic(FKnownKeyStorage);
					}
					catch (Exception) {
						sbx200jo.b(34603009, "Failed to loaded the trusted keys");
					}
				}
				{
					// Linear search for an entry with the same algorithm and the same SHA-1
					// fingerprint string. With an empty store, stop is -1 and the loop body never
					// runs.
					int stop = SaveStore.Count - 1;
					I = 0;
					if (I <= stop) {
						stop++;
						do {
							if (SaveStore[I].Algorithm == A_1.Algorithm && SBStrUtils.__Global.StringEquals(SaveStore[I].FingerprintSHA1String, A_1.FingerprintSHA1String)) {
								FoundK = true;
								break;
							}
							++I;
						} while (I != stop);
					}
				}
				// A known key fires KnownKeyReceived with the SHA-256 fingerprint and is accepted
				// without asking the owner.
				if (FoundK) {
					if (pg_sys != null) {
						pg_sys.FireKnownKeyReceived(A_1.Algorithm, A_1.Bits, A_1.FingerprintSHA256String);
					}
					A_2 = true;
				}
				else if (pg_sys != null) {
					// The starting action given to the handler is 1 when SSHSettings.af() is true
					// and 3 otherwise. It travels in the array built by sbx200jo.c, so the handler
					// can replace it.
					if (pg_SBX.SSHSettings.af()) {
						kind = 1;
					}
					else {
						kind = 3;
					}
					extabl = sbx200jo.c(kind);
					pg_sys.FireUnknownKeyReceived(A_1.Algorithm, A_1.Bits, A_1.FingerprintSHA256String, extabl);
					// Reads back the handler's action. A value of 1 accepts the key without saving
					// it. A value of 2 accepts it and appends it to the trusted file when a path
					// is set. Any other value, including the starting 3, leaves the key rejected.
					kind = sbx200jo.a(extabl);
					switch (kind) {
						case 1:
							A_2 = true;
							break;
						case 2:
							if (!SBStrUtils.__Global.StringIsEmpty(FKnownKeyStorage)) {
								// register the key
								SaveStore.Add(A_1);
								// The new entry gets an empty comment. SavePublic then writes the
								// whole store back to the file, old entries plus this one.
								SaveStore[SaveStore.Count - 1].Comment = "";
								SaveStore.SavePublic(FKnownKeyStorage);
							}
							A_2 = true;
							break;
					}
				}
			}
			finally {
				{
					// SaveStore is passed by reference through sbx200jo.a inside finally, so this
					// step runs on every exit from the method, including the load-failure path.
					object __generatedRefArg0 = SaveStore;
					sbx200jo.a(ref __generatedRefArg0);
					SaveStore = (SBSSHKeyStorage.TElSSHMemoryKeyStorage) __generatedRefArg0;
				}
			}
		}

		/// <summary>
		/// Forwards the failed authentication type to the owner, if there is one.
		/// </summary>
		protected internal void pg_ssh_OnAuthenticationFailed(object A_0, int A_1)
		{
			if (pg_sys != null) {
				pg_sys.FireAuthFailed(A_1);
			}
		}

		protected internal void pg_ssh_OnAuthenticationSuccess(object A_0)
		{
			if (pg_sys != null) {
				pg_sys.FireAuthSucceeded();
			}
		}

		/// <summary>
		/// An A_1 of 2 is the same value that pg_SetUpVals adds to AuthenticationTypes when FKey is
		/// set. For that attempt, the client key's algorithm, SHA-256 fingerprint and bits are
		/// copied to ConnectionInfo before the event fires.
		/// </summary>
		protected internal void pg_ssh_OnAuthenticationAttempt(object A_0, int A_1, object A_2)
		{
			// TSSHAuthenticationAttemptEvent
			if (A_1 == 2 && FKey != null) {
				pg_connectinfo.ClientKeyAlgorithm = FKey.Algorithm;
				pg_connectinfo.ClientKeyFingerprint = FKey.FingerprintSHA256;
				pg_connectinfo.ClientKeyBits = FKey.Bits;
			}
			if (pg_sys != null) {
				pg_sys.FireAuthAttempt(A_1);
			}
		}

		/// <summary>
		/// Passes the banner's two byte arrays to the owner unchanged.
		/// </summary>
		protected internal void pg_ssh_OnBanner(object A_0, byte[] A_1, byte[] A_2)
		{
			if (pg_sys != null) {
				pg_sys.FireBanner(A_1, A_2);
			}
		}

		/// <summary>
		/// The proposed password and the flag go to the owner inside arrays built from the current
		/// ref values, and are read back after the event, so a handler's changes reach pg_ssh. With
		/// no owner, both ref values keep what pg_ssh passed in.
		/// </summary>
		protected internal void pg_ssh_OnPasswordChangeRequest(object A_0, string A_1, ref string A_2, ref bool A_3)
		{
			if (pg_sys != null) {
				string[] cref0 = sbx200jo.p(A_2);
				bool[] arr0 = sbx200jo.b(A_3);
				pg_sys.FirePasswordChangeRequest(A_1, cref0, arr0);
				A_2 = sbx200jo.a(cref0);
				A_3 = sbx200jo.a(arr0);
			}
		}

		/// <summary>
		/// The requested key is loaded into FKey so the owner's handler sees it through Key. After
		/// the event, FKey's native key is copied back into A_1 and the flag is read from the
		/// array. Without an owner, A_1 and A_2 are left untouched.
		/// </summary>
		protected internal void pg_ssh_OnPrivateKeyNeeded(object A_0, SBSSHKeyStorage.TElSSHKey A_1, ref bool A_2)
		{
			// TSSHPrivateKeyNeededEvent
			if (pg_sys != null) {
				bool[] cref0 = sbx200jo.b(A_2);
				if (FKey == null) {
					FKey = new sbx200f0();
				}
				FKey.a(A_1);
				pg_sys.FirePrivateKeyNeeded(cref0);
				FKey.NativeKey.Copy(ref A_1);
				A_2 = sbx200jo.a(cref0);
			}
		}

		/// <summary>
		/// Copies each negotiated cipher, MAC, compression, key exchange and public key algorithm
		/// into ConnectionInfo when authentication begins. Cipher key sizes come from
		/// SSH2CipherKeyLengths indexed by the chosen cipher, so that table must cover every cipher
		/// index. KexBits is set to 0.
		/// </summary>
		protected internal void pg_ssh_OnAuthenticationStart(object A_0, int A_1)
		{
			pg_connectinfo.a(pg_ssh.EncryptionAlgorithmClientToServer);
			pg_connectinfo.OutboundEncryptionKeyBits = SBSSHConstants.__Global.SSH2CipherKeyLengths[(int) (pg_ssh.EncryptionAlgorithmClientToServer)];
			pg_connectinfo.b(pg_ssh.EncryptionAlgorithmServerToClient);
			pg_connectinfo.InboundEncryptionKeyBits = SBSSHConstants.__Global.SSH2CipherKeyLengths[(int) (pg_ssh.EncryptionAlgorithmServerToClient)];
			pg_connectinfo.c(pg_ssh.MacAlgorithmClientToServer);
			pg_connectinfo.d(pg_ssh.MacAlgorithmServerToClient);
			pg_connectinfo.e(pg_ssh.CompressionAlgorithmClientToServer);
			pg_connectinfo.f(pg_ssh.CompressionAlgorithmServerToClient);
			pg_connectinfo.g(pg_ssh.KexAlgorithm);
			pg_connectinfo.KexBits = 0;
			pg_connectinfo.h(pg_ssh.PublicKeyAlgorithm);
		}

		/// <summary>
		/// Keeps the server's key exchange list as text, together with the server's software name.
		/// </summary>
		protected internal void pg_ssh_OnKexInitReceived(object A_0, SBStringList.TElStringList A_1)
		{
			// TSSHKexInitReceivedEvent
			pg_connectinfo.KexLines = A_1.Text;
			pg_connectinfo.ServerSoftwareName = pg_ssh.ServerSoftwareName;
		}

		/// <summary>
		/// Reads exit status, message and signal from the sender, which is cast to
		/// TElSimpleSSHClient.
		/// </summary>
		protected internal void pg_ssh_OnCloseConnection(object A_0, SBUtils.TSBCloseReason A_1)
		{
			// TSBCloseConnectionEvent
			pg_exitcode = (A_0 as SBSimpleSSH.TElSimpleSSHClient).ExitStatus;
			pg_exitmessage = (A_0 as SBSimpleSSH.TElSimpleSSHClient).ExitMessage;
			pg_exitsignal = (A_0 as SBSimpleSSH.TElSimpleSSHClient).ExitSignal;
			if (pg_sys != null) {
				SBUtils.TSBCloseReason tempSw_A_1 = A_1;
				// crError fires Disconnect with 0 and crClose fires it with 1. Any other close
				// reason fires no event.
				if (tempSw_A_1 == SBUtils.TSBCloseReason.crError) {
					pg_sys.FireDisconnect(0);
				}
				else if (tempSw_A_1 == SBUtils.TSBCloseReason.crClose) {
					pg_sys.FireDisconnect(1);
				}
			}
		}

		/// <summary>
		/// Tells the owner which command is about to run.
		/// </summary>
		protected internal void pg_ssh_OnSendCommandRequest(object A_0, string A_1, int A_2)
		{
			// TSSHCommandExecutionEvent
			if (pg_sys != null) {
				pg_sys.FireCommandStart(A_1);
			}
		}

		/// <summary>
		/// Stores the exit data so it stays readable after the command ends, then forwards the same
		/// values.
		/// </summary>
		protected internal void pg_ssh_OnCommandCompleted(object A_0, string A_1, int A_2, string A_3, string A_4)
		{
			// TSSHCommandCompletedEvent
			pg_exitcode = A_2;
			pg_exitmessage = A_3;
			pg_exitsignal = A_4;
			if (pg_sys != null) {
				pg_sys.FireCommandCompleted(A_1, A_2, A_3, A_4);
			}
		}

		/// <summary>
		/// Ends a session in either mode. Errors from Close and from Terminate are swallowed, so
		/// cleanup always reaches FPassive = false, which lets Connect and SetAsyncMode be used
		/// again. FPassiveThread is nulled even if Terminate throws.
		/// </summary>
		protected internal void Passive_DestroyThread()
		{
			try {
				if (pg_ssh.Active) {
					pg_ssh.Close(false);
				}
			}
			catch (Exception) {
			}
			try {
				if (FPassiveThread != null) {
					try {
						FPassiveThread.Terminate();
					}
					finally {
						FPassiveThread = null;
					}
				}
			}
			catch (Exception) {
			}
			FPassive = false;
		}

		/// <summary>
		/// Creates the worker for this instance and starts it with Resume. Connect then returns
		/// without waiting for the connection.
		/// </summary>
		protected internal void Passive_CreateProcessorThread()
		{
			FPassiveThread = new sbx200vg(this);
			FPassiveThread.Resume();
		}

		/// <summary>
		/// Opens the connection, then loops until FPassiveThread is cleared or terminated. Each
		/// pass takes one queued command or one buffer of queued output under FBlockio and sends it
		/// outside the lock. It then drains every waiting packet into the receive buffers under
		/// FNoblock_DataAsm and sleeps. Any exception ends the loop silently, and FPassiveThread is
		/// cleared on every exit.
		/// </summary>
		protected internal void Passive_ThreadExecute()
		{
			sbx200gm pg_SBX = this;
			byte[] buf, extbuf;
			int l, q, w, e;
			// oav and oave hold the buffered totals last reported to DataReceived. They start at
			// -1 until the first data of each kind arrives.
			int oav = -1;
			int oave = -1;
			try {
				try {
					try {
						// If the open fails, the method returns at once; the outer finally still
						// clears FPassiveThread.
						pg_ssh.Open();
					}
					catch (Exception) {
						return;
					}
				}
				finally {
					// For proxy type 3, the web tunnel's response headers and body are copied to
					// Proxy whether or not the open succeeded.
					if (Proxy.ProxyType == 3) {
						Proxy.ResponseHeaders = pg_ssh.WebTunnelResponseHeaders.Text;
						Proxy.ResponseBody = pg_ssh.WebTunnelResponseBody;
					}
				}
				// These buffers are sized from FBlockSizeValue when the session starts, so a
				// BlockSize change applies from the next asynchronous connect.
				buf = new byte[FBlockSizeValue];
				extbuf = new byte[FBlockSizeValue];
				FInCommand = "";
				if (pg_sys != null) {
					pg_sys.FireConnect();
				}
				// begwait marks the last send or receive, and the throttle delay is measured from
				// it.
				uint begwait = SBUtils.__Global.GetTickCount();
				uint curwait;
				uint waited;
				uint delay;
				while (FPassiveThread != null && !(FPassiveThread.Terminated)) {
					l = 0;
					string newcmd = "";
					FBlockio.WaitToWrite();
					try {
						string cref1 = FInCommand;
						int cref2;
						if (cref1 != null) {
							cref2 = cref1.Length;
						}
						else {
							cref2 = 0;
						}
						// Commands win over data: while FInCommand is non-empty, no queued output
						// is sent. The text before the first ';' is taken, so
						// "keepalive;disconnect" yields "keepalive" and leaves "disconnect" for
						// the next pass.
						if (cref2 > 0)
						{
							q = SBStrUtils.__Global.StringIndexOf(FInCommand, ';');
							if (q >= 0)
							{
								newcmd = SBStrUtils.__Global.StringSubstring(FInCommand, 0, q - 0);
								FInCommand = SBStrUtils.__Global.StringSubstring(FInCommand, q + 1);
							}
							else
							{
								newcmd = FInCommand;
								FInCommand = "";
							}
						}
						else if (FOutDataLen > 0) {
							byte[] cref3 = buf;
							int cref4;
							if (cref3 != null) {
								cref4 = ((System.Array) cref3).Length;
							}
							else {
								cref4 = 0;
							}
							// At most one buffer of output goes out per pass. With 70000 bytes
							// queued and a 65200-byte buf, l is 65200 and FOutDataLen falls to
							// 4800 for the next pass.
							l = (int) (SBUtils.__Global.Min((long) FOutDataLen, (long) cref4));
							if (l > 0) {
								sbx200jo.a(FOutData, 0, buf, 0, l);
								sbx200jo.a(FOutData, l, FOutData, 0, FOutDataLen - l);
								FOutDataLen -= l;
							}
						}
					}
					finally {
						FBlockio.Done();
					}
					string cref5 = newcmd;
					int cref6;
					if (cref5 != null) {
						cref6 = cref5.Length;
					}
					else {
						cref6 = 0;
					}
					// The command or send runs after FBlockio is released, so callers can keep
					// queuing while this network call is in progress.
					if (cref6 > 0) {
						pg_SBX.Passive_WriteProcessor(newcmd);
					}
					else if (l > 0) {
						pg_ssh.SendData(buf, 0, l);
						// DataSent reports the bytes just sent and how many still wait in the
						// queue, read under the lock.
						FBlockio.WaitToRead();
						try {
							w = FOutDataLen;
						}
						finally {
							FBlockio.Done();
						}
						if (pg_sys != null) {
							pg_sys.FireDataSent(l, w);
						}
						// A send counts as activity, so the throttle delay starts again from zero.
						begwait = SBUtils.__Global.GetTickCount();
					}
					// Each read within the 200 wait argument is handled before the next command or
					// send. e and w start as the buffer sizes and come back as the counts of
					// standard and extended bytes read.
					while (pg_ssh.CanReceive(200)) {
						byte[] cref7 = buf;
						int cref8;
						if (cref7 != null) {
							cref8 = ((System.Array) cref7).Length;
						}
						else {
							cref8 = 0;
						}
						e = cref8;
						byte[] cref9 = extbuf;
						int cref10;
						if (cref9 != null) {
							cref10 = ((System.Array) cref9).Length;
						}
						else {
							cref10 = 0;
						}
						w = cref10;
						pg_ssh.ReceiveData(ref buf, ref e, ref extbuf, ref w);
						FNoblock_DataAsm.WaitToWrite();
						try {
							if (e > 0) {
								byte[] cref11 = FAvailData;
								int cref12;
								if (cref11 != null) {
									cref12 = ((System.Array) cref11).Length;
								}
								else {
									cref12 = 0;
								}
								// When the buffer is too short, it is replaced through sbx200jo.a
								// with a request for the needed length plus 16384. For example,
								// 60000 bytes held in 65200 plus 10000 new bytes asks for 86384.
								if (cref12 < FAvailDataLen + e) {
									FAvailData = sbx200jo.a(FAvailData, FAvailDataLen + e + 16384);
								}
								sbx200jo.a(buf, 0, FAvailData, FAvailDataLen, e);
								FAvailDataLen += e;
								oav = FAvailDataLen;
							}
							// Extended data follows the same growth rule in its own buffer and
							// counter.
							if (w > 0) {
								byte[] cref13 = FAvailErrData;
								int cref14;
								if (cref13 != null) {
									cref14 = ((System.Array) cref13).Length;
								}
								else {
									cref14 = 0;
								}
								if (cref14 < FAvailErrDataLen + w) {
									FAvailErrData = sbx200jo.a(FAvailErrData, FAvailErrDataLen + w + 16384);
								}
								sbx200jo.a(extbuf, 0, FAvailErrData, FAvailErrDataLen, w);
								FAvailErrDataLen += w;
								oave = FAvailErrDataLen;
							}
						}
						finally {
							FNoblock_DataAsm.Done();
						}
						// DataReceived gets stream 0 for standard data and 1 for extended data,
						// the bytes from this read, and the total now buffered. It fires after the
						// lock is released.
						if (pg_sys != null) {
							if (e > 0) {
								pg_sys.FireDataReceived(0, e, oav);
							}
							if (w > 0) {
								pg_sys.FireDataReceived(1, w, oave);
							}
						}
						begwait = SBUtils.__Global.GetTickCount();
					}
					// if statement to support throttle control:
					if (pg_ssh.ThrottleControl) {
						curwait = SBUtils.__Global.GetTickCount();
						waited = SBUtils.__Global.TickDiff(begwait, curwait);
						if (waited > 10000u)
						{
							delay = 500u;
						}
						else if (waited > 2000u)
						{
							delay = 300u;
						}
						else
						{
							delay = 0u;
						}
						SBThreading.__Global.Sleep((int) delay);
					}
					else {
						SBThreading.__Global.Sleep(0);
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				FPassiveThread = null;
			}
		}

		/// <summary>
		/// Prepares pg_ssh for a new connection before Connect or ConnectAndExec opens it. It drops
		/// the previous server key and rebuilds the key store and algorithm switches. It then
		/// copies SSHSettings, the proxy and the socket settings, and resets the exit data.
		/// </summary>
		protected internal void pg_SetUpVals(string A_0, int A_1)
		{
			sbx200gm pg_SBX = this;
			object cref0;
			if (FServerKey != null) {
				cref0 = FServerKey;
				sbx200jo.a(ref cref0);
				FServerKey = (sbx200f0) cref0;
			}
			pg_fkeystore.Clear();
			// Each algorithm setter only changes the names in its list, and unnamed entries keep
			// their state. A list meant to define the whole set therefore starts with "all" or
			// "-all".
			pg_SBX.SetPublicKeyAlgorithms(pg_sshset.PublicKeyAlgorithms);
			pg_SBX.SetKexAlgorithms(pg_sshset.KexAlgorithms);
			pg_SBX.SetEncryptionAlgorithms(pg_sshset.EncryptionAlgorithms);
			pg_SBX.SetMacAlgorithms(pg_sshset.MacAlgorithms);
			pg_SBX.SetCompressionAlgorithms(pg_sshset.CompressionAlgorithms);
			pg_ssh.AutoAdjustCiphers = pg_sshset.AutoAdjustCiphers;
			pg_ssh.CompressionLevel = pg_sshset.CompressionLevel;
			pg_ssh.ForceCompression = pg_sshset.ForceCompression;
			pg_ssh.DefaultWindowSize = pg_sshset.DefaultWindowSize;
			pg_ssh.MinWindowSize = pg_sshset.MinWindowSize;
			pg_ssh.MaxSSHPacketSize = pg_sshset.MaxSSHPacketSize;
			pg_ssh.ObfuscateHandshake = pg_sshset.ObfuscateHandshake;
			pg_ssh.ObfuscationPassword = pg_sshset.ObfuscationPassword;
			pg_ssh.SoftwareName = pg_sshset.SoftwareName;
			pg_ssh.RequestPasswordChange = pg_sshset.RequestPasswordChange;
			pg_ssh.Address = A_0;
			// A port of 0 selects the SSH default, 22.
			if (A_1 == 0) {
				pg_ssh.Port = 22;
			}
			else {
				pg_ssh.Port = A_1;
			}
			// With a client key, its native key goes into the store and 2 is ORed into
			// AuthenticationTypes. Without one, masking with 65533 clears that same bit, since
			// 65533 is 65535 minus 2.
			if (FKey != null) {
				pg_fkeystore.Add(FKey.NativeKey);
				pg_ssh.AuthenticationTypes = pg_ssh.AuthenticationTypes | 2;
			}
			else {
				pg_ssh.AuthenticationTypes = pg_ssh.AuthenticationTypes & 65533;
			}
			// set up proxy
			int proxyType = pg_proxy.ProxyType;
			switch (proxyType) {
				case 1:
				case 2:
					pg_ssh.UseSocks = pg_proxy.UseProxy;
					pg_ssh.SocksUserCode = pg_proxy.Username;
					pg_ssh.SocksPassword = pg_proxy.Password;
					pg_ssh.SocksServer = pg_proxy.Address;
					pg_ssh.SocksPort = pg_proxy.Port;
					// SOCKS authentication is 1 only when a proxy user name is set. Type 2 then
					// selects SocksVersion 1, and type 1 selects SocksVersion 0.
					if (!SBStrUtils.__Global.StringIsEmpty(pg_proxy.Username))
					{
						pg_ssh.SocksAuthentication = 1;
					}
					else
					{
						pg_ssh.SocksAuthentication = 0;
					}
					pg_ssh.SocksUseIPv6 = pg_proxy.UseIPv6;
					if (pg_proxy.ProxyType == 2) {
						pg_ssh.SocksVersion = 1;
					}
					else {
						pg_ssh.SocksVersion = 0;
					}
					break;

				// Only the web tunnel fields are filled here; the SOCKS fields keep what they held
				// before. The SOCKS branch likewise leaves the web tunnel fields as they are.
				case 3:
					pg_ssh.WebTunnelUserId = pg_proxy.Username;
					pg_ssh.WebTunnelPassword = pg_proxy.Password;
					pg_ssh.WebTunnelAddress = pg_proxy.Address;
					pg_ssh.WebTunnelPort = pg_proxy.Port;
					pg_ssh.WebTunnelRequestHeaders.Text = pg_proxy.RequestHeaders;
					pg_ssh.WebTunnelAuthentication = pg_proxy.AuthenticationValue;
					break;

				case 4:
					sbx200jo.b(1048578, "Cannot use the HTTP proxy server");
					break;

				default:
					pg_ssh.UseSocks = false;
					pg_ssh.SocksUserCode = "";
					pg_ssh.SocksPassword = "";
					pg_ssh.SocksServer = "";
					pg_ssh.SocksPort = 0;
					pg_ssh.SocksAuthentication = 0;
					pg_ssh.SocksUseIPv6 = false;
					pg_ssh.WebTunnelUserId = "";
					pg_ssh.WebTunnelPassword = "";
					pg_ssh.WebTunnelAddress = "";
					pg_ssh.WebTunnelPort = 0;
					pg_ssh.WebTunnelRequestHeaders.Text = "";
					pg_ssh.WebTunnelResponseHeaders.Text = "";
					pg_ssh.WebTunnelAuthentication = 0;
					break;

			}
			// end set up proxy
			// set up socket settings
			pg_ssh.LocalAddress = pg_socks.LocalAddress;
			pg_ssh.LocalPort = pg_socks.LocalPort;
			pg_ssh.SocketTimeout = pg_socks.Timeout;
			pg_ssh.IncomingSpeedLimit = pg_socks.IncomingSpeedLimit;
			pg_ssh.OutgoingSpeedLimit = pg_socks.OutgoingSpeedLimit;
			pg_ssh.UseIPv6 = pg_socks.UseIPv6;
			// end set up socket settings
			pg_exitcode = 0;
			pg_exitmessage = "";
			pg_exitsignal = "";
		}

		/// <summary>
		/// Returns the line terminator that Send appends when CRLF is true. It is pg_rt.c6() when
		/// that returns any bytes, and otherwise a single byte 10 (line feed).
		/// </summary>
		protected internal byte[] Passive_ErrExtBlock()
		{
			byte[] cref15 = pg_rt.c6();
			int cref16;
			if (cref15 != null) {
				cref16 = ((System.Array) cref15).Length;
			}
			else {
				cref16 = 0;
			}
			byte[] tempSw5;
			if (cref16 > 0) {
				tempSw5 = pg_rt.c6();
			}
			else {
				tempSw5 = new byte[1];
				tempSw5[0] = 10;
			}
			return tempSw5;
		}

		/// <summary>
		/// Check used by the receive methods. It also lets an inactive client through while
		/// pg_ssh.CanReceive(-2) is true, so data left after the close can still be read.
		/// </summary>
		protected internal void sub_CheckStdActivity()
		{
			if (!pg_ssh.Active && !pg_ssh.CanReceive(-2)) {
				sbx200jo.b(1048579, "The client is not connected");
			}
		}

		/// <summary>
		/// Stricter check for sending: the client must be active. Send, SendBytes, SendSpecial and
		/// Passive_WriteProcessor use it.
		/// </summary>
		protected internal void sub_CheckStdActivity2()
		{
			if (!pg_ssh.Active) {
				sbx200jo.b(1048579, "The client is not connected");
			}
		}

		public string Username {
			get {
				string p = pg_ssh.Username;
				return p;
			}
			set {
				pg_ssh.Username = value;
			}
		}

		public string Password {
			get {
				string p = pg_ssh.Password;
				return p;
			}
			set {
				pg_ssh.Password = value;
			}
		}

		/// <summary>
		/// Returns the class's own FKey, or null.
		/// </summary>
		public sbx200f0 Key {
			get {
				sbx200f0 p = FKey;
				return p;
			}
			// A null value passes FKey through sbx200jo.a and stores whatever comes back. Any
			// other value is loaded with FKey.a(value.NativeKey) into this class's instance, so
			// FKey is never the caller's object.
			set {
				object cref0;
				if (value == null) {
					if (FKey != null) {
						cref0 = FKey;
						sbx200jo.a(ref cref0);
						FKey = (sbx200f0) cref0;
					}
				}
				else {
					if (FKey == null) {
						FKey = new sbx200f0();
					}
					FKey.a(value.NativeKey);
				}
			}
		}

		/// <summary>
		/// Filled during the host key check of the most recent connection. pg_SetUpVals passes the
		/// previous one through sbx200jo.a before the next connect.
		/// </summary>
		public sbx200f0 ServerKey {
			get {
				sbx200f0 p = FServerKey;
				return p;
			}
		}

		public sbx200ae Proxy {
			get {
				sbx200ae p = pg_proxy;
				return p;
			}
		}

		public sbx200af SocketSettings {
			get {
				sbx200af p = pg_socks;
				return p;
			}
		}

		public sbx200f1 SSHSettings {
			get {
				sbx200f1 p = pg_sshset;
				return p;
			}
		}

		public sbx200gn Terminal {
			get {
				sbx200gn p = pg_terminal;
				return p;
			}
		}

		public sbx200fy ConnectionInfo {
			get {
				sbx200fy p = pg_connectinfo;
				return p;
			}
		}

		public sbx200ab ExternalCrypto {
			get {
				sbx200ab p = pg_extcryptoparams;
				return p;
			}
		}

		public bool ForceCompression {
			get {
				bool p = pg_ssh.ForceCompression;
				return p;
			}
			set {
				pg_ssh.ForceCompression = value;
			}
		}

		public int AuthAttempts {
			get {
				int p = pg_ssh.AuthAttempts;
				return p;
			}
			set {
				pg_ssh.AuthAttempts = value;
			}
		}

		public string Subsystem {
			get {
				string p = pg_ssh.Subsystem;
				return p;
			}
			set {
				pg_ssh.Subsystem = value;
			}
		}

		public string Commands {
			get {
				string p = pg_ssh.Commands.Text;
				return p;
			}
			set {
				pg_ssh.Commands.Text = value;
			}
		}

		/// <summary>
		/// Reads and writes go through GetErrorOrigin and SetErrorOrigin, which hold the value in
		/// FErrorOrigin, set by pg_ssh_OnError.
		/// </summary>
		protected int ErrorOrigin
		// 0=local; 1=remote
		{
			get {
				int p = GetErrorOrigin();
				return p;
			}
			set {
				SetErrorOrigin(value);
			}
		}

		// 0=none, 1=warning, 2=fatal
		protected int ErrorSeverity {
			get {
				int p = GetErrorSeverity();
				return p;
			}
			set {
				SetErrorSeverity(value);
			}
		}

		/// <summary>
		/// True while pg_ssh reports itself active. In asynchronous mode it can be false just after
		/// Connect returns, because the worker opens the connection.
		/// </summary>
		public bool Connected {
			get {
				bool p = pg_ssh.Active;
				return p;
			}
		}

		public string TrustedKeysFile
		// [ssh client only] file to be used as persistent storage of trusted host keys.
		{
			get {
				string p = FKnownKeyStorage;
				return p;
			}
			set {
				FKnownKeyStorage = value;
			}
		}

		protected bool SendCommandEOF {
			get {
				bool p = pg_ssh.SendCommandEOF;
				return p;
			}
			set {
				pg_ssh.SendCommandEOF = value;
			}
		}

		/// <summary>
		/// The worker reads this flag on every pass, so a change applies without reconnecting.
		/// </summary>
		protected bool ThrottleControl {
			get {
				bool p = pg_ssh.ThrottleControl;
				return p;
			}
			set {
				pg_ssh.ThrottleControl = value;
			}
		}

		protected string LocalCharset {
			get {
				string p = "";
				return p;
			}
			set {
			}
		}

		protected string RemoteCharset {
			get {
				string p = "";
				return p;
			}
			set {
			}
		}

		protected int CommandTimeout {
			get {
				int p = pg_ssh.CommandTimeout;
				return p;
			}
			set {
				pg_ssh.CommandTimeout = value;
			}
		}

		public string GetUsername()
		{
			return Username;
		}

		public void SetUsername(string A_0)
		{
			Username = A_0;
		}

		public string GetPassword()
		{
			return Password;
		}

		public void SetPassword(string A_0)
		{
			Password = A_0;
		}

		public sbx200f0 GetKey()
		{
			return Key;
		}

		public void SetKey(sbx200f0 A_0)
		{
			Key = A_0;
		}

		public sbx200f0 GetServerKey()
		{
			return ServerKey;
		}

		public sbx200ae GetProxy()
		{
			return Proxy;
		}

		public sbx200af GetSocketSettings()
		{
			return SocketSettings;
		}

		public sbx200f1 GetSSHSettings()
		{
			return SSHSettings;
		}

		public sbx200gn GetTerminal()
		{
			return Terminal;
		}

		public sbx200ab GetExternalCrypto()
		{
			return ExternalCrypto;
		}

		public sbx200fy GetConnectionInfo()
		{
			return ConnectionInfo;
		}

		public bool GetForceCompression()
		{
			return ForceCompression;
		}

		public void SetForceCompression(bool A_0)
		{
			ForceCompression = A_0;
		}

		public bool GetUseUTF8()
		{
			bool p = pg_ssh.UseUTF8;
			return p;
		}

		public void SetUseUTF8(bool A_0)
		{
			pg_ssh.UseUTF8 = A_0;
		}

		public int GetAuthAttempts()
		{
			return AuthAttempts;
		}

		public void SetAuthAttempts(int A_0)
		{
			AuthAttempts = A_0;
		}

		public bool GetConnected()
		{
			return Connected;
		}

		public string GetTrustedKeysFile()
		{
			return TrustedKeysFile;
		}

		public void SetTrustedKeysFile(string A_0)
		{
			TrustedKeysFile = A_0;
		}

		public string GetSubsystem()
		{
			return Subsystem;
		}

		public void SetSubsystem(string A_0)
		{
			Subsystem = A_0;
		}

		public string GetCommands()
		{
			return Commands;
		}

		public void SetCommands(string A_0)
		{
			Commands = A_0;
		}

		public int GetErrorOrigin()
		{
			int p = FErrorOrigin;
			return p;
		}

		public void SetErrorOrigin([sbx200jl("ErrorOriginType")] int A_0)
		{
			FErrorOrigin = A_0;
		}

		public int GetErrorSeverity()
		{
			int p = FErrorSeverity;
			return p;
		}

		public void SetErrorSeverity([sbx200jl("ErrorSeverityType")] int A_0)
		{
			FErrorSeverity = A_0;
		}

		public bool GetAsyncMode()
		{
			bool p = FAsync;
			return p;
		}

		/// <summary>
		/// The mode is fixed while FPassive is true, that is, from Connect until
		/// Passive_DestroyThread. FAsync changes only when no session is started.
		/// </summary>
		public void SetAsyncMode(bool A_0)
		{
			if (FPassive) {
				sbx200jo.b(34603010, "Cannot change mode when active");
			}
			else {
				FAsync = A_0;
			}
		}

		public bool GetSendCommandEOF()
		{
			return SendCommandEOF;
		}

		public void SetSendCommandEOF(bool A_0)
		{
			SendCommandEOF = A_0;
		}

		public bool GetThrottleControl()
		{
			return ThrottleControl;
		}

		public void SetThrottleControl(bool A_0)
		{
			ThrottleControl = A_0;
		}

		public string GetLocalCharset()
		{
			return LocalCharset;
		}

		public void SetLocalCharset(string A_0)
		{
			LocalCharset = A_0;
		}

		public string GetRemoteCharset()
		{
			return RemoteCharset;
		}

		public void SetRemoteCharset(string A_0)
		{
			RemoteCharset = A_0;
		}

		public int GetCommandTimeout()
		{
			return CommandTimeout;
		}

		public void SetCommandTimeout(int A_0)
		{
			CommandTimeout = A_0;
		}

		public string GetReservedText1()
		{
			string p = "";
			return p;
		}

		public string GetReservedText2()
		{
			string p = "";
			return p;
		}

		public int GetReservedValue()
		{
			int p = 0;
			return p;
		}

		/// <summary>
		/// Carries out one special command directly on pg_ssh. In asynchronous mode, queued entries
		/// reach it from the worker loop; in synchronous mode, Ping and SendSpecial call it
		/// themselves. Matching ignores case because the command is lowercased first. sbx200n
		/// exceptions pass through unchanged, and others go to sbx200ki.a with the write-failure
		/// code.
		/// </summary>
		public void Passive_WriteProcessor(string Command)
		{
			sbx200gm pg_SBX = this;
			pg_SBX.sub_CheckStdActivity2();
			string al = SBStrUtils.__Global.StringToLower(Command);
			try {
				if (al == "eof") {
					pg_ssh.SendEOF();
				}
				else if (al == "keepalive") {
					pg_ssh.SendKeepAlive();
				}
				else if (al == "disconnect") {
					// CloseSession also runs Passive_DestroyThread. When called from the worker,
					// this clears FPassiveThread, so the loop ends after the current pass.
					pg_SBX.CloseSession();
				}
				else {
					sbx200jo.b(1048577, "Unsupported special character");
				}
			}
			catch (sbx200n) {
				throw;
			}
			catch (Exception E) {
				sbx200ki.a(E, 1048834, "Failed to write data to the connection");
			}
		}

		/// <summary>
		/// Calls Close(true) and ignores any error, then always runs Passive_DestroyThread, so
		/// FPassive is reset even when the close fails.
		/// </summary>
		public void CloseSession()
		{
			sbx200gm pg_SBX = this;
			try {
				try {
					pg_ssh.Close(true);
				}
				catch (Exception) {
				}
			}
			finally {
				pg_SBX.Passive_DestroyThread();
			}
		}

		/// <summary>
		/// Reads a named setting as text. Each known name is converted through pg_Type.Instance.a,
		/// except the two charset names, which are returned as they are. Unknown names go to
		/// base.cb. Only "EarlyIdString" is compared with the extra true argument.
		/// </summary>
		protected override string cb(string A_0)
		{
			sbx200gm pg_SBX = this;
			string p;
			if (SBStrUtils.__Global.StringEquals(A_0, "ErrorOrigin")) {
				p = pg_Type.Instance.a((long) pg_SBX.ErrorOrigin);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "ErrorSeverity")) {
				p = pg_Type.Instance.a((long) pg_SBX.ErrorSeverity);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "SendCommandEOF")) {
				p = pg_Type.Instance.a(pg_SBX.SendCommandEOF);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "ThrottleControl")) {
				p = pg_Type.Instance.a(pg_SBX.ThrottleControl);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "LocalCharset")) {
				p = (pg_SBX.LocalCharset);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "RemoteCharset")) {
				p = (pg_SBX.RemoteCharset);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "BlockSize")) {
				p = pg_Type.Instance.a((long) FBlockSizeValue);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "CommandTimeout")) {
				p = pg_Type.Instance.a((long) pg_SBX.CommandTimeout);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "EarlyIdString", true)) {
				p = pg_Type.Instance.a(pg_ssh.EarlyIdString);
			}
			else {
				p = base.cb(A_0);
			}
			return p;
		}

		/// <summary>
		/// Writes a named setting, mirroring cb. Each value is parsed by pg_Type.Instance.a with
		/// the current value as the second argument, and unknown names go to base.cc.
		/// </summary>
		protected override void cc(string A_0, string A_1)
		{
			sbx200gm pg_SBX = this;
			if (SBStrUtils.__Global.StringEquals(A_0, "ErrorOrigin")) {
				pg_SBX.ErrorOrigin = pg_Type.Instance.a(A_1, pg_SBX.ErrorOrigin);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "ErrorSeverity")) {
				pg_SBX.ErrorSeverity = pg_Type.Instance.a(A_1, pg_SBX.ErrorSeverity);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "SendCommandEOF")) {
				pg_SBX.SendCommandEOF = pg_Type.Instance.a(A_1, pg_SBX.SendCommandEOF);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "ThrottleControl")) {
				pg_SBX.ThrottleControl = pg_Type.Instance.a(A_1, pg_SBX.ThrottleControl);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "LocalCharset")) {
				pg_SBX.LocalCharset = A_1;
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "RemoteCharset")) {
				pg_SBX.RemoteCharset = A_1;
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "BlockSize")) {
				// Only FBlockSizeValue changes here. The queue buffers keep their size, and the
				// worker's buffers take the new value at the next asynchronous connect.
				FBlockSizeValue = pg_Type.Instance.a(A_1, FBlockSizeValue);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "CommandTimeout")) {
				pg_SBX.CommandTimeout = pg_Type.Instance.a(A_1, pg_SBX.CommandTimeout);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "EarlyIdString", true)) {
				pg_ssh.EarlyIdString = pg_Type.Instance.a(A_1, pg_ssh.EarlyIdString);
			}
			else {
				base.cc((A_0), (A_1));
			}
		}

		/// <summary>
		/// Builds pg_ssh and its helpers. The key store and terminal info are attached before the
		/// callbacks are wired. Asynchronous mode starts off, and the three queue buffers start at
		/// FBlockSizeValue bytes with zero lengths.
		/// </summary>
		public sbx200gm(object A_0, object A_1) : base(A_0, A_1)
		{
			if (A_0 is sbx200gl) {
				pg_sys = ((sbx200gl) A_0);
			}
			else {
				pg_sys = null;
			}
			pg_fkeystore = new SBSSHKeyStorage.TElSSHMemoryKeyStorage((SBBaseClasses.Component) null);
			pg_terminfo = new SBSSHTerm.TElTerminalInfo((System.ComponentModel.Component) null);
			pg_ssh = new SBSimpleSSH.TElSimpleSSHClient();
			pg_ssh.KeyStorage = pg_fkeystore;
			pg_ssh.TerminalInfo = pg_terminfo;
			// Routes each pg_ssh callback to the matching handler defined earlier in this class.
			pg_ssh.OnError += pg_ssh_OnError;
			pg_ssh.OnKeyValidate += pg_ssh_OnKeyValidate;
			pg_ssh.OnAuthenticationFailed += pg_ssh_OnAuthenticationFailed;
			pg_ssh.OnAuthenticationSuccess += pg_ssh_OnAuthenticationSuccess;
			pg_ssh.OnAuthenticationAttempt += pg_ssh_OnAuthenticationAttempt;
			pg_ssh.OnBanner += pg_ssh_OnBanner;
			pg_ssh.OnPasswordChangeRequest += pg_ssh_OnPasswordChangeRequest;
			pg_ssh.OnPrivateKeyNeeded += pg_ssh_OnPrivateKeyNeeded;
			pg_ssh.OnAuthenticationStart += pg_ssh_OnAuthenticationStart;
			pg_ssh.OnKexInitReceived += pg_ssh_OnKexInitReceived;
			pg_ssh.OnCloseConnection += pg_ssh_OnCloseConnection;
			pg_ssh.OnSendCommandRequest += pg_ssh_OnSendCommandRequest;
			pg_ssh.OnCommandCompleted += pg_ssh_OnCommandCompleted;
			// pg_rt wraps pg_ssh and is handed to the terminal object, which is also the source of
			// the line terminator in Passive_ErrExtBlock.
			pg_rt = new sbx200vf(pg_ssh);
			pg_proxy = new sbx200ae();
			pg_socks = new sbx200af();
			pg_sshset = new sbx200f1();
			pg_connectinfo = new sbx200fy();
			pg_connectinfo.OnChanged += new sbx200tn(this.a);
			pg_terminal = new sbx200gn();
			pg_terminal.a((object) pg_rt);
			pg_extcryptoparams = new sbx200ab();
			FNoblock_DataAsm = new SBSharedResource.TElSharedResource();
			FBlockio = new SBSharedResource.TElSharedResource();
			FKey = null;
			FServerKey = null;
			FAsync = false;
			FPassive = false;
			FBlockSizeValue = 65200;
			FOutData = new byte[FBlockSizeValue];
			FAvailData = new byte[FBlockSizeValue];
			FAvailErrData = new byte[FBlockSizeValue];
			FOutDataLen = 0;
			FAvailDataLen = 0;
			FAvailErrDataLen = 0;
			pg_exitcode = 0;
			pg_exitmessage = "";
			pg_exitsignal = "";
		}

		/// <summary>
		/// Teardown. The terminal's o() is called and pg_rt is dropped first. Each owned object,
		/// including both locks, is then passed by reference through sbx200jo.a; the two keys only
		/// when set. base.cj runs last.
		/// </summary>
		public override void cj()
		{
			object __generatedRefArg0;
			pg_terminal.o();
			pg_rt = null;
			__generatedRefArg0 = pg_terminal;
			sbx200jo.a(ref __generatedRefArg0);
			pg_terminal = (sbx200gn)__generatedRefArg0;
			__generatedRefArg0 = pg_ssh;
			sbx200jo.a(ref __generatedRefArg0);
			pg_ssh = (SBSimpleSSH.TElSimpleSSHClient)__generatedRefArg0;
			__generatedRefArg0 = pg_fkeystore;
			sbx200jo.a(ref __generatedRefArg0);
			pg_fkeystore = (SBSSHKeyStorage.TElSSHMemoryKeyStorage)__generatedRefArg0;
			__generatedRefArg0 = pg_terminfo;
			sbx200jo.a(ref __generatedRefArg0);
			pg_terminfo = (SBSSHTerm.TElTerminalInfo)__generatedRefArg0;
			__generatedRefArg0 = pg_proxy;
			sbx200jo.a(ref __generatedRefArg0);
			pg_proxy = (sbx200ae)__generatedRefArg0;
			__generatedRefArg0 = pg_socks;
			sbx200jo.a(ref __generatedRefArg0);
			pg_socks = (sbx200af)__generatedRefArg0;
			__generatedRefArg0 = pg_sshset;
			sbx200jo.a(ref __generatedRefArg0);
			pg_sshset = (sbx200f1)__generatedRefArg0;
			__generatedRefArg0 = pg_connectinfo;
			sbx200jo.a(ref __generatedRefArg0);
			pg_connectinfo = (sbx200fy)__generatedRefArg0;
			__generatedRefArg0 = pg_extcryptoparams;
			sbx200jo.a(ref __generatedRefArg0);
			pg_extcryptoparams = (sbx200ab)__generatedRefArg0;
			if (FServerKey != null) {
				__generatedRefArg0 = FServerKey;
				sbx200jo.a(ref __generatedRefArg0);
				FServerKey = (sbx200f0)__generatedRefArg0;
			}
			if (FKey != null) {
				__generatedRefArg0 = FKey;
				sbx200jo.a(ref __generatedRefArg0);
				FKey = (sbx200f0)__generatedRefArg0;
			}
			__generatedRefArg0 = FNoblock_DataAsm;
			sbx200jo.a(ref __generatedRefArg0);
			FNoblock_DataAsm = (SBSharedResource.TElSharedResource)__generatedRefArg0;
			__generatedRefArg0 = FBlockio;
			sbx200jo.a(ref __generatedRefArg0);
			FBlockio = (SBSharedResource.TElSharedResource)__generatedRefArg0;
			base.cj();
		}

		/// <summary>
		/// Registers the class through its single pg_Type descriptor.
		/// </summary>
		public static void Register()
		{
			Register((sbx200t.lj) pg_Type.Instance);
		}

		public static void Unregister()
		{
			Unregister((sbx200t.lj) pg_Type.Instance);
		}

		/// <summary>
		/// Attempts to connect to a SSH server.
		/// </summary>
		/// <param name="Address">An IP address or host name of the SSH server.</param>
		/// <param name="Port">TCP port where the server is residing.</param>
		[sbx200jg("Connect")]
		public void Connect(string Address, int Port)
		{
			// Before anything is set up, checks for an address, an inactive client and no session
			// already in progress.
			sbx200gm pg_SBX = this;
			if (sbx200jo.y(Address)) {
				sbx200jo.b(1048577, "No address specified");
			}
			if (pg_ssh.Active) {
				sbx200jo.b(1048579, "The component is already connected");
			}
			if (FPassive) {
				sbx200jo.b(34603010, "Component is in working state");
			}
			// Settings are applied and the pg_SBX.a hook is called with the configured pg_ssh
			// before FPassive is set and the connection opens.
			pg_SetUpVals(Address, Port);
			pg_SBX.a(0, "SSHClient.BeforeOpen.SSHClient", (object) pg_ssh);
			// FPassive is set before opening, so a second Connect or a mode change is refused
			// while this one runs. In asynchronous mode the method returns once the worker starts,
			// and the Connect event fires from the worker.
			FPassive = true;
			if (FAsync) {
				pg_SBX.Passive_CreateProcessorThread();
			}
			else {
				// open here
				try {
					pg_ssh.Open();
				}
				catch (Exception E) {
					// A failed synchronous open resets the session with Passive_DestroyThread
					// before the error goes to sbx200ki.a, so Connect can be tried again.
					pg_SBX.Passive_DestroyThread();
					sbx200ki.a(E, "Connection failed");
				}
				finally {
					if (Proxy.ProxyType == 3) {
						Proxy.ResponseHeaders = pg_ssh.WebTunnelResponseHeaders.Text;
						Proxy.ResponseBody = pg_ssh.WebTunnelResponseBody;
					}
				}
			}
		}

		[sbx200jg("Disconnect")]
		public void Disconnect()
		{
			// In asynchronous mode, "disconnect" is appended after any pending commands, so those
			// run first, and the call returns without waiting for the close. In synchronous mode
			// the session closes at once.
			sbx200gm pg_SBX = this;
			if (!pg_ssh.Active) {
				sbx200jo.b(1048579, "The client is not connected");
			}
			if (FAsync) {
				FBlockio.WaitToWrite();
				try {
					string cref17 = FInCommand;
					int cref18;
					if (cref17 != null) {
						cref18 = cref17.Length;
					}
					else {
						cref18 = 0;
					}
					if (cref18 > 0) {
						FInCommand = (FInCommand) + ";" + "disconnect";
					}
					else {
						FInCommand = "disconnect";
					}
				}
				finally {
					FBlockio.Done();
				}
			}
			else {
				pg_SBX.CloseSession();
			}
		}

		[sbx200jg("ConnectAndExec")]
		public byte[] ConnectAndExec(string Address, int Port, string Command, bool BinaryMode, bool AllCapture)
		{
			// Unlike Connect, this never sets FPassive or starts a worker. It leaves connecting,
			// running and capturing the command to pg_ssh.ExecuteCommand.
			sbx200gm pg_SBX = this;
			if (sbx200jo.y(Address)) {
				sbx200jo.b(1048577, "No address specified");
			}
			if (pg_ssh.Active) {
				sbx200jo.b(1048579, "The component is already connected");
			}
			if (FPassive) {
				sbx200jo.b(34603010, "Component is in working state");
			}
			pg_SetUpVals(Address, Port);
			pg_SBX.a(0, "SSHClient.BeforeExecuteCommand.SSHClient", (object) pg_ssh);
			byte[] p = default(byte[]);
			try {
				// Only the binary path passes AllCapture. The text path uses the overload with a
				// ref buffer and converts the result through sbx200jo.a.
				if (BinaryMode)
				{
					p = pg_ssh.ExecuteCommand(Command, AllCapture);
				}
				else
				{
					byte[] cref19 = new byte[0];
					// In text mode, the command's output is converted by sbx200jo.a before it is
					// returned; its stderr goes into cref19.
					p = sbx200jo.a(pg_ssh.ExecuteCommand(Command, ref cref19));
				}
			}
			catch (sbx200n) {
				throw;
			}
			catch (Exception E) {
				sbx200ki.a(E, 34603011, "Command execution failed");
			}
			return p;
		}

		/// <summary>
		/// Sends a keep-alive packet to the server. Keep-alive packets are used to verify that the server is still alive.
		/// </summary>
		[sbx200jg("Ping")]
		public void Ping()
		{
			// Same queuing pattern as Disconnect, with "keepalive". In synchronous mode the
			// keep-alive goes out at once through Passive_WriteProcessor.
			sbx200gm pg_SBX = this;
			if (!pg_ssh.Active) {
				sbx200jo.b(1048579, "The client is not connected");
			}
			if (FAsync) {
				FBlockio.WaitToWrite();
				try {
					string cref20 = FInCommand;
					int cref21;
					if (cref20 != null) {
						cref21 = cref20.Length;
					}
					else {
						cref21 = 0;
					}
					if (cref21 > 0) {
						FInCommand = (FInCommand) + ";" + "keepalive";
					}
					else {
						FInCommand = "keepalive";
					}
				}
				finally {
					FBlockio.Done();
				}
			}
			else {
				pg_SBX.Passive_WriteProcessor("keepalive");
			}
		}

		/// <summary>
		/// Checks the data availability in the channel.
		/// </summary>
		/// <param name="timeout">
		/// Timeout in milliseconds to wait for incoming data.
		/// </param>
		/// <returns>
		/// True if data is available.
		/// </returns>
		[sbx200jg("Poll")]
		public bool Poll(int timeout)
		{
			// In asynchronous mode it checks both receive buffers. If both are empty, it sleeps
			// the whole timeout and checks once more, so it does not return early when data
			// arrives during the wait. In synchronous mode it asks pg_ssh.CanReceive(timeout).
			sbx200gm pg_SBX = this;
			bool p = false;
			pg_SBX.sub_CheckStdActivity();
			// Polling needs a started session: sbx200jo.b is reached when FPassive is false.
			if (!FPassive) {
				sbx200jo.b(34603010, "Component is in working state");
			}
			if (FAsync) {
				FNoblock_DataAsm.WaitToRead();
				try {
					p = FAvailDataLen > 0 || FAvailErrDataLen > 0;
				}
				finally {
					FNoblock_DataAsm.Done();
				}
				if (!p) {
					SBThreading.__Global.Sleep(timeout);
					FNoblock_DataAsm.WaitToRead();
					try {
						p = FAvailDataLen > 0 || FAvailErrDataLen > 0;
					}
					finally {
						FNoblock_DataAsm.Done();
					}
				}
			}
			else {
				try {
					p = pg_ssh.CanReceive(timeout);
				}
				catch (sbx200n) {
					throw;
				}
				catch (Exception E) {
					// After a failure other than sbx200n, data that CanReceive(-2) still reports
					// makes the result true instead of an error.
					if (pg_ssh.CanReceive(-2)) {
						p = true;
					}
					else {
						sbx200ki.a(E, 1048833, "Failed to read data from the connection");
					}
				}
			}
			return p;
		}

		/// <summary>
		/// Reads text from the incoming data stream.
		/// </summary>
		[sbx200jg("Receive")]
		public string Receive()
		{
			// In asynchronous mode it returns and empties all buffered standard data as one
			// string, leaving extended data untouched. The data is decoded as UTF-8 when UseUTF8
			// is set and through StringOfBytes otherwise. It returns "" when nothing is buffered.
			// The write lock is taken because the length is reset.
			sbx200gm pg_SBX = this;
			string p = default(string);
			pg_SBX.sub_CheckStdActivity();
			if (FAsync) {
				FNoblock_DataAsm.WaitToWrite();
				try {
					if (FAvailDataLen > 0) {
						if (pg_ssh.UseUTF8) {
							p = SBStrUtils.__Global.UTF8ToStr(SBUtils.__Global.CloneArray(FAvailData, 0, FAvailDataLen));
						}
						else {
							p = SBUtils.__Global.StringOfBytes(FAvailData, 0, FAvailDataLen);
						}
						FAvailDataLen = 0;
					}
					else {
						p = "";
					}
				}
				finally {
					FNoblock_DataAsm.Done();
				}
			}
			else {
				try {
					p = pg_ssh.ReceiveText();
				}
				catch (sbx200n) {
					throw;
				}
				catch (Exception E) {
					sbx200ki.a(E, 1048833, "Failed to read data from the connection");
				}
			}
			return p;
		}

		[sbx200jg("ReceiveBytes")]
		public byte[] ReceiveBytes(int MaxLength)
		{
			// In asynchronous mode it returns up to MaxLength bytes from the front: with 100
			// buffered and MaxLength 30, 30 are returned and FAvailDataLen becomes 70. In
			// synchronous mode it reads into a MaxLength buffer with no extended buffer, then
			// trims the result to the count received.
			sbx200gm pg_SBX = this;
			pg_SBX.sub_CheckStdActivity();
			int cnt, ecnt, q;
			byte[] buf2, ebuf2;
			if (FAsync) {
				FNoblock_DataAsm.WaitToWrite();
				try {
					if (FAvailDataLen > 0) {
						q = (int) SBUtils.__Global.Min((long) MaxLength, (long) FAvailDataLen);
						buf2 = new byte[q];
						sbx200jo.a(FAvailData, 0, buf2, 0, q);
						sbx200jo.a(FAvailData, q, FAvailData, 0, FAvailDataLen - q);
						FAvailDataLen -= q;
					}
					else {
						buf2 = sbx200jo.h();
					}
				}
				finally {
					FNoblock_DataAsm.Done();
				}
			}
			else {
				ecnt = 0;
				cnt = MaxLength;
				buf2 = new byte[cnt];
				ebuf2 = null;
				try {
					pg_ssh.ReceiveData(ref buf2, ref cnt, ref ebuf2, ref ecnt);
					buf2 = sbx200jo.a(buf2, cnt);
				}
				catch (sbx200n) {
					throw;
				}
				catch (Exception E) {
					sbx200ki.a(E, 1048833, "Failed to read data from the connection");
				}
			}
			return buf2;
		}

		[sbx200jg("ReceiveFrom")]
		public string ReceiveFrom(int Stream)
		{
			// Stream 0 selects standard data; any other value selects extended data. Otherwise it
			// behaves like Receive.
			sbx200gm pg_SBX = this;
			pg_SBX.sub_CheckStdActivity();
			string p = default(string);
			if (FAsync) {
				FNoblock_DataAsm.WaitToWrite();
				try {
					if (Stream == 0) {
						if (FAvailDataLen > 0) {
							if (pg_ssh.UseUTF8) {
								p = SBStrUtils.__Global.UTF8ToStr(SBUtils.__Global.CloneArray(FAvailData, 0, FAvailDataLen));
							}
							else {
								p = SBUtils.__Global.StringOfBytes(FAvailData, 0, FAvailDataLen);
							}
							FAvailDataLen = 0;
						}
						else {
							p = "";
						}
					}
					else if (FAvailErrDataLen > 0) {
						if (pg_ssh.UseUTF8) {
							p = SBStrUtils.__Global.UTF8ToStr(SBUtils.__Global.CloneArray(FAvailErrData, 0, FAvailErrDataLen));
						}
						else {
							p = SBUtils.__Global.StringOfBytes(FAvailErrData, 0, FAvailErrDataLen);
						}
						FAvailErrDataLen = 0;
					}
					else {
						p = "";
					}
				}
				finally {
					FNoblock_DataAsm.Done();
				}
			}
			else {
				try {
					if (Stream == 0) {
						p = pg_ssh.ReceiveText();
					}
					else {
						p = pg_ssh.ReceiveExtendedText();
					}
				}
				catch (sbx200n) {
					throw;
				}
				catch (Exception E) {
					sbx200ki.a(E, 1048833, "Failed to read data from the connection");
				}
			}
			return p;
		}

		[sbx200jg("ReceiveBytesFrom")]
		public byte[] ReceiveBytesFrom(int Stream, int MaxLength)
		{
			// Same selection rule as ReceiveFrom, with the MaxLength slicing of ReceiveBytes
			// applied to whichever buffer is chosen.
			sbx200gm pg_SBX = this;
			pg_SBX.sub_CheckStdActivity();
			int cnt, ecnt, q;
			byte[] buf2, ebuf2;
			if (FAsync) {
				FNoblock_DataAsm.WaitToWrite();
				try {
					if (Stream == 0) {
						if (FAvailDataLen > 0) {
							q = (int) SBUtils.__Global.Min((long) MaxLength, (long) FAvailDataLen);
							buf2 = new byte[q];
							sbx200jo.a(FAvailData, 0, buf2, 0, q);
							sbx200jo.a(FAvailData, q, FAvailData, 0, FAvailDataLen - q);
							FAvailDataLen -= q;
						}
						else {
							buf2 = sbx200jo.h();
						}
					}
					else if (FAvailErrDataLen > 0) {
						q = (int) SBUtils.__Global.Min((long) MaxLength, (long) FAvailErrDataLen);
						buf2 = new byte[q];
						sbx200jo.a(FAvailErrData, 0, buf2, 0, q);
						sbx200jo.a(FAvailErrData, q, FAvailErrData, 0, FAvailErrDataLen - q);
						FAvailErrDataLen -= q;
					}
					else {
						buf2 = sbx200jo.h();
					}
				}
				finally {
					FNoblock_DataAsm.Done();
				}
			}
			else {
				cnt = MaxLength;
				ecnt = 0;
				buf2 = new byte[cnt];
				ebuf2 = null;
				try {
					if (Stream == 0) {
						pg_ssh.ReceiveData(ref buf2, ref cnt, ref ebuf2, ref ecnt);
						buf2 = sbx200jo.a(buf2, cnt);
					}
					else {
						// For extended data the two buffer pairs swap places in the call, so buf2
						// and cnt take the extended bytes.
						pg_ssh.ReceiveData(ref ebuf2, ref ecnt, ref buf2, ref cnt);
						buf2 = sbx200jo.a(buf2, cnt);
					}
				}
				catch (sbx200n) {
					throw;
				}
				catch (Exception E) {
					sbx200ki.a(E, 1048833, "Failed to read data from the connection");
				}
			}
			return buf2;
		}

		/// <summary>
		/// Sends a line of data to the server.
		/// </summary>
		/// <param name="Data">The string to send.</param>
		/// <param name="CRLF">If set to true, a line terminator is appended to the string.</param>
		[sbx200jg("Send")]
		public void Send(string Data, bool CRLF)
		{
			// In asynchronous mode it encodes Data (UTF-8 when UseUTF8 is set), adds the
			// terminator from Passive_ErrExtBlock when CRLF is true, and appends both to FOutData
			// for the worker to send. In synchronous mode it calls SendText and then sends the
			// terminator bytes separately.
			sbx200gm pg_SBX = this;
			pg_SBX.sub_CheckStdActivity2();
			byte[] crlfdata;
			if (FAsync) {
				byte[] buf = null;
				if (pg_ssh.UseUTF8) {
					buf = SBStrUtils.__Global.StrToUTF8(Data);
				}
				else {
					buf = SBUtils.__Global.BytesOfString(Data);
				}
				if (CRLF) {
					crlfdata = Passive_ErrExtBlock();
				}
				else {
					crlfdata = sbx200jo.h();
				}
				byte[] cref23 = buf;
				int cref24;
				if (cref23 != null) {
					cref24 = ((System.Array) cref23).Length;
				}
				else {
					cref24 = 0;
				}
				int l = cref24;
				byte[] cref25 = crlfdata;
				int cref26;
				if (cref25 != null) {
					cref26 = ((System.Array) cref25).Length;
				}
				else {
					cref26 = 0;
				}
				int w = cref26;
				// When both parts are empty, nothing is queued and the lock is not taken.
				if (l + w > 0) {
					FBlockio.WaitToWrite();
					try {
						int cref27 = FOutDataLen + l + w;
						byte[] cref28 = FOutData;
						int cref29;
						if (cref28 != null) {
							cref29 = ((System.Array) cref28).Length;
						}
						else {
							cref29 = 0;
						}
						// Growth asks for the needed length plus 16384. With 65000 of 65200 bytes
						// in use and 300 new bytes, the request is 65300 + 16384 = 81684.
						if (cref27 > cref29) {
							FOutData = sbx200jo.a(FOutData, FOutDataLen + l + w + 16384);
						}
						if (l > 0) {
							sbx200jo.a(buf, 0, FOutData, FOutDataLen, l);
						}
						if (w > 0) {
							sbx200jo.a(crlfdata, 0, FOutData, FOutDataLen + l, w);
						}
						FOutDataLen += l;
						FOutDataLen += w;
					}
					finally {
						FBlockio.Done();
					}
				}
			}
			else {
				try {
					pg_ssh.SendText(Data);
					if (CRLF) {
						crlfdata = Passive_ErrExtBlock();
						byte[] cref30 = crlfdata;
						int cref31;
						if (cref30 != null) {
							cref31 = ((System.Array) cref30).Length;
						}
						else {
							cref31 = 0;
						}
						if (cref31 > 0) {
							pg_ssh.SendData(crlfdata, 0, crlfdata.Length);
						}
					}
				}
				catch (sbx200n) {
					throw;
				}
				catch (Exception E) {
					sbx200ki.a(E, 1048834, "Failed to write data to the connection");
				}
			}
		}

		[sbx200jg("SendBytes")]
		public void SendBytes(byte[] Data)
		{
			// Queues the bytes in asynchronous mode, growing FOutData by the same rule as Send, or
			// sends them at once in synchronous mode. Null or empty Data queues nothing, and in
			// synchronous mode null is sent with length 0.
			sbx200gm pg_SBX = this;
			pg_SBX.sub_CheckStdActivity2();
			int l;
			if (FAsync) {
				byte[] cref32 = Data;
				int cref33;
				if (Data != null) {
					cref33 = ((System.Array) cref32).Length;
				}
				else {
					cref33 = 0;
				}
				l = (cref33);
				if (l > 0) {
					FBlockio.WaitToWrite();
					try {
						int cref34 = FOutDataLen + l;
						byte[] cref35 = FOutData;
						int cref36;
						if (cref35 != null) {
							cref36 = ((System.Array) cref35).Length;
						}
						else {
							cref36 = 0;
						}
						if (cref34 > cref36) {
							FOutData = sbx200jo.a(FOutData, FOutDataLen + l + 16384);
						}
						sbx200jo.a(Data, 0, FOutData, FOutDataLen, l);
						FOutDataLen += l;
					}
					finally {
						FBlockio.Done();
					}
				}
			}
			else {
				try {
					pg_ssh.SendData(Data, 0, Data != null ? Data.Length : 0);
				}
				catch (sbx200n) {
					throw;
				}
				catch (Exception E) {
					sbx200ki.a(E, 1048834, "Failed to write data to the connection");
				}
			}
		}

		/// <summary>
		/// Sends service characters to the tunnel.
		/// </summary>
		/// <param name="StrData">
		/// A string representing a service character to send.
		/// </param>
		/// <remarks>
		/// The StrData param could take the following values: "EOF", "Disconnect", "Keepalive". <br/>
		/// "DISCONNECT" - terminates the tunnel. <br/>
		/// "EOF" - sends an _EOF to tunnel and allows to gracefully close it.
		/// </remarks>
		[sbx200jg("SendSpecial")]
		public void SendSpecial(string StrData)
		{
			// The value is checked before queuing, so an unsupported command never reaches the
			// worker. Asynchronous mode queues the lowercased form; synchronous mode passes
			// StrData as given to Passive_WriteProcessor, which lowercases it itself.
			sbx200gm pg_SBX = this;
			pg_SBX.sub_CheckStdActivity2();
			string al = SBStrUtils.__Global.StringToLower(StrData);
			bool Sw = al == "eof" || al == "disconnect" || al == "keepalive";
			if (!Sw) {
				sbx200jo.b(1048577, "Unsupported special character");
			}
			if (FAsync) {
				FBlockio.WaitToWrite();
				try {
					string cref37 = FInCommand;
					int cref38;
					if (cref37 != null) {
						cref38 = cref37.Length;
					}
					else {
						cref38 = 0;
					}
					if (cref38 > 0) {
						FInCommand = (FInCommand) + ";" + al;
					}
					else {
						FInCommand = al;
					}
				}
				finally {
					FBlockio.Done();
				}
			}
			else {
				pg_SBX.Passive_WriteProcessor(StrData);
			}
		}

		/// <summary>
		/// Each add and remove pair updates its F field with Delegate.Combine or Delegate.Remove.
		/// Removing a handler that was never added leaves the list as it was.
		/// </summary>
		[sbx200jj("KnownKeyReceived")]
		public event sbx200td OnKnownKeyReceived {
			add {
				FKnownKeyReceived = System.Delegate.Combine(FKnownKeyReceived, value) as sbx200td;
			}
			remove {
				FKnownKeyReceived = System.Delegate.Remove(FKnownKeyReceived, value) as sbx200td;
			}
		}
		[sbx200jj("UnknownKeyReceived")]
		public event sbx200te OnUnknownKeyReceived {
			add {
				FUnknownKeyReceived = System.Delegate.Combine(FUnknownKeyReceived, value) as sbx200te;
			}
			remove {
				FUnknownKeyReceived = System.Delegate.Remove(FUnknownKeyReceived, value) as sbx200te;
			}
		}
		[sbx200jj("AuthFailed")]
		public event sbx200tf OnAuthFailed {
			add {
				FAuthFailed = System.Delegate.Combine(FAuthFailed, value) as sbx200tf;
			}
			remove {
				FAuthFailed = System.Delegate.Remove(FAuthFailed, value) as sbx200tf;
			}
		}
		[sbx200jj("AuthSucceeded")]
		public event sbx200md OnAuthSucceeded {
			add {
				FAuthSucceeded = System.Delegate.Combine(FAuthSucceeded, value) as sbx200md;
			}
			remove {
				FAuthSucceeded = System.Delegate.Remove(FAuthSucceeded, value) as sbx200md;
			}
		}
		[sbx200jj("AuthAttempt")]
		public event sbx200tg OnAuthAttempt {
			add {
				FAuthAttempt = System.Delegate.Combine(FAuthAttempt, value) as sbx200tg;
			}
			remove {
				FAuthAttempt = System.Delegate.Remove(FAuthAttempt, value) as sbx200tg;
			}
		}
		[sbx200jj("Banner")]
		public event sbx200th OnBanner {
			add {
				FBanner = System.Delegate.Combine(FBanner, value) as sbx200th;
			}
			remove {
				FBanner = System.Delegate.Remove(FBanner, value) as sbx200th;
			}
		}
		[sbx200jj("PasswordChangeRequest")]
		public event sbx200ti OnPasswordChangeRequest {
			add {
				FPasswordChangeRequest = System.Delegate.Combine(FPasswordChangeRequest, value) as sbx200ti;
			}
			remove {
				FPasswordChangeRequest = System.Delegate.Remove(FPasswordChangeRequest, value) as sbx200ti;
			}
		}
		[sbx200jj("PrivateKeyNeeded")]
		public event sbx200tj OnPrivateKeyNeeded {
			add {
				FPrivateKeyNeeded = System.Delegate.Combine(FPrivateKeyNeeded, value) as sbx200tj;
			}
			remove {
				FPrivateKeyNeeded = System.Delegate.Remove(FPrivateKeyNeeded, value) as sbx200tj;
			}
		}
		[sbx200jj("CloseConnection")]
		public event sbx200tk OnCloseConnection {
			add {
				FCloseConnection = System.Delegate.Combine(FCloseConnection, value) as sbx200tk;
			}
			remove {
				FCloseConnection = System.Delegate.Remove(FCloseConnection, value) as sbx200tk;
			}
		}

		/// <summary>
		/// Returns the same pg_Type.Instance that Register and Unregister use.
		/// </summary>
		public override sbx200t.lj cd()
		{
			return pg_Type.Instance;
		}

		public static void Register(sbx200t.lj A_0)
		{
			sbx200t.b(A_0);
		}

		public static void Unregister(sbx200t.lj A_0)
		{
			sbx200t.a(A_0);
		}

		/// <summary>
		/// Single descriptor for the class, created once in the static constructor. Its protected
		/// constructor stops other code from making more. ce reports the type, cf builds an
		/// instance from both arguments, and cg and ch register and unregister this descriptor.
		/// </summary>
		public class pg_Type : sbx200kg.li
		{
			public static readonly sbx200gm.pg_Type Instance;

			static pg_Type()
			{
				Instance = new sbx200gm.pg_Type();
			}

			protected pg_Type()
			{
			}

			public override System.Type ce()
			{
				return typeof(sbx200gm);
			}

			public override object cf(object A_0, object A_1)
			{
				sbx200gm ret = new sbx200gm(A_0, A_1);
				return ret;
			}

			public override void cg()
			{
				sbx200gm.Register((sbx200t.lj) this);
			}

			public override void ch()
			{
				sbx200gm.Unregister((sbx200t.lj) this);
			}
		}
	}
}
