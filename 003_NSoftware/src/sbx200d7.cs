using System;
using System.IO;
using SBPDF;
using SBPDFCore;

/// <summary>
/// The Pdfdecryptor component's core ("PDFDecryptor" 2054): opens the input (a private working copy), answers the
/// document's requests for decryption info from its password / certificates (asking the owner, sbx200d6, while
/// they do not fit), decrypts it and writes the result to the output (file, stream, else OutputBytes).
/// Readable twin: SBDecryptor's TElPDFDecryptor.
/// </summary>
[sbx200jc("PDFDecryptor", 2054, "")]
public class sbx200d7 : sbx200d9
{
	protected sbx200d6 cle;
	protected sbx200ab clf;

	public sbx200d7(object owner, object context) : base(owner, context)
	{
		if (owner is sbx200d6)
			cle = (sbx200d6)owner;
		clf = new sbx200ab();
		sbx200me.b();
		sbx200k8.a().j();
	}

	public override void cj()
	{
		object n = clf;
		sbx200jo.a(ref n);
		clf = null;
		base.cj();
	}

	protected override void a6(bool[] A_0)
	{
		if (cle != null)
			cle.FireDecryptionInfoNeeded(A_0);
	}

	protected override void a7(string A_0, byte[] A_1, byte[] A_2, bool A_3)
	{
		if (cle != null)
			cle.FireRecipientFound(A_0, A_1, A_2, A_3);
	}

	/// <summary>Opens the working copy; a document that is neither encrypted nor decrypted on opening is refused.</summary>
	protected void OpenDocument()
	{
		du();
		ckg = new TElPDFDocument();
		try
		{
			ckg.OwnActivatedSecurityHandlers = true;
			ckg.OnDecryptionInfoNeeded += new TSBPDFDecryptionInfoNeededEvent(b);
			ckg.OnCreateTemporaryStream += new TSBPDFCreateTemporaryStreamEvent(a);
			ckg.PDFFile.OnCreateTemporaryStream += new TSBPDFCreateTemporaryStreamEvent(a);
			a(0, "PDFDecryptor.BeforeOpenDocument.PDFDocument", ckg);
			ckg.Open(ckh);
			a(0, "PDFDecryptor.AfterOpenDocument.PDFDocument", ckg);
		}
		catch (Exception ex)
		{
			ReleaseDocument();
			r(false);
			sbx200ki.a(ex, "Failed to load the file");
		}
		if (!ckg.Encrypted && !ckg.Decrypted)
		{
			ReleaseDocument();
			r(false);
			sbx200jo.b(26214403, "The file is not encrypted");
		}
	}

	private void ReleaseDocument()
	{
		object n = ckg;
		sbx200jo.a(ref n);
		ckg = null;
		n = ckd;
		sbx200jo.a(ref n);
		ckd = null;
	}

	/// <summary>Closes the document (saving only on success) and writes the output when the save went through.</summary>
	protected void CloseDocument(bool success)
	{
		try
		{
			ckg.Close(success);
		}
		catch (Exception ex)
		{
			success = false;
			sbx200ki.a(ex, "Failed to save the file");
		}
		finally
		{
			ReleaseDocument();
			r(success);
		}
	}

	// ---- output and external crypto ----
	public string e() { return ckj; }
	public void a(string value) { ckj = value; }
	public Stream f() { return ckl; }
	public void a(Stream value) { ckl = value; }
	public byte[] g() { return ckn; }
	public sbx200ab h() { return clf; }

	/// <summary>Decrypt: open, decrypt, notify "DocumentLoaded", close (saved only when all went through).</summary>
	[sbx200jg("Decrypt")]
	public void k()
	{
		bool done = false;
		ckn = sbx200jo.h();
		OpenDocument();
		try
		{
			c1();
			if (cle != null)
				cle.FireNotification("DocumentLoaded", "");
			done = true;
		}
		finally
		{
			CloseDocument(done);
		}
	}

	public override sbx200t.lj cd()
	{
		return oc.a;
	}

	public class oc : sbx200d9.ny
	{
		public new static readonly sbx200d7.oc a;

		protected oc()
		{
		}

		static oc()
		{
			a = new sbx200d7.oc();
		}

		public override Type ce()
		{
			return typeof(sbx200d7);
		}

		public override object cf(object A_0, object A_1)
		{
			return new sbx200d7(A_0, A_1);
		}
	}
}
