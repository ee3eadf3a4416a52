/*
 * Holds usage-rights settings as six lists of rights names (annotation, document, embedded file,
 * form, extended form and signature), plus a message string and a flag P. Each list is created
 * lazily the first time its property is read or written, so the getters never return null. Setters
 * call Assign on the owned list with the given one instead of storing the caller's object. Destroy
 * frees all six lists.
 */
using SBUtils;
using SBStrUtils;
using SBStringList;

namespace SBPDF
{
	public class TElPDFURProperties : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Null until first accessed; owned by this object and freed in Destroy, so callers must
		/// not keep a reference to it past this object's lifetime.
		/// </summary>
		protected TElStringList FAnnotationRights;
		protected TElStringList FDocumentRights;
		protected TElStringList FEmbeddedFileRights;
		protected TElStringList FFormExRights;
		protected TElStringList FFormRights;
		protected string FMessage;
		/// <summary>
		/// Plain flag with no effect inside this class; it is stored and returned as is.
		/// </summary>
		protected bool FP;
		protected TElStringList FSignatureRights;

		/// <summary>
		/// Creates the list on first read, so callers can add entries directly to the returned
		/// list, and those entries remain in this object.
		/// </summary>
		protected TElStringList GetAnnotationRights()
		{
			TElStringList result;
			if (FAnnotationRights == null)
			{
				FAnnotationRights = new TElStringList();
			}
			result = FAnnotationRights;
			return result;
		}

		protected TElStringList GetDocumentRights()
		{
			TElStringList result;
			if (FDocumentRights == null)
			{
				FDocumentRights = new TElStringList();
			}
			result = FDocumentRights;
			return result;
		}

		protected TElStringList GetEmbeddedFileRights()
		{
			TElStringList result;
			if (FEmbeddedFileRights == null)
			{
				FEmbeddedFileRights = new TElStringList();
			}
			result = FEmbeddedFileRights;
			return result;
		}

		protected TElStringList GetFormExRights()
		{
			TElStringList result;
			if (FFormExRights == null)
			{
				FFormExRights = new TElStringList();
			}
			result = FFormExRights;
			return result;
		}

		protected TElStringList GetFormRights()
		{
			TElStringList result;
			if (FFormRights == null)
			{
				FFormRights = new TElStringList();
			}
			result = FFormRights;
			return result;
		}

		protected TElStringList GetSignatureRights()
		{
			TElStringList result;
			if (FSignatureRights == null)
			{
				FSignatureRights = new TElStringList();
			}
			result = FSignatureRights;
			return result;
		}

		/// <summary>
		/// The caller's list is never stored, only passed to Assign on the owned list, so it stays
		/// the caller's to free.
		/// </summary>
		protected void SetAnnotationRights(TElStringList Value)
		{
			if (FAnnotationRights == null)
			{
				FAnnotationRights = new TElStringList();
			}
			FAnnotationRights.Assign(Value);
		}

		protected void SetDocumentRights(TElStringList Value)
		{
			if (FDocumentRights == null)
			{
				FDocumentRights = new TElStringList();
			}
			FDocumentRights.Assign(Value);
		}

		protected void SetEmbeddedFileRights(TElStringList Value)
		{
			if (FEmbeddedFileRights == null)
			{
				FEmbeddedFileRights = new TElStringList();
			}
			FEmbeddedFileRights.Assign(Value);
		}

		protected void SetFormExRights(TElStringList Value)
		{
			if (FFormExRights == null)
			{
				FFormExRights = new TElStringList();
			}
			FFormExRights.Assign(Value);
		}

		protected void SetFormRights(TElStringList Value)
		{
			if (FFormRights == null)
			{
				FFormRights = new TElStringList();
			}
			FFormRights.Assign(Value);
		}

		protected void SetSignatureRights(TElStringList Value)
		{
			if (FSignatureRights == null)
			{
				FSignatureRights = new TElStringList();
			}
			FSignatureRights.Assign(Value);
		}

		public TElPDFURProperties() 
			: base()
		{
			FAnnotationRights = null;
			FDocumentRights = null;
			FEmbeddedFileRights = null;
			FFormExRights = null;
			FFormRights = null;
			FSignatureRights = null;
			// Lists start null and are built on demand by the Get and Set methods.
			FMessage = SBStrUtils.Unit.EmptyString;
			FP = false;
		}

		/// <summary>
		/// Frees the six lists; any list obtained earlier from a getter must not be used
		/// afterwards.
		/// </summary>
		public override void Destroy()
		{
			{
				object Obj = FDocumentRights;
				SBUtils.Unit.FreeAndNil(ref Obj);
				FDocumentRights = (TElStringList)(Obj);
			}

			{
				object Obj = FFormRights;
				SBUtils.Unit.FreeAndNil(ref Obj);
				FFormRights = (TElStringList)(Obj);
			}

			{
				object Obj = FFormExRights;
				SBUtils.Unit.FreeAndNil(ref Obj);
				FFormExRights = (TElStringList)(Obj);
			}

			{
				object Obj = FAnnotationRights;
				SBUtils.Unit.FreeAndNil(ref Obj);
				FAnnotationRights = (TElStringList)(Obj);
			}

			{
				object Obj = FSignatureRights;
				SBUtils.Unit.FreeAndNil(ref Obj);
				FSignatureRights = (TElStringList)(Obj);
			}

			{
				object Obj = FEmbeddedFileRights;
				SBUtils.Unit.FreeAndNil(ref Obj);
				FEmbeddedFileRights = (TElStringList)(Obj);
			}

			SBUtils.Unit.ReleaseString(ref FMessage);
			base.Destroy();
		}

		/// <summary>
		/// Reading creates the list if needed; assigning replaces its contents through Assign.
		/// </summary>
		public TElStringList AnnotationRights
		{
			get
			{
				return GetAnnotationRights();
			}

			set
			{
				SetAnnotationRights(value);
			}
		}

		public TElStringList DocumentRights
		{
			get
			{
				return GetDocumentRights();
			}

			set
			{
				SetDocumentRights(value);
			}
		}

		public TElStringList EmbeddedFileRights
		{
			get
			{
				return GetEmbeddedFileRights();
			}

			set
			{
				SetEmbeddedFileRights(value);
			}
		}

		public TElStringList FormExRights
		{
			get
			{
				return GetFormExRights();
			}

			set
			{
				SetFormExRights(value);
			}
		}

		public TElStringList FormRights
		{
			get
			{
				return GetFormRights();
			}

			set
			{
				SetFormRights(value);
			}
		}

		public string Message
		{
			get
			{
				return FMessage;
			}

			set
			{
				FMessage = value;
			}
		}

		public bool P
		{
			get
			{
				return FP;
			}

			set
			{
				FP = value;
			}
		}

		public TElStringList SignatureRights
		{
			get
			{
				return GetSignatureRights();
			}

			set
			{
				SetSignatureRights(value);
			}
		}
	}

}
