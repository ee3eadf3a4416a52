using SBTypes;
using SBLists;
using SBStrUtils;
using SBPDFCore;
using SBUtils;
using SBStringList;


namespace SBPDF {
	/// <summary>
	/// The information describes the signature field properties such as the size, page number etc...
	/// </summary>
	public class TElPDFSignatureInfo : SBBaseClasses.TSBDisposableBase {
		internal string FFieldName;
		internal string FFullFieldName;
		/// <summary>
		/// Bits follow the form field flag layout defined for PDF fields.
		/// </summary>
		internal int FFieldFlags;
		internal string FMappingName;
		internal string FAlternateName;

		/// <summary>
		/// The Required* and lock members mirror the seed value and lock dictionaries of the
		/// signature field.
		/// </summary>
		internal int FRequiredConstraints;
		internal string FRequiredFilter;
		internal TElStringList FRequiredSubfilters;
		internal int[] FRequiredDigestAlgorithms;
		internal TElStringList FRequiredReasons;
		internal short FRequiredLockAction;
        internal TElStringList FRequiredLockFields;
        internal short FRequiredAllowedChanges;
		internal string FTSPURL;
		internal bool FTimestampRequired;
		internal TElStringList FLegalAttestations;
		internal bool FAddRevInfo;


		internal int FHeight;
		internal int FWidth;
		internal int FOffsetX;
		internal int FOffsetY;
		internal int FPage;
		internal bool FInvisible;
		internal SBPDFCore.TElPDFObject FAnnotObject;
		
		/// <summary>Public constructor</summary>
        public TElPDFSignatureInfo() {
			FFieldName = SBStrUtils.__Global.EmptyString;
            FMappingName = SBStrUtils.__Global.EmptyString;
            FAlternateName = SBStrUtils.__Global.EmptyString;
			FFieldFlags = 0;
			FRequiredConstraints = 0;
            FRequiredFilter = SBStrUtils.__Global.EmptyString;
            FRequiredSubfilters = new TElStringList();
			SBUtils.__Global.SetLength(ref FRequiredDigestAlgorithms, 0);
            FRequiredReasons = new TElStringList();
            FTSPURL = SBStrUtils.__Global.EmptyString;
			FTimestampRequired = false;
            FLegalAttestations = new TElStringList();
			FAddRevInfo = false;
			FHeight = 0;
			FWidth = 0;
			FOffsetX = 0;
			FOffsetY = 0;
			FPage = 0;
			FInvisible = false;
            FRequiredLockFields = new TElStringList();
			// 255 acts as the initial lock action value here, set apart from the action codes.
			FRequiredLockAction = 255;
            FRequiredAllowedChanges = 0;
		}

        public override void Destroy() {
            // FreeAndNil takes an object by ref, so each list goes through a temporary variable
            // and the field is written back as null.
            object dummy = FRequiredSubfilters;
            SBUtils.__Global.FreeAndNil(ref dummy);
            FRequiredSubfilters = (TElStringList)dummy;
            dummy = FRequiredReasons;
            SBUtils.__Global.FreeAndNil(ref dummy);
            FRequiredReasons = (TElStringList)dummy;
            dummy = FLegalAttestations;
            SBUtils.__Global.FreeAndNil(ref dummy);
            FLegalAttestations = (TElStringList)dummy;
            dummy = FRequiredLockFields;
            SBUtils.__Global.FreeAndNil(ref dummy);
            FRequiredLockFields = (TElStringList)dummy;
            SBUtils.__Global.ReleaseString(ref FFieldName);
            SBUtils.__Global.ReleaseString(ref FMappingName);
            SBUtils.__Global.ReleaseString(ref FAlternateName);
            SBUtils.__Global.ReleaseString(ref FRequiredFilter);
            SBUtils.__Global.ReleaseString(ref FTSPURL);
            SBUtils.__Global.ReleaseArray(ref FRequiredDigestAlgorithms);
            base.Destroy();
        }
		
		/// <summary>
		/// The name of the signature field
		/// </summary>
		public string FieldName { 
			get {
				return this.FFieldName;
			}
		}
		
		/// <summary>
		/// The name of the signature field without leading dots.
		/// </summary>
		public string FullFieldName { 
			get {
				return this.FFullFieldName;
			}
		}
		
		/// <summary>
		/// The field flags (as defined for form fields in PDF reference)
		/// </summary>
		public int FieldFlags { 
			get {
				return this.FFieldFlags;
			}
		}

