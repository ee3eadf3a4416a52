using System;
using System.IO;

/// <summary>
/// The glue's certificate object (the core the public Certificate wrapper names CertificateImpl): one X.509
/// certificate, with or without its private key, held in a native TElX509CertificateEx (akr). The key
/// algorithm (aks) and curve (akt) names are kept as set or as first worked out from the key. Loading goes
/// through the security object loader (sbx200rj); failures raise the core exception. The members that turn
/// algorithm codes into names stand in sbx200w.Names.cs (they need the name tables of sbx200kj).
/// </summary>
public partial class sbx200w : sbx200hl
{
	public SBX509Ex.TElX509CertificateEx akr;

	public string aks;

	public string akt;

	/// <summary>A new certificate: valid from now (UTC) for one year, nothing else set.</summary>
	public sbx200w()
	{
		akr = new SBX509Ex.TElX509CertificateEx(null);
		akr.ValidFrom = SBUtils.__Global.DateTimeUtcNow();
		akr.ValidTo = SBUtils.__Global.DateTimeAddYears(akr.ValidFrom, 1);
		aks = "";
		akt = "";
	}

	// The loading constructors take the dates from the loaded data; an absent password is an empty one.
	public sbx200w(string A_0) : this(A_0, "") { }

	public sbx200w(string A_0, string A_1)
	{
		Start();
		sbx200rj.b(akr, A_0, A_1 ?? "");
	}

	public sbx200w(Stream A_0) : this(A_0, "") { }

	public sbx200w(Stream A_0, string A_1)
	{
		Start();
		sbx200rj.b(akr, A_0, A_1 ?? "");
	}

	public sbx200w(byte[] A_0, int A_1, int A_2) : this(A_0, A_1, A_2, "") { }

	public sbx200w(byte[] A_0, int A_1, int A_2, string A_3)
	{
		Start();
		sbx200rj.b(akr, A_0, A_1, A_2, A_3 ?? "");
	}

	/// <summary>Certificate and private key from two buffers (a key count of 0 or less loads no key).</summary>
	public sbx200w(byte[] A_0, int A_1, int A_2, byte[] A_3, int A_4, int A_5, string A_6)
	{
		Start();
		sbx200rj.a(akr, A_0, A_1, A_2, A_3, A_4, A_5, A_6 ?? "");
	}

	/// <summary>Certificate and private key from two files (an empty key file name: the certificate file only).</summary>
	public sbx200w(string A_0, string A_1, string A_2)
	{
		Start();
		sbx200rj.a(akr, A_0, A_1, A_2 ?? "");
	}

	public sbx200w(Stream A_0, Stream A_1, string A_2)
	{
		Start();
		sbx200rj.a(akr, A_0, A_1, A_2 ?? "");
	}

	void Start()
	{
		akr = new SBX509Ex.TElX509CertificateEx(null);
		aks = "";
		akt = "";
	}

	public SBX509Ex.TElX509CertificateEx NativeCertificate
	{
		get { return akr; }
	}

	public override sbx200hl i()
	{
		return new sbx200w();
	}

	/// <summary>Copies another certificate object: its native certificate (private key included) and the cached names.</summary>
	public override void j(sbx200hl A_0)
	{
		if (!(A_0 is sbx200w))
		{
			sbx200jo.c();
		}
		sbx200w source = (sbx200w)A_0;
		a(source.akr, true);
		aks = source.aks;
		akt = source.akt;
	}

	public override void cj()
	{
		object native = akr;
		sbx200jo.a(ref native);
		akr = (SBX509Ex.TElX509CertificateEx)native;
		base.cj();
	}

	public void a(SBX509.TElX509Certificate A_0)
	{
		a(A_0, true);
	}

