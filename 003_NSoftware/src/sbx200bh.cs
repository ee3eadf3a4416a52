using System;
using System.IO;

/// <summary>
/// Core of the Cryptokeystorage component: a key storage over the library's universal key storage
/// (SBUniversalKeyStorage.TElUniversalKeyStorage), in memory ("memory") or in a file ("file"). Keys is the storage's
/// keys as glue crypto key objects (sbx200bf copies, in storage order); imports go through the key manager core
/// (sbx200be, its password requests handed to the component's PasswordNeeded event), a JWK set (format 4) is tried
/// first as a set of keys. Other locations (PKCS#11 and the rest) raise "Unsupported storage location".
/// </summary>
[sbx200jc("CryptoKeyStorage", 5379, "")]
public class sbx200bh : sbx200t
{
	const int ErrorNoPinnedKey = 1048578;
	const int ErrorInvalidState = 1048579;
	const int ErrorUnsupportedLocation = 28311561;
	const int ErrorUnsupportedFeature = 28311577;
	const int KeyFormatJWK = 4;

	protected nsoftware.SecureBlackbox.Cryptokeystorage owner;
	protected SBUniversalKeyStorage.TElUniversalKeyStorage storage;
	protected sbx200bi keys;
	protected sbx200bi selectedKeys;
	protected sbx200bf pinnedKey;
	protected string storageLocation;
	protected string storageID;

	public sbx200bh(object A_0, object A_1) : base(A_0, A_1)
	{
		owner = A_0 as nsoftware.SecureBlackbox.Cryptokeystorage;
		keys = new sbx200bi();
		selectedKeys = new sbx200bi();
		storageLocation = "";
		storageID = "";
		sbx200k8.a().j();
	}

	public override void cj()
	{
		selectedKeys.Clear();
		keys.Clear();
		FreeStorage();
		Free(ref keys);
		Free(ref selectedKeys);
		Free(ref pinnedKey);
		base.cj();
	}

	static void Free<T>(ref T value) where T : class
	{
		object o = value;
		sbx200jo.a(ref o);
		value = null;
	}

	void FreeStorage()
	{
		Free(ref storage);
	}

	/// <summary>The key manager core asks its owner for passwords: handed on to the component.</summary>
	sealed class PasswordRelay : sbx200bd
	{
		readonly nsoftware.SecureBlackbox.Cryptokeystorage component;

		public PasswordRelay(nsoftware.SecureBlackbox.Cryptokeystorage component)
		{
			this.component = component;
		}

		public void FirePasswordNeeded(string neededFor, string[] password, bool[] cancel)
		{
			if (component != null)
				component.FirePasswordNeeded(neededFor, password, cancel);
		}
	}

	void CheckOpened()
	{
		if (storage == null)
			sbx200jo.b(ErrorInvalidState, "The storage is not opened");
	}

	/// <summary>Keys = copies of the storage's keys, in storage order (selection emptied).</summary>
	protected void RefreshKeys()
	{
		selectedKeys.Clear();
		keys.Clear();
		for (int i = 0; i < storage.KeyCount; i++)
		{
			sbx200bf key = new sbx200bf();
			key.a(storage[i]);
			keys.d(key);
		}
	}

	protected void AddToStorage(SBCustomCrypto.TElKeyMaterial material)
	{
		storage.AddKey(material, true, material.KeyID);
	}

	/// <summary>True when the text is a JWK set holding at least one key (its keys are then added); any failure: false.</summary>
	protected bool ImportJWKSet(string text)
	{
		SBJWCrypto.TElJWKeySet set = new SBJWCrypto.TElJWKeySet(null);
		try
		{
			set.LoadFromString(text, "", SBJWCrypto.TSBJWKeyUse.jwuseUnknown);
			if (set.Count == 0)
				return false;
			for (int i = 0; i < set.Count; i++)
			{
				SBCustomCrypto.TElKeyMaterial material;
				if (set.GetKey(i).KeyType == SBJWCrypto.TSBJWKeyType.jwkRSA)
					material = new SBPublicKeyCrypto.TElRSAKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
				else if (set.GetKey(i).KeyType == SBJWCrypto.TSBJWKeyType.jwkEllipticCurve)
					material = new SBPublicKeyCrypto.TElECKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
				else
					material = new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
				set.GetKey(i).SaveToKeyMaterial(material, false);
				AddToStorage(material);
			}
			return true;
		}
		catch (Exception)
		{
			return false;
		}
		finally
		{
			Free(ref set);
		}
	}

