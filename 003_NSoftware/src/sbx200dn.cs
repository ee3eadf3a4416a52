/*
 * Decrypts an Office document that the base class opens and records how that document was
 * encrypted. ad first checks the output settings and opens the document. It then picks a branch by
 * the concrete encryption handler, copies that handler's parameters into the fields behind the
 * getters and the named config reads, and tests the password, asking the owner for another one
 * through RequestPassword until one is valid. The plaintext goes to OutputFile or OutputStream, or
 * into OutputBytes when neither is given, and the document is closed in a finally block.
 */
using System;
using System.IO;

[sbx200jc("OfficeDecryptor", 4358, "")]
public class sbx200dn : sbx200do {
	/// <summary>
	/// Set by the constructor only when its first argument is an sbx200dm; while it is null,
	/// RequestPassword reports a cancel at once, so there is no retry after a missing or wrong
	/// password.
	/// </summary>
	protected sbx200dm owner;
	protected string outputFile;
	protected Stream outputStream;
	protected byte[] outputBytes;
	protected string password;
	/// <summary>
	/// Filled in by ad from the handler branch taken: 1 and 2 for the two binary RC4 handlers, 3
	/// for standard OpenXML, 4 for agile OpenXML and 5 for OpenOffice; it stays 0 until then.
	/// </summary>
	protected int encryptionType;
	protected int encryptionAlgorithm;
	protected bool encryptDocumentProperties;
	protected bool hardenedKeyGeneration;
	protected int rc4KeyBits;
	protected int hashAlgorithm;
	protected int saltSize;
	protected int spinCount;
	protected int checksumAlgorithm;
	protected int startKeyGenerationAlgorithm;
	protected sbx200p2 onDecryptionPasswordNeeded;

	/// <summary>
	/// The result is the cancel flag that callers test, not a success flag. The starting value true
	/// goes to the owner's event inside the bool array from sbx200jo.b(true), which the event can
	/// write into, and sbx200jo.a reads the result back from that array.
	/// </summary>
	protected bool RequestPassword() {
		bool[] cancel;
		bool result;
		if (owner == null) {
			result = true;
			return result;
		}
		cancel = sbx200jo.b(true);
		owner.FireDecryptionPasswordNeeded(cancel);
		result = sbx200jo.a(cancel);
		return result;
	}

	public string e() {
		string ret = outputFile;
		return ret;
	}

	public void a(string A_0) {
		outputFile = A_0;
	}

	public Stream f() {
		Stream ret = outputStream;
		return ret;
	}

	public void a(Stream A_0) {
		outputStream = A_0;
	}

	public byte[] g() {
		byte[] ret = outputBytes;
		return ret;
	}

	public string h() {
		string ret = password;
		return ret;
	}

	public void b(string A_0) {
		password = A_0;
	}

	public int j() {
		int ret = encryptionType;
		return ret;
	}

	/// <summary>
	/// Zero, the constructor value, gives an empty string without calling sbx200kj.e; p, t and u
	/// call sbx200kj.d with no such guard, and their fields start from non-zero defaults.
	/// </summary>
	public string k() {
		string ret;
		if (encryptionAlgorithm != 0) {
			ret = sbx200kj.e(encryptionAlgorithm);
		} else {
			ret = "";
		}

		return ret;
	}

	public bool m() {
		bool ret = encryptDocumentProperties;
		return ret;
	}

	public int n() {
		int ret = rc4KeyBits;
		return ret;
	}

	public bool o() {
		bool ret = hardenedKeyGeneration;
		return ret;
	}

	public string p() {
		string ret = sbx200kj.d(hashAlgorithm);
		return ret;
	}

	public int r() {
		int ret = saltSize;
		return ret;
	}

	public int s() {
		int ret = spinCount;
		return ret;
	}

	public string t() {
		string ret = sbx200kj.d(checksumAlgorithm);
		return ret;
	}

	public string u() {
		string ret = sbx200kj.d(startKeyGenerationAlgorithm);
		return ret;
	}