	/// <summary>
	/// Takes a copy of the given native certificate (never the instance itself). A certificate that has no
	/// encoded form yet (being built in memory) can't be cloned: its extensions, serial, dates and names are
	/// copied one by one. The cached key algorithm and curve names are dropped, as they belonged to the old key.
	/// </summary>
	public void a(SBX509.TElX509Certificate A_0, bool A_1)
	{
		if (A_0 != null && A_0 == akr)
		{
			// A copy of its own certificate: releasing the old one first would lose the source.
			return;
		}
		object native = akr;
		sbx200jo.a(ref native);
		akr = new SBX509Ex.TElX509CertificateEx(null);
		aks = "";
		akt = "";
		if (A_0 == null)
		{
			return;
		}
		if (A_0.CertificateSize > 0)
		{
			A_0.Clone(akr, A_1);
		}
		else
		{
			akr.Extensions.Assign(A_0.Extensions);
			if (A_0 is SBX509Ex.TElX509CertificateEx)
			{
				akr.PreferredHashAlgorithm = ((SBX509Ex.TElX509CertificateEx)A_0).PreferredHashAlgorithm;
			}
			akr.SerialNumber = A_0.SerialNumber;
			akr.ValidFrom = A_0.ValidFrom;
			akr.ValidTo = A_0.ValidTo;
			akr.IssuerRDN.Assign(A_0.IssuerRDN);
			akr.SubjectRDN.Assign(A_0.SubjectRDN);
		}
	}

	/// <summary>Takes a copy of a native certificate, private key included (CertificateImpl's name for a(cert)).</summary>
	public void LoadFromNative(SBX509.TElX509Certificate A_0)
	{
		a(A_0, true);
	}

	/// <summary>Copies another certificate object (CertificateImpl's name for j()).</summary>
	public void AssignFrom(sbx200w A_0)
	{
		j(A_0);
	}

	/// <summary>The encoded (DER) certificate.</summary>
	public byte[] GetBytes()
	{
		int size = 0;
		byte[] buffer = null;
		// The first call only reports the size needed; the second fills the buffer.
		akr.SaveToBuffer(ref buffer, ref size);
		buffer = sbx200jo.a(buffer, size);
		akr.SaveToBuffer(ref buffer, ref size);
		return sbx200jo.a(buffer, size);
	}

	/// <summary>CA flag: set only while the basic constraints extension (bit 256) is there.</summary>
	public bool GetCA()
	{
		return (256 & akr.Extensions.Included) == 256 && akr.Extensions.BasicConstraints.CA;
	}

	public void SetCA(bool A_0)
	{
		if (A_0)
		{
			akr.Extensions.Included = akr.Extensions.Included | 256;
			akr.Extensions.BasicConstraints.CA = true;
		}
		else
		{
			akr.Extensions.Included = akr.Extensions.Included & -257;
		}
	}

	/// <summary>Key identifier of the authority key identifier extension (bit 1), else empty.</summary>
	public byte[] GetCAKeyID()
	{
		if ((1 & akr.Extensions.Included) == 1)
		{
			return akr.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
		}
		return sbx200jo.h();
	}

	/// <summary>The CRL distribution points (bit 4096) as "url|url": DNS, URI and IP names; others skipped.</summary>
	public string GetCRLDistributionPoints()
	{
		string result = "";
		if ((4096 & akr.Extensions.Included) == 4096)
		{
			for (int pointIndex = 0; pointIndex < akr.Extensions.CRLDistributionPoints.Count; pointIndex++)
			{
				SBX509Ext.TElDistributionPoint point = akr.Extensions.CRLDistributionPoints[pointIndex];
				for (int nameIndex = 0; nameIndex < point.Name.Count; nameIndex++)
				{
					string location = Location(point.Name[nameIndex]);
					if (!string.IsNullOrEmpty(location))
					{
						result = string.Concat(result, location, "|");
					}
				}
			}
		}
		return DropLastSeparator(result);
	}

	/// <summary>"url|url": one distribution point with one URI name each; null or empty drops the extension.</summary>
	public void SetCRLDistributionPoints(string A_0)
	{
		string[] urls = string.IsNullOrEmpty(A_0) ? null : SBStrUtils.__Global.StringSplit(A_0, '|', true);
		if (urls == null || urls.Length == 0)
		{
			akr.Extensions.Included = akr.Extensions.Included & -4097;
			return;
		}
		akr.Extensions.Included = akr.Extensions.Included | 4096;
		akr.Extensions.CRLDistributionPoints.Count = urls.Length;
		for (int index = 0; index < urls.Length; index++)
		{
			SBX509Ext.TElDistributionPoint point = akr.Extensions.CRLDistributionPoints[index];
			point.Included = 1;
			point.Name.Clear();
			point.Name.Add();
			point.Name[0].NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
			point.Name[0].UniformResourceIdentifier = urls[index];
		}
	}

