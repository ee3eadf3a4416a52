using System;
using System.IO;
using SBSSHKeyStorage;

/// <summary>
/// The SSH key manager core (Sshkeymanager's obj; also the loader the glue SSH key's constructors use): holds the
/// current SSH key (a glue SSHKey over a TElSSHKey), a certificate and a crypto key object, and moves keys between
/// them. Loading, saving and the key formats are the native TElSSHKey's; what is done here is what the readable
/// twin of this core (SecureBlackbox/sbsharpSSHTerm.cs, SBxSSHKeyManager, other framework) does. Config names:
/// TempPath, KeyFormat (-1 = save in the key's own format).
/// </summary>
[sbx200jc("SSHKeyManager", 1538, "")]
public class sbx200gp : sbx200kg
{
	// key types of ExportBytes/ExportToFile/ExportToStream (component SSHKeyType-like numbering of the twin)
	const int KeyTypePrivate = 0;
	const int KeyTypePublic = 1;

	protected sbx200f0 key;
	protected sbx200w ownCertificate;
	protected sbx200w certificate;
	protected sbx200bf ownCryptoKey;
	protected sbx200bf cryptoKey;
	protected string tempPath;
	protected int keyFormat;
	protected sbx200go eventOwner;

	public sbx200gp(object A_0, object A_1) : base(A_0, A_1)
	{
		if (A_0 is sbx200go)
			eventOwner = (sbx200go)A_0;
		ownCertificate = new sbx200w();
		certificate = null;
		ownCryptoKey = new sbx200bf();
		cryptoKey = null;
		key = null;
		tempPath = "";
		keyFormat = -1;
	}

	public override void cj()
	{
		object o = key;
		sbx200jo.a(ref o);
		key = null;
		o = ownCryptoKey;
		sbx200jo.a(ref o);
		ownCryptoKey = null;
		o = ownCertificate;
		sbx200jo.a(ref o);
		ownCertificate = null;
		base.cj();
	}

	// ---- properties ----

	/// <summary>The current key (null when none is loaded).</summary>
	public sbx200f0 f()
	{
		return key;
	}

	/// <summary>Sets the current key to a copy of the given one; null drops it.</summary>
	public void a(sbx200f0 A_0)
	{
		if (A_0 == null)
		{
			DropKey();
			return;
		}
		if (key == null)
			key = new sbx200f0();
		key.j((sbx200hl)A_0);
	}

	/// <summary>The key the loader read (the glue SSH key's constructors copy it).</summary>
	public sbx200f0 Key
	{
		get { return f(); }
		set { a(value); }
	}

	public sbx200w h()
	{
		return certificate;
	}

	public void a(sbx200w A_0)
	{
		if (object.ReferenceEquals(A_0, certificate))
			return;
		if (A_0 != null)
		{
			ownCertificate.j((sbx200hl)A_0);
			certificate = ownCertificate;
		}
		else
			certificate = null;
	}

	public sbx200bf j()
	{
		return cryptoKey;
	}

	public void a(sbx200bf A_0)
	{
		if (object.ReferenceEquals(A_0, cryptoKey))
			return;
		if (A_0 != null)
		{
			ownCryptoKey.j((sbx200hl)A_0);
			cryptoKey = ownCryptoKey;
		}
		else
			cryptoKey = null;
	}

	public string TempPath
	{
		get { return tempPath; }
		set { tempPath = value; }
	}

	public int KeyFormat
	{
		get { return keyFormat; }
		set { keyFormat = value; }
	}

