using System;
using System.IO;
using SBPDF;

/// <summary>
/// Base of the PDF components' cores (the PDF decryptor of SBDecryptor; the PDF signer/verifier/decryptor name it
/// too): a component core (sbx200t) with the input (file, stream or bytes), the output (file, stream or bytes)
/// and the PDF document it works on. InitDecryptor copies the input into the working stream the document is
/// opened on (FInputFileName); FreeDecryptor writes the working stream to the output when the work succeeded.
/// Partial: other glue may add the members it names under other names.
/// </summary>
public partial class sbx200d8 : sbx200t
{
	protected string FInputFile;
	protected Stream FInputStream;
	protected byte[] FInputBytes;
	protected string FOutputFile;
	protected Stream FOutputStream;
	protected byte[] FOutputBytes;
	protected TElPDFDocument FPDFDocument;
	/// <summary>The working copy of the input that the document is opened on and saved into.</summary>
	protected Stream FInputFileName;

	public sbx200d8(object AOwner, object AParent) : base(AOwner, AParent)
	{
		FInputFile = "";
		FInputStream = null;
		FInputBytes = sbx200jo.h();
		FOutputFile = "";
		FOutputStream = null;
		FOutputBytes = sbx200jo.h();
	}

	public string InputFile
	{
		get { return FInputFile; }
		set { FInputFile = value ?? ""; }
	}

	public Stream InputStream
	{
		get { return FInputStream; }
		set { FInputStream = value; }
	}

	public byte[] InputBytes
	{
		get { return FInputBytes; }
		set { FInputBytes = sbx200jt.a(value); }
	}

	/// <summary>
	/// Checks that one input is given (a file name, a stream or bytes) and at most one output target, then copies
	/// the input into a new working stream.
	/// </summary>
	protected void InitDecryptor()
	{
		bool noInput = sbx200jo.y(FInputFile) && FInputStream == null && (FInputBytes == null || FInputBytes.Length == 0);
		if (noInput)
			sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
		if (!sbx200jo.y(FInputFile) && FInputStream != null)
			sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
		if (!sbx200jo.y(FInputFile) && !File.Exists(FInputFile))
			sbx200jo.b(39845889, "The input file does not exist");
		if (!sbx200jo.y(FOutputFile) && FOutputStream != null)
			sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
		MemoryStream work = new MemoryStream();
		if (!sbx200jo.y(FInputFile))
		{
			using (Stream input = sbx200ki.e(FInputFile))
				input.CopyTo(work);
		}
		else if (FInputStream != null)
			FInputStream.CopyTo(work);
		else
			work.Write(FInputBytes, 0, FInputBytes.Length);
		work.Position = 0;
		FInputFileName = work;
	}

	/// <summary>Writes the working stream to the output (file, stream, else OutputBytes) when Success, then frees it.</summary>
	protected void FreeDecryptor(bool Success)
	{
		Stream work = FInputFileName;
		FInputFileName = null;
		if (work == null)
			return;
		try
		{
			if (Success)
			{
				work.Position = 0;
				if (!sbx200jo.y(FOutputFile))
				{
					using (Stream output = sbx200ki.d(FOutputFile))
						work.CopyTo(output);
				}
				else if (FOutputStream != null)
					work.CopyTo(FOutputStream);
				else
				{
					MemoryStream bytes = new MemoryStream();
					work.CopyTo(bytes);
					FOutputBytes = bytes.ToArray();
				}
			}
		}
		finally
		{
			work.Dispose();
		}
	}

	/// <summary>Hands an internal hook (e.g. "CPDFDecryptor.BeforeOpenDocument.PDFDocument") to the owner.</summary>
	protected void HandleEvent(int Kind, string Name, object Obj)
	{
		a(Kind, Name, Obj);
	}

	/// <summary>A temporary stream for the document (in memory), freed by the document when it closes.</summary>
	protected void DoOnCreateTemporaryStream(object Sender, ref Stream Stream, ref bool FreeOnClose)
	{
		Stream = new MemoryStream();
		FreeOnClose = true;
	}

	/// <summary>A configuration setting by name, as text.</summary>
	protected virtual string GetProperty(string PropertyName)
	{
		return base.cb(PropertyName);
	}

	protected override string cb(string A_0)
	{
		return GetProperty(A_0);
	}

	public virtual IElPDFDecryptorType getElPDFDecryptorType()
	{
		return null;
	}

	public override sbx200t.lj cd()
	{
		sbx200t.lj info = getElPDFDecryptorType() as sbx200t.lj;
		return info != null ? info : base.cd();
	}

	/// <summary>Releases the document and the working stream.</summary>
	public virtual void Destroy()
	{
		object n = FPDFDocument;
		sbx200jo.a(ref n);
		FPDFDocument = null;
		n = FInputFileName;
		sbx200jo.a(ref n);
		FInputFileName = null;
		base.cj();
	}

	public override void cj()
	{
		Destroy();
	}

	/// <summary>The class info of a PDF component core (the glue's sbx200t.lj; GetNativeClassType/Instantiate are its ce/cf).</summary>
	public abstract class nz : sbx200t.lj, IElPDFDecryptorType
	{
		protected nz() : base()
		{
		}

		public abstract Type GetNativeClassType();
		public abstract object Instantiate(object AOwner, object AParent);

		public override Type ce() { return GetNativeClassType(); }
		public override object cf(object A_0, object A_1) { return Instantiate(A_0, A_1); }

		public string GetBoolean(bool Value) { return a(Value); }
		public string GetInt32(long Value) { return a(Value); }
		public string GetString(string Value) { return a(Value); }
	}
}

/// <summary>The class info of a PDF component core, as the components hand it out.</summary>
public interface IElPDFDecryptorType
{
}