	/// <summary>
	/// Values reflect the last ad call, or the constructor defaults before any; any other name
	/// falls through to sbx200do.cb, which serves TempPath and the SignatureLine names.
	/// </summary>
	protected override string cb(string A_0) {
		sbx200dn self = this;
		string ret;
		if (SBStrUtils.__Global.StringEquals(A_0, "EncryptDocumentProperties", true)) {
			ret = sbx200dn.nm.a.a(self.EncryptDocumentProperties);
		} else if (SBStrUtils.__Global.StringEquals(A_0, "HardenedKeyGeneration", true)) {
			ret = sbx200dn.nm.a.a(self.HardenedKeyGeneration);
		} else if (SBStrUtils.__Global.StringEquals(A_0, "RC4KeyBits", true)) {
			ret = sbx200dn.nm.a.a(self.RC4KeyBits);
		} else if (SBStrUtils.__Global.StringEquals(A_0, "HashAlgorithm", true)) {
			ret = sbx200dn.nm.a.a(self.HashAlgorithm);
		} else if (SBStrUtils.__Global.StringEquals(A_0, "SaltSize", true)) {
			ret = sbx200dn.nm.a.a(self.SaltSize);
		} else if (SBStrUtils.__Global.StringEquals(A_0, "SpinCount", true)) {
			ret = sbx200dn.nm.a.a(self.SpinCount);
		} else if (SBStrUtils.__Global.StringEquals(A_0, "ChecksumAlgorithm", true)) {
			ret = sbx200dn.nm.a.a(self.ChecksumAlgorithm);
		} else if (SBStrUtils.__Global.StringEquals(A_0, "StartKeyGenerationAlgorithm", true)) {
			ret = sbx200dn.nm.a.a(self.StartKeyGenerationAlgorithm);
		} else {
			ret = base.cb(A_0);
		}

		return ret;
	}

	/// <summary>
	/// Adds no writable names, so the encryption parameters can't be set by name.
	/// </summary>
	protected override void cc(string A_0, string A_1) {
		base.cc(A_0, A_1);
	}

	[sbx200ji]
	protected bool EncryptDocumentProperties {
		get {
			sbx200dn self = this;
			return self.m();
		}
	}

	[sbx200ji]
	protected bool HardenedKeyGeneration {
		get {
			sbx200dn self = this;
			return self.o();
		}
	}

	[sbx200ji]
	protected int RC4KeyBits {
		get {
			sbx200dn self = this;
			return self.n();
		}
	}

	[sbx200ji]
	protected string HashAlgorithm {
		get {
			sbx200dn self = this;
			return self.p();
		}
	}

	[sbx200ji]
	protected int SaltSize {
		get {
			sbx200dn self = this;
			return self.r();
		}
	}

	[sbx200ji]
	protected int SpinCount {
		get {
			sbx200dn self = this;
			return self.s();
		}
	}

	[sbx200ji]
	protected string ChecksumAlgorithm {
		get {
			sbx200dn self = this;
			return self.t();
		}
	}

	[sbx200ji]
	protected string StartKeyGenerationAlgorithm {
		get {
			sbx200dn self = this;
			return self.u();
		}
	}

	/// <summary>
	/// Each default is overwritten only by a handler branch that carries that parameter; after an
	/// OpenOffice document, spinCount still holds 100000 or the value from an earlier ad call.
	/// </summary>
	public sbx200dn(object A_0, object A_1) : base(A_0, A_1) {
		sbx200dn self = this;
		if (A_0 is sbx200dm) {
			self.owner = (sbx200dm)A_0;
		}

		self.outputFile = "";
		self.outputStream = null;
		self.encryptionType = 0;
		self.encryptionAlgorithm = 0;
		self.password = "";
		self.encryptDocumentProperties = true;
		self.hardenedKeyGeneration = true;
		self.rc4KeyBits = 128;
		self.saltSize = 16;
		self.spinCount = 100000;
		self.hashAlgorithm = 28932;
		self.checksumAlgorithm = 28932;
		self.startKeyGenerationAlgorithm = 28932;
		sbx200k8.a().j();
	}

	public override void cj() {
		base.cj();
	}

