using System;
using System.Collections.Generic;
using SBKMIPCommon;
using SBKMIPMessageEncoding;
using SBKMIPMessageJSONEncoding;
using SBKMIPMessageXMLEncoding;
using SBKMIPSimpleServer;

/// <summary>
/// Core of the Kmipserver component: the library's simple KMIP server (TElKMIPSimpleServer, HTTP(S) transport over
/// the built-in KMIP server and its storage file), with the component's settings and events. The events of the
/// simple server reach the owning component (nsoftware.SecureBlackbox.Kmipserver) through its Fire* methods.
/// During BeforeGenerateCert/AfterGenerateCert the certificate (and request) of the connection are kept under the
/// connection ID: GetClientCert/GetClientCertRequest load them into GeneratedCert/CertificateRequest, SetClientCert
/// stores GeneratedCert back, and the fields the handler left in it are applied to the certificate being issued.
/// </summary>
[sbx200jc("KMIPServer", 4867, "")]
public class sbx200co : sbx200t
{
	const int ErrorNoStorageFile = 0x100002;
	const int ErrorAlreadyActive = 0x100003;
	const int ErrorUnsupportedEncoder = 0x100004;

	protected nsoftware.SecureBlackbox.Kmipserver owner;
	protected TElKMIPSimpleServer server;
	protected TElKMIPEncoder encoder;
	protected int port;
	protected int encoderType;
	protected string storageFileName;
	protected sbx200w caCertificate;
	protected sbx200w generatedCert;
	protected sbx200a4 certRequest;
	protected readonly Dictionary<long, sbx200w> clientCerts = new Dictionary<long, sbx200w>();
	protected readonly Dictionary<long, sbx200a4> clientRequests = new Dictionary<long, sbx200a4>();
	protected sbx200ap users;
	protected sbx200ap usersRef;
	protected sbx200u certStorage;
	protected sbx200u certStorageRef;
	protected SBCustomCertStorage.TElMemoryCertStorage storage;
	protected int majorProtocolVersion;
	protected int minorProtocolVersion;
	protected sbx200af socketSettings;
	protected sbx200ag tlsSettings;
	protected sbx200ab externalCrypto;
	protected bool dualStack;

	/// <summary>Defaults: port 5696, TTLV encoding, protocol version 1.3, no dual stack.</summary>
	public sbx200co(object A_0, object A_1) : base(A_0, A_1)
	{
		owner = A_0 as nsoftware.SecureBlackbox.Kmipserver;
		certStorage = new sbx200u();
		certStorageRef = certStorage;
		users = new sbx200ap();
		usersRef = users;
		server = new TElKMIPSimpleServer((SBBaseClasses.TSBComponentBase)null);
		server.OnError += DoError;
		server.OnRequest += DoRequest;
		server.OnDestroyAction += DoDestroyAction;
		server.OnAuthenticationValidate += DoAuthAttempt;
		server.OnBeforeGenerateKey += DoBeforeGenerateKey;
		server.OnBeforeGenerateCertificate += DoBeforeGenerateCert;
		server.OnAfterGenerateKey += DoAfterGenerateKey;
		server.OnAfterGenerateCertificate += DoAfterGenerateCert;
		port = 5696;
		encoderType = 0;
		storageFileName = "";
		majorProtocolVersion = 1;
		minorProtocolVersion = 3;
		socketSettings = new sbx200af();
		tlsSettings = new sbx200ag();
		externalCrypto = new sbx200ab();
	}

	public override void cj()
	{
		if (server != null && server.Active)
		{
			try { server.Stop(); } catch (Exception) { }
		}
		Free(ref server);
		Free(ref encoder);
		Free(ref storage);
		Free(ref caCertificate);
		Free(ref generatedCert);
		Free(ref users);
		Free(ref certStorage);
		Free(ref socketSettings);
		Free(ref tlsSettings);
		Free(ref externalCrypto);
		base.cj();
	}

	static void Free<T>(ref T value) where T : class
	{
		object o = value;
		sbx200jo.a(ref o);
		value = null;
	}

	// ---- events of the simple server -> the component ----

	protected void DoError(string details)
	{
		if (owner != null)
			owner.FireError(0, details);
	}