	/// <summary>SHA-1 of the encoded certificate.</summary>
	public byte[] GetFingerprint()
	{
		return SBUtils.__Global.DigestToByteArray160(akr.GetHashSHA1());
	}

	/// <summary>SHA-1 of the public key.</summary>
	public byte[] GetKeyFingerprint()
	{
		return SBUtils.__Global.DigestToByteArray160(akr.GetKeyHashSHA1());
	}

	public string GetFriendlyName()
	{
		return akr.FriendlyName ?? "";
	}

	public string GetIssuerRDN()
	{
		return akr.IssuerRDN.SaveToDNString();
	}

	public void SetIssuerRDN(string A_0)
	{
		akr.IssuerRDN.LoadFromDNString(A_0, true);
	}

	public int GetKeyBits()
	{
		return akr.GetPublicKeySize();
	}

	public bool GetKeyValid()
	{
		return akr.IsKeyValid();
	}

	/// <summary>The OCSP locations of the authority information access extension (bit 8192) as "url|url".</summary>
	public string GetOCSPLocations()
	{
		string result = "";
		if ((8192 & akr.Extensions.Included) == 8192)
		{
			for (int index = 0; index < akr.Extensions.AuthorityInformationAccess.Count; index++)
			{
				SBX509Ext.TElAccessDescription description = akr.Extensions.AuthorityInformationAccess[index];
				if (SBUtils.__Global.CompareContent(description.AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
				{
					string location = Location(description.AccessLocation);
					if (!string.IsNullOrEmpty(location))
					{
						result = string.Concat(result, location, "|");
					}
				}
			}
		}
		return DropLastSeparator(result);
	}

	/// <summary>"url|url": the access list becomes one OCSP URI entry each; null or empty drops the extension.</summary>
	public void SetOCSPLocations(string A_0)
	{
		string[] urls = string.IsNullOrEmpty(A_0) ? null : SBStrUtils.__Global.StringSplit(A_0, '|', true);
		if (urls == null || urls.Length == 0)
		{
			akr.Extensions.Included = akr.Extensions.Included & -8193;
			return;
		}
		akr.Extensions.Included = akr.Extensions.Included | 8192;
		akr.Extensions.AuthorityInformationAccess.Count = urls.Length;
		for (int index = 0; index < urls.Length; index++)
		{
			SBX509Ext.TElAccessDescription description = akr.Extensions.AuthorityInformationAccess[index];
			description.AccessMethod = (byte[])SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP;
			description.AccessLocation.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
			description.AccessLocation.UniformResourceIdentifier = urls[index];
		}
	}

	/// <summary>Where the certificate came from: an object of this class is made from data or a file, never a
	/// system store, so it tells none (0), as the glue's other certificate object does.</summary>
	public int GetOrigin()
	{
		return 0;
	}

	/// <summary>The certificate policy OIDs (bit 16) as "1.2.3|1.2.4"; "" without the extension.</summary>
	public string GetPolicyIDs()
	{
		string result = "";
		if ((16 & akr.Extensions.Included) == 16)
		{
			for (int index = 0; index < akr.Extensions.CertificatePolicies.Count; index++)
			{
				result = string.Concat(result, SBStrUtils.__Global.OIDToStr(akr.Extensions.CertificatePolicies[index].PolicyIdentifier), "|");
			}
		}
		return DropLastSeparator(result);
	}

	public void SetPolicyIDs(string A_0)
	{
		string[] policies = string.IsNullOrEmpty(A_0) ? null : SBStrUtils.__Global.StringSplit(A_0, '|', true);
		if (policies == null || policies.Length == 0)
		{
			akr.Extensions.Included = akr.Extensions.Included & -17;
			return;
		}
		akr.Extensions.Included = akr.Extensions.Included | 16;
		akr.Extensions.CertificatePolicies.Count = policies.Length;
		for (int index = 0; index < policies.Length; index++)
		{
			akr.Extensions.CertificatePolicies[index].PolicyIdentifier = SBStrUtils.__Global.StrToOID(policies[index]);
		}
	}

	/// <summary>The private key, saved with an empty password.</summary>
	public byte[] GetPrivateKeyBytes()
	{
		return akr.SaveKeyToBuffer("", 1);
	}

	public bool GetPrivateKeyExists()
	{
		return akr.PrivateKeyExists;
	}

	public bool GetPrivateKeyExtractable()
	{
		return akr.PrivateKeyExtractable;
	}

	public byte[] GetPublicKeyBytes()
	{
		return akr.GetPublicKeyBlob();
	}

	/// <summary>The public key blob (what the OCSP server keeps of its CA certificate).</summary>
	public byte[] z()
	{
		return GetPublicKeyBytes();
	}

	public bool GetSelfSigned()
	{
		return akr.SelfSigned;
	}

	public byte[] GetSerialNumber()
	{
		return akr.SerialNumber;
	}

	/// <summary>The serial number (what an OCSP entry names the certificate by).</summary>
	public byte[] af()
	{
		return GetSerialNumber();
	}

	public void SetSerialNumber(byte[] A_0)
	{
		akr.SerialNumber = sbx200jt.a(A_0);
	}

	public string GetSubjectRDN()
	{
		return akr.SubjectRDN.SaveToDNString();
	}

	public void SetSubjectRDN(string A_0)
	{
		akr.SubjectRDN.LoadFromDNString(A_0, true);
	}

	/// <summary>Key identifier of the subject key identifier extension (bit 2), else empty.</summary>
	public byte[] GetSubjectKeyID()
	{
		if ((2 & akr.Extensions.Included) == 2)
		{
			return akr.Extensions.SubjectKeyIdentifier.KeyIdentifier;
		}
		return sbx200jo.h();
	}

	/// <summary>A null or empty identifier drops the extension.</summary>
	public void SetSubjectKeyID(byte[] A_0)
	{
		if (A_0 == null || A_0.Length == 0)
		{
			akr.Extensions.Included = akr.Extensions.Included & -3;
		}
		else
		{
			akr.Extensions.Included = akr.Extensions.Included | 2;
			akr.Extensions.SubjectKeyIdentifier.KeyIdentifier = sbx200jt.a(A_0);
		}
	}

	/// <summary>Validity start as ISO 8601 text (sbx200jo.d).</summary>
	public string GetValidFrom()
	{
		return sbx200jo.d(akr.ValidFrom);
	}

	public void SetValidFrom(string A_0)
	{
		akr.ValidFrom = sbx200jo.w(A_0);
	}

	public string GetValidTo()
	{
		return sbx200jo.d(akr.ValidTo);
	}

	public void SetValidTo(string A_0)
	{
		akr.ValidTo = sbx200jo.w(A_0);
	}

	public string IssuerRDN
	{
		get { return GetIssuerRDN(); }
		set { SetIssuerRDN(value); }
	}

	public string SubjectRDN
	{
		get { return GetSubjectRDN(); }
		set { SetSubjectRDN(value); }
	}

	public byte[] SerialNumber
	{
		get { return GetSerialNumber(); }
		set { SetSerialNumber(value); }
	}

	public byte[] SubjectKeyID
	{
		get { return GetSubjectKeyID(); }
		set { SetSubjectKeyID(value); }
	}

	public int KeyBits
	{
		get { return GetKeyBits(); }
	}

	/// <summary>The text of a DNS, URI or IP general name; "" for other kinds.</summary>
	static string Location(SBX509Ext.TElGeneralName A_0)
	{
		if (A_0.NameType == SBX509Ext.TSBGeneralName.gnDNSName)
		{
			return A_0.DNSName;
		}
		if (A_0.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier)
		{
			return A_0.UniformResourceIdentifier;
		}
		if (A_0.NameType == SBX509Ext.TSBGeneralName.gnIPAddress)
		{
			return A_0.IpAddress;
		}
		return "";
	}

	static string DropLastSeparator(string A_0)
	{
		if (string.IsNullOrEmpty(A_0))
		{
			return A_0;
		}
		return SBStrUtils.__Global.StringSubstring(A_0, 0, A_0.Length - 1);
	}
}