	/// <summary>
	/// Everything after OpenDocument sits in a try whose finally calls CloseDocument, so the
	/// document is closed on every path, including a rejected password.
	/// </summary>
	[sbx200jg("Decrypt")]
	public void ad() {
		sbx200dn self = this;
		// Rejects a file and a stream given together; giving neither is allowed and selects
		// OutputBytes.
		if (sbx200jo.y(self.outputFile) == false && !(self.outputStream == null)) {
			sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
		}

		self.outputBytes = sbx200jo.h();
		self.OpenDocument();
		try {
			self.a(0, "OfficeDecryptor.AfterOpenDocument.OfficeDocument", self.document);
			if (self.owner != null) {
				self.owner.FireNotification("DocumentLoaded", "");
			}

			// Both checks run before any branch, so an unencrypted or unhandled document is
			// reported before a password is requested.
			if (self.document.IsEncrypted == false) {
				sbx200jo.b(24117255, "The document is not encrypted");
			}

			if (self.document.EncryptionHandler == null) {
				sbx200jo.b(24117256, "Unsupported encryption type");
			}

			// Parameters are copied before the password test, so EncryptionType and the other
			// getters describe the document even when the password is then rejected.
			if (self.document.EncryptionHandler is SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler) {
				SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler handler = (self.document.EncryptionHandler as SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler);
				self.encryptionAlgorithm = 28673;
				self.encryptionType = 1;
				bool valid;
				if (self.password != null && self.password.Length > 0) {
					handler.Password = self.password;
					valid = handler.IsPasswordValid();
				} else {
					valid = false;
				}

				// Only a valid password ends this loop in this code. When a request returns
				// cancelled and the check still fails, sbx200jo.b gets the invalid-password code;
				// if that call returns, the request repeats. The password field is reread after
				// each request, so only a change made through Password gives the next try a new
				// value.
				while (!valid) {
					bool cancelled = self.RequestPassword();
					if (self.password != null && self.password.Length > 0) {
						handler.Password = self.password;
						valid = handler.IsPasswordValid();
					}

					if (valid == false && cancelled) {
						sbx200jo.b(24117257, "Invalid password");
					}
				}
			} else if (self.document.EncryptionHandler is SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler) {
				SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler handler = (self.document.EncryptionHandler as SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler);
				self.encryptionAlgorithm = 28673;
				self.encryptionType = 2;
				self.rc4KeyBits = handler.KeyLength;
				self.encryptDocumentProperties = handler.EncryptDocumentProperties;
				self.hardenedKeyGeneration = handler.HardenedKeyGeneration;
				bool valid;
				if (self.password != null && self.password.Length > 0) {
					handler.Password = self.password;
					valid = handler.IsPasswordValid();
				} else {
					valid = false;
				}

				while (!valid) {
					bool cancelled = self.RequestPassword();
					if (self.password != null && self.password.Length > 0) {
						handler.Password = self.password;
						valid = handler.IsPasswordValid();
					}

					if (valid == false && cancelled) {
						sbx200jo.b(24117257, "Invalid password");
					}
				}
			} else if (self.document.EncryptionHandler is SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler) {
				SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler handler = (self.document.EncryptionHandler as SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler);
				// Only the algorithm is copied here; the hash, salt and spin fields keep their
				// earlier values.
				self.encryptionAlgorithm = handler.EncryptionAlgorithm;
				self.encryptionType = 3;
				bool valid;
				if (self.password != null && self.password.Length > 0) {
					handler.Password = self.password;
					valid = handler.IsPasswordValid();
				} else {
					valid = false;
				}

				while (!valid) {
					bool cancelled = self.RequestPassword();
					if (self.password != null && self.password.Length > 0) {
						handler.Password = self.password;
						valid = handler.IsPasswordValid();
					}

					if (valid == false && cancelled) {
						sbx200jo.b(24117257, "Invalid password");
					}
				}
			} else if (self.document.EncryptionHandler is SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler) {
				SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler handler = (self.document.EncryptionHandler as SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler);
				self.encryptionAlgorithm = handler.CipherAlgorithm;
				self.encryptionType = 4;
				self.hashAlgorithm = handler.HashAlgorithm;
				self.saltSize = handler.SaltSize;
				// The password is tested through a(handler), which also sets spinCount from the
				// key encryptors it examines.
				bool valid = self.a(handler);
				while (!valid) {
					bool cancelled = self.RequestPassword();
					valid = self.a(handler);
					if (valid == false && cancelled) {
						sbx200jo.b(24117257, "Invalid password");
					}
				}
			} else if (self.document.EncryptionHandler is SBOfficeSecurity.TElOpenOfficeEncryptionHandler) {
				SBOfficeSecurity.TElOpenOfficeEncryptionHandler handler = (self.document.EncryptionHandler as SBOfficeSecurity.TElOpenOfficeEncryptionHandler);
				self.encryptionAlgorithm = handler.EncryptionAlgorithm;
				self.encryptionType = 5;
				self.checksumAlgorithm = handler.ChecksumAlgorithm;
				self.startKeyGenerationAlgorithm = handler.StartKeyGenerationAlgorithm;
				bool valid;
				if (self.password != null && self.password.Length > 0) {
					handler.Password = self.password;
					valid = handler.IsPasswordValid();
				} else {
					valid = false;
				}

				while (!valid) {
					bool cancelled = self.RequestPassword();
					if (self.password != null && self.password.Length > 0) {
						handler.Password = self.password;
						valid = handler.IsPasswordValid();
					}

					if (valid == false && cancelled) {
						sbx200jo.b(24117257, "Invalid password");
					}
				}
			} else {
				sbx200jo.b(24117256, "Unsupported encryption type");
			}

			try {
				self.a(0, "OfficeDecryptor.BeforeDecrypt.OfficeDocument", self.document);
				// The file branch is taken when sbx200jo.y(outputFile) is false; the stream from
				// sbx200ki.c goes to sbx200jo.a in the finally whether or not DecryptTo succeeds.
				if (!sbx200jo.y(self.outputFile)) {
					Stream output = sbx200ki.c(self.outputFile);
					try {
						self.document.DecryptTo(output);
					} finally {
						object obj = output;
						sbx200jo.a(ref obj);
					}
				} else if (self.outputStream == null) {
					// With neither output set, the result collects in a MemoryStream, and
					// sbx200ki.b turns it into outputBytes before the stream is passed to
					// sbx200jo.a.
					Stream output = new MemoryStream();
					try {
						self.document.DecryptTo(output);
						self.outputBytes = sbx200ki.b(output);
					} finally {
						object obj = output;
						sbx200jo.a(ref obj);
					}
				} else {
					Stream output = self.outputStream;
					try {
						self.document.DecryptTo(output);
					} finally {
						// The output is handed on only when it differs from outputStream, so the
						// caller's own stream is left to the caller.
						if (output != null && output != self.outputStream)  {
							object obj = output;
							sbx200jo.a(ref obj);
						}
					}
				}
			} catch (Exception ex) {
				// Only failures in the output steps reach this catch; the handler and password
				// checks sit outside it.
				sbx200ki.a(ex);
			}
		} finally {
			self.CloseDocument();
		}
	}