	/// <summary>The user name of the first password credential ("" without one) and the operation's name.</summary>
	protected void DoRequest(object sender, long connectionId, int operation, TElKMIPCredentialList credentials, ref bool reject)
	{
		if (owner == null)
			return;
		string userName = "";
		string password;
		FirstPasswordCredential(credentials, out userName, out password);
		bool[] cell = new bool[] { reject };
		owner.FireRequest(connectionId, sbx200pi.a(operation), userName, cell);
		reject = cell[0];
	}

	protected void DoDestroyAction(object sender, long connectionId, string uniqueIdentifier, int objectType, int objectState, ref bool remove)
	{
		if (owner == null)
			return;
		bool[] cell = new bool[] { remove };
		owner.FireDestroyAction(connectionId, uniqueIdentifier, objectType, objectState, cell);
		remove = cell[0];
	}

	/// <summary>
	/// The first password credential gives name and password; a user of the Users list with that name (case
	/// ignored) decides by its password, otherwise the server's verdict stands; the component's handler has the
	/// last word.
	/// </summary>
	protected void DoAuthAttempt(object sender, long connectionId, TElKMIPCredentialList credentials, ref bool accepted)
	{
		string userName;
		string password;
		FirstPasswordCredential(credentials, out userName, out password);
		for (int i = 0; i < users.Count; i++)
		{
			SBUserStorage.sbx200hx user = users.a(i);
			if (SBStrUtils.__Global.StringEquals(user.c(), userName, true))
			{
				accepted = user.NativeUser.IsValidPassword(password);
				break;
			}
		}
		if (owner != null)
		{
			bool[] cell = new bool[] { accepted };
			owner.FireAuthAttempt(connectionId, userName, password, cell);
			accepted = cell[0];
		}
	}

	static void FirstPasswordCredential(TElKMIPCredentialList credentials, out string userName, out string password)
	{
		userName = "";
		password = "";
		if (credentials == null)
			return;
		for (int i = 0; i < credentials.Count; i++)
		{
			TElKMIPPasswordCredential credential = credentials[i] as TElKMIPPasswordCredential;
			if (credential != null)
			{
				userName = credential.Username;
				password = credential.Password;
				return;
			}
		}
	}

	/// <summary>
	/// Algorithm and curve go to the handler by name and come back parsed (a name the tables don't know keeps the
	/// server's value), so the handler may change them as well as the length.
	/// </summary>
	protected void DoBeforeGenerateKey(object sender, long connectionId, ref int algorithm, ref int length, ref int curve)
	{
		if (owner == null)
			return;
		string[] algorithmCell = new string[] { sbx200kj.f(algorithm) };
		int[] lengthCell = new int[] { length };
		string[] curveCell = new string[] { sbx200kj.a(curve) };
		owner.FireBeforeGenerateKey(connectionId, algorithmCell, lengthCell, curveCell);
		int newAlgorithm = sbx200kj.h(algorithmCell[0] ?? "");
		if (newAlgorithm != SBConstants.__Global.SB_ALGORITHM_UNKNOWN && newAlgorithm != 32767)
			algorithm = newAlgorithm;
		length = lengthCell[0];
		string curveName = curveCell[0] ?? "";
		if (curveName.Length > 0 && !SBStrUtils.__Global.StringEquals(curveName, sbx200kj.a(curve), true))
		{
			int newCurve = sbx200kj.b(curveName);
			if (newCurve != 25088)
				curve = newCurve;
		}
	}

