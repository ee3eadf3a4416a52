/// <summary>
/// Seventeen consecutive integer constants, Form0 through Form16, where each FormN equals N, giving
/// the range 0 to 16, tagged sbx200jk("XAdESFormEnum").
/// </summary>
[sbx200jk("XAdESFormEnum")]
public class XadesFormValues {
    public const int Form0 = 0;
    public const int Form1 = 1;
    public const int Form2 = 2;
    public const int Form3 = 3;
    public const int Form4 = 4;
    public const int Form5 = 5;
    public const int Form6 = 6;
    public const int Form7 = 7;
    public const int Form8 = 8;
    public const int Form9 = 9;
    public const int Form10 = 10;
    public const int Form11 = 11;
    public const int Form12 = 12;
    public const int Form13 = 13;
    public const int Form14 = 14;
    public const int Form15 = 15;
    public const int Form16 = 16;
    public XadesFormValues() {
    }
}
