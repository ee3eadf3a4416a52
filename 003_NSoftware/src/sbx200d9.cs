using System;
using SBCustomCertStorage;
using SBPDF;
using SBPDFSecurity;
using SBPKCS7Utils;

/// <summary>
/// Base of the PDF cores that open a possibly encrypted document (decryptor sbx200d7, signer sbx200ee, verifier
/// sbx200eh): on the PDF component base (sbx200j7.sbx200d8: input, working stream ckh, document ckg, output) it
/// keeps what is known of the document's encryption and the credentials to open it: a password, or a decryption
/// certificate / list of certificates, from which the public-key handler gets its certificate storage (ckd).
/// When the document asks for decryption info (b, hooked to OnDecryptionInfoNeeded), the recipients are reported
/// (a7) and the owner is asked (a6) until the password / a certificate fits or the owner cancels.
/// Readable twin: SBDecryptor's TElPDFDocumentDecryptor (on the other PDF base, with its own item types).
/// </summary>
public abstract class sbx200d9 : sbx200j7.sbx200d8
{
	protected bool ckr;
	protected int cks;
	protected int ckt;
	protected bool cku;
	protected string ckv;
	protected int ckw;
	protected bool ckx;
	protected sbx200ea cky;
	protected string ckz;
	protected sbx200w cka;
	protected sbx200u ckb;
	protected sbx200u ckc;
	/// <summary>The certificates handed to the public-key handler (built from the decryption certificates).</summary>
	protected TElCustomCertStorage ckd;

	public sbx200d9(object owner, object context) : base(owner, context)
	{
		ckr = false;
		cks = 1;
		ckt = 28679;
		ckw = 128;
		ckx = true;
		cku = true;
		ckv = "";
		ckz = "";
		ckd = null;
		cka = null;
		ckb = new sbx200u();
		ckc = ckb;
		cky = new sbx200ea();
	}

	public override void cj()
	{
		object n = cka;
		sbx200jo.a(ref n);
		cka = null;
		n = ckb;
		sbx200jo.a(ref n);
		ckb = null;
		ckc = null;
		n = ckd;
		sbx200jo.a(ref n);
		ckd = null;
		n = cky;
		sbx200jo.a(ref n);
		cky = null;
		base.cj();
	}

	/// <summary>The owner is asked for decryption info; Recreate[0] stays true unless the owner cancels.</summary>
	protected abstract void a6(bool[] A_0);

	/// <summary>A recipient of a public-key encrypted document (issuer, serial, SKI, whether a certificate with a key fits).</summary>
	protected abstract void a7(string A_0, byte[] A_1, byte[] A_2, bool A_3);

	/// <summary>The document's OnDecryptionInfoNeeded: read the encryption details, then apply the credentials.</summary>
	public void b(object sender)
	{
		GatherInformation();
		ApplyDecryptionInfo();
	}

	/// <summary>
	/// Decrypts the opened document: one decrypted while it opened only gets its details and certificate read back;
	/// an encrypted one goes through the credential loops and is decrypted.
	/// </summary>
	protected void c1()
	{
		if (ckg == null)
			return;
		if (ckg.Decrypted)
		{
			GatherInformation();
			LocateCertificate();
		}
		else if (ckg.Encrypted)
		{
			GatherInformation();
			ApplyDecryptionInfo();
			ckg.Decrypt();
			LocateCertificate();
		}
	}

	private bool Matches(TElPDFPublicKeyRecipientGroup group, int index, sbx200w cert)
	{
		if (cert == null)
			return false;
		SBX509.TElX509Certificate x = cert.NativeCertificate;
		return x != null && group.RecipientInfoMatch(index, x) && x.PrivateKeyExists;
	}

	private bool MatchesAny(TElPDFPublicKeyRecipientGroup group, int index)
	{
		if (Matches(group, index, cka))
			return true;
		if (ckc != null)
		{
			for (int k = 0; k < ckc.Count; k++)
			{
				if (Matches(group, index, ckc.a(k)))
					return true;
			}
		}
		return false;
	}