	/// <summary>Imports one key through the key manager core and adds it; JWK data is tried first as a key set.</summary>
	protected void Import(Action<sbx200be> import, Func<string> jwkText)
	{
		CheckOpened();
		selectedKeys.Clear();
		bool done = false;
		if (jwkText != null)
			done = ImportJWKSet(jwkText());
		if (!done)
		{
			sbx200be manager = new sbx200be(new PasswordRelay(owner), null);
			try
			{
				import(manager);
				AddToStorage(manager.g().NativeKey);
			}
			finally
			{
				Free(ref manager);
			}
		}
		RefreshKeys();
	}

	// ---- operations ----

	/// <summary>Creates a storage: location "memory" (or "") in memory, "file" in the file storageId names.</summary>
	public void CreateNew(string location, string id)
	{
		if (storage != null)
			sbx200jo.b(ErrorInvalidState, "The storage is already open");
		SBUniversalKeyStorage.TElUniversalKeyStorage s = new SBUniversalKeyStorage.TElUniversalKeyStorage();
		try
		{
			if (SBStrUtils.__Global.StringEquals(location ?? "", "memory", true) || SBStrUtils.__Global.StringIsEmpty(location))
				s.CreateNew(false);
			else if (SBStrUtils.__Global.StringEquals(location, "file", true))
				s.CreateNew(true, id ?? "");
			else
				sbx200jo.b(ErrorUnsupportedLocation, "Unsupported storage location");
		}
		catch (Exception)
		{
			Free(ref s);
			throw;
		}
		storage = s;
		storageLocation = SBStrUtils.__Global.StringIsEmpty(location) ? "memory" : location;
		storageID = id ?? "";
		RefreshKeys();
	}

	/// <summary>Opens "memory://", "file://path" or a plain file path ("" = a new memory storage).</summary>
	public void Open(string id)
	{
		if (storage != null)
			sbx200jo.b(ErrorInvalidState, "The storage is already open");
		string location;
		string data;
		if (SBStrUtils.__Global.StringIsEmpty(id))
		{
			location = "memory";
			data = "";
		}
		else
		{
			int p = id.IndexOf("://", StringComparison.Ordinal);
			if (p >= 0)
			{
				location = id.Substring(0, p);
				data = id.Substring(p + 3);
			}
			else
			{
				location = "file";
				data = id;
			}
		}
		SBUniversalKeyStorage.TElUniversalKeyStorage s = new SBUniversalKeyStorage.TElUniversalKeyStorage();
		try
		{
			if (SBStrUtils.__Global.StringEquals(location, "memory", true) || location.Length == 0)
				s.CreateNew(false);
			else if (SBStrUtils.__Global.StringEquals(location, "file", true))
				s.Open(data);
			else
				sbx200jo.b(ErrorUnsupportedLocation, "Unsupported storage location");
		}
		catch (Exception)
		{
			Free(ref s);
			throw;
		}
		storage = s;
		storageLocation = location.Length == 0 ? "memory" : location;
		storageID = id ?? "";
		RefreshKeys();
	}

	/// <summary>Closes the storage (saving it first when asked); the key lists are emptied.</summary>
	public void Close(bool save)
	{
		CheckOpened();
		try
		{
			if (save)
				storage.Commit();
			storage.Close();
		}
		catch (sbx200n)
		{
			throw;
		}
		catch (Exception e)
		{
			throw new sbx200n(e, sbx200n.b(e), "Failed to close the key storage: " + e.Message);
		}
		finally
		{
			selectedKeys.Clear();
			keys.Clear();
			FreeStorage();
		}
	}

