/*
 * Delegates and enums for PDF code: hooks that run before signing, convert strings to ANSI bytes,
 * and look up glyph names and widths by code point, plus color space, encryption subject and image
 * type enums.
 */
namespace SBPDF
{
    public delegate void TSBPDFBeforeSignEvent(object Sender, TElPDFSignature Signature);
    public enum TSBPDFColorSpaceType : int
    {
        pcstNone = 0,
        pcstGray = 1,
        pcstRGB = 2,
        pcstCMYK = 3,
    }
    public delegate byte[] TSBPDFConvertStringToAnsiEvent(object Sender, string Str);
    public enum TSBPDFEncryptionSubject : int
    {
        esStream = 0,
        esString = 1,
    }
    public enum TSBPDFImageType : int
    {
        pitJPEG2000 = 0,
        pitJPEG = 1,
        pitMask = 2,
        pitMaskInverted = 3,
        pitCustom = 4,
        // other names the callers use
        pitBitmap = 5,
        pitBitmask = 6
    }
    public delegate string TSBPDFLookupGlyphNameEvent(object Sender, int UCS);
    /// <summary>
    /// Width is passed by ref, so the handler's assignment replaces the incoming value.
    /// </summary>
    public delegate void TSBPDFLookupGlyphWidthEvent(object Sender, int UCS, ref int Width);
}
