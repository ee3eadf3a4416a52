/// <summary>
/// Three integer constants, Value0 to Value2, equal to 0, 1 and 2.
/// </summary>
public class TriStateValues {
    public const int Value0 = 0;
    public const int Value1 = 1;
    public const int Value2 = 2;
    public TriStateValues() {
    }
}