	/// <summary>Reports every recipient of every group once, in order.</summary>
	protected void SendRecipients(TElPDFPublicKeySecurityHandler handler)
	{
		for (int i = 0; i < handler.RecipientGroupCount; i++)
		{
			TElPDFPublicKeyRecipientGroup group = handler[i];
			for (int j = 0; j < group.RecipientInfoCount; j++)
			{
				bool has = MatchesAny(group, j);
				TElPKCS7Issuer issuer = group.get_RecipientInfos(j);
				a7(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, has);
			}
		}
	}

	/// <summary>True when a given certificate with a private key fits a recipient.</summary>
	protected bool RestoreCertificates(TElPDFPublicKeySecurityHandler handler)
	{
		for (int i = 0; i < handler.RecipientGroupCount; i++)
		{
			TElPDFPublicKeyRecipientGroup group = handler[i];
			for (int j = 0; j < group.RecipientInfoCount; j++)
			{
				if (MatchesAny(group, j))
					return true;
			}
		}
		return false;
	}

	private bool PasswordValid(TElPDFPasswordSecurityHandler handler)
	{
		handler.OwnerPassword = ckz;
		if (handler.IsOwnerPasswordValid())
			return true;
		handler.UserPassword = ckz;
		return handler.IsUserPasswordValid();
	}

	/// <summary>
	/// Gives the security handler the credentials: the password (owner, else user), asking the owner while it does
	/// not fit; or, for a public-key handler, the certificates (asking while none fits), put into ckd.
	/// </summary>
	protected void ApplyDecryptionInfo()
	{
		if (!ckg.Encrypted)
			return;
		if (ckg.EncryptionHandler is TElPDFPasswordSecurityHandler)
		{
			TElPDFPasswordSecurityHandler handler = (TElPDFPasswordSecurityHandler)ckg.EncryptionHandler;
			bool valid = PasswordValid(handler);
			while (!valid)
			{
				bool[] recreate = sbx200jo.b(true);
				a6(recreate);
				bool cancel = sbx200jo.a(recreate);
				valid = PasswordValid(handler);
				if (!valid && cancel)
					sbx200jo.b(26214405, "Invalid password");
			}
		}
		else if (ckg.EncryptionHandler is TElPDFPublicKeySecurityHandler)
		{
			TElPDFPublicKeySecurityHandler handler = (TElPDFPublicKeySecurityHandler)ckg.EncryptionHandler;
			SendRecipients(handler);
			bool found = RestoreCertificates(handler);
			while (!found)
			{
				bool[] recreate = sbx200jo.b(true);
				a6(recreate);
				bool cancel = sbx200jo.a(recreate);
				found = RestoreCertificates(handler);
				if (!found && cancel)
					sbx200jo.b(26214406, "Failed to decrypt the file");
			}
			object n = ckd;
			sbx200jo.a(ref n);
			ckd = new TElMemoryCertStorage((SBBaseClasses.Component)null);
			if (cka != null)
				ckd.Add(cka.NativeCertificate, true);
			sbx200kk.a(ckc, ckd, false, true);
			handler.CertStorage = ckd;
		}
	}

	/// <summary>Reads the encryption kind, algorithm and permissions of the opened document.</summary>
	protected void GatherInformation()
	{
		if (!ckg.Encrypted && !ckg.Decrypted)
		{
			ckr = false;
			return;
		}
		ckr = true;
		if (ckg.EncryptionHandler is TElPDFPasswordSecurityHandler)
		{
			TElPDFPasswordSecurityHandler handler = (TElPDFPasswordSecurityHandler)ckg.EncryptionHandler;
			cks = 1;
			if (ckt == 28679)
				ckx = handler.RevisionNumber == 6;
			SetPermissions(handler.Permissions);
		}
		else if (ckg.EncryptionHandler is TElPDFPublicKeySecurityHandler)
		{
			cks = 2;
		}
		else
		{
			sbx200jo.b(26214404, "Unsupported encryption type");
		}
		TElPDFSecurityHandler h = ckg.EncryptionHandler;
		ckt = h.StreamEncryptionAlgorithm;
		ckw = ckt == 28673 ? h.StreamEncryptionKeyBits : 0;
		cku = h.EncryptMetadata;
		ckv = h.CustomName;
		ckx = true;
	}

