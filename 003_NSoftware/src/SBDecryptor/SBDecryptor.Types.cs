using System;

namespace SBDecryptor
{
	[AttributeUsage(AttributeTargets.Class)]
	public class CodeGenOptionsAttribute : Attribute
	{
		public string Name, Options;
		public int Code;
		public CodeGenOptionsAttribute(string Name, int Code, string Options) { this.Name = Name; this.Code = Code; this.Options = Options; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class CodeGenMethodAttribute : Attribute
	{
		public string Name;
		public CodeGenMethodAttribute(string Name) { this.Name = Name; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class CodeGenHiddenAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Event)]
	public class CodeGenEventAttribute : Attribute
	{
		public string Name;
		public CodeGenEventAttribute(string Name) { this.Name = Name; }
	}

	public delegate void TSBPDFDecryptorDecryptionInfoNeededEvent(object Sender, bool[] CancelDecryption);

	public delegate void TSBPDFDecryptorRecipientFoundEvent(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound);

	/// <summary>The owner of a PDF decryptor (the public Pdfdecryptor component, whose events are sbx200d6) that receives its events.</summary>
	public interface TSBPDFDecryptor : sbx200d6, nsoftware.SecureBlackbox.sbx200p
	{
		void FireDecryptionInfoNeeded(bool[] cancelDecryption);
		void FireRecipientFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound);
		void FireNotification(string eventID, string eventParam);
	}

	/// <summary>Copyable objects of the components (Assign takes the source as this).</summary>
	public interface TElPersistent
	{
	}

	/// <summary>A certificate of the PDF components (the glue's certificate object).</summary>
	public class TElCertificate : sbx200w
	{
		public TElCertificate() : base()
		{
		}

		public override sbx200hl i()
		{
			return new TElCertificate();
		}
	}

	/// <summary>A certificate list of the PDF components (the glue's certificate list).</summary>
	public class TElCertificateList : sbx200u, TElPersistent
	{
		public override sbx200jp a()
		{
			return new TElCertificateList();
		}

		public sbx200w GetItem(int Index)
		{
			return a(Index);
		}

		/// <summary>Replaces the items by copies of the source list's certificates.</summary>
		public void Assign(TElPersistent Source)
		{
			if (!(Source is sbx200jp))
				sbx200jo.c();
			c((sbx200jp)Source);
		}
	}

	/// <summary>The external-crypto settings of the PDF components (the glue's external-crypto object).</summary>
	public class TElSBPDFExternalCrypto : NSoftware.SecureBlackbox.LightChange.sbx200ab
	{
	}

	/// <summary>The permissions a PDF document grants (as its security handler read them).</summary>
	public class TElSBPDFPermissions : sbx200hl
	{
		protected bool FModify, FExtract, FAnnotations, FFillInForms, FExtractAcc, FAssemble, FLowQualityPrint, FHighQualityPrint;

		public override sbx200hl i()
		{
			return new TElSBPDFPermissions();
		}

		public override void j(sbx200hl A_0)
		{
			if (!(A_0 is TElSBPDFPermissions))
				sbx200jo.c();
			TElSBPDFPermissions s = (TElSBPDFPermissions)A_0;
			FModify = s.FModify;
			FExtract = s.FExtract;
			FAnnotations = s.FAnnotations;
			FFillInForms = s.FFillInForms;
			FExtractAcc = s.FExtractAcc;
			FAssemble = s.FAssemble;
			FLowQualityPrint = s.FLowQualityPrint;
			FHighQualityPrint = s.FHighQualityPrint;
		}

		/// <summary>Takes the permissions of a security handler or recipient group.</summary>
		public void SetValue(SBPDFUtils.TElPDFPermissions Value)
		{
			FModify = Value.Modify;
			FExtract = Value.Extract;
			FAnnotations = Value.Annotations;
			FFillInForms = Value.FillInForms;
			FExtractAcc = Value.ExtractAcc;
			FAssemble = Value.Assemble;
			FLowQualityPrint = Value.LowQualityPrint;
			FHighQualityPrint = Value.HighQualityPrint;
		}

		public bool Modify { get { return FModify; } }
		public bool Extract { get { return FExtract; } }
		public bool Annotations { get { return FAnnotations; } }
		public bool FillInForms { get { return FFillInForms; } }
		public bool ExtractAcc { get { return FExtractAcc; } }
		public bool Assemble { get { return FAssemble; } }
		public bool LowQualityPrint { get { return FLowQualityPrint; } }
		public bool HighQualityPrint { get { return FHighQualityPrint; } }
	}
}