	/// <summary>
	/// A copy of the certificate being issued (and of the request) is kept under the connection while the handler
	/// runs; afterwards the serial number, subject, validity, preferred hash and extensions of what is kept under
	/// the connection then (the handler may have replaced it through SetClientCert) go onto the issued certificate.
	/// </summary>
	protected void DoBeforeGenerateCert(object sender, long connectionId, SBX509Ex.TElX509CertificateEx requestedCert, SBPKCS10.TElCertificateRequest request)
	{
		if (owner == null)
			return;
		if (requestedCert != null)
		{
			sbx200w copy = new sbx200w();
			copy.a(requestedCert, false);
			SetEntry(clientCerts, connectionId, copy);
		}
		if (request != null)
		{
			sbx200a4 requestCopy = new sbx200a4();
			requestCopy.NativeRequest.Assign(request);
			SetEntry(clientRequests, connectionId, requestCopy);
		}
		try
		{
			owner.FireBeforeGenerateCert(connectionId);
			sbx200w edited;
			if (requestedCert != null && clientCerts.TryGetValue(connectionId, out edited) && edited != null)
			{
				SBX509Ex.TElX509CertificateEx source = edited.akr;
				requestedCert.SerialNumber = SBUtils.__Global.CloneArray(source.SerialNumber);
				requestedCert.SubjectRDN.Assign(source.SubjectRDN);
				requestedCert.Extensions.Assign(source.Extensions);
				requestedCert.PreferredHashAlgorithm = source.PreferredHashAlgorithm;
				requestedCert.ValidFrom = source.ValidFrom;
				requestedCert.ValidTo = source.ValidTo;
			}
		}
		finally
		{
			RemoveEntry(clientCerts, connectionId);
			if (request != null)
				RemoveEntry(clientRequests, connectionId);
		}
	}

	protected void DoAfterGenerateKey(object sender, long connectionId, string uniqueIdentifier, SBPublicKeyCrypto.TElPublicKeyMaterial key)
	{
		if (owner != null)
			owner.FireAfterGenerateKey(connectionId, uniqueIdentifier);
	}

	/// <summary>The issued certificate is readable through GetClientCert while the handler runs.</summary>
	protected void DoAfterGenerateCert(object sender, long connectionId, string uniqueIdentifier, SBX509.TElX509Certificate cert)
	{
		if (owner == null)
			return;
		if (cert != null)
		{
			sbx200w copy = new sbx200w();
			copy.a(cert, true);
			SetEntry(clientCerts, connectionId, copy);
		}
		try
		{
			owner.FireAfterGenerateCert(connectionId, uniqueIdentifier);
		}
		finally
		{
			RemoveEntry(clientCerts, connectionId);
		}
	}

	void SetEntry<T>(Dictionary<long, T> entries, long connectionId, T value) where T : sbx200hl
	{
		lock (entries)
		{
			T old;
			if (entries.TryGetValue(connectionId, out old) && old != null && !object.ReferenceEquals(old, value)
				&& !object.ReferenceEquals(old, generatedCert) && !object.ReferenceEquals(old, certRequest))
				old.Dispose();
			entries[connectionId] = value;
		}
	}

	void RemoveEntry<T>(Dictionary<long, T> entries, long connectionId) where T : sbx200hl
	{
		lock (entries)
		{
			T old;
			if (entries.TryGetValue(connectionId, out old))
			{
				entries.Remove(connectionId);
				if (old != null && !object.ReferenceEquals(old, generatedCert) && !object.ReferenceEquals(old, certRequest))
					old.Dispose();
			}
		}
	}

	// ---- settings ----

	public int GetPort() { return port; }
	public void SetPort(int value) { port = value; }
	public int GetEncoderType() { return encoderType; }

	/// <summary>0 TTLV, 1 XML, 2 JSON; anything else is refused.</summary>
	public void SetEncoderType(int value)
	{
		if (value >= 0 && value <= 2)
			encoderType = value;
		else
			sbx200jo.b(ErrorUnsupportedEncoder, "Unsupported encoder type");
	}

	public string GetStorageFileName() { return storageFileName; }
	public void SetStorageFileName(string value) { storageFileName = value ?? ""; }

	public sbx200ap GetUsers() { return usersRef; }

	/// <summary>The list is copied in; null clears the users (and the getter then gives null).</summary>
	public void SetUsers(sbx200ap value)
	{
		if (object.ReferenceEquals(value, usersRef))
			return;
		if (value != null)
		{
			users.c(value);
			usersRef = users;
		}
		else
		{
			users.Clear();
			usersRef = null;
		}
	}

	public sbx200u GetCertStorage() { return certStorageRef; }

	/// <summary>Copied in as the users are; Start loads it into the server's certificate storage.</summary>
	public void SetCertStorage(sbx200u value)
	{
		if (object.ReferenceEquals(value, certStorageRef))
			return;
		if (value != null)
		{
			certStorage.c(value);
			certStorageRef = certStorage;
		}
		else
		{
			certStorage.Clear();
			certStorageRef = null;
		}
	}

