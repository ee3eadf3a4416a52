using System;
using System.IO;

namespace sbx200j7
{
	/// <summary>
	/// Base of the PDF component cores (encryptor; signer/verifier through sbx200d9): the input (file, stream or bytes), the
	/// working stream the document is opened on (ckh), the document (ckg), the output (file, stream, else bytes) and the
	/// scratch streams the PDF layer asks for. Readable twin: SecureBlackbox/PDFProcessor.cs (another framework's base).
	/// </summary>
	public class sbx200d8 : sbx200kg
	{
		protected SBPDF.TElPDFDocument ckg;
		protected Stream ckh;
		protected string cki;
		protected string ckj;
		protected Stream ckk;
		protected Stream ckl;
		protected byte[] ckm;
		protected byte[] ckn;
		protected string cko;
		protected string ckp;
		protected SBStringList.TElStringList ckq;

		public sbx200d8(object owner, object context) : base(owner, context)
		{
			cki = "";
			ckj = "";
			cko = "";
			ckp = "";
			ckm = SBUtils.__Global.EmptyArray();
			ckn = SBUtils.__Global.EmptyArray();
			ckq = new SBStringList.TElStringList();
		}

		public override void cj()
		{
			dw();
			object obj = ckq;
			sbx200jo.a(ref obj);
			ckq = (SBStringList.TElStringList)obj;
			base.cj();
		}

		// ---- input ----
		public string dx() { return cki; }
		public void s(string value) { cki = value; }
		public Stream dy() { return ckk; }
		public void c(Stream value) { ckk = value; }
		public byte[] dz() { return ckm; }
		public void b(byte[] value) { ckm = value; }

		/// <summary>Folder for working copies and scratch streams; empty keeps them in memory (the "TempPath" setting).</summary>
		protected override string cb(string name)
		{
			if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) return ckp;
			return base.cb(name);
		}

		protected override void cc(string name, string value)
		{
			if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) ckp = value ?? "";
			else base.cc(name, value);
		}

		/// <summary>Exactly one input: a file or a stream (not both), else bytes; a named file must exist.</summary>
		private void CheckInput(bool checkOutput)
		{
			if (sbx200jo.y(cki) && ckk == null && (ckm == null || ckm.Length == 0))
				sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
			if (!sbx200jo.y(cki) && ckk != null)
				sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
			if (!sbx200jo.y(cki) && !File.Exists(cki))
				sbx200jo.b(26214401, "The input file does not exist");
			if (checkOutput && !sbx200jo.y(ckj) && ckl != null)
				sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
		}

		/// <summary>Opens the input to read it where it is (a caller's stream is used as it is).</summary>
		protected void dt()
		{
			CheckInput(false);
			cko = "";
			if (!sbx200jo.y(cki)) ckh = sbx200ki.e(cki);
			else if (ckk == null) ckh = sbx200ki.b(ckm);
			else ckh = ckk;
		}

		/// <summary>
		/// Puts the input into a private working copy the document may change: in memory, or a file in the temporary
		/// folder when one is set.
		/// </summary>
		protected void du()
		{
			CheckInput(true);
			cko = "";
			if (!sbx200jo.y(cki) && !sbx200jo.y(ckp))
			{
				try
				{
					cko = WorkFileName(SBStrUtils.__Global.SBExtractFileName(cki));
					File.Copy(cki, cko, true);
				}
				catch (Exception ex)
				{
					sbx200ki.a(ex, "Failed to create a temporary file");
				}
				ckh = new FileStream(cko, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
				return;
			}
			if (ckk != null && !sbx200jo.y(ckp))
			{
				try
				{
					cko = WorkFileName("temp.tmp");
				}
				catch (Exception ex)
				{
					sbx200ki.a(ex, "Failed to create a temporary file");
				}
				ckh = sbx200ki.c(cko);
				CopyAll(ckk, ckh);
				return;
			}
			ckh = new MemoryStream();
			if (!sbx200jo.y(cki))
			{
				using (Stream s = sbx200ki.e(cki)) CopyAll(s, ckh);
			}
			else if (ckk != null) CopyAll(ckk, ckh);
			else if (ckm != null) ckh.Write(ckm, 0, ckm.Length);
			ckh.Position = 0;
		}

		/// <summary>Releases the working stream without output (never the caller's own input stream).</summary>
		protected void dv()
		{
			if (ckh != ckk)
			{
				object obj = ckh;
				sbx200jo.a(ref obj);
			}
			ckh = null;
			DeleteWorkFile();
		}

		/// <summary>Writes the working stream to the output when asked (file, else stream, else OutputBytes), then releases it.</summary>
		protected void r(bool writeOutput)
		{
			try
			{
				if (writeOutput && ckh != null)
				{
					ckh.Position = 0;
					if (!sbx200jo.y(ckj))
					{
						using (Stream o = sbx200ki.d(ckj)) CopyAll(ckh, o);
					}
					else if (ckl != null) CopyAll(ckh, ckl);
					else ckn = sbx200ki.b(ckh);
				}
			}
			finally
			{
				dv();
			}
		}

		/// <summary>Deletes the scratch files handed out by the temporary-stream handler; errors are ignored.</summary>
		protected void dw()
		{
			if (ckq == null) return;
			try
			{
				for (int i = 0; i < ckq.Count; i++)
				{
					try
					{
						if (File.Exists(ckq[i])) File.Delete(ckq[i]);
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				ckq.Clear();
			}
		}

		/// <summary>A scratch stream for the PDF layer (OnCreateTemporaryStream), owned by the caller.</summary>
		protected void a(object sender, ref Stream stream, ref bool freeOnClose)
		{
			if (sbx200jo.y(ckp))
			{
				stream = new MemoryStream();
			}
			else
			{
				string name;
				do
				{
					name = Path.Combine(ckp, "sbxt" + System.Security.Cryptography.RandomNumberGenerator.GetInt32(int.MaxValue).ToString("X8") + ".tmp");
				}
				while (File.Exists(name));
				stream = sbx200ki.c(name);
				ckq.Add(name);
			}
			freeOnClose = true;
		}

		private string WorkFileName(string baseName)
		{
			string name = Path.Combine(ckp, Path.ChangeExtension(baseName, "tmp"));
			int i = 0;
			while (File.Exists(name))
			{
				i++;
				name = Path.Combine(ckp, Path.ChangeExtension(baseName, "tmp" + i.ToString()));
			}
			return name;
		}

		private void DeleteWorkFile()
		{
			if (!sbx200jo.y(cko) && File.Exists(cko)) File.Delete(cko);
			cko = "";
		}

		private static void CopyAll(Stream source, Stream target)
		{
			if (source.CanSeek) source.Position = 0;
			source.CopyTo(target);
		}

		/// <summary>Class information of the PDF cores (config values through the base's typed conversions).</summary>
		public class nz : sbx200kg.li
		{
			protected nz() : base()
			{
			}
		}
	}
}
