/*
 * Named options for PDF security handler encryption methods, standard Type 1 fonts, and signature
 * widget background and position settings.
 */
namespace SBPDF
{
    public enum TSBPDFSecurityHandlerEncryptionMethod { emNone, emV2, emAESV2, emAESV3, emUnknown}

    public enum TSBPDFStandardType1Font
    {
        psfUnknown,
        psfHelvetica,
        psfTimesRoman,
        psfCourier,
        psfHelveticaBold,
        psfTimesBold,
        psfCourierBold,
        psfHelveticaOblique,
        psfTimesItalic,
        psfCourierOblique,
        psfHelveticaBoldOblique,
        psfTimesBoldItalic,
        psfCourierBoldOblique,
        psfSymbol,
        psfZapfDingbats
    }

    public enum TSBPDFWidgetBackgroundPosition {pbpCenter, pbpCustom}
    /// <summary>
    /// pbsPadlockBackgroundS1 is pinned to 3, one past pbsCustom at 2, so it is a fourth distinct
    /// value rather than another name for an existing one.
    /// </summary>
    public enum TSBPDFWidgetBackgroundStyle {pbsDefault, pbsNoBackground, pbsCustom,
	// other names the callers use
	pbsPadlockBackgroundS1 = 3}
    public enum TSBPDFWidgetPositionAnchor {ppaDefault, ppaBottomLeft, ppaBottomRight, ppaTopLeft, ppaTopRight, ppaCenter}
}