	protected override string cb(string A_0)
	{
		if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true))
			return sbx200gp.mh.a.a(TempPath);
		if (SBStrUtils.__Global.StringEquals(A_0, "KeyFormat", true))
			return sbx200gp.mh.a.a((long)KeyFormat);
		return base.cb(A_0);
	}

	protected override void cc(string A_0, string A_1)
	{
		if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true))
			TempPath = sbx200gp.mh.a.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "KeyFormat", true))
			KeyFormat = sbx200gp.mh.a.a(A_1, KeyFormat);
		else
			base.cc(A_0, A_1);
	}

	void DropKey()
	{
		object o = key;
		sbx200jo.a(ref o);
		key = null;
	}

	TElSSHKey NativeOrNew()
	{
		if (key == null)
			key = new sbx200f0();
		return key.NativeKey;
	}

	void CheckKey()
	{
		if (key == null)
			sbx200jo.b(1048578, "No key provided");
	}

	static void CheckRC(int rc)
	{
		if (rc != 0)
			sbx200jo.a(34603009, "Failed to export ssh key: {0}", new object[] { rc });
	}

	// ---- export ----

	/// <summary>Runs an export with the configured key format (KeyFormat != -1) in force, restoring the key's own after.</summary>
	void WithExportFormat(int keyType, Action<TElSSHKey> export)
	{
		CheckKey();
		TElSSHKey native = key.NativeKey;
		TSBSSHKeyFormat old = native.KeyFormat;
		if (keyFormat != -1)
			native.KeyFormat = sbx200tl.a(keyFormat);
		native.PreserveLoadedKeyParams = true;
		try
		{
			switch (keyType)
			{
				case KeyTypePrivate:
					if (!native.IsPrivate)
						sbx200jo.b(34603009, "No SSH private key");
					break;
				case KeyTypePublic:
					if (!native.IsPublic)
						sbx200jo.b(34603009, "No SSH public key");
					break;
				default:
					sbx200jo.b(1048577, "Unsupported key type");
					break;
			}
			export(native);
		}
		finally
		{
			native.KeyFormat = old;
		}
	}

	/// <summary>ExportBytes: the private (0) or public (1) key in the key format.</summary>
	public byte[] a(int A_0, string A_1)
	{
		byte[] result = null;
		WithExportFormat(A_0, native =>
		{
			byte[] buffer = null;
			int size = 0;
			if (A_0 == KeyTypePrivate)
			{
				native.SavePrivateKey(ref buffer, ref size, A_1);
				buffer = new byte[size];
				CheckRC(native.SavePrivateKey(ref buffer, ref size, A_1));
			}
			else
			{
				native.SavePublicKey(ref buffer, ref size, SBTypes.TSBEOLMarker.emCRLF);
				buffer = new byte[size];
				CheckRC(native.SavePublicKey(ref buffer, ref size, SBTypes.TSBEOLMarker.emCRLF));
			}
			result = SBUtils.__Global.CloneArray(buffer, 0, size);
		});
		return result;
	}

	/// <summary>ExportToFile.</summary>
	public void a(int A_0, string A_1, string A_2)
	{
		WithExportFormat(A_0, native =>
		{
			if (A_0 == KeyTypePrivate)
				CheckRC(native.SavePrivateKey(A_1, A_2));
			else
				CheckRC(native.SavePublicKey(A_1, SBTypes.TSBEOLMarker.emCRLF));
		});
	}

	/// <summary>ExportToStream.</summary>
	public void a(int A_0, Stream A_1, string A_2)
	{
		WithExportFormat(A_0, native =>
		{
			if (A_0 == KeyTypePrivate)
				CheckRC(native.SavePrivateKey(A_1, A_2));
			else
				CheckRC(native.SavePublicKey(A_1, SBTypes.TSBEOLMarker.emCRLF));
		});
	}

	/// <summary>ExportToCert: the certificate the key was imported from becomes the Certificate.</summary>
	public void o()
	{
		CheckKey();
		if (key.NativeKey.Certificate == null)
			sbx200jo.b(1048578, "No key certificate has been provided");
		ownCertificate.a(key.NativeKey.Certificate);
		certificate = ownCertificate;
	}

	/// <summary>ExportToCryptoKey: the key's material (or its certificate's) becomes the CryptoKey.</summary>
	public void p()
	{
		CheckKey();
		TElSSHKey native = key.NativeKey;
		SBCustomCrypto.TElKeyMaterial material = native.KeyMaterial;
		if (material == null && native.Certificate != null)
			material = native.Certificate.KeyMaterial;
		if (material == null)
			sbx200jo.b(1048578, "No key crypto key has been provided");
		ownCryptoKey.a(material);
		cryptoKey = ownCryptoKey;
	}

	// ---- import ----

	/// <summary>Loads a private key (password-protected or not), else a public key; on failure the key is dropped.</summary>
	void Import(Func<TElSSHKey, int> loadPrivate, Func<TElSSHKey, int> loadPublic)
	{
		TElSSHKey native = NativeOrNew();
		bool ok = false;
		try
		{
			ok = loadPrivate(native) == 0;
		}
		catch (Exception)
		{
		}
		if (ok)
			return;
		try
		{
			int rc = loadPublic(native);
			if (rc != 0)
				sbx200jo.b(rc, "Failed to load key");
		}
		catch (Exception e)
		{
			DropKey();
			sbx200ki.a(e, "Failed to load key");
		}
	}

	/// <summary>ImportBytes.</summary>
	public void a(byte[] A_0, string A_1)
	{
		int size = A_0 != null ? A_0.Length : 0;
		Import(native => native.LoadPrivateKey(A_0, size, A_1), native => native.LoadPublicKey(A_0, size));
	}

	/// <summary>ImportFromFile.</summary>
	public void a(string A_0, string A_1)
	{
		Import(native => native.LoadPrivateKey(A_0, A_1), native => native.LoadPublicKey(A_0));
	}

	/// <summary>ImportFromStream (read from its start, once as a private key, then as a public key).</summary>
	public void a(Stream A_0, string A_1)
	{
		Import(native =>
		{
			SBStreams.__Global.SetStreamPosition(A_0, 0L);
			return native.LoadPrivateKey(A_0, A_1);
		}, native =>
		{
			SBStreams.__Global.SetStreamPosition(A_0, 0L);
			return native.LoadPublicKey(A_0);
		});
	}

	/// <summary>ImportFromCert: the key of the Certificate.</summary>
	public void r()
	{
		if (certificate == null || certificate.NativeCertificate == null)
			sbx200jo.b(1048578, "No certificate provided");
		NativeOrNew().Import(certificate.NativeCertificate);
	}

	/// <summary>ImportFromCryptoKey: the CryptoKey exported as PEM by the crypto key manager core, loaded as a private or public key.</summary>
	public void s()
	{
		if (cryptoKey == null || cryptoKey.NativeKey == null)
			sbx200jo.b(1048578, "No key provided");
		int keyType = 0;
		if (cryptoKey.Private)
			keyType = 2;
		else if (cryptoKey.Public)
			keyType = 1;
		else
			sbx200jo.b(1048578, "Invalid key type");
		TElSSHKey native = NativeOrNew();
		sbx200be manager = new sbx200be(null, null);
		try
		{
			manager.a(cryptoKey);
			byte[] blob = manager.b(3, keyType);
			int size = blob != null ? blob.Length : 0;
			int rc = 0;
			try
			{
				if (keyType == 2)
					rc = native.LoadPrivateKey(blob, size, "");
				else
					rc = native.LoadPublicKey(blob, size);
			}
			catch (Exception e)
			{
				DropKey();
				sbx200ki.a(e, "Failed to import key");
			}
			if (rc != 0)
				sbx200jo.b(1048578, "Invalid key");
		}
		finally
		{
			object o = manager;
			sbx200jo.a(ref o);
		}
	}

	// ---- generation ----

	/// <summary>
	/// Generate(keyAlgorithm, scheme, schemeParams, keyBits): RSA/DSS by bits, ECDSA on the curve named by scheme
	/// (bits when none), EdDSA on CURVE25519/CURVE448. schemeParams is not used by any SSH algorithm.
	/// </summary>
	public void a(string A_0, string A_1, string A_2, int A_3)
	{
		int algorithm = sbx200tl.a(A_0);
		if (algorithm == 65535)
			sbx200jo.b(1048577, "Unsupported key algorithm");
		int curve = sbx200tl.b(A_1);
		TElSSHKey native = NativeOrNew();
		switch (algorithm)
		{
			case 0:
			case 1:
				Generate(() => native.Generate(algorithm, A_3));
				break;
			case 2:
				if (!SBStrUtils.__Global.StringIsEmpty(A_1) && curve == 32767)
					sbx200jo.b(1048577, "Unsupported curve");
				if (curve == 32767)
					Generate(() => native.Generate(algorithm, A_3));
				else
					Generate(() => native.GenerateEC(curve));
				break;
			case 3:
				if (SBStrUtils.__Global.StringIsEmpty(A_1))
					sbx200jo.b(1048577, "Curve is not set");
				if (curve != 12 && curve != 13)
					sbx200jo.b(1048577, "Unsupported curve");
				Generate(() => native.GenerateEdDSA(curve));
				break;
		}
	}

	void Generate(Action generate)
	{
		try
		{
			generate();
		}
		catch (Exception e)
		{
			DropKey();
			sbx200ki.a(e, "Failed to generate key");
		}
	}

	// ---- key parameters ----

	/// <summary>GetKeyParam: no binary parameter is known.</summary>
	public byte[] c(string A_0)
	{
		sbx200jo.b(1048580, "Unsupported key parameter");
		return null;
	}

	/// <summary>GetKeyParamStr: "Headers" (the key file's header lines).</summary>
	public string d(string A_0)
	{
		CheckKey();
		if (!SBStrUtils.__Global.StringEquals(A_0, "Headers", true))
			sbx200jo.b(1048580, "Unsupported key parameter");
		return key.NativeKey.Headers.Text;
	}

	/// <summary>SetKeyParam: no binary parameter is known.</summary>
	public void a(string A_0, byte[] A_1)
	{
		sbx200jo.b(1048580, "Unsupported key parameter");
	}

	/// <summary>SetKeyParamStr: "Headers".</summary>
	public void b(string A_0, string A_1)
	{
		CheckKey();
		if (!SBStrUtils.__Global.StringEquals(A_0, "Headers", true))
			sbx200jo.b(1048580, "Unsupported key parameter");
		key.NativeKey.Headers.Text = A_1;
	}

	public override sbx200t.lj cd()
	{
		return mh.a;
	}

	public class mh : sbx200kg.li
	{
		public static readonly sbx200gp.mh a;

		protected mh() { }

		static mh()
		{
			a = new sbx200gp.mh();
		}

		public override Type ce()
		{
			return typeof(sbx200gp);
		}

		public override object cf(object A_0, object A_1)
		{
			return new sbx200gp(A_0, A_1);
		}
	}
}
