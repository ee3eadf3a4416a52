/*
 * Holds counts of content features for a PDF legal content attestation, plus an attestation text
 * and two flags. Every count starts at -1, the flags start false and the text starts empty. Each
 * property reads or writes its field directly, with no checks or side effects.
 */
namespace SBPDF
{
	using SBBaseClasses;
	using SBUtils;
	public class TElPDFLegalContentAttestation : TSBDisposableBase
	{
		/// <summary>
		/// The int counters use -1 as their starting value, which keeps an unset counter distinct
		/// from an explicit 0.
		/// </summary>
		protected internal int FJavascriptActions;
		protected internal int FLaunchActions;
		protected internal int FURIActions;
		protected internal int FMovieActions;
		protected internal int FSoundActions;
		protected internal int FHideAnnotationActions;
		protected internal int FGoToRemoteActions;
		protected internal int FAlternateImages;
		protected internal int FExternalStreams;
		protected internal int FTrueTypeFonts;
		protected internal int FExternalRefXObjects;
		protected internal int FExternalOPIDicts;
		protected internal int FNonEmbeddedFonts;
		/// <summary>
		/// The DevDepGS fields each hold their own counter; nothing here links them to one another.
		/// </summary>
		protected internal int FDevDepGSOP;
		protected internal int FDevDepGSHT;
		protected internal int FDevDepGSTR;
		protected internal int FDevDepGSUCR;
		protected internal int FDevDepGSBG;
		protected internal int FDevDepGSFL;
		protected internal int FAnnotations;
		/// <summary>
		/// A plain flag, not a counter, so it has no -1 state.
		/// </summary>
		protected internal bool FOptionalContent;
		/// <summary>
		/// Released in Destroy through ReleaseString.
		/// </summary>
		protected internal string FAttestation;
		/// <summary>
		/// Defaults to false; nothing in this class reads it.
		/// </summary>
		protected internal bool FInclude;
		public TElPDFLegalContentAttestation()
		{
			// Every counter is set to -1 here, so any value of 0 or more was assigned later
			// through a property.
			FJavascriptActions = -1;
			FLaunchActions = -1;
			FURIActions = -1;
			FMovieActions = -1;
			FSoundActions = -1;
			FHideAnnotationActions = -1;
			FGoToRemoteActions = -1;
			FAlternateImages = -1;
			FExternalStreams = -1;
			FTrueTypeFonts = -1;
			FExternalRefXObjects = -1;
			FExternalOPIDicts = -1;
			FNonEmbeddedFonts = -1;
			FDevDepGSOP = -1;
			FDevDepGSHT = -1;
			FDevDepGSTR = -1;
			FDevDepGSUCR = -1;
			FDevDepGSBG = -1;
			FDevDepGSFL = -1;
			FAnnotations = -1;
			FOptionalContent = false;
			// Starts as the library's empty string rather than null.
			FAttestation = SBStrUtils.__Global.EmptyString;
			FInclude = false;
		}

		public override void Destroy()
		{
			// The string is released before base.Destroy runs.
			SBUtils.__Global.ReleaseString(ref FAttestation);
			base.Destroy();
		}

		/// <summary>
		/// The setter accepts any int, including negative values other than -1.
		/// </summary>
		public int JavascriptActions
		{
			get
			{
				return FJavascriptActions;
			}

			set
			{
				FJavascriptActions = value;
			}
		}

		public int LaunchActions
		{
			get
			{
				return FLaunchActions;
			}

			set
			{
				FLaunchActions = value;
			}
		}

		public int URIActions
		{
			get
			{
				return FURIActions;
			}

			set
			{
				FURIActions = value;
			}
		}

		public int MovieActions
		{
			get
			{
				return FMovieActions;
			}

			set
			{
				FMovieActions = value;
			}
		}

		public int SoundActions
		{
			get
			{
				return FSoundActions;
			}

			set
			{
				FSoundActions = value;
			}
		}

		public int HideAnnotationActions
		{
			get
			{
				return FHideAnnotationActions;
			}

			set
			{
				FHideAnnotationActions = value;
			}
		}

		public int GoToRemoteActions
		{
			get
			{
				return FGoToRemoteActions;
			}

			set
			{
				FGoToRemoteActions = value;
			}
		}

		public int AlternateImages
		{
			get
			{
				return FAlternateImages;
			}

			set
			{
				FAlternateImages = value;
			}
		}

		public int ExternalStreams
		{
			get
			{
				return FExternalStreams;
			}

			set
			{
				FExternalStreams = value;
			}
		}

		public int TrueTypeFonts
		{
			get
			{
				return FTrueTypeFonts;
			}

			set
			{
				FTrueTypeFonts = value;
			}
		}

		public int ExternalRefXObjects
		{
			get
			{
				return FExternalRefXObjects;
			}

			set
			{
				FExternalRefXObjects = value;
			}
		}

		public int ExternalOPIDicts
		{
			get
			{
				return FExternalOPIDicts;
			}

			set
			{
				FExternalOPIDicts = value;
			}
		}

		public int NonEmbeddedFonts
		{
			get
			{
				return FNonEmbeddedFonts;
			}

			set
			{
				FNonEmbeddedFonts = value;
			}
		}

		/// <summary>
		/// This group of DevDepGS properties follows the same plain get/set pattern as the counters
		/// above.
		/// </summary>
		public int DevDepGSOP
		{
			get
			{
				return FDevDepGSOP;
			}

			set
			{
				FDevDepGSOP = value;
			}
		}

		public int DevDepGSHT
		{
			get
			{
				return FDevDepGSHT;
			}

			set
			{
				FDevDepGSHT = value;
			}
		}

		public int DevDepGSTR
		{
			get
			{
				return FDevDepGSTR;
			}

			set
			{
				FDevDepGSTR = value;
			}
		}

		public int DevDepGSUCR
		{
			get
			{
				return FDevDepGSUCR;
			}

			set
			{
				FDevDepGSUCR = value;
			}
		}

		public int DevDepGSBG
		{
			get
			{
				return FDevDepGSBG;
			}

			set
			{
				FDevDepGSBG = value;
			}
		}

		public int DevDepGSFL
		{
			get
			{
				return FDevDepGSFL;
			}

			set
			{
				FDevDepGSFL = value;
			}
		}

		public int Annotations
		{
			get
			{
				return FAnnotations;
			}

			set
			{
				FAnnotations = value;
			}
		}

		public bool OptionalContent
		{
			get
			{
				return FOptionalContent;
			}

			set
			{
				FOptionalContent = value;
			}
		}

		/// <summary>
		/// No length or null check is made; whatever is assigned is stored and returned as is.
		/// </summary>
		public string Attestation
		{
			get
			{
				return FAttestation;
			}

			set
			{
				FAttestation = value;
			}
		}

		/// <summary>
		/// Plain flag storage with no validation; it defaults to false.
		/// </summary>
		public bool Include
		{
			get
			{
				return FInclude;
			}

			set
			{
				FInclude = value;
			}
		}
	}
}
