using System;
using System.IO;
using SBPGPKeys;
using nsoftware.SecureBlackbox;

/// <summary>
/// The key manager core's operations (Pgpkeymanager calls them by these short names): generate, import/export,
/// user IDs, subkeys, passphrase, validate. The logic is that of the readable SecureBlackbox/PGPKeyManager.cs, on the
/// library's PGP key classes. The glue key (sbx200el = PGPKey) keeps its own copies, so every change is made on a
/// working copy that is then set back into the key. The engine has no revocation signatures: the Revoke* members
/// refuse as unsupported.
/// </summary>
public partial class sbx200ek
{
	private const int ErrorInvalidState = 1048578;
	private const int ErrorNoPublicKey = 27262979;
	private const int ErrorNoSecretKey = 27262980;
	private const int ErrorSubkeyNotSupported = 27262982;
	private const int ValidityValidated = 0;
	private const int ValidityNotStrictlyValidated = 1;
	private const int ValidityInternalFailure = 3;
	private const int ValidityUnknown = 4;

	/// <summary>Export in ASCII armor (binary by default).</summary>
	protected bool armor;

	private TElPGPSecretKey SecretMain()
	{
		return key != null ? key.secretKey as TElPGPSecretKey : null;
	}

	private TElPGPPublicKey PublicMain()
	{
		return key != null ? key.publicKey as TElPGPPublicKey : null;
	}

	private void NeedKey()
	{
		if (key == null)
			sbx200jo.b(ErrorInvalidState, "No key provided");
	}

	private void NeedMainKey()
	{
		NeedKey();
		if (key.GetIsSubkey())
			sbx200jo.b(ErrorSubkeyNotSupported, "The operation is not supported on a subkey");
	}

	private sbx200el KeyToSet()
	{
		if (key == null)
			key = new sbx200el();
		return key;
	}

	private static TElPGPSecretKey CopyOf(TElPGPSecretKey source)
	{
		TElPGPSecretKey copy = new TElPGPSecretKey();
		copy.Assign(source);
		return copy;
	}

	private static TElPGPPublicKey CopyOf(TElPGPPublicKey source)
	{
		TElPGPPublicKey copy = new TElPGPPublicKey();
		copy.Assign(source);
		return copy;
	}

