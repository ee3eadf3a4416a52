/// <summary>
/// Integer codes for a PDF widget background: default, none or custom.
/// </summary>
[sbx200jk("PDFWidgetBackgroundStyle")]
public class PDFWidgetBackgroundStyleConstants {
    public const int Default = 0;
    public const int NoBackground = 1;
    public const int Custom = 2;
}