	public sbx200w GetCACertificate() { return caCertificate; }

	/// <summary>Keeps a copy of the certificate (with its key); null removes it.</summary>
	public void SetCACertificate(sbx200w value)
	{
		if (object.ReferenceEquals(value, caCertificate))
			return;
		Free(ref caCertificate);
		if (value != null)
		{
			caCertificate = new sbx200w();
			caCertificate.j(value);
		}
	}

	public sbx200w GetGeneratedCert() { return generatedCert; }

	/// <summary>Keeps a copy of the certificate; null removes it.</summary>
	public void SetGeneratedCert(sbx200w value)
	{
		if (object.ReferenceEquals(value, generatedCert))
			return;
		sbx200w old = generatedCert;
		generatedCert = null;
		if (old != null && !clientCerts.ContainsValue(old))
			old.Dispose();
		if (value != null)
		{
			generatedCert = new sbx200w();
			generatedCert.j(value);
		}
	}

	public sbx200a4 GetCertificateRequest() { return certRequest; }
	public bool GetActive() { return server.Active; }
	public int GetMajorProtocolVersion() { return majorProtocolVersion; }
	public void SetMajorProtocolVersion(int value) { majorProtocolVersion = value; }
	public int GetMinorProtocolVersion() { return minorProtocolVersion; }
	public void SetMinorProtocolVersion(int value) { minorProtocolVersion = value; }
	public sbx200af GetSocketSettings() { return socketSettings; }
	public sbx200ag GetTLSSettings() { return tlsSettings; }
	public sbx200ab GetExternalCrypto() { return externalCrypto; }

	protected override string cb(string A_0)
	{
		if (SBStrUtils.__Global.StringEquals(A_0, "MajorProtocolVersion", true)) return sbx200t.a((long)majorProtocolVersion);
		if (SBStrUtils.__Global.StringEquals(A_0, "MinorProtocolVersion", true)) return sbx200t.a((long)minorProtocolVersion);
		if (SBStrUtils.__Global.StringEquals(A_0, "AuthBasic", true)) return sbx200t.a(server.AuthBasic);
		if (SBStrUtils.__Global.StringEquals(A_0, "AuthDigest", true)) return sbx200t.a(server.AuthDigest);
		if (SBStrUtils.__Global.StringEquals(A_0, "SSLMode", true)) return sbx200t.a(server.SSLMode);
		if (SBStrUtils.__Global.StringEquals(A_0, "UseChunkedTransfer", true)) return sbx200t.a(server.UseChunkedTransfer);
		if (SBStrUtils.__Global.StringEquals(A_0, "UseCompression", true)) return sbx200t.a(server.UseCompression);
		if (SBStrUtils.__Global.StringEquals(A_0, "DualStack", true)) return sbx200t.a(dualStack);
		return base.cb(A_0);
	}

	/// <summary>A value that does not parse keeps the current setting.</summary>
	protected override void cc(string A_0, string A_1)
	{
		if (SBStrUtils.__Global.StringEquals(A_0, "MajorProtocolVersion", true)) majorProtocolVersion = sbx200t.a(A_1, majorProtocolVersion);
		else if (SBStrUtils.__Global.StringEquals(A_0, "MinorProtocolVersion", true)) minorProtocolVersion = sbx200t.a(A_1, minorProtocolVersion);
		else if (SBStrUtils.__Global.StringEquals(A_0, "AuthBasic", true)) server.AuthBasic = sbx200t.a(A_1, server.AuthBasic);
		else if (SBStrUtils.__Global.StringEquals(A_0, "AuthDigest", true)) server.AuthDigest = sbx200t.a(A_1, server.AuthDigest);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SSLMode", true)) server.SSLMode = sbx200t.a(A_1, server.SSLMode);
		else if (SBStrUtils.__Global.StringEquals(A_0, "UseChunkedTransfer", true)) server.UseChunkedTransfer = sbx200t.a(A_1, server.UseChunkedTransfer);
		else if (SBStrUtils.__Global.StringEquals(A_0, "UseCompression", true)) server.UseCompression = sbx200t.a(A_1, server.UseCompression);
		else if (SBStrUtils.__Global.StringEquals(A_0, "DualStack", true)) dualStack = sbx200t.a(A_1, dualStack);
		else base.cc(A_0, A_1);
	}

