/*
 * Builds a PDF font dictionary and registers it with a TElPDFDocument as an indirect object. The
 * dictionary holds Type, Subtype and BaseFont, plus a ToUnicode stream reference when CMap bytes
 * are set. AddToDocument calls the virtual CreateFontDict, so a subclass override that calls the
 * base first and then adds its own entries ends up in the same object. The object and generation
 * numbers the document picks are written back into FObjNum and FGenNum, which start at zero.
 */
using System;
using SBPDFCore;
using SBConstants;
using SBUtils;
using SBStrUtils;

namespace SBPDF {
    /// <summary>
    /// An abstract base font class.
    /// </summary>
    public abstract class TElPDFCustomFont : SBBaseClasses.TSBDisposableBase {

        protected internal string FBaseFont;
        /// <summary>
        /// Filled by ref in AddToDocument and zero until then; together they identify the font's
        /// indirect object when other objects reference it.
        /// </summary>
        protected internal int FGenNum;
        protected internal int FObjNum;
        protected internal string FResourceName;
        protected internal string FSubtype;
        protected internal byte[] FToUnicode;

        /// <summary>
        /// Each call builds and registers a new object and overwrites FObjNum and FGenNum with that
        /// object's numbers.
        /// </summary>
        protected internal TElPDFIndirect AddToDocument(TElPDFDocument Doc) {
            TElPDFDictionary Dict = CreateFontDict(Doc);
            TElPDFIndirect t = Doc.CreateIndirectObject(Dict, ref FObjNum, ref FGenNum);
            return t;
        }

        protected internal virtual TElPDFDictionary CreateFontDict(TElPDFDocument Doc) {
            // Separate numbers for the CMap stream, so registering it does not overwrite the
            // font's own FObjNum and FGenNum.
            int FontObjNum = 0;
            int FontGenNum = 0;
            TElPDFDictionary Dict = new TElPDFDictionary(Doc.FPDFFile);
            Dict.Render = true;
            SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "Type", "Font");
            SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "Subtype", FSubtype);
            SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "BaseFont", FBaseFont);
            // An empty or unset byte array adds no ToUnicode entry.
            if (SBUtils.__Global.Length(FToUnicode) > 0) {
                TElPDFStream ToUnicodeCMAP = SBPDFCore.__Global.CreateStream(Doc.FPDFFile);
                ToUnicodeCMAP.Stream = FToUnicode;
                // The stream is compressed before it is registered and referenced, so the indirect
                // object carries the compressed data.
                SBPDFCore.__Global.CompressStream(ToUnicodeCMAP, false);
                Doc.CreateIndirectObject(ToUnicodeCMAP, ref FontObjNum, ref FontGenNum);
                SBPDFCore.__Global.AddReferenceToDictionary(Dict, "ToUnicode", Doc.CreateReference(FontObjNum, FontGenNum));
            }

            return Dict;
        }

        public TElPDFCustomFont() {
            FSubtype = SBStrUtils.__Global.EmptyString;
            FBaseFont = SBStrUtils.__Global.EmptyString;
            FResourceName = SBStrUtils.__Global.EmptyString;
            SBUtils.__Global.SetLength(ref FToUnicode, 0);
            FObjNum = 0;
            FGenNum = 0;
        }

        public override void Destroy() {
            SBUtils.__Global.ReleaseString(ref FSubtype);
            SBUtils.__Global.ReleaseString(ref FBaseFont);
            SBUtils.__Global.ReleaseString(ref FResourceName);
            SBUtils.__Global.ReleaseArray(ref FToUnicode);
            base.Destroy();
        }

        /// <summary>
        /// Font subtype
        /// </summary>
        public string Subtype {
            get {
                return this.FSubtype;
            }
            set {
                this.FSubtype = value;
            }
        }

        /// <summary>
        /// Base font name
        /// </summary>
        public string BaseFont {
            get {
                return this.FBaseFont;
            }
            set {
                this.FBaseFont = value;
            }
        }

        /// <summary>
        /// Resource name
        /// </summary>
        public string ResourceName {
            get {
                return this.FResourceName;
            }
            set {
                this.FResourceName = value;
            }
        }

        /// <summary>
        /// ToUnicode data
        /// </summary>
        public byte[] ToUnicode {
            get {
                return this.FToUnicode;
            }
            set {
                this.FToUnicode = value;
            }
        }
    }
}
