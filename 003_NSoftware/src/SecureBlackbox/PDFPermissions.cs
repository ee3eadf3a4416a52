/*
 * Holds eight PDF permission flags as plain booleans and carries them to and from the library's
 * TElPDFPermissions object. A new instance sets every flag to true. ToSB copies all eight flags
 * onto a TElPDFPermissions, and FromSB reads them back, so the two calls round-trip the same
 * values. Each public property only forwards to its Get/Set method pair, which reads or writes the
 * matching field with no checks.
 */
using SBPDFUtils;

namespace SecureBlackbox
{
	[SecureBlackboxClass("PDFPermissions", 2052, "")]
	public class PDFPermissions : SBProperties.TElSBComponent
	{
		#region Attributes
		/// <summary>
		/// Backing fields for the eight permissions. Only the constructor, the Get/Set methods,
		/// ToSB and FromSB read or write them.
		/// </summary>
		protected bool FAnnotations;
		protected bool FAssemble;
		protected bool FModify;
		protected bool FExtract;
		protected bool FExtractAcc;
		protected bool FFillInForms;
		protected bool FLowQualityPrint;
		protected bool FHighQualityPrint;
		#endregion

		#region Properties setters and getters
		public bool GetAnnotations()
		{
			bool ret;
			ret = FAnnotations;
			return ret;
		}

		public void SetAnnotations(bool Value)
		{
			FAnnotations = Value;
		}

		public bool GetAssemble()
		{
			bool ret;
			ret = FAssemble;
			return ret;
		}

		public void SetAssemble(bool Value)
		{
			FAssemble = Value;
		}

		public bool GetModify()
		{
			bool ret;
			ret = FModify;
			return ret;
		}

		public void SetModify(bool Value)
		{
			FModify = Value;
		}

		public bool GetExtract()
		{
			bool ret;
			ret = FExtract;
			return ret;
		}

		public void SetExtract(bool Value)
		{
			FExtract = Value;
		}

		public bool GetExtractAcc()
		{
			bool ret;
			ret = FExtractAcc;
			return ret;
		}

		public void SetExtractAcc(bool Value)
		{
			FExtractAcc = Value;
		}

		public bool GetFillInForms()
		{
			bool ret;
			ret = FFillInForms;
			return ret;
		}

		public void SetFillInForms(bool Value)
		{
			FFillInForms = Value;
		}

		public bool GetLowQualityPrint()
		{
			bool ret;
			ret = FLowQualityPrint;
			return ret;
		}

		public void SetLowQualityPrint(bool Value)
		{
			FLowQualityPrint = Value;
		}

		public bool GetHighQualityPrint()
		{
			bool ret;
			ret = FHighQualityPrint;
			return ret;
		}

		public void SetHighQualityPrint(bool Value)
		{
			FHighQualityPrint = Value;
		}
		#endregion

		#region Constructors and destructors
		/// <summary>
		/// Starts with every permission granted. A caller that wants a restricted document must
		/// clear flags explicitly before calling ToSB.
		/// </summary>
		public PDFPermissions()
		{
			FAnnotations = true;
			FAssemble = true;
			FModify = true;
			FExtract = true;
			FExtractAcc = true;
			FFillInForms = true;
			FLowQualityPrint = true;
			FHighQualityPrint = true;

		}

		public override void Dispose()
		{
			base.Dispose();

		}
		#endregion

		#region SBPDFPermissions utils functions
		/// <summary>
		/// Overwrites all eight properties of the given object with this instance's values, so
		/// nothing set earlier on Permissions survives. Permissions is dereferenced without a
		/// check, so a null argument throws.
		/// </summary>
		public void ToSB(TElPDFPermissions Permissions)
		{
			Permissions.Annotations = FAnnotations;
			Permissions.Assemble = FAssemble;
			Permissions.Modify = FModify;
			Permissions.Extract = FExtract;
			Permissions.ExtractAcc = FExtractAcc;
			Permissions.FillInForms = FFillInForms;
			Permissions.LowQualityPrint = FLowQualityPrint;
			Permissions.HighQualityPrint = FHighQualityPrint;
		}

		/// <summary>
		/// Replaces every field with the value read from Permissions. After ToSB(p) followed by
		/// FromSB(p), the flags are unchanged.
		/// </summary>
		public void FromSB(TElPDFPermissions Permissions)
		{
			FAnnotations = Permissions.Annotations;
			FAssemble = Permissions.Assemble;
			FModify = Permissions.Modify;
			FExtract = Permissions.Extract;
			FExtractAcc = Permissions.ExtractAcc;
			FFillInForms = Permissions.FillInForms;
			FLowQualityPrint = Permissions.LowQualityPrint;
			FHighQualityPrint = Permissions.HighQualityPrint;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The properties below add no logic of their own, so any validation added to a Set method
		/// applies to both access paths.
		/// </summary>
		public bool Annotations
		{
			get
			{
				return GetAnnotations();
			}

			set
			{
				SetAnnotations(value);
			}
		}

		public bool Assemble
		{
			get
			{
				return GetAssemble();
			}

			set
			{
				SetAssemble(value);
			}
		}

		public bool Modify
		{
			get
			{
				return GetModify();
			}

			set
			{
				SetModify(value);
			}
		}

		public bool Extract
		{
			get
			{
				return GetExtract();
			}

			set
			{
				SetExtract(value);
			}
		}

		public bool ExtractAcc
		{
			get
			{
				return GetExtractAcc();
			}

			set
			{
				SetExtractAcc(value);
			}
		}

		public bool FillInForms
		{
			get
			{
				return GetFillInForms();
			}

			set
			{
				SetFillInForms(value);
			}
		}

		public bool LowQualityPrint
		{
			get
			{
				return GetLowQualityPrint();
			}

			set
			{
				SetLowQualityPrint(value);
			}
		}

		public bool HighQualityPrint
		{
			get
			{
				return GetHighQualityPrint();
			}

			set
			{
				SetHighQualityPrint(value);
			}
		}
		#endregion
	}


}