	private void SetPermissions(SBPDFUtils.TElPDFPermissions p)
	{
		cky.a(p.Annotations);
		cky.b(p.Assemble);
		cky.c(p.Modify);
		cky.d(p.Extract);
		cky.e(p.ExtractAcc);
		cky.f(p.FillInForms);
		cky.g(p.LowQualityPrint);
		cky.h(p.HighQualityPrint);
	}

	/// <summary>After decryption: the first stored certificate that fits a recipient becomes the decryption certificate (a copy) and its group's permissions the document's.</summary>
	protected void LocateCertificate()
	{
		if (!ckg.Encrypted && !ckg.Decrypted)
			return;
		object n = cka;
		sbx200jo.a(ref n);
		cka = null;
		TElPDFPublicKeySecurityHandler handler = ckg.EncryptionHandler as TElPDFPublicKeySecurityHandler;
		if (handler == null)
			return;
		if (ckd != null)
		{
			for (int i = 0; i < handler.RecipientGroupCount; i++)
			{
				TElPDFPublicKeyRecipientGroup group = handler[i];
				for (int j = 0; j < group.RecipientInfoCount; j++)
				{
					for (int k = 0; k < ckd.Count; k++)
					{
						if (group.RecipientInfoMatch(j, ckd[k]))
						{
							SetPermissions(group.Permissions);
							cka = new sbx200w();
							ckd[k].Clone((SBX509.TElX509Certificate)cka.NativeCertificate, true);
							return;
						}
					}
				}
			}
		}
		else if (handler.RecipientGroupCount > 0)
		{
			SetPermissions(handler[0].Permissions);
		}
	}

	// ---- properties the components read (Encrypted, EncryptionType, EncryptionAlgorithm, MetadataEncrypted,
	// Permissions, Password, DecryptionCertificate(s)) ----
	public bool c5() { return ckr; }
	public int c6() { return cks; }
	public string c7() { return sbx200kj.e(ckt); }
	public bool c8() { return cku; }
	public sbx200ea dc() { return cky; }
	public string dd() { return ckz; }
	public void q(string value) { ckz = value; }
	public sbx200w de() { return cka; }

	/// <summary>Keeps a copy of the certificate (null clears it).</summary>
	public void c(sbx200w value)
	{
		object n = cka;
		sbx200jo.a(ref n);
		cka = null;
		if (value != null)
		{
			cka = new sbx200w();
			value.NativeCertificate.Clone((SBX509.TElX509Certificate)cka.NativeCertificate, true);
		}
	}

	public sbx200u df() { return ckc; }

	/// <summary>Copies the list into the core's own list (null empties it and reads back as null).</summary>
	public void k(sbx200u value)
	{
		if (value != ckc && value != ckb)
		{
			if (value != null)
			{
				ckb.c(value);
				ckc = ckb;
			}
			else
			{
				ckb.Clear();
				ckc = null;
			}
		}
	}

	protected override string cb(string name)
	{
		if (SBStrUtils.__Global.StringEquals(name, "HardenedKeyGeneration", true)) return sbx200t.a(ckx);
		if (SBStrUtils.__Global.StringEquals(name, "RC4KeyBits", true)) return sbx200t.a((long)ckw);
		if (SBStrUtils.__Global.StringEquals(name, "EncryptionHandlerName", true)) return sbx200t.a(ckv);
		return base.cb(name);
	}

	/// <summary>Class information of the cores on this base.</summary>
	public class ny : sbx200j7.sbx200d8.nz
	{
		protected ny() : base()
		{
		}
	}
}
