using System;

/// <summary>
/// The certificate object's members that give algorithms, curves, key usages and names as text: they stand
/// on the name tables of sbx200kj (SecureBlackbox/sbx200kj.cs) and come in with it.
/// </summary>
public partial class sbx200w
{
	/// <summary>The curve name: as set, else worked out once from an EC key (its OID as text when the
	/// curve has no name).</summary>
	public string GetCurve()
	{
		if (string.IsNullOrEmpty(akt) && akr.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
		{
			SBPublicKeyCrypto.TElECKeyMaterial ecKey = (SBPublicKeyCrypto.TElECKeyMaterial)akr.KeyMaterial;
			akt = sbx200kj.a(ecKey.Curve);
			if (string.IsNullOrEmpty(akt))
			{
				akt = SBStrUtils.__Global.OIDToStr(ecKey.CurveOID);
			}
		}
		return akt;
	}

	public void SetCurve(string A_0)
	{
		akt = A_0;
	}

	public string GetHashAlgorithm()
	{
		return sbx200kj.d(akr.PreferredHashAlgorithm);
	}

	public void SetHashAlgorithm(string A_0)
	{
		akr.PreferredHashAlgorithm = sbx200kj.e(A_0);
	}

	/// <summary>The issuer's display name (common name, else e-mail, else name, else the whole DN).</summary>
	public string GetIssuer()
	{
		return sbx200kj.a(akr.IssuerRDN);
	}

	public string GetSubject()
	{
		return sbx200kj.a(akr.SubjectRDN);
	}

	/// <summary>The key algorithm name: as set, else worked out once from the certificate's key.</summary>
	public string GetKeyAlgorithm()
	{
		if (string.IsNullOrEmpty(aks))
		{
			aks = sbx200kj.b(akr.PublicKeyAlgorithm);
		}
		return aks;
	}

	public void SetKeyAlgorithm(string A_0)
	{
		aks = A_0;
	}

	public int GetKeyUsage()
	{
		return sbx200kj.a(akr.Extensions);
	}

	public void SetKeyUsage(int A_0)
	{
		sbx200kj.a(A_0, akr.Extensions);
	}

	public string GetSigAlgorithm()
	{
		return sbx200kj.b(akr.SignatureAlgorithm);
	}

	public string HashAlgorithm
	{
		get { return GetHashAlgorithm(); }
		set { SetHashAlgorithm(value); }
	}

	public string KeyAlgorithm
	{
		get { return GetKeyAlgorithm(); }
		set { SetKeyAlgorithm(value); }
	}
}
