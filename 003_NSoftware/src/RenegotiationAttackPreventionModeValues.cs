/// <summary>
/// Three integer constants, Mode0 to Mode2 as 0 to 2, tagged
/// sbx200jk("RenegotiationAttackPreventionModeEnum").
/// </summary>
[sbx200jk("RenegotiationAttackPreventionModeEnum")]
public class RenegotiationAttackPreventionModeValues {
    public const int Mode0 = 0;
    public const int Mode1 = 1;
    public const int Mode2 = 2;
    public RenegotiationAttackPreventionModeValues() {
    }
}