		/// <summary>
		/// Name in 'SVCert' dictionary or an empty string if no mapping names are specified.
		/// </summary>
		public string MappingName { 
			get {
				return this.FMappingName;
			}
		}

		/// <summary>
		/// The alternate name for the particular field or an empty string if no 'T' entry is present in 'V' attribute of signature dictionary entry.
		/// </summary>
		public string AlternateName { 
			get {
				return this.FAlternateName;
			}
		}

		/// <summary>
		/// A 32-bit field whose bits correspond to required signature handler functionalities.
		/// </summary>
		public int RequiredConstraints { 
			get {
				return this.FRequiredConstraints;
			}
		}

		/// <summary>
		/// Specifies the required signature handler that shall be used to validate the embedded signature.
		/// </summary>
		public string RequiredFilter { 
			get {
				return this.FRequiredFilter;
			}
		}

		/// <summary>
		/// Specifies the encoding that shall be used by the conforming writer when writing signatures whose handler is compliant with all required constraints.
		/// </summary>
		public TElStringList RequiredSubfilters { 
			get {
				return this.FRequiredSubfilters;
			}
		}

		/// <summary>
		/// Specifies hash algorithms that shall be used by the conforming writer when writing signatures whose handler is compliant with all required constraints.
		/// </summary>
		public int[] RequiredDigestAlgorithms { 
			get {
				return this.FRequiredDigestAlgorithms;
			}
		}

		/// <summary>
		/// Specifies the allowed values for Reason entry in the signature dictionary that shall be used by the conforming writer when writing signatures whose handler is compliant with all required constraints.
		/// </summary>
		public TElStringList RequiredReasons { 
			get {
				return this.FRequiredReasons;
			}
		}

		/// <summary>
		/// Specifies the action that shall be used to determine the set of fields to lock.
		/// </summary>
		public short RequiredLockAction { 
			get {
				return FRequiredLockAction;
			}
		}

        /// <summary>
        /// When the RequiredLockAction value specifies Include, this entry specifies which fields to lock when the signature becomes valid.
        /// When the RequiredLockAction value specifies Exclude, this entry is an array specifying fields not to lock when the signature becomes valid.
        /// When the RequiredLockAction value specifies All, this entry is ignored.
        /// </summary>
        public TElStringList RequiredLockFields
        {
            get
            {
                return FRequiredLockFields;
            }
        }

        /// <summary>
        /// Specifies the document modification events allowed after the signature has been applied to the document
        /// and still maintains its validity when used with the pure signature applications.
        /// </summary>
        public short RequiredAllowedChanges {
            get { return FRequiredAllowedChanges; }
        }

		/// <summary>
		/// The URL of the timestamp server for this particular signature template or an empty string if TSP timestamping isn't used.
		/// </summary>
		public string TSPURL { 
			get {
				return this.FTSPURL;
			}
		}

		/// <summary>
		/// Determines whether the timestamp is mandatory or optional
		/// </summary>
        public bool TimestampRequired {
			get {
				return this.FTimestampRequired;
			}
		}

		/// <summary>
		/// The list of any legal attestations or supporting materials expected to be attached by the signer.
		/// </summary>
		public TElStringList LegalAttestations { 
			get {
				return this.FLegalAttestations;
			}
		}

		/// <summary>
		/// Determines whether revocation information should be added to the signature.
		/// </summary>
		public bool AddRevInfo { 
			get {
				return this.FAddRevInfo;
			}
		}
		
		/// <summary>
		/// The height of the bounding rectangle of the signature.
		/// </summary>
		public int Height {
			get {
				return this.FHeight;
			}
		}
		
		/// <summary>
		/// The width of the bounding rectangle of the signature.
		/// </summary>
		public int Width {
			get {
				return this.FWidth;
			}
		}
		
		/// <summary>
		/// The horizontal offset of the origin of the signature bounding rectangle from the left bottom corner of the page.
		/// </summary>
		public int OffsetX {
			get {
				return this.FOffsetX;
			}
		}
		
		/// <summary>
		/// The vertical offset of the origin of the signature bounding rectangle from the left bottom corner of the page.
		/// </summary>
		public int OffsetY {
			get {
				return this.FOffsetY;
			}
		}
		
		/// <summary>
		/// The page number for the page where this signature is to be placed.
		/// </summary>
		public int Page {
			// Holds the page the signature is placed on. The numbering base is set by the code
			// that fills this in.
			get {
				return this.FPage;
			}
		}
		
		/// <summary>
		/// Indicates whether the signature is visible or not.
		/// </summary>
		public bool Invisible {
			get {
				return this.FInvisible;
			}
		}
	}
}
