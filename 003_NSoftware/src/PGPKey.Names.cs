using System;

/// <summary>
/// The names the glue's callers use for the PGP key object (sbx200el, "PGPKey" 513; joined in GlobalUsings.Glue.cs):
/// the keyring core (SBUtils/sbx200en.cs) fills its key lists through a/b. Each hands on to the readable member of PGPKey.cs.
/// </summary>
public partial class PGPKey
{
	public void a(SBPGPKeys.TElPGPSecretKey A_0)
	{
		SetSecretKey(A_0);
	}

	public void a(SBPGPKeys.TElPGPSecretSubkey A_0, SBPGPKeys.TElPGPSecretKey A_1)
	{
		SetSecretSubkey(A_0, A_1);
	}

	public void b(SBPGPKeys.TElPGPPublicKey A_0)
	{
		SetPublicKey(A_0);
	}

	public void a(SBPGPKeys.TElPGPPublicSubkey A_0, SBPGPKeys.TElPGPPublicKey A_1)
	{
		SetPublicSubkey(A_0, A_1);
	}
}