	/// <summary>"ALG:curve" -> algorithm and curve (parts after the second ignored; no colon: the whole string).</summary>
	internal static string SplitAlgorithm(string value, out string curve)
	{
		curve = "";
		if (string.IsNullOrEmpty(value))
			return value;
		string[] parts = value.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0)
			return value;
		if (parts.Length > 1)
			curve = parts[1];
		return parts[0];
	}

	// Generate: the key's settings (user name, algorithm, bits, curve, protection ...) make a new secret key.
	public void k()
	{
		NeedKey();
		string username = key.GetUsername();
		if (string.IsNullOrEmpty(username))
			sbx200jo.b(ErrorInvalidState, "No user name is included in the key");
		string passphrase = key.GetPassphrase();
		TElPGPSecretKey rkey = new TElPGPSecretKey();
		try
		{
			rkey.Curve = key.curve;
			rkey.KeyHashAlgorithm = PGPValueConverter.NameToHashAlgorithm(key.keyHashAlgorithm);
			DateTime stamp;
			if (!string.IsNullOrEmpty(key.timestamp) && DateTime.TryParse(key.timestamp, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out stamp))
				rkey.Timestamp = stamp;
			rkey.UseOldPackets = key.oldPacketFormat;
			rkey.Generate(passphrase, key.bitsInKey, PGPValueConverter.NameToPublicKeyAlgorithm(key.publicKeyAlgorithm), username, key.oldPacketFormat, key.expires);
			rkey.Passphrase = passphrase;
			rkey.ChangeProtection(passphrase, PGPValueConverter.ValueToProtectionType(key.protection), PGPValueConverter.NameToSymmetricAlgorithm(key.encryptionAlgorithm), PGPValueConverter.NameToHashAlgorithm(key.hashAlgorithm));
		}
		catch (Exception ex) when (!(ex is SBBaseClasses.EElLicenseError) && !(ex is sbx200n))
		{
			throw new sbx200n(ErrorInvalidState, "Failed to generate a key: " + ex.Message);
		}
		key.SetSecretKey(rkey);
	}

	// GeneratePair
	public void a(string A_0, string A_1, int A_2, string A_3, int A_4, string A_5, int A_6)
	{
		if (string.IsNullOrEmpty(A_0))
			sbx200jo.b(ErrorInvalidParameter, "The user name is empty");
		if (A_6 < 0)
			sbx200jo.b(ErrorInvalidParameter, "The value of expires must not be negative");
		string keyCurve;
		string subkeyCurve;
		string keyAlgorithm = SplitAlgorithm(A_1, out keyCurve);
		string subkeyAlgorithm = SplitAlgorithm(A_3, out subkeyCurve);
		TElPGPSecretKey rkey = new TElPGPSecretKey();
		// This pair always takes the fixed curve 5; otherwise the primary key's curve wins over the subkey's.
		if (keyAlgorithm == "EDDSA" && subkeyAlgorithm == "ECDH")
			rkey.Curve = 5;
		else if (!string.IsNullOrEmpty(keyCurve))
			rkey.Curve = PGPValueConverter.NameToCurve(keyCurve);
		else if (!string.IsNullOrEmpty(subkeyCurve))
			rkey.Curve = PGPValueConverter.NameToCurve(subkeyCurve);
		rkey.Generate(A_5, A_2, PGPValueConverter.NameToPublicKeyAlgorithm(keyAlgorithm), A_4, PGPValueConverter.NameToPublicKeyAlgorithm(subkeyAlgorithm), A_0, A_6);
		KeyToSet().SetSecretKey(rkey);
	}

	// GenerateLegacy: an RSA key in old-style packets.
	public void a(string A_0, int A_1, string A_2, int A_3)
	{
		if (string.IsNullOrEmpty(A_0))
			sbx200jo.b(ErrorInvalidParameter, "The user name is empty");
		if (A_3 < 0)
			sbx200jo.b(ErrorInvalidParameter, "The value of expires must not be negative");
		TElPGPSecretKey rkey = new TElPGPSecretKey();
		rkey.Generate(A_2, A_1, 1, A_0, true, A_3);
		KeyToSet().SetSecretKey(rkey);
	}

	// ExportToStream: the secret key when there is one, else the public key.
	public void a(Stream A_0)
	{
		if (A_0 == null)
			sbx200jo.b(ErrorInvalidParameter, "No output stream provided");
		NeedMainKey();
		TElPGPSecretKey sk = SecretMain();
		TElPGPPublicKey pk = PublicMain();
		if (sk == null && pk == null)
			sbx200jo.b(ErrorInvalidKey, "Invalid key");
		if (sk != null)
			sk.SaveToStream(A_0, armor);
		else
			pk.SaveToStream(A_0, armor);
	}

	// ExportPublicToStream: the public part (of the secret key, or the public key).
	public void b(Stream A_0)
	{
		if (A_0 == null)
			sbx200jo.b(ErrorInvalidParameter, "No output stream provided");
		NeedKey();
		TElPGPKeyring ring = new TElPGPKeyring();
		if (SecretMain() != null)
			ring.AddSecretKey(SecretMain());
		if (PublicMain() != null)
			ring.AddPublicKey(PublicMain());
		if (ring.PublicCount == 0)
			sbx200jo.b(ErrorNoPublicKey, "No public key is available");
		ring[0].SaveToStream(A_0, armor);
	}

	// ExportToFile
	public void c(string A_0)
	{
		NeedKey();
		if (string.IsNullOrEmpty(A_0))
			sbx200jo.b(ErrorInvalidParameter, "The filename is not set");
		// Written once the export is made, so a refused export leaves no file.
		File.WriteAllBytes(A_0, m());
	}

	// ExportPublicToFile
	public void d(string A_0)
	{
		if (string.IsNullOrEmpty(A_0))
			sbx200jo.b(ErrorInvalidParameter, "The filename is not set");
		NeedKey();
		File.WriteAllBytes(A_0, n());
	}

	// Export
	public byte[] m()
	{
		NeedKey();
		using (MemoryStream ms = new MemoryStream())
		{
			a(ms);
			return ms.ToArray();
		}
	}

	// ExportPublic
	public byte[] n()
	{
		NeedKey();
		using (MemoryStream ms = new MemoryStream())
		{
			b(ms);
			return ms.ToArray();
		}
	}

	// ImportFromStream: read from the start as a secret key, then as a public key.
	public void c(Stream A_0)
	{
		if (A_0 == null)
			sbx200jo.b(ErrorInvalidParameter, "No input stream provided");
		TElPGPSecretKey skey = new TElPGPSecretKey();
		try
		{
			A_0.Position = 0;
			skey.LoadFromStream(A_0);
			KeyToSet().SetSecretKey(skey);
			return;
		}
		catch (Exception ex) when (!(ex is SBBaseClasses.EElLicenseError))
		{
		}
		TElPGPPublicKey pkey = new TElPGPPublicKey();
		try
		{
			A_0.Position = 0;
			pkey.LoadFromStream(A_0);
			KeyToSet().SetPublicKey(pkey);
			return;
		}
		catch (Exception ex) when (!(ex is SBBaseClasses.EElLicenseError))
		{
		}
		sbx200jo.b(ErrorInvalidKey, "Invalid key data");
	}

	// Import
	public new void a(byte[] A_0)
	{
		using (MemoryStream ms = new MemoryStream(A_0 ?? new byte[0]))
			c(ms);
	}

	// BindUser: a secret key binds the user ID itself; a public-only key cannot certify it.
	public void f(string A_0)
	{
		if (string.IsNullOrEmpty(A_0))
			sbx200jo.b(ErrorInvalidParameter, "The user name is empty");
		NeedMainKey();
		TElPGPUserID u = new TElPGPUserID();
		u.Name = A_0;
		if (SecretMain() != null)
		{
			TElPGPSecretKey w = CopyOf(SecretMain());
			w.BindUser(u);
			key.SetSecretKey(w);
		}
		else if (PublicMain() != null)
			sbx200jo.b(ErrorNoSecretKey, "No secret key is available");
		else
			sbx200jo.b(ErrorInvalidKey, "Invalid key");
	}

	// AddSubkey: generated with the primary key's passphrase; a public-only key gets only the public half.
	public void a(int A_0, string A_1, int A_2)
	{
		NeedMainKey();
		int algorithm = PGPValueConverter.NameToPublicKeyAlgorithm(A_1);
		if (SecretMain() != null)
		{
			TElPGPSecretKey w = CopyOf(SecretMain());
			TElPGPSecretSubkey sub = new TElPGPSecretSubkey();
			sub.Generate(w.Passphrase, A_0, algorithm, true, A_2);
			w.AddSubkey(sub);
			key.SetSecretKey(w);
		}
		else if (PublicMain() != null)
		{
			TElPGPPublicKey w = CopyOf(PublicMain());
			TElPGPSecretSubkey sub = new TElPGPSecretSubkey();
			sub.Generate("", A_0, algorithm, true, A_2);
			w.AddSubkey(sub.PublicKey);
			key.SetPublicKey(w);
		}
		else
			sbx200jo.b(ErrorInvalidKey, "Invalid key");
	}

	// RemoveSubkey
	public void a(int A_0)
	{
		NeedMainKey();
		if (SecretMain() != null)
		{
			TElPGPSecretKey w = CopyOf(SecretMain());
			w.RemoveSubkey(A_0);
			key.SetSecretKey(w);
		}
		else if (PublicMain() != null)
		{
			TElPGPPublicKey w = CopyOf(PublicMain());
			w.RemoveSubkey(A_0);
			key.SetPublicKey(w);
		}
		else
			sbx200jo.b(ErrorInvalidKey, "Invalid key");
	}

	// RemoveUser
	public void b(int A_0)
	{
		NeedMainKey();
		if (SecretMain() != null)
		{
			TElPGPSecretKey w = CopyOf(SecretMain());
			if (w.PublicKey == null)
				sbx200jo.b(ErrorNoPublicKey, "No public key is available");
			w.PublicKey.RemoveUserID(A_0);
			key.SetSecretKey(w);
		}
		else if (PublicMain() != null)
		{
			TElPGPPublicKey w = CopyOf(PublicMain());
			w.RemoveUserID(A_0);
			key.SetPublicKey(w);
		}
		else
			sbx200jo.b(ErrorInvalidKey, "Invalid key");
	}

	private TElPGPCustomSecretKey NeedSecret()
	{
		NeedKey();
		if (key.secretKey == null)
			sbx200jo.b(ErrorNoSecretKey, "No secret key is available");
		return key.secretKey;
	}

	// CheckPassphrase: the stored passphrase is put back whatever the check gives.
	public bool g(string A_0)
	{
		TElPGPCustomSecretKey sk = NeedSecret();
		string saved = sk.Passphrase;
		try
		{
			sk.Passphrase = A_0;
			return sk.PassphraseValid();
		}
		finally
		{
			sk.Passphrase = saved;
		}
	}

	// ChangePassphrase (normal protection)
	public void a(string A_0, string A_1)
	{
		NeedSecret();
		ChangeSecret(delegate(TElPGPCustomSecretKey w)
		{
			w.Passphrase = A_0;
			w.ChangePassphrase(A_1, SBPGPConstants.TSBPGPProtectionType.ptNormal);
		});
	}

	// ChangeProtection
	public void a(string A_0, string A_1, int A_2, string A_3, string A_4)
	{
		NeedSecret();
		ChangeSecret(delegate(TElPGPCustomSecretKey w)
		{
			w.Passphrase = A_0;
			w.ChangeProtection(A_1, PGPValueConverter.ValueToProtectionType(A_2), PGPValueConverter.NameToSymmetricAlgorithm(A_3), PGPValueConverter.NameToHashAlgorithm(A_4));
		});
	}

	private void ChangeSecret(Action<TElPGPCustomSecretKey> change)
	{
		TElPGPSecretKey main = SecretMain();
		if (main != null)
		{
			TElPGPSecretKey w = CopyOf(main);
			change(w);
			key.SetSecretKey(w);
		}
		else
		{
			// A subkey (or a public key's secret part): changed in place.
			change(key.secretKey);
		}
	}

	// Validate: the key's own validity, then (for a valid primary key) its subkey binding signatures.
	public int o()
	{
		NeedKey();
		if (key.secretKey == null && key.publicKey == null)
			sbx200jo.b(ErrorInvalidKey, "Invalid key");
		int result = key.GetValid();
		if (!key.GetIsSubkey() && (result == ValidityNotStrictlyValidated || result == ValidityValidated))
		{
			TElPGPPublicKey pk = PublicMain();
			if (pk == null && SecretMain() != null)
				pk = SecretMain().PublicKey;
			if (pk != null)
			{
				for (int i = 0; i < pk.SubkeyCount && result != ValidityInternalFailure; i++)
				{
					for (int j = 0; j < pk[i].SignatureCount; j++)
					{
						if (!pk[i][j].IsSubkeyBinding())
							continue;
						try
						{
							if (pk.Verify(pk[i], pk[i][j]) && result != ValidityValidated)
							{
								result = ValidityNotStrictlyValidated;
								if (pk[i][j].StrictlyValid)
									result = ValidityValidated;
							}
						}
						catch (Exception ex) when (!(ex is SBBaseClasses.EElLicenseError))
						{
							result = ValidityInternalFailure;
							break;
						}
					}
				}
			}
		}
		return result;
	}

	// RevokeKey, RevokeSubkey, RevokeSubkeybyID, RevokeUser, RevokeUserByName: the PGP engine makes no revocation
	// signatures, so these refuse as unsupported operations.
	public void p()
	{
		NeedMainKey();
		sbx200jo.e();
	}

	public void c(int A_0)
	{
		NeedMainKey();
		sbx200jo.e();
	}

	public void h(string A_0)
	{
		NeedMainKey();
		sbx200jo.e();
	}

	public void d(int A_0)
	{
		NeedMainKey();
		sbx200jo.e();
	}

	public void i(string A_0)
	{
		NeedMainKey();
		sbx200jo.e();
	}
}
