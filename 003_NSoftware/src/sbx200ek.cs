using System;

/// <summary>
/// The glue's PGP key manager core (Pgpkeymanager wraps it; PGPKey.cs loads a key file through it): the key it
/// works on as the glue's key object (sbx200el = PGPKey). Written here: the key and the import from a file, the members
/// its built callers use.
/// </summary>
public partial class sbx200ek : sbx200kg
{
	private const int ErrorInvalidParameter = 0x100001;
	private const int ErrorInvalidKey = 27262978;

	protected sbx200ej owner;
	protected sbx200el key;

	public sbx200ek(object ownerObject, object options) : base(ownerObject, options)
	{
		if (ownerObject is sbx200ej)
			owner = (sbx200ej)ownerObject;
		key = null;
	}

	/// <summary>The key worked on (null when none is loaded).</summary>
	public sbx200el Key
	{
		get { return key; }
		set { a(value); }
	}

	public sbx200el f()
	{
		return key;
	}

	/// <summary>Takes a copy of the given key; null drops the key held.</summary>
	public void a(sbx200el A_0)
	{
		if (A_0 == null)
		{
			key = null;
			return;
		}
		sbx200el copy = new sbx200el();
		copy.j(A_0);
		key = copy;
	}

	/// <summary>
	/// ImportFromFile: the file is read as a secret key first, then as a public key; a file that is neither raises
	/// "Invalid key data". The library's licence error is not taken for bad data: it reaches the caller.
	/// </summary>
	public void e(string A_0)
	{
		if (sbx200jo.y(A_0))
			sbx200jo.b(ErrorInvalidParameter, "The filename is not set");

		sbx200el loaded = new sbx200el();
		bool ok = false;
		try
		{
			SBPGPKeys.TElPGPSecretKey secretKey = new SBPGPKeys.TElPGPSecretKey();
			secretKey.LoadFromFile(A_0);
			loaded.a(secretKey);
			ok = true;
		}
		catch (Exception ex) when (!(ex is SBBaseClasses.EElLicenseError))
		{
		}
		if (!ok)
		{
			try
			{
				SBPGPKeys.TElPGPPublicKey publicKey = new SBPGPKeys.TElPGPPublicKey();
				publicKey.LoadFromFile(A_0);
				loaded.b(publicKey);
				ok = true;
			}
			catch (Exception ex) when (!(ex is SBBaseClasses.EElLicenseError))
			{
			}
		}
		if (!ok)
			sbx200jo.b(ErrorInvalidKey, "Invalid key data");
		key = loaded;
	}
}