	public void Refresh()
	{
		CheckOpened();
		RefreshKeys();
	}

	/// <summary>Adds (a copy of) the pinned key.</summary>
	public void AddPinned()
	{
		CheckOpened();
		if (pinnedKey == null || pinnedKey.NativeKey == null)
			sbx200jo.b(ErrorNoPinnedKey, "This operation requires a key to be pinned");
		AddToStorage(pinnedKey.NativeKey);
		RefreshKeys();
	}

	public void Remove(int index)
	{
		CheckOpened();
		if (index < 0 || index >= storage.KeyCount)
			sbx200jo.b(0x100001, "Key index is out of bounds");
		storage.RemoveKey(index);
		RefreshKeys();
	}

	public void Clear()
	{
		CheckOpened();
		storage.ClearKeys();
		RefreshKeys();
	}

	/// <summary>Key selection by filter is not provided by this storage (as the readable twin's Select).</summary>
	public void Select(string filter, bool privateKeyNeeded, int maxCount)
	{
		CheckOpened();
		sbx200jo.b(ErrorUnsupportedFeature, "The method is not yet implemented");
	}

	public sbx200bf GetPinnedKey() { return pinnedKey; }

	/// <summary>Keeps a copy of the key; null unpins.</summary>
	public void SetPinnedKey(sbx200bf value)
	{
		if (object.ReferenceEquals(value, pinnedKey))
			return;
		Free(ref pinnedKey);
		if (value != null)
		{
			pinnedKey = new sbx200bf();
			pinnedKey.j(value);
		}
	}

	// ---- the short names Cryptokeystorage calls ----

	public sbx200bi u() { return keys; }
	public sbx200bf w() { return GetPinnedKey(); }
	public void a(sbx200bf value) { SetPinnedKey(value); }
	public sbx200bi v() { return selectedKeys; }
	public bool t() { return storage != null; }
	public string r() { return storageID; }
	public string s() { return storageLocation; }
	public void a0() { AddPinned(); }
	public void a1() { Clear(); }
	public void o(bool save) { Close(save); }
	public void a(string location, string id) { CreateNew(location, id); }

	public void a(byte[] value, int format, string keyAlgorithm, string scheme, string schemeParams, int keyType)
	{
		Import(m => m.a(value, format, keyAlgorithm, scheme, schemeParams, keyType),
			format == KeyFormatJWK ? (Func<string>)(() => SBStrUtils.__Global.UTF8ToStr(value)) : null);
	}

	public void a(string fileName, int format, string keyAlgorithm, string scheme, string schemeParams, int keyType)
	{
		Import(m => m.a(fileName, format, keyAlgorithm, scheme, schemeParams, keyType),
			format == KeyFormatJWK ? (Func<string>)(() => SBStrUtils.__Global.UTF8ToStr(File.ReadAllBytes(fileName))) : null);
	}

	/// <summary>For JWK data the stream is read once and the same bytes go to the key manager when they are no key set.</summary>
	public void a(Stream stream, int format, string keyAlgorithm, string scheme, string schemeParams, int keyType)
	{
		if (format != KeyFormatJWK)
		{
			Import(m => m.a(stream, format, keyAlgorithm, scheme, schemeParams, keyType), null);
			return;
		}
		byte[] data = SBStreams.__Global.StreamReadAllFromCurrentPosition(stream);
		Import(m => m.a(data, format, keyAlgorithm, scheme, schemeParams, keyType), () => SBStrUtils.__Global.UTF8ToStr(data));
	}

	public void l(string id) { Open(id); }
	public void az() { Refresh(); }
	public void p(int index) { Remove(index); }
	public void a(string filter, bool privateKeyNeeded, int maxCount) { Select(filter, privateKeyNeeded, maxCount); }
}