	// ---- operations ----

	/// <summary>
	/// Needs the storage file name and an inactive server; a new encoder of the chosen type each start; the
	/// certificate storage is a fresh copy of CertStorage (later changes count from the next start).
	/// </summary>
	public void Start()
	{
		if (string.IsNullOrEmpty(storageFileName))
			sbx200jo.b(ErrorNoStorageFile, "The storage filename is empty");
		if (server.Active)
			sbx200jo.b(ErrorAlreadyActive, "The server is already in active state");
		Free(ref encoder);
		switch (encoderType)
		{
			case 1: encoder = new TElKMIPXMLEncoder(); break;
			case 2: encoder = new TElKMIPJSONEncoder(); break;
			default: encoder = new TElKMIPTTLVEncoder(); break;
		}
		server.Encoder = encoder;
		server.CACertificate = caCertificate != null ? caCertificate.akr : null;
		Free(ref storage);
		storage = new SBCustomCertStorage.TElMemoryCertStorage();
		sbx200kk.a(certStorage, storage, true);
		server.CertStorage = storage;
		sbx200pi.a(server, socketSettings, tlsSettings);
		server.DualStack = dualStack;
		server.InitServer(storageFileName, majorProtocolVersion, minorProtocolVersion, null);
		server.Start(port);
	}

	/// <summary>Does nothing when the server is not active; a failure to stop is raised with its context.</summary>
	public void Stop()
	{
		if (!server.Active)
			return;
		try
		{
			server.Stop();
			Free(ref storage);
		}
		catch (sbx200n)
		{
			throw;
		}
		catch (Exception e)
		{
			throw new sbx200n(e, sbx200n.b(e), "Failed to stop the server: " + e.Message);
		}
	}

	/// <summary>GeneratedCert = the certificate kept under the connection (null outside the certificate events).</summary>
	public void GetClientCert(long connectionId)
	{
		lock (clientCerts)
		{
			sbx200w entry;
			generatedCert = clientCerts.TryGetValue(connectionId, out entry) ? entry : null;
		}
	}

	/// <summary>Stores GeneratedCert under the connection (how a BeforeGenerateCert handler hands back its edits).</summary>
	public void SetClientCert(long connectionId)
	{
		if (generatedCert == null)
		{
			RemoveEntry(clientCerts, connectionId);
			return;
		}
		sbx200w copy = new sbx200w();
		copy.j(generatedCert);
		SetEntry(clientCerts, connectionId, copy);
	}

	public void GetClientCertRequest(long connectionId)
	{
		lock (clientRequests)
		{
			sbx200a4 entry;
			certRequest = clientRequests.TryGetValue(connectionId, out entry) ? entry : null;
		}
	}

	// ---- the short names Kmipserver calls ----

	public sbx200w k() { return GetCACertificate(); }
	public void a(sbx200w value) { SetCACertificate(value); }
	public sbx200a4 o() { return GetCertificateRequest(); }
	public sbx200u m() { return GetCertStorage(); }
	public void a(sbx200u value) { SetCertStorage(value); }
	public sbx200ab aa() { return GetExternalCrypto(); }
	public sbx200w n() { return GetGeneratedCert(); }
	public void b(sbx200w value) { SetGeneratedCert(value); }
	public sbx200af y() { return GetSocketSettings(); }
	public sbx200ag z() { return GetTLSSettings(); }
	public sbx200ap j() { return GetUsers(); }
	public void a(sbx200ap value) { SetUsers(value); }
	public bool p() { return GetActive(); }
	public int g() { return GetEncoderType(); }
	public void b(int value) { SetEncoderType(value); }
	public int f() { return GetPort(); }
	public void a(int value) { SetPort(value); }
	public string h() { return GetStorageFileName(); }
	public void b(string value) { SetStorageFileName(value); }
	public void a(long connectionId) { GetClientCert(connectionId); }
	public void b(long connectionId) { SetClientCert(connectionId); }
	public void c(long connectionId) { GetClientCertRequest(connectionId); }
	public void al() { Start(); }
	public void am() { Stop(); }
}