	public string OutputFile {
		get {
			sbx200dn self = this;
			return self.e();
		}
		set {
			sbx200dn self = this;
			self.a(value);
		}
	}

	public Stream OutputStream {
		get {
			sbx200dn self = this;
			return self.f();
		}
		set {
			sbx200dn self = this;
			self.a(value);
		}
	}

	public byte[] OutputBytes {
		get {
			sbx200dn self = this;
			return self.g();
		}
	}

	[sbx200jl("OfficeEncryptionType")]
	public int EncryptionType {
		get {
			sbx200dn self = this;
			return self.j();
		}
	}

	public string EncryptionAlgorithm {
		get {
			sbx200dn self = this;
			return self.k();
		}
	}

	public string Password {
		get {
			sbx200dn self = this;
			return self.h();
		}
		set {
			sbx200dn self = this;
			self.b(value);
		}
	}

	[sbx200jj("OnDecryptionPasswordNeeded")]
	public event sbx200p2 OnDecryptionPasswordNeeded {
		add {
			onDecryptionPasswordNeeded = (sbx200p2)Delegate.Combine(onDecryptionPasswordNeeded, value);
		}
		remove {
			onDecryptionPasswordNeeded = (sbx200p2)Delegate.Remove(onDecryptionPasswordNeeded, value);
		}
	}

	public override sbx200t.lj cd() {
		return sbx200dn.nm.a;
	}

	/// <summary>
	/// Tries the password on each key encryptor that is a password encryptor and returns true at
	/// the first valid one. A null or empty password returns false without touching any encryptor.
	/// spinCount is overwritten for each password encryptor examined, so it ends with the matching
	/// one, or with the last one tried when none matches.
	/// </summary>
	public bool a(SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler A_0) {
		sbx200dn self = this;
		bool ret = false;
		if (self.password == null || self.password.Length <= 0) {
			return ret;
		}

		// count starts at KeyEncryptorCount - 1 so the guard skips an empty list, then is raised
		// back to serve as the do-while bound; with 3 encryptors, count goes 2 then 3, and index
		// visits 0, 1 and 2.
		Int32 count = A_0.KeyEncryptorCount - 1;
		Int32 index = 0;
		if (index <= count) {
			count++;
			do {
				if (A_0[index] is SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor) {
					SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor encryptor = (A_0[index] as SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor);
					self.spinCount = encryptor.SpinCount;
					encryptor.Password = self.password;
					if (encryptor.IsPasswordValid()) {
						ret = true;
						return ret;
					}
				}

				index++;
			} while (index != count);
		}

		return ret;
	}

	/// <summary>
	/// The shared descriptor instance in a is built by the static constructor and returned by cd;
	/// cf builds a new sbx200dn from the same two arguments.
	/// </summary>
	new public class nm : sbx200do.no {
		public static readonly new sbx200dn.nm a;

		protected nm() {
		}

		static nm() {
			sbx200dn.nm.a = new sbx200dn.nm();
		}

		public override Type ce() {
			return typeof(sbx200dn);
		}

		public override object cf(object A_0, object A_1) {
			return new sbx200dn(A_0, A_1);
		}
	}
}
