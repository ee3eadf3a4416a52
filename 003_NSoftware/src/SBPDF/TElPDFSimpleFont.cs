namespace SBPDF {
	/// <summary>
	/// Simple (single-byte) font that also writes Name, Encoding, FontDescriptor,
	/// FirstChar/LastChar and Widths entries to the font dictionary.
	/// </summary>
	public class TElPDFSimpleFont : TElPDFCustomFont  {
		
		protected internal string FEncoding;

		protected internal TElPDFEncoding FEncodingObject;

		protected internal string FFontName;

		protected internal TElPDFFontDescriptor FFontDescriptor;

		protected internal int FFirstChar;

		protected internal int FLastChar;

		protected internal int[] FWidths;
		
		protected internal override SBPDFCore.TElPDFDictionary CreateFontDict(TElPDFDocument Doc) {
			int i;
            SBPDFCore.TElPDFArray ca;
            SBPDFCore.TElPDFReal cb;
            SBPDFCore.TElPDFDictionary cc = base.CreateFontDict(Doc);

			if (!string.IsNullOrEmpty(FFontName)) {
				SBPDFCore.__Global.AddNameObjectToDictionary(cc, "Name", FFontName);
            }
			
			if (FEncodingObject!=null) {
				// An FObjNum of 0 means the object has not been written yet. It is added once and
				// then shared by reference by every font that uses it.
				if (FEncodingObject.FObjNum == 0) {
					FEncodingObject.AddToDocument(Doc);
                }
				SBPDFCore.__Global.AddReferenceToDictionary(cc, "Encoding", Doc.CreateReference(FEncodingObject.FObjNum, FEncodingObject.FGenNum));
			} else {
				if (!string.IsNullOrEmpty(FEncoding)) {
					SBPDFCore.__Global.AddNameObjectToDictionary(cc, "Encoding", FEncoding);
                }
			}
			
			if (FFontDescriptor!=null) {
				if (FFontDescriptor.FObjNum == 0) {
					FFontDescriptor.AddToDocument(Doc);
                }
				SBPDFCore.__Global.AddReferenceToDictionary(cc, "FontDescriptor", Doc.CreateReference(FFontDescriptor.FObjNum, FFontDescriptor.FGenNum));
			}
			
			// FirstChar and LastChar are written together whenever either one is non-zero.
			if ((FFirstChar>0) || (FLastChar>0)) {
				SBPDFCore.__Global.AddIntObjectToDictionary(cc, "FirstChar", FFirstChar);
                SBPDFCore.__Global.AddIntObjectToDictionary(cc, "LastChar", FLastChar);
            }

			if (SBUtils.__Global.Length(FWidths) > 0) {
                ca = new SBPDFCore.TElPDFArray(Doc.FPDFFile);
				// Rendering is switched off while entries are added and back on at the end. Widths
				// are written space-separated, with CRLF after the array.
				ca.Render = false;
				ca.Between = (byte[])SBConstants.__Global.SpaceByteArray;
				ca.After = (byte[])SBConstants.__Global.CRLFByteArray;
				ca.Before = SBUtils.__Global.EmptyArray();
				int Last = SBUtils.__Global.Length(FWidths) - 1;
				i = 0;
				if (i <= Last) {
					Last++;
					do {
                        cb = new SBPDFCore.TElPDFReal(Doc.FPDFFile);
						// Widths are stored as PDF reals holding integer values, one per character
						// from FirstChar onward. Their count is not checked against LastChar -
						// FirstChar + 1.
						cb.IntValue = FWidths[i];
						cb.After = SBUtils.__Global.EmptyArray();
						ca.Add(cb);
						i++;
					} while (i != Last);
				}
				ca.Render = true;
				cc.Add(SBUtils.__Global.BytesOfString("Widths"), ca);
			}

            return cc;
		}
		
		public TElPDFSimpleFont() {
			// Defaults to Type1 Helvetica with no encoding, name, descriptor, char range or
			// widths.
			FSubtype = "Type1";
			FBaseFont = "Helvetica";
			FEncoding = SBStrUtils.__Global.EmptyString;
			FFontName = SBStrUtils.__Global.EmptyString;
			FEncodingObject = null;
			FFontDescriptor = null;
			FFirstChar = 0;
			FLastChar = 0;
			SBUtils.__Global.SetLength(ref FWidths, 0);
		}
		
        public override void Destroy()  {
            SBUtils.__Global.ReleaseString(ref FEncoding);
            SBUtils.__Global.ReleaseString(ref FFontName);
            SBUtils.__Global.ReleaseArray(ref FWidths);
            FEncodingObject = null;
            FFontDescriptor = null;
            base.Destroy();
        }
		
		/// <summary>
		/// property used to get/set the font encoding name.
		/// </summary>
		public string Encoding {
			get {
				return this.FEncoding;
			}
			set {
				this.FEncoding = value;
			}
		}
		
		/// <summary>
		/// property used to get/set an encoding object.
		/// </summary>
		public TElPDFEncoding EncodingObject {
			get {
				return this.FEncodingObject;
			}
			set {
				this.FEncodingObject = value;
			}
		}

		/// <summary>
		/// property used to get/set a FontDescriptor object.
		/// </summary>
		public TElPDFFontDescriptor FontDescriptor {
			get {
				return this.FFontDescriptor;
			}
			set {
				this.FFontDescriptor = value;
			}
		}
		
		/// <summary>
		/// property used to get/set a font name.
		/// </summary>
		public string FontName {
			get {
				return this.FFontName;
			}
			set {
				this.FFontName = value;
			}
		}
		
		/// <summary>
		/// property used to get/set the index of the first symbol in the font encoding.
		/// </summary>
		public int FirstChar {
			get {
				return this.FFirstChar;
			}
			set {
				this.FFirstChar = value;
			}
		}
		
		/// <summary>
		/// property used to get/set the index of the last symbol in the font encoding.
		/// </summary>
		public int LastChar {
			get {
				return this.FLastChar;
			}
			set {
				this.FLastChar = value;
			}
		}
		
		/// <summary>
		/// property used to get/set the widths for the symbols in the subset specified with the <see cref="FirstChar"/> and <see cref="LastChar"/> properties.
		/// </summary>
		public int[] Widths {
			get {
				return this.FWidths;
			}
			set {
				this.FWidths = value;
			}
		}
	}
}
