using SBTypes;
using SBPDFCore;
using SBStrUtils;


namespace SBPDF {
	/// <summary>
	/// An information class containing information about a particular document page.
	/// </summary>
	public class TElPDFPageInfo : SBBaseClasses.TSBDisposableBase {
		internal int FWidth;
		internal int FHeight;
		internal int FRotate;
		/// <summary>
		/// Crop box coordinates are all 0 when no crop box was specified. CropBoxEmpty relies on
		/// this.
		/// </summary>
		internal double FCropLLX;
		internal double FCropLLY;
		internal double FCropURX;
		internal double FCropURY;
		internal double FMediaLLX;
		internal double FMediaLLY;
		internal double FMediaURX;
		internal double FMediaURY;
		internal double FUserUnit;
		internal TElPDFDictionary FPageObj;
		
        /// <summary>Public constructor</summary>
		public TElPDFPageInfo()  {
			FWidth = 0;
			FHeight = 0;
			FRotate = 0;
			FCropLLX = 0;
			FCropLLY = 0;
			FCropURX = 0;
			FCropURY = 0;
			FMediaLLX = 0;
			FMediaLLY = 0;
			FMediaURX = 0;
			FMediaURY = 0;
			// A UserUnit of 1 is the PDF default: one unit equals 1/72 inch.
			FUserUnit = 1;
			FPageObj = null;
		}

        public override void Destroy()  {
			FPageObj = null;
            base.Destroy();
        }

		
		/// <summary>
		/// Determines whether the crop box is specified.
		/// </summary>
		public bool CropBoxEmpty() {
			bool Result;
            Result = (FCropLLX == 0) && (FCropLLY == 0) && (FCropURX == 0) && (FCropURY == 0);
			return Result;
		}
		
		/// <summary>
		/// The width of the media box.
		/// </summary>
		public int Width {
			get {
				return this.FWidth;
			}
		}
		
		/// <summary>
		/// The height of the media box.
		/// </summary>
		public int Height {
			get {
				return this.FHeight;
			}
		}
		
		/// <summary>
		/// The angle of page display.
		/// </summary>
		public int Rotate {
			get {
				return this.FRotate;
			}
		}

        /// <summary>
        /// The left-down X coordinate of the non-default crop box or 0 if it is not specified.
        /// </summary>
        public double CropLLX {
			get {
				return this.FCropLLX;
			}
		}
		
		/// <summary>
        /// The left-down Y coordinate of the non-default crop box or 0 if it is not specified.
		/// </summary>
		public double CropLLY {
			get {
				return this.FCropLLY;
			}
		}
		
		/// <summary>
        /// The right-up X coordinate of the non-default crop box or 0 if it is not specified.
        /// </summary>
        public double CropURX {
			get {
				return this.FCropURX;
			}
		}
		
		/// <summary>
        /// The right-up Y coordinate of the non-default crop box or 0 if it is not specified.
		/// </summary>
		public double CropURY {
			get {
				return this.FCropURY;
			}
		}

        /// <summary>
        /// The left-down X coordinate of the media box.
        /// </summary>
        public double MediaLLX {
			get {
				return this.FMediaLLX;
			}
		}
		
		/// <summary>
		/// The left-down Y coordinate of the media box.
		/// </summary>
		public double MediaLLY {
			get {
				return this.FMediaLLY;
			}
		}
		
		/// <summary>
        /// The right-up X coordinate of the media box.
        /// </summary>
        public double MediaURX {
			get {
				return this.FMediaURX;
			}
		}
		
		/// <summary>
        /// The right-up Y coordinate of the media box.
        /// </summary>
        public double MediaURY {
			get {
				return this.FMediaURY;
			}
		}

        /// <summary>
        /// The scale factor for page units. It is 1 unless the page states otherwise.
        /// </summary>
        public double UserUnit
        {
            get
            {
                return this.FUserUnit;
            }
        }

        /// <summary>
        /// The page object.
        /// </summary>
        public TElPDFDictionary PageObject {
			get {
				return this.FPageObj;
			}
		}
	}
} // namespace SBPDF
